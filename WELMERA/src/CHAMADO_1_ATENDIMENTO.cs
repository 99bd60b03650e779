/*
 * Records that a USUARIO acted on a CHAMADO, with an optional date and an optional
 * CHAMADO_1_ATENDIMENTO_ACAO.
 */
namespace WELMERA
{
    using System;
    
    public class CHAMADO_1_ATENDIMENTO
    {
        public int CHAMADO_1_ATENDIMENTO_ID { get; set; }
        public int CHAMADO_ID { get; set; }
        public int USUARIO_ID { get; set; }
        /// <summary>
        /// The date and CHAMADO_1_ATENDIMENTO_ACAO_ID are both nullable, so a row can exist with
        /// neither.
        /// </summary>
        public Nullable<System.DateTime> CHAMADO_1_ATENDIMENTO_DATA { get; set; }
        public Nullable<int> CHAMADO_1_ATENDIMENTO_ACAO_ID { get; set; }
    
        public virtual CHAMADO CHAMADO { get; set; }
        public virtual CHAMADO_1_ATENDIMENTO_ACAO CHAMADO_1_ATENDIMENTO_ACAO { get; set; }
        public virtual USUARIO USUARIO { get; set; }
    }
}
