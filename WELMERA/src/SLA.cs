/*
 * Maps an SLA row for one PROJETO and one TIPO_CHAMADO, optionally narrowed by a GRUPO_PRIORIDADE,
 * with time values, an optional SLA_MULTA decimal, turn bounds and flags; CHAMADO rows reference
 * it.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public partial class SLA
    {
        public SLA()
        {
            this.CHAMADOes = new HashSet<CHAMADO>();
        }
    
        public int SLA_ID { get; set; }
        public int PROJETO_ID { get; set; }
        public int TIPO_CHAMADO_ID { get; set; }
        public Nullable<int> GRUPO_PRIORIDADE_ID { get; set; }
        public string SLA_DESCRICAO { get; set; }
        /// <summary>
        /// SLA_TEMPO is required while SLA_TEMPO_1_ATENDIMENTO is optional; this class fixes no
        /// unit for either.
        /// </summary>
        public int SLA_TEMPO { get; set; }
        public Nullable<decimal> SLA_MULTA { get; set; }
        public bool SLA_ATIVO { get; set; }
        /// <summary>
        /// The turn bounds are TimeSpan values with no date part, and each may be null on its own,
        /// so code must handle a window with one end missing.
        /// </summary>
        public Nullable<System.TimeSpan> SLA_HORARIO_INICIO_TURNO { get; set; }
        public Nullable<System.TimeSpan> SLA_HORARIO_FIM_TURNO { get; set; }
        public Nullable<bool> SLA_PARADA_ALMOCO { get; set; }
        public Nullable<int> SLA_TEMPO_1_ATENDIMENTO { get; set; }
    
        public virtual ICollection<CHAMADO> CHAMADOes { get; set; }
        public virtual GRUPO_PRIORIDADE GRUPO_PRIORIDADE { get; set; }
        public virtual PROJETO PROJETO { get; set; }
        public virtual TIPO_CHAMADO TIPO_CHAMADO { get; set; }
    }
}
