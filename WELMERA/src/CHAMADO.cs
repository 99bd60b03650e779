/*
 * Holds one CHAMADO. It carries required type, project, status and user ids, many optional ids,
 * texts, flags, dates, counters, money values and a computed SLA. It also has references to the
 * rows those ids name and five child collections, which the constructor sets to empty HashSets.
 * Every property is a plain auto-property, so an id and its reference, or the SLA fields among
 * themselves, change only when code sets each one.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class CHAMADO
    {
        public CHAMADO()
        {
            // Starting empty rather than null lets code count or add children before any are
            // loaded.
            this.CHAMADO_1_ATENDIMENTO = new HashSet<CHAMADO_1_ATENDIMENTO>();
            this.CHAMADO_JUSTIFICATIVA = new HashSet<CHAMADO_JUSTIFICATIVA>();
            this.CHAMADO_PAUSA = new HashSet<CHAMADO_PAUSA>();
            this.SOLICITACAO_CONSUMIVEL = new HashSet<SOLICITACAO_CONSUMIVEL>();
            this.CHAMADO_HISTORICO = new HashSet<CHAMADO_HISTORICO>();
        }
    
        public int CHAMADO_ID { get; set; }
        public int TIPO_CHAMADO_ID { get; set; }
        public int PROJETO_ID { get; set; }
        public Nullable<int> SLA_ID { get; set; }
        public Nullable<int> GRUPO_ATENDIMENTO_ID { get; set; }
        public Nullable<int> INVENTARIO_ID { get; set; }
        public Nullable<int> FILA_ID { get; set; }
        public int CHAMADO_STATUS_ID { get; set; }
        public int USUARIO_ID { get; set; }
        /// <summary>
        /// USUARIO_ATENDENTE_ID has no reference property, since only USUARIO_ID maps to USUARIO.
        /// </summary>
        public Nullable<int> USUARIO_ATENDENTE_ID { get; set; }
        public string CHAMADO_ASSUNTO { get; set; }
        /// <summary>
        /// CHAMADO_ATIVO, CHAMADO_CANCELADO, CHAMADO_FINALIZADO and CHAMADO_EQUIPAMENTO_PARADO are
        /// nullable bools, so null is a third state that a test for false does not match.
        /// </summary>
        public Nullable<bool> CHAMADO_ATIVO { get; set; }
        public string CHAMADO_DESCRICAO { get; set; }
        /// <summary>
        /// CHAMADO_DATA_CHAMADO and CHAMADO_DATA_ABERTURA are required DateTime values and hold
        /// DateTime.MinValue if never set, while the other dates are nullable.
        /// </summary>
        public System.DateTime CHAMADO_DATA_CHAMADO { get; set; }
        public string CHAMADO_SOLUCAO { get; set; }
        public Nullable<bool> CHAMADO_CANCELADO { get; set; }
        public Nullable<bool> CHAMADO_FINALIZADO { get; set; }
        public System.DateTime CHAMADO_DATA_ABERTURA { get; set; }
        public string CHAMADO_EMAIL_ACOMPANHAMENTO { get; set; }
        public Nullable<System.DateTime> CHAMADO_DATA_SOLUCAO { get; set; }
        /// <summary>
        /// A nullable Guid, null when no key is assigned.
        /// </summary>
        public Nullable<System.Guid> CHAMADO_CHAVE { get; set; }
        public Nullable<bool> CHAMADO_EQUIPAMENTO_PARADO { get; set; }
        public Nullable<int> CHAMADO_TEMPO_EFETIVO_ATENDIMENTO { get; set; }
        public Nullable<System.DateTime> CHAMADO_PRIMEIRO_ATENDIMENTO { get; set; }
        public Nullable<int> CHAMADO_ITERACAO { get; set; }
        public Nullable<int> CHAMADO_PESQUISA_NOTA { get; set; }
        public string CHAMADO_PESQUISA_OBSERVACAO { get; set; }
        public Nullable<int> LOCAL_ID { get; set; }
        public Nullable<int> TIPO_EQUIPAMENTO_ID { get; set; }
        public Nullable<int> CHAMADO_CONTADOR_GERAL { get; set; }
        public string CHAMADO_NUMERO_CLIENTE { get; set; }
        /// <summary>
        /// Both money values are nullable decimals, so a missing value (null) is distinct from
        /// zero.
        /// </summary>
        public Nullable<decimal> CHAMADO_VALOR_CHAMADO { get; set; }
        public Nullable<decimal> CHAMADO_VALOR_DESLOCAMENTO { get; set; }
        public Nullable<System.DateTime> CHAMADO_DATA_SLA_CALCULADO { get; set; }
        /// <summary>
        /// The SLA span is a TimeSpan and the day count is a separate int, so setting one updates
        /// neither the other nor CHAMADO_DATA_SLA_CALCULADO.
        /// </summary>
        public Nullable<System.TimeSpan> CHAMADO_SLA_CALCULADO { get; set; }
        public Nullable<int> CHAMADO_SLA_CALCULADO_DIAS { get; set; }
        public string CHAMADO_CONTATO { get; set; }
        public string CHAMADO_CONTATO_TELEFONE { get; set; }
    
        public virtual ICollection<CHAMADO_1_ATENDIMENTO> CHAMADO_1_ATENDIMENTO { get; set; }
        public virtual CHAMADO_STATUS CHAMADO_STATUS { get; set; }
        public virtual FILA FILA { get; set; }
        public virtual GRUPO_ATENDIMENTO GRUPO_ATENDIMENTO { get; set; }
        public virtual INVENTARIO INVENTARIO { get; set; }
        public virtual ICollection<CHAMADO_JUSTIFICATIVA> CHAMADO_JUSTIFICATIVA { get; set; }
        public virtual LOCAL LOCAL { get; set; }
        public virtual ICollection<CHAMADO_PAUSA> CHAMADO_PAUSA { get; set; }
        public virtual PROJETO PROJETO { get; set; }
        public virtual SLA SLA { get; set; }
        public virtual TIPO_CHAMADO TIPO_CHAMADO { get; set; }
        public virtual TIPO_EQUIPAMENTO TIPO_EQUIPAMENTO { get; set; }
        public virtual USUARIO USUARIO { get; set; }
        public virtual ICollection<SOLICITACAO_CONSUMIVEL> SOLICITACAO_CONSUMIVEL { get; set; }
        public virtual ICollection<CHAMADO_HISTORICO> CHAMADO_HISTORICO { get; set; }
    }
}
