/*
 * Holds one catalogue supply with its ERP code, part number, yield and price. The constructor
 * gives both child collections empty sets, so they are not null on a new object.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class CONSUMIVEL
    {
        public CONSUMIVEL()
        {
            this.ALERTA_RETIRADA_CONSUMIVEL = new HashSet<ALERTA_RETIRADA_CONSUMIVEL>();
            this.SOLICITACAO_CONSUMIVEL = new HashSet<SOLICITACAO_CONSUMIVEL>();
        }
    
        public int CONSUMIVEL_ID { get; set; }
        public string CONSUMIVEL_CODIGO_ERP { get; set; }
        public string CONSUMIVEL_DESCRICAO { get; set; }
        public string CONSUMIVEL_PART_NUMBER { get; set; }
        public Nullable<int> CONSUMIVEL_RENDIMENTO { get; set; }
        public Nullable<decimal> CONSUMIVEL_VALOR { get; set; }
        public Nullable<bool> CONTRATO_PAPEL { get; set; }
        /// <summary>
        /// SolicitacaoDAO.obterSolicitacaoProjeto filters on this id and uses 2 as its default.
        /// </summary>
        public int TIPO_CONSUMIVEL_ID { get; set; }
        /// <summary>
        /// SolicitacaoDAO.obterUltimaSolicitacao matches this against the requested toner type id.
        /// </summary>
        public Nullable<int> TIPO_TONER_ID { get; set; }
    
        public virtual ICollection<ALERTA_RETIRADA_CONSUMIVEL> ALERTA_RETIRADA_CONSUMIVEL { get; set; }
        public virtual ICollection<SOLICITACAO_CONSUMIVEL> SOLICITACAO_CONSUMIVEL { get; set; }
        public virtual TIPO_CONSUMIVEL TIPO_CONSUMIVEL { get; set; }
    }
}
