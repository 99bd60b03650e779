/*
 * A lookup row with an id and a description, holding the CHAMADO_1_ATENDIMENTO rows that use it.
 */
namespace WELMERA
{
    using System.Collections.Generic;
    
    public class CHAMADO_1_ATENDIMENTO_ACAO
    {
        public CHAMADO_1_ATENDIMENTO_ACAO()
        {
            // The set starts empty, and the same item added twice is kept once.
            this.CHAMADO_1_ATENDIMENTO = new HashSet<CHAMADO_1_ATENDIMENTO>();
        }
    
        public int CHAMADO_1_ATENDIMENTO_ACAO_ID { get; set; }
        public string CHAMADO_1_ATENDIMENTO_ACAO_DESCRICAO { get; set; }
    
        public virtual ICollection<CHAMADO_1_ATENDIMENTO> CHAMADO_1_ATENDIMENTO { get; set; }
    }
}
