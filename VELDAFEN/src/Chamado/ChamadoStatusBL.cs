/*
 * Thin business layer over ChamadoStatusDAO for ticket statuses, plus a passthrough listing of
 * CHAMADO_1_ATENDIMENTO_ACAO records; every call uses the single DAO held by each ChamadoStatusBL
 * object.
 */
using System.Collections.Generic;
using WELMERA.Chamados;
using WELMERA;

namespace VELDAFEN.Chamado
{
    public class ChamadoStatusBL
    {
        private ChamadoStatusDAO objDAO = new ChamadoStatusDAO();

        /// <summary>
        /// The new status is created with only its description set.
        /// </summary>
        public bool inserirChamadoStatus(string descricao, int idUsuario)
        {
            CHAMADO_STATUS objST = new CHAMADO_STATUS();
            objST.CHAMADO_STATUS_DESCRICAO = descricao;
            return objDAO.inserirChamadoStatus(objST);
        }

        public CHAMADO_STATUS ObterChamadoStatus(int idStatus)
        {
            return objDAO.ObterChamadoStatus(idStatus);
        }

        public List<CHAMADO_STATUS> ObterListaChamadoStatusAtivo()
        {
            return objDAO.ObterListaChamadoStatusAtivo();
        }

        public List<CHAMADO_STATUS> ObterListaChamadoStatus()
        {
            return objDAO.ObterListaChamadoStatus();
        }

        /// <summary>
        /// Loads the status, sets the new description and saves it; if the lookup returns null, the
        /// assignment throws to the caller.
        /// </summary>
        public bool AtualizarChamadoStatus(int idChamadoStatus, string descricao)
        {
            CHAMADO_STATUS objST = ObterChamadoStatus(idChamadoStatus);
            objST.CHAMADO_STATUS_DESCRICAO = descricao;

            return objDAO.AtualizarChamadoStatus(objST);
        }

        public bool ApagarChamadoStatus(int idChamadoStatus)
        {
            return objDAO.ApagarChamadoStatus(idChamadoStatus);
        }

        public List<CHAMADO_1_ATENDIMENTO_ACAO> ObterListaAcoes()
        {
            return objDAO.ObterListaAcoes();
        }
    }
}
