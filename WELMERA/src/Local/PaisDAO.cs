/*
 * Returns every PAIS row from a new context, unfiltered and with no ordering applied; any
 * exception yields null rather than an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using System.Linq.Expressions;
using BraraDor;

namespace WELMERA.Local
{
    public class PaisDAO
    {
        public List<PAIS> obterPaises()
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();

                List<PAIS> objLista = (from p in DB.PAIS
                                       select p).ToList();

                return objLista;
            }
            catch
            {
                return null;
            }
        }
    }
}
