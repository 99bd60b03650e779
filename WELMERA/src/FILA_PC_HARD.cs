/*
 * Child record of a FILA_PC holding free-text fields. FILA_PC_HARD_SIZE is a string rather than a
 * number, so any unit or parsing is left to the callers.
 */
namespace WELMERA
{
    public class FILA_PC_HARD
    {
        public int FILA_PC_HARD_ID { get; set; }
        public int FILA_PC_ID { get; set; }
        public string FILA_PC_HARD_FAMILIA { get; set; }
        public string FILA_PC_HARD_DESCRICAO { get; set; }
        public string FILA_PC_HARD_FABRICANTE { get; set; }
        public string FILA_PC_HARD_DEVICE_ID { get; set; }
        public string FILA_PC_HARD_SERIAL_NUMBER { get; set; }
        public string FILA_PC_HARD_SIZE { get; set; }
    
        public virtual FILA_PC FILA_PC { get; set; }
    }
}
