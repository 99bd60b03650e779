/*
 * Holds a CLIENTE's name, CNPJ, address fields, phone, web site, active flag, registration date,
 * razao social and inscricao estadual. It also has a required CIDADE_ID with its CIDADE reference
 * and a set of PROJETO rows, started empty.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class CLIENTE
    {
        public CLIENTE()
        {
            this.PROJETO = new HashSet<PROJETO>();
        }
    
        public int CLIENTE_ID { get; set; }
        public string CLIENTE_NOME { get; set; }
        public string CLIENTE_CNPJ { get; set; }
        public string CLIENTE_ENDERECO { get; set; }
        public string CLIENTE_BAIRRO { get; set; }
        public string CLIENTE_CEP { get; set; }
        public string CLIENTE_TELEFONE { get; set; }
        public string CLIENTE_WEB_SITE { get; set; }
        public bool CLIENTE_ATIVO { get; set; }
        public int CIDADE_ID { get; set; }
        /// <summary>
        /// A required date, which stays DateTime.MinValue when unset.
        /// </summary>
        public System.DateTime CLIENTE_DATA_CADASTRO { get; set; }
        public string CLIENTE_RAZAO_SOCIAL { get; set; }
        public string CLIENTE_INSCRICAO_ESTADUAL { get; set; }
        /// <summary>
        /// CLIENTE_NUMERO is the only nullable number here, while CNPJ, CEP and phone are strings,
        /// so their leading zeros are kept as given.
        /// </summary>
        public Nullable<int> CLIENTE_NUMERO { get; set; }
        public string CLIENTE_COMPLEMENTO { get; set; }
    
        public virtual CIDADE CIDADE { get; set; }
        public virtual ICollection<PROJETO> PROJETO { get; set; }
    }
}
