/*
 * Reads and writes user records and their links to projects, contracts, service groups and
 * approval queues through the Entity Framework context LORNEVIKEntities. Every method builds its
 * own context, runs one query or one SaveChanges, and returns, so no state is shared between calls
 * and entities returned by one method are not tracked by the context another method uses.
 * Exceptions never leave these methods: each catches everything and returns 0, null or false
 * instead, so callers must treat those values as possible failures and not only as empty results.
 * The login, e-mail and credential lookups match only rows with USUARIO_ATIVO true, while the
 * lookups by id and by logon key ignore that flag.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using BraraDor;

namespace WELMERA.Seguranca
{
    public class UsuarioDAO
    {
        /// <summary>
        /// Adds the user and commits it, then reads USUARIO_ID back from the same object, relying
        /// on SaveChanges to write the generated key into it; a positive id is returned, while an
        /// id of zero or less, or any exception, gives 0.
        /// </summary>
        public int insertUsuario(USUARIO objUsu)
        {
            try
            {
                LORNEVIKEntities dbsys = new LORNEVIKEntities();
                dbsys.USUARIOs.Add(objUsu);
                dbsys.SaveChanges();
                if (objUsu.USUARIO_ID > 0)
                    return objUsu.USUARIO_ID;
                else
                    return 0;
            }
            catch
            { return 0; }
        }

        /// <summary>
        /// Login is matched ignoring case and surrounding spaces, but the password must equal
        /// USUARIO_SENHA exactly. No match returns null with erro empty; an exception returns null
        /// with its message in erro, so erro is how a caller tells a failed lookup from a missing
        /// user.
        /// </summary>
        public USUARIO ObterUsuario(string Login, string senha, ref string erro)
        {
            // Cleared first so a message left in the caller's variable is not mistaken for an
            // error of this call.
            erro = string.Empty;
            try
            {
                LORNEVIKEntities dbsysO = new LORNEVIKEntities();
                // ToUpper and Trim are applied to both the column and the argument, so a login of
                // " ana " matches a stored "ANA".
                USUARIO objUsu = dbsysO.USUARIOs.Where(us => us.USUARIO_ATIVO == true && us.USUARIO_LOGIN.ToUpper().Trim() == Login.ToUpper().Trim() && us.USUARIO_SENHA == senha).FirstOrDefault();

                return objUsu;
            }
            catch (Exception e)
            {
                // Message, inner exception text (empty when there is none) and stack trace become
                // three lines of a local log file, which WriteAllLines overwrites on each failure.
                string[] linhas = { e.Message, e.InnerException == null ? string.Empty : e.InnerException.ToString(), e.StackTrace.ToString() };
                // A failure to write the log is swallowed so the original error still reaches the
                // caller through erro.
                try { System.IO.File.WriteAllLines(@"C:\Dradanix\WriteLines.txt", linhas); } catch { }
                erro = e.Message.ToString();
                return null;
            }
        }

        /// <summary>
        /// Same active-user login match as the credential lookup, without the password; null when
        /// nothing matches or on any exception.
        /// </summary>
        public USUARIO ObterUsuario(string Login)
        {
            try
            {
                LORNEVIKEntities dbsys = new LORNEVIKEntities();
                USUARIO objUsu = dbsys.USUARIOs.Where(us => us.USUARIO_ATIVO == true && us.USUARIO_LOGIN.ToUpper().Trim() == Login.ToUpper().Trim()).FirstOrDefault();
                return objUsu;
            }
            catch
            { return null; }
        }

        /// <summary>
        /// E-mail is normalised the same way as the login, so case and surrounding spaces do not
        /// matter.
        /// </summary>
        public USUARIO ObterUsuarioEmail(string Email)
        {
            try
            {
                LORNEVIKEntities dbsys = new LORNEVIKEntities();
                USUARIO objUsu = dbsys.USUARIOs.Where(us => us.USUARIO_ATIVO == true && us.USUARIO_EMAIL.ToUpper().Trim() == Email.ToUpper().Trim()).FirstOrDefault();
                return objUsu;
            }
            catch
            { return null; }
        }

        /// <summary>
        /// Runs the same query as ObterUsuario(string), giving the same result for the same login.
        /// </summary>
        public USUARIO ObterUsuarioLogin(string login)
        {
            try
            {
                LORNEVIKEntities dbsys = new LORNEVIKEntities();
                USUARIO objUsu = dbsys.USUARIOs.Where(us => us.USUARIO_ATIVO == true && us.USUARIO_LOGIN.ToUpper().Trim() == login.ToUpper().Trim()).FirstOrDefault();
                return objUsu;
            }
            catch
            { return null; }
        }

        /// <summary>
        /// No active filter here, so a deactivated user is still returned by id.
        /// </summary>
        public USUARIO ObterUsuario(int idUsuario)
        {
            try
            {
                LORNEVIKEntities dbsys = new LORNEVIKEntities();
                USUARIO objUsu = dbsys.USUARIOs.Where(us => us.USUARIO_ID==idUsuario).FirstOrDefault();
                return objUsu;
            }
            catch
            { return null; }
        }

        /// <summary>
        /// Parsing the key throws for a string that is not a Guid; that ends in null, the same
        /// result as a key no user holds.
        /// </summary>
        public USUARIO ObterUsuarioChave(string chave)
        {
            try
            {
                Guid chaveLogon = new Guid(chave);
             
                LORNEVIKEntities dbsys = new LORNEVIKEntities();
                USUARIO objUsu = dbsys.USUARIOs.Where(us => us.USUARIO_LOGON_CHAVE == chaveLogon).FirstOrDefault();
                return objUsu;
            }
            catch
            { return null; }
        }

        /// <summary>
        /// Each filter is optional: a null idPerfil, or a null or empty nome or login, drops that
        /// condition. Name and login match as substrings, so nome "Sil" finds "Silva"; with no
        /// filters, every active user comes back.
        /// </summary>
        public List<USUARIO> ObterListaUsuario(string nome, string login, int? idPerfil)
        {
            try
            {
                LORNEVIKEntities dbsys = new LORNEVIKEntities();
                List< USUARIO >objUsu = dbsys.USUARIOs.Where(us => us.USUARIO_ATIVO == true && (idPerfil == null || idPerfil == us.PERFIL_ID) && (string.IsNullOrEmpty(nome) || us.USUARIO_NOME.Contains(nome)) && (string.IsNullOrEmpty(login) || us.USUARIO_LOGIN.Contains(login))).ToList();
                return objUsu;
            }
            catch
            { return null; }
        }

        /// <summary>
        /// Only active users holding exactly this profile id.
        /// </summary>
        public List<USUARIO> ObterListaUsuarioPerfil(int idPerfil)
        {
            try
            {
                LORNEVIKEntities dbsys = new LORNEVIKEntities();
                List<USUARIO> objUsu = dbsys.USUARIOs.Where(us => us.USUARIO_ATIVO == true && us.PERFIL_ID == idPerfil).ToList();
                return objUsu;
            }
            catch { return null; }
        }

        /// <summary>
        /// Distinct makes a project linked to the user by more than one USUARIO_PROJETO row appear
        /// once.
        /// </summary>
        public List<PROJETO> ObterProjetosUsuario(int idUsuario)
        {
            try
            {
                LORNEVIKEntities dbsys = new LORNEVIKEntities();

                var consulta = (from usprj in dbsys.USUARIO_PROJETO
                                join prj in dbsys.PROJETO
                                on usprj.PROJETO_ID equals prj.PROJETO_ID
                                where 
                                    usprj.USUARIO_ID == idUsuario
                                select prj).Distinct();

                List<PROJETO> lstProj= consulta.ToList();
                return lstProj;
            }
            catch { return null; }
        }

        /// <summary>
        /// Only profile, active flag, e-mail, registration number, login and name are copied onto
        /// the stored row; the password and other columns keep their stored values. When no row has
        /// the id nothing is changed, yet true is still returned, so true does not show that the
        /// user exists.
        /// </summary>
        public bool AtualizaUsuario(USUARIO objUsu)
        {
            try
            {
                LORNEVIKEntities dbsys = new LORNEVIKEntities();
                USUARIO objAlt = dbsys.USUARIOs.Where(us => us.USUARIO_ID == objUsu.USUARIO_ID).FirstOrDefault();
                if (objAlt != null)
                {
                    objAlt.PERFIL_ID = objUsu.PERFIL_ID;
                    objAlt.USUARIO_ATIVO = objUsu.USUARIO_ATIVO;
                    objAlt.USUARIO_EMAIL = objUsu.USUARIO_EMAIL;
                    objAlt.USUARIO_MATRICULA = objUsu.USUARIO_MATRICULA;
                    objAlt.USUARIO_LOGIN = objUsu.USUARIO_LOGIN;
                    objAlt.USUARIO_NOME = objUsu.USUARIO_NOME;
                }
                dbsys.SaveChanges();
                return true;
            }
            catch
            { return false; }
        }

        /// <summary>
        /// Copies only the password onto the stored row; as in AtualizaUsuario, a missing id still
        /// returns true.
        /// </summary>
        public bool AlteraSenha(USUARIO objUsu)
        {
            try
            {
                LORNEVIKEntities dbsys = new LORNEVIKEntities();
                USUARIO objAlt = dbsys.USUARIOs.Where(us => us.USUARIO_ID == objUsu.USUARIO_ID).FirstOrDefault();
                if (objAlt != null)
                {
                    objAlt.USUARIO_SENHA = objUsu.USUARIO_SENHA;
                }
                dbsys.SaveChanges();
                return true;
            }
            catch
            { return false; }
        }

        /// <summary>
        /// All links are added before a single SaveChanges, so the batch is stored as a whole or
        /// not at all; an empty list saves nothing and returns true.
        /// </summary>
        public bool SalvarAssociacaoProjetos(List<USUARIO_PROJETO> lst)
        {
            try
            {
                LORNEVIKEntities dbsys = new LORNEVIKEntities();
                foreach (var item in lst)
                {
                    dbsys.USUARIO_PROJETO.Add(item);
                }
                dbsys.SaveChanges();
                return true;
            }
            catch
            { return false; }
        }

        /// <summary>
        /// Single-link form of the batch method, committed on its own.
        /// </summary>
        public bool SalvarAssociacaoProjetos(USUARIO_PROJETO item)
        {
            try
            {
                LORNEVIKEntities dbsys = new LORNEVIKEntities();
                dbsys.USUARIO_PROJETO.Add(item);
                dbsys.SaveChanges();
                return true;
            }
            catch
            { return false; }
        }

        /// <summary>
        /// Returns the raw link rows for the user, across every project and contract.
        /// </summary>
        public List<USUARIO_PROJETO> ObterUsuarioProjeto(int idUsuario)
        {
            try
            {
                LORNEVIKEntities dbsys = new LORNEVIKEntities();
                List<USUARIO_PROJETO> objAssoc = dbsys.USUARIO_PROJETO.Where(up => up.USUARIO_ID == idUsuario).Distinct().ToList<USUARIO_PROJETO>();
                return objAssoc;
            }
            catch
            { return null; }
        }

        /// <summary>
        /// Removes every project link of the user across all contracts in one SaveChanges; a user
        /// with no links still gives true.
        /// </summary>
        public bool ApagarAssociacaoProjetos(int idUsuario)
        {
            try
            {
                LORNEVIKEntities dbsys = new LORNEVIKEntities();
                List<USUARIO_PROJETO> objAssoc = dbsys.USUARIO_PROJETO.Where(up => up.USUARIO_ID == idUsuario).ToList<USUARIO_PROJETO>();
                foreach (var item in objAssoc)
                {
                    dbsys.USUARIO_PROJETO.Remove(item);
                }
                dbsys.SaveChanges();
                return true;
            }
            catch
            { return false; }
        }

        /// <summary>
        /// A null idGrupo returns members of any service group, otherwise only members of that
        /// group. Users in several groups appear once, sorted by name, and USUARIO_ATIVO is not
        /// checked.
        /// </summary>
        public List<USUARIO> ObterListaAtendentes(int? idGrupo)
        {
            try
            {
                LORNEVIKEntities dbsys = new LORNEVIKEntities();

                var consulta = (from usprj in dbsys.USUARIO_GRUPO
                                join user in dbsys.USUARIOs on usprj.USUARIO_ID equals user.USUARIO_ID
                                where idGrupo == null || usprj.GRUPO_ATENDIMENTO_ID == idGrupo
                                select user).Distinct().OrderBy(p=>p.USUARIO_NOME);

                List<USUARIO> objUsu = consulta.ToList();
                
                return objUsu;
            }
            catch
            { return null; }
        }

        /// <summary>
        /// Users linked to the contract through USUARIO_PROJETO, one entry per user even with
        /// several projects under it, sorted by name; inactive users are included.
        /// </summary>
        public List<USUARIO> ObterUsuarioContrato(int idContrato)
        {
            try
            {
                LORNEVIKEntities dbsys = new LORNEVIKEntities();

                var consulta = (from u in dbsys.USUARIOs
                                join up in dbsys.USUARIO_PROJETO on u.USUARIO_ID equals up.USUARIO_ID
                                where up.CONTRATO_ID == idContrato
                                select u).Distinct().OrderBy(p => p.USUARIO_NOME);


                List<USUARIO> objUsu = consulta.ToList();

                return objUsu;
            }
            catch
            { return null; }
        }

        /// <summary>
        /// Deletes only the links that match both user and contract, leaving the user's links to
        /// other contracts in place.
        /// </summary>
        public bool ApagarUsuarioContrato(int idUsuario, int idContrato)
        {
            try
            {
                LORNEVIKEntities dbsys = new LORNEVIKEntities();
                List<USUARIO_PROJETO> objAssoc = dbsys.USUARIO_PROJETO.Where(up => up.USUARIO_ID == idUsuario && up.CONTRATO_ID == idContrato).ToList<USUARIO_PROJETO>();
                foreach (var item in objAssoc)
                {
                    dbsys.USUARIO_PROJETO.Remove(item);
                }
                dbsys.SaveChanges();
                return true;
            }
            catch
            { return false; }
        }

        /// <summary>
        /// Active users registered as approvers of the queue.
        /// </summary>
        public List<USUARIO> ObterListaUsuarioAprovador(int idFila)
        {
            try
            {
                LORNEVIKEntities dbsys = new LORNEVIKEntities();

                var query = from us in dbsys.USUARIOs
                            join up in dbsys.FILA_APROVACAO on us.USUARIO_ID equals up.USUARIO_ID
                            where
                                us.USUARIO_ATIVO == true &&
                                up.FILA_ID == idFila
                            select us;

                List< USUARIO >objUsu = query == null ? null : query.ToList();
                return objUsu;
            }
            catch
            { return null; }
        }

        /// <summary>
        /// Reports success as a bool and does not return the new row's key.
        /// </summary>
        public bool insertUsuarioAprovador(FILA_APROVACAO objAprovador)
        {
            try
            {
                LORNEVIKEntities dbsys = new LORNEVIKEntities();
                dbsys.FILA_APROVACAO.Add(objAprovador);
                dbsys.SaveChanges();
                return true;
            }
            catch
            { return false; }
        }

        /// <summary>
        /// Both filters are optional; with both null, every approval queue row is returned.
        /// </summary>
        public List<FILA_APROVACAO> obterFilaAprovacao(int? idUsuario, int? idFila)
        {
            try
            {
                LORNEVIKEntities dbsys = new LORNEVIKEntities();
                var query = dbsys.FILA_APROVACAO.Where(fa => (idFila == null || fa.FILA_ID == idFila) && (idUsuario == null || fa.USUARIO_ID == idUsuario)).ToList();
                return query;
            }
            catch
            { return null; }
        }

        /// <summary>
        /// Removes the user from one queue only; when no row matches, nothing is deleted and true
        /// is returned.
        /// </summary>
        public bool ApagarAprovador(int idUsuario, int idFila)
        {
            try
            {
                LORNEVIKEntities dbsys = new LORNEVIKEntities();
                List<FILA_APROVACAO> objAssoc = dbsys.FILA_APROVACAO.Where(us => us.USUARIO_ID == idUsuario && us.FILA_ID == idFila).ToList<FILA_APROVACAO>();
                foreach (FILA_APROVACAO item in objAssoc)
                    dbsys.FILA_APROVACAO.Remove(item);
                dbsys.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
