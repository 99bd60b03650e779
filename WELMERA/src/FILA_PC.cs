/*
 * Data record of free-text fields for one FILA, owning FILA_PC_HARD and FILA_PC_SOFT child sets
 * that the constructor creates empty. Child rows point back through FILA_PC_ID and their own
 * FILA_PC reference, which are set independently of these sets.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class FILA_PC
    {
        public FILA_PC()
        {
            this.FILA_PC_HARD = new HashSet<FILA_PC_HARD>();
            this.FILA_PC_SOFT = new HashSet<FILA_PC_SOFT>();
        }
    
        public int FILA_PC_ID { get; set; }
        public int FILA_ID { get; set; }
        public string FILA_PC_FABRICANTE { get; set; }
        public string FILA_PC_PROCESSADOR { get; set; }
        /// <summary>
        /// FILA_PC_MEMORIA and FILA_PC_HD are strings, not numbers, so any unit or format is up to
        /// the code that fills them.
        /// </summary>
        public string FILA_PC_MEMORIA { get; set; }
        public string FILA_PC_PLACA_MAE { get; set; }
        public string FILA_PC_CHIP { get; set; }
        public string FILA_PC_HD { get; set; }
        /// <summary>
        /// Nullable; null means no date has been recorded.
        /// </summary>
        public Nullable<System.DateTime> FILA_PC_DATA_ULT { get; set; }
        public string FILA_PC_MAC { get; set; }
    
        public virtual FILA FILA { get; set; }
        public virtual ICollection<FILA_PC_HARD> FILA_PC_HARD { get; set; }
        public virtual ICollection<FILA_PC_SOFT> FILA_PC_SOFT { get; set; }
    }
}
