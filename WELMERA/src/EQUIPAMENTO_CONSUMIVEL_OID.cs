/*
 * Links an EQUIPAMENTO_ID to a CONSUMIVEL through CONSUMIVEL_ID, with no id of its own; the only
 * navigation is CONSUMIVEL, so the EQUIPAMENTO is reached through its id.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class EQUIPAMENTO_CONSUMIVEL_OID
    {
        public int CONSUMIVEL_ID { get; set; }
        public string EQUIPAMENTO_CONSUMIVEL_OID_DESCRICAO { get; set; }
        public string EQUIPAMENTO_CONSUMIVEL_OID_HTML { get; set; }
        /// <summary>
        /// LEVEL, MAX, PAGINAS, RENDIMENTO and SERIAL are all strings, and nothing here parses or
        /// checks them.
        /// </summary>
        public string EQUIPAMENTO_CONSUMIVEL_OID_LEVEL { get; set; }
        public string EQUIPAMENTO_CONSUMIVEL_OID_MAX { get; set; }
        public string EQUIPAMENTO_CONSUMIVEL_OID_PAGINAS { get; set; }
        public string EQUIPAMENTO_CONSUMIVEL_OID_RENDIMENTO { get; set; }
        public string EQUIPAMENTO_CONSUMIVEL_OID_SERIAL { get; set; }
        public Nullable<int> EQUIPAMENTO_CONSUMIVEL_OID_TIPO_BUSCA { get; set; }
        public int EQUIPAMENTO_ID { get; set; }
    
        public virtual CONSUMIVEL CONSUMIVEL { get; set; }
    }
}
