/*
 * Passes FATURAMENTO_LOCACAO record operations through to data-access objects. Each method builds
 * a fresh DAO and returns its result unchanged, and the class keeps no fields, so calls share no
 * state and may come in any order.
 */
namespace VELDAFEN.Faturamento
{

    public class FaturamentoLocacaoBL
    {
        /// <summary>
        /// The int comes straight from the DAO; its meaning is set there.
        /// </summary>
        public int inserirFaturamentoLocacao(WELMERA.FATURAMENTO_LOCACAO objFatLocacao)
        {
            WELMERA.Faturamento.FaturamentoLocacaoDAO obj = new WELMERA.Faturamento.FaturamentoLocacaoDAO();

            return obj.inserirFaturamentoLocacao(objFatLocacao);                
        }

        public WELMERA.FATURAMENTO_LOCACAO ObterFaturamentoLocacao(int idFaturamentoLocacao)
        {
            WELMERA.Faturamento.FaturamentoLocacaoDAO obj = new WELMERA.Faturamento.FaturamentoLocacaoDAO();

            return obj.ObterFaturamentoLocacao(idFaturamentoLocacao);
        }


        /// <summary>
        /// Uses FaturamentoImpressaoDAO instead of the rental DAO, and returns a non-generic IList
        /// that callers must cast themselves.
        /// </summary>
        public System.Collections.IList ObtemImpressoesCobradas(int idFaturamentoLoc)
        {
            WELMERA.Faturamento.FaturamentoImpressaoDAO obj = new WELMERA.Faturamento.FaturamentoImpressaoDAO();

            return obj.ObtemImpressoesCobradas(idFaturamentoLoc);
        }


        /// <summary>
        /// idAgrupamento may be null and is passed on unchanged; the DAO decides what null selects.
        /// </summary>
        public System.Collections.Generic.List<WELMERA.FATURAMENTO_LOCACAO> ObtemListaFatLocacao(int idFaturamento, int? idAgrupamento)
        {
            WELMERA.Faturamento.FaturamentoLocacaoDAO obj = new WELMERA.Faturamento.FaturamentoLocacaoDAO();

            return obj.ObtemListaFatLocacao(idFaturamento, idAgrupamento);
        }

        public System.Collections.Generic.List<WELMERA.FILA> ObtemFilaSemAprovador(int idFaturamento)
        {
            WELMERA.Faturamento.FaturamentoLocacaoDAO obj = new WELMERA.Faturamento.FaturamentoLocacaoDAO();

            return obj.ObtemFilaSemAprovador(idFaturamento);
        }
    }
}
