/*
 * Manages access profiles through PerfilDAO, with a new DAO created for each call. New profiles
 * are stored as active, and a rename loads the stored profile before saving it. A deletion is
 * refused while UsuarioBL reports users in the profile, and the reason comes back through an out
 * parameter. Saving access replaces the profile's whole set of grants: all existing grants are
 * deleted, one is inserted for each object id, and an audit LOG is then written through LogBL,
 * whose failure is ignored.
 */
using System;
using System.Collections.Generic;
using WELMERA.Seguranca;
using WELMERA;

namespace VELDAFEN.Seguranca
{
    public class PerfilBL
    {

        public int inserirPerfil(string nome)
        {
            PERFIL perfil = new PERFIL();
            perfil.PERFIL_NOME = nome;
            perfil.PERFIL_ATIVO = true;
            PerfilDAO perDAO = new PerfilDAO();

            return perDAO.inserirPerfil(perfil);
        }

        public PERFIL ObterPerfil(int idPerfil)
        {
            PerfilDAO perDAO = new PerfilDAO();
            return perDAO.ObterPerfil(idPerfil);
        }

        public bool AtualizarPerfil(string nome, int idPerfil)
        {
            // If ObterPerfil yields null, the rename throws and the exception reaches the caller.
            PERFIL perfil = ObterPerfil(idPerfil);
            perfil.PERFIL_NOME = nome;
            PerfilDAO perDAO = new PerfilDAO();
            return perDAO.AtualizarPerfil(perfil);
        }

        public List<PERFIL> ObterlistaPerfil(bool? Ativos, int idPerfil)
        {
            PerfilDAO perDAO = new PerfilDAO();
            return perDAO.ObterlistaPerfil(Ativos, idPerfil);
        }

        /// <summary>
        /// On return, Result is empty unless users are linked to the profile or an exception
        /// occurred, in which case it holds the reason; a plain false from the DAO leaves it empty.
        /// </summary>
        public bool ApagarPerfil(int idPerfil, out string Result)
        {
            Result = string.Empty;
            try
            {
                List<USUARIO> lst = new UsuarioBL().ObterListaUsuarioPerfil(idPerfil);
                if (lst.Count > 0)
                {
                    Result = "Existem usuários preso a esse perfil!";
                    return false;
                }
                PerfilDAO perfilDAO = new PerfilDAO();
                return perfilDAO.ApagarPerfil(idPerfil);
            }
            catch (Exception ex)
            {
                Result = ex.Message;
                return false;
            }
        }

        public bool SalvarAcessoPerfil(int idPerfil, List<int> idObjetos,  int idUsuario)
        {
            try
            {
                PerfilDAO perfDAO = new PerfilDAO();

                // The grants are inserted only if the old ones were removed; if the delete reports
                // false, nothing is inserted and false is returned.
                if (perfDAO.ApagarAcessoPerfil(idPerfil))
                {
                    // Each id in the list, duplicates included, gets its own grant row; an
                    // exception partway through leaves the rows already written in place and ends
                    // in the outer catch returning false.
                    foreach (int idObjeto in idObjetos)
                    {
                        PERFIL_OBJETO acesso = new PERFIL_OBJETO();
                        acesso.PERFIL_ID = idPerfil;
                        acesso.FUNCIONALIDADE = 1;
                        acesso.OBJETO_ID = idObjeto;
                        perfDAO.SalvarAcessoPerfil(acesso);
                    }

                    // The audit entry is written only after all grants are saved, and any failure
                    // here is swallowed so the method still returns true.
                    try
                    {
                        LOG log = new LOG();
                        log.LOG_DATA = DateTime.Now;
                        log.LOG_DESCRICAO = "Alterado perfil id:" + idPerfil.ToString();
                        log.USUARIO_ID = idUsuario;
                        log.TIPO_LOG_ID = 1;
                        log.LOG_ROW_ID = idPerfil;
                        log.LOG_QUERY = "Alterado acessos do perfil!";
                        LogBL logBL = new LogBL();
                        logBL.inserirLog(log);
                    }
                    catch
                    {
                    }

                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Delegates directly to PerfilDAO, with no handling of exceptions here.
        /// </summary>
        public bool ObjetoPerfil(int idPerfil, int idObjeto)
        {
            PerfilDAO perfDAO = new PerfilDAO();
            return perfDAO.ObjetoPerfil(idPerfil, idObjeto);
        }
    }
}
