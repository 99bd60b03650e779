/*
 * Reads and inserts CIDADE rows, opening a new LORNEVIKEntities Entity Framework context in each
 * call. Every method catches all exceptions and reports failure only through a return value, null
 * for the lookups and 0 for the insert, so callers must test for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using BraraDor;

namespace WELMERA.Local
{
    public class CidadeDAO
    {

        /// <summary>
        /// Obter lista de cidades por estado.
        /// </summary>
        public List<CIDADE> ObterCidades(int idEstado)
        {
            try
            {
                LORNEVIKEntities entity = new LORNEVIKEntities();
                // A state with no cities gives an empty list, while null means the query threw.
                List<CIDADE> lstCidade = entity.CIDADE.Where(cidade => cidade.ESTADO_ID == idEstado).ToList();
                return lstCidade;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Obter objeto de cidade por nome
        /// </summary>
        public CIDADE ObterCidade(string Nome)
        {
            try
            {
                LORNEVIKEntities entity = new LORNEVIKEntities();
                // Both sides are trimmed, so a stored name with surrounding spaces still matches.
                // If several rows match, FirstOrDefault takes whichever the database returns
                // first.
                CIDADE objCidade = entity.CIDADE.Where(cidade => cidade.CIDADE_NOME.Trim() == Nome.Trim()).FirstOrDefault(); 
                return objCidade;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Insere a cidade no banco de dados
        /// </summary>
        public int inserirCidade(CIDADE c)
        {
            try
            {
                LORNEVIKEntities entity = new LORNEVIKEntities();
                CIDADE objc = entity.CIDADE.Add(c);
                entity.SaveChanges();
                // The id is read after SaveChanges, so any database-generated key has already been
                // copied into the entity. A return of 0 means the insert failed.
                return objc.CIDADE_ID;
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
