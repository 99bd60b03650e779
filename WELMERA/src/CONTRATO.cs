/*
 * Holds a project's contract with its ERP code, number, validity dates, type and optional
 * automatic-approval days. The constructor starts all four child collections as empty sets.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class CONTRATO
    {
        public CONTRATO()
        {
            this.FINANCIAMENTO = new HashSet<FINANCIAMENTO>();
            this.MAPEAMENTO = new HashSet<MAPEAMENTO>();
            this.ORDEM_SERVICO = new HashSet<ORDEM_SERVICO>();
            this.TIPO_EQUIPAMENTO = new HashSet<TIPO_EQUIPAMENTO>();
        }
    
        /// <summary>
        /// FaturamentoConstantesBL.ContratosAdesao.PayPerPrint refers to id 56 of this column.
        /// </summary>
        public int CONTRATO_ID { get; set; }
        public bool CONTRATO_ATIVO { get; set; }
        public string CONTRATO_CODIGO_ERP { get; set; }
        public System.DateTime CONTRATO_DATA_CADASTRO { get; set; }
        public Nullable<short> CONTRATO_DIAS_APROVACAO_AUT { get; set; }
        /// <summary>
        /// CONTRATO_INICIO and CONTRATO_FIM are non-nullable, so every contract carries both
        /// bounds.
        /// </summary>
        public System.DateTime CONTRATO_FIM { get; set; }
        public System.DateTime CONTRATO_INICIO { get; set; }
        public string CONTRATO_NUMERO { get; set; }
        public string CONTRATO_OBSERVACAO { get; set; }
        /// <summary>
        /// This is the same nullable paper flag that CONSUMIVEL has.
        /// </summary>
        public Nullable<bool> CONTRATO_PAPEL { get; set; }
        public int PROJETO_ID { get; set; }
        public int TIPO_CONTRATO_ID { get; set; }
        public Nullable<int> USUARIO_ID { get; set; }
    
        public virtual ICollection<FINANCIAMENTO> FINANCIAMENTO { get; set; }
        public virtual ICollection<MAPEAMENTO> MAPEAMENTO { get; set; }
        public virtual ICollection<ORDEM_SERVICO> ORDEM_SERVICO { get; set; }
        public virtual PROJETO PROJETO { get; set; }
        public virtual TIPO_CONTRATO TIPO_CONTRATO { get; set; }
        public virtual ICollection<TIPO_EQUIPAMENTO> TIPO_EQUIPAMENTO { get; set; }
        public virtual USUARIO USUARIO { get; set; }
    }
}
