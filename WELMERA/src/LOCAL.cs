/*
 * Data record for a LOCAL under one AGRUPAMENTO and one CIDADE, optionally tied to a BILHETADOR,
 * carrying address and contact text fields. The constructor creates its six child collections
 * empty. The required int keys AGRUPAMENTO_ID and CIDADE_ID read 0 on a new instance until they
 * are set.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class LOCAL
    {
        /// <summary>
        /// Each set starts empty so items can be added straight away, and only a caller using the
        /// public setters can make one null.
        /// </summary>
        public LOCAL()
        {
            CHAMADOes = new HashSet<CHAMADO>();
            this.ESTOQUE_CLIENTE = new HashSet<ESTOQUE_CLIENTE>();
            FILAs = new HashSet<FILA>();
            MAPEAMENTOes = new HashSet<MAPEAMENTO>();
            RATs = new HashSet<RAT>();
            this.SOLICITACAO_CONSUMIVEL = new HashSet<SOLICITACAO_CONSUMIVEL>();
        }
    
        public int LOCAL_ID { get; set; }
        public int AGRUPAMENTO_ID { get; set; }
        /// <summary>
        /// Nullable, unlike AGRUPAMENTO_ID and CIDADE_ID, so a LOCAL may have no BILHETADOR.
        /// </summary>
        public Nullable<int> BILHETADOR_ID { get; set; }
        public string LOCAL_NOME { get; set; }
        /// <summary>
        /// LOCAL_CNPJ is a string, so leading zeros and any formatting characters are kept, and
        /// nothing here validates them.
        /// </summary>
        public string LOCAL_CNPJ { get; set; }
        public string LOCAL_ENDERECO { get; set; }
        /// <summary>
        /// Nullable int: null when unset, and it cannot hold a value with letters in it.
        /// </summary>
        public Nullable<int> LOCAL_NUMERO { get; set; }
        public string LOCAL_COMPLEMENTO { get; set; }
        public string LOCAL_BAIRRO { get; set; }
        public int CIDADE_ID { get; set; }
        public string LOCAL_TELEFONE { get; set; }
        public string LOCAL_RESPONSAVEL { get; set; }
        public string LOCAL_EMAIL { get; set; }
        public bool LOCAL_ATIVO { get; set; }
        public System.DateTime LOCAL_DATA_CADASTRO { get; set; }
        /// <summary>
        /// Nullable bool with three states, so null must be handled apart from false.
        /// </summary>
        public Nullable<bool> LOCAL_ESTOQUE { get; set; }
        /// <summary>
        /// Text rather than a number, so leading zeros are kept.
        /// </summary>
        public string LOCAL_CEP { get; set; }
        public string LOCAL_CODIGO { get; set; }
        public string LOCAL_TELEFONE2 { get; set; }
        public string LOCAL_TIPO { get; set; }
        public string LOCAL_REFERENCIA { get; set; }
        public string LOCAL_CODIGO_ERP { get; set; }
        public string LOCAL_AUXILIAR { get; set; }
    
        public virtual AGRUPAMENTO AGRUPAMENTO { get; set; }
        public virtual ICollection<CHAMADO> CHAMADOes { get; set; }
        public virtual CIDADE CIDADE { get; set; }
        public virtual ICollection<ESTOQUE_CLIENTE> ESTOQUE_CLIENTE { get; set; }
        public virtual ICollection<FILA> FILAs { get; set; }
        public virtual ICollection<MAPEAMENTO> MAPEAMENTOes { get; set; }
        public virtual ICollection<RAT> RATs { get; set; }
        public virtual ICollection<SOLICITACAO_CONSUMIVEL> SOLICITACAO_CONSUMIVEL { get; set; }
        /// <summary>
        /// Pairs with BILHETADOR_ID above, and the two are set independently.
        /// </summary>
        public virtual BILHETADOR BILHETADOR { get; set; }
    }
}
