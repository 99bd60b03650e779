/*
 * Pairs a printer with a counter type by their ids; only the key and navigation properties are
 * mapped.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class CONTADOR_FISICO_HISTORICO
    {
        public int CONTADOR_FISICO_HISTORICO_ID { get; set; }
        public int IMPRESSORA_ID { get; set; }
        public int TIPO_CONTADOR_ID { get; set; }
    
        public virtual IMPRESSORA IMPRESSORA { get; set; }
        public virtual TIPO_CONTADOR TIPO_CONTADOR { get; set; }
    }
}
