/*
 * Holds one printer status reading: printer id, serial, IP, total, mono and colour counters,
 * billing date, a manual marker, physical and colour counter ids and the user. The positional
 * constructor sets these eleven values. It never sets _Digitalizacao, _A3, _A3Mono or _A3Cor,
 * which stay 0 until assigned.
 */
using System;

namespace BraraDor
{
    public class REL_STATUS_PRINTER
    {
        public REL_STATUS_PRINTER(int idImpressora, String Serial, String IP, long Total, long Mono, long Cor, DateTime DataBilhetagem, String Manual, int idContadorFisico, int? idContadorColor, String Usuario)
        {
            _idImpressora = idImpressora;
            _Serial = Serial;
            _IP = IP;
            _total = Total;
            _Mono = Mono;
            _Cor = Cor;
            _DataBilhetagem = DataBilhetagem;
            _Manual = Manual;
            _idContadorFisico = idContadorFisico;
            _idContadorColor = idContadorColor;
            _Usuario = Usuario;
        }

        public REL_STATUS_PRINTER()
        {
        }

        public String _Serial { get; set; }
        public int _idImpressora { get; set; }
        public String _IP { get; set; }
        public long _total { get; set; }
        public long _Mono { get; set; }
        public long _Digitalizacao { get; set; }
        public long _Cor { get; set; }
        public long _A3 { get; set; }
        public long _A3Mono { get; set; }
        public long _A3Cor { get; set; }
        /// <summary>
        /// The colour counter id is nullable but the physical counter id is not, so a reading may
        /// carry no colour counter id while always holding a physical one.
        /// </summary>
        public int? _idContadorColor { get; set; }
        public DateTime _DataBilhetagem { get; set; }
        public String _Manual { get; set; }
        public String _Usuario { get; set; }
        public int _idContadorFisico { get; set; }
    }
}
