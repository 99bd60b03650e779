using System;
using System.Collections.Generic;
using System.Linq;

namespace WELMERA.BilhetagemLogica
{
    /// <summary>
    /// Data access for client cost centres. Each method opens its own LORNEVIKEntities context, so
    /// entities returned here are not tracked by the context used by later calls; updates are made
    /// by reloading the row by id.
    /// </summary>
    public class CentroCustoClienteDAO
    {
        #region "Inserir"
        /// <summary>
        /// MÉTODO RESPONSÁVEL POR INSERIR O CENTRO DE CUSTOS DO CLIENTE
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public bool inserirCentroCustoCliente(CENTRO_CUSTO_CLIENTE obj)
        {
            // AO INVÉS DE CRIAR A VARIÁVEL INT I = 0, CRIAMOS UM BOOL
            // PARA RETORNO, SE FUNCIONOU = TRUE SENÃO FALSE MESMO.
            try
            {
                // Adquirir a conexão
                LORNEVIKEntities objConexao = new LORNEVIKEntities();
                // The object is added as a new row; any id already set on it is only kept if the
                // database schema lets it through, and a duplicate key makes SaveChanges throw,
                // which returns false.
                objConexao.CENTRO_CUSTO_CLIENTE.Add(obj);
                objConexao.SaveChanges();
                return true;
            }
            catch { return false; }
        }
        #endregion
        #region "Atualizar"
        /// <summary>
        ///  MÉTODO RESPONSÁVEL POR ATUALIZAR O CENTRO DE CUSTO DO CLIENTE
        /// </summary>
        /// <param name="objCCC"></param>
        /// <returns></returns>
        public bool atualizarCentrCustoCliente(CENTRO_CUSTO_CLIENTE objCCC, int idUsuario)
        {
            // Any exception, including a missing row or a failed save, is turned into false, so
            // the caller cannot tell which of these happened.
            try
            {
                LORNEVIKEntities objConexao = new LORNEVIKEntities();
                // When no row has this id, FirstOrDefault gives null and the next assignment
                // throws, so an unknown id returns false rather than inserting.
                var objCCCAtt = (from c in objConexao.CENTRO_CUSTO_CLIENTE
                                 where c.CENTRO_CUSTO_CLIENTE_ID == objCCC.CENTRO_CUSTO_CLIENTE_ID
                                 select c).FirstOrDefault();
                // Only these five fields are copied; every other column on the stored row keeps
                // its current value. The idUsuario parameter is not used.
                objCCCAtt.CENTRO_CUSTO_CLIENTE_ATIVO = objCCC.CENTRO_CUSTO_CLIENTE_ATIVO;
                objCCCAtt.CENTRO_CUSTO_CLIENTE_NOME = objCCC.CENTRO_CUSTO_CLIENTE_NOME;
                objCCCAtt.CENTRO_CUSTO_CLIENTE_PAI_ID = objCCC.CENTRO_CUSTO_CLIENTE_PAI_ID;
                objCCCAtt.CENTRO_CUSTO_CLIENTE_COTA_MONO = objCCC.CENTRO_CUSTO_CLIENTE_COTA_MONO;
                objCCCAtt.CENTRO_CUSTO_CLIENTE_COTA_COLOR = objCCC.CENTRO_CUSTO_CLIENTE_COTA_COLOR;
                objConexao.SaveChanges();
                return true;
            }
            catch { return false; }
        }
        #endregion
        #region "Obters"
        #region "Método obterListCentroCustoCliente"

        /// <summary>
        /// MÉTODO RESPONSÁVEL POR RETORNAR UMA LISTA DE CENTROS DE CUSTO CLIENTE
        /// </summary>
        /// <param name="idProjeto"></param>
        /// <returns></returns>
        public List<CENTRO_CUSTO_CLIENTE> obterListCentroCustoCliente(int idProjeto)
        {
            try
            {
                LORNEVIKEntities objConexao = new LORNEVIKEntities();
                // Returns an empty list when the project has no cost centres, and null only when
                // the query fails.
                var objCCC = (from cc in objConexao.CENTRO_CUSTO_CLIENTE
                              where cc.PROJETO_ID == idProjeto
                              orderby cc.CENTRO_CUSTO_CLIENTE_NOME
                              select cc)
                             .ToList();
                return objCCC;
            }
            catch (Exception) { return null; }

        }
        #endregion

        #region "Método obterCentroCustoCliente"
        /// <summary>
        /// MÉTODO RESPONSÁVEL POR OBTER O CENTRO DE CUSTO DO CLIENTE
        /// </summary>
        /// <param name="idCentro"></param>
        /// <returns></returns>
        public CENTRO_CUSTO_CLIENTE obterCentroCustoCliente(int idCentro)
        {
            try
            {
                // Adquirir a conexão
                LORNEVIKEntities objConexao = new LORNEVIKEntities();
                // Returns null both when the id does not exist and when the query fails.
                var objCCC = (from cc in objConexao.CENTRO_CUSTO_CLIENTE
                              where cc.CENTRO_CUSTO_CLIENTE_ID == idCentro
                              select cc)
                              .FirstOrDefault();
                return objCCC;
            }
            catch { return null; }
            
        }
        #endregion

        #region "Método obterCentroCustoCliente"
        /// <summary>
        /// MÉTODO RESPONSÁVEL POR OBTER O CENTRO DE CUSTO DO CLIENTE ATRAVÉS DO LOGIN DO USUARIO
        /// </summary>
        /// <param name="loginUsuario"></param>
        /// <returns></returns>
        public CENTRO_CUSTO_CLIENTE obterCentroCustoCliente(string loginUsuario)
        {
            try
            {
                // Adquirir a conexão
                LORNEVIKEntities objConexao = new LORNEVIKEntities();
                // A login linked to more than one cost centre yields only the first match, with no
                // ordering, so which one comes back is not fixed.
                var objCCC = (from cc in objConexao.CENTRO_CUSTO_CLIENTE
                              join ub in objConexao.USUARIO_BILHETAGEM
                                  on cc.CENTRO_CUSTO_CLIENTE_ID equals ub.CENTRO_CUSTO_CLIENTE_ID
                              where ub.USUARIO_BILHEATEGM_LOGIN == loginUsuario
                              select cc)
                              .FirstOrDefault();
                return objCCC;
            }
            catch { return null; }

        }
        #endregion
        #endregion

        #region "obterListCC"

        #region "Método obterListCC"

        /// <summary>
        /// MÉTODO RESPONSÁVEL POR RETORNAR UMA LISTA DE CENTROS DE CUSTO DISTINTOS NA FILA
        /// </summary>
        /// <param name="idAgrupamento"></param>
        /// <returns></returns>
        public List<CENTRO_CUSTO_CLIENTE> obterListCentroCustoClienteFila(int idAgrupamento)
        {
            try
            {
                LORNEVIKEntities objConexao = new LORNEVIKEntities();
                // One cost centre can own several queues in the same grouping, so Distinct keeps
                // it once; ordering comes after Distinct because Distinct does not keep order.
                var objCCC = (from cc in objConexao.CENTRO_CUSTO_CLIENTE
                              join f in objConexao.FILA
                                  on cc.CENTRO_CUSTO_CLIENTE_ID equals f.CENTRO_CUSTO_CLIENTE_ID
                              where f.LOCAL.AGRUPAMENTO_ID == idAgrupamento
                              select cc).Distinct()
                              .OrderBy(p => p.CENTRO_CUSTO_CLIENTE_NOME)
                              .ToList();
                return objCCC;
            }
            catch { return null; }

        } 
        #endregion


        #endregion

    }
}
