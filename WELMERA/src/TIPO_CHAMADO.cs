/*
 * Entity for a CHAMADO type, with an id, a description and the CHAMADO and SLA rows tied to it.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class TIPO_CHAMADO
    {
        public TIPO_CHAMADO()
        {
            this.CHAMADOes = new HashSet<CHAMADO>();
            this.SLAs = new HashSet<SLA>();
        }
    
        public int TIPO_CHAMADO_ID { get; set; }
        public string TIPO_CHAMADO_DESCRICAO { get; set; }
        /// <summary>
        /// Nullable, so a type may lack this id; only the bare number is kept, with no reference
        /// property for it.
        /// </summary>
        public Nullable<int> TIPO_CHAMADO_PAI_ID { get; set; }
    
        public virtual ICollection<CHAMADO> CHAMADOes { get; set; }
        public virtual ICollection<SLA> SLAs { get; set; }
    }
}
