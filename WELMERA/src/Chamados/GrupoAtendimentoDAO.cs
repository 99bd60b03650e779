/*
 * Maintains GRUPO_ATENDIMENTO service groups and their USUARIO_GRUPO links to users. No method
 * here removes a group row: ApagarGrupoAtendimento clears GRUPO_ATENDIMENTO_ATIVO, and all three
 * ObterListaGrupoAtendimento overloads filter on that flag. Link rows, by contrast, are added and
 * removed directly. The overloads that take a user join through USUARIO_GRUPO, so they only see
 * groups that have at least one linked user. Each call uses its own context and maps exceptions to
 * false or null.
 */
using System.Collections.Generic;
using System.Linq;

namespace WELMERA.Chamados
{
    public class GrupoAtendimentoDAO
    {
        public bool inserirGrupoAtendimento(GRUPO_ATENDIMENTO objGrupo)
        {
            try
            {
                LORNEVIKEntities contexto = new LORNEVIKEntities();
                contexto.GRUPO_ATENDIMENTO.Add(objGrupo);
                contexto.SaveChanges();
                if (objGrupo.GRUPO_ATENDIMENTO_ID > 0) return true;
                else return false;
            }
            catch
            {
                return false;
            }
        }

        public GRUPO_ATENDIMENTO ObterGrupoAtendimento(int idGrupo)
        {
            try
            {
                LORNEVIKEntities contexto = new LORNEVIKEntities();
                // There is no active filter here, so a deactivated group is still returned by id.
                GRUPO_ATENDIMENTO grupo = contexto.GRUPO_ATENDIMENTO.Where(grp => grp.GRUPO_ATENDIMENTO_ID == idGrupo).FirstOrDefault();
                return grupo;
            }
            catch
            {
                return null;
            }
        }

        public List<GRUPO_ATENDIMENTO> ObterListaGrupoAtendimento()
        {
            try
            {
                LORNEVIKEntities contexto = new LORNEVIKEntities();
                // Returns every active group, whether or not it has linked users.
                List<GRUPO_ATENDIMENTO> lstGrupos = contexto.GRUPO_ATENDIMENTO.Where(grp => grp.GRUPO_ATENDIMENTO_ATIVO == true).Distinct().ToList();
                return lstGrupos;
            }
            catch
            {
                return null;
            }
        }

        public List<GRUPO_ATENDIMENTO> ObterListaGrupoAtendimento(int? idUsuario)
        {
            try
            {
                LORNEVIKEntities contexto = new LORNEVIKEntities();
                // The inner join yields one row per user link, so a group with no USUARIO_GRUPO
                // rows is never returned, even when idUsuario is null. Distinct collapses a group
                // with several members back to one entry. A null idUsuario gives all active groups
                // that have members; any other value gives only the active groups that user
                // belongs to.
                List<GRUPO_ATENDIMENTO> lstGrupos = contexto.GRUPO_ATENDIMENTO.Join(contexto.USUARIO_GRUPO
                    , grp => grp.GRUPO_ATENDIMENTO_ID, grpusr => grpusr.GRUPO_ATENDIMENTO_ID
                    , (grp, grpusr) => new
                    {
                        grp = grp,
                        grpusr = grpusr
                    }).Where(h => (h.grp.GRUPO_ATENDIMENTO_ATIVO == true) && (idUsuario == null || (h.grpusr.USUARIO_ID == idUsuario))).Select(h => h.grp).Distinct().ToList();
                return lstGrupos;
            }
            catch
            {
                return null;
            }
        }

        public List<GRUPO_ATENDIMENTO> ObterListaGrupoAtendimento(int idUsuario, int? idPerfil)
        {
            try
            {
                LORNEVIKEntities contexto = new LORNEVIKEntities();
                // The profile test overrides the user test. With idPerfil 1, 5 or null, every
                // active group that has at least one link is returned; any other idPerfil limits
                // the list to idUsuario's groups. For example, with idPerfil 2 and idUsuario 7,
                // only groups with a USUARIO_GRUPO row for user 7 pass the Where.
                List<GRUPO_ATENDIMENTO> lstGrupos = contexto.GRUPO_ATENDIMENTO.Join(contexto.USUARIO_GRUPO
                    , grp => grp.GRUPO_ATENDIMENTO_ID, usuGrp => usuGrp.GRUPO_ATENDIMENTO_ID
                    , (grp, usuGrp) => new
                    {
                        grp = grp,
                        usuGrp = usuGrp
                    }).Where(h => (h.grp.GRUPO_ATENDIMENTO_ATIVO == true) &&
                    ((h.usuGrp.USUARIO_ID == idUsuario) || (idPerfil == 1 || idPerfil == 5 || idPerfil == null))).Select(h => h.grp).Distinct().ToList();
                return lstGrupos;
            }
            catch
            {
                return null;
            }
        }

        public bool AtualizarGrupoAtendimento(GRUPO_ATENDIMENTO objGrp)
        {
            try
            {
                LORNEVIKEntities contexto = new LORNEVIKEntities();
                GRUPO_ATENDIMENTO grupo = contexto.GRUPO_ATENDIMENTO.Where(grp => grp.GRUPO_ATENDIMENTO_ID == objGrp.GRUPO_ATENDIMENTO_ID).FirstOrDefault();
                if (grupo != null)
                {
                    // Only the description is updated. An unknown id saves nothing and still
                    // returns true.
                    grupo.GRUPO_ATENDIMENTO_DESCRICAO = objGrp.GRUPO_ATENDIMENTO_DESCRICAO;
                    contexto.SaveChanges();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool ApagarGrupoAtendimento(int idGrupoAtendimento)
        {
            try
            {
                LORNEVIKEntities contexto = new LORNEVIKEntities();
                GRUPO_ATENDIMENTO grupo = contexto.GRUPO_ATENDIMENTO.Where(grp => grp.GRUPO_ATENDIMENTO_ID == idGrupoAtendimento).FirstOrDefault();
                if (grupo != null)
                {
                    // Soft delete: the row and its USUARIO_GRUPO links stay, but the group drops
                    // out of every list query, since all of them require GRUPO_ATENDIMENTO_ATIVO
                    // == true.
                    grupo.GRUPO_ATENDIMENTO_ATIVO = false;
                    contexto.SaveChanges();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool inserirTecnicoGrupoAtendimento(USUARIO_GRUPO objUsrGrupo)
        {
            try
            {
                LORNEVIKEntities contexto = new LORNEVIKEntities();
                contexto.USUARIO_GRUPO.Add(objUsrGrupo);
                // Unlike the group insert, success is not checked against a generated key: true
                // follows any SaveChanges that does not throw.
                contexto.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool ApagarTecnicoGrupoAtendimento(int idUsuario, int idGrupo)
        {
            try
            {
                LORNEVIKEntities contexto = new LORNEVIKEntities();
                // Removes only the first matching link. With no match, grpUsr is null, Remove
                // fails and the method returns false.
                USUARIO_GRUPO grpUsr = contexto.USUARIO_GRUPO.Where(grp => grp.USUARIO_ID == idUsuario && grp.GRUPO_ATENDIMENTO_ID == idGrupo).FirstOrDefault();
                contexto.USUARIO_GRUPO.Remove(grpUsr);
                contexto.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool ApagarTecnico(int idUsuario)
        {
            try
            {
                LORNEVIKEntities contexto = new LORNEVIKEntities();
                // Removes every group link of the user in one SaveChanges. The USUARIO row itself
                // is untouched, and a user with no links still returns true.
                List<USUARIO_GRUPO> listGrpUsr = contexto.USUARIO_GRUPO.Where(grp => grp.USUARIO_ID == idUsuario).ToList();

                foreach (USUARIO_GRUPO grpUsr in listGrpUsr)
                {
                    contexto.USUARIO_GRUPO.Remove(grpUsr);
                }
                contexto.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Users linked to the group through USUARIO_GRUPO, by name.
        /// </summary>
        public List<USUARIO> ObterTecnicosGrupo(int idGrupoAtendimento)
        {
            try
            {
                LORNEVIKEntities contexto = new LORNEVIKEntities();
                // Distinct drops the repeat when a user has more than one link row to this group.
                // OrderBy comes after it, so the final list stays sorted by USUARIO_NOME. Group
                // activity is not checked.
                List<USUARIO> lstTecnicos = (from u in contexto.USUARIOs
                                             join ug in contexto.USUARIO_GRUPO on u.USUARIO_ID equals ug.USUARIO_ID
                                             where ug.GRUPO_ATENDIMENTO_ID == idGrupoAtendimento
                                             select u).Distinct().OrderBy(u => u.USUARIO_NOME).ToList();
                return lstTecnicos;
            }
            catch
            {
                return null;
            }
        }
    }
}
