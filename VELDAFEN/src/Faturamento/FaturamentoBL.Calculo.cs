using WELMERA;
using BraraDor;

namespace VELDAFEN.Faturamento
{
    //gerar o calculo do faturamento
    public partial class FaturamentoBL
    {
    }
}
