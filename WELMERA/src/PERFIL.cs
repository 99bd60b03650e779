/*
 * Maps a PERFIL row with a name and optional active flag, linked to its USUARIO rows and to
 * PERFIL_OBJETO rows pairing it with OBJETO entries.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public partial class PERFIL
    {
        public PERFIL()
        {
            this.PERFIL_OBJETO = new HashSet<PERFIL_OBJETO>();
            this.USUARIOs = new HashSet<USUARIO>();
        }
    
        public int PERFIL_ID { get; set; }
        public string PERFIL_NOME { get; set; }
        /// <summary>
        /// Null here is a third state besides true and false, which callers must handle.
        /// </summary>
        public Nullable<bool> PERFIL_ATIVO { get; set; }
    
        public virtual ICollection<PERFIL_OBJETO> PERFIL_OBJETO { get; set; }
        public virtual ICollection<USUARIO> USUARIOs { get; set; }
    }
}
