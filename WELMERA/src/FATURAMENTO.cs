/*
 * Holds one FATURAMENTO row: a date range, a status id, approval flags and four decimal amounts,
 * plus navigations to PROJETO, an optional CONTRATO, FATURAMENTO_STATUS and five child
 * collections. The constructor gives each of the five collections an empty HashSet. The single
 * navigations start null until set or loaded.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class FATURAMENTO
    {
        /// <summary>
        /// Only the collections are created here; PROJETO, CONTRATO and FATURAMENTO_STATUS are left
        /// null, and PROJETO_ID and FATURAMENTO_STATUS_ID start at 0.
        /// </summary>
        public FATURAMENTO()
        {
            this.FATURAMENTO_COTADOR_FISICO_POSICAO = new HashSet<FATURAMENTO_COTADOR_FISICO_POSICAO>();
            this.FATURAMENTO_IMPRESSAO = new HashSet<FATURAMENTO_IMPRESSAO>();
            this.FATURAMENTO_LOCACAO = new HashSet<FATURAMENTO_LOCACAO>();
            this.FATURAMENTO_OUTROS_VALOES = new HashSet<FATURAMENTO_OUTROS_VALOES>();
            this.LOG_FATURAMENTO = new HashSet<LOG_FATURAMENTO>();
        }
    
        public int FATURAMENTO_ID { get; set; }
        /// <summary>
        /// Nullable, so a FATURAMENTO may carry no CONTRATO; then CONTRATO_ID is null and the
        /// CONTRATO navigation has nothing to refer to.
        /// </summary>
        public Nullable<int> CONTRATO_ID { get; set; }
        public bool FATURAMENTO_ATIVO { get; set; }
        public System.DateTime FATURAMENTO_DATA_CADASTRO { get; set; }
        public System.DateTime FATURAMENTO_DATA_FINAL { get; set; }
        public System.DateTime FATURAMENTO_DATA_INICIAL { get; set; }
        /// <summary>
        /// Not nullable, so even while FATURAMENTO_LIBERADO_APROVACAO is false this date holds a
        /// value; on a new instance that value is DateTime.MinValue.
        /// </summary>
        public System.DateTime FATURAMENTO_DATA_LIBERADO_APROVACAO { get; set; }
        public bool FATURAMENTO_FINALIZADO { get; set; }
        public bool FATURAMENTO_LIBERADO_APROVACAO { get; set; }
        /// <summary>
        /// A single decimal kept apart from the FATURAMENTO_OUTROS_VALOES collection; nothing in
        /// this class keeps the two in step.
        /// </summary>
        public decimal FATURAMENTO_OUTROS_VALORES { get; set; }
        public int FATURAMENTO_STATUS_ID { get; set; }
        public decimal FATURAMENTO_VALOR_DESCONTO { get; set; }
        public decimal FATURAMENTO_VALOR_IMPRESSAO { get; set; }
        public decimal FATURAMENTO_VALOR_LOCACAO { get; set; }
        public int PROJETO_ID { get; set; }
    
        public virtual CONTRATO CONTRATO { get; set; }
        public virtual ICollection<FATURAMENTO_COTADOR_FISICO_POSICAO> FATURAMENTO_COTADOR_FISICO_POSICAO { get; set; }
        public virtual ICollection<FATURAMENTO_IMPRESSAO> FATURAMENTO_IMPRESSAO { get; set; }
        public virtual ICollection<FATURAMENTO_LOCACAO> FATURAMENTO_LOCACAO { get; set; }
        public virtual ICollection<FATURAMENTO_OUTROS_VALOES> FATURAMENTO_OUTROS_VALOES { get; set; }
        public virtual FATURAMENTO_STATUS FATURAMENTO_STATUS { get; set; }
        public virtual ICollection<LOG_FATURAMENTO> LOG_FATURAMENTO { get; set; }
        public virtual PROJETO PROJETO { get; set; }
    }
}
