/*
 * Consumable-type entity with an id, a description and the CONSUMIVEL rows that use the type,
 * created empty by the constructor.
 */
namespace WELMERA
{
    using System.Collections.Generic;
    
    public class TIPO_CONSUMIVEL
    {
        public TIPO_CONSUMIVEL()
        {
            this.CONSUMIVELs = new HashSet<CONSUMIVEL>();
        }
    
        public int TIPO_CONSUMIVEL_ID { get; set; }
        public string TIPO_CONSUMIVEL_DESCRICAO { get; set; }
    
        public virtual ICollection<CONSUMIVEL> CONSUMIVELs { get; set; }
    }
}
