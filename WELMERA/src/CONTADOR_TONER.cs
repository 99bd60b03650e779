/*
 * Records a toner quantity at a reading, with both the registration and reading dates. It also
 * holds the printer counter at that moment when one was given.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class CONTADOR_TONER
    {
        public int CONTADOR_TONER_ID { get; set; }
        public Nullable<int> CONTADOR_TONER_CONTADOR_IMPRESSORA { get; set; }
        public System.DateTime CONTADOR_TONER_DATA { get; set; }
        public System.DateTime CONTADOR_TONER_DATA_LEITURA { get; set; }
        public int CONTADOR_TONER_QTDE { get; set; }
        public int TONER_ID { get; set; }
    
        public virtual TONER TONER { get; set; }
    }
}
