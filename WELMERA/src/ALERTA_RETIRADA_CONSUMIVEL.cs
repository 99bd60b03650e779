/*
 * Records a quantity, a date and a note against a CONSUMIVEL, a TONER or both. Each id is nullable
 * and has a matching reference, and nothing here requires either id to be set.
 */
namespace WELMERA
{
    using System;
    
    public class ALERTA_RETIRADA_CONSUMIVEL
    {
        public int ALERTA_RETIRADA_CONSUMIVEL_ID { get; set; }
        public Nullable<int> CONSUMIVEL_ID { get; set; }
        /// <summary>
        /// The serial is stored apart from CONSUMIVEL_ID, so it can be filled even when that id is
        /// null.
        /// </summary>
        public string CONSUMIVEL_SERIAL { get; set; }
        public int ALERTA_RETIRADA_CONSUMIVEL_QTDE { get; set; }
        public System.DateTime ALERTA_RETIRADA_CONSUMIVEL_DATA { get; set; }
        public Nullable<int> TONER_ID { get; set; }
        public string ALERTA_RETIRADA_CONSUMIVEL_OBSERVACAO { get; set; }
        /// <summary>
        /// This second date is nullable, unlike ALERTA_RETIRADA_CONSUMIVEL_DATA, which is
        /// DateTime.MinValue when unset.
        /// </summary>
        public Nullable<System.DateTime> ALERTA_RETIRADA_CONSUMIVEL_DATA_ULT_BIL { get; set; }
    
        public virtual CONSUMIVEL CONSUMIVEL { get; set; }
        public virtual TONER TONER { get; set; }
    }
}
