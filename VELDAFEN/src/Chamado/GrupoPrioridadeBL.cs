/*
 * CRUD for priority groups through one GrupoPrioridadeDAO held per instance; inserts and updates
 * set only the description.
 */
using System.Collections.Generic;
using WELMERA.Chamados;
using WELMERA;

namespace VELDAFEN.Chamado
{
    public class GrupoPrioridadeBL
    {
        private GrupoPrioridadeDAO objDAO = new GrupoPrioridadeDAO();

        /// <summary>
        /// The new group gets only a description; other fields keep their defaults.
        /// </summary>
        public bool inserirGrupoPrioridade(string descricao, int idUsuario)
        {
            GRUPO_PRIORIDADE objST = new GRUPO_PRIORIDADE();
            objST.GRUPO_PRIORIDADE_DESCRICAO = descricao;
            return objDAO.inserirGrupoPrioridade(objST);
        }

        public GRUPO_PRIORIDADE ObterGrupoPrioridade(int idGrupo)
        {
            return objDAO.ObterGrupoPrioridade(idGrupo);
        }

        public List<GRUPO_PRIORIDADE> ObterListaGrupoPrioridade()
        {
            return objDAO.ObterListaGrupoPrioridade();
        }

        /// <summary>
        /// Loads the group, replaces its description and saves it; a null lookup throws to the
        /// caller.
        /// </summary>
        public bool AtualizarGrupoPrioridade(int idGrupoPrioridade, string descricao)
        {
            GRUPO_PRIORIDADE objST = ObterGrupoPrioridade(idGrupoPrioridade);
            objST.GRUPO_PRIORIDADE_DESCRICAO = descricao;

            return objDAO.AtualizarGrupoPrioridade(objST);
        }

        public bool ApagarGrupoPrioridade(int idGrupoPrioridade)
        {
            return objDAO.ApagarGrupoPrioridade(idGrupoPrioridade);
        }
    }
}
