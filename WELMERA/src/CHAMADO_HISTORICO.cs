/*
 * Logs a description and an observation written by a USUARIO on a CHAMADO, at a required date.
 */
namespace WELMERA
{
    using System;
    
    public class CHAMADO_HISTORICO
    {
        public int CHAMADO_HISTORICO_ID { get; set; }
        public int CHAMADO_ID { get; set; }
        public int USUARIO_ID { get; set; }
        public string CHAMADO_HISTORICO_DESCRICAO { get; set; }
        public System.DateTime CHAMADO_HISTORICO_DATA { get; set; }
        public string CHAMADO_HISTORICO_OBSERVACAO { get; set; }
        /// <summary>
        /// A nullable bool, so null differs from false, and it is separate from the int
        /// CHAMADO_ITERACAO on CHAMADO.
        /// </summary>
        public Nullable<bool> CHAMADO_HISTORICO_ITERACAO { get; set; }
    
        public virtual USUARIO USUARIO { get; set; }
        public virtual CHAMADO CHAMADO { get; set; }
    }
}
