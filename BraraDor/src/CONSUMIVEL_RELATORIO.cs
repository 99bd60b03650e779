/*
 * Carries one consumable row for reporting. The seven-argument constructor sets the identity
 * fields, part number, rendimento and last-order date. The forecast, counter, percentage and
 * toner-serial fields stay null and must be assigned afterwards.
 */
namespace BraraDor
{
    using System;
    
    public class CONSUMIVEL_RELATORIO
    {
        /// <summary>
        /// id_tipo_toner goes to TIPO_TONER_ID, and Rendimento goes to the numeric
        /// CONSUMIVEL_RENDIMENTO, not to the text RENDIMENTO property.
        /// </summary>
        public CONSUMIVEL_RELATORIO(int idConsumivel, string consumivelDescricao, int tipoConsumivelId, string partNumber, int? Rendimento, DateTime? dtUltimoPedido, int? id_tipo_toner)
        {
            this.CONSUMIVEL_ID = idConsumivel;
            this.CONSUMIVEL_DESCRICAO = consumivelDescricao;
            this.TIPO_CONSUMIVEL_ID = tipoConsumivelId;
            this.CONSUMIVEL_PARTNUMBER = partNumber;
            this.CONSUMIVEL_RENDIMENTO = Rendimento;
            this.DATA_ULTIMO_PEDIDO = dtUltimoPedido;
            this.TIPO_TONER_ID = id_tipo_toner;
        }

        public CONSUMIVEL_RELATORIO() { }
        public string CONSUMIVEL_DESCRICAO {get;set;}
        public int CONSUMIVEL_ID {get;set;}
        public int TIPO_CONSUMIVEL_ID {get;set;}
        public string CONSUMIVEL_PARTNUMBER {get;set;}
	    public Nullable<int> CONSUMIVEL_RENDIMENTO{get;set;}
        public Nullable<System.DateTime> DATA_ULTIMO_PEDIDO { get; set; }
        public Nullable<System.DateTime> DATA_PREVISAO { get; set; }
        public Nullable<int> ULT_PORCENTAGEM { get; set; }
        /// <summary>
        /// RENDIMENTO is a string kept separately from the numeric CONSUMIVEL_RENDIMENTO; nothing
        /// here keeps the two in step.
        /// </summary>
        public string RENDIMENTO { get; set; }
        public Nullable<int> PROTOCOLO_ID { get; set; }
        public Nullable<int> TIPO_TONER_ID { get; set; }
        public Nullable<System.DateTime> DATA_INICIAL_TONER { get; set; }
        public Nullable<System.DateTime> DATA_ULTIMA_TONER { get; set; }
        public Nullable<int> CONTADOR_INICIAL { get; set; }
        public Nullable<int>  CONTADOR_FINAL { get; set; }
        public Nullable<int>  PORCENTAGEM_INICIAL { get; set; }
        public Nullable<int>  PORCENTAGEM_FINAL { get; set; }
        public string TONER_SERIAL { get; set; }
        public Nullable<System.DateTime> DATA_PREVISAO_TERMINO { get; set; }
    }
}
