/*
 * Holds cost totals per PARCEIRO. VALOR_TOTAL is stored on its own and is not computed here from
 * the other two values.
 */
namespace BraraDor
{
    using System;
    
    public class CHAMADO_CUSTO
    {
        public CHAMADO_CUSTO() { }

        public int QTDE_CHAMADO { get; set; }
        public string PARCEIRO { get; set; }
        public Nullable<decimal> VALOR_CHAMADO { get; set; }
        public Nullable<decimal> VALOR_DESLOCAMENTO { get; set; }
        public Nullable<decimal> VALOR_TOTAL { get; set; }
    }
}
