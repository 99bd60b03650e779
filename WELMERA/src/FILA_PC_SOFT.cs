/*
 * Child record of a FILA_PC holding three text fields. FILA_PC_SOFT_VERSAO is a string, so sorting
 * it orders values as text.
 */
namespace WELMERA
{
    public class FILA_PC_SOFT
    {
        public int FILA_PC_SOFT_ID { get; set; }
        public int FILA_PC_ID { get; set; }
        public string FILA_PC_SOFT_DESCRICAO { get; set; }
        public string FILA_PC_SOFT_VERSAO { get; set; }
        public string FILA_PC_SOFT_OWNER { get; set; }
    
        public virtual FILA_PC FILA_PC { get; set; }
    }
}
