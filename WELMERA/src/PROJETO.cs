/*
 * Maps a PROJETO row, which belongs to one CLIENTE and is the parent of many other kinds of row,
 * among them FATURAMENTO, BILHETAGEM_LOGICA, CHAMADO, CONTRATO, SLA and user-bilhetagem rows. The
 * constructor gives each of the thirteen collections an empty HashSet, so a new project can
 * receive children before it is saved. Its scalars hold a name, an active flag, a registration
 * date, the PROJETO_CNPJ_FATURAMENTO string and two optional approval settings.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public partial class PROJETO
    {
        /// <summary>
        /// HashSet compares these entities by reference unless their type overrides Equals, so
        /// adding the same instance twice keeps one entry, while two separate instances with the
        /// same key are both kept.
        /// </summary>
        public PROJETO()
        {
            this.FATURAMENTO = new HashSet<FATURAMENTO>();
            this.BILHETAGEM_LOGICA_SEM_IMPRESSORA = new HashSet<BILHETAGEM_LOGICA_SEM_IMPRESSORA>();
            this.AGRUPAMENTOes = new HashSet<AGRUPAMENTO>();
            this.ALERTAs = new HashSet<ALERTA>();
            this.APROVADOR_SOLICITACAO = new HashSet<APROVADOR_SOLICITACAO>();
            this.BILHETAGEM_LOGICA = new HashSet<BILHETAGEM_LOGICA>();
            this.CENTRO_CUSTO_CLIENTE = new HashSet<CENTRO_CUSTO_CLIENTE>();
            this.CHAMADOes = new HashSet<CHAMADO>();
            this.CONTRATOes = new HashSet<CONTRATO>();
            this.COTA_CONFIGURACAO = new HashSet<COTA_CONFIGURACAO>();
            this.SLAs = new HashSet<SLA>();
            this.USUARIO_BILHETAGEM_COTA = new HashSet<USUARIO_BILHETAGEM_COTA>();
            this.USUARIO_BILHETAGEM = new HashSet<USUARIO_BILHETAGEM>();
        }
    
        public int PROJETO_ID { get; set; }
        /// <summary>
        /// CLIENTE_ID is a non-nullable int, so each project refers to exactly one client, and a
        /// new instance starts at 0 until it is set.
        /// </summary>
        public int CLIENTE_ID { get; set; }
        public string PROJETO_NOME { get; set; }
        public bool PROJETO_ATIVO { get; set; }
        public System.DateTime PROJETO_DATA_CADASTRO { get; set; }
        public string PROJETO_CNPJ_FATURAMENTO { get; set; }
        /// <summary>
        /// PROJETO_APROVA_RAT and PROJETO_APROVACAO_TIPO are nullable, so null is a distinct state
        /// beside true, false or any number; the meaning of each integer value is not defined in
        /// this class.
        /// </summary>
        public Nullable<bool> PROJETO_APROVA_RAT { get; set; }
        public Nullable<int> PROJETO_APROVACAO_TIPO { get; set; }
    
        public virtual CLIENTE CLIENTE { get; set; }
        public virtual ICollection<FATURAMENTO> FATURAMENTO { get; set; }
        public virtual ICollection<BILHETAGEM_LOGICA_SEM_IMPRESSORA> BILHETAGEM_LOGICA_SEM_IMPRESSORA { get; set; }
        public virtual ICollection<AGRUPAMENTO> AGRUPAMENTOes { get; set; }
        public virtual ICollection<ALERTA> ALERTAs { get; set; }
        public virtual ICollection<APROVADOR_SOLICITACAO> APROVADOR_SOLICITACAO { get; set; }
        public virtual ICollection<BILHETAGEM_LOGICA> BILHETAGEM_LOGICA { get; set; }
        public virtual ICollection<CENTRO_CUSTO_CLIENTE> CENTRO_CUSTO_CLIENTE { get; set; }
        public virtual ICollection<CHAMADO> CHAMADOes { get; set; }
        public virtual ICollection<CONTRATO> CONTRATOes { get; set; }
        public virtual ICollection<COTA_CONFIGURACAO> COTA_CONFIGURACAO { get; set; }
        public virtual ICollection<SLA> SLAs { get; set; }
        public virtual ICollection<USUARIO_BILHETAGEM_COTA> USUARIO_BILHETAGEM_COTA { get; set; }
        public virtual ICollection<USUARIO_BILHETAGEM> USUARIO_BILHETAGEM { get; set; }
    }
}
