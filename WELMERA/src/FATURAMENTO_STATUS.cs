/*
 * Lookup record pairing an integer id with a description and holding the FATURAMENTO rows that
 * refer to it.
 */
namespace WELMERA
{
    using System.Collections.Generic;
    
    public class FATURAMENTO_STATUS
    {
        public FATURAMENTO_STATUS()
        {
            // Starts empty so rows can be added right away.
            FATURAMENTOes = new HashSet<FATURAMENTO>();
        }
    
        public int FATURAMENTO_STATUS_ID { get; set; }
        public string FATURAMENTO_STATUS_DESCRICAO { get; set; }
    
        public virtual ICollection<FATURAMENTO> FATURAMENTOes { get; set; }
    }
}
