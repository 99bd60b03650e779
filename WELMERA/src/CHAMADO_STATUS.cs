/*
 * A status lookup with an id and a description, keeping a set of CHAMADO rows in CHAMADOes.
 */
namespace WELMERA
{
    using System.Collections.Generic;
    
    public class CHAMADO_STATUS
    {
        public CHAMADO_STATUS()
        {
            // Starts as an empty set rather than null.
            this.CHAMADOes = new HashSet<CHAMADO>();
        }
    
        public int CHAMADO_STATUS_ID { get; set; }
        public string CHAMADO_STATUS_DESCRICAO { get; set; }
    
        public virtual ICollection<CHAMADO> CHAMADOes { get; set; }
    }
}
