/*
 * Holds one stock row for a client location and a consumable, with the quantity as a long and an
 * optional forecast date. The positional constructor sets every property except DATA_MEDICAO,
 * which stays null until assigned.
 */
using System;

namespace BraraDor
{
    public class REL_ESTOQUE_CLIENTE
    {
        public REL_ESTOQUE_CLIENTE(int _LOCAL_ID, string _LOCAL_NOME, int _CONSUMIVEL_ID, string _CONSUMIVEL_NOME, long _QTDE, DateTime? _DATA_PREVISAO)
        {
          LOCAL_ID = _LOCAL_ID;
          LOCAL_NOME = _LOCAL_NOME;
          CONSUMIVEL_ID = _CONSUMIVEL_ID;
          CONSUMIVEL_NOME = _CONSUMIVEL_NOME;
          QTDE = _QTDE;
          DATA_PREVISAO = _DATA_PREVISAO;
        }

        public REL_ESTOQUE_CLIENTE()
        {
        }

        public int LOCAL_ID { get; set; }
        public string LOCAL_NOME { get; set; }
        public int CONSUMIVEL_ID { get; set; }
        public string CONSUMIVEL_NOME { get; set; }
        public long QTDE { get; set; }
        public DateTime? DATA_PREVISAO { get; set; }
        public DateTime? DATA_MEDICAO { get; set; }
    }
}
