/*
 * Ties an ACESSORIO and a FILA to a FATURAMENTO with a decimal value; it navigates to ACESSORIO
 * and FILA but holds FATURAMENTO only as an id.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class FATURAMENTO_ACESSORIO
    {
        public int FATURAMENTO_ACESSORIO_ID { get; set; }
        public int ACESSORIO_ID { get; set; }
        public decimal FATURAMENTO_ACESSORIO_VALOR { get; set; }
        public int FATURAMENTO_ID { get; set; }
        public int FILA_ID { get; set; }
    
        public virtual ACESSORIO ACESSORIO { get; set; }
        public virtual FILA FILA { get; set; }
    }
}
