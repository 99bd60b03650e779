/*
 * Records one pause on a CHAMADO: a required start, an optional end, a text and an optional
 * TIPO_CHAMADO_PAUSA.
 */
namespace WELMERA
{
    using System;
    
    public class CHAMADO_PAUSA
    {
        public int CHAMADO_PAUSA_ID { get; set; }
        public int CHAMADO_ID { get; set; }
        public System.DateTime CHAMADO_PAUSA_INICIO { get; set; }
        /// <summary>
        /// A null end means no end is recorded, and nothing here checks that the end comes after
        /// the start.
        /// </summary>
        public Nullable<System.DateTime> CHAMADO_PAUSA_FIM { get; set; }
        public string CHAMADO_PAUSA_JUSTIFICATIVA { get; set; }
        public Nullable<int> TIPO_CHAMADO_PAUSA_ID { get; set; }
    
        public virtual CHAMADO CHAMADO { get; set; }
        public virtual TIPO_CHAMADO_PAUSA TIPO_CHAMADO_PAUSA { get; set; }
    }
}
