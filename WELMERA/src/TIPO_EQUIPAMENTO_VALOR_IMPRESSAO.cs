/*
 * Print price for one combination of TIPO_EQUIPAMENTO, TAMANHO_PAPEL and TIPO_IMPRESSAO, each
 * referenced by a required id and a reference property, with a date, an active flag and the
 * FATURAMENTO_IMPRESSAO rows that use it.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class TIPO_EQUIPAMENTO_VALOR_IMPRESSAO
    {
        public TIPO_EQUIPAMENTO_VALOR_IMPRESSAO()
        {
            this.FATURAMENTO_IMPRESSAO = new HashSet<FATURAMENTO_IMPRESSAO>();
        }
    
        public int TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ID { get; set; }
        public int TIPO_EQUIPAMENTO_ID { get; set; }
        public int TAMANHO_PAPEL_ID { get; set; }
        public int TIPO_IMPRESSAO_ID { get; set; }
        /// <summary>
        /// Required decimal; a new object holds 0 until it is set.
        /// </summary>
        public decimal TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_VALOR_MILHEIRO { get; set; }
        public System.DateTime TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_DATA_CADASTRO { get; set; }
        public bool TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ATIVO { get; set; }
        /// <summary>
        /// Optional volume; null means none was recorded, which differs from 0.
        /// </summary>
        public Nullable<int> TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_VOLUME { get; set; }
    
        public virtual ICollection<FATURAMENTO_IMPRESSAO> FATURAMENTO_IMPRESSAO { get; set; }
        public virtual TAMANHO_PAPEL TAMANHO_PAPEL { get; set; }
        public virtual TIPO_EQUIPAMENTO TIPO_EQUIPAMENTO { get; set; }
        public virtual TIPO_IMPRESSAO TIPO_IMPRESSAO { get; set; }
    }
}
