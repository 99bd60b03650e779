/*
 * Plain data record with no behaviour of its own. Each key such as FATURAMENTO_ID sits beside a
 * reference property of the matching type, and the class does not keep the two in step, so a
 * caller who sets one must set or reload the other.
 */
namespace WELMERA
{
    using System;
    
    public class FATURAMENTO_IMPRESSAO
    {
        public long FATURAMENTO_IMPRESSAO_ID { get; set; }
        public int FATURAMENTO_ID { get; set; }
        public int FATURAMENTO_LOCACAO_ID { get; set; }
        public int IMPRESSORA_ID { get; set; }
        public int TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ID { get; set; }
        public decimal FATURAMENTO_IMPRESSAO_VALOR_UNITARIO { get; set; }
        public long FATURAMENTO_IMPRESSAO_CONTADOR_INICIAL { get; set; }
        public long FATURAMENTO_IMPRESSAO_CONTADOR_FINAL { get; set; }
        /// <summary>
        /// Stored apart from the two counters above and never computed here: with INICIAL 1000 and
        /// FINAL 1500 it keeps whatever was assigned, not 500.
        /// </summary>
        public long FATURAMENTO_IMPRESSAO_CONTADOR_QTDE { get; set; }
        public System.DateTime FATURAMENTO_IMPRESSAO_DATA_CADASTRO { get; set; }
    
        public virtual FATURAMENTO FATURAMENTO { get; set; }
        public virtual FATURAMENTO_LOCACAO FATURAMENTO_LOCACAO { get; set; }
        public virtual IMPRESSORA IMPRESSORA { get; set; }
        public virtual TIPO_EQUIPAMENTO_VALOR_IMPRESSAO TIPO_EQUIPAMENTO_VALOR_IMPRESSAO { get; set; }
    }
}
