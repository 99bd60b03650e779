/*
 * Data record stamping one date against one IMPRESSORA, and each instance is one entry in
 * IMPRESSORA.IMPRESSORA_OFFLINE.
 */
namespace WELMERA
{
    using System;
    
    public class IMPRESSORA_OFFLINE
    {
        public int IMPRESSORA_OFFLINE_ID { get; set; }
        public int IMPRESSORA_ID { get; set; }
        public System.DateTime IMPRESSORA_OFFLINE_DATA { get; set; }
    
        public virtual IMPRESSORA IMPRESSORA { get; set; }
    }
}
