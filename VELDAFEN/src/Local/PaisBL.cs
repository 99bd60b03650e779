/*
 * Returns the country list by forwarding to a new PaisDAO, unchanged and unfiltered.
 */
using WELMERA;
using System.Collections.Generic;
using DAO = WELMERA.Local;

namespace VELDAFEN.Local
{
    public class PaisBL
    {
        public List<PAIS> obterPaises()
        {
            DAO.PaisDAO paisDAO = new DAO.PaisDAO();

            return paisDAO.obterPaises();
        }
    }
}
