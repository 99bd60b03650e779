/*
 * Keeps print prices for an equipment type, one per paper size and print type. Inserting builds a
 * TIPO_EQUIPAMENTO_VALOR_IMPRESSAO, sets it active and stamps it with DateTime.Now. Reads,
 * listings and deactivation pass ids straight to TipoEquipamentoValorImpressaoDAO. Each method
 * creates its own DAO and the class has no fields, so calls are independent.
 */
using WELMERA.Faturamento;
using System.Collections.Generic;
namespace VELDAFEN.Faturamento
{
    public class TipoEquipamentoValorImpressaoBL
    {
        /// <summary>
        /// The three ids together select the price row. valorImpressao goes into the VALOR_MILHEIRO
        /// field unchanged, with no scaling, so callers must supply it in the unit that field uses.
        /// </summary>
        public bool inserirTipo_Equipamento_Valor_Impressao(int idTipoEquipamento, int idTamanhoPapel, int idTipoImpressao, decimal valorImpressao)
        {
            WELMERA.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO obj = new WELMERA.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO();
            TipoEquipamentoValorImpressaoDAO DAO = new TipoEquipamentoValorImpressaoDAO();

            obj.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ATIVO = true;
            obj.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_DATA_CADASTRO = System.DateTime.Now;
            obj.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_VALOR_MILHEIRO = valorImpressao;
            obj.TIPO_IMPRESSAO_ID = idTipoImpressao;
            obj.TIPO_EQUIPAMENTO_ID = idTipoEquipamento;
            obj.TAMANHO_PAPEL_ID = idTamanhoPapel;

            return DAO.inserirTipo_Equipamento_Valor_Impressao(obj);
        }

        public WELMERA.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO obterTipo_Equipamento_Valor_Impressao(int idTipo_Equipamento_Valor_Impressao)
        {
            WELMERA.Faturamento.TipoEquipamentoValorImpressaoDAO DAO = new WELMERA.Faturamento.TipoEquipamentoValorImpressaoDAO();

            return DAO.obterTipo_Equipamento_Valor_Impressao(idTipo_Equipamento_Valor_Impressao);

        }

        /// <summary>
        /// Lists prices by equipment-type id. obterValorImpressora below takes an impressora id
        /// instead.
        /// </summary>
        public List<WELMERA.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO> obterListaTipoEquipamentoValor_Impressao(int idTipo_Equipamento)
        {
            WELMERA.Faturamento.TipoEquipamentoValorImpressaoDAO DAO = new WELMERA.Faturamento.TipoEquipamentoValorImpressaoDAO();

            return DAO.obterListaTipoEquipamentoValor_Impressao(idTipo_Equipamento);

        }

        public bool desativarTipo_Equipamento_Valor_Impressao(int idTipo_Equipamento_Valor_Impressao)
        {
            WELMERA.Faturamento.TipoEquipamentoValorImpressaoDAO DAO = new WELMERA.Faturamento.TipoEquipamentoValorImpressaoDAO();

            return DAO.desativarTipo_Equipamento_Valor_Impressao(idTipo_Equipamento_Valor_Impressao);
        }

        /// <summary>
        /// Uses the same DAO class through the using directive. The only difference from the
        /// listing above is the kind of id passed.
        /// </summary>
        public List<WELMERA.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO> obterValorImpressora(int idImpressora)
        {
            TipoEquipamentoValorImpressaoDAO DAO = new TipoEquipamentoValorImpressaoDAO();

            return DAO.obterValorImpressora(idImpressora);
        }
    }
}
