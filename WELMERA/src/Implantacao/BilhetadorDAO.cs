/*
 * Looks up a single BILHETADOR row, either by its own id or by PROJETO_ID. Each call opens its own
 * LORNEVIKEntities context and returns null both when nothing matches and when the query throws.
 */
using System;
using System.Linq;
using BraraDor;
using System.Linq.Expressions;
using System.Data.Entity;

namespace WELMERA.Implantacao
{
    public class BilhetadorDAO
    {
        public BILHETADOR obterBilhetador(int idBilhetador)
        {
            LORNEVIKEntities tabela;
            BILHETADOR bilhetador;

            try
            {
                tabela = new LORNEVIKEntities();
                bilhetador = (from p in tabela.BILHETADORs
                              where p.BILHETADOR_ID == idBilhetador
                              select p).FirstOrDefault();

                return bilhetador;
            }
            catch (Exception erro)
            {
                return null;
            }
        }

        /// <summary>
        /// When several BILHETADOR rows share the project id, FirstOrDefault returns one of them
        /// with no ordering applied.
        /// </summary>
        public BILHETADOR obterBilhetadorPrj(int idProjeto)
        {
            LORNEVIKEntities tabela;
            BILHETADOR bilhetador;

            try
            {
                tabela = new LORNEVIKEntities();
                bilhetador = (from p in tabela.BILHETADORs
                              where p.PROJETO_ID == idProjeto
                              select p).FirstOrDefault();

                return bilhetador;
            }
            catch (Exception erro)
            {
                return null;
            }
        }
    }
}
