/*
 * Holds one report row of consumption for a client cost centre, with up to five equipment-type
 * slots. Each slot carries a name, an id, a rental value and a print value. The positional
 * constructor fills the cost-centre fields and slot 1. The parameterless one leaves everything at
 * defaults, so callers can set properties one by one. Neither constructor sets PERIODO or
 * AGRUPAMENTO_DESCRICAO.
 */
namespace BraraDor
{
    public class REL_CONSUMO_CENTROCUSTO
    {
        /// <summary>
        /// Only the first type slot is filled here; slots 2 to 5 keep their defaults.
        /// </summary>
        public REL_CONSUMO_CENTROCUSTO(string _CENTRO_CUSTO_CLIENTE_NOME, string _TIPO_EQUIPAMENTO_NOME, int _CENTRO_CUSTO_CLIENTE_ID, int _TIPO_EQUIPAMENTO_ID, int _QTDE_IMPRESSORA, decimal _VALOR_LOCACAO, decimal _VALOR_IMPRESSAO)
        {
            CENTRO_CUSTO_CLIENTE_NOME = _CENTRO_CUSTO_CLIENTE_NOME;
            CENTRO_CUSTO_CLIENTE_ID = _CENTRO_CUSTO_CLIENTE_ID;
            QTDE_IMPRESSORA = _QTDE_IMPRESSORA;
            TIPO_EQUIPAMENTO_NOME_1 = _TIPO_EQUIPAMENTO_NOME;
            TIPO_EQUIPAMENTO_ID_1 = _TIPO_EQUIPAMENTO_ID;
            VALOR_LOCACAO_1 = _VALOR_LOCACAO;
            VALOR_IMPRESSAO_1 = _VALOR_IMPRESSAO;
        }

        public REL_CONSUMO_CENTROCUSTO()
        {
        }

        public string PERIODO { get; set; }
        public string AGRUPAMENTO_DESCRICAO { get; set; }
        public string CENTRO_CUSTO_CLIENTE_NOME { get; set; }
        /// <summary>
        /// The _2 to _5 properties can only be filled through their setters. Until then their names
        /// are null and their ids and values are zero.
        /// </summary>
        public string TIPO_EQUIPAMENTO_NOME_1 { get; set; }
        public int TIPO_EQUIPAMENTO_ID_1 { get; set; }
        public decimal VALOR_LOCACAO_1 { get; set; }
        public decimal VALOR_IMPRESSAO_1 { get; set; }
        public string TIPO_EQUIPAMENTO_NOME_2 { get; set; }
        public int TIPO_EQUIPAMENTO_ID_2 { get; set; }
        public decimal VALOR_LOCACAO_2 { get; set; }
        public decimal VALOR_IMPRESSAO_2 { get; set; }
        public string TIPO_EQUIPAMENTO_NOME_3 { get; set; }
        public int TIPO_EQUIPAMENTO_ID_3 { get; set; }
        public decimal VALOR_LOCACAO_3 { get; set; }
        public decimal VALOR_IMPRESSAO_3 { get; set; }
        public string TIPO_EQUIPAMENTO_NOME_4 { get; set; }
        public int TIPO_EQUIPAMENTO_ID_4 { get; set; }
        public decimal VALOR_LOCACAO_4 { get; set; }
        public decimal VALOR_IMPRESSAO_4 { get; set; }
        public string TIPO_EQUIPAMENTO_NOME_5 { get; set; }
        public int TIPO_EQUIPAMENTO_ID_5 { get; set; }
        public decimal VALOR_LOCACAO_5 { get; set; }
        public decimal VALOR_IMPRESSAO_5 { get; set; }
        public int CENTRO_CUSTO_CLIENTE_ID { get; set; }
        /// <summary>
        /// QTDE_IMPRESSORA is a single count for the whole row, not one per slot. It comes from the
        /// constructor's _QTDE_IMPRESSORA argument.
        /// </summary>
        public int QTDE_IMPRESSORA { get; set; }
    }
}
