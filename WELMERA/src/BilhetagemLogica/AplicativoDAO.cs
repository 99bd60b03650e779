/*
 * Reads and updates APLICATIVO rows through LORNEVIKEntities: lookup by extension text or by ID,
 * listing all rows, and overwriting the mono and color quota fields. Every method opens its own
 * context, runs one query, and turns any exception into null or false, so callers get no error
 * detail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;


namespace WELMERA.BilhetagemLogica
{
    public class AplicativoDAO
    {
        public APLICATIVO obterAplicativo(string extensao)
        {
            try
            {
                LORNEVIKEntities dbContext = new LORNEVIKEntities();
                // Matches when the given text contains the stored extension, so ".docx" matches a
                // row storing ".doc". With several matches, the longest stored extension wins.
                APLICATIVO objAplicativo = dbContext.APLICATIVOes.Where(a => extensao.Contains(a.APLICATIVO_EXTENSAO)).OrderByDescending(a => a.APLICATIVO_EXTENSAO.Length).FirstOrDefault();

                // Null here means no stored extension is contained in the given text; an exception
                // also yields null, so callers cannot tell the two apart.
                return objAplicativo;
            }
            catch
            {
                return null;
            }
        }

        public APLICATIVO obterAplicativo(int idAplicativo)
        {
            try
            {
                LORNEVIKEntities dbContext = new LORNEVIKEntities();
                APLICATIVO objAplicativo = dbContext.APLICATIVOes.Where(a => a.APLICATIVO_ID == idAplicativo).FirstOrDefault();

                return objAplicativo;
            }
            catch
            {
                return null;
            }
        }

        public List<APLICATIVO> obterAplicativos()
        {
            try
            {
                LORNEVIKEntities dbContext = new LORNEVIKEntities();
                List<APLICATIVO> lstAplicativo = dbContext.APLICATIVOes.Select(a => a).ToList();

                return lstAplicativo;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Both quotas are overwritten as given, so passing null for qtdeMono clears that quota. An
        /// unknown idAplicativo leaves objAplicativo null, the first assignment throws, and the
        /// catch returns false.
        /// </summary>
        public bool AtualizarAplicativos(int? qtdeMono, int? qtdeColor, int idAplicativo)
        {
            try
            {
                LORNEVIKEntities dbContext = new LORNEVIKEntities();
                APLICATIVO objAplicativo = dbContext.APLICATIVOes.Where(a => a.APLICATIVO_ID == idAplicativo).FirstOrDefault();
                objAplicativo.APLICATIVO_COTA_MONO = qtdeMono;
                objAplicativo.APLICATIVO_COTA_COLOR = qtdeColor;
                dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
