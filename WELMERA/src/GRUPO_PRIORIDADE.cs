/*
 * Lookup record with an id and a description, holding the SLA rows that refer to it in a set that
 * starts empty.
 */
namespace WELMERA
{
    using System.Collections.Generic;
    
    public class GRUPO_PRIORIDADE
    {
        public GRUPO_PRIORIDADE()
        {
            SLAs = new HashSet<SLA>();
        }
    
        public int GRUPO_PRIORIDADE_ID { get; set; }
        public string GRUPO_PRIORIDADE_DESCRICAO { get; set; }
    
        public virtual ICollection<SLA> SLAs { get; set; }
    }
}
