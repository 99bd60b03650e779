/*
 * Data access for AGRUPAMENTO rows through the LORNEVIKEntities context: adding, reading by id,
 * filtered lists, updating and soft deactivation. Every method creates its own context, runs one
 * query or save, and turns any exception into a neutral result (0, null or false), so callers must
 * check for those values instead of catching. Each of the three writes is followed by a LOG row
 * sent through LogDAO, tagged with idObjeto and a TIPO_LOG_ID per operation. A failure while
 * logging is swallowed and neither undoes nor fails the write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraraDor;
using WELMERA.Seguranca;
namespace WELMERA.Agrupamento
{
    public class AgrupamentoDAO
    {
        /// <summary>
        /// Written as OBJETO_ID on each log row created by this class.
        /// </summary>
        const int idObjeto = 6;

        public int inserirAgrupamento(AGRUPAMENTO objAgrupamento, int idUsuario)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                var usuario = db.AGRUPAMENTOes.Add(objAgrupamento);
                db.SaveChanges();
                // Logging has its own try so that a logging error cannot make an insert that is
                // already saved report 0.
                try
                {
                    LOG log = new LOG();
                    log.LOG_DATA = DateTime.Now;
                    log.LOG_ROW_ID = Convert.ToInt64(objAgrupamento.AGRUPAMENTO_ID);
                    // Type 1 is used for insertion; atualizarAgrupamento uses 2 and
                    // desativarAgrupamento uses 3.
                    log.TIPO_LOG_ID = 1;
                    log.USUARIO_ID = idUsuario;
                    log.LOG_DESCRICAO = "Inserido novo agrupamento!";
                    log.OBJETO_ID = idObjeto;
                    new LogDAO().inserirLog(log);
                }
                catch
                { }
                // The id is read from the entity after SaveChanges, so a key generated on save is
                // what the caller receives.
                return objAgrupamento.AGRUPAMENTO_ID;
            }
            catch
            {
                // 0 means the add or the save threw; the caller gets no exception details.
                return 0;
            }
        }
        public AGRUPAMENTO obterAgrupamento(int idAgrupamento)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // Null comes back both when no row has this id and when the query throws.
                var usuario = db.AGRUPAMENTOes.Where(p => p.AGRUPAMENTO_ID == idAgrupamento).FirstOrDefault();
                return usuario;
            }
            catch
            {
                return null;
            }
        }

        public List<AGRUPAMENTO> obterAgrupamentos(int idProjeto, string Nome)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // idProjeto 0 drops the project filter. Rows must be active and contain Nome in
                // their description, so Nome "Sul" matches "Regiao Sul 2".
                return (from p in db.AGRUPAMENTOes
                        where (idProjeto == 0 || p.PROJETO_ID == idProjeto) && p.AGRUPAMENTO_DESCRICAO.Contains(Nome) && p.AGRUPAMENTO_ATIVO == true
                        select p).ToList();
            }
            catch
            {
                return null;
            }
        }
        public List<AGRUPAMENTO> obterAgrupamentosUsuario(int idUsuario)
        {
            try
            {
                LORNEVIKEntities contexto = new LORNEVIKEntities();
                // A grouping linked to the user by several USUARIO_PROJETO rows would appear once
                // per row after the join; Distinct keeps one copy. Only active groupings are
                // returned.
                var lstAgrupamentosUsuario = (from p in contexto.AGRUPAMENTOes join up in contexto.USUARIO_PROJETO on p.AGRUPAMENTO_ID equals up.AGRUPAMENTO_ID where p.AGRUPAMENTO_ATIVO == true && up.USUARIO_ID == idUsuario select p).Distinct().ToList<AGRUPAMENTO>();

                return lstAgrupamentosUsuario;
            }
            catch
            { return null; }
        }
        public List<AGRUPAMENTO> obterAgrupamentosjaAprovadas(int idProjeto, int idFaturamento)
        {
            try
            {
                LORNEVIKEntities contexto = new LORNEVIKEntities();

                // Groupings with an approval row for this billing id. Unlike the other lists,
                // AGRUPAMENTO_ATIVO is not checked, so deactivated groupings still appear.
                // idProjeto 0 means any project, and results are sorted by description after
                // Distinct.
                var lstAgrupamentosUsuario = (from p in contexto.AGRUPAMENTOes
                                              join fag in contexto.FATURAMENTO_AGRUPAMENTO_APROVACAO on p.AGRUPAMENTO_ID equals fag.AGRUPAMENTO_ID
                                              where 
                                              (idProjeto == 0 || p.PROJETO_ID == idProjeto) 
                                              && fag.FATURAMENTO_ID == idFaturamento
                                              select p).Distinct().OrderBy(p => p.AGRUPAMENTO_DESCRICAO).ToList<AGRUPAMENTO>();

                return lstAgrupamentosUsuario;
            }
            catch
            { return null; }
        }
        public bool desativarAgrupamento(int idAgrupamento, int idUsuario)
        {

            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // An unknown id leaves agrupamento null, so the next line throws and the method
                // returns false.
                var agrupamento = db.AGRUPAMENTOes.Where(p => p.AGRUPAMENTO_ID == idAgrupamento).FirstOrDefault();
                // The row is kept, but list queries that filter on AGRUPAMENTO_ATIVO stop
                // returning it.
                agrupamento.AGRUPAMENTO_ATIVO = false;
                db.SaveChanges();
                try
                {
                    LOG log = new LOG();
                    log.LOG_DATA = DateTime.Now;
                    log.LOG_ROW_ID = Convert.ToInt64(agrupamento.AGRUPAMENTO_ID);
                    log.TIPO_LOG_ID = 3;
                    log.USUARIO_ID = idUsuario;
                    log.LOG_DESCRICAO = "Apagado agrupamento!";
                    log.OBJETO_ID = idObjeto;
                    new LogDAO().inserirLog(log);
                }
                catch
                { }

                return true;
            }
            catch
            {

                return false;
            }
        }

        public bool atualizarAgrupamento(AGRUPAMENTO Agr, int idUsuario)
        {

            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // The row is reloaded in this method's own context so the changes are tracked; Agr
                // may come from another context or from none.
                var agrupamento = db.AGRUPAMENTOes.Where(p => p.AGRUPAMENTO_ID == Agr.AGRUPAMENTO_ID).FirstOrDefault();
                // Only description and project are copied; AGRUPAMENTO_ATIVO and the other fields
                // of Agr are ignored. An unknown id throws here and yields false.
                agrupamento.AGRUPAMENTO_DESCRICAO = Agr.AGRUPAMENTO_DESCRICAO;
                agrupamento.PROJETO_ID = Agr.PROJETO_ID;
                db.SaveChanges();
                try
                {
                    LOG log = new LOG();
                    log.LOG_DATA = DateTime.Now;
                    log.LOG_ROW_ID = Convert.ToInt64(agrupamento.AGRUPAMENTO_ID);
                    log.TIPO_LOG_ID = 2;
                    log.USUARIO_ID = idUsuario;
                    log.LOG_DESCRICAO = "Atualizado o agrupamento!";
                    log.OBJETO_ID = idObjeto;
                    new LogDAO().inserirLog(log);
                }
                catch
                { }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public AGRUPAMENTO_APROVACAO obterAgrupamentoAprovacao(int idAgrupamento)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // When several rows match, the query has no ordering, so the database decides
                // which one is returned.
                var usuario = db.AGRUPAMENTO_APROVACAO.Where(p => p.AGRUPAMENTO_ID == idAgrupamento && p.LOCAL_ID != null).FirstOrDefault();
                return usuario;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Active groupings that hold a location with this ERP code.
        /// </summary>
        public List<AGRUPAMENTO> obterAgrupamentoERP(string CodERP)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // Distinct keeps one copy of a grouping that has several locations with the same
                // ERP code.
                return (from p in db.AGRUPAMENTOes
                        join l in db.LOCAL on p.AGRUPAMENTO_ID equals l.AGRUPAMENTO_ID
                        where l.LOCAL_CODIGO_ERP == CodERP && p.AGRUPAMENTO_ATIVO == true
                        select p).Distinct().ToList();
            }
            catch
            {
                return null;
            }
        }
    }
}
