/*
 * Holds one service call for reports. It carries identity, status, grouping, contract, location,
 * equipment and queue, the user login and technician, and the dates of opening, first and last
 * attendance, solution and SLA calculation. Time, SLA and cost figures sit alongside them. The
 * constructor fills only the basic identity, type, status, group, user, grouping and date fields,
 * so the durations, SLA values and text renderings stay null until set. Time is kept both as
 * TimeSpan values and as formatted strings. This class does not link the two, so a change to one
 * leaves the other as it was.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;


namespace BraraDor
{
    public class REL_CHAMADOS
    {
        /// <summary>
        /// CHAMADO_DATA_SOLUCAO takes a nullable date, so a call without a solution date passes
        /// null, while CHAMADO_DATA_CHAMADO must always be given.
        /// </summary>
        public REL_CHAMADOS(int idChamado, string tipo_chamado, string serial, string StatusChamado, string GrupoAtendimento, string login, DateTime DataChamado, DateTime? dtSolucao, string agrupamento, bool? equipamento_parado)
        {
            CHAMADO_ID = idChamado;
            TIPO_CHAMADO_DESCRICAO = tipo_chamado;
            INVENTARIO_SERIAL = serial;
            CHAMADO_STATUS_DESCRICAO = StatusChamado;
            GRUPO_ATENDIMENTO_DESCRICAO = GrupoAtendimento;
            USUARIO_LOGIN = login;
            CHAMADO_DATA_CHAMADO = DataChamado;
            CHAMADO_DATA_SOLUCAO = dtSolucao;
            AGRUPAMENTO_DESCRICAO = agrupamento;
        }
        public REL_CHAMADOS() { }
        public int CHAMADO_ID { get; set; }
        /// <summary>
        /// CHAMADO_STATUS_ID is not set by the constructor and stays 0, while
        /// CHAMADO_STATUS_DESCRICAO holds the status text.
        /// </summary>
        public int CHAMADO_STATUS_ID { get; set; }
        public string AGRUPAMENTO_DESCRICAO { get; set; }
        public string CONTRATO_NUMERO { get; set; }
        public string LOCAL_NOME { get; set; }
        public string TIPO_CHAMADO_DESCRICAO { get; set; }
        public string INVENTARIO_SERIAL { get; set; }
        public string CHAMADO_STATUS_DESCRICAO { get; set; }
        public string CHAMADO_ASSUNTO { get; set; }
        public string GRUPO_ATENDIMENTO_DESCRICAO { get; set; }
        public string TECNICO { get; set; }
        public string USUARIO_LOGIN { get; set; }
        public DateTime CHAMADO_DATA_CHAMADO { get; set; }
        /// <summary>
        /// TEMPO_CHAMADO is a TimeSpan, and the TEMPO_CHAMADO_* strings beside it are independent
        /// properties.
        /// </summary>
        public TimeSpan? TEMPO_CHAMADO { get; set; }
        public string TEMPO_CHAMADO_REL { get; set; }
        public string TEMPO_CHAMADO_SLA { get; set; }
        public string TEMPO_CHAMADO_TOTAL { get; set; }
        public string TEMPO_CHAMADO_PAUSA { get; set; }
        /// <summary>
        /// The SLA and hour fields are nullable ints, so a value not yet filled (null) stays
        /// distinct from 0.
        /// </summary>
        public int? STATUS_SLA { get; set; }
        public int? SLA_ID { get; set; }
        public int? TEMPO_SLA { get; set; }
        public int? TEMPO_SLA_1_ATEND { get; set; }
        public int? HORAS_UTRAPASSADAS { get; set; }
        public int? HORAS_UTRAPASSADAS_2 { get; set; }
        public int? ACIMA_16_HORAS { get; set; }
        public int? ACIMA_24_HORAS { get; set; }
        public int? SLA_ATENDIDO { get; set; }
        public int? SLA_1_ATENDIMENTO { get; set; }
        public int? SLA_TEMPO { get; set; }
        public string CHAMADO_DESCRICAO { get; set; }
        public string CHAMADO_SOLUCAO { get; set; }
        public string PROJETO { get; set; }
        public string EQUIPAMENTO_DESCRICAO { get; set; }
        public int? CIDADE_ID { get; set; }
        public string EQUIPAMENTO_PARADO { get; set; }
        public string FILA_NOME { get; set; }
        public string TIPO_EQUIPAMENTO { get; set; }
        public DateTime? CHAMADO_DATA_SOLUCAO { get; set; }
        public DateTime? CHAMADO_DATA_1_ATENDIMENTO { get; set; }
        public DateTime? CHAMADO_DATA_ULT_ATENDIMENTO { get; set; }
        public DateTime? CHAMADO_DATA_SLA_CALCULADO { get; set; }
        /// <summary>
        /// CHAMADO_SLA_CALCULADO and CHAMADO_SLA_CALCULADO_DIAS are separate properties, so this
        /// class does not keep the day count consistent with the TimeSpan.
        /// </summary>
        public TimeSpan? CHAMADO_SLA_CALCULADO { get; set; }
        public int? CHAMADO_SLA_CALCULADO_DIAS { get; set; }
        public int? CHAMADO_COM_PAUSA { get; set; }
        /// <summary>
        /// CHAMADO_CUSTO_CALCULADO is nullable and is set by no constructor.
        /// </summary>
        public decimal? CHAMADO_CUSTO_CALCULADO { get; set; }
    }
}
