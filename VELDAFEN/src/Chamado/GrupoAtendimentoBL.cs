/*
 * CRUD for service groups and their technician links, using one GrupoAtendimentoDAO held per
 * instance. ApagarGrupoAtendimento calls ChamadoDAO.RetirarGrupo before deleting the group.
 * ApagarTecnico is called by ChamadoBL.desativarAtendente after RetirarAtendente.
 */
using System.Collections.Generic;
using WELMERA.Chamados;
using WELMERA;

namespace VELDAFEN.Chamado
{
    public class GrupoAtendimentoBL
    {
        private GrupoAtendimentoDAO objDAO = new GrupoAtendimentoDAO();

        /// <summary>
        /// A new group is created active, with only its description set.
        /// </summary>
        public bool inserirGrupoAtendimento(string descricao, int idUsuario)
        {
            GRUPO_ATENDIMENTO objST = new GRUPO_ATENDIMENTO();
            objST.GRUPO_ATENDIMENTO_DESCRICAO = descricao;
            objST.GRUPO_ATENDIMENTO_ATIVO = true;
            return objDAO.inserirGrupoAtendimento(objST);
        }

        public GRUPO_ATENDIMENTO ObterGrupoAtendimento(int idGrupo)
        {
            return objDAO.ObterGrupoAtendimento(idGrupo);
        }

        public List<GRUPO_ATENDIMENTO> ObterListaGrupoAtendimento()
        {
            return objDAO.ObterListaGrupoAtendimento();
        }

        /// <summary>
        /// The overloads pass the user, or the user and profile, to the DAO, which does the
        /// filtering.
        /// </summary>
        public List<GRUPO_ATENDIMENTO> ObterListaGrupoAtendimento(int? idUsuario)
        {
            return objDAO.ObterListaGrupoAtendimento(idUsuario);
        }

        public List<GRUPO_ATENDIMENTO> ObterListaGrupoAtendimento(int idUsuario, int? idPerfil)
        {
            return objDAO.ObterListaGrupoAtendimento(idUsuario, idPerfil);
        }

        /// <summary>
        /// Loads the group, sets the new description and saves it; a null lookup throws to the
        /// caller.
        /// </summary>
        public bool AtualizarGrupoAtendimento(int idGrupoAtendimento, string descricao)
        {
            GRUPO_ATENDIMENTO objST = ObterGrupoAtendimento(idGrupoAtendimento);
            objST.GRUPO_ATENDIMENTO_DESCRICAO = descricao;

            return objDAO.AtualizarGrupoAtendimento(objST);
        }

        /// <summary>
        /// ChamadoDAO.RetirarGrupo runs first and its result is not checked; the return value comes
        /// only from deleting the group.
        /// </summary>
        public bool ApagarGrupoAtendimento(int idGrupoAtendimento)
        {
            new ChamadoDAO().RetirarGrupo(idGrupoAtendimento);
            return objDAO.ApagarGrupoAtendimento(idGrupoAtendimento);
        }

        public List<USUARIO> ObterTecnicosGrupo(int idGrupoAtendimento)
        {
            return objDAO.ObterTecnicosGrupo(idGrupoAtendimento);
        }

        /// <summary>
        /// Links a user to a group by inserting a USUARIO_GRUPO record with the two ids.
        /// </summary>
        public bool inserirTecnicoGrupoAtendimento(int idUsuario, int idGrupoAtendimento)
        {
            USUARIO_GRUPO objST = new USUARIO_GRUPO();
            objST.USUARIO_ID = idUsuario;
            objST.GRUPO_ATENDIMENTO_ID = idGrupoAtendimento;

            return objDAO.inserirTecnicoGrupoAtendimento(objST);
        }

        public bool ApagarTecnicoGrupoAtendimento(int idUsuario, int idGrupo)
        {
            return objDAO.ApagarTecnicoGrupoAtendimento(idUsuario,idGrupo);
        }

        public bool ApagarTecnico(int idUsuario)
        {
            return objDAO.ApagarTecnico(idUsuario);
        }
    }
}
