/*
 * Counter-type entity: an id and description, plus four collections of rows that carry the type,
 * namely FATURAMENTO_COTADOR_FISICO_POSICAO, CONTADOR_FISICO_HISTORICO, CONTADOR_FISICO and
 * EQUIPAMENTO_TIPO_CONTADOR_OID.
 */
namespace WELMERA
{
    using System.Collections.Generic;
    
    public class TIPO_CONTADOR
    {
        /// <summary>
        /// All four collections are set to empty HashSets here, so they are non-null on a new
        /// object until a caller replaces them.
        /// </summary>
        public TIPO_CONTADOR()
        {
            this.FATURAMENTO_COTADOR_FISICO_POSICAO = new HashSet<FATURAMENTO_COTADOR_FISICO_POSICAO>();
            this.CONTADOR_FISICO_HISTORICO = new HashSet<CONTADOR_FISICO_HISTORICO>();
            this.CONTADOR_FISICO = new HashSet<CONTADOR_FISICO>();
            this.EQUIPAMENTO_TIPO_CONTADOR_OID = new HashSet<EQUIPAMENTO_TIPO_CONTADOR_OID>();
        }
    
        public int TIPO_CONTADOR_ID { get; set; }
        public string TIPO_CONTADOR_DESCRICAO { get; set; }
    
        public virtual ICollection<FATURAMENTO_COTADOR_FISICO_POSICAO> FATURAMENTO_COTADOR_FISICO_POSICAO { get; set; }
        public virtual ICollection<CONTADOR_FISICO_HISTORICO> CONTADOR_FISICO_HISTORICO { get; set; }
        public virtual ICollection<CONTADOR_FISICO> CONTADOR_FISICO { get; set; }
        public virtual ICollection<EQUIPAMENTO_TIPO_CONTADOR_OID> EQUIPAMENTO_TIPO_CONTADOR_OID { get; set; }
    }
}
