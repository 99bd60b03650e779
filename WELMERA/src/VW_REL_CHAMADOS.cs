/*
 * Flat row joining CHAMADO data with its status, type, SLA, user, group, AGRUPAMENTO, local,
 * project and contract text, with no reference properties, so each field is read as a plain value.
 */
namespace WELMERA
{
    using System;
    
    public class VW_REL_CHAMADOS
    {
        /// <summary>
        /// The opening date is required, while CHAMADO_DATA_SOLUCAO, CHAMADO_PRIMEIRO_ATENDIMENTO
        /// and ULT_ATENDIMENTO are nullable, so those may be absent on any row.
        /// </summary>
        public System.DateTime CHAMADO_DATA_ABERTURA { get; set; }
        public int CHAMADO_ID { get; set; }
        public int CHAMADO_STATUS_ID { get; set; }
        public string CHAMADO_STATUS_DESCRICAO { get; set; }
        public string CHAMADO_ASSUNTO { get; set; }
        public string INVENTARIO_SERIAL { get; set; }
        public string GRUPO_ATENDIMENTO_DESCRICAO { get; set; }
        public Nullable<int> GRUPO_ATENDIMENTO_ID { get; set; }
        public string TIPO_CHAMADO_DESCRICAO { get; set; }
        public string USUARIO_LOGIN { get; set; }
        /// <summary>
        /// SLA_ID is nullable yet SLA_TEMPO is a required int, so a row with no SLA still carries a
        /// SLA_TEMPO value, 0 if never set on a new object.
        /// </summary>
        public Nullable<int> SLA_ID { get; set; }
        public int SLA_TEMPO { get; set; }
        public string USUARIO_NOME { get; set; }
        public string CHAMADO_DESCRICAO { get; set; }
        public Nullable<System.DateTime> CHAMADO_DATA_SOLUCAO { get; set; }
        public string CHAMADO_SOLUCAO { get; set; }
        public string EQUIPAMENTO_DESCRICAO { get; set; }
        public Nullable<int> SLA_TEMPO_1_ATENDIMENTO { get; set; }
        public Nullable<System.DateTime> CHAMADO_PRIMEIRO_ATENDIMENTO { get; set; }
        public Nullable<int> FILA_ID { get; set; }
        public Nullable<int> USUARIO_ATENDENTE_ID { get; set; }
        public Nullable<bool> CHAMADO_ATIVO { get; set; }
        public int TIPO_CHAMADO_ID { get; set; }
        public int USUARIO_ID { get; set; }
        public string AGRUPAMENTO_DESCRICAO { get; set; }
        public Nullable<int> AGRUPAMENTO_ID { get; set; }
        public string LOCAL_TIPO { get; set; }
        public string LOCAL_NOME { get; set; }
        public Nullable<int> LOCAL_ID { get; set; }
        public Nullable<int> CIDADE_ID { get; set; }
        public string PROJETO_NOME { get; set; }
        public int PROJETO_ID { get; set; }
        public Nullable<System.DateTime> ULT_ATENDIMENTO { get; set; }
        public string CONTRATO_NUMERO { get; set; }
        public Nullable<System.DateTime> CHAMADO_DATA_SLA_CALCULADO { get; set; }
        /// <summary>
        /// The calculated SLA appears in three forms, a DateTime, a TimeSpan and a whole-day count,
        /// each of them nullable.
        /// </summary>
        public Nullable<System.TimeSpan> CHAMADO_SLA_CALCULADO { get; set; }
        public Nullable<int> CHAMADO_SLA_CALCULADO_DIAS { get; set; }
        public string CHAMADO_CONTATO { get; set; }
        public string CHAMADO_CONTATO_TELEFONE { get; set; }
        /// <summary>
        /// A plain int rather than a bool, so it can hold values other than 0 and 1.
        /// </summary>
        public int CHAMADO_COM_PAUSA { get; set; }
    }
}
