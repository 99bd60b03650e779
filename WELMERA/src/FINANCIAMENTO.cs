/*
 * Data record for a FINANCIAMENTO that may belong to a CONTRATO and owns FINANCIAMENTO_HISTORICO
 * and INVENTARIO sets, both created empty by the constructor.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class FINANCIAMENTO
    {
        public FINANCIAMENTO()
        {
            this.FINANCIAMENTO_HISTORICO = new HashSet<FINANCIAMENTO_HISTORICO>();
            INVENTARIOs = new HashSet<INVENTARIO>();
        }
    
        public int FINANCIAMENTO_ID { get; set; }
        /// <summary>
        /// Nullable, so a FINANCIAMENTO can stand with no CONTRATO.
        /// </summary>
        public Nullable<int> CONTRATO_ID { get; set; }
        public string FINANCIAMENTO_FINANCEIRA { get; set; }
        /// <summary>
        /// A short, so the largest value it can hold is 32767.
        /// </summary>
        public short FINANCIAMENTO_PRAZO { get; set; }
        public System.DateTime FINANCIAMENTO_DATA { get; set; }
        public bool FINANCIAMENTO_ATIVO { get; set; }
    
        public virtual CONTRATO CONTRATO { get; set; }
        public virtual ICollection<FINANCIAMENTO_HISTORICO> FINANCIAMENTO_HISTORICO { get; set; }
        public virtual ICollection<INVENTARIO> INVENTARIOs { get; set; }
    }
}
