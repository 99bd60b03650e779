using System.Collections.Generic;
using System.Linq;

namespace WELMERA.BilhetagemLogica
{
    /// <summary>
    /// Read-only lists of print types and paper sizes, each loaded in full from a new context.
    /// </summary>
    public class TipoTamanhoDAO
    {
        #region "Métodos obterTipoImpressao"

        /// <summary>
        /// MÉTODO RESPONSÁVEL POR RETORNAR UMA LISTA DE TIPO DE IMPRESSÃO
        /// </summary>
        /// <returns></returns>
        public List<TIPO_IMPRESSAO> obterTipoImpressao()
        {
            try
            {
                // Adquirir a conexão
                var objConexao = new LORNEVIKEntities();
                // No filter and no ordering, so rows come back in whatever order the database
                // returns them; null means the query failed.
                var objTipoImpressao = (from t in objConexao.TIPO_IMPRESSAO
                                        select t).ToList();
                return objTipoImpressao;
            }
            catch { return null; }

        }
        #endregion

        #region "Métodos obterTamanhoPapel"

        /// <summary>
        /// MÉTODO RESPONSÁVEL POR RETORNAR UMA LISTA DE TAMANHO DE PAPEL
        /// </summary>
        /// <returns></returns>
        public List<TAMANHO_PAPEL> obterTamanhoPapel()
        {
            try
            {
                // Adquirir a conexão
                var objConexao = new LORNEVIKEntities();
                // Same as the print types: the full table in database order, or null on failure.
                var objTamanhoPapel = (from t in objConexao.TAMANHO_PAPEL
                                       select t).ToList();
                return objTamanhoPapel;
            }
            catch { return null; }

        }
        #endregion

    }
}
