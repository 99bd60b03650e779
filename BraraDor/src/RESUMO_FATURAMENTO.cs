/*
 * Holds one billing summary row per equipment: equipment count, rental value, print quantity and
 * print value. The positional constructor sets all five. The print quantity is a long while the
 * equipment count is an int.
 */
namespace BraraDor
{
    public class RESUMO_FATURAMENTO
    {
        public RESUMO_FATURAMENTO(string _EQUIPAMENTO, int _QTDE_EQUIPAMENTO, decimal _VALOR_LOCACAO, long _QTDE_IMPRESSAO, decimal _VALOR_IMPRESSAO)
        {
            EQUIPAMENTO = _EQUIPAMENTO;
            QTDE_EQUIPAMENTO = _QTDE_EQUIPAMENTO;
            VALOR_LOCACAO = _VALOR_LOCACAO;
            QTDE_IMPRESSAO = _QTDE_IMPRESSAO;
            VALOR_IMPRESSAO = _VALOR_IMPRESSAO;
        }

        public RESUMO_FATURAMENTO()
        {
        }
        
        public string EQUIPAMENTO { get; set; }
        public int QTDE_EQUIPAMENTO { get; set; }
        public decimal VALOR_LOCACAO { get; set; }
        public long QTDE_IMPRESSAO { get; set; }
        public decimal VALOR_IMPRESSAO { get; set; }
    }
}
