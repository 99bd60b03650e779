/*
 * Keeps the monthly value tied to an equipment type. Inserting builds a TIPO_EQUIPAMENTO_LOCACAO
 * with the active flag set and a DateTime.Now timestamp. Lookups go straight to
 * TipoEquipamentoLocacaoDAO by their own id, by equipment-type id or by billing id. Each call
 * creates its own DAO, so nothing is shared between calls.
 */
using System.Collections.Generic;
using WELMERA.Faturamento;

namespace VELDAFEN.Faturamento
{
    public class TipoEquipamentoLocacaoBL
    {
        /// <summary>
        /// ValorMensal is stored as a decimal without checks, so a value such as 1500.50 keeps its
        /// cents. Zero or negative amounts are passed on unchanged.
        /// </summary>
        public bool inserirTipoEquipamentoLocacao(decimal ValorMensal, int idTipoEquipamento)
        {
            WELMERA.TIPO_EQUIPAMENTO_LOCACAO obj = new WELMERA.TIPO_EQUIPAMENTO_LOCACAO();
            TipoEquipamentoLocacaoDAO DAO = new TipoEquipamentoLocacaoDAO();

            obj.TIPO_EQUIPAMENTO_ID = idTipoEquipamento;
            obj.TIPO_EQUIPAMENTO_LOCACAO_ATIVO = true;
            obj.TIPO_EQUIPAMENTO_LOCACAO_DATA_CADASTRO = System.DateTime.Now;
            obj.TIPO_EQUIPAMENTO_LOCACAO_VALOR_MENSAL = ValorMensal;

            return DAO.inserirTipoEquipamentoLocacao(obj);
        }

        public WELMERA.TIPO_EQUIPAMENTO_LOCACAO obterTipoEquipamentoLocacao(int idTipoEquipamentoLocacao)
        {
            WELMERA.Faturamento.TipoEquipamentoLocacaoDAO DAO = new WELMERA.Faturamento.TipoEquipamentoLocacaoDAO();

            return DAO.obterTipoEquipamentoLocacao(idTipoEquipamentoLocacao);

        }

        public bool desativarTipoEquipamentoLocacao(int idTipoEquipamentoLocacao)
        {
            WELMERA.Faturamento.TipoEquipamentoLocacaoDAO DAO = new WELMERA.Faturamento.TipoEquipamentoLocacaoDAO();

            return DAO.desativarTipoEquipamentoLocacao(idTipoEquipamentoLocacao);
        }

        /// <summary>
        /// Returns one record, not a list, for an equipment-type id; the DAO decides which one.
        /// </summary>
        public WELMERA.TIPO_EQUIPAMENTO_LOCACAO obterTipoEquipamentoLocacaoPorEquipamento(int idTipoEquipamento)
        {
            TipoEquipamentoLocacaoDAO DAO = new TipoEquipamentoLocacaoDAO();

            return DAO.obterTipoEquipamentoLocacaoPorEquipamento(idTipoEquipamento); 
        }

        /// <summary>
        /// Keys on a billing id instead of an equipment id, giving the monthly values linked to
        /// that billing.
        /// </summary>
        public List<WELMERA.TIPO_EQUIPAMENTO_LOCACAO> obterTipoEquipamentoLocacaoFaturamento(int idFaturamento)
        {
            TipoEquipamentoLocacaoDAO DAO = new TipoEquipamentoLocacaoDAO();

            return DAO.obterTipoEquipamentoLocacaoFaturamento(idFaturamento);
        }
    }
}
