using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace WELMERA.Chamados
{
    /// <summary>
    /// Each method opens its own LORNEVIKEntities context and never shares it, so returned entities
    /// stay tied to that method's context. Any exception is caught and becomes false or null.
    /// </summary>
    public class GrupoPrioridadeDAO
    {
        /// <summary>
        /// Inserir um novo grupo de prioridade no banco de dados
        /// </summary>
        public bool inserirGrupoPrioridade(GRUPO_PRIORIDADE objGrupo)
        {
            // The grupo passed in is attached to a new context, so it must not already belong to
            // another one.
            try
            {
                LORNEVIKEntities dbContext = new LORNEVIKEntities();
                dbContext.GRUPO_PRIORIDADE.Add(objGrupo);
                dbContext.SaveChanges();
                // After SaveChanges, Entity Framework writes the database-generated key back into
                // objGrupo. A key above zero is taken as proof that the row was created.
                if (objGrupo.GRUPO_PRIORIDADE_ID > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
            

        }

        /// <summary>
        /// Retonar o Grupo de prioridade baseada no ID informado
        /// </summary>
        public GRUPO_PRIORIDADE ObterGrupoPrioridade(int idGrupo)
        {
            try
            {
                // Returns null both when no row matches and when the query fails, so callers
                // cannot tell these cases apart.
                LORNEVIKEntities dbContext = new LORNEVIKEntities();
                GRUPO_PRIORIDADE objGrupoPrioridade = dbContext.GRUPO_PRIORIDADE.Where(grp => grp.GRUPO_PRIORIDADE_ID == idGrupo).FirstOrDefault();
                return objGrupoPrioridade;
            }
            catch
            {
                return null;
            }

        }

        /// <summary>
        /// Obter Lista de todos os grupos de prioridade
        /// </summary>
        public List<GRUPO_PRIORIDADE> ObterListaGrupoPrioridade()
        {
            try
            {
                LORNEVIKEntities dbContext = new LORNEVIKEntities();
                // Loads every row. The result is null on a database error and an empty list when
                // the table has no rows.
                List<GRUPO_PRIORIDADE> lstGrupoPrioridade = dbContext.GRUPO_PRIORIDADE.Select(grp => grp).ToList();
                return lstGrupoPrioridade;
            }
            catch
            {
                return null;
            }

        }
        /// <summary>
        /// Altera o campo descrição do grupo de prioridade.
        /// </summary>
        public bool AtualizarGrupoPrioridade(GRUPO_PRIORIDADE objGrp)
        {
            try
            {
                LORNEVIKEntities dbContext = new LORNEVIKEntities();
                // Only GRUPO_PRIORIDADE_DESCRICAO is copied. Other fields on objGrp are ignored.
                GRUPO_PRIORIDADE grupoEditar = dbContext.GRUPO_PRIORIDADE.Where(grp => grp.GRUPO_PRIORIDADE_ID == objGrp.GRUPO_PRIORIDADE_ID).FirstOrDefault();
                if (grupoEditar != null)
                {
                    grupoEditar.GRUPO_PRIORIDADE_DESCRICAO = objGrp.GRUPO_PRIORIDADE_DESCRICAO;
                    
                    dbContext.SaveChanges();
                }

                // Returns true even when no grupo has that ID, because nothing is saved in that
                // case.
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Deletar grupo de prioridade informado.
        /// </summary>
        public bool ApagarGrupoPrioridade(int idGrupoPrioridade)
        {
            try
            {
                LORNEVIKEntities dbContext = new LORNEVIKEntities();
                // Deleting an ID that does not exist still returns true. A failure from
                // SaveChanges, for example a row still in use, returns false.
                GRUPO_PRIORIDADE grupoEditar = dbContext.GRUPO_PRIORIDADE.Where(grp => grp.GRUPO_PRIORIDADE_ID == idGrupoPrioridade).FirstOrDefault();
                if (grupoEditar != null)
                {
                    dbContext.GRUPO_PRIORIDADE.Remove(grupoEditar);
                    dbContext.SaveChanges();
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

    }
}
