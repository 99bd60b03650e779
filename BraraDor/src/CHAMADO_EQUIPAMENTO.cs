/*
 * Pairs an equipment description with its machine count and call count. The constructor takes
 * machines before calls, which is the reverse of the property order.
 */
namespace BraraDor
{
    public class CHAMADO_EQUIPAMENTO
    {
        public CHAMADO_EQUIPAMENTO(string equipamento, int qtdeMaquinas, int qtdeChamado)
        {
            this.EQUIPAMENTO = equipamento;
            this.QTDE_CHAMADOS = qtdeChamado;
            this.QTDE_MAQUINAS = qtdeMaquinas;
        }

        public CHAMADO_EQUIPAMENTO() { }

        public string EQUIPAMENTO { get; set; }
        public int QTDE_MAQUINAS { get; set; }
        public int QTDE_CHAMADOS { get; set; }
    
    }
}
