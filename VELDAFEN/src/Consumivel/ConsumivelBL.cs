/*
 * Business-layer logic for consumables. Most methods forward lookups, inserts and updates to
 * ConsumivelDAO. Two report paths do more work. RelatorioRendimento builds the toner-yield report:
 * it adds the last request date and a delivery forecast, and can filter by remaining percentage.
 * ExcellRendimento and ObterConsumiveisEquipamento both consume that report. The first writes it
 * to a spreadsheet. The second merges it into one equipment's consumable list, along with request
 * forecast dates, and then hides one consumable type for most profiles.
 * RelatorioRendimentoNovoConsumivel is a separate variant that also normalises the final level
 * before filtering.
 */
using VELDAFEN.Contrato;
using VELDAFEN.Implantacao;
using WELMERA;
using WELMERA.Consumivel;
using BraraDor;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace VELDAFEN.Consumivel
{
    /// <summary>
    /// Holds no fields; every method creates its own DAO or BL instances, so calls share no state
    /// and can run in any order.
    /// </summary>
    public class ConsumivelBL
    {
        public List<CONSUMIVEL_WEB> obterConsumiveis(int? idEquipamento)
        {
            return new ConsumivelDAO().obterConsumiveis(idEquipamento);
        }
        public CONSUMIVEL obterConsumivel(int idConsumivel)
        {
            return new ConsumivelDAO().obterConsumivel(idConsumivel);
        }

        /// <summary>
        /// Looks up a single consumable by the pair of equipment and toner type instead of by its
        /// own id.
        /// </summary>
        public CONSUMIVEL obterConsumivel(int idEquipamento, int idTipoToner)
        {
            return new ConsumivelDAO().obterConsumivel(idEquipamento, idTipoToner);
        }

        /// <summary>
        /// Builds the consumable list for one inventory item of an equipment model. It then fills
        /// in forecast dates from open requests and the latest yield readings of the physical
        /// printer behind that inventory item.
        /// </summary>
        public List<CONSUMIVEL_RELATORIO> ObterConsumiveisEquipamento(int idEquipamento, int idInventario, int? idContrato, int idPerfil)
        {
            List<CONSUMIVEL_RELATORIO> lstConsumiveis;

            // The contract only decides the boolean passed to the DAO query; with no contract, or
            // a contract whose CONTRATO_PAPEL is null, the query runs with false.
            if (idContrato != null)
            {
                CONTRATO objContrato = new ContratoBL().obterContrato(Convert.ToInt32(idContrato));
                if (objContrato.CONTRATO_PAPEL != null)
                    lstConsumiveis = new ConsumivelDAO().ObterConsumiveisEquipamentoCompras(idEquipamento, idInventario, objContrato.CONTRATO_PAPEL.Value);
                else
                    lstConsumiveis = new ConsumivelDAO().ObterConsumiveisEquipamentoCompras(idEquipamento, idInventario, false);
            }
            else
                lstConsumiveis = new ConsumivelDAO().ObterConsumiveisEquipamentoCompras(idEquipamento, idInventario, false);

            SolicitacaoDAO daoSolicitacao = new SolicitacaoDAO();

            INVENTARIO objInventario = new InventarioBL().obterInventario(idInventario);

            // The printer is found through the inventory serial. Its queue's location grouping
            // supplies the project id, which narrows the yield report to that project and this
            // printer id.
            IMPRESSORA objImpressora = new VELDAFEN.Impressora.ImpressoraBL().obterImpressora(objInventario.INVENTARIO_SERIAL);
            string strError = string.Empty;
            // If the report fails it returns null and writes the message to strError, which is not
            // read again. The toner lookup below then throws inside its try, so every item keeps
            // its toner fields unset.
            List<CONSUMIVEL_RENDIMENTO> lstToners = RelatorioRendimento(null, objImpressora.FILA.LOCAL.AGRUPAMENTO.PROJETO_ID, null, null, null, objImpressora.IMPRESSORA_ID, true, out strError);

            foreach (CONSUMIVEL_RELATORIO item in lstConsumiveis)
            {
                // The outer try covers the request lookup and the inner try covers the toner
                // merge; an exception in either leaves that item with whatever fields were already
                // set, and the loop moves on to the next item.
                try
                {
                    if (item.PROTOCOLO_ID != null)
                    {
                        // Only items linked to a protocol get a DATA_PREVISAO, copied from that
                        // request's forecast date when it has one.
                        SOLICITACAO_CONSUMIVEL objSolicitacao = daoSolicitacao.obterSolicitcao(item.PROTOCOLO_ID.Value);

                        if (objSolicitacao.SOLICITACAO_CONSUMIVEL_DATA_PREVISAO != null)
                            item.DATA_PREVISAO = Convert.ToDateTime(objSolicitacao.SOLICITACAO_CONSUMIVEL_DATA_PREVISAO);
                    }

                    try
                    {
                        if (item.TIPO_CONSUMIVEL_ID == 1)
                        {
                            // Only items with TIPO_CONSUMIVEL_ID 1 are matched, taking the first
                            // yield row whose toner type id equals the item's; when several rows
                            // share a type, the others are ignored.
                            CONSUMIVEL_RENDIMENTO objToner = (from r in lstToners
                                                              where r._TIPO_TONER_ID == item.TIPO_TONER_ID
                                                              select r).FirstOrDefault<CONSUMIVEL_RENDIMENTO>();
                            if (objToner != null)
                            {
                                item.ULT_PORCENTAGEM = objToner._QTDE_FINAL;
                                // RENDIMENTO is a string here, so a missing current yield becomes
                                // an empty string rather than null.
                                item.RENDIMENTO = ((objToner._RENDIMENTO_ATUAL == null) ? "" : objToner._RENDIMENTO_ATUAL.Value.ToString());
                                item.TONER_SERIAL = objToner._TONER_SERIAL;
                                item.CONTADOR_INICIAL = Convert.ToInt32(objToner._CONTADOR_INICIAL);
                                item.CONTADOR_FINAL = Convert.ToInt32(objToner._CONTADOR_FINAL);
                                item.PORCENTAGEM_INICIAL = objToner._QTDE_INICIAL;
                                item.PORCENTAGEM_FINAL = objToner._QTDE_FINAL;
                                item.DATA_INICIAL_TONER = objToner._DATA_INICIAL;
                                item.DATA_ULTIMA_TONER = objToner._DATA_FINAL;
                                item.DATA_PREVISAO_TERMINO = objToner._DATA_APROXIMADA;

                            }

                        }
                    }
                    catch
                    {

                    }
                }
                catch
                {

                }
            }
            // Profiles 1 and 5 receive the full list; any other profile gets a new list without
            // items of consumable type 3.
            if (idPerfil != 1 && idPerfil != 5)
                return (from r in lstConsumiveis
                        where r.TIPO_CONSUMIVEL_ID != 3
                        select r).ToList<CONSUMIVEL_RELATORIO>();
            else
                return lstConsumiveis;
        }

        public int inserirConsumivel(CONSUMIVEL objConsumivel, int idUsuario)
        {
            return new ConsumivelDAO().inserirConsumivel(objConsumivel, idUsuario);
        }

        /// <summary>
        /// Assembles a CONSUMIVEL from loose fields, always with CONTRATO_PAPEL null, and then
        /// saves it through the entity overload, returning what the DAO returns.
        /// </summary>
        public int inserirConsumivel(string descricao, int idTipo, string partnumber, int? rendimento, string ERP, int idUsuario, decimal? valor)
        {
            CONSUMIVEL objConsumivel = new CONSUMIVEL();

            objConsumivel.CONSUMIVEL_CODIGO_ERP = ERP;
            objConsumivel.CONSUMIVEL_DESCRICAO = descricao;
            objConsumivel.CONSUMIVEL_PART_NUMBER = partnumber;
            objConsumivel.CONSUMIVEL_RENDIMENTO = rendimento;
            objConsumivel.CONSUMIVEL_VALOR = valor;
            objConsumivel.CONTRATO_PAPEL = null;
            objConsumivel.TIPO_CONSUMIVEL_ID = idTipo;

            return inserirConsumivel(objConsumivel, idUsuario);

        }

        public bool AtualizarConsumivel(int idConsumivel, string descricao, int idTipo, string partnumber, int? rendimento, string ERP, int idUsuario, decimal? valor)
        {
            return new ConsumivelDAO().AtualizarConsumivel(idConsumivel, descricao, idTipo, partnumber, rendimento, ERP, idUsuario, valor);
        }

        /// <summary>
        /// Returns the yield report enriched per row. On any exception outside the per-row
        /// handling, it returns null and puts the message in Error. On success, Error is empty.
        /// </summary>
        public List<CONSUMIVEL_RENDIMENTO> RelatorioRendimento(int? idcliente, int? idProjeto, int? idAgrupamento, int? idContrato, int? Porcentagem, int? idImpressora, bool? bAtivo, out string Error)
        {
            try
            {
                Error = string.Empty;
                ConsumivelDAO daoConsumivel = new ConsumivelDAO();
                SolicitacaoBL objSolicitacao = new SolicitacaoBL();

                List<CONSUMIVEL_RENDIMENTO> lstConsumiveis;

                if (Porcentagem == null)
                    lstConsumiveis = daoConsumivel.RelatorioRendimentoNovoConsumivel(idcliente, idProjeto, idAgrupamento, idContrato, null, idImpressora);
                else
                {
                    // Both locals first hold the DAO list, then lstConsumiveis is replaced by a
                    // filtered copy; with Porcentagem 20, a row at 19 is kept and a row at 20 is
                    // dropped. Here _QTDE_FINAL is compared exactly as the DAO delivered it.
                    List<CONSUMIVEL_RENDIMENTO> lstTeste = lstConsumiveis = daoConsumivel.RelatorioRendimentoNovoConsumivel(idcliente, idProjeto, idAgrupamento, idContrato, null, idImpressora);
                    lstConsumiveis = (from f in lstTeste
                                      where f._QTDE_FINAL < Porcentagem
                                      select f).ToList<CONSUMIVEL_RENDIMENTO>();
                }
                if (lstConsumiveis != null)
                {
                    foreach (var k in lstConsumiveis)
                    {
                        // A failure while enriching one row is swallowed, so that row keeps only
                        // what was set before the failure.
                        try
                        {
                            SOLICITACAO_CONSUMIVEL objUltimaSol = objSolicitacao.obterUltimaSolicitacao(k._IMPRESSORA_ID, k._TIPO_TONER_ID);
                            if (objUltimaSol != null)
                                k._DATA_ULTIMA_SOLICITACAO = objUltimaSol.SOLICITACAO_CONSUMIVEL_DATA_SOLICITACAO;
                            // The delivery forecast is one day before the approximate end date; an
                            // approximate date of the 10th gives the 9th, and rows without one
                            // keep their delivery forecast unset.
                            if (k._DATA_APROXIMADA != null)
                                k._DATA_PREVISAO_ENTREGA = k._DATA_APROXIMADA.Value.AddDays(-1);
                        }
                        catch { }
                    }
                }

                return lstConsumiveis;

            }
            catch (Exception ex)
            {
                Error = ex.Message;
                return null;
            }

        }

        public MemoryStream ExcellRendimento(int? idcliente, int? idProjeto, int? idAgrupamento, int? idContrato, int? Porcentagem, int? idImpressora, bool? bAtivo, out string Error)
        {
            Error = "";
            string Erro = "";
            MemoryStream stream = new MemoryStream();
            // The error text from the report query goes into a local and is passed back through
            // Error only when no list comes back.
            List<CONSUMIVEL_RENDIMENTO> lstRelatorio = RelatorioRendimento(idcliente, idProjeto, idAgrupamento, idContrato, Porcentagem, idImpressora, bAtivo, out Erro);
            // A failed report still produces a workbook with a title and headers and no data rows,
            // with the report's message in Error.
            if (lstRelatorio == null)
            {
                Error = Erro;
                lstRelatorio = new List<CONSUMIVEL_RENDIMENTO>();
            }
            using (OfficeOpenXml.ExcelPackage package = new OfficeOpenXml.ExcelPackage(stream))
            {
                //Adiciona uma planilha em branco
                OfficeOpenXml.ExcelWorksheet workSheet1 = package.Workbook.Worksheets.Add("RelToners");
                //main label insert  
                workSheet1.Cells["A1:O1"].Value = "Relatório de Toners utilizados";
                // Row 1 is a grey, centred title merged across A to O, matching the 15 header
                // columns written on row 2; data starts at row 3.
                workSheet1.Cells["A1:O1"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                workSheet1.Cells["A1:O1"].Merge = true;
                workSheet1.Cells["A1:O1"].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                workSheet1.Cells["A1:O1"].Style.Fill.BackgroundColor.SetColor(Color.LightGray);

                workSheet1.Cells[2, 1].Value = "Local";
                workSheet1.Cells[2, 2].Value = "Serial";
                workSheet1.Cells[2, 3].Value = "Modelo";
                workSheet1.Cells[2, 4].Value = "IP";
                workSheet1.Cells[2, 5].Value = "Cor";
                workSheet1.Cells[2, 6].Value = "Toner";
                workSheet1.Cells[2, 7].Value = "% inicial";
                workSheet1.Cells[2, 8].Value = "Data inicial";
                workSheet1.Cells[2, 9].Value = "% final";
                workSheet1.Cells[2, 10].Value = "Data Final";
                workSheet1.Cells[2, 11].Value = "Prev. Termino";
                workSheet1.Cells[2, 12].Value = "Paginas";
                workSheet1.Cells[2, 13].Value = "Aproximado";
                workSheet1.Cells[2, 14].Value = "Rendimento";
                workSheet1.Cells[2, 15].Value = "% Cobertura";

                int recordIndex = 3;

                //Add values  
                foreach (var item in lstRelatorio)
                {
                    // recordIndex advances only after all 15 cells are written. If a cell
                    // assignment throws, the next item overwrites that partly filled row. Error
                    // keeps only the last such message, replacing any report error.
                    try
                    {
                        workSheet1.Cells[recordIndex, 1].Value = item._LOCAL_NOME;
                        workSheet1.Cells[recordIndex, 2].Value = item._IMPRESSORA_SERIAL;
                        workSheet1.Cells[recordIndex, 3].Value = item._EQUIPAMENTO;
                        workSheet1.Cells[recordIndex, 4].Value = item._IMPRESSORA_IP;
                        // The "Cor" column takes the toner type and the "Toner" column takes the
                        // toner serial.
                        workSheet1.Cells[recordIndex, 5].Value = item._TIPO_TONER;
                        workSheet1.Cells[recordIndex, 6].Value = item._TONER_SERIAL;
                        workSheet1.Cells[recordIndex, 7].Value = item._QTDE_INICIAL;
                        workSheet1.Cells[recordIndex, 8].Value = item._DATA_INICIAL;
                        workSheet1.Cells[recordIndex, 9].Value = item._QTDE_FINAL;
                        workSheet1.Cells[recordIndex, 10].Value = item._DATA_FINAL;
                        workSheet1.Cells[recordIndex, 11].Value = item._DATA_APROXIMADA;
                        workSheet1.Cells[recordIndex, 12].Value = item._RENDIMENTO_ATUAL;
                        workSheet1.Cells[recordIndex, 13].Value = item._RENDIMENTO;
                        workSheet1.Cells[recordIndex, 14].Value = item._RENDIMENTO_FABRICANTE;
                        workSheet1.Cells[recordIndex, 15].Value = item._COBERTURA;
                        recordIndex = recordIndex + 1;
                    }
                    catch (Exception ex)
                    {
                        Error = ex.Message;
                    }
                }

                // Column widths are fitted after all rows are written, so they account for the
                // data as well as the headers.
                workSheet1.Column(1).AutoFit();
                workSheet1.Column(2).AutoFit();
                workSheet1.Column(3).AutoFit();
                workSheet1.Column(4).AutoFit();
                workSheet1.Column(5).AutoFit();
                workSheet1.Column(6).AutoFit();
                workSheet1.Column(7).AutoFit();
                workSheet1.Column(8).AutoFit();
                workSheet1.Column(9).AutoFit();
                workSheet1.Column(10).AutoFit();
                workSheet1.Column(11).AutoFit();
                workSheet1.Column(12).AutoFit();
                workSheet1.Column(13).AutoFit();
                workSheet1.Column(14).AutoFit();
                workSheet1.Column(15).AutoFit();

                package.Workbook.Properties.Title = "Toners";
                package.Workbook.Properties.Author = "LORNEVIK-System";
                package.Workbook.Properties.Subject = "Planilha relatório de toners.";
                package.Workbook.Properties.Company = "Lumen Sistemas";
                package.Workbook.Properties.HyperlinkBase = new Uri("http://www.lumensistemas.example/");
                package.Workbook.Properties.SetCustomPropertyValue("Checked by", "Lumen Sistemas");

                //Save the new spreadsheet.  
                package.Save();
            }

            // The workbook bytes are in this stream after package.Save; the caller gets the stream
            // itself and is responsible for reading it from the right position.
            return stream;

        }

        /// <summary>
        /// Unlike RelatorioRendimento, this has no try blocks around the request lookup or the
        /// list. An exception there, or a null list from the DAO, reaches the caller. It also
        /// passes idLocal through to the DAO.
        /// </summary>
        public List<CONSUMIVEL_RENDIMENTO> RelatorioRendimentoNovoConsumivel(int? idcliente, int? idProjeto, int? idAgrupamento, int? idContrato, int? idLocal, int? Porc, int? idImpressora)
        {
            ConsumivelDAO daoConsumivel = new ConsumivelDAO();
            SolicitacaoBL objSolicitacao = new SolicitacaoBL();

            List<CONSUMIVEL_RENDIMENTO> lstConsumiveis;

            lstConsumiveis = daoConsumivel.RelatorioRendimentoNovoConsumivel(idcliente, idProjeto, idAgrupamento, idContrato, idLocal, idImpressora);

            foreach (var item in lstConsumiveis)
            {
                SOLICITACAO_CONSUMIVEL objUltimaSol = objSolicitacao.obterUltimaSolicitacao(item._IMPRESSORA_ID, item._TIPO_TONER_ID);
                if (objUltimaSol != null)
                    item._DATA_ULTIMA_SOLICITACAO = objUltimaSol.SOLICITACAO_CONSUMIVEL_DATA_SOLICITACAO;
                if (item._DATA_APROXIMADA != null)
                    item._DATA_PREVISAO_ENTREGA = item._DATA_APROXIMADA.Value.AddDays(-1);

                try
                {
                    // A case-insensitive "OK" counts as 100 and any other text is parsed as an
                    // integer, so "35" gives 35. Text that is not a number, or a null value,
                    // throws and is caught, which leaves _QTDE_FINAL as delivered.
                    if (item._QTDE_CONSUMIVEL_FINAL.ToUpper() == "OK")
                        item._QTDE_FINAL = 100;
                    else
                        item._QTDE_FINAL = Convert.ToInt32(item._QTDE_CONSUMIVEL_FINAL);
                }
                catch
                {

                }
            }
            // Filtering happens after that normalisation, so with Porc 50 an "OK" row (100) is
            // dropped and a "35" row is kept.
            if (Porc != null)
            {
                lstConsumiveis = (from f in lstConsumiveis
                                  where f._QTDE_FINAL < Porc
                                  select f).ToList<CONSUMIVEL_RENDIMENTO>();
            }

            return lstConsumiveis;

        }
        /// <summary>
        /// The remaining methods each create a DAO and return its result unchanged, with no
        /// filtering or enrichment in this layer.
        /// </summary>
        public List<TIPO_CONSUMIVEL> obterTipoConsumivel()
        {
            return new ConsumivelDAO().obterTipoConsumivel();
        }

        public List<CONSUMIVEL> obterConsumiveis()
        {
            return new ConsumivelDAO().obterConsumiveis();
        }

        public List<CONSUMIVEL> obterConsumiveisProjeto(int idProjeto)
        {
            return new ConsumivelDAO().obterConsumiveisProjeto(idProjeto);
        }

        public List<CONSUMIVEL> obterConsumiveisEquipamento(int idEquipamento, int? idTipoConsumivel)
        {
            return new ConsumivelDAO().obterConsumiveisEquipamento(idEquipamento, idTipoConsumivel);
        }

        public List<CONSUMIVEL> obterListaConsumiveisLocal(int idLocal, bool ItemManutencao)
        {
            return new ConsumivelDAO().obterListaConsumiveisLocal(idLocal, ItemManutencao);
        }

        public List<CONSUMIVEL_CHAMADO> obterConsumiveisEquipamentoChamado(int idEquipamento)
        {
            return new ConsumivelDAO().obterConsumiveisEquipamentoChamado(idEquipamento);
        }
    }
}
