/*
 * A CIDADE row with a name and a required ESTADO_ID, plus sets of CLIENTE, FERIADO and LOCAL rows
 * linked to it.
 */
namespace WELMERA
{
    using System.Collections.Generic;
    
    public class CIDADE
    {
        public CIDADE()
        {
            // All three sets start empty, so they can be filled or read without null checks.
            this.CLIENTE = new HashSet<CLIENTE>();
            this.FERIADOes = new HashSet<FERIADO>();
            this.LOCALs = new HashSet<LOCAL>();
        }
    
        public int CIDADE_ID { get; set; }
        public string CIDADE_NOME { get; set; }
        public int ESTADO_ID { get; set; }
    
        public virtual ESTADO ESTADO { get; set; }
        public virtual ICollection<CLIENTE> CLIENTE { get; set; }
        public virtual ICollection<FERIADO> FERIADOes { get; set; }
        public virtual ICollection<LOCAL> LOCALs { get; set; }
    }
}
