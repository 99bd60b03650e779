/*
 * Data record for a LOG entry with optional OBJETO, TIPO_LOG and USUARIO keys, a description, a
 * query text, a date and an optional row id.
 */
namespace WELMERA
{
    using System;
    
    public class LOG
    {
        public long LOG_ID { get; set; }
        public Nullable<int> OBJETO_ID { get; set; }
        public Nullable<int> TIPO_LOG_ID { get; set; }
        public string LOG_DESCRICAO { get; set; }
        public string LOG_QUERY { get; set; }
        public System.DateTime LOG_DATA { get; set; }
        /// <summary>
        /// A nullable long, wider than the int keys above, so it can carry row ids beyond the int
        /// range.
        /// </summary>
        public Nullable<long> LOG_ROW_ID { get; set; }
        public Nullable<int> USUARIO_ID { get; set; }
    
        public virtual OBJETO OBJETO { get; set; }
        public virtual USUARIO USUARIO { get; set; }
    }
}
