/*
 * Holds one toner reading: type id, serial, yield, percentage, installation date, pages, a genuine
 * flag and a reading date. The positional constructor sets all of them except TONER_DATA_LEITURA,
 * which stays null until assigned.
 */
using System;


namespace BraraDor
{
    public partial class TONER_COLETA
    {
        public TONER_COLETA(int _TIPO_TONER_ID, string _TONER_SERIAL, int? _TONER_RENDIMENTO, int? _TONER_PORCENTAGEM, DateTime? _TONER_DATA_INSTALACAO, int? _TONER_PAGINAS, bool? _TONER_GENUINO)
        {
            TIPO_TONER_ID = _TIPO_TONER_ID;
            TONER_SERIAL = _TONER_SERIAL;
            TONER_RENDIMENTO = _TONER_RENDIMENTO;
            TONER_DATA_INSTALACAO = _TONER_DATA_INSTALACAO;
            TONER_PAGINAS = _TONER_PAGINAS;
            TONER_GENUINO = _TONER_GENUINO;
            TONER_PORCENTAGEM = _TONER_PORCENTAGEM;
        }
        public TONER_COLETA()
        {
        }
        /// <summary>
        /// TIPO_TONER_ID is the only non-nullable field. Every other reading value can be absent as
        /// null, and a null TONER_GENUINO stays distinct from false.
        /// </summary>
        public int TIPO_TONER_ID { get; set; }
        public string TONER_SERIAL { get; set; }
        public int? TONER_RENDIMENTO { get; set; }
        public DateTime? TONER_DATA_INSTALACAO { get; set; }
        public int? TONER_PAGINAS { get; set; }
        public bool? TONER_GENUINO { get; set; }
        public int? TONER_PORCENTAGEM { get; set; }
        public DateTime? TONER_DATA_LEITURA { get; set; }
    }
}
