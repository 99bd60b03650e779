/*
 * Holds a consumable id and a quantity, both zero until set.
 */
namespace BraraDor
{
    public partial class SOLICITACAO_PECA
    {
        public SOLICITACAO_PECA()
        {
            
        }
        public int CONSUMIVEL_ID { get; set; }
        public int QTDE { get; set; }
        
    }
}
