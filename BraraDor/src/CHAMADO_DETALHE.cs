/*
 * Holds the detail view of a single call as settable properties, mixing dates, money values and
 * many text fields. Nothing in the class computes or cross-checks values, so fields that look
 * derived, such as CHAMADO_VALOR_TOTAL, TOTAL_HORAS_UTEIS or PORCENTAGEM, hold whatever the caller
 * assigns.
 */
namespace BraraDor
{
    using System;
    
    public class CHAMADO_DETALHE
    {
        public CHAMADO_DETALHE(int _CHAMADO_ID) {}

        /// <summary>
        /// Leaves the non-nullable members at their defaults: CHAMADO_ID, CIDADE_ID, SLA_ID and
        /// PORCENTAGEM are 0, and DATA_ABERTURA is DateTime.MinValue until assigned.
        /// </summary>
        public CHAMADO_DETALHE() { }
        
        public int CHAMADO_ID { get; set; }
        public string ANALISTA { get; set; }
        public string EQUIPAMENTO_DESCRICAO { get; set; }
        public string INVENTARIO_SERIAL { get; set; }
        public string CLIENTE { get; set; }
        public string LOCAL_NOME { get; set; }
        public string TIPO_CHAMADO { get; set; }
        public System.DateTime DATA_ABERTURA { get; set; }
        public Nullable<System.DateTime> DATA_1_ATENDIMENTO { get; set; }
        public string ACAO { get; set; }
        public string EQUIPAMENTO_PARADO { get; set; }
        public string GRUPO_PARCEIRO { get; set; }
        public Nullable<decimal> CHAMADO_VALOR_UNITARIO { get; set; }
        public Nullable<decimal> CHAMADO_VALOR_DESLOCAMENTO { get; set; }
        public Nullable<decimal> CHAMADO_VALOR_TOTAL { get; set; }
        public string CHAMADO_ULTIMA_ACAO { get; set; }
        public string CHAMADO_STATUS { get; set; }
        public string USUARIO_SOLICITANTE { get; set; }
        public string SLA_STATUS { get; set; }
        /// <summary>
        /// TEMPO_SLA is text, while TEMPO_CHAMADO below holds a duration as a nullable TimeSpan;
        /// the two are not linked.
        /// </summary>
        public string TEMPO_SLA { get; set; }
        public string CIDADE { get; set; }
        public string ESTADO { get; set; }
        public int CIDADE_ID { get; set; }
        public int SLA_ID { get; set; }
        public string FILA_NOME { get; set; }
        public string PROBLEMA { get; set; }
        public Nullable<System.DateTime> DATA_SOLUCAO { get; set; }
        public string TOTAL_HORAS_UTEIS { get; set; }
        public string CHAMADO_ASSUNTO { get; set; }
        public string INDISPONIBILIDADE { get; set; }
        public string SOLUCAO { get; set; }
        public int PORCENTAGEM { get; set; }
        public Nullable<System.TimeSpan> TEMPO_CHAMADO { get; set; }
    }
}
