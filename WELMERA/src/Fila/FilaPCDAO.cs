/*
 * Fetches the FILA_PC row linked to a queue id through a new LORNEVIKEntities context, returning
 * null when nothing matches or the query fails.
 */
using System.Linq;
using BraraDor;

namespace WELMERA.Fila
{
    public class FilaPCDAO
    {
        public FILA_PC ObterFilaPC(int idFila)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();
                var busca = DB.FILA_PC.Where(c => c.FILA_ID == idFila).FirstOrDefault();
                return busca;
            }
            catch
            {
                return null;
            }
        }
    }
}
