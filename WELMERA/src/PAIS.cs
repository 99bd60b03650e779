/*
 * Maps a PAIS row with an id and description, and collects the ESTADO and FERIADO rows referencing
 * it; the constructor starts both collections empty.
 */
namespace WELMERA
{
    using System.Collections.Generic;
    
    public partial class PAIS
    {
        public PAIS()
        {
            this.ESTADO = new HashSet<ESTADO>();
            this.FERIADOes = new HashSet<FERIADO>();
        }
    
        public int PAIS_ID { get; set; }
        public string PAIS_DESCRICACAO { get; set; }
    
        public virtual ICollection<ESTADO> ESTADO { get; set; }
        public virtual ICollection<FERIADO> FERIADOes { get; set; }
    }
}
