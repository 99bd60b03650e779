/*
 * Holds the settings of one BILHETADOR: description, version, an optional PROJETO_ID, on/off flags
 * for sending files, monitoring, HTML capture and logs, two short timing values, a server string
 * with its last receive time, and linked LOCAL records.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class BILHETADOR
    {
        public BILHETADOR()
        {
            this.LOCALs = new HashSet<LOCAL>();
        }
    
        public int BILHETADOR_ID { get; set; }
        public string BILHETADOR_DESCRICAO { get; set; }
        public Nullable<int> PROJETO_ID { get; set; }
        public string BILHETADOR_VERSAO { get; set; }
        public Nullable<bool> BILHETADOR_ENVIAR_ARQUIVO { get; set; }
        /// <summary>
        /// Both timing values are nullable shorts, so each holds at most 32767, and null means no
        /// value is set.
        /// </summary>
        public Nullable<short> BILHETADOR_TEMPO_ENVIO { get; set; }
        public Nullable<bool> BILHETADOR_MONITORAR_IMPRESSORA { get; set; }
        public Nullable<short> BILHETADOR_TEMPO_MONITORAMENTO { get; set; }
        public Nullable<bool> BILHETADOR_CAPTURAR_HTML { get; set; }
        public Nullable<bool> BILHETADOR_ENVIAR_LOG { get; set; }
        public string BILHETADOR_SERVIDOR { get; set; }
        public Nullable<System.DateTime> BILHETADOR_SERVIDOR_ULT_RECEBIMENTO { get; set; }
    
        public virtual ICollection<LOCAL> LOCALs { get; set; }
    }
}
