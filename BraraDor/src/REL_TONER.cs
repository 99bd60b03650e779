/*
 * Holds one toner report row. It ties a project, grouping, location, equipment, queue and printer
 * serial to a toner serial and type, with the counter at installation and at the last reading.
 * Only a parameterless constructor exists, so each property is set separately.
 */
using System;


namespace BraraDor
{
    public partial class REL_TONER
    {
       public REL_TONER()
        {
        }
        public string PROJETO_NOME { get; set; }
        public string AGRUPAMENTO_NOME { get; set; }
        public string LOCAL_NOME { get; set; }
        public string EQUIPAMENTO { get; set; }
        public string FILA_NOME { get; set; }
        public string IMPRESSORA_SERIAL { get; set; }
        public string TONER_SERIAL { get; set; }
        public string TIPO_TONER { get; set; }
        public DateTime DATA_INSTALACAO { get; set; }
        public int INICIO { get; set; }
        public DateTime DATA_ULT_LEITURA { get; set; }
        public int FINAL { get; set; }
        public int PAGINAS { get; set; }
        public decimal? COBERTURA { get; set; }        
    }
}
