/*
 * Data record tying a FATURAMENTO to a FILA, with a day count and a value, and owning a set of
 * FATURAMENTO_IMPRESSAO rows that starts empty.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class FATURAMENTO_LOCACAO
    {
        public FATURAMENTO_LOCACAO()
        {
            // The empty set lets callers add rows at once without a null check.
            // FATURAMENTO_IMPRESSAO does not override Equals, so duplicates are judged by
            // reference.
            this.FATURAMENTO_IMPRESSAO = new HashSet<FATURAMENTO_IMPRESSAO>();
        }
    
        public int FATURAMENTO_LOCACAO_ID { get; set; }
        public int FATURAMENTO_ID { get; set; }
        public int FILA_ID { get; set; }
        public short FATURAMENTO_LOCACAO_DIAS { get; set; }
        public decimal FATURAMENTO_LOCACAO_VALOR { get; set; }
        /// <summary>
        /// Nullable, unlike FATURAMENTO_LOCACAO_DIAS, so null stays distinct from zero.
        /// </summary>
        public Nullable<short> FATURAMENTO_LOCACAO_DIAS_PARADO { get; set; }
        public System.DateTime FATURAMENTO_LOCACAO_DATA_CADASTRO { get; set; }
    
        public virtual FATURAMENTO FATURAMENTO { get; set; }
        public virtual ICollection<FATURAMENTO_IMPRESSAO> FATURAMENTO_IMPRESSAO { get; set; }
        public virtual FILA FILA { get; set; }
    }
}
