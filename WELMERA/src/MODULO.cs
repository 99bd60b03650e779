/*
 * Maps a MODULO row with an id, a name and a menu order, plus the OBJETO rows that point back to
 * it.
 */
namespace WELMERA
{
    using System.Collections.Generic;
    
    public partial class MODULO
    {
        public MODULO()
        {
            this.OBJETOes = new HashSet<OBJETO>();
        }
    
        public int MODULO_ID { get; set; }
        public string MODULO_NOME { get; set; }
        public int MODULO_ORDEM_MENU { get; set; }
    
        public virtual ICollection<OBJETO> OBJETOes { get; set; }
    }
}
