/*
 * Links one AGRUPAMENTO to one USUARIO by their ids, with an optional LOCAL_ID.
 */
namespace WELMERA
{
    using System;
    
    public class AGRUPAMENTO_APROVACAO
    {
        public int AGRUPAMENTO_APROVACAO_ID { get; set; }
        public int AGRUPAMENTO_ID { get; set; }
        public int USUARIO_ID { get; set; }
        /// <summary>
        /// There is no matching reference here, only the raw id, and null means no LOCAL.
        /// </summary>
        public Nullable<int> LOCAL_ID { get; set; }
    
        public virtual AGRUPAMENTO AGRUPAMENTO { get; set; }
        public virtual USUARIO USUARIO { get; set; }
    }
}
