/*
 * Tracks one supply installed in a printer: its serial, the printer counter and level at the start
 * and at the latest reading, and a forecast end date.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class CONTADOR_CONSUMIVEL
    {
        public int CONTADOR_CONSUMIVEL_ID { get; set; }
        public int CONSUMIVEL_ID { get; set; }
        public bool CONTADOR_CONSUMIVEL_ATIVO { get; set; }
        /// <summary>
        /// The current and initial printer counters are non-nullable ints, so each row carries
        /// both.
        /// </summary>
        public int CONTADOR_CONSUMIVEL_CONTADOR_IMPRESSORA_ATUAL { get; set; }
        public int CONTADOR_CONSUMIVEL_CONTADOR_IMPRESSORA_INICIAL { get; set; }
        public System.DateTime CONTADOR_CONSUMIVEL_DATA_ATUAL { get; set; }
        public Nullable<System.DateTime> CONTADOR_CONSUMIVEL_DATA_INICIAL { get; set; }
        public Nullable<bool> CONTADOR_CONSUMIVEL_GENUINO { get; set; }
        public System.DateTime CONTADOR_CONSUMIVEL_PREVISAO_TERMINO { get; set; }
        /// <summary>
        /// Both levels are stored as strings, so any arithmetic on them needs a parse first.
        /// </summary>
        public string CONTADOR_CONSUMIVEL_QTDE_ATUAL { get; set; }
        public string CONTADOR_CONSUMIVEL_QTDE_INICIAL { get; set; }
        public string CONTADOR_CONSUMIVEL_SERIAL { get; set; }
        public int IMPRESSORA_ID { get; set; }
    
        public virtual CONSUMIVEL CONSUMIVEL { get; set; }
        public virtual IMPRESSORA IMPRESSORA { get; set; }
    }
}
