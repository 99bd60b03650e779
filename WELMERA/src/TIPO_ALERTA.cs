/*
 * Alert-type entity holding an id, a description and the ALERTA rows of that type, kept in a set
 * that starts empty.
 */
namespace WELMERA
{
    using System.Collections.Generic;
    
    public class TIPO_ALERTA
    {
        public TIPO_ALERTA()
        {
            this.ALERTAs = new HashSet<ALERTA>();
        }
    
        public int TIPO_ALERTA_ID { get; set; }
        public string TIPO_ALERTA_DESCRICAO { get; set; }
    
        public virtual ICollection<ALERTA> ALERTAs { get; set; }
    }
}
