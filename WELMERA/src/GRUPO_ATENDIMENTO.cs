/*
 * Data record for a group with a description and a three-state active flag, owning CHAMADOes and
 * USUARIO_GRUPO sets that start empty.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class GRUPO_ATENDIMENTO
    {
        public GRUPO_ATENDIMENTO()
        {
            CHAMADOes = new HashSet<CHAMADO>();
            this.USUARIO_GRUPO = new HashSet<USUARIO_GRUPO>();
        }
    
        public int GRUPO_ATENDIMENTO_ID { get; set; }
        public string GRUPO_ATENDIMENTO_DESCRICAO { get; set; }
        /// <summary>
        /// Nullable bool, so null differs from false and callers must choose how to read it.
        /// </summary>
        public Nullable<bool> GRUPO_ATENDIMENTO_ATIVO { get; set; }
    
        public virtual ICollection<CHAMADO> CHAMADOes { get; set; }
        public virtual ICollection<USUARIO_GRUPO> USUARIO_GRUPO { get; set; }
    }
}
