/*
 * A lookup of id and description, keeping the CHAMADO_JUSTIFICATIVA rows of that kind.
 */
namespace WELMERA
{
    using System.Collections.Generic;
    
    public class CHAMADO_JUSTIFICATIVA_TIPO
    {
        public CHAMADO_JUSTIFICATIVA_TIPO()
        {
            // The set begins empty, so enumerating it on a new object never meets null.
            this.CHAMADO_JUSTIFICATIVA = new HashSet<CHAMADO_JUSTIFICATIVA>();
        }
    
        public int CHAMADO_JUSTIFICATIVA_TIPO_ID { get; set; }
        public string CHAMADO_JUSTIFICATIVA_TIPO_DESCRICAO { get; set; }
    
        public virtual ICollection<CHAMADO_JUSTIFICATIVA> CHAMADO_JUSTIFICATIVA { get; set; }
    }
}
