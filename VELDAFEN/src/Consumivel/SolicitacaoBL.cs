/*
 * Handles the lifecycle of consumable supply requests: creating them from a user form or from a
 * printer serial, updating ERP, delivery and edit details, cancelling, querying, exporting to a
 * spreadsheet and building a six-month consumption report. Each method creates its own
 * SolicitacaoDAO and keeps no state between calls, so every operation loads the stored request,
 * changes fields and saves it back. Creation and cancellation send mail through MailBL only after
 * the DAO reports success. The first time an ERP order number is set, a stock entry is added
 * through EstoqueBL. Edits are logged through LogBL.
 */
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using VELDAFEN.Fila;
using VELDAFEN.Mail;
using VELDAFEN.Projeto;
using VELDAFEN.Seguranca;
using WELMERA;
using WELMERA.Consumivel;
using BraraDor;

namespace VELDAFEN.Consumivel
{
    /// <summary>
    /// Business layer over SolicitacaoDAO; it has no fields, and every public method stands alone.
    /// </summary>
    public class SolicitacaoBL
    {
        /// <summary>
        /// Builds a new request with status 1, no delivery date and a forecast date, then inserts
        /// it. It returns the new id, or 0 on failure, with Erro carrying the DAO's message.
        /// </summary>
        public int inserirSolicitacaoConsumivel(int idConsumivel, int idLocal, int idInventario, int Qtde, string Observacao, long ContadorGeral, Nullable<long> ContadorColor, string email, Nullable<int> idChamado, out string Erro, int idUsuario)
        {
            // The out parameter must be assigned before any return, including the catch path, so
            // it starts empty.
            Erro = "";
            try
            {
                SOLICITACAO_CONSUMIVEL sc = new SOLICITACAO_CONSUMIVEL();
                sc.CONSUMIVEL_ID = idConsumivel;
                sc.LOCAL_ID = idLocal;
                sc.INVENTARIO_ID = idInventario;
                sc.SOLICITACAO_CONSUMIVEL_DATA_SOLICITACAO = DateTime.Now;
                sc.SOLICITACAO_CONSUMIVEL_DATA_ENTREGA = null;
                sc.SOLICITACAO_CONSUMIVEL_ENTREGUE = false;
                sc.SOLICITACAO_CONSUMIVEL_OBSERVACAO = Observacao;
                sc.SOLICITACAO_CONSUMIVEL_QUANTIDADE = Qtde;
                sc.SOLICITACAO_STATUS_ID = 1; //Solicitado
                sc.USUARIO_SOLICITANTE = idUsuario;
                sc.SOLICITACAO_CONSUMIVEL_CONTADOR_GERAL = ContadorGeral;
                sc.SOLICITACAO_CONSUMIVEL_CONTADOR_COLOR = ContadorColor;
                sc.SOLICITACAO_CONSUMIVEL_EMAIL = email;
                // The forecast is seven days ahead with the time removed: a request made at 15:30
                // gets the day seven days later at 00:00.
                sc.SOLICITACAO_CONSUMIVEL_DATA_PREVISAO = DateTime.Now.AddDays(7).Date;
                sc.CHAMADO_ID = idChamado;
                // Loaded before the insert only to put its description in the confirmation mail; a
                // null result falls back to an empty description.
                var objConsumivel = new ConsumivelBL().obterConsumivel(idConsumivel);

                // The DAO returns the generated id (greater than 0 on success) and fills Erro
                // itself.
                int idSolicitacao = new WELMERA.Consumivel.SolicitacaoDAO().inserirSolicitacaoConsumivel(sc, out Erro, idUsuario);
                // Mail goes out only when the insert succeeded and an address was supplied; a null
                // or empty email skips it silently.
                if (idSolicitacao > 0 && !string.IsNullOrEmpty(email))
                    //Envia email para quando cadastra a solicitação.
                    new VELDAFEN.Mail.MailBL().sendMailSolicitacao(email, idSolicitacao, objConsumivel != null ? objConsumivel.CONSUMIVEL_DESCRICAO : "");
                return idSolicitacao;
            }
            catch
            {
                // Any exception is swallowed and reported as 0, including one thrown while sending
                // mail after the row was already inserted; Erro keeps whatever value it had at
                // that point.
                return 0;
            }
        }

        /// <summary>
        /// Entry point for external integration: it resolves a printer serial to its queue, maps
        /// the colour name to a toner type, and creates a single-unit request. The return value is
        /// either the new id as text or an error message, so callers must tell the two apart by
        /// checking whether it is numeric.
        /// </summary>
        public string inserirSolicitacaoWebService(string serial, string descricao, int contador, string email, string telefone)
        {
            FILA fila = new FilaBL().obterFila(serial);
            // An unknown serial stops here with a message instead of an id.
            if (fila == null)
                return "Serial não cadastrado";
            int tipoToner;
            // Colour printers need one of four colour names, matched after trimming and
            // upper-casing, so " magenta " maps to 3. Any other text is rejected. Monochrome
            // printers ignore descricao.
            if (fila.IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_COLORIDO)
            {
                if (descricao.Trim().ToUpper() == "PRETO")
                    tipoToner = 1;
                else if (descricao.Trim().ToUpper() == "CIANO")
                    tipoToner = 2;
                else if (descricao.Trim().ToUpper() == "MAGENTA")
                    tipoToner = 3;
                else if (descricao.Trim().ToUpper() == "AMARELO")
                    tipoToner = 4;
                else
                    return "Toner invalido";
            }
            else
                tipoToner = 1;//Sempre preto para impressoras não coloridas

            // The consumable is looked up by the printer's equipment id together with the toner
            // type number 1–4.
            var objConsumivel = new ConsumivelBL().obterConsumivel(fila.IMPRESSORA.INVENTARIO.EQUIPAMENTO_ID, tipoToner); //Equipamento ID igual o Catalogo ID
            if (objConsumivel == null)
                return "Consumivel não cadastrado: " + fila.IMPRESSORA.INVENTARIO.EQUIPAMENTO_ID.ToString() + " - " + tipoToner.ToString();

            string erro;
            //Cadastra
            int idSolicitacao = inserirSolicitacaoConsumivel(objConsumivel.CONSUMIVEL_ID, fila.LOCAL_ID, fila.IMPRESSORA.INVENTARIO_ID, 1, "Solicitação via integração", contador, null, email, null, out erro, 1);
            if (idSolicitacao > 0)
                return idSolicitacao.ToString();
            else
                return erro;
        }

        /// <summary>
        /// Straight pass-through to the DAO's status list.
        /// </summary>
        public List<SOLICITACAO_STATUS> ObterSolicitacaoStatus()
        {
            return new WELMERA.Consumivel.SolicitacaoDAO().ObterSolicitacaoStatus();
        }

        /// <summary>
        /// Full-filter report query; every parameter is forwarded unchanged to the DAO.
        /// ExportarSolicitacao uses this overload.
        /// </summary>
        public List<SOLICITACAO_RELATORIO> ObterSolicitacaoSuprimentos(DateTime? dtInicio, DateTime? dtFim, string Serial, string Codigo, int? Status, int? idProjeto, int? idAgrupamento, int? idLocal, string pedido, int? protocolo, int? idTipoConsumivel, string partnumber, bool? chamado)
        {
            List<SOLICITACAO_RELATORIO> sr = new WELMERA.Consumivel.SolicitacaoDAO().ObterSolicitacaoSuprimentos(dtInicio, dtFim, Serial, Codigo, Status, idProjeto, idAgrupamento, idLocal, pedido, protocolo, idTipoConsumivel, partnumber, chamado);
            return sr;
        }

        /// <summary>
        /// Billing report filtered by optional period, project and consumable, forwarded to the
        /// DAO.
        /// </summary>
        public List<SOLICITACAO_RELATORIO> ObterSolicitacaoFaturamento(DateTime? dtInicio, DateTime? dtFim, int? idProjeto, int? idConsumivel)
        {
            List<SOLICITACAO_RELATORIO> sr = new WELMERA.Consumivel.SolicitacaoDAO().ObterSolicitacaoFaturamento(dtInicio, dtFim, idProjeto, idConsumivel);
            return sr;
        }

        /// <summary>
        /// Shorter overload without local, protocol, consumable type or part-number filters. It
        /// takes a non-nullable flag for calls.
        /// </summary>
        public List<SOLICITACAO_RELATORIO> ObterSolicitacaoSuprimentos(DateTime? dtInicio, DateTime? dtFim, string Serial, string Codigo, int? Status, int? idProjeto, int? idAgrupamento, string pedido, bool chamados)
        {
            List<SOLICITACAO_RELATORIO> sr = new WELMERA.Consumivel.SolicitacaoDAO().ObterSolicitacaoSuprimentos(dtInicio, dtFim, Serial, Codigo, Status, idProjeto, idAgrupamento, pedido, chamados);
            return sr;
        }

        /// <summary>
        /// Records ERP details on a request. It adds stock only when the ERP number goes from empty
        /// to filled, so repeated saves with the same or a different number add nothing more.
        /// </summary>
        public bool AtualizaSolicitacao(int idSolicitacao, string PedidoERP, int? qtde, DateTime? dataEntrega, DateTime? dataEmissao, int idUsuario)
        {
            // Computed before PedidoERP overwrites the stored value; checking after the assignment
            // would lose the transition. For example, stored null and incoming "123" gives true,
            // and stored "123" with incoming "456" gives false.
            bool foiInserido = false;
            WELMERA.Consumivel.SolicitacaoDAO dao = new SolicitacaoDAO();
            SOLICITACAO_CONSUMIVEL sc = dao.obterSolicitcao(idSolicitacao);
            // Null dates leave the stored values untouched, unlike the ERP number below, which is
            // always overwritten.
            if (dataEntrega.HasValue)
                sc.SOLICITACAO_CONSUMIVEL_DATA_ENTREGA = dataEntrega;
            if (dataEmissao.HasValue)
                sc.SOLICITACAO_CONSUMIVEL_DATA_EMISSAO = dataEmissao;
            if (string.IsNullOrEmpty(sc.SOLICITACAO_CONSUMIVEL_NUMERO_ERP) && !string.IsNullOrEmpty(PedidoERP))
                foiInserido = true;
            // Always assigned, so a null or empty PedidoERP clears an existing number, and a later
            // non-empty one would count as a new insertion again.
            sc.SOLICITACAO_CONSUMIVEL_NUMERO_ERP = PedidoERP;
            if (qtde.HasValue)
                sc.SOLICITACAO_CONSUMIVEL_QUANTIDADE = qtde.Value;
            // Stock is added only after the save succeeds, and it uses the quantity as just
            // updated by qtde.
            if (dao.AtualizaSolicitacao(sc, idUsuario))
            {
                if (foiInserido)
                { //se inseriu o numero da solicitação cria uma entrada no estoque para uso do contrato
                    // The loja flag passed to the stock entry is true when the consumable's
                    // TIPO_CONSUMIVEL_ID equals 2.
                    bool loja = sc.CONSUMIVEL.TIPO_CONSUMIVEL_ID == 2;
                    new EstoqueBL().AdicionarEstoque(sc.LOCAL_ID, sc.CONSUMIVEL_ID, sc.SOLICITACAO_CONSUMIVEL_QUANTIDADE, loja, idUsuario);
                }
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Delivery update. Observation, recipient and document are always overwritten, so null
        /// clears them. Date and value change only when supplied.
        /// </summary>
        public bool AtualizaSolicitacao(int idSolicitacao, string Observcao, string recebedor, string documento, DateTime? dtEntrega, decimal? valor, int idUsuario)
        {
            SolicitacaoDAO dao = new SolicitacaoDAO();
            SOLICITACAO_CONSUMIVEL sc = dao.obterSolicitcao(idSolicitacao);
            sc.SOLICITACAO_CONSUMIVEL_OBSERVACAO = Observcao;
            // The status moves to 4 only when a recipient name is given; an empty recipient leaves
            // the current status.
            if (!string.IsNullOrEmpty(recebedor))
                sc.SOLICITACAO_STATUS_ID = 4;//Entregue
            if (dtEntrega.HasValue)
                sc.SOLICITACAO_CONSUMIVEL_DATA_ENTREGA = dtEntrega;

            if (valor.HasValue)
                sc.SOLICITACAO_CONSUMIVEL_VALOR = valor;
            sc.SOLICITACAO_CONSUMIVEL_RECEBEDOR = recebedor;
            sc.SOLICITACAO_CONSUMIVEL_RECEBEDOR_DOCUMENTO = documento;
            return dao.AtualizaSolicitacao(sc, idUsuario);
        }

        /// <summary>
        /// Edits quantity, local or consumable and records a log entry describing each field that
        /// changed. Any exception, including a request id that is not found, returns false.
        /// </summary>
        public bool AtualizaSolicitacao(int idSolicitacao, int qtde, int idLocal, int idConsumivel, int idUsuario)
        {
            try
            {
                SolicitacaoDAO dao = new SolicitacaoDAO();
                String str = "";
                SOLICITACAO_CONSUMIVEL sc = dao.obterSolicitcao(idSolicitacao);
                // Each changed field appends one sentence, and later ones start with a newline.
                // For example, quantity 2→3 plus a new local gives two lines, while no change
                // leaves str empty.
                if (sc.SOLICITACAO_CONSUMIVEL_QUANTIDADE != qtde)
                {
                    str += "Alterado a quantidade do pedido " + idSolicitacao.ToString() + " para " + qtde.ToString();
                    sc.SOLICITACAO_CONSUMIVEL_QUANTIDADE = qtde;
                }
                if (sc.LOCAL_ID != idLocal)
                {
                    str += "\n Alterado o local do pedido " + idSolicitacao.ToString() + " para " + idLocal.ToString();
                    sc.LOCAL_ID = idLocal;
                }
                if (sc.CONSUMIVEL_ID != idConsumivel)
                {
                    str += "\n Alterado o consumivel do pedido " + idSolicitacao.ToString() + " para " + idConsumivel.ToString();
                    sc.CONSUMIVEL_ID = idConsumivel;
                }
                // The log entry is written before the save and even when nothing changed, so a log
                // row can exist for a save that then returns false.
                LOG l = new LOG();
                l.LOG_DATA = DateTime.Now;
                l.LOG_DESCRICAO = "Alteração no envio do pedido para o ERP";
                l.LOG_QUERY = str;
                l.LOG_ROW_ID = idSolicitacao;
                l.TIPO_LOG_ID = 2;//Edição
                l.USUARIO_ID = idUsuario;
                new LogBL().inserirLog(l);
                return dao.AtualizaSolicitacao(sc, idUsuario);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Sets status 5 and saves. It mails the address stored on the request, not a new one, only
        /// after the save succeeds, using the consumable's description from the loaded entity.
        /// </summary>
        public bool CancelaSolicitacao(int idSolicitacao, int idUsuario)
        {
            WELMERA.Consumivel.SolicitacaoDAO dao = new SolicitacaoDAO();
            SOLICITACAO_CONSUMIVEL sc = dao.obterSolicitcao(idSolicitacao);
            sc.SOLICITACAO_STATUS_ID = 5;//Cancelado
            if (dao.AtualizaSolicitacao(sc, idUsuario))
            {
                if (!string.IsNullOrEmpty(sc.SOLICITACAO_CONSUMIVEL_EMAIL))
                    new VELDAFEN.Mail.MailBL().sendMailCancelamentoSolicitacao(sc.SOLICITACAO_CONSUMIVEL_EMAIL, sc.SOLICITACAO_CONSUMIVEL_ID, sc.CONSUMIVEL.CONSUMIVEL_DESCRICAO, sc.SOLICITACAO_CONSUMIVEL_OBSERVACAO);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Loads a single request by id through the DAO.
        /// </summary>
        public SOLICITACAO_CONSUMIVEL ObterSolicitacao(int idSolicitacao)
        {
            WELMERA.Consumivel.SolicitacaoDAO dao = new SolicitacaoDAO();
            return dao.obterSolicitcao(idSolicitacao);
        }

        /// <summary>
        /// Returns the status description. Any failure, such as a missing request or status, yields
        /// the fixed text instead of throwing.
        /// </summary>
        public string ObterStatusSolicitacao(int idSolicitacao)
        {
            try
            {
                SOLICITACAO_CONSUMIVEL sc = this.ObterSolicitacao(idSolicitacao);
                return sc.SOLICITACAO_STATUS.SOLICITACAO_STATUS_DESCRICAO;
            }
            catch (Exception)
            {
                return "Solicitacao invalida - ";
            }
        }


        /// <summary>
        /// Forwards the last-request lookup by request, consumable, optional inventory and local to
        /// the DAO.
        /// </summary>
        public SOLICITACAO_CONSUMIVEL ObterUltimaSolicitacao(int idSolicitacao, int idConsumivel, int? idInventario, int idLocal)
        {
            SolicitacaoDAO dao = new SolicitacaoDAO();
            return dao.ObterUltimaSolicitacao(idSolicitacao, idConsumivel, idInventario, idLocal);
        }

        /// <summary>
        /// Builds an .xlsx workbook in memory from the full-filter report, with a merged title row,
        /// a header row and one row per request. It returns the stream the package was saved into.
        /// Local is passed as null, so that filter is not applied.
        /// </summary>
        public MemoryStream ExportarSolicitacao(DateTime? dtInicio, DateTime? dtFim, string Serial, string Codigo, int Status, int? idProjeto, int? idAgrupamento, string pedido, int? protocolo, int? idtipoconsumivel, string partnumber, Nullable<bool> bChamado)
        {
            MemoryStream mStream = new MemoryStream();
            List<SOLICITACAO_RELATORIO> sr = ObterSolicitacaoSuprimentos(dtInicio, dtFim, Serial, Codigo, Status, idProjeto, idAgrupamento, null, pedido, protocolo, idtipoconsumivel, partnumber, bChamado);
            using (ExcelPackage excelpack = new ExcelPackage(mStream))
            {
                //Set Up The Worksheet
                ExcelWorksheet Worksheet = excelpack.Workbook.Worksheets.Add("Solicitações");

                //Worksheet Header
                Worksheet.Cells[1, 1].Value = "Solicitações de consumiveis";
                Worksheet.Cells[1, 1].Style.Font.Name = "Arial";
                Worksheet.Cells[1, 1].Style.Font.Bold = true;
                Worksheet.Cells[1, 1].Style.Font.Size = 14;

                //Merge the business name cells and right align
                Worksheet.Cells["A1:Q1"].Style.Fill.PatternType = ExcelFillStyle.Solid;
                Worksheet.Cells["A1:Q1"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                Worksheet.Cells["A1:Q1"].Merge = true;
                //with a lightblue background color 
                Worksheet.Cells["A1:Q1"].Style.Fill.BackgroundColor.SetColor(Color.LightBlue);
                //And green color font
                Worksheet.Cells["A1:Q1"].Style.Font.Color.SetColor(Color.Green);

                //The table column row
                Worksheet.Cells[2, 1].Value = "Agrupamento";
                Worksheet.Cells[2, 2].Value = "Código";
                Worksheet.Cells[2, 3].Value = "Local";
                Worksheet.Cells[2, 4].Value = "Protocolo";
                Worksheet.Cells[2, 5].Value = "Serial";
                Worksheet.Cells[2, 6].Value = "Consumivel";
                Worksheet.Cells[2, 7].Value = "Qtde";
                Worksheet.Cells[2, 8].Value = "Data Solicitação";
                Worksheet.Cells[2, 9].Value = "Pedido Microsiga ";
                Worksheet.Cells[2, 10].Value = "Status";
                Worksheet.Cells[2, 11].Value = "Data Entrega";
                Worksheet.Cells[2, 12].Value = "Observação";
                Worksheet.Cells[2, 13].Value = "Contador Geral";
                Worksheet.Cells[2, 14].Value = "Contador Color";
                Worksheet.Cells[2, 15].Value = "Data Emissão";
                Worksheet.Cells[2, 16].Value = "Recebedor";
                Worksheet.Cells[2, 17].Value = "Documento";
                //Style the column cells with bold and fontsize 12
                Worksheet.Cells["A2:Q2"].Style.Font.Bold = true;
                Worksheet.Cells["A2:Q2"].Style.Font.Size = 12;

                // The counter is pre-incremented inside the loop, so the first data row is 3. An
                // empty result leaves only the title and header rows.
                int row = 2;//Start Row (row2 have column header)

                //Loop items in List and add them to the worksheet
                foreach (var item in sr)
                {
                    row += 1;
                    Worksheet.Cells[row, 1].Value = item.AGRUPAMENTO_DESCRICAO;
                    Worksheet.Cells[row, 2].Value = item.LOCAL_CODIGO;
                    Worksheet.Cells[row, 3].Value = item.LOCAL_NOME;
                    Worksheet.Cells[row, 4].Value = item.SOLICITACAO_CONSUMIVEL_ID;
                    Worksheet.Cells[row, 5].Value = item.INVENTARIO_SERIAL;
                    Worksheet.Cells[row, 6].Value = item.CONSUMIVEL_DESCRICAO;
                    Worksheet.Cells[row, 7].Value = item.SOLICITACAO_CONSUMIVEL_QUANTIDADE;
                    Worksheet.Cells[row, 8].Value = item.SOLICITACAO_CONSUMIVEL_DATA_SOLICITACAO;
                    Worksheet.Cells[row, 9].Value = item.SOLICITACAO_CONSUMIVEL_NUMERO_ERP;
                    Worksheet.Cells[row, 10].Value = item.SOLICITACAO_STATUS_DESCRICAO;
                    Worksheet.Cells[row, 11].Value = item.SOLICITACAO_CONSUMIVEL_DATA_ENTREGA;
                    Worksheet.Cells[row, 12].Value = item.SOLICITACAO_CONSUMIVEL_OBSERVACAO;
                    Worksheet.Cells[row, 13].Value = item.SOLICITACAO_CONSUMIVEL_CONTADOR_GERAL;
                    Worksheet.Cells[row, 14].Value = item.SOLICITACAO_CONSUMIVEL_CONTADOR_COLOR;
                    Worksheet.Cells[row, 15].Value = item.SOLICITACAO_CONSUMIVEL_DATA_EMISSAO;
                    Worksheet.Cells[row, 16].Value = item.SOLICITACAO_CONSUMIVEL_RECEBEDOR;
                    Worksheet.Cells[row, 17].Value = item.SOLICITACAO_CONSUMIVEL_RECEBEDOR_DOCUMENTO;
                }

                // Auto-fit runs after all rows are written so the widths reflect the data as well
                // as the headers.
                Worksheet.Column(1).AutoFit();
                Worksheet.Column(2).AutoFit();
                Worksheet.Column(3).AutoFit();
                Worksheet.Column(4).AutoFit();
                Worksheet.Column(5).AutoFit();
                Worksheet.Column(6).AutoFit();
                Worksheet.Column(7).AutoFit();
                Worksheet.Column(8).AutoFit();
                Worksheet.Column(9).AutoFit();
                Worksheet.Column(10).AutoFit();
                Worksheet.Column(11).AutoFit();
                Worksheet.Column(12).AutoFit();
                Worksheet.Column(13).AutoFit();
                Worksheet.Column(14).AutoFit();
                Worksheet.Column(15).AutoFit();
                Worksheet.Column(16).AutoFit();
                Worksheet.Column(17).AutoFit();

                //Add properties Creator
                excelpack.Workbook.Properties.Title = "Planilha com as solicitações.";
                excelpack.Workbook.Properties.Author = "LORNEVIK";
                excelpack.Workbook.Properties.Subject = "Planilha com as solicitações";
                excelpack.Workbook.Properties.Company = "Sample Company";

                // give a base URL and custom property values 
                excelpack.Workbook.Properties.HyperlinkBase = new Uri("http://www.company.example");
                excelpack.Workbook.Properties.SetCustomPropertyValue("Checked by", "Sample Company");

                //Save the spreadsheet
                excelpack.Save();
            }
            return mStream;
        }

        /// <summary>
        /// Asks the DAO whether a request already exists for this consumable and printer serial.
        /// </summary>
        public bool existePedido(int idConsumivel, string serial)
        {
            SolicitacaoDAO dao = new SolicitacaoDAO();
            return dao.existePedido(idConsumivel, serial);
        }

        /// <summary>
        /// Forwards to the DAO to get the latest request for a printer and toner type.
        /// </summary>
        public SOLICITACAO_CONSUMIVEL obterUltimaSolicitacao(int idImpressora, int idTipoToner)
        {
            SolicitacaoDAO dao = new SolicitacaoDAO();
            return dao.obterUltimaSolicitacao(idImpressora, idTipoToner);
        }

        /// <summary>
        /// Lists a printer's requests through the DAO.
        /// </summary>
        public List<SOLICITACAO_CONSUMIVEL> obterSolicitacaoImpressora(int idImpressora)
        {
            SolicitacaoDAO dao = new SolicitacaoDAO();
            return dao.obterSolicitacaoImpressora(idImpressora);
        }

        /// <summary>
        /// Lists the requests linked to a call through the DAO.
        /// </summary>
        public List<SOLICITACAO_CONSUMIVEL> obterSolicitacaoChamado(int idChamado)
        {
            SolicitacaoDAO dao = new SolicitacaoDAO();
            return dao.obterSolicitacaoChamado(idChamado);
        }

        /// <summary>
        /// Lists pending requests as defined by the DAO.
        /// </summary>
        public List<SOLICITACAO_CONSUMIVEL> obterSolicitacaoPendente()
        {
            SolicitacaoDAO dao = new SolicitacaoDAO();
            return dao.obterSolicitacaoPendente();
        }

        /// <summary>
        /// Fills, for each printer of the project or contract, six monthly columns with billed
        /// counter totals (FAT_QTDE_n), requested quantities scaled by 5000 (COM_QTDE_n) and the
        /// month name (MESn). Column 1 is six months before now and column 6 is one month before
        /// now: a run in month M covers M-6 through M-1.
        /// </summary>
        public List<RELATORIO_CONSUMO> obterRelatorioConsumo(int idProjeto, int? idContrato)
        {
            //Busca todos os inventarios dos projetos
            List<RELATORIO_CONSUMO> lResult = new VELDAFEN.Impressora.ImpressoraBL().obterImpressorasConsumo(idProjeto, idContrato);
            //Primeiro mes
            DateTime dtFat = DateTime.Now.AddMonths(-6);
            List<FATURAMENTO> lFat;
            int qtdeFat;
            //Busca os faturamentos do projeto 
            List<FATURAMENTO> lFaturamento = new VELDAFEN.Faturamento.FaturamentoBL().obterFaturamentoImpressao(dtFat, idContrato, idProjeto);
            //Busca as solicitações do projeto
            List<SOLICITACAO_CONSUMIVEL> lSolicitacao = new SolicitacaoDAO().obterSolicitacaoProjeto(idProjeto, lFaturamento.Select(f => f.FATURAMENTO_DATA_INICIAL).DefaultIfEmpty(dtFat).First(), 2);
            int? qtde;
            int? qtde2;
            int? qtde3;
            int? qtde4;
            int? qtde5;
            int? qtde6;
            DateTime dtfat;
            int i;
            // The six branches differ only in the month offset and the target properties, so a
            // change to one must be repeated in the others.
            foreach (var item in lResult)
            {
                for (i = 1; i < 7; i++)
                {
                    if (i == 1)
                    {
                        dtfat = dtFat;
                        // Billings are matched on the month number of their final date alone. For
                        // example, with dtfat in March, every billing whose final date falls in
                        // month 3 is included.
                        lFat = lFaturamento.Where(f => f.FATURAMENTO_DATA_FINAL.Month == dtfat.Month).ToList();
                        qtdeFat = 0;
                        foreach (var fat in lFat)
                        {
                            // Sums this printer's counter quantities across the matched billings,
                            // converting each sum to int before accumulating.
                            qtdeFat += Convert.ToInt32(fat.FATURAMENTO_IMPRESSAO.Where(f => f.IMPRESSORA_ID == item.IMPRESSORA_ID).Select(f => f.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE).Sum());
                        }
                        item.FAT_QTDE_1 = qtdeFat;
                        // Sums the requested units for this printer's serial in the target month.
                        // COM_QTDE_1 is that sum times 5000, so 2 units gives 10000.
                        qtde = lSolicitacao.Where(sc => sc.SOLICITACAO_CONSUMIVEL_DATA_SOLICITACAO.Month == dtfat.Month && sc.INVENTARIO.INVENTARIO_SERIAL == item.SERIAL).Select(sc => sc.SOLICITACAO_CONSUMIVEL_QUANTIDADE).Sum();
                        if (qtde.HasValue)
                            item.COM_QTDE_1 = qtde.Value * 5000;
                        else
                            item.FAT_QTDE_1 = 0;
                        // The month name is produced with the current culture's full-month format.
                        item.MES1 = dtfat.ToString("MMMM");
                    }
                    if (i == 2)
                    {
                        dtfat = dtFat.AddMonths(1);
                        lFat = lFaturamento.Where(f => f.FATURAMENTO_DATA_FINAL.Month == dtfat.Month).ToList();
                        qtdeFat = 0;
                        foreach (var fat in lFat)
                        {
                            qtdeFat += Convert.ToInt32(fat.FATURAMENTO_IMPRESSAO.Where(f => f.IMPRESSORA_ID == item.IMPRESSORA_ID).Select(f => f.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE).Sum());
                        }
                        item.FAT_QTDE_2 = qtdeFat;
                        qtde2 = lSolicitacao.Where(sc => sc.SOLICITACAO_CONSUMIVEL_DATA_SOLICITACAO.Month == dtfat.Month && sc.INVENTARIO.INVENTARIO_SERIAL == item.SERIAL).Select(sc => sc.SOLICITACAO_CONSUMIVEL_QUANTIDADE).Sum();
                        if (qtde2.HasValue)
                            item.COM_QTDE_2 = qtde2.Value * 5000;
                        else
                            item.FAT_QTDE_2 = 0;
                        item.MES2 = dtfat.ToString("MMMM");
                    }
                    if (i == 3)
                    {
                        dtfat = dtFat.AddMonths(2);
                        lFat = lFaturamento.Where(f => f.FATURAMENTO_DATA_FINAL.Month == dtfat.Month).ToList();
                        qtdeFat = 0;
                        foreach (var fat in lFat)
                        {
                            qtdeFat += Convert.ToInt32(fat.FATURAMENTO_IMPRESSAO.Where(f => f.IMPRESSORA_ID == item.IMPRESSORA_ID).Select(f => f.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE).Sum());
                        }
                        item.FAT_QTDE_3 = qtdeFat;
                        qtde3 = lSolicitacao.Where(sc => sc.SOLICITACAO_CONSUMIVEL_DATA_SOLICITACAO.Month == dtfat.Month && sc.INVENTARIO.INVENTARIO_SERIAL == item.SERIAL).Select(sc => sc.SOLICITACAO_CONSUMIVEL_QUANTIDADE).Sum();
                        if (qtde3.HasValue)
                            item.COM_QTDE_3 = qtde3.Value * 5000;
                        else
                            item.FAT_QTDE_3 = 0;
                        item.MES3 = dtfat.ToString("MMMM");
                    }
                    if (i == 4)
                    {
                        dtfat = dtFat.AddMonths(3);
                        lFat = lFaturamento.Where(f => f.FATURAMENTO_DATA_FINAL.Month == dtfat.Month).ToList();
                        qtdeFat = 0;
                        foreach (var fat in lFat)
                        {
                            qtdeFat += Convert.ToInt32(fat.FATURAMENTO_IMPRESSAO.Where(f => f.IMPRESSORA_ID == item.IMPRESSORA_ID).Select(f => f.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE).Sum());
                        }
                        item.FAT_QTDE_4 = qtdeFat;
                        qtde4 = lSolicitacao.Where(sc => sc.SOLICITACAO_CONSUMIVEL_DATA_SOLICITACAO.Month == dtfat.Month && sc.INVENTARIO.INVENTARIO_SERIAL == item.SERIAL).Select(sc => sc.SOLICITACAO_CONSUMIVEL_QUANTIDADE).Sum();
                        if (qtde4.HasValue)
                            item.COM_QTDE_4 = qtde4.Value * 5000;
                        else
                            item.FAT_QTDE_4 = 0;
                        item.MES4 = dtfat.ToString("MMMM");
                    }
                    if (i == 5)
                    {
                        dtfat = dtFat.AddMonths(4);
                        lFat = lFaturamento.Where(f => f.FATURAMENTO_DATA_FINAL.Month == dtfat.Month).ToList();
                        qtdeFat = 0;
                        foreach (var fat in lFat)
                        {
                            qtdeFat += Convert.ToInt32(fat.FATURAMENTO_IMPRESSAO.Where(f => f.IMPRESSORA_ID == item.IMPRESSORA_ID).Select(f => f.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE).Sum());
                        }
                        item.FAT_QTDE_5 = qtdeFat;
                        qtde5 = lSolicitacao.Where(sc => sc.SOLICITACAO_CONSUMIVEL_DATA_SOLICITACAO.Month == dtfat.Month && sc.INVENTARIO.INVENTARIO_SERIAL == item.SERIAL).Select(sc => sc.SOLICITACAO_CONSUMIVEL_QUANTIDADE).Sum();
                        if (qtde5.HasValue)
                            item.COM_QTDE_5 = qtde5.Value * 5000;
                        else
                            item.FAT_QTDE_5 = 0;
                        item.MES5 = dtfat.ToString("MMMM");
                    }
                    if (i == 6)
                    {
                        dtfat = dtFat.AddMonths(5);
                        lFat = lFaturamento.Where(f => f.FATURAMENTO_DATA_FINAL.Month == dtfat.Month).ToList();
                        qtdeFat = 0;
                        foreach (var fat in lFat)
                        {
                            qtdeFat += Convert.ToInt32(fat.FATURAMENTO_IMPRESSAO.Where(f => f.IMPRESSORA_ID == item.IMPRESSORA_ID).Select(f => f.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE).Sum());
                        }
                        item.FAT_QTDE_6 = qtdeFat;
                        qtde6 = lSolicitacao.Where(sc => sc.SOLICITACAO_CONSUMIVEL_DATA_SOLICITACAO.Month == dtfat.Month && sc.INVENTARIO.INVENTARIO_SERIAL == item.SERIAL).Select(sc => sc.SOLICITACAO_CONSUMIVEL_QUANTIDADE).Sum();
                        if (qtde6.HasValue)
                            item.COM_QTDE_6 = qtde6.Value * 5000;
                        else
                            item.FAT_QTDE_6 = 0;
                        item.MES6 = dtfat.ToString("MMMM");
                    }
                }
            }
            // The items from ImpressoraBL are filled in place and returned as the same list.
            return lResult;
        }

        /// <summary>
        /// Forwards to the DAO to get protocol rows for a call, optionally narrowed to one request.
        /// </summary>
        public List<SOLICITACAO_RELATORIO> ObterProtocoloChamado(int idChamado, int? idSolicitacao)
        {
            SolicitacaoDAO dao = new SolicitacaoDAO();
            return dao.ObterProtocoloChamado(idChamado, idSolicitacao);
        }
    }
}
