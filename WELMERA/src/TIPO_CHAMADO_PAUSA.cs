/*
 * Entity for a CHAMADO_PAUSA type: an id, a description, and the CHAMADO_PAUSA rows of that type,
 * which start as an empty set.
 */
namespace WELMERA
{
    using System.Collections.Generic;
    
    public class TIPO_CHAMADO_PAUSA
    {
        public TIPO_CHAMADO_PAUSA()
        {
            this.CHAMADO_PAUSA = new HashSet<CHAMADO_PAUSA>();
        }
    
        public int TIPO_CHAMADO_PAUSA_ID { get; set; }
        public string TIPO_CHAMADO_PAUSA_DESCRICAO { get; set; }
    
        public virtual ICollection<CHAMADO_PAUSA> CHAMADO_PAUSA { get; set; }
    }
}
