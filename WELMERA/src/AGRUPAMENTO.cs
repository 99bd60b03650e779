/*
 * Describes an AGRUPAMENTO that belongs to a project through PROJETO_ID. It carries a description,
 * a registration date and an active flag, plus sets of linked AGRUPAMENTO_APROVACAO,
 * FATURAMENTO_AGRUPAMENTO_APROVACAO and LOCAL records.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class AGRUPAMENTO
    {
        public AGRUPAMENTO()
        {
            // Each collection begins empty rather than null, so code can count or enumerate it
            // before anything is added.
            this.AGRUPAMENTO_APROVACAO = new HashSet<AGRUPAMENTO_APROVACAO>();
            this.FATURAMENTO_AGRUPAMENTO_APROVACAO = new HashSet<FATURAMENTO_AGRUPAMENTO_APROVACAO>();
            this.LOCALs = new HashSet<LOCAL>();
        }
    
        public int AGRUPAMENTO_ID { get; set; }
        /// <summary>
        /// PROJETO_ID and the PROJETO reference are separate auto-properties, so setting one does
        /// not update the other.
        /// </summary>
        public int PROJETO_ID { get; set; }
        public string AGRUPAMENTO_DESCRICAO { get; set; }
        /// <summary>
        /// This date is non-nullable, so it stays DateTime.MinValue if it is never set.
        /// </summary>
        public System.DateTime AGRUPAMENTO_DATA_CADASTRO { get; set; }
        public bool AGRUPAMENTO_ATIVO { get; set; }
    
        public virtual ICollection<AGRUPAMENTO_APROVACAO> AGRUPAMENTO_APROVACAO { get; set; }
        public virtual PROJETO PROJETO { get; set; }
        public virtual ICollection<FATURAMENTO_AGRUPAMENTO_APROVACAO> FATURAMENTO_AGRUPAMENTO_APROVACAO { get; set; }
        public virtual ICollection<LOCAL> LOCALs { get; set; }
    }
}
