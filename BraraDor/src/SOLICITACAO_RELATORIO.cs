/*
 * Holds one consumable request report row. It covers the consumable, the requesting and attending
 * users, location and grouping, and status. It also holds the printer serial and IP, request and
 * delivery details, the ERP number, the receiver, counter readings and a value. Only a
 * parameterless constructor exists, so properties are set individually.
 */
using System;

namespace BraraDor
{
    public partial class SOLICITACAO_RELATORIO
    {
        public SOLICITACAO_RELATORIO()
        {
        }

        public int SOLICITACAO_CONSUMIVEL_ID { get; set; }
        public string CONSUMIVEL_DESCRICAO { get; set; }
        public string CONSUMIVEL_PART_NUMBER { get; set; }
        public string USUARIO_SOLICITANTE { get; set; }
        public string USUARIO_ATENDENTE { get; set; }
        public int? LOCAL_ID { get; set; }
        public string LOCAL_CODIGO { get; set; }
        public string LOCAL_NOME { get; set; }
        public string LOCAL_ENDERECO { get; set; }
        public string AGRUPAMENTO_DESCRICAO { get; set; }
        public int? SOLICITACAO_STATUS_ID { get; set; }
        public string INVENTARIO_SERIAL { get; set; }
        public string IP { get; set; }
        /// <summary>
        /// The request date is the only non-nullable date here. When unset it defaults to
        /// DateTime.MinValue, while the delivery, emission and forecast dates default to null.
        /// </summary>
        public DateTime SOLICITACAO_CONSUMIVEL_DATA_SOLICITACAO { get; set; }
        public int? SOLICITACAO_CONSUMIVEL_QUANTIDADE { get; set; }
        public string SOLICITACAO_CONSUMIVEL_OBSERVACAO { get; set; }
        public DateTime? SOLICITACAO_CONSUMIVEL_DATA_ENTREGA { get; set; }
        public bool? SOLICITACAO_CONSUMIVEL_ENTREGUE { get; set; }
        public string SOLICITACAO_CONSUMIVEL_NUMERO_ERP { get; set; }
        public string SOLICITACAO_CONSUMIVEL_RECEBEDOR { get; set; }
        public string SOLICITACAO_CONSUMIVEL_RECEBEDOR_DOCUMENTO { get; set; }
        /// <summary>
        /// The general and colour counters each come as a previous and a current value, all
        /// nullable longs. A missing reading therefore stays null rather than becoming zero.
        /// </summary>
        public long? SOLICITACAO_CONSUMIVEL_CONTADOR_GERAL_ANTERIOR { get; set; }
        public long? SOLICITACAO_CONSUMIVEL_CONTADOR_COLOR_ANTERIOR { get; set; }
        public long? SOLICITACAO_CONSUMIVEL_CONTADOR_GERAL { get; set; }
        public long? SOLICITACAO_CONSUMIVEL_CONTADOR_COLOR { get; set; }
        public DateTime? SOLICITACAO_CONSUMIVEL_DATA_EMISSAO { get; set; }
        public DateTime? SOLICITACAO_CONSUMIVEL_DATA_PREVISAO { get; set; }
        public string SOLICITACAO_STATUS_DESCRICAO { get; set; }
        public string SOLICITACAO_CONSUMIVEL_EMAIL { get; set; }
        public string ULTIMA_BILHETAGEM { get; set; }
        public int? TIPO_CONSUMIVEL_ID { get; set; }
        public int? TIPO_TONER_ID { get; set; }
        public int? CHAMADO_ID { get; set; }
        public decimal? SOLICITACAO_CONSUMIVEL_VALOR { get; set; }
    }
}
