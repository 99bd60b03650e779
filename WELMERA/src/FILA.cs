/*
 * Data record for a FILA that belongs to one LOCAL and one TIPO_EQUIPAMENTO, points to an
 * IMPRESSORA and owns eleven collections of dependent rows. The constructor creates every
 * collection empty so callers can add to them directly. Key and reference properties are separate,
 * and the class keeps no pair in step.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class FILA
    {
        /// <summary>
        /// Each HashSet uses its element type's own equality, so the same instance added twice is
        /// stored once. Because the setters are public, a caller can still replace any of these
        /// sets with null afterwards.
        /// </summary>
        public FILA()
        {
            CHAMADOes = new HashSet<CHAMADO>();
            this.COTA_FILA = new HashSet<COTA_FILA>();
            this.FATURAMENTO_ACESSORIO = new HashSet<FATURAMENTO_ACESSORIO>();
            this.FATURAMENTO_DESCONTO = new HashSet<FATURAMENTO_DESCONTO>();
            this.FATURAMENTO_FILA_APROVACAO = new HashSet<FATURAMENTO_FILA_APROVACAO>();
            this.FATURAMENTO_LOCACAO = new HashSet<FATURAMENTO_LOCACAO>();
            this.FILA_ACESSORIO = new HashSet<FILA_ACESSORIO>();
            this.FILA_APROVACAO = new HashSet<FILA_APROVACAO>();
            IMPRESSORAs = new HashSet<IMPRESSORA>();
            this.LOG_FATURAMENTO = new HashSet<LOG_FATURAMENTO>();
            this.FILA_PC = new HashSet<FILA_PC>();
        }
    
        public int FILA_ID { get; set; }
        public int LOCAL_ID { get; set; }
        /// <summary>
        /// A single IMPRESSORA key, while IMPRESSORAs below is a set. The two are separate links,
        /// and IMPRESSORA.FILA_ID points back on its own, so changing one updates none of the
        /// others.
        /// </summary>
        public int IMPRESSORA_ID { get; set; }
        public int TIPO_EQUIPAMENTO_ID { get; set; }
        public string FILA_NOME { get; set; }
        public System.DateTime FILA_DATA_INSTALACAO { get; set; }
        /// <summary>
        /// Null while unset, and no ordering against FILA_DATA_INSTALACAO is enforced here.
        /// </summary>
        public Nullable<System.DateTime> FILA_DATA_RETIRADA { get; set; }
        public string FILA_OBSERVACAO { get; set; }
        public System.DateTime FILA_DATA_CADASTRO { get; set; }
        public bool FILA_ATIVO { get; set; }
        /// <summary>
        /// Three states: null is distinct from false, so readers must decide how to treat a missing
        /// value.
        /// </summary>
        public Nullable<bool> FILA_FATURA { get; set; }
        /// <summary>
        /// Nullable, so a FILA can exist with no CENTRO_CUSTO_CLIENTE. The matching reference
        /// property is set independently.
        /// </summary>
        public Nullable<int> CENTRO_CUSTO_CLIENTE_ID { get; set; }
    
        public virtual CENTRO_CUSTO_CLIENTE CENTRO_CUSTO_CLIENTE { get; set; }
        public virtual ICollection<CHAMADO> CHAMADOes { get; set; }
        public virtual ICollection<COTA_FILA> COTA_FILA { get; set; }
        public virtual ICollection<FATURAMENTO_ACESSORIO> FATURAMENTO_ACESSORIO { get; set; }
        public virtual ICollection<FATURAMENTO_DESCONTO> FATURAMENTO_DESCONTO { get; set; }
        public virtual ICollection<FATURAMENTO_FILA_APROVACAO> FATURAMENTO_FILA_APROVACAO { get; set; }
        public virtual ICollection<FATURAMENTO_LOCACAO> FATURAMENTO_LOCACAO { get; set; }
        public virtual ICollection<FILA_ACESSORIO> FILA_ACESSORIO { get; set; }
        public virtual ICollection<FILA_APROVACAO> FILA_APROVACAO { get; set; }
        public virtual IMPRESSORA IMPRESSORA { get; set; }
        public virtual LOCAL LOCAL { get; set; }
        public virtual TIPO_EQUIPAMENTO TIPO_EQUIPAMENTO { get; set; }
        /// <summary>
        /// Distinct from the single IMPRESSORA reference above. Both may be filled at once with
        /// different printers.
        /// </summary>
        public virtual ICollection<IMPRESSORA> IMPRESSORAs { get; set; }
        public virtual ICollection<LOG_FATURAMENTO> LOG_FATURAMENTO { get; set; }
        public virtual ICollection<FILA_PC> FILA_PC { get; set; }
    }
}
