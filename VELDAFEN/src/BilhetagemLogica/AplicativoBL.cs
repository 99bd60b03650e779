/*
 * Passes application lookups and quantity updates straight through to AplicativoDAO, creating a
 * new data-access object for each call, so nothing is held between calls.
 */
using System.Collections.Generic;
using WELMERA.BilhetagemLogica;
using WELMERA;

namespace VELDAFEN.BilhetagemLogica
{
    public class AplicativoBL
    {

        public APLICATIVO obterAplicativo(string extensao)
        {
            return new AplicativoDAO().obterAplicativo(extensao);
        }

        public APLICATIVO obterAplicativo(int idAplicativo)
        {
            return new AplicativoDAO().obterAplicativo(idAplicativo);
        }

        public List<APLICATIVO> obterAplicativos()
        {
            return new AplicativoDAO().obterAplicativos();
        }

        /// <summary>
        /// Both quantities are nullable and go to the DAO unchanged with the id; the boolean result
        /// is whatever the DAO returns.
        /// </summary>
        public bool AtualizarAplicativos(int? qtdeMono, int? qtdeColor, int idAplicativo)
        {
            return new AplicativoDAO().AtualizarAplicativos(qtdeMono, qtdeColor, idAplicativo);
        }
    }
}
