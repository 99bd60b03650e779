/*
 * Contract-type entity with an id, a description and the CONTRATO rows of that type, kept in a set
 * that starts empty.
 */
namespace WELMERA
{
    using System.Collections.Generic;
    
    public class TIPO_CONTRATO
    {
        public TIPO_CONTRATO()
        {
            this.CONTRATOes = new HashSet<CONTRATO>();
        }
    
        public int TIPO_CONTRATO_ID { get; set; }
        public string TIPO_CONTRATO_DESCRICAO { get; set; }
    
        public virtual ICollection<CONTRATO> CONTRATOes { get; set; }
    }
}
