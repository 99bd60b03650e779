/*
 * Toner-type entity with an id, a description and the TONER rows of that type, held in a set that
 * starts empty.
 */
namespace WELMERA
{
    using System.Collections.Generic;
    
    public class TIPO_TONER
    {
        public TIPO_TONER()
        {
            this.TONERs = new HashSet<TONER>();
        }
    
        public int TIPO_TONER_ID { get; set; }
        public string TIPO_TONER_DESCRICAO { get; set; }
    
        public virtual ICollection<TONER> TONERs { get; set; }
    }
}
