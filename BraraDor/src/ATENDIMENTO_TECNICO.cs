/*
 * Holds one service-call row for technician reporting as a plain data object. The full constructor
 * fills a few identifying fields, while the parameterless one leaves everything at defaults so
 * properties can be assigned one by one. No member reads or checks another, so no call order is
 * needed and values are stored exactly as given. Nullable members stay null until set, while
 * CHAMADO_ID defaults to 0 and CHAMADO_DATA_CHAMADO to DateTime.MinValue.
 */
namespace BraraDor
{
    using System;
    
    public class ATENDIMENTO_TECNICO
    {
        /// <summary>
        /// Stores the call id, serial, technician, status text and opening date as passed, with no
        /// validation, so a null string stays null in its property.
        /// </summary>
        public ATENDIMENTO_TECNICO(int idChamado, string serial, string tecnico, string StatusChamado,
            DateTime DataChamado, DateTime DataAtendimento, DateTime? dtSolucao)
        {
            CHAMADO_ID = idChamado;
            TECNICO = tecnico;
            INVENTARIO_SERIAL = serial;
            CHAMADO_STATUS_DESCRICAO = StatusChamado;
            CHAMADO_DATA_CHAMADO = DataChamado;
            CHAMADO_DATA_ULT_ATENDIMENTO = this.CHAMADO_DATA_SOLUCAO = dtSolucao;
        }
        /// <summary>
        /// Lets callers build the object empty and set properties afterwards, for example through
        /// an object initializer.
        /// </summary>
        public ATENDIMENTO_TECNICO() { }

        public int CHAMADO_ID { get; set; }
        public int CHAMADO_STATUS_ID { get; set; }
        public string AGRUPAMENTO_DESCRICAO { get; set; }
        public string CONTRATO_NUMERO { get; set; }
        public string LOCAL_NOME { get; set; }
        public string TIPO_CHAMADO_DESCRICAO { get; set; }
        public string INVENTARIO_SERIAL { get; set; }
        public string CHAMADO_STATUS_DESCRICAO { get; set; }
        public string CHAMADO_ASSUNTO { get; set; }
        public string GRUPO_ATENDIMENTO_DESCRICAO { get; set; }
        public string CHAMADO_HISTORICO_DESCRICAO { get; set; }
        public string TECNICO { get; set; }
        public string USUARIO_LOGIN { get; set; }
        public System.DateTime CHAMADO_DATA_CHAMADO { get; set; }
        /// <summary>
        /// TEMPO_CHAMADO is a TimeSpan and TEMPO_CHAMADO_REL is a separate string; nothing here
        /// derives one from the other, so each must be set on its own.
        /// </summary>
        public Nullable<System.TimeSpan> TEMPO_CHAMADO { get; set; }
        public string TEMPO_CHAMADO_REL { get; set; }
        public Nullable<int> STATUS_SLA { get; set; }
        public Nullable<int> SLA_ID { get; set; }
        public Nullable<int> TEMPO_SLA { get; set; }
        public Nullable<int> TEMPO_SLA_1_ATEND { get; set; }
        public Nullable<int> HORAS_UTRAPASSADAS { get; set; }
        public Nullable<int> HORAS_UTRAPASSADAS_2 { get; set; }
        public Nullable<int> ACIMA_16_HORAS { get; set; }
        public Nullable<int> ACIMA_24_HORAS { get; set; }
        public Nullable<int> SLA_ATENDIDO { get; set; }
        public Nullable<int> SLA_1_ATENDIMENTO { get; set; }
        public Nullable<int> SLA_TEMPO { get; set; }
        public string CHAMADO_DESCRICAO { get; set; }
        public string CHAMADO_SOLUCAO { get; set; }
        public string PROJETO { get; set; }
        public string EQUIPAMENTO_DESCRICAO { get; set; }
        public Nullable<int> CIDADE_ID { get; set; }
        public string EQUIPAMENTO_PARADO { get; set; }
        public string FILA_NOME { get; set; }
        public string TIPO_EQUIPAMENTO { get; set; }
        public Nullable<System.DateTime> CHAMADO_DATA_SOLUCAO { get; set; }
        public Nullable<System.DateTime> CHAMADO_DATA_1_ATENDIMENTO { get; set; }
        public Nullable<System.DateTime> CHAMADO_DATA_ULT_ATENDIMENTO { get; set; }
        public Nullable<decimal> CHAMADO_VALOR_DESLOCAMENTO { get; set; }
        public Nullable<decimal> CHAMADO_VALOR_CHAMADO { get; set; }
    }
}
