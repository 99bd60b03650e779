/*
 * Stores and reads quota data in three groups: quota configurations per project, queue quotas
 * (COTA_FILA) linked to a configuration and a queue, and user quotas keyed by project and login.
 * Every method creates its own LORNEVIKEntities context, runs one query or one change, and calls
 * SaveChanges where data is written, so no state is shared between calls. An entity returned by
 * one method is not tracked by the context of the next, which is why the update methods reload the
 * row by its id and copy chosen fields onto it. Every exception is caught and reported as false or
 * null.
 */
using System.Collections.Generic;
using System.Linq;

namespace WELMERA.BilhetagemLogica
{
    /// <summary>
    /// Data access for quota settings, per-queue quotas and per-user quotas. Each method opens a
    /// new LORNEVIKEntities context, and every failure is reported as false or null.
    /// </summary>
    public class CotaDAO
    {
        #region "COTA CONFIGURAÇÃO"

        #region "Insert"
        /// <summary>
        /// MÉTODO RESPONSÁVEL POR INSERIR UM UM COTACONFIGURAÇÃO
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public bool inserirCotaConfiguracao(COTA_CONFIGURACAO obj)
        {
            // The bare catch turns any failure, from building the context to a database error in
            // SaveChanges, into false, so callers get no detail about the cause.
            try
            {
                // Adquirir a conexão
                var objConexao = new LORNEVIKEntities();
                // Add only marks obj as new in this context; nothing reaches the database until
                // SaveChanges below succeeds.
                objConexao.COTA_CONFIGURACAO.Add(obj);
                objConexao.SaveChanges();
                return true;
            }
            catch { return false; }
        }
        #endregion

        #region "Update"
        /// <summary>
        /// MÉTODO RESPONSÁVEL POR ATUALIZAR UM COTA CONFIGURAÇÃO
        /// </summary>
        /// <param name="objCC"></param>
        /// <returns></returns>
        public bool atualizarCotaConfiguracao(COTA_CONFIGURACAO objCC, int idUsuario)
        {
            try
            {
                // Adquirir a conexão
                var objConexao = new LORNEVIKEntities();
                // The row is reloaded in this new context so the assignments below are tracked; if
                // no row has this id, FirstOrDefault gives null, the next assignment throws and
                // the method returns false.
                var objCOTACONFIGAtt = (from c in objConexao.COTA_CONFIGURACAO
                                        where c.COTA_CONFIGURACAO_ID == objCC.COTA_CONFIGURACAO_ID
                                 select c).FirstOrDefault();
                // Only these four fields are copied, so a change to any other column of objCC is
                // not saved; COTA_CONFIGURACAO_ID serves only as the lookup key.
                objCOTACONFIGAtt.COTA_CONFIGURACAO_ACUMULATIVO = objCC.COTA_CONFIGURACAO_ACUMULATIVO;
                objCOTACONFIGAtt.COTA_CONFIGURACAO_QTDE_PADRAO = objCC.COTA_CONFIGURACAO_QTDE_PADRAO;
                objCOTACONFIGAtt.COTA_CONFIGURACAO_USUARIO_FILA = objCC.COTA_CONFIGURACAO_USUARIO_FILA;
                objCOTACONFIGAtt.PROJETO_ID = objCC.PROJETO_ID;
                objConexao.SaveChanges();
                return true;
            }
            catch { return false; }
        }
        #endregion

        #region "Métodos obter"

        #region "Método obterListCotaConfiguracao"

        /// <summary>
        /// MÉTODO RESPONSÁVEL POR RETORNAR UMA LISTA DE COTA CONFIGURAÇÃO
        /// </summary>
        /// <param name="idProjeto"></param>
        /// <returns></returns>
        public List<COTA_CONFIGURACAO> obterListCotaConfiguracao(int? idProjeto)
        {
            try
            {
                // Adquirir a conexão
                var objConexao = new LORNEVIKEntities();
                // A null idProjeto makes the first condition true for every row, so all
                // configurations come back; with idProjeto = 5 only rows whose PROJETO_ID is 5 are
                // returned. No match gives an empty list, while an error gives null.
                var objCotaConfig = (from cc in objConexao.COTA_CONFIGURACAO
                                     where idProjeto == null || cc.PROJETO_ID == idProjeto
                              select cc).ToList();
                return objCotaConfig;
            }
            catch { return null; }

        }
        #endregion

        #region "Método obterCotaConfiguracao"

        /// <summary>
        /// Returns the configuration with this id, or null both when no row matches and when the
        /// query fails, so callers cannot tell these two cases apart.
        /// </summary>
        public COTA_CONFIGURACAO obterCotaConfiguracao(int idCotaConfiguracao)
        {
            try
            {
                var objConexao = new LORNEVIKEntities();
                var objCC = (from cc in objConexao.COTA_CONFIGURACAO
                             where cc.COTA_CONFIGURACAO_ID == idCotaConfiguracao
                              select cc)
                              .FirstOrDefault();
                return objCC;
            }
            catch { return null; }
            
        }
        #endregion
        #endregion
        #endregion

        #region "COTA FILA"

        #region "Insert"
        /// <summary>
        /// MÉTODO RESPONSÁVEL POR INSERIR UM COTA FILA
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public bool inserirCotaFila(COTA_FILA obj)
        {
            try
            {
                // Adquirir a conexão
                var objConexao = new LORNEVIKEntities();
                // Same pattern as inserirCotaConfiguracao: the new queue quota is written only by
                // the SaveChanges that follows, and any exception yields false.
                objConexao.COTA_FILA.Add(obj);
                objConexao.SaveChanges();
                return true;
            }
            catch (System.Exception) { return false; }
        }
        #endregion

        #region "Update"
        /// <summary>
        /// MÉTODO RESPONSÁVEL POR ATUALIZAR UMA COTA FILA
        /// </summary>
        /// <param name="objCF"></param>
        /// <returns></returns>
        public bool atualizarCotaFila(COTA_FILA objCF)
        {
            try
            {
                // Adquirir a conexão
                var objConexao = new LORNEVIKEntities();
                // Reloaded by COTA_FILA_ID in this context; a missing id leads to a null here and
                // a false result.
                var objCOTAFILAAtt = (from c in objConexao.COTA_FILA
                                        where c.COTA_FILA_ID == objCF.COTA_FILA_ID
                                 select c).FirstOrDefault();
                // Both foreign keys, COTA_CONFIGURACAO_ID and FILA_ID, are copied along with the
                // quantities, so an update can move this quota to another configuration or queue.
                objCOTAFILAAtt.COTA_CONFIGURACAO_ID = objCF.COTA_CONFIGURACAO_ID;
                objCOTAFILAAtt.COTA_FILA_ACUMULADO = objCF.COTA_FILA_ACUMULADO;
                objCOTAFILAAtt.COTA_FILA_QTDE = objCF.COTA_FILA_QTDE;
                objCOTAFILAAtt.COTA_FILA_QTDE_COLOR = objCF.COTA_FILA_QTDE_COLOR;
                objCOTAFILAAtt.COTA_FILA_QTDE_IMPRESSO_MES = objCF.COTA_FILA_QTDE_IMPRESSO_MES;
                objCOTAFILAAtt.FILA_ID = objCF.FILA_ID;
                objConexao.SaveChanges();
                return true;
            }
            catch { return false; }
        }
        #endregion

        #region "Delete"
        /// <summary>
        /// MÉTODO RESPONSÁVEL POR EXCLUIR TODAS AS COTA FILA
        /// </summary>
        /// <param name="idFila"></param>
        /// <returns></returns>
        public bool apagarCotaFila(int idFila)
        {
            try
            {
                var objConexao = new LORNEVIKEntities();
                // Every quota tied to the queue is loaded, not just one, and each is marked for
                // removal; all deletions are then sent in the single SaveChanges call below.
                var listaDeFilaExcluir = (from c in objConexao.COTA_FILA
                                          where c.FILA_ID == idFila
                                          select c).ToList();
                foreach(var item in listaDeFilaExcluir)
                {
                    objConexao.COTA_FILA.Remove(item);
                }
                // With no matching rows the loop marks nothing, SaveChanges has nothing to write,
                // and the method still returns true.
                objConexao.SaveChanges();
                return true;
            }
            catch { return false; }

        }
        #endregion

        #region "Métodos obter"

        #region "Método obterListCotaFila"

        /// <summary>
        /// MÉTODO RESPONSÁVEL POR RETORNAR UMA LISTA DE COTA FILA
        /// </summary>
        /// <param name="idCotaConfiguracao"></param>
        /// <returns></returns>
        public List<COTA_FILA> obterListCotaFila(int? idCotaConfiguracao)
        {
            try
            {
                var objConexao = new LORNEVIKEntities();
                // Same optional filter as obterListCotaConfiguracao: null returns every queue
                // quota, otherwise only those of the given configuration.
                var objCotaFila = (from cc in objConexao.COTA_FILA
                                   where idCotaConfiguracao == null || cc.COTA_CONFIGURACAO_ID == idCotaConfiguracao
                                    select cc).ToList();
                return objCotaFila;
            }
            catch { return null; }

        }
        #endregion

        #region "Método obterCotaFila"

        /// <summary>
        /// Looks up by the quota's own key COTA_FILA_ID, unlike obterCotaFilaPorId, which filters
        /// by queue.
        /// </summary>
        public COTA_FILA obterCotaFila(int idCotaFila)
        {
            try
            {
                var objConexao = new LORNEVIKEntities();
                var objCC = (from c in objConexao.COTA_FILA
                             where c.COTA_FILA_ID == idCotaFila
                             select c)
                              .FirstOrDefault();
                return objCC;
            }
            catch { return null; }

        }
        #endregion

        #region "Método obterCotaFilaPorId"

        /// <summary>
        /// Filters by FILA_ID, the queue id, and returns the first quota found for that queue; no
        /// ordering is applied, so if a queue has several quotas which one is returned is not
        /// fixed.
        /// </summary>
        public COTA_FILA obterCotaFilaPorId(int idFila)
        {
            try
            {
                var objConexao = new LORNEVIKEntities();
                var objCC = (from c in objConexao.COTA_FILA
                             where c.FILA_ID == idFila
                             select c)
                              .FirstOrDefault();
                return objCC;
            }
            catch { return null; }

        } 
        #endregion
        #endregion
        #endregion

        #region "COTA USUÁRIO"


        #region "Métodos obterListCotaFila"
        /// <summary>
        /// MÉTODO RESPONSÁVEL POR RETORNAR A LISTA DE COTA DE USUÁRIO
        /// BASEADA EM UM CLIENTE
        /// </summary>
        /// <param name="idProjeto"></param>
        /// <returns></returns>
        public List<USUARIO_BILHETAGEM_COTA> ObterListaCotaUsuario(int idProjeto)
        {
            try
            {
                LORNEVIKEntities objConexao = new LORNEVIKEntities();
                // Returns all user quotas of the project; Distinct removes only rows that are
                // identical as a whole.
                var objUBCota = (from ub in objConexao.USUARIO_BILHETAGEM_COTA
                                 where ub.PROJETO_ID == idProjeto
                                 select ub).Distinct().ToList();
                return objUBCota;
            }
            catch { return null; }
        } 
        #endregion

        #region "Métodos obterCotaUsuario"

        /// <summary>
        /// Both the project and the login must match; the first matching quota is returned, or null
        /// when the user has none in that project.
        /// </summary>
        public USUARIO_BILHETAGEM_COTA ObterCotaUsuario(int idProjeto, string user)
        {
            try
            {
                LORNEVIKEntities objConexao = new LORNEVIKEntities();
                var objUBCota = (from ub in objConexao.USUARIO_BILHETAGEM_COTA
                                 where ub.PROJETO_ID == idProjeto && ub.USUARIO_BILHETAGEM_COTA_LOGIN == user
                                 select ub).FirstOrDefault();
                return objUBCota;
            }
            catch { return null; }
        }
        #endregion

        #region "Métodos obterCotaUsuario ID"

        /// <summary>
        /// Overload that finds a user quota by its own id, as used before editing or deleting a
        /// single record.
        /// </summary>
        public USUARIO_BILHETAGEM_COTA ObterCotaUsuario(int idCota)
        {
            try
            {
                LORNEVIKEntities objConexao = new LORNEVIKEntities();
                var objUBCota = (from ub in objConexao.USUARIO_BILHETAGEM_COTA
                                 where ub.USUARIO_BILHETAGEM_COTA_ID == idCota
                                 select ub).FirstOrDefault();
                return objUBCota;
            }
            catch { return null; }
        }
        #endregion

        #region "Métodos inserirCotaUsuario"

        public bool inserirCotaUsuario(USUARIO_BILHETAGEM_COTA cota)
        {
            try
            {
                LORNEVIKEntities objConexao = new LORNEVIKEntities();
                // Add marks the quota as new; it is written only when SaveChanges succeeds,
                // otherwise the method returns false.
                objConexao.USUARIO_BILHETAGEM_COTA.Add(cota);
                objConexao.SaveChanges();
                return true;
            }
            catch { return false; }
        }
        #endregion

        #region "Métodos atualizarCotaUsuario"

        public bool atualizarCotaUsuario(USUARIO_BILHETAGEM_COTA cota)
        {
            try
            {
                LORNEVIKEntities objConexao = new LORNEVIKEntities();
                // The quota is reloaded by id so that only the two quantities below change; login
                // and project stay as stored.
                var objUBCota = (from ub in objConexao.USUARIO_BILHETAGEM_COTA
                                 where ub.USUARIO_BILHETAGEM_COTA_ID == cota.USUARIO_BILHETAGEM_COTA_ID
                                 select ub).FirstOrDefault();
                // Mono and colour quantities are copied as given, with no range check here, so a
                // negative value in cota is saved as is.
                objUBCota.USUARIO_BILHETAGEM_COTA_QTDE = cota.USUARIO_BILHETAGEM_COTA_QTDE;
                objUBCota.USUARIO_BILHETAGEM_COTA_QTDE_COLOR = cota.USUARIO_BILHETAGEM_COTA_QTDE_COLOR;
                objConexao.SaveChanges();
                return true;
            }
            catch { return false; }
        }
        #endregion

        #region "Métodos apagarCotaUsuario"

        public bool apagarCotaUsuario(int idcota)
        {
            try
            {
                LORNEVIKEntities objConexao = new LORNEVIKEntities();
                // The row is looked up in the same context that removes it, because Remove works
                // on an entity tracked by this context; the deletion happens only when SaveChanges
                // succeeds.
                var objUBCota = (from ub in objConexao.USUARIO_BILHETAGEM_COTA
                                 where ub.USUARIO_BILHETAGEM_COTA_ID == idcota
                                 select ub).FirstOrDefault();
                objConexao.USUARIO_BILHETAGEM_COTA.Remove(objUBCota);
                objConexao.SaveChanges();
                return true;
            }
            catch { return false; }
        } 
        #endregion
        #endregion
    }
}
