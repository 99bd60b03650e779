/*
 * Print-type entity: an id, a description, and the BILHETAGEM_LOGICA,
 * BILHETAGEM_LOGICA_SEM_IMPRESSORA and TIPO_EQUIPAMENTO_VALOR_IMPRESSAO rows that carry the type,
 * shaped like TAMANHO_PAPEL.
 */
namespace WELMERA
{
    using System.Collections.Generic;
    
    public class TIPO_IMPRESSAO
    {
        /// <summary>
        /// Each of the three collections begins as an empty HashSet, so new objects need no null
        /// checks.
        /// </summary>
        public TIPO_IMPRESSAO()
        {
            this.BILHETAGEM_LOGICA_SEM_IMPRESSORA = new HashSet<BILHETAGEM_LOGICA_SEM_IMPRESSORA>();
            this.BILHETAGEM_LOGICA = new HashSet<BILHETAGEM_LOGICA>();
            this.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO = new HashSet<TIPO_EQUIPAMENTO_VALOR_IMPRESSAO>();
        }
    
        public int TIPO_IMPRESSAO_ID { get; set; }
        public string TIPO_IMPRESSAO_DESCRICAO { get; set; }
    
        public virtual ICollection<BILHETAGEM_LOGICA_SEM_IMPRESSORA> BILHETAGEM_LOGICA_SEM_IMPRESSORA { get; set; }
        public virtual ICollection<BILHETAGEM_LOGICA> BILHETAGEM_LOGICA { get; set; }
        public virtual ICollection<TIPO_EQUIPAMENTO_VALOR_IMPRESSAO> TIPO_EQUIPAMENTO_VALOR_IMPRESSAO { get; set; }
    }
}
