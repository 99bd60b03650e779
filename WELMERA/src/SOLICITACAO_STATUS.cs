/*
 * Maps a SOLICITACAO_STATUS row with an id and description, and collects the
 * SOLICITACAO_CONSUMIVEL rows whose SOLICITACAO_STATUS_ID points to it.
 */
namespace WELMERA
{
    using System.Collections.Generic;
    
    public partial class SOLICITACAO_STATUS
    {
        public SOLICITACAO_STATUS()
        {
            this.SOLICITACAO_CONSUMIVEL = new HashSet<SOLICITACAO_CONSUMIVEL>();
        }
    
        public int SOLICITACAO_STATUS_ID { get; set; }
        public string SOLICITACAO_STATUS_DESCRICAO { get; set; }
    
        public virtual ICollection<SOLICITACAO_CONSUMIVEL> SOLICITACAO_CONSUMIVEL { get; set; }
    }
}
