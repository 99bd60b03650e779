/*
 * Holds an ESTADO row with its PAIS navigation and two collections, CIDADE and FERIADO; the
 * constructor sets both collections to empty HashSets, so neither is null on a new instance.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class ESTADO
    {
        public ESTADO()
        {
            this.CIDADE = new HashSet<CIDADE>();
            this.FERIADO = new HashSet<FERIADO>();
        }
    
        public int ESTADO_ID { get; set; }
        public string ESTADO_NOME { get; set; }
        public int PAIS_ID { get; set; }
    
        public virtual ICollection<CIDADE> CIDADE { get; set; }
        public virtual ICollection<FERIADO> FERIADO { get; set; }
        public virtual PAIS PAIS { get; set; }
    }
}
