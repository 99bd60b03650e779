/*
 * Forwards state lookups to a new EstadoDAO per call and returns its results unchanged.
 */
using WELMERA;
using System.Collections.Generic;
using DAO = WELMERA.Local;

namespace VELDAFEN.Local
{
    public class EstadoBL
    {
        /// <summary>
        /// idPais is nullable and is passed as is, so what null selects is left to the DAO.
        /// </summary>
        public List<ESTADO> ObterEstado(int? idPais)
        {
            DAO.EstadoDAO estadoDAO = new DAO.EstadoDAO();

            return estadoDAO.ObterEstado(idPais);
        }

        public ESTADO ObterEstadoCidade(int idCidade)
        {
            DAO.EstadoDAO estadoDAO = new DAO.EstadoDAO();



            return estadoDAO.ObterEstadoCidade(idCidade);
        }
    }
}
