/*
 * Stores and queries per-job print records, with user, document, date, page count, cost, printer,
 * print type and application, through an Entity Framework context over the BILHETAGEM_LOGICA table
 * and a second table for jobs recorded without a printer. The insert methods add one row each. The
 * printerless insert first asks ExisteBilhetagemLogicaSemImpressora whether the same user,
 * document and timestamp are already stored, and skips the insert if they are. The read methods
 * filter jobs by project, dates and optional ids, then either return detail rows for reports
 * (REL_LOGICO) or sum printed pages per user, machine, cost centre, grouping, queue or application
 * for charts and rankings (V_GRAFICO, RANKING_IMPRESSAO). No state is kept between calls, so the
 * methods can be called in any order.
 */
using BraraDor;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace WELMERA.BilhetagemLogica
{
    /// <summary>
    /// Each method creates its own LORNEVIKEntities context and does not dispose it. Failures are
    /// reported as null, 0 or false rather than thrown, except for entity validation errors on
    /// insert.
    /// </summary>
    public class BilhetagemLogicaDAO
    {
        /// <summary>
        /// Metodo para grava a bilhetagem logica no DB 
        /// </summary>
        /// <param name="objLogica">objeto que ira receber os parametros a ser gravado no DB</param>
        /// <returns></returns>
        public bool inserirBilhetagemLogica(BILHETAGEM_LOGICA objLogica)
        {
            // Adds the entity and saves at once, with no duplicate check; ExisteBilhetagemLogica
            // is a separate call. The method returns true only after SaveChanges completes.
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();

                db.BILHETAGEM_LOGICA.Add(objLogica);

                db.SaveChanges();

                return true;
            }
            catch (System.Data.Entity.Validation.DbEntityValidationException ex)
            {
                // Each validation message becomes a new InvalidOperationException that wraps the
                // previous one, so the last error is outermost and the original
                // DbEntityValidationException is innermost. With two errors A then B, the thrown
                // exception says B, its inner exception says A, and the next inner exception is
                // the original.
                Exception raise = ex;
                foreach (var validationErrors in ex.EntityValidationErrors)
                {
                    foreach (var validationError in validationErrors.ValidationErrors)
                    {
                        string message = string.Format("{0}:{1}",
                            validationErrors.Entry.Entity.ToString(),
                            validationError.ErrorMessage);
                        // raise a new exception nesting
                        // the current instance as InnerException
                        raise = new InvalidOperationException(message, raise);
                    }
                }
                // This throw happens inside a catch clause, so the general catch below does not
                // handle it and entity validation failures reach the caller instead of becoming
                // false.
                throw raise;
            }
            catch (Exception ex) 
            {
                // Writes to the event log under source "LORNEVIKBilhetagemLogica"; the source must be
                // registered on the machine, or this call throws.
                System.Diagnostics.EventLog.WriteEntry("LORNEVIKBilhetagemLogica", "Erro ao gravar contador: " + ex.Message);
                // Every other failure, such as a database update error, is logged and reported as
                // false.
                return false;
            }
        }

        /// <summary>
        /// Method to record bill on DB without printer
        /// </summary>
        /// <param name="objLogica">bill properties</param>
        public bool inserirBilhetagemLogicaSemImpressora(BILHETAGEM_LOGICA_SEM_IMPRESSORA objLogica)
        {
            try
            {
                // A row counts as a duplicate when it has the same user id, the same document name
                // compared trimmed and case-insensitively, and exactly the same timestamp. A
                // duplicate is skipped silently.
                if (!ExisteBilhetagemLogicaSemImpressora(objLogica.USUARIO_BILHETAGEM_ID, objLogica.BILHETAGEM_LOGICA_DOCUMENTO, objLogica.BILHETAGEM_LOGICA_DATA))
                {
                    // This context is separate from the one the existence check opened, so the
                    // check and the insert are two independent database round trips.
                    LORNEVIKEntities db = new LORNEVIKEntities();

                    db.BILHETAGEM_LOGICA_SEM_IMPRESSORA.Add(objLogica);

                    db.SaveChanges();
                }

                // Returns true both when a row was inserted and when it was skipped as a
                // duplicate, so callers cannot tell the two cases apart.
                return true;
            }
            catch (System.Data.Entity.Validation.DbEntityValidationException ex)
            {
                // Same exception chaining as in inserirBilhetagemLogica: the last validation error
                // is outermost and the original exception is innermost.
                Exception raise = ex;
                foreach (var validationErrors in ex.EntityValidationErrors)
                {
                    foreach (var validationError in validationErrors.ValidationErrors)
                    {
                        string message = string.Format("{0}:{1}",
                            validationErrors.Entry.Entity.ToString(),
                            validationError.ErrorMessage);
                        // raise a new exception nesting
                        // the current instance as InnerException
                        raise = new InvalidOperationException(message, raise);
                    }
                }
                throw raise;
            }
            catch (Exception ex)
            {
                // Logged under source "LORNEVIKConsolidador", not the source used by
                // inserirBilhetagemLogica.
                System.Diagnostics.EventLog.WriteEntry("LORNEVIKConsolidador", "Erro ao gravar contador: " + ex.Message);
                // Failures other than validation errors are logged and reported as false, and
                // nothing is inserted.
                return false;
            }
        }
        
        /// <summary>
        /// Checks the BILHETAGEM_LOGICA table with the same matching rule that the printerless
        /// insert uses for its own table: equal user id, equal trimmed upper-cased document name,
        /// and equal timestamp.
        /// </summary>
        public bool ExisteBilhetagemLogica(int idUsuarioBilhetagem, string Documento, DateTime dataImpressao)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();

                // Both sides are upper-cased and trimmed, so a stored "  Report.PDF " matches the
                // argument "report.pdf". The date must match exactly, so a timestamp one second
                // later counts as a different job. FirstOrDefault asks the database for at most
                // one row.
                BILHETAGEM_LOGICA binlhetagem = db.BILHETAGEM_LOGICA.Where(b => b.USUARIO_BILHETAGEM_ID == idUsuarioBilhetagem && b.BILHETAGEM_LOGICA_DOCUMENTO.ToUpper().Trim() == Documento.ToUpper().Trim() && b.BILHETAGEM_LOGICA_DATA == dataImpressao).FirstOrDefault();

                if (binlhetagem == null)
                    return false;

                return true;
            }
            catch
            {
                // Any query error also gives false, which callers cannot distinguish from "not
                // found".
                return false;
            }
        }

        /// <summary>
        /// Method to check if bill already exists
        /// </summary>
        /// <param name="idUsuarioBilhetagem">Bill owwner ID</param>
        /// <param name="Documento">document name</param>
        /// <param name="dataImpressao"></param>
        /// <returns></returns>
        public bool ExisteBilhetagemLogicaSemImpressora(int idUsuarioBilhetagem, string Documento, DateTime dataImpressao)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();

                // Same rule as ExisteBilhetagemLogica, applied to the printerless table.
                BILHETAGEM_LOGICA_SEM_IMPRESSORA binlhetagem = db.BILHETAGEM_LOGICA_SEM_IMPRESSORA.Where(b => b.USUARIO_BILHETAGEM_ID == idUsuarioBilhetagem && b.BILHETAGEM_LOGICA_DOCUMENTO.ToUpper().Trim() == Documento.ToUpper().Trim() && b.BILHETAGEM_LOGICA_DATA == dataImpressao).FirstOrDefault();

                if (binlhetagem == null)
                    return false;

                return true;
            }
            catch
            {
                // An error here reads as "not found", so inserirBilhetagemLogicaSemImpressora then
                // goes on and tries the insert.
                return false;
            }
        }
        
        /// <summary>
        /// metodo para retornar as bilhetagens logica com base nos parametros informados.
        /// </summary>
        /// <param name="idProjeto"></param>
        /// <param name="dtini"></param>
        /// <param name="dtFim"></param>
        /// <returns></returns>
        public List<REL_LOGICO> obterBilhetagemLogicaComMaquina(int? idProjeto
                                                          , int? idAgrupamento
                                                          , int? idLocal
                                                          , int? idCentroCusto
                                                          , int? idTipo
                                                          , int? idTamanho
                                                          , DateTime? dtini
                                                          , DateTime? dtFim
                                                          , string Login
                                                          , int? idEquipamento
                                                          , int? idFila
                                                          , int? idContrato
                                                          , int? idAplicativo
                                                          ,int idPerfil
                                                          , int idUsuario)
        {
            try
            {
                // Each job is inner-joined to every approval row of its printer's queue. Jobs
                // whose queue has no FILA_APROVACAO row are therefore left out, even for idPerfil
                // 1 or 5. A job stays when idUsuario is one of its queue's approvers or idPerfil
                // is 1 or 5. Each null filter disables its test. The cost-centre filter matches
                // either the job's own cost centre or its queue's. Dates are strict bounds, so a
                // job stamped exactly at dtini or dtFim is excluded. Login is a substring match on
                // the login.
                LORNEVIKEntities db = new LORNEVIKEntities();

                //select distinct for bilhetagem
                var bilhetagem = (from b in db.BILHETAGEM_LOGICA
                                  join fa in db.FILA_APROVACAO on b.IMPRESSORA.FILA_ID equals fa.FILA_ID
                                  where (idProjeto == null || b.PROJETO_ID == idProjeto)
                                         && (idCentroCusto == null || b.CENTRO_CUSTO_CLIENTE_ID == idCentroCusto || b.IMPRESSORA.FILA.CENTRO_CUSTO_CLIENTE_ID == idCentroCusto)
                                         && (idTipo == null || b.TIPO_IMPRESSAO_ID == idTipo)
                                         && (idAplicativo == null || b.APLICATIVO_ID == idAplicativo)
                                         && (idTamanho == null || b.TAMANHO_PAPEL_ID == idTamanho)
                                         && (dtini == null || b.BILHETAGEM_LOGICA_DATA > dtini)
                                         && (dtFim == null || b.BILHETAGEM_LOGICA_DATA < dtFim)
                                         && b.USUARIO_BILHETAGEM.USUARIO_BILHEATEGM_LOGIN.Contains(Login)
                                         && (idEquipamento == null || b.IMPRESSORA.INVENTARIO.EQUIPAMENTO_ID == idEquipamento)
                                         && (idFila == null || b.IMPRESSORA.FILA_ID == idFila)
                                         && (idContrato == null || b.IMPRESSORA.FILA.TIPO_EQUIPAMENTO.CONTRATO_ID == idContrato)
                                         && (idAgrupamento == null || b.IMPRESSORA.FILA.LOCAL.AGRUPAMENTO_ID == idAgrupamento)
                                         && (idLocal == null || b.IMPRESSORA.FILA.LOCAL_ID == idLocal)
                                         && (idUsuario == fa.USUARIO_ID || idPerfil == 1 || idPerfil == 5 || idPerfil == 5) //Exibe para os administradores e operadores
                                  select new REL_LOGICO
                                  {
                                      // A job whose queue has several matching approval rows
                                      // produces identical projected rows, and Distinct folds them
                                      // into one. The cost-centre name is the queue's when the
                                      // queue has a cost centre, otherwise the job's own.
                                      FILA_NOME = b.IMPRESSORA.FILA.FILA_NOME,
                                      IMPRESSORA_ID = b.IMPRESSORA_ID,
                                      EQUIPAMENTO_DESCRICAO = b.IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO,
                                      CENTRO_CUSTO_CLIENTE_NOME = (b.IMPRESSORA.FILA.CENTRO_CUSTO_CLIENTE_ID != null ? b.IMPRESSORA.FILA.CENTRO_CUSTO_CLIENTE.CENTRO_CUSTO_CLIENTE_NOME : b.CENTRO_CUSTO_CLIENTE.CENTRO_CUSTO_CLIENTE_NOME),
                                      INVENTARIO_SERIAL = b.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL,
                                      TAMANHO_PAPEL_DESCRICAO = b.TAMANHO_PAPEL.TAMANHO_PAPEL_DESCRICAO,
                                      TIPO_IMPRESSAO_DESCRICAO = b.TIPO_IMPRESSAO.TIPO_IMPRESSAO_DESCRICAO,
                                      USUARIO_BILHEATEGM_LOGIN = b.USUARIO_BILHETAGEM.USUARIO_BILHEATEGM_LOGIN,
                                      BILHETAGEM_LOGICA_CUSTO = b.BILHETAGEM_LOGICA_CUSTO,
                                      BILHETAGEM_LOGICA_DATA = b.BILHETAGEM_LOGICA_DATA,
                                      BILHETAGEM_LOGICA_DOCUMENTO = b.BILHETAGEM_LOGICA_DOCUMENTO,
                                      BILHETAGEM_LOGICA_PAGINAS_IMPRESSA = b.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA.Value,
                                      BILHETAGEM_LOGICA_QUALIDADE = b.BILHETAGEM_LOGICA_QUALIDADE,
                                      IP_IMPRESSORA = b.IMPRESSORA.IMPRESSORA_IP,
                                      BILHETAGEM_LOGICA_IP_ORIGEM = b.BILHETAGEM_LOGICA_IP_ORIGEM,
                                      BILHETAGEM_LOGICA_MACHINE_NAME = b.BILHETAGEM_LOGICA_MACHINE_NAME,
                                      APLICATIVO = b.APLICATIVO.APLICATIVO_NOME
                                  }).Distinct().OrderByDescending(p => p.BILHETAGEM_LOGICA_DATA).ToList();

                // Sorts the materialized list in memory, newest first; the sort is stable, so
                // equal timestamps keep their current order.
                List<REL_LOGICO> returnList = bilhetagem.OrderByDescending(p => p.BILHETAGEM_LOGICA_DATA).ToList();

                // An empty list means no job passed the filters; null (below) means the query
                // failed.
                return returnList;
            }
            catch (Exception)
            {
                
                // Any failure in building or running the query is returned as null, not thrown.
                return null;
            }
        }
        
        /// <summary>
        /// Metodo para retornar o consumo da bilhetgem logica por login.
        /// </summary>
        /// <param name="idProjeto"></param>
        /// <param name="Login"></param>
        /// <param name="inicio"></param>
        /// <param name="Fim"></param>
        /// <returns></returns>
        public int ConsumoBilhetagemLogicaLogin(int idProjeto,string Login, DateTime inicio, DateTime Fim)
        {
            // Sums the pages for one project and one exact login, with the dates as strict bounds.
            // There is no print-type filter, so mono and color jobs are both counted.
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();

                // The database sum is nullable. When no row matches, the cast of that null throws,
                // and the catch turns it into 0, so "no jobs" and "query failed" both return 0.
                return (int)db.BILHETAGEM_LOGICA
                              .Where(b => b.PROJETO_ID == idProjeto &&
                                     b.BILHETAGEM_LOGICA_DATA > inicio &&
                                     b.BILHETAGEM_LOGICA_DATA < Fim &&
                                     b.USUARIO_BILHETAGEM.USUARIO_BILHEATEGM_LOGIN == Login).Sum(p => p.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA);
            }
            catch
            {
                return 0;
            }
        }
        
        /// <summary>
        /// Splits an application's pages into mono (print types 1 and 2) and color (types 3 and 4)
        /// within strict date bounds, and returns their total.
        /// </summary>
        public int ConsumoBilhetagemLogicaAplicativo(int idAplicativo, out int mono, out int color, DateTime inicio, DateTime Fim)
        {
            // Out parameters must be assigned on every path, including the catch, so they get
            // values before the queries run.
            mono = 1000;
            color = 1000;
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();

                // Casting each page count to int? and using ?? 0 makes an empty selection sum to 0
                // instead of throwing.
                mono = db.BILHETAGEM_LOGICA
                              .Where(b => b.APLICATIVO_ID == idAplicativo &&
                                     b.BILHETAGEM_LOGICA_DATA > inicio &&
                                     b.BILHETAGEM_LOGICA_DATA < Fim &&
                                     (b.TIPO_IMPRESSAO_ID == 1 || b.TIPO_IMPRESSAO_ID == 2)).Sum(p => (int?)p.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA) ?? 0;

                // A second query over the same application and dates, for print types 3 and 4.
                color = db.BILHETAGEM_LOGICA
                              .Where(b => b.APLICATIVO_ID == idAplicativo &&
                                     b.BILHETAGEM_LOGICA_DATA > inicio &&
                                     b.BILHETAGEM_LOGICA_DATA < Fim &&
                                     (b.TIPO_IMPRESSAO_ID == 3 || b.TIPO_IMPRESSAO_ID == 4)).Sum(p => (int?)p.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA) ?? 0;

                // With 120 mono pages and 30 color pages, mono is 120, color is 30 and the return
                // value is 150.
                return mono + color;
            }
            catch
            {
                // Any query error returns 0 as the total.
                return 0;
            }
        }

        /// <summary>
        /// Same mono/color split as ConsumoBilhetagemLogicaAplicativo, keyed on the job's own
        /// CENTRO_CUSTO_CLIENTE_ID only. Unlike the report filters, the queue's cost centre is not
        /// considered here.
        /// </summary>
        public int ConsumoBilhetagemLogicaCentroCusto(int idCentroCusto, out int mono, out int color, DateTime inicio, DateTime Fim)
        {
            mono = 1000;
            color = 1000;
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();

                mono = db.BILHETAGEM_LOGICA
                              .Where(b => b.CENTRO_CUSTO_CLIENTE_ID == idCentroCusto &&
                                     b.BILHETAGEM_LOGICA_DATA > inicio &&
                                     b.BILHETAGEM_LOGICA_DATA < Fim &&
                                     (b.TIPO_IMPRESSAO_ID == 1 || b.TIPO_IMPRESSAO_ID == 2)).Sum(p => (int?)p.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA) ?? 0;

                color = db.BILHETAGEM_LOGICA
                              .Where(b => b.CENTRO_CUSTO_CLIENTE_ID == idCentroCusto &&
                                     b.BILHETAGEM_LOGICA_DATA > inicio &&
                                     b.BILHETAGEM_LOGICA_DATA < Fim &&
                                     (b.TIPO_IMPRESSAO_ID == 3 || b.TIPO_IMPRESSAO_ID == 4)).Sum(p => (int?)p.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA) ?? 0;

                // The total is mono + color, for example 200 + 50 = 250.
                return mono + color;
            }
            catch
            {
                // Any query error returns 0 as the total.
                return 0;
            }
        }

        /// <summary>
        /// Sums the pages for one project and exact login, limited to color types 3 and 4 when
        /// Color is true and to mono types 1 and 2 otherwise; the dates are strict bounds.
        /// </summary>
        public int ConsumoBilhetagemLogicaLogin(int idProjeto, string Login, DateTime inicio, DateTime Fim, Boolean Color)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // In both branches an empty selection gives a null sum, and the conversion to int
                // then throws. The catch turns that into 0, just as it does for query errors.
                if (Color)
                    return (int)db.BILHETAGEM_LOGICA
                             .Where(b => b.PROJETO_ID == idProjeto &&
                                    b.BILHETAGEM_LOGICA_DATA > inicio &&
                                    b.BILHETAGEM_LOGICA_DATA < Fim &&
                                    b.USUARIO_BILHETAGEM.USUARIO_BILHEATEGM_LOGIN == Login &&
                                    (b.TIPO_IMPRESSAO_ID == 3 || b.TIPO_IMPRESSAO_ID == 4)).Sum(p => p.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA);
                else
                    return (int)db.BILHETAGEM_LOGICA
                       .Where(b => b.PROJETO_ID == idProjeto &&
                              b.BILHETAGEM_LOGICA_DATA > inicio &&
                              b.BILHETAGEM_LOGICA_DATA < Fim &&
                              b.USUARIO_BILHETAGEM.USUARIO_BILHEATEGM_LOGIN == Login &&
                              (b.TIPO_IMPRESSAO_ID == 1 || b.TIPO_IMPRESSAO_ID == 2)).Sum(p => p.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA).Value;
            }
            catch
            {
                // 0 covers no matching jobs as well as failures.
                return 0;
            }

        }

        /// <summary>
        /// metodo para retornar o ranking de bilhetagem logica por login.
        /// </summary>
        /// <param name="idProjeto"></param>
        /// <param name="dtInicio"></param>
        /// <param name="dtFim"></param>
        /// <returns></returns>
        public List<V_GRAFICO> obterRanking(int idProjeto, DateTime dtInicio, DateTime dtFim)
        {
            // Ranks logins by pages printed in the project, keeping only jobs strictly between
            // dtInicio and dtFim.
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();

                // The logins "Unknown", "PORT 9100" and the empty login are excluded. Grouping
                // uses both the user id and the login, so each user id gets its own entry. Groups
                // are sorted by summed pages, highest first, and only the top 30 are returned.
                return db.BILHETAGEM_LOGICA.Where(b => b.PROJETO_ID == idProjeto &&
                                            (dtInicio == null || b.BILHETAGEM_LOGICA_DATA > dtInicio) &&
                                            (dtFim == null || b.BILHETAGEM_LOGICA_DATA < dtFim) &&
                                            b.USUARIO_BILHETAGEM.USUARIO_BILHEATEGM_LOGIN != "Unknown" &&
                                            b.USUARIO_BILHETAGEM.USUARIO_BILHEATEGM_LOGIN != "PORT 9100" &&
                                            b.USUARIO_BILHETAGEM.USUARIO_BILHEATEGM_LOGIN != "")
                                                               .GroupBy(b => new { b.USUARIO_BILHETAGEM_ID, b.USUARIO_BILHETAGEM.USUARIO_BILHEATEGM_LOGIN },  b => new {b.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA})
                                                               .Select(g => new V_GRAFICO{
                                                               _ID = g.Key.USUARIO_BILHETAGEM_ID,
                                                               _CAMPO = g.Key.USUARIO_BILHEATEGM_LOGIN,
                                                               _QUANTIDADE = g.Sum(p => (int)p.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA)
                                                         }).OrderByDescending(p => p._QUANTIDADE).Take(30).ToList();
            }
            catch
            {
                // Returns null on any failure.
                return null;
            }
        }

        /// <summary>
        /// Like obterRanking, but grouped by the machine name the job came from. Jobs with an empty
        /// machine name are dropped.
        /// </summary>
        public List<V_GRAFICO> obterRankingOrigem(int idProjeto, DateTime dtInicio, DateTime dtFim)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();

                // _ID is always 0 because a machine name has no id. The top 30 machines by pages
                // are returned, highest first.
                return db.BILHETAGEM_LOGICA.Where(b => b.PROJETO_ID == idProjeto &&
                                            (dtInicio == null || b.BILHETAGEM_LOGICA_DATA > dtInicio) &&
                                            (dtFim == null || b.BILHETAGEM_LOGICA_DATA < dtFim) &&
                                            b.BILHETAGEM_LOGICA_MACHINE_NAME != "")
                                                               .GroupBy(b => new { b.BILHETAGEM_LOGICA_MACHINE_NAME }, b => new { b.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA })
                                                               .Select(g => new V_GRAFICO
                                                               {
                                                                   _ID = 0,
                                                                   _CAMPO = g.Key.BILHETAGEM_LOGICA_MACHINE_NAME,
                                                                   _QUANTIDADE = g.Sum(p => (int)p.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA)
                                                               }).OrderByDescending(p => p._QUANTIDADE).Take(30).ToList();
            }
            catch
            {
                // Returns null on any failure.
                return null;
            }
        }
        
        /// <summary>
        /// metodo para retornar o ranking de bilhetagem por centro de custo
        /// </summary>
        /// <param name="idProjeto"></param>
        /// <param name="dtInicio"></param>
        /// <param name="dtFim"></param>
        /// <returns></returns>
        public List<V_GRAFICO> obterBilhetagemCentroCusto(int idProjeto, DateTime dtInicio, DateTime dtFim)
        {
            try
            {
                // Totals pages per cost centre of the job itself, not the queue's, for one
                // project, with strict date bounds.
                LORNEVIKEntities db = new LORNEVIKEntities();

                // Groups with a null cost-centre id get _ID 0, and an empty name is shown as "Sem
                // Centro de Custo". Every group is returned, with no top-N cut, ordered by pages
                // descending.
                return db.BILHETAGEM_LOGICA.Where(b => b.PROJETO_ID == idProjeto &&
                                                    (dtInicio == null || b.BILHETAGEM_LOGICA_DATA > dtInicio) &&
                                                    (dtFim == null || b.BILHETAGEM_LOGICA_DATA < dtFim)).
                                                    GroupBy(b => new { b.CENTRO_CUSTO_CLIENTE_ID, NOME = b.CENTRO_CUSTO_CLIENTE.CENTRO_CUSTO_CLIENTE_NOME }, b => new {b.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA })
                                                          .Select(g => new V_GRAFICO
                                                          {
                                                              _ID = (g.Key.CENTRO_CUSTO_CLIENTE_ID.HasValue ? g.Key.CENTRO_CUSTO_CLIENTE_ID.Value : 0),
                                                              _CAMPO = (g.Key.NOME == "" ? "Sem Centro de Custo" : g.Key.NOME),
                                                              _QUANTIDADE = g.Sum(p => (int)p.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA.Value)
                                                          }).OrderByDescending(p=>p._QUANTIDADE).ToList();
                                                        
            }
            catch
            {
                // Returns null on any failure.
                return null;
            }
        }
        /// <summary>
        /// metodo para retornar um ranking de login por qunatidade de impressao.
        /// </summary>
        /// <param name="idProjeto"></param>
        /// <param name="dtInicio"></param>
        /// <param name="dtFim"></param>
        /// <param name="qtde"></param>
        /// <returns></returns>
        public List<RANKING_IMPRESSAO> obterRankingLogin(int idProjeto, int? idAgrupamento, int? idLocal, int? idFila, DateTime dtini, DateTime dtFim, int? qtde)
        {
            try
            {
                // The first query sums mono pages (types 1 and 2) and cost per login and grouping
                // description, with strict date bounds and optional grouping, location and queue
                // filters. Its color column is 0.
                LORNEVIKEntities db = new LORNEVIKEntities();

                var loginsceco = (from b in db.BILHETAGEM_LOGICA
                                  where (idProjeto == null || b.PROJETO_ID == idProjeto)
                                         && (idAgrupamento == null || b.IMPRESSORA.FILA.LOCAL.AGRUPAMENTO_ID == idAgrupamento)
                                         && (idLocal == null || b.IMPRESSORA.FILA.LOCAL_ID == idLocal)
                                         && (idFila == null || b.IMPRESSORA.FILA_ID == idFila)
                                         && (dtini == null || b.BILHETAGEM_LOGICA_DATA > dtini)
                                         && (dtFim == null || b.BILHETAGEM_LOGICA_DATA < dtFim)
                                         && (b.TIPO_IMPRESSAO_ID == 1 || b.TIPO_IMPRESSAO_ID == 2)
                                  group b by new { b.USUARIO_BILHETAGEM.USUARIO_BILHEATEGM_LOGIN, b.IMPRESSORA.FILA.LOCAL.AGRUPAMENTO.AGRUPAMENTO_DESCRICAO } into g
                                  select new RANKING_IMPRESSAO
                                  {
                                      // PAG_TOTAL is left at 0 here and is only filled in when the
                                      // two result lists are merged below.
                                      DESCRICAO = g.Key.USUARIO_BILHEATEGM_LOGIN,
                                      LOCAL = g.Key.AGRUPAMENTO_DESCRICAO,
                                      PAG_MONO = g.Sum(bil => bil.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA).Value,
                                      CUSTO = g.Sum(c=>c.BILHETAGEM_LOGICA_CUSTO),
                                      PAG_COLORIDAS = 0,
                                      PAG_TOTAL = 0

                                  }).ToList();



                // The second query is the same, but for color types 3 and 4. It fills
                // PAG_COLORIDAS and leaves PAG_MONO at 0. Both lists are materialized, so the
                // merge below runs in memory.
                var loginsceco2 = (from b in db.BILHETAGEM_LOGICA
                                   where (idProjeto == null || b.PROJETO_ID == idProjeto)
                                          && (idAgrupamento == null || b.IMPRESSORA.FILA.LOCAL.AGRUPAMENTO_ID == idAgrupamento)
                                          && (idLocal == null || b.IMPRESSORA.FILA.LOCAL_ID == idLocal)
                                          && (idFila == null || b.IMPRESSORA.FILA_ID == idFila)
                                          && (dtini == null || b.BILHETAGEM_LOGICA_DATA > dtini)
                                          && (dtFim == null || b.BILHETAGEM_LOGICA_DATA < dtFim)
                                          && (b.TIPO_IMPRESSAO_ID == 3 || b.TIPO_IMPRESSAO_ID == 4)
                                   group b by new { b.USUARIO_BILHETAGEM.USUARIO_BILHEATEGM_LOGIN, b.IMPRESSORA.FILA.LOCAL.AGRUPAMENTO.AGRUPAMENTO_DESCRICAO } into g
                                   select new RANKING_IMPRESSAO
                                   {
                                       DESCRICAO = g.Key.USUARIO_BILHEATEGM_LOGIN,
                                       LOCAL = g.Key.AGRUPAMENTO_DESCRICAO,
                                       PAG_COLORIDAS = g.Sum(bil => bil.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA).Value,
                                       CUSTO = g.Sum(c => c.BILHETAGEM_LOGICA_CUSTO),
                                       PAG_MONO = 0,
                                       PAG_TOTAL = 0

                                   }).ToList();




                // Union combines the mono and color lists. Any entries it removes as equal are
                // decided by RANKING_IMPRESSAO's equality.
                var ranking3 = loginsceco.Union(loginsceco2);


                // Re-groups by login and grouping so that each pair ends up with one row. Example:
                // a login with 40 mono pages costing 2.0 and 10 color pages costing 1.5 becomes
                // PAG_MONO 40, PAG_COLORIDAS 10, PAG_TOTAL 50, CUSTO 3.5. Rows are sorted by
                // PAG_TOTAL, highest first.
                var ranking4 = ranking3.GroupBy(bil => new { bil.DESCRICAO, bil.LOCAL })
                                       .Select(g => new RANKING_IMPRESSAO
                                       {
                                           LOCAL = g.Key.LOCAL,
                                           DESCRICAO = g.Key.DESCRICAO,
                                           PAG_COLORIDAS = g.Sum(p => p.PAG_COLORIDAS),
                                           CUSTO = g.Sum(p => p.CUSTO),
                                           PAG_MONO = g.Sum(p => p.PAG_MONO),
                                           PAG_TOTAL = g.Sum(p => p.PAG_MONO) + g.Sum(p => p.PAG_COLORIDAS)
                                       }).OrderByDescending(p => p.PAG_TOTAL);




                // A null qtde returns every row. Otherwise the top qtde rows are returned, and a
                // qtde of zero or less gives an empty list.
                if (qtde != null)
                    return ranking4.Take((int)qtde).ToList();
                else
                    return ranking4.ToList();

            }
            catch
            {
                // Returns null on any failure.
                return null;
            }
        }


        /// <summary>
        /// metodo para retornar o ranking de bilhetagem por agrupamento
        /// </summary>
        /// <param name="dtInicio"></param>
        /// <param name="dtFim"></param>
        /// <param name="idprojeto"></param>
        /// <returns></returns>
        public List<V_GRAFICO> obterBilhetagemAgrupamento(DateTime dtInicio, DateTime dtFim, int idprojeto)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();

                // Inner-joins each job to the grouping of its printer's queue location, so jobs
                // with no grouping on that chain are left out. It then sums pages per grouping for
                // the project, with strict date bounds. No ordering is applied.
                return db.BILHETAGEM_LOGICA.Join(db.AGRUPAMENTOes,
                                                 b => b.IMPRESSORA.FILA.LOCAL.AGRUPAMENTO_ID,
                                                 a => a.AGRUPAMENTO_ID,
                                                 (b, a) => new { b, a })
                                            .Where(x => x.b.PROJETO_ID == idprojeto &&
                                                        x.b.BILHETAGEM_LOGICA_DATA > dtInicio &&
                                                        x.b.BILHETAGEM_LOGICA_DATA < dtFim)
                                            .GroupBy(x => new { x.a.AGRUPAMENTO_DESCRICAO, x.a.AGRUPAMENTO_ID })
                                            .Select(g => new V_GRAFICO
                                            {
                                                 _ID = g.Key.AGRUPAMENTO_ID,
                                                 _CAMPO = g.Key.AGRUPAMENTO_DESCRICAO,
                                                 _QUANTIDADE = (int)g.Sum(p => p.b.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA)
                                            }).ToList();
            }
            catch
            {
                // Returns null on any failure.
                return null;
            }
        }
        
        /// <summary>
        /// Sums pages per printer queue, keyed by queue name and id, for the project with strict
        /// date bounds. The result is unordered.
        /// </summary>
        public List<V_GRAFICO> obterBilhetagemFila(DateTime dtInicio, DateTime dtFim, int idprojeto)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();

                return db.BILHETAGEM_LOGICA.Where(b => b.PROJETO_ID == idprojeto &&
                                                        b.BILHETAGEM_LOGICA_DATA > dtInicio &&
                                                        b.BILHETAGEM_LOGICA_DATA < dtFim)
                                           .GroupBy(x => new { x.IMPRESSORA.FILA.FILA_NOME, x.IMPRESSORA.FILA.FILA_ID })
                                           .Select(g => new V_GRAFICO
                                           {
                                                _ID = g.Key.FILA_ID,
                                                _CAMPO = g.Key.FILA_NOME,
                                                _QUANTIDADE = (int)g.Sum(p => p.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA)
                                           }).ToList();
            }
            catch
            {
                // Returns null on any failure.
                return null;
            }
        }

        /// <summary>
        /// Sums pages per application, keyed by application name and id, for the project with
        /// strict date bounds. The result is unordered.
        /// </summary>
        public List<V_GRAFICO> obterBilhetagemAplicativo(DateTime dtInicio, DateTime dtFim, int idprojeto)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();

                return db.BILHETAGEM_LOGICA.Where(b => b.PROJETO_ID == idprojeto &&
                                                        b.BILHETAGEM_LOGICA_DATA > dtInicio &&
                                                        b.BILHETAGEM_LOGICA_DATA < dtFim)
                                           .GroupBy(x => new { NOME = x.APLICATIVO.APLICATIVO_NOME, x.APLICATIVO_ID })
                                           .Select(g => new V_GRAFICO
                                           {
                                                _ID = g.Key.APLICATIVO_ID,
                                                _CAMPO = g.Key.NOME,
                                                _QUANTIDADE = (int)g.Sum(p => p.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA)
                                           }).ToList();
            }
            catch
            {
                // Returns null on any failure.
                return null;
            }
        }

        
        
        /// <summary>
        /// metodo para retornar as bilhetagens lógicas julgando pela data.
        /// </summary>
        /// <param name="idProjeto">Id do projeto</param>
        /// <param name="Inicio">Período inicial</param>
        /// <param name="Fim">Período final</param>
        /// <returns></returns>
        public List<BILHETAGEM_LOGICA> obterBilhetagemHoje(int idProjeto, DateTime Inicio, DateTime Fim)
        {
            // Returns the project's full entities for whatever range is passed, not only the
            // current day. Both ends of the range are exclusive.
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();

                return db.BILHETAGEM_LOGICA.Where(b => b.PROJETO_ID == idProjeto &&
                                                       b.BILHETAGEM_LOGICA_DATA > Inicio &&
                                                       b.BILHETAGEM_LOGICA_DATA < Fim).ToList();
            }
            catch
            {
                // Returns null on any failure.
                return null;
            }
        }


        /// <summary>
        /// Sets the page count of one job and saves the change.
        /// </summary>
        public bool AtualizarBilhetagemLogica(long idBilhetagem, int qtde)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();

                // If no job has this id, nothing changes and the method still returns true.
                BILHETAGEM_LOGICA logica = db.BILHETAGEM_LOGICA.Where(b => b.BILHETAGEM_LOGICA_ID == idBilhetagem).FirstOrDefault();

                if(logica != null)
                {
                    // Convert.ToInt16 throws for values outside -32768..32767. For example, 40000
                    // is caught below and returns false without saving.
                    logica.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA = Convert.ToInt16(qtde);
                    db.SaveChanges();
                }

                // True means the row was updated or did not exist.
                return true;
            }
            catch
            {
                // Returns false on any failure, such as a conversion or save error.
                return false;
            }
        }
        
        /// <summary>
        /// metodo para apagar uma bilhetagem lógica.
        /// </summary>
        /// <param name="idBilhetagem"></param>
        /// <returns></returns>
        public bool ApagarBilhetagemLogica(long idBilhetagem)
        {
            // Deletes one job by id, using a separate context per call.
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();

                // A missing id skips the delete.
                BILHETAGEM_LOGICA logica = db.BILHETAGEM_LOGICA.Where(b => b.BILHETAGEM_LOGICA_ID == idBilhetagem).FirstOrDefault();

                if (logica != null)
                {
                    db.BILHETAGEM_LOGICA.Remove(logica);
                    db.SaveChanges();
                }

                // True means the row was removed or no row had that id.
                return true;
            }
            catch
            {
                // Returns false on any failure, such as a failed save.
                return false;
            }
        }

        /// <summary>
        /// As obterBilhetagemLogicaComMaquina, without the queue-approver restriction: every job
        /// that the filters select (a null filter or an empty Login selects all).
        /// </summary>
        public List<REL_LOGICO> obterBilhetagemLogica(int? idProjeto
                                                          , int? idAgrupamento
                                                          , int? idLocal
                                                          , int? idCentroCusto
                                                          , int? idTipo
                                                          , int? idTamanho
                                                          , DateTime? dtini
                                                          , DateTime? dtFim
                                                          , string Login
                                                          , int? idEquipamento
                                                          , int? idFila
                                                          , int? idContrato
                                                          , int? idAplicativo
                                                          , int idPerfil
                                                          , int idUsuario)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // Computed before the query, so a null or empty Login turns the login test into a
                // constant true and no substring match is applied.
                bool todosLogins = String.IsNullOrEmpty(Login);

                // The filters have the same meaning as in obterBilhetagemLogicaComMaquina: a null
                // id disables its test, dates are strict bounds, and the cost-centre filter
                // matches either the job's or the queue's cost centre. No Distinct is applied, and
                // there is no join to FILA_APROVACAO.
                var bilhetagem = (from b in db.BILHETAGEM_LOGICA
                                  where (idProjeto == null || b.PROJETO_ID == idProjeto)
                                         && (idCentroCusto == null || b.CENTRO_CUSTO_CLIENTE_ID == idCentroCusto || b.IMPRESSORA.FILA.CENTRO_CUSTO_CLIENTE_ID == idCentroCusto)
                                         && (idTipo == null || b.TIPO_IMPRESSAO_ID == idTipo)
                                         && (idAplicativo == null || b.APLICATIVO_ID == idAplicativo)
                                         && (idTamanho == null || b.TAMANHO_PAPEL_ID == idTamanho)
                                         && (dtini == null || b.BILHETAGEM_LOGICA_DATA > dtini)
                                         && (dtFim == null || b.BILHETAGEM_LOGICA_DATA < dtFim)
                                         && (todosLogins || b.USUARIO_BILHETAGEM.USUARIO_BILHEATEGM_LOGIN.Contains(Login))
                                         && (idEquipamento == null || b.IMPRESSORA.INVENTARIO.EQUIPAMENTO_ID == idEquipamento)
                                         && (idFila == null || b.IMPRESSORA.FILA_ID == idFila)
                                         && (idContrato == null || b.IMPRESSORA.FILA.TIPO_EQUIPAMENTO.CONTRATO_ID == idContrato)
                                         && (idAgrupamento == null || b.IMPRESSORA.FILA.LOCAL.AGRUPAMENTO_ID == idAgrupamento)
                                         && (idLocal == null || b.IMPRESSORA.FILA.LOCAL_ID == idLocal)
                                  select new REL_LOGICO
                                  {
                                      // A null page count is mapped to 0. As in the other report,
                                      // the queue's cost-centre name is preferred over the job's
                                      // own.
                                      FILA_NOME = b.IMPRESSORA.FILA.FILA_NOME,
                                      IMPRESSORA_ID = b.IMPRESSORA_ID,
                                      EQUIPAMENTO_DESCRICAO = b.IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO,
                                      CENTRO_CUSTO_CLIENTE_NOME = (b.IMPRESSORA.FILA.CENTRO_CUSTO_CLIENTE_ID != null ? b.IMPRESSORA.FILA.CENTRO_CUSTO_CLIENTE.CENTRO_CUSTO_CLIENTE_NOME : b.CENTRO_CUSTO_CLIENTE.CENTRO_CUSTO_CLIENTE_NOME),
                                      INVENTARIO_SERIAL = b.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL,
                                      TAMANHO_PAPEL_DESCRICAO = b.TAMANHO_PAPEL.TAMANHO_PAPEL_DESCRICAO,
                                      TIPO_IMPRESSAO_DESCRICAO = b.TIPO_IMPRESSAO.TIPO_IMPRESSAO_DESCRICAO,
                                      USUARIO_BILHEATEGM_LOGIN = b.USUARIO_BILHETAGEM.USUARIO_BILHEATEGM_LOGIN,
                                      BILHETAGEM_LOGICA_CUSTO = b.BILHETAGEM_LOGICA_CUSTO,
                                      BILHETAGEM_LOGICA_DATA = b.BILHETAGEM_LOGICA_DATA,
                                      BILHETAGEM_LOGICA_DOCUMENTO = b.BILHETAGEM_LOGICA_DOCUMENTO,
                                      BILHETAGEM_LOGICA_PAGINAS_IMPRESSA = b.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA ?? 0,
                                      BILHETAGEM_LOGICA_QUALIDADE = b.BILHETAGEM_LOGICA_QUALIDADE,
                                      IP_IMPRESSORA = b.IMPRESSORA.IMPRESSORA_IP,
                                      BILHETAGEM_LOGICA_IP_ORIGEM = b.BILHETAGEM_LOGICA_IP_ORIGEM,
                                      BILHETAGEM_LOGICA_MACHINE_NAME = b.BILHETAGEM_LOGICA_MACHINE_NAME,
                                      APLICATIVO = b.APLICATIVO.APLICATIVO_NOME
                                  }).OrderByDescending(p => p.BILHETAGEM_LOGICA_DATA).ToList();

                // The list is already ordered by date, newest first, from the database query.
                return bilhetagem;
            }
            catch (Exception)
            {
                // Returns null on any failure.
                return null;
            }
        }
    }
}
