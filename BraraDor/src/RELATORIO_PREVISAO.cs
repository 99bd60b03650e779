/*
 * Holds one line per project and contract number. It carries the QTDE_MONO, QTDE_MONO_COLOR and
 * QTDE_COLOR page quantities, the matching billed values and FATURAMENTO_VALOR_PI. Quantities are
 * non-nullable longs that default to 0, while the values are nullable, so an absent amount stays
 * null.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;


namespace BraraDor
{
    public class RELATORIO_PREVISAO
    {
        public RELATORIO_PREVISAO() { 
        }
        public string PROJETO { get; set; }
        public string CONTRATO_NUMERO { get; set; }
        public long QTDE_MONO { get; set; }
        public long QTDE_MONO_COLOR { get; set; }
        public long QTDE_COLOR { get; set; }
        public decimal? FATURAMENTO_VALOR_MONO { get; set; }
        public decimal? FATURAMENTO_VALOR_MONO_COLOR { get; set; }
        public decimal? FATURAMENTO_VALOR_COLOR { get; set; }
        public decimal? FATURAMENTO_VALOR_PI { get; set; }
    }
}
