/*
 * Links one CONSUMIVEL and one LOCAL, by id and by navigation, to an int ESTOQUE_CLIENTE_QTDE and
 * a non-nullable update timestamp; no sign or range is enforced here.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class ESTOQUE_CLIENTE
    {
        public int ESTOQUE_CLIENTE_ID { get; set; }
        public int CONSUMIVEL_ID { get; set; }
        public int ESTOQUE_CLIENTE_QTDE { get; set; }
        public System.DateTime ESTOQUE_CLIENTE_ULT_ATUALIZACAO { get; set; }
        public int LOCAL_ID { get; set; }
    
        public virtual CONSUMIVEL CONSUMIVEL { get; set; }
        public virtual LOCAL LOCAL { get; set; }
    }
}
