
/*
 * Passes the id to a new FilaPCDAO per call and returns its FILA_PC result unchanged.
 */
namespace VELDAFEN.Fila
{
    public class FilaPCBL
    {
        public WELMERA.FILA_PC ObterFilaPC(int idFila) 
        {
            return (new WELMERA.Fila.FilaPCDAO()).ObterFilaPC(idFila);
        }
    }
}
