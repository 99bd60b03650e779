/*
 * Holds one equipment status row for a print queue: grouping, queue, printer id, IP, equipment and
 * inventory serial. It also holds the current toner with its first and last billing counters and
 * dates, colour, yield and status. Location contact details and the last general and colour
 * counters complete the row. The positional constructor copies its twenty-three arguments into the
 * underscore-prefixed properties; the parameterless one leaves them at defaults.
 */
using System;

namespace BraraDor
{
    public partial class STATUS_EQUIPAMENTO
    {
        /// <summary>
        /// IMPRESSORA_ID comes last in the parameter list, though it is assigned fourth. Positional
        /// callers therefore pass it after UltimoColor.
        /// </summary>
        public STATUS_EQUIPAMENTO(string AGRUPAMENTO, int FILA_ID, string FILA_NOME, string IP, string EQUIPAMENTO, string INVENTARIO_SERIAL, int? TONER_ID, string TONER_SERIAL, int? TONER_CONTADOR_PRIMEIRA_BILHETAGEM, DateTime? TONER_DATA_PRIMEIRA_BILHETAGEM, int? TONER_CONTADOR_ULTIMA_BILHETAGEM, DateTime? TONER_DATA_ULTIMA_BILHETAGEM, int? COLOR_ID, int? RENDIMENTO, string COLOR, int? STATUS, string LOCAL_NOME, string LOCAL_CODIGO, string LOCAL_TELEFONE, string LOCAL_RESPONSAVEL, long? UltimoContador, long? UltimoColor, int IMPRESSORA_ID)
        {
            _AGRUPAMENTO = AGRUPAMENTO;
            _FILA_ID = FILA_ID;
            _FILA_NOME = FILA_NOME;
            _IMPRESSORA_ID = IMPRESSORA_ID;
            _IP = IP;
            _EQUIPAMENTO = EQUIPAMENTO;
            _INVENTARIO_SERIAL = INVENTARIO_SERIAL;
            _TONER_ID = TONER_ID;
            _TONER_SERIAL = TONER_SERIAL;
            _TONER_DATA_PRIMEIRA_BILHETAGEM = TONER_DATA_PRIMEIRA_BILHETAGEM;
            _TONER_CONTADOR_PRIMEIRA_BILHETAGEM = TONER_CONTADOR_PRIMEIRA_BILHETAGEM;
            _TONER_CONTADOR_ULTIMA_BILHETAGEM = TONER_CONTADOR_ULTIMA_BILHETAGEM;
            _TONER_DATA_ULTIMA_BILHETAGEM = TONER_DATA_ULTIMA_BILHETAGEM;
            _COLOR_ID = COLOR_ID;
            _COLOR = COLOR;
            _RENDIMENTO = RENDIMENTO;
            _STATUS = STATUS;
            _LOCAL_NOME = LOCAL_NOME;
            _LOCAL_CODIGO = LOCAL_CODIGO;
            _LOCAL_TELEFONE = LOCAL_TELEFONE;
            _LOCAL_RESPONSAVEL = LOCAL_RESPONSAVEL;
            // UltimoContador and UltimoColor are the only parameters whose names differ from their
            // targets. They map to _ULTIMO_CONTADOR and _ULTIMO_CONTADOR_COLOR.
            _ULTIMO_CONTADOR = UltimoContador;
            _ULTIMO_CONTADOR_COLOR = UltimoColor;
        }

        public STATUS_EQUIPAMENTO()
        {
        }

      public string _AGRUPAMENTO { get; set; }
      public int _FILA_ID { get; set; }
      public int _IMPRESSORA_ID { get; set; }
      public string _FILA_NOME { get; set; }
      public string _EQUIPAMENTO { get; set; }
      public string _IP { get; set; }
      public string _INVENTARIO_SERIAL { get; set; }
      public int? _TONER_ID { get; set; }
      public string _TONER_SERIAL { get; set; }
      /// <summary>
      /// The toner first and last counters are nullable ints, while the last printer counters below
      /// are nullable longs. Each toner counter and date can be null on its own.
      /// </summary>
      public int? _TONER_CONTADOR_PRIMEIRA_BILHETAGEM { get; set; }
      public DateTime? _TONER_DATA_PRIMEIRA_BILHETAGEM { get; set; }
      public int? _TONER_CONTADOR_ULTIMA_BILHETAGEM { get; set; }
      public DateTime? _TONER_DATA_ULTIMA_BILHETAGEM { get; set; }
      public int? _COLOR_ID { get; set; }
      public int? _STATUS { get; set; }
      public string _COLOR { get; set; }
      public int? _RENDIMENTO { get; set; }
      public string _LOCAL_NOME { get; set; }
      public string _LOCAL_CODIGO { get; set; }
      public string _LOCAL_RESPONSAVEL { get; set; }
      public string _LOCAL_TELEFONE { get; set; }
      public long? _ULTIMO_CONTADOR { get; set; }
      public long? _ULTIMO_CONTADOR_COLOR { get; set; }
  }
}
