using System;
using System.Collections.Generic;
using System.Linq;

namespace WELMERA.BilhetagemLogica
{
    /// <summary>
    /// Data access for delegations between users. Each method opens its own LORNEVIKEntities context
    /// and reports any failure as false or null.
    /// </summary>
    public class DelegacaoDAO
    {
        #region "Inserir"
        /// <summary>
        /// MÉTODO RESPONSÁVEL POR INSERIR UMA DELEGAÇÃO
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public bool inserirDelegacao(DELEGACAO obj)
        {
            // AO INVÉS DE CRIAR A VARIÁVEL INT I = 0, CRIAMOS UM BOOL
            // PARA RETORNO, SE FUNCIONOU = TRUE SENÃO FALSE MESMO.
            try
            {
                // Adquirir a conexão
                LORNEVIKEntities objConexao = new LORNEVIKEntities();
                // The delegation is inserted as given; nothing here checks that the creator and
                // the delegate logins differ or that the pair is not already stored.
                objConexao.DELEGACAOs.Add(obj);
                objConexao.SaveChanges();
                return true;
            }
            catch { return false; }
        }
        #endregion
        #region "Atualizar"
        /// <summary>
        /// MÉTODO RESPONSÁVEL POR ATUALIZAR UMA DELEGAÇÃO
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public bool atualizarDelegacao(DELEGACAO obj, int idUsuario)
        {
            // Any exception, including an unknown id or a failed save, makes this return false.
            try
            {
                LORNEVIKEntities objConexao = new LORNEVIKEntities();
                // An unknown DELEGACAO_ID leaves null here, so the assignments throw and the
                // method returns false. The idUsuario parameter is not used.
                var objDelegacaoAtt = (from c in objConexao.DELEGACAOs
                                 where c.DELEGACAO_ID == obj.DELEGACAO_ID
                                 select c).FirstOrDefault();
                // Only the two logins are replaced; the project of the delegation is kept.
                objDelegacaoAtt.DELEGACAO_LOGIN_CRIADOR = obj.DELEGACAO_LOGIN_CRIADOR;
                objDelegacaoAtt.DELEGACAO_LOGIN_DELEGADO = obj.DELEGACAO_LOGIN_DELEGADO;
                objConexao.SaveChanges();
                return true;
            }
            catch { return false; }
        }
        #endregion
        #region "Obters"
        #region "Método obterListDelegacao"

        /// <summary>
        /// MÉTODO RESPONSÁVEL POR RETORNAR UMA LISTA DE Delegacao
        /// </summary>
        /// <param name="idProjeto"></param>
        /// <returns></returns>
        public List<DELEGACAO> obterListDelegacao(int idProjeto)
        {
            try
            {
                LORNEVIKEntities objConexao = new LORNEVIKEntities();
                // Ordered by creator login so that one creator's delegations come together.
                var objDelegacao = (from cc in objConexao.DELEGACAOs
                                    where cc.PROJETO_ID == idProjeto
                              orderby cc.DELEGACAO_LOGIN_CRIADOR
                              select cc)
                             .ToList();
                return objDelegacao;
            }
            catch (Exception) { return null; }

        }
        #endregion

        #region "Método obterDelegacao"
        /// <summary>
        /// MÉTODO RESPONSÁVEL POR OBTER UMA DELEGAÇÃO
        /// </summary>
        /// <param name="idDelegacao"></param>
        /// <returns></returns>
        public DELEGACAO obterDelegacao(int idDelegacao)
        {
            try
            {
                // Adquirir a conexão
                LORNEVIKEntities objConexao = new LORNEVIKEntities();
                // Returns null both for an unknown id and for a failed query.
                var objDelegacao = (from cc in objConexao.DELEGACAOs
                                    where cc.DELEGACAO_ID == idDelegacao
                              select cc)
                              .FirstOrDefault();
                return objDelegacao;
            }
            catch { return null; }

        }
        #endregion
        #endregion



        #region "Delete"
        /// <summary>
        /// MÉTODO RESPONSÁVEL POR APAGAR UMA DELEGAÇÃO
        /// </summary>
        /// <param name="idDelegacao"></param>
        /// <returns></returns>
        public bool apagarDelegacao(int idDelegacao)
        {
            try
            {
                var objConexao = new LORNEVIKEntities();
                // When no row has this id, Remove receives null and throws, so deleting a missing
                // delegation returns false.
                var objDelegacao = (from c in objConexao.DELEGACAOs
                                    where c.DELEGACAO_ID == idDelegacao
                                    select c).FirstOrDefault();
                objConexao.DELEGACAOs.Remove(objDelegacao);
                objConexao.SaveChanges();
                return true;
            }
            catch { return false; }

        }
        #endregion
    }
}
