/*
 * Paper-size entity: an integer id, a description, and three collections of rows that refer to a
 * size, for BILHETAGEM_LOGICA, BILHETAGEM_LOGICA_SEM_IMPRESSORA and
 * TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.
 */
namespace WELMERA
{
    using System.Collections.Generic;
    
    public class TAMANHO_PAPEL
    {
        /// <summary>
        /// Each collection starts as an empty HashSet, so a new object can be enumerated or added
        /// to without a null check.
        /// </summary>
        public TAMANHO_PAPEL()
        {
            this.BILHETAGEM_LOGICA_SEM_IMPRESSORA = new HashSet<BILHETAGEM_LOGICA_SEM_IMPRESSORA>();
            this.BILHETAGEM_LOGICA = new HashSet<BILHETAGEM_LOGICA>();
            this.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO = new HashSet<TIPO_EQUIPAMENTO_VALOR_IMPRESSAO>();
        }
    
        public int TAMANHO_PAPEL_ID { get; set; }
        public string TAMANHO_PAPEL_DESCRICAO { get; set; }
    
        public virtual ICollection<BILHETAGEM_LOGICA_SEM_IMPRESSORA> BILHETAGEM_LOGICA_SEM_IMPRESSORA { get; set; }
        public virtual ICollection<BILHETAGEM_LOGICA> BILHETAGEM_LOGICA { get; set; }
        public virtual ICollection<TIPO_EQUIPAMENTO_VALOR_IMPRESSAO> TIPO_EQUIPAMENTO_VALOR_IMPRESSAO { get; set; }
    }
}
