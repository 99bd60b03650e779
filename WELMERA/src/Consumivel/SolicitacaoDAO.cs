namespace WELMERA.Consumivel
{
    using BraraDor;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Data access for supply requests (SOLICITACAO_CONSUMIVEL). Errors are swallowed and reported
    /// as 0, false or null.
    /// </summary>
    public class SolicitacaoDAO
    {
        /// <summary>
        /// Returns the generated request id, or 0 with the error message in erro. idUsuario is not
        /// used; the requester is the USUARIO_SOLICITANTE already set on sc.
        /// </summary>
        public int inserirSolicitacaoConsumivel(SOLICITACAO_CONSUMIVEL sc, out string erro, int idUsuario)
        {
            erro = string.Empty;
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                ent.SOLICITACAO_CONSUMIVEL.Add(sc);
                ent.SaveChanges();
                return sc.SOLICITACAO_CONSUMIVEL_ID;
            }
            catch (Exception ex)
            {
                erro = ex.Message + " - " + ex.InnerException;
                return 0;
            }
        }

        public SOLICITACAO_CONSUMIVEL obterSolicitcao(int idSolicitacao)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                return ent.SOLICITACAO_CONSUMIVEL.Where(s => s.SOLICITACAO_CONSUMIVEL_ID == idSolicitacao).FirstOrDefault();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Copies every scalar field of sc onto the stored row of the same id; sc may come from
        /// another context. An unknown id throws on the null row and gives false. idUsuario is not
        /// used.
        /// </summary>
        public bool AtualizaSolicitacao(SOLICITACAO_CONSUMIVEL sc, int idUsuario)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                SOLICITACAO_CONSUMIVEL objPesq = ent.SOLICITACAO_CONSUMIVEL.Where(s => s.SOLICITACAO_CONSUMIVEL_ID == sc.SOLICITACAO_CONSUMIVEL_ID).FirstOrDefault();
                ent.Entry(objPesq).CurrentValues.SetValues(sc);
                ent.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public List<SOLICITACAO_STATUS> ObterSolicitacaoStatus()
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                return ent.SOLICITACAO_STATUS.OrderBy(s => s.SOLICITACAO_STATUS_ID).ToList();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Requests for the report and its export. Every null (or empty string) argument filters
        /// nothing; the text filters match exactly. Dates bound the request date, both inclusive.
        /// chamado true keeps requests opened from a ticket, false those without one.
        /// </summary>
        public List<SOLICITACAO_RELATORIO> ObterSolicitacaoSuprimentos(DateTime? dtInicio, DateTime? dtFim, string Serial, string Codigo, int? Status, int? idProjeto, int? idAgrupamento, int? idLocal, string pedido, int? protocolo, int? idTipoConsumivel, string partnumber, bool? chamado)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                bool semSerial = string.IsNullOrEmpty(Serial);
                bool semCodigo = string.IsNullOrEmpty(Codigo);
                bool semPedido = string.IsNullOrEmpty(pedido);
                bool semPartnumber = string.IsNullOrEmpty(partnumber);
                var lista = ent.SOLICITACAO_CONSUMIVEL.Where(s => (dtInicio == null || s.SOLICITACAO_CONSUMIVEL_DATA_SOLICITACAO >= dtInicio)
                    && (dtFim == null || s.SOLICITACAO_CONSUMIVEL_DATA_SOLICITACAO <= dtFim)
                    && (semSerial || s.INVENTARIO.INVENTARIO_SERIAL == Serial)
                    && (semCodigo || s.LOCAL.LOCAL_CODIGO == Codigo)
                    && (Status == null || s.SOLICITACAO_STATUS_ID == Status)
                    && (idProjeto == null || s.LOCAL.AGRUPAMENTO.PROJETO_ID == idProjeto)
                    && (idAgrupamento == null || s.LOCAL.AGRUPAMENTO_ID == idAgrupamento)
                    && (idLocal == null || s.LOCAL_ID == idLocal)
                    && (semPedido || s.SOLICITACAO_CONSUMIVEL_NUMERO_ERP == pedido)
                    && (protocolo == null || s.SOLICITACAO_CONSUMIVEL_ID == protocolo)
                    && (idTipoConsumivel == null || s.CONSUMIVEL.TIPO_CONSUMIVEL_ID == idTipoConsumivel)
                    && (semPartnumber || s.CONSUMIVEL.CONSUMIVEL_PART_NUMBER == partnumber)
                    && (chamado == null || (chamado == true && s.CHAMADO_ID != null) || (chamado == false && s.CHAMADO_ID == null)));
                return montarRelatorio(ent, lista);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Shorter form of the report: no place, protocol, supply type or part number filter.
        /// </summary>
        public List<SOLICITACAO_RELATORIO> ObterSolicitacaoSuprimentos(DateTime? dtInicio, DateTime? dtFim, string Serial, string Codigo, int? Status, int? idProjeto, int? idAgrupamento, string pedido, bool chamados)
        {
            return ObterSolicitacaoSuprimentos(dtInicio, dtFim, Serial, Codigo, Status, idProjeto, idAgrupamento, null, pedido, null, null, null, chamados);
        }

        /// <summary>
        /// Supplies billed with a period: requests of the project delivered (status 4, Entregue)
        /// with a delivery date inside the period, both bounds inclusive. A null argument filters
        /// nothing.
        /// </summary>
        public List<SOLICITACAO_RELATORIO> ObterSolicitacaoFaturamento(DateTime? dtInicio, DateTime? dtFim, int? idProjeto, int? idConsumivel)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                var lista = ent.SOLICITACAO_CONSUMIVEL.Where(s => s.SOLICITACAO_STATUS_ID == 4
                    && (dtInicio == null || s.SOLICITACAO_CONSUMIVEL_DATA_ENTREGA >= dtInicio)
                    && (dtFim == null || s.SOLICITACAO_CONSUMIVEL_DATA_ENTREGA <= dtFim)
                    && (idProjeto == null || s.LOCAL.AGRUPAMENTO.PROJETO_ID == idProjeto)
                    && (idConsumivel == null || s.CONSUMIVEL_ID == idConsumivel));
                return montarRelatorio(ent, lista);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The previous request of the same supply at the same place (and inventory item, when
        /// given), other than idSolicitacao itself; latest request date first.
        /// </summary>
        public SOLICITACAO_CONSUMIVEL ObterUltimaSolicitacao(int idSolicitacao, int idConsumivel, int? idInventario, int idLocal)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                return ent.SOLICITACAO_CONSUMIVEL.Where(s => s.SOLICITACAO_CONSUMIVEL_ID != idSolicitacao
                    && s.CONSUMIVEL_ID == idConsumivel
                    && s.LOCAL_ID == idLocal
                    && (idInventario == null || s.INVENTARIO_ID == idInventario))
                    .OrderByDescending(s => s.SOLICITACAO_CONSUMIVEL_DATA_SOLICITACAO).FirstOrDefault();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// True when the serial's inventory item has an open request of the supply, that is one
        /// neither delivered (status 4) nor cancelled (status 5). A failed query also gives false.
        /// </summary>
        public bool existePedido(int idConsumivel, string serial)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                return ent.SOLICITACAO_CONSUMIVEL.Any(s => s.CONSUMIVEL_ID == idConsumivel
                    && s.INVENTARIO.INVENTARIO_SERIAL == serial
                    && s.SOLICITACAO_STATUS_ID != 4 && s.SOLICITACAO_STATUS_ID != 5);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Latest request, by request date, of a supply of the given toner type for the printer's
        /// inventory item.
        /// </summary>
        public SOLICITACAO_CONSUMIVEL obterUltimaSolicitacao(int idImpressora, int idTipoToner)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                return (from s in ent.SOLICITACAO_CONSUMIVEL
                        join i in ent.IMPRESSORAs on s.INVENTARIO_ID equals (int?)i.INVENTARIO_ID
                        where i.IMPRESSORA_ID == idImpressora && s.CONSUMIVEL.TIPO_TONER_ID == idTipoToner
                        orderby s.SOLICITACAO_CONSUMIVEL_DATA_SOLICITACAO descending
                        select s).FirstOrDefault();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Requests of the printer's inventory item, latest first.
        /// </summary>
        public List<SOLICITACAO_CONSUMIVEL> obterSolicitacaoImpressora(int idImpressora)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                return (from s in ent.SOLICITACAO_CONSUMIVEL
                        join i in ent.IMPRESSORAs on s.INVENTARIO_ID equals (int?)i.INVENTARIO_ID
                        where i.IMPRESSORA_ID == idImpressora
                        orderby s.SOLICITACAO_CONSUMIVEL_DATA_SOLICITACAO descending
                        select s).ToList();
            }
            catch
            {
                return null;
            }
        }

        public List<SOLICITACAO_CONSUMIVEL> obterSolicitacaoChamado(int idChamado)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                return ent.SOLICITACAO_CONSUMIVEL.Where(s => s.CHAMADO_ID == idChamado).ToList();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Requests still in status 1 (Solicitado), oldest first.
        /// </summary>
        public List<SOLICITACAO_CONSUMIVEL> obterSolicitacaoPendente()
        {
            try
            {
                int pendente = (int)WELMERA.Enum.EnumStatusSolicitacao.PENDENTE;
                LORNEVIKEntities ent = new LORNEVIKEntities();
                return ent.SOLICITACAO_CONSUMIVEL.Where(s => s.SOLICITACAO_STATUS_ID == pendente).OrderBy(s => s.SOLICITACAO_CONSUMIVEL_DATA_SOLICITACAO).ToList();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Requests of the project's places made on or after dtInicio, for supplies of type tipo
        /// (TIPO_CONSUMIVEL_ID; 2 is paper).
        /// </summary>
        public List<SOLICITACAO_CONSUMIVEL> obterSolicitacaoProjeto(int idProjeto, DateTime dtInicio, int tipo = 2)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                return ent.SOLICITACAO_CONSUMIVEL.Where(s => s.LOCAL.AGRUPAMENTO.PROJETO_ID == idProjeto
                    && s.SOLICITACAO_CONSUMIVEL_DATA_SOLICITACAO >= dtInicio
                    && s.CONSUMIVEL.TIPO_CONSUMIVEL_ID == tipo).ToList();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Requests opened from a ticket; a null idSolicitacao returns all of them.
        /// </summary>
        public List<SOLICITACAO_RELATORIO> ObterProtocoloChamado(int idChamado, int? idSolicitacao)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                var lista = ent.SOLICITACAO_CONSUMIVEL.Where(s => s.CHAMADO_ID == idChamado && (idSolicitacao == null || s.SOLICITACAO_CONSUMIVEL_ID == idSolicitacao));
                return montarRelatorio(ent, lista);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// One report row per request, oldest first. Requester and attendant are joined by their
        /// id columns; inventory, attendant and ticket may be missing.
        /// </summary>
        private List<SOLICITACAO_RELATORIO> montarRelatorio(LORNEVIKEntities ent, IQueryable<SOLICITACAO_CONSUMIVEL> solicitacoes)
        {
            return (from s in solicitacoes
                    join us in ent.USUARIOs on s.USUARIO_SOLICITANTE equals us.USUARIO_ID
                    join ua in ent.USUARIOs on s.USUARIO_ATENDENTE_ID equals (int?)ua.USUARIO_ID into atendentes
                    from ua in atendentes.DefaultIfEmpty()
                    orderby s.SOLICITACAO_CONSUMIVEL_DATA_SOLICITACAO
                    select new SOLICITACAO_RELATORIO
                    {
                        SOLICITACAO_CONSUMIVEL_ID = s.SOLICITACAO_CONSUMIVEL_ID,
                        CONSUMIVEL_DESCRICAO = s.CONSUMIVEL.CONSUMIVEL_DESCRICAO,
                        CONSUMIVEL_PART_NUMBER = s.CONSUMIVEL.CONSUMIVEL_PART_NUMBER,
                        TIPO_CONSUMIVEL_ID = s.CONSUMIVEL.TIPO_CONSUMIVEL_ID,
                        TIPO_TONER_ID = s.CONSUMIVEL.TIPO_TONER_ID,
                        USUARIO_SOLICITANTE = us.USUARIO_NOME,
                        USUARIO_ATENDENTE = ua.USUARIO_NOME,
                        LOCAL_ID = s.LOCAL_ID,
                        LOCAL_CODIGO = s.LOCAL.LOCAL_CODIGO,
                        LOCAL_NOME = s.LOCAL.LOCAL_NOME,
                        LOCAL_ENDERECO = s.LOCAL.LOCAL_ENDERECO,
                        AGRUPAMENTO_DESCRICAO = s.LOCAL.AGRUPAMENTO.AGRUPAMENTO_DESCRICAO,
                        SOLICITACAO_STATUS_ID = s.SOLICITACAO_STATUS_ID,
                        SOLICITACAO_STATUS_DESCRICAO = s.SOLICITACAO_STATUS.SOLICITACAO_STATUS_DESCRICAO,
                        INVENTARIO_SERIAL = s.INVENTARIO.INVENTARIO_SERIAL,
                        SOLICITACAO_CONSUMIVEL_DATA_SOLICITACAO = s.SOLICITACAO_CONSUMIVEL_DATA_SOLICITACAO,
                        SOLICITACAO_CONSUMIVEL_QUANTIDADE = s.SOLICITACAO_CONSUMIVEL_QUANTIDADE,
                        SOLICITACAO_CONSUMIVEL_OBSERVACAO = s.SOLICITACAO_CONSUMIVEL_OBSERVACAO,
                        SOLICITACAO_CONSUMIVEL_DATA_ENTREGA = s.SOLICITACAO_CONSUMIVEL_DATA_ENTREGA,
                        SOLICITACAO_CONSUMIVEL_ENTREGUE = s.SOLICITACAO_CONSUMIVEL_ENTREGUE,
                        SOLICITACAO_CONSUMIVEL_NUMERO_ERP = s.SOLICITACAO_CONSUMIVEL_NUMERO_ERP,
                        SOLICITACAO_CONSUMIVEL_RECEBEDOR = s.SOLICITACAO_CONSUMIVEL_RECEBEDOR,
                        SOLICITACAO_CONSUMIVEL_RECEBEDOR_DOCUMENTO = s.SOLICITACAO_CONSUMIVEL_RECEBEDOR_DOCUMENTO,
                        SOLICITACAO_CONSUMIVEL_CONTADOR_GERAL = s.SOLICITACAO_CONSUMIVEL_CONTADOR_GERAL,
                        SOLICITACAO_CONSUMIVEL_CONTADOR_COLOR = s.SOLICITACAO_CONSUMIVEL_CONTADOR_COLOR,
                        SOLICITACAO_CONSUMIVEL_DATA_EMISSAO = s.SOLICITACAO_CONSUMIVEL_DATA_EMISSAO,
                        SOLICITACAO_CONSUMIVEL_DATA_PREVISAO = s.SOLICITACAO_CONSUMIVEL_DATA_PREVISAO,
                        SOLICITACAO_CONSUMIVEL_EMAIL = s.SOLICITACAO_CONSUMIVEL_EMAIL,
                        CHAMADO_ID = s.CHAMADO_ID,
                        SOLICITACAO_CONSUMIVEL_VALOR = s.SOLICITACAO_CONSUMIVEL_VALOR
                    }).ToList();
        }
    }
}
