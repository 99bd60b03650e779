/*
 * User entity: login and identity fields, an optional PERFIL, an optional Guid logon key, and
 * thirteen collections of related rows, including LOG rows, USUARIO_GRUPO memberships and two
 * separate SOLICITACAO_CONSUMIVEL sets.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class USUARIO
    {
        /// <summary>
        /// Every collection property is set to an empty HashSet, so a new user can be enumerated or
        /// linked without null checks; PERFIL stays null.
        /// </summary>
        public USUARIO()
        {
            this.AGRUPAMENTO_APROVACAO = new HashSet<AGRUPAMENTO_APROVACAO>();
            this.APROVADOR_SOLICITACAO = new HashSet<APROVADOR_SOLICITACAO>();
            this.CHAMADOes = new HashSet<CHAMADO>();
            this.CHAMADO_1_ATENDIMENTO = new HashSet<CHAMADO_1_ATENDIMENTO>();
            this.CHAMADO_HISTORICO = new HashSet<CHAMADO_HISTORICO>();
            this.CONTRATOes = new HashSet<CONTRATO>();
            this.FATURAMENTO_AGRUPAMENTO_APROVACAO = new HashSet<FATURAMENTO_AGRUPAMENTO_APROVACAO>();
            this.FILA_APROVACAO = new HashSet<FILA_APROVACAO>();
            // LOGs holds the same LOG type that LogDAO.inserirLog stores.
            this.LOGs = new HashSet<LOG>();
            this.SOLICITACAO_CONSUMIVEL = new HashSet<SOLICITACAO_CONSUMIVEL>();
            this.USUARIO_GRUPO = new HashSet<USUARIO_GRUPO>();
            this.CONTADOR_FISICO = new HashSet<CONTADOR_FISICO>();
            // A second, separate set of SOLICITACAO_CONSUMIVEL; the two sets are distinct
            // properties, so a request can appear in either one independently.
            this.SOLICITACAO_CONSUMIVEL1 = new HashSet<SOLICITACAO_CONSUMIVEL>();
        }
    
        public int USUARIO_ID { get; set; }
        public string USUARIO_NOME { get; set; }
        public string USUARIO_EMAIL { get; set; }
        public string USUARIO_LOGIN { get; set; }
        public string USUARIO_SENHA { get; set; }
        public Nullable<System.DateTime> USUARIO_DATA_CADASTRO { get; set; }
        public string USUARIO_MATRICULA { get; set; }
        /// <summary>
        /// Nullable active flag: null equals neither true nor false, so a test such as
        /// USUARIO_ATIVO == true treats a null user as not active.
        /// </summary>
        public Nullable<bool> USUARIO_ATIVO { get; set; }
        /// <summary>
        /// Optional PERFIL_ID pairs with the PERFIL reference below; null means no profile is set.
        /// </summary>
        public Nullable<int> PERFIL_ID { get; set; }
        public Nullable<System.Guid> USUARIO_LOGON_CHAVE { get; set; }
    
        public virtual ICollection<AGRUPAMENTO_APROVACAO> AGRUPAMENTO_APROVACAO { get; set; }
        public virtual ICollection<APROVADOR_SOLICITACAO> APROVADOR_SOLICITACAO { get; set; }
        public virtual ICollection<CHAMADO> CHAMADOes { get; set; }
        public virtual ICollection<CHAMADO_1_ATENDIMENTO> CHAMADO_1_ATENDIMENTO { get; set; }
        public virtual ICollection<CHAMADO_HISTORICO> CHAMADO_HISTORICO { get; set; }
        public virtual ICollection<CONTRATO> CONTRATOes { get; set; }
        public virtual ICollection<FATURAMENTO_AGRUPAMENTO_APROVACAO> FATURAMENTO_AGRUPAMENTO_APROVACAO { get; set; }
        public virtual ICollection<FILA_APROVACAO> FILA_APROVACAO { get; set; }
        public virtual ICollection<LOG> LOGs { get; set; }
        public virtual PERFIL PERFIL { get; set; }
        public virtual ICollection<SOLICITACAO_CONSUMIVEL> SOLICITACAO_CONSUMIVEL { get; set; }
        public virtual ICollection<USUARIO_GRUPO> USUARIO_GRUPO { get; set; }
        public virtual ICollection<CONTADOR_FISICO> CONTADOR_FISICO { get; set; }
        public virtual ICollection<SOLICITACAO_CONSUMIVEL> SOLICITACAO_CONSUMIVEL1 { get; set; }
    }
}
