/*
 * Gives read-only access to two lookup lists, print types and paper sizes. Each is fetched through
 * a new TipoTamanhoDAO with no parameters.
 */
using System.Collections.Generic;
using WELMERA.BilhetagemLogica;
using WELMERA;

namespace VELDAFEN.BilhetagemLogica
{
    public class TipoTamanhoBL
    {
        public List<TIPO_IMPRESSAO> obterTipoImpressao()
        {
            TipoTamanhoDAO tipoImpressao = new TipoTamanhoDAO();
            return tipoImpressao.obterTipoImpressao();
        }

        public List<TAMANHO_PAPEL> obterTamanhoPapel()
        {
            TipoTamanhoDAO tipoImpressao = new TipoTamanhoDAO();
            return tipoImpressao.obterTamanhoPapel();
        }
    }
}
