/*
 * Holds a decimal FATURAMENTO_DESCONTO_VALOR against a FATURAMENTO id, with an ATIVO flag, a date
 * and JUSTIFICATIVA text; FILA_ID is nullable, so a row need not name a FILA.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class FATURAMENTO_DESCONTO
    {
        public int FATURAMENTO_DESCONTO_ID { get; set; }
        public bool FATURAMENTO_DESCONTO_ATIVO { get; set; }
        public System.DateTime FATURAMENTO_DESCONTO_DATA_CADASTRO { get; set; }
        public string FATURAMENTO_DESCONTO_JUSTIFICATIVA { get; set; }
        public decimal FATURAMENTO_DESCONTO_VALOR { get; set; }
        public int FATURAMENTO_ID { get; set; }
        public Nullable<int> FILA_ID { get; set; }
    
        public virtual FILA FILA { get; set; }
    }
}
