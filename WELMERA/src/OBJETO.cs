/*
 * Maps an OBJETO row holding a name, URL and image, optionally belonging to a MODULO, and linked
 * to the LOG and PERFIL_OBJETO rows that reference it.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public partial class OBJETO
    {
        public OBJETO()
        {
            this.LOGs = new HashSet<LOG>();
            this.PERFIL_OBJETO = new HashSet<PERFIL_OBJETO>();
        }
    
        public int OBJETO_ID { get; set; }
        /// <summary>
        /// Null means the object belongs to no module, so the MODULO navigation then stays null.
        /// </summary>
        public Nullable<int> MODULO_ID { get; set; }
        public string OBJETO_NOME { get; set; }
        public string OBJETO_URL { get; set; }
        public string OBJETO_IMAGEM { get; set; }
    
        public virtual ICollection<LOG> LOGs { get; set; }
        public virtual MODULO MODULO { get; set; }
        public virtual ICollection<PERFIL_OBJETO> PERFIL_OBJETO { get; set; }
    }
}
