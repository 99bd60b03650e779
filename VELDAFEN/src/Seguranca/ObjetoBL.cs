/*
 * Thin business layer over ObjetoDAO for objects and modules. Methods build OBJETO entities from
 * their parameters, or pass query arguments straight through, to a single DAO instance created
 * with each ObjetoBL. Nothing is validated or caught here, so DAO results and exceptions reach the
 * caller unchanged.
 */
using System.Collections.Generic;
using WELMERA.Seguranca;
using WELMERA;

namespace VELDAFEN.Seguranca
{
    public class ObjetoBL
    {

        public bool inserirObjeto(string nome, string url, int idModulo, string imagem)
        {
            OBJETO objeto = new OBJETO();
            objeto.OBJETO_NOME = nome;
            objeto.OBJETO_URL = url;
            objeto.MODULO_ID = idModulo;
            objeto.OBJETO_IMAGEM = imagem;
            return objDAO.inserirObjeto(objeto);
        }

        public bool atualizaObjeto(string nome, string url, int idModulo, int idObjeto)
        {
            // Loads the stored record first so fields not passed in, such as the image, keep their
            // saved values; if obterObjeto yields null, the next line throws.
            OBJETO objeto = obterObjeto(idObjeto);
            objeto.OBJETO_NOME = nome;
            objeto.OBJETO_URL = url;
            objeto.MODULO_ID = idModulo;
            return objDAO.atualizaObjeto(objeto);
        }

        public List<OBJETO> obterListaObjeto(int idModulo, int idPerfil)
        {
            return objDAO.obterListaObjeto(idModulo, idPerfil);
        }

        public OBJETO obterObjeto(int idObjeto)
        {
            return objDAO.obterObjeto(idObjeto);
        }

        public List<MODULO> obterListaModulo(int? idPerfil)
        {
            return objDAO.obterListaModulo(idPerfil);
        }

        public List<MODULO> obterListaModulo()
        {
            return objDAO.obterListaModulo();
        }

        /// <summary>
        /// Created when the ObjetoBL is constructed and shared by every call on that instance.
        /// </summary>
        private ObjetoDAO objDAO = new ObjetoDAO();

    }
}
