/*
 * Pairs a USUARIO with a PROJETO, by id and by reference, and adds a three-state active flag.
 */
namespace WELMERA
{
    using System;
    
    public class APROVADOR_SOLICITACAO
    {
        public int APROVADOR_SOLICITACAO_ID { get; set; }
        public int PROJETO_ID { get; set; }
        public int USUARIO_ID { get; set; }
        /// <summary>
        /// As a nullable bool this flag can be null, true or false, so a test for false does not
        /// match null.
        /// </summary>
        public Nullable<bool> APROVADOR_SOLICITACAO_ATIVO { get; set; }
    
        public virtual PROJETO PROJETO { get; set; }
        public virtual USUARIO USUARIO { get; set; }
    }
}
