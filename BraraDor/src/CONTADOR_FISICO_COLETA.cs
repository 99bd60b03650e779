/*
 * Records one counter reading: a quantity, a date and a counter type id, together with the
 * IMPRESSORA_COLETA it belongs to.
 */
namespace BraraDor
{
    using System;
    
    public class CONTADOR_FISICO_COLETA
    {
        public CONTADOR_FISICO_COLETA(int _CONTADOR_FISICO_QUANTIDADE, DateTime _CONTADOR_FISICO_DATA, IMPRESSORA_COLETA _IMPRESSORA, int _TIPO_CONTADOR_ID)
        {
            this.CONTADOR_FISICO_QUANTIDADE = _CONTADOR_FISICO_QUANTIDADE;
            this.CONTADOR_FISICO_DATA = _CONTADOR_FISICO_DATA;
            this.IMPRESSORA = _IMPRESSORA;
            this.TIPO_CONTADOR_ID = _TIPO_CONTADOR_ID;
        }
        public CONTADOR_FISICO_COLETA() { }

        public int CONTADOR_FISICO_QUANTIDADE { get; set; }
        public System.DateTime CONTADOR_FISICO_DATA { get; set; }
        public IMPRESSORA_COLETA IMPRESSORA { get; set; }
        /// <summary>
        /// TIPO_CONTADOR_ID is a plain int and is not checked here against any list of counter
        /// types.
        /// </summary>
        public int TIPO_CONTADOR_ID { get; set; }
    }
}
