/*
 * Pairs an EQUIPAMENTO_ID with a TIPO_CONTADOR and two address strings; it has no id of its own,
 * and its only navigation goes to TIPO_CONTADOR.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class EQUIPAMENTO_TIPO_CONTADOR_OID
    {
        public int EQUIPAMENTO_ID { get; set; }
        public string EQUIPAMENTO_TIPO_CONTADOR_OID_ENDERECO { get; set; }
        public string EQUIPAMENTO_TIPO_CONTADOR_OID_ENDERECO_HTML { get; set; }
        public Nullable<int> EQUIPAMENTO_TIPO_CONTADOR_OID_TIPO_BUSCA { get; set; }
        public int TIPO_CONTADOR_ID { get; set; }
    
        public virtual TIPO_CONTADOR TIPO_CONTADOR { get; set; }
    }
}
