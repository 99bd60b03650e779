/*
 * Describes the yield of one toner in one printer between two readings. It records the printer and
 * its location, the toner and its type, the starting and ending quantity, counter and date, and
 * yield figures. The long constructor copies its arguments into the underscore-prefixed
 * properties, and values such as _RENDIMENTO and _DATA_APROXIMADA are stored as given, not
 * calculated here. _DATA_PREVISAO_ENTREGA, _DATA_ULTIMA_SOLICITACAO and the two _QTDE_CONSUMIVEL
 * text fields are not constructor parameters and must be set separately.
 */
namespace BraraDor
{
    using System;

    public class CONSUMIVEL_RENDIMENTO
    {
        /// <summary>
        /// The parameter list is long and has runs of the same type: IMPRESSORA_ID, TONER_ID and
        /// EQUIPAMENTO_ID are three adjacent ints, so swapping them still compiles.
        /// </summary>
        public CONSUMIVEL_RENDIMENTO(int IMPRESSORA_ID, int TONER_ID,    int EQUIPAMENTO_ID,
        string IMPRESSORA_SERIAL, string IMPRESSORA_IP, string TONER_SERIAL, string TIPO_TONER, int TIPO_TONER_ID, 
        int QTDE_INICIAL, int? CONTADOR_INICIAL, DateTime? DATA_INICIAL, int QTDE_FINAL, int? CONTADOR_FINAL, 
        DateTime? DATA_FINAL, int? RENDIMENTO, int? RENDIMENTO_ATUAL, string RENDIMENTO_STATUS, int? RENDIMENTO_FABRICANTE, 
        DateTime? DATA_APROXIMADA, string LOCAL_CODIGO, string LOCAL_NOME, string LOCAL_ENDERECO, decimal? COBERTURA, string EQUIPAMENTO)
        {
            this._IMPRESSORA_ID = IMPRESSORA_ID;
            this._TONER_ID = TONER_ID;
            this._EQUIPAMENTO_ID = EQUIPAMENTO_ID;
            this._IMPRESSORA_SERIAL = IMPRESSORA_SERIAL;
            this._LOCAL_CODIGO = LOCAL_CODIGO;
            this._LOCAL_ENDERECO = LOCAL_ENDERECO;
            this._LOCAL_NOME = LOCAL_NOME;
            this._IMPRESSORA_IP = IMPRESSORA_IP;
            this._TONER_SERIAL = TONER_SERIAL;
            this._TIPO_TONER = TIPO_TONER;
            this._TIPO_TONER_ID = TIPO_TONER_ID;
            this._QTDE_INICIAL = QTDE_INICIAL;
            this._QTDE_FINAL = QTDE_FINAL;
            // CONTADOR_INICIAL and CONTADOR_FINAL arrive as int? and widen implicitly to the long?
            // properties. A null stays null, and any int value fits, so a counter of 2000000000 is
            // stored unchanged.
            this._CONTADOR_INICIAL = CONTADOR_INICIAL;
            this._CONTADOR_FINAL = CONTADOR_FINAL;
            this._DATA_INICIAL = DATA_INICIAL;
            this._DATA_FINAL = DATA_FINAL;
            this._RENDIMENTO = RENDIMENTO;
            this._RENDIMENTO_ATUAL = RENDIMENTO_ATUAL;
            this._RENDIMENTO_STATUS = RENDIMENTO_STATUS;
            this._DATA_APROXIMADA = DATA_APROXIMADA;
            this._COBERTURA = COBERTURA;
            this._EQUIPAMENTO = EQUIPAMENTO;
        }

        public CONSUMIVEL_RENDIMENTO() {
        }

        public int _IMPRESSORA_ID {get;set;}
        public int _TONER_ID { get; set; }
        public int _EQUIPAMENTO_ID { get; set; }
        public string _IMPRESSORA_SERIAL { get; set; }
        public string _EQUIPAMENTO{ get; set; }
        public string _IMPRESSORA_IP{ get; set; }
        public string _LOCAL_CODIGO{ get; set; }
        public string _LOCAL_NOME{ get; set; }
        public string _LOCAL_ENDERECO{ get; set; }
        public string _TONER_SERIAL{ get; set; }
        public string _TIPO_TONER{ get; set; }
        public int _TIPO_TONER_ID{ get; set; }
        /// <summary>
        /// _QTDE_INICIAL and _QTDE_FINAL are non-nullable ints, so an absent reading shows as 0,
        /// whereas the counters and dates can be null.
        /// </summary>
        public int _QTDE_INICIAL{ get; set; }
        public long? _CONTADOR_INICIAL{ get; set; }
        public DateTime? _DATA_INICIAL{ get; set; }
        public int _QTDE_FINAL{ get; set; }
        public long? _CONTADOR_FINAL{ get; set; }
        public DateTime? _DATA_FINAL{ get; set; }
        public int? _RENDIMENTO{ get; set; }
        public int? _RENDIMENTO_ATUAL{ get; set; }
        public string _RENDIMENTO_STATUS{ get; set; }
        public int? _RENDIMENTO_FABRICANTE{ get; set; }
        public DateTime? _DATA_APROXIMADA{ get; set; }
        public DateTime? _DATA_PREVISAO_ENTREGA{ get; set; }
        public decimal? _COBERTURA{ get; set; }
        public DateTime? _DATA_ULTIMA_SOLICITACAO { get; set; }
        public String _QTDE_CONSUMIVEL_INICIAL { get; set; }
        public String _QTDE_CONSUMIVEL_FINAL { get; set; }
    }
}
