/*
 * Builds records that pair a problem text with a solution text under an optional type id, and
 * passes insert, lookup, search and delete calls to BaseConhecimentoDAO. Each method creates a new
 * DAO and returns its result unchanged, so the class keeps no state and needs no call order.
 */
using WELMERA;
using WELMERA.Chamados;
using System.Collections.Generic;

namespace VELDAFEN.Chamado
{
    public class BaseConhecimentoBL
    {
        public bool inserirBaseConhecimento(int? idTipoChamado, string problema, string solucao)
        {
            BASE_CONHECIMENTO baseConhecimento = new BASE_CONHECIMENTO();
            // A null idTipoChamado is copied as is, so a record can be stored without a type.
            baseConhecimento.TIPO_CHAMADO_ID = idTipoChamado;
            baseConhecimento.BASE_CONHECIMENTO_PROBLEMA = problema;
            baseConhecimento.BASE_CONHECIMENTO_SOLUCAO = solucao;

            return new BaseConhecimentoDAO().inserirBaseConhecimento(baseConhecimento);
        }

        public BASE_CONHECIMENTO ObterBaseConhecimento(int idBase)
        {
            return new BaseConhecimentoDAO().ObterBaseConhecimento(idBase);
        }

        public List<BASE_CONHECIMENTO> ObterListaBaseConhecimento(string problema)
        {
            return new BaseConhecimentoDAO().ObterListaBaseConhecimento(problema);
        }

        public bool ApagarBaseConhecimento(int idBaseConhecimento)
        {
            return new BaseConhecimentoDAO().ApagarBaseConhecimento(idBaseConhecimento);
        }
    }
}
