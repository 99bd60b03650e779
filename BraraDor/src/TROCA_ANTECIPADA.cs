/*
 * Holds one alert row for a consumable: queue, consumable id and type, inventory serial, equipment
 * description and consumable serial. It also holds the alert quantity, the alert date and an
 * optional last billing date. The positional constructor sets all nine properties; the
 * parameterless one leaves them at defaults.
 */
using System;

namespace BraraDor
{
    public class TROCA_ANTECIPADA
    {
        public TROCA_ANTECIPADA(string _FILA_NOME, int _CONSUMIVEL_ID, string _TIPO_CONSUMIVEL, string _INVENTARIO_SERIAL, string _EQUIPAMENTO_DESCRICAO, string _CONSUMIVEL_SERIAL, int _ALERTA_RETIRADA_CONSUMIVEL_QTDE, DateTime _ALERTA_RETIRADA_CONSUMIVEL_DATA, DateTime? _ALERTA_RETIRADA_CONSUMIVEL_DATA_ULT_BIL)
        {
            FILA_NOME = _FILA_NOME;
            CONSUMIVEL_ID = _CONSUMIVEL_ID;
            TIPO_CONSUMIVEL = _TIPO_CONSUMIVEL;
            INVENTARIO_SERIAL = _INVENTARIO_SERIAL;
            EQUIPAMENTO_DESCRICAO = _EQUIPAMENTO_DESCRICAO;
            CONSUMIVEL_SERIAL = _CONSUMIVEL_SERIAL;
            ALERTA_RETIRADA_CONSUMIVEL_QTDE = _ALERTA_RETIRADA_CONSUMIVEL_QTDE;
            ALERTA_RETIRADA_CONSUMIVEL_DATA = _ALERTA_RETIRADA_CONSUMIVEL_DATA;
            ALERTA_RETIRADA_CONSUMIVEL_DATA_ULT_BIL = _ALERTA_RETIRADA_CONSUMIVEL_DATA_ULT_BIL;
        }


        public TROCA_ANTECIPADA()
        {
        }

        public string FILA_NOME { get; set; }
        public int CONSUMIVEL_ID { get; set; }
        public string TIPO_CONSUMIVEL { get; set; }
        public string INVENTARIO_SERIAL { get; set; }
        public string EQUIPAMENTO_DESCRICAO { get; set; }
        public string CONSUMIVEL_SERIAL { get; set; }
        public int ALERTA_RETIRADA_CONSUMIVEL_QTDE { get; set; }
        /// <summary>
        /// The alert date is non-nullable and defaults to DateTime.MinValue when unset. The last
        /// billing date is nullable, so an alert can be held with no billing date at all.
        /// </summary>
        public DateTime ALERTA_RETIRADA_CONSUMIVEL_DATA { get; set; }
        public DateTime? ALERTA_RETIRADA_CONSUMIVEL_DATA_ULT_BIL { get; set; }        
    }
}
