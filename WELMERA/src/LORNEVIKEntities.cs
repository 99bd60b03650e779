/*
 * Defines the Entity Framework 6 database-first context: it opens the connection named in config,
 * exposes one DbSet per mapped entity for LINQ queries and tracked inserts, updates and deletes,
 * and wraps two stored procedures. Entity classes such as PROJETO, SLA and RAT are the element
 * types of these sets, and their virtual navigation properties link one set's rows to another's.
 * The model is expected to come from the connection's mapping metadata rather than from
 * conventions, so OnModelCreating refuses to build one. Each instance owns one change tracker, so
 * SaveChanges on it commits the pending work of every set together.
 */
namespace WELMERA
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    public partial class LORNEVIKEntities : DbContext
    {
        /// <summary>
        /// Connects through the named connection string "LORNEVIKEntities", so the application config
        /// must define an entry with that name or construction fails at first use.
        /// </summary>
        public LORNEVIKEntities()
            : base("name=LORNEVIKEntities")
        {
        }
    
        /// <summary>
        /// EF calls OnModelCreating only when it builds a Code First model by convention, which
        /// happens when the connection string carries no entity mapping metadata; throwing here
        /// turns that misconfiguration into an immediate error instead of a model guessed from
        /// class shapes that may not match the database.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }
    
        /// <summary>
        /// The DbContext base constructor assigns every settable DbSet property it finds, so these
        /// are non-null after construction although nothing here sets them; a set is only a query
        /// root, and rows are read when a query over it is enumerated.
        /// </summary>
        public DbSet<CIDADE> CIDADE { get; set; }
        public DbSet<CLIENTE> CLIENTE { get; set; }
        public DbSet<EQUIPAMENTO> EQUIPAMENTO { get; set; }
        public DbSet<ESTADO> ESTADO { get; set; }
        public DbSet<FABRICANTE> FABRICANTE { get; set; }
        public DbSet<PAIS> PAIS { get; set; }
        public DbSet<PROJETO> PROJETO { get; set; }
        public DbSet<sysdiagrams> sysdiagrams { get; set; }
        public DbSet<TAMANHO_PAPEL> TAMANHO_PAPEL { get; set; }
        public DbSet<TIPO_CONTADOR> TIPO_CONTADOR { get; set; }
        public DbSet<TIPO_EQUIPAMENTO> TIPO_EQUIPAMENTO { get; set; }
        public DbSet<TIPO_EQUIPAMENTO_LOCACAO> TIPO_EQUIPAMENTO_LOCACAO { get; set; }
        public DbSet<TIPO_IMPRESSAO> TIPO_IMPRESSAO { get; set; }
        public DbSet<FATURAMENTO> FATURAMENTO { get; set; }
        public DbSet<FATURAMENTO_LOCACAO> FATURAMENTO_LOCACAO { get; set; }
        public DbSet<EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL> EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL { get; set; }
        public DbSet<BILHETAGEM_LOGICA_SEM_IMPRESSORA> BILHETAGEM_LOGICA_SEM_IMPRESSORA { get; set; }
        /// <summary>
        /// Some set names carry a plural suffix (ACESSORIOs, AGRUPAMENTOes, CHAMADOes) while others
        /// repeat the entity name exactly, so calling code must use each property name as declared
        /// here, not derive it from the entity type.
        /// </summary>
        public DbSet<ACESSORIO> ACESSORIOs { get; set; }
        public DbSet<AGRUPAMENTO> AGRUPAMENTOes { get; set; }
        public DbSet<AGRUPAMENTO_APROVACAO> AGRUPAMENTO_APROVACAO { get; set; }
        public DbSet<ALERTA> ALERTAs { get; set; }
        public DbSet<ALERTA_RETIRADA_CONSUMIVEL> ALERTA_RETIRADA_CONSUMIVEL { get; set; }
        public DbSet<APLICATIVO> APLICATIVOes { get; set; }
        public DbSet<APROVADOR_SOLICITACAO> APROVADOR_SOLICITACAO { get; set; }
        public DbSet<BASE_CONHECIMENTO> BASE_CONHECIMENTO { get; set; }
        public DbSet<BILHETAGEM_LOGICA> BILHETAGEM_LOGICA { get; set; }
        public DbSet<CENTRO_CUSTO_CLIENTE> CENTRO_CUSTO_CLIENTE { get; set; }
        public DbSet<CHAMADO> CHAMADOes { get; set; }
        public DbSet<CHAMADO_1_ATENDIMENTO> CHAMADO_1_ATENDIMENTO { get; set; }
        public DbSet<CHAMADO_1_ATENDIMENTO_ACAO> CHAMADO_1_ATENDIMENTO_ACAO { get; set; }
        public DbSet<CHAMADO_HISTORICO> CHAMADO_HISTORICO { get; set; }
        public DbSet<CHAMADO_JUSTIFICATIVA> CHAMADO_JUSTIFICATIVA { get; set; }
        public DbSet<CHAMADO_JUSTIFICATIVA_TIPO> CHAMADO_JUSTIFICATIVA_TIPO { get; set; }
        public DbSet<CHAMADO_PAUSA> CHAMADO_PAUSA { get; set; }
        public DbSet<CHAMADO_STATUS> CHAMADO_STATUS { get; set; }
        public DbSet<CONSUMIVEL> CONSUMIVELs { get; set; }
        public DbSet<CONSUMIVEL_EQUIPAMENTO> CONSUMIVEL_EQUIPAMENTO { get; set; }
        public DbSet<CONTADOR_CONSUMIVEL> CONTADOR_CONSUMIVEL { get; set; }
        public DbSet<CONTADOR_TONER> CONTADOR_TONER { get; set; }
        public DbSet<CONTRATO> CONTRATO { get; set; }
        public DbSet<CONTRATO_CONSUMIVEL> CONTRATO_CONSUMIVEL { get; set; }
        public DbSet<COTA_CONFIGURACAO> COTA_CONFIGURACAO { get; set; }
        public DbSet<COTA_FILA> COTA_FILA { get; set; }
        public DbSet<DELEGACAO> DELEGACAOs { get; set; }
        public DbSet<ESTOQUE_CLIENTE> ESTOQUE_CLIENTE { get; set; }
        public DbSet<FATURAMENTO_ACESSORIO> FATURAMENTO_ACESSORIO { get; set; }
        public DbSet<FATURAMENTO_AGRUPAMENTO_APROVACAO> FATURAMENTO_AGRUPAMENTO_APROVACAO { get; set; }
        public DbSet<FATURAMENTO_COTADOR_FISICO_POSICAO> FATURAMENTO_COTADOR_FISICO_POSICAO { get; set; }
        public DbSet<FATURAMENTO_DESCONTO> FATURAMENTO_DESCONTO { get; set; }
        public DbSet<FATURAMENTO_FILA_APROVACAO> FATURAMENTO_FILA_APROVACAO { get; set; }
        public DbSet<FATURAMENTO_IMPRESSAO> FATURAMENTO_IMPRESSAO { get; set; }
        public DbSet<FATURAMENTO_OUTROS_VALOES> FATURAMENTO_OUTROS_VALOES { get; set; }
        public DbSet<FATURAMENTO_STATUS> FATURAMENTO_STATUS { get; set; }
        public DbSet<FERIADO> FERIADOes { get; set; }
        public DbSet<FILA> FILA { get; set; }
        public DbSet<FILA_ACESSORIO> FILA_ACESSORIO { get; set; }
        public DbSet<FILA_APROVACAO> FILA_APROVACAO { get; set; }
        public DbSet<FINANCIAMENTO> FINANCIAMENTOes { get; set; }
        public DbSet<FINANCIAMENTO_HISTORICO> FINANCIAMENTO_HISTORICO { get; set; }
        public DbSet<GRUPO_ATENDIMENTO> GRUPO_ATENDIMENTO { get; set; }
        public DbSet<GRUPO_PRIORIDADE> GRUPO_PRIORIDADE { get; set; }
        public DbSet<IMPRESSORA> IMPRESSORAs { get; set; }
        public DbSet<IMPRESSORA_OFFLINE> IMPRESSORA_OFFLINE { get; set; }
        public DbSet<INVENTARIO> INVENTARIO { get; set; }
        public DbSet<LOCAL> LOCAL { get; set; }
        public DbSet<LOG> LOGs { get; set; }
        public DbSet<LOG_FATURAMENTO> LOG_FATURAMENTO { get; set; }
        public DbSet<MANUTENCAO> MANUTENCAOs { get; set; }
        public DbSet<MAPEAMENTO> MAPEAMENTO { get; set; }
        public DbSet<MODULO> MODULOes { get; set; }
        public DbSet<OBJETO> OBJETOes { get; set; }
        public DbSet<ORDEM_SERVICO> ORDEM_SERVICO { get; set; }
        public DbSet<PERFIL> PERFILs { get; set; }
        public DbSet<PERFIL_OBJETO> PERFIL_OBJETO { get; set; }
        public DbSet<RAT> RAT { get; set; }
        public DbSet<SLA> SLAs { get; set; }
        public DbSet<SOLICITACAO_CONSUMIVEL> SOLICITACAO_CONSUMIVEL { get; set; }
        public DbSet<SOLICITACAO_STATUS> SOLICITACAO_STATUS { get; set; }
        public DbSet<SUPRIMENTO> SUPRIMENTOes { get; set; }
        public DbSet<TIPO_ALERTA> TIPO_ALERTA { get; set; }
        public DbSet<TIPO_CHAMADO> TIPO_CHAMADO { get; set; }
        public DbSet<TIPO_CHAMADO_PAUSA> TIPO_CHAMADO_PAUSA { get; set; }
        public DbSet<TIPO_CONSUMIVEL> TIPO_CONSUMIVEL { get; set; }
        public DbSet<TIPO_CONTRATO> TIPO_CONTRATO { get; set; }
        public DbSet<TIPO_EQUIPAMENTO_ACESSORIO> TIPO_EQUIPAMENTO_ACESSORIO { get; set; }
        public DbSet<TIPO_EQUIPAMENTO_VALOR_IMPRESSAO> TIPO_EQUIPAMENTO_VALOR_IMPRESSAO { get; set; }
        public DbSet<TIPO_TONER> TIPO_TONER { get; set; }
        public DbSet<TONER> TONERs { get; set; }
        public DbSet<USUARIO> USUARIOs { get; set; }
        public DbSet<USUARIO_BILHETAGEM> USUARIO_BILHETAGEM { get; set; }
        public DbSet<USUARIO_BILHETAGEM_COTA> USUARIO_BILHETAGEM_COTA { get; set; }
        public DbSet<USUARIO_GRUPO> USUARIO_GRUPO { get; set; }
        public DbSet<USUARIO_PROJETO> USUARIO_PROJETO { get; set; }
        public DbSet<BILHETAGEM_LOGICA_HISTORICO> BILHETAGEM_LOGICA_HISTORICO { get; set; }
        public DbSet<CONTADOR_FISICO_HISTORICO> CONTADOR_FISICO_HISTORICO { get; set; }
        public DbSet<CONTADOR_TONER_HISTORICO> CONTADOR_TONER_HISTORICO { get; set; }
        public DbSet<CHAMADO_ANEXO> CHAMADO_ANEXO { get; set; }
        public DbSet<VW_CONTADOR_FISICO> VW_CONTADOR_FISICO { get; set; }
        public DbSet<VW_REL_CHAMADOS> VW_REL_CHAMADOS { get; set; }
        public DbSet<CONTADOR_FISICO> CONTADOR_FISICO { get; set; }
        public DbSet<FILA_PC> FILA_PC { get; set; }
        public DbSet<FILA_PC_HARD> FILA_PC_HARD { get; set; }
        public DbSet<FILA_PC_SOFT> FILA_PC_SOFT { get; set; }
        public DbSet<EQUIPAMENTO_CONSUMIVEL_OID> EQUIPAMENTO_CONSUMIVEL_OID { get; set; }
        public DbSet<EQUIPAMENTO_TIPO_CONTADOR_OID> EQUIPAMENTO_TIPO_CONTADOR_OID { get; set; }
        public DbSet<BILHETADOR> BILHETADORs { get; set; }
    
        /// <summary>
        /// DbContext has no ExecuteFunction, so the call goes through the ObjectContext behind it;
        /// "P_MANUT" is looked up as a function import in the model, and the int returned is the
        /// count ObjectContext.ExecuteFunction reports for a call with no result set; virtual lets
        /// a subclass or test double replace it.
        /// </summary>
        public virtual int P_MANUT()
        {
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("P_MANUT");
        }
    
        public virtual int P_DELETE_FATURAMENTO(Nullable<int> idFaturamento)
        {
            // An ObjectParameter built from a value takes its type from that value; for null, the
            // second form declares the parameter as int with no value, so the procedure still gets
            // a typed argument, as a database null. Example: P_DELETE_FATURAMENTO(42) sends
            // idFaturamento = 42, while P_DELETE_FATURAMENTO(null) sends idFaturamento = NULL
            // typed as int.
            var idFaturamentoParameter = idFaturamento.HasValue ?
                new System.Data.Entity.Core.Objects.ObjectParameter("idFaturamento", idFaturamento) :
                new System.Data.Entity.Core.Objects.ObjectParameter("idFaturamento", typeof(int));
    
            // The name "idFaturamento" must match the function import's parameter name and
            // "P_DELETE_FATURAMENTO" the import's name, or the call fails at runtime.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("P_DELETE_FATURAMENTO", idFaturamentoParameter);
        }
    }
}
