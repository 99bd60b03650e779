/*
 * Ties an email string to a TIPO_ALERTA and, optionally, to a PROJETO.
 */
namespace WELMERA
{
    using System;
    
    public class ALERTA
    {
        public int ALERTA_ID { get; set; }
        /// <summary>
        /// Unlike TIPO_ALERTA_ID this id is nullable, so an ALERTA can have no PROJETO.
        /// </summary>
        public Nullable<int> PROJETO_ID { get; set; }
        public int TIPO_ALERTA_ID { get; set; }
        public string ALERTA_EMAIL { get; set; }
    
        public virtual PROJETO PROJETO { get; set; }
        public virtual TIPO_ALERTA TIPO_ALERTA { get; set; }
    }
}
