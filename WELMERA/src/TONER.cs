/*
 * A toner unit: serial, the IMPRESSORA it belongs to, its TIPO_TONER, registration date and active
 * flag, optional forecast and usage figures, and collections of ALERTA_RETIRADA_CONSUMIVEL and
 * CONTADOR_TONER rows.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class TONER
    {
        public TONER()
        {
            this.ALERTA_RETIRADA_CONSUMIVEL = new HashSet<ALERTA_RETIRADA_CONSUMIVEL>();
            this.CONTADOR_TONER = new HashSet<CONTADOR_TONER>();
        }
    
        public int TONER_ID { get; set; }
        public string TONER_SERIAL { get; set; }
        /// <summary>
        /// IMPRESSORA_ID and TIPO_TONER_ID are non-nullable, so each toner names exactly one
        /// printer and one type.
        /// </summary>
        public int IMPRESSORA_ID { get; set; }
        public int TIPO_TONER_ID { get; set; }
        public System.DateTime TONER_DATA_CADASTRO { get; set; }
        public bool TONER_ATIVO { get; set; }
        /// <summary>
        /// From here down every scalar is nullable, so a toner can be stored before its forecast,
        /// coverage, yield, install date, page count or genuine flag is known.
        /// </summary>
        public Nullable<System.DateTime> TONER_PREVISAO_TERMINO { get; set; }
        public Nullable<int> TONER_PREVISAO_PAGINAS { get; set; }
        public Nullable<decimal> TONER_COBERTURA { get; set; }
        public Nullable<int> TONER_RENDIMENTO_FABRICANTE { get; set; }
        public Nullable<System.DateTime> TONER_DATA_INSTALACAO { get; set; }
        public Nullable<int> TONER_PAGINAS_IMPRESSA { get; set; }
        public Nullable<bool> TONER_GENUINO { get; set; }
    
        public virtual ICollection<ALERTA_RETIRADA_CONSUMIVEL> ALERTA_RETIRADA_CONSUMIVEL { get; set; }
        public virtual ICollection<CONTADOR_TONER> CONTADOR_TONER { get; set; }
        public virtual IMPRESSORA IMPRESSORA { get; set; }
        public virtual TIPO_TONER TIPO_TONER { get; set; }
    }
}
