/*
 * Stores, fetches, searches and deletes knowledge-base entries in BASE_CONHECIMENTO through
 * LORNEVIKEntities. Each method opens its own context, runs one query or change, and turns any
 * exception into false or null, so callers learn of failure only from the return value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELMERA.Chamados
{
    public class BaseConhecimentoDAO
    {
        //Método de Inserir Nova Base de Conhecimento
        public bool inserirBaseConhecimento(BASE_CONHECIMENTO objBase)
        {
            try
            {
                LORNEVIKEntities bdLORNEVIK = new LORNEVIKEntities();
                bdLORNEVIK.BASE_CONHECIMENTO.Add(objBase);
                bdLORNEVIK.SaveChanges();
                return true;
            }
            catch
            {
                // Any exception, including a failed SaveChanges, ends here, so the caller learns
                // only that the insert did not succeed, not why.
                return false;
            }
        }

        //Método de obter uma Base de Conhecimento
        public BASE_CONHECIMENTO ObterBaseConhecimento(int idBase)
        {
            try
            {
                LORNEVIKEntities bdLORNEVIK = new LORNEVIKEntities();
                // FirstOrDefault gives null when no entry has this id, the same value returned on
                // an exception, so the caller cannot tell the two apart.
                BASE_CONHECIMENTO objBase = bdLORNEVIK.BASE_CONHECIMENTO.Where(grp => grp.BASE_CONHECIMENTO_ID == idBase).FirstOrDefault();

                return objBase;
            }
            catch
            {
                return null;
            }
        }

        //Método de obter uma lista de Base de Conhecimento
        public List<BASE_CONHECIMENTO> ObterListaBaseConhecimento(string problema)
        {
            try
            {
                LORNEVIKEntities bdLORNEVIK = new LORNEVIKEntities();
                // Substring match on the problem text: a search for "rede" returns every entry
                // whose problem contains "rede". No match gives an empty list; null comes only
                // from an exception.
                List<BASE_CONHECIMENTO> objBase = bdLORNEVIK.BASE_CONHECIMENTO.Where(grp => grp.BASE_CONHECIMENTO_PROBLEMA.Contains(problema)).ToList();

                return objBase;
            }
            catch
            {
                return null;
            }
        }
        //Método de apagar uma Base de Conhecimento
        public bool ApagarBaseConhecimento(int idBaseConhecimento)
        {
            try
            {
                LORNEVIKEntities bdLORNEVIK = new LORNEVIKEntities();
                BASE_CONHECIMENTO objBaseConhecimento = bdLORNEVIK.BASE_CONHECIMENTO.Where(grp => grp.BASE_CONHECIMENTO_ID == idBaseConhecimento).FirstOrDefault();
                // A missing id is not an error: nothing is removed and true is still returned, so
                // true means the entry is absent afterwards.
                if (objBaseConhecimento != null)
                {
                    bdLORNEVIK.BASE_CONHECIMENTO.Remove(objBaseConhecimento);
                    bdLORNEVIK.SaveChanges();
                }
                return true;

            }
            catch { return false; }
        }
    }
}
