/*
 * Flat read shape of CONTADOR_FISICO data, with no reference properties.
 */
namespace WELMERA
{
    using System;
    
    public class VW_CONTADOR_FISICO
    {
        public int CONTADOR_FISICO_ID { get; set; }
        public Nullable<int> IMPRESSORA_ID { get; set; }
        public Nullable<int> CONTADOR_FISICO_QUANTIDADE { get; set; }
        public Nullable<int> TIPO_CONTADOR_ID { get; set; }
        public Nullable<System.DateTime> CONTADOR_FISICO_DATA { get; set; }
        /// <summary>
        /// Only the id and this flag are non-nullable; every other column may be null.
        /// </summary>
        public bool CONTADOR_FISICO_MANUAL { get; set; }
        public Nullable<System.DateTime> CONTADOR_FISICO_DATA_REGISTRO { get; set; }
    }
}
