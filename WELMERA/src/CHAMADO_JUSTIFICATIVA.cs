/*
 * Attaches a description and an optional date to a CHAMADO, classified by a required
 * CHAMADO_JUSTIFICATIVA_TIPO.
 */
namespace WELMERA
{
    using System;
    
    public class CHAMADO_JUSTIFICATIVA
    {
        public int CHAMADO_JUSTIFICATIVA_ID { get; set; }
        public int CHAMADO_ID { get; set; }
        public int CHAMADO_JUSTIFICATIVA_TIPO_ID { get; set; }
        public string CHAMADO_JUSTIFICATIVA_DESCRICAO { get; set; }
        /// <summary>
        /// Nullable, so a row can have no date, unlike the required ids above.
        /// </summary>
        public Nullable<System.DateTime> CHAMADO_JUSTIFICATIVA_DATA { get; set; }
    
        public virtual CHAMADO CHAMADO { get; set; }
        public virtual CHAMADO_JUSTIFICATIVA_TIPO CHAMADO_JUSTIFICATIVA_TIPO { get; set; }
    }
}
