/*
 * Holds one history entry of a call: its id, the technician, the entry timestamp and the
 * description text.
 */
using System;

namespace BraraDor
{
    public class CHAMADO_HISTORICO_WEB
    {
        public CHAMADO_HISTORICO_WEB()
        {
        }

        public int CHAMADO_ID { get; set; }
        public string TECNICO { get; set; }
        public DateTime CHAMADO_HISTORICO_DATA { get; set; }
        public string CHAMADO_HISTORICO_DESCRICAO { get; set; }
    }
}
