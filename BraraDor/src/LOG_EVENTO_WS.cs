/*
 * Holds one logged event: the idBilhetador value, the log text, the event name and its timestamp.
 * dtEvento is non-nullable, so an instance built with the parameterless constructor carries
 * DateTime.MinValue until set.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

namespace BraraDor
{
    public class LOG_EVENTO_WS
    {
        public LOG_EVENTO_WS(int _idBilhetador, String _log, DateTime _dtEvento, String _Evento)
        {
            Log = _log;
            idBilhetador = _idBilhetador;
            dtEvento = _dtEvento;
            Evento = _Evento;
        }
        public LOG_EVENTO_WS() { }
        public String Log { get; set; }
        public int idBilhetador { get; set; }
        public DateTime dtEvento { get; set; }
        public String Evento { get; set; }

    }
}
