/*
 * Holds one ACESSORIO row: an int id, a description, an active flag, and three collections of
 * linked records, each of which the constructor sets to an empty HashSet.
 */
namespace WELMERA
{
    using System.Collections.Generic;
    
    public class ACESSORIO
    {
        public ACESSORIO()
        {
            // Starting empty means callers can add links at once, and adding an item already in a
            // set leaves the set unchanged.
            this.FATURAMENTO_ACESSORIO = new HashSet<FATURAMENTO_ACESSORIO>();
            this.FILA_ACESSORIO = new HashSet<FILA_ACESSORIO>();
            this.TIPO_EQUIPAMENTO_ACESSORIO = new HashSet<TIPO_EQUIPAMENTO_ACESSORIO>();
        }
    
        public int ACESSORIO_ID { get; set; }
        public string ACESSORIO_DESCRICAO { get; set; }
        public bool ACESSORIO_ATIVO { get; set; }
    
        public virtual ICollection<FATURAMENTO_ACESSORIO> FATURAMENTO_ACESSORIO { get; set; }
        public virtual ICollection<FILA_ACESSORIO> FILA_ACESSORIO { get; set; }
        public virtual ICollection<TIPO_EQUIPAMENTO_ACESSORIO> TIPO_EQUIPAMENTO_ACESSORIO { get; set; }
    }
}
