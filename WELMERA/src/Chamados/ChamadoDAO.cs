/*
 * Reads and writes service tickets (CHAMADO) and the rows tied to them, namely attachments,
 * history entries, first-response records and justifications, and builds report and chart rows
 * from them through the LORNEVIKEntities context. Each method creates its own context, or
 * delegates to one that does, runs its query or change and returns, so no tracked state carries
 * from one call to the next; the only field is TextoLog. Exceptions are caught and turned into
 * plain results: null for most reads, false for methods that return bool, and 0 for those that
 * return an id. A few list methods also pass the exception message out through erro. The filtered
 * report lists go from obterListaChamados and obterListaChamadosView through listarRelChamados,
 * which projects the query that filtrarListaChamados builds over VW_REL_CHAMADOS. Status ids such
 * as 4, 6 and 8 recur as fixed filters across the methods.
 */
using BraraDor;
using System;
using System.Collections.Generic;
using System.Linq;
using WELMERA;
using System.Data.Entity;


namespace WELMERA.Chamados
{
    /// <summary>
    /// Keeps no database context between calls: each method builds its own LORNEVIKEntities and
    /// does not hold it past its return, so an entity returned by one method is not tracked by the
    /// context of the next. That is why the update methods reload a row by id and copy values onto
    /// it instead of saving the object they were handed.
    /// </summary>
    public class ChamadoDAO
    {
        /// <summary>
        /// This is cleared on insert but is never set to anything else in this class.
        /// </summary>
        public String TextoLog;
        /// <summary>
        /// Adds objChamado in a fresh context and returns the CHAMADO_ID it carries after
        /// SaveChanges, so a caller reads the new id either from the return value or from the same
        /// object it passed in.
        /// </summary>
        public int inserirChamado(CHAMADO objChamado, int idUsuario)
        {
            try
            {
                TextoLog = String.Empty;
                LORNEVIKEntities db = new LORNEVIKEntities();
                // Add hands back the instance it was given, so chamado and objChamado are the same
                // object and the caller's object also holds the id after the save.
                var chamado = db.CHAMADOes.Add(objChamado);

                // On failure this returns 0, and the exception text is not kept. Callers must
                // treat 0 as "not created".
                db.SaveChanges();
                return chamado.CHAMADO_ID;
            }
            catch (Exception ex)
            {
                String erro = ex.Message;
                return 0;
                //ignorar
            }

        }

        /// <summary>
        /// Looks a ticket up by primary key without testing CHAMADO_ATIVO, so unlike the key-based
        /// overload it also returns deactivated tickets. An unknown id and a failed query both give
        /// null, and callers cannot tell them apart.
        /// </summary>
        public CHAMADO obterChamado(int idChamado)
        {
            try
            {
                
                LORNEVIKEntities db = new LORNEVIKEntities();
                var chamado = db.CHAMADOes.Where(c => c.CHAMADO_ID == idChamado).FirstOrDefault();
                return chamado;
            }
            catch 
            {
                
                return null;
                //ignorar
            }
        }

        //obter chamado aberto ou pendente
        public CHAMADO obterChamado(int idTipochamado, String serial)
        {
            // Serial is compared as given, with no ToUpper or Trim, unlike
            // obterListaChamados(String, int?). The match goes through the ticket's INVENTARIO, so
            // a ticket without an inventory item cannot match a non-null serial, and CHAMADO_ATIVO
            // is not tested here.
            try
            {

                LORNEVIKEntities db = new LORNEVIKEntities();
                // Returns the first unfinished ticket of this type for the serial. The order is
                // not fixed when more than one matches.
                var chamado = (from c in db.CHAMADOes
                               where c.TIPO_CHAMADO_ID == idTipochamado
                               && c.INVENTARIO.INVENTARIO_SERIAL == serial
                               && c.CHAMADO_FINALIZADO == false
                               select c).FirstOrDefault();
                return chamado;
            }
            catch
            {

                return null;
                //ignorar
            }
        }

        /// <summary>
        /// Finds an active ticket by its CHAMADO_CHAVE Guid. A null strChave also throws in the
        /// Guid constructor, inside the try, and so returns null as well.
        /// </summary>
        public CHAMADO obterChamado(String strChave)
        {
            try
            {
                Guid chave = new Guid(strChave);
                LORNEVIKEntities db = new LORNEVIKEntities();
                // A strChave that is not a valid Guid throws in the constructor and yields null,
                // the same result as no match. Deactivated tickets are never returned.
                var chamado = db.CHAMADOes.Where(c => c.CHAMADO_CHAVE == chave 
                && c.CHAMADO_ATIVO == true).FirstOrDefault();
                
                return chamado;
            }
            catch
            {

                return null;
                //ignorar
            }
        }

        /// <summary>
        /// Soft delete: the row stays and only CHAMADO_ATIVO becomes false. The key lookup and
        /// every report list that tests CHAMADO_ATIVO then skip the ticket, while obterChamado(int)
        /// and the other lists that do not test the flag still return it.
        /// </summary>
        public Boolean desativarChamado(int idChamado, int idUsuario)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                var chamado = db.CHAMADOes.Where(c => c.CHAMADO_ID == idChamado).FirstOrDefault();

                // An unknown id still saves and returns true, so the result does not confirm that
                // a ticket was changed.
                if (chamado != null)
                {
                    chamado.CHAMADO_ATIVO = false;
                }

                // With an unknown id no change is pending, so this save writes nothing.
                db.SaveChanges();
                return true;
            }
            catch
            {
                return false;
                //ignorar
            }
        }

        /// <summary>
        /// idfila null lists the serial's tickets in every queue; a value keeps only tickets whose
        /// FILA_ID equals it. For example, a Serial of " ab1 " matches a stored serial of "AB1 ".
        /// </summary>
        public List<CHAMADO> obterListaChamados(String Serial, int? idfila)
        {
            try
            {

                LORNEVIKEntities db = new LORNEVIKEntities();
                // Serial matching ignores case and surrounding spaces. A null Serial throws when
                // the query runs, and the method then returns null.
                var chamado = (from c in db.CHAMADOes
                               where c.INVENTARIO.INVENTARIO_SERIAL.ToUpper().Trim() == Serial.ToUpper().Trim()
                               && (idfila == null || c.FILA_ID == idfila)
                               select c).ToList();

                return chamado;
            }
            catch
            {
                return null;
                //ignorar
            }
        }

        /// <summary>
        /// Lists one queue's tickets opened inside the window. With dtInicio at midnight, a ticket
        /// opened at exactly that instant is left out, so a caller wanting it must pass a moment
        /// just before.
        /// </summary>
        public List<CHAMADO> obterListaChamados(int idfila, DateTime dtInicio, DateTime dtfim)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // Both dates are exclusive bounds on the opening date.
                var chamado = (from c in db.CHAMADOes
                               where c.FILA_ID == idfila
                               && c.CHAMADO_DATA_ABERTURA > dtInicio
                               && c.CHAMADO_DATA_ABERTURA < dtfim
                               select c)
                                   .ToList();
                return chamado;
            }
            catch
            {
                return null;
                //ignorar
            }
        }

        /// <summary>
        /// Returns whole CHAMADO entities; obterListaChamadosTecnico applies the same three
        /// excluded statuses but requires a technician and returns CHAMADO_WEB rows instead.
        /// </summary>
        public List<CHAMADO> obterListaChamadosPendentes(int? idAtendente)
        {
            try
            {

                LORNEVIKEntities db = new LORNEVIKEntities();
                // Pending means any status except 4, 6 and 8. A null idAtendente returns pending
                // tickets for all technicians.
                var chamado = db.CHAMADOes.Where(p => (idAtendente == null || p.USUARIO_ATENDENTE_ID == idAtendente)
                    && (p.CHAMADO_STATUS_ID != 4 && p.CHAMADO_STATUS_ID != 6 && p.CHAMADO_STATUS_ID != 8)
                    ).ToList();
                return chamado;
            }
            catch
            {
                return null;
                //ignorar
            }
        }

        /// <summary>
        /// Returns tickets in exactly one status; idProjeto null means every project. Deactivated
        /// tickets are included, since CHAMADO_ATIVO is not tested.
        /// </summary>
        public List<CHAMADO> obterListaChamadosStatus(int?idProjeto, int idStatus)
        {
            try
            {
                
                LORNEVIKEntities db = new LORNEVIKEntities();
                var chamado = db.CHAMADOes.Where(p => (idProjeto == null || idProjeto == p.PROJETO_ID)
                    && p.CHAMADO_STATUS_ID == idStatus
                    ).ToList();

                return chamado;
            }
            catch
            {
                return null;
                //ignorar
            }
        }

        /// <summary>
        /// Counts tickets per status for one project and fits each group into CHAMADO_EQUIPAMENTO:
        /// EQUIPAMENTO holds the status description, QTDE_CHAMADOS the count and QTDE_MAQUINAS the
        /// status id, not a machine count. For example, three tickets in status 2 give one row with
        /// QTDE_CHAMADOS 3 and QTDE_MAQUINAS 2. Keying on both description and id keeps two
        /// statuses with the same description apart.
        /// </summary>
        public List<CHAMADO_EQUIPAMENTO> obterListaChamadosStatus(int idProjeto)
        {
            try
            {

                LORNEVIKEntities db = new LORNEVIKEntities();
                // idProjeto is a plain int, so this null test is never true and every result is
                // filtered by project. Status 8 is left out of these counts.
                var chamado = db.CHAMADOes.Where(p => ((int?)idProjeto == null || idProjeto == p.PROJETO_ID)
                    && p.CHAMADO_STATUS_ID != 8
                    ).GroupBy(c => new { c.CHAMADO_STATUS.CHAMADO_STATUS_DESCRICAO, c.CHAMADO_STATUS_ID }, c => new { c.CHAMADO_ID })
                    .Select(g => new CHAMADO_EQUIPAMENTO
                    {
                        EQUIPAMENTO = g.Key.CHAMADO_STATUS_DESCRICAO,
                        QTDE_CHAMADOS = g.Count(),
                        QTDE_MAQUINAS = g.Key.CHAMADO_STATUS_ID

                    })
                    .ToList();

                return chamado;
            }
            catch
            {
                return null;
                //ignorar
            }
        }

        /// <summary>
        /// idAtendente is required here; there is no all-technicians option as in
        /// obterListaChamadosPendentes.
        /// </summary>
        public List<CHAMADO> obterListaChamadosPendentesEmAtendimento(int idAtendente)
        {
            try
            {

                LORNEVIKEntities db = new LORNEVIKEntities();
                // Only statuses 2 and 7 count as in progress for a technician.
                var chamado = db.CHAMADOes.Where(p => p.USUARIO_ATENDENTE_ID == idAtendente
                    && (p.CHAMADO_STATUS_ID == 2 || p.CHAMADO_STATUS_ID == 7)
                    ).ToList();
                return chamado;
            }
            catch
            {
                return null;
                //ignorar
            }
        }

        /// <summary>
        /// Returns every ticket type, unfiltered and in no fixed order.
        /// </summary>
        public List<TIPO_CHAMADO> obterListaTipoChamados()
        {
            try
            {

                LORNEVIKEntities db = new LORNEVIKEntities();
                var tipoChamado = db.TIPO_CHAMADO.Select(p => p).ToList();
                return tipoChamado;
            }
            catch
            {
                return null;
                //ignorar
            }
        }

        /// <summary>
        /// The passed chamado supplies only its CHAMADO_ID for the lookup and the values to copy;
        /// it is never attached to this context, so it can come from a form or from another
        /// context.
        /// </summary>
        public bool AtualizarChamado(CHAMADO chamado, int idUsuario)
        {
            try
            {

                LORNEVIKEntities db = new LORNEVIKEntities();
                var objChamado = db.CHAMADOes.Where(c => c.CHAMADO_ID == chamado.CHAMADO_ID).FirstOrDefault();

                // Every listed field is overwritten, including with null values from the input.
                // Fields not listed here, such as CHAMADO_ATIVO, are left as they are. An unknown
                // id still returns true.
                if (objChamado != null)
                {
                    objChamado.CHAMADO_CANCELADO = chamado.CHAMADO_CANCELADO;
                    objChamado.CHAMADO_DATA_ABERTURA = chamado.CHAMADO_DATA_ABERTURA;
                    objChamado.CHAMADO_DATA_CHAMADO = chamado.CHAMADO_DATA_CHAMADO;
                    objChamado.CHAMADO_DESCRICAO = chamado.CHAMADO_DESCRICAO;
                    objChamado.CHAMADO_EMAIL_ACOMPANHAMENTO = chamado.CHAMADO_EMAIL_ACOMPANHAMENTO;
                    objChamado.CHAMADO_FINALIZADO = chamado.CHAMADO_FINALIZADO;
                    objChamado.CHAMADO_ASSUNTO = chamado.CHAMADO_ASSUNTO;
                    objChamado.CHAMADO_SOLUCAO = chamado.CHAMADO_SOLUCAO;
                    // Changing status here adds no CHAMADO_HISTORICO entry; callers that need one
                    // call inserirChamadoHistorico separately.
                    objChamado.CHAMADO_STATUS_ID = chamado.CHAMADO_STATUS_ID;
                    objChamado.GRUPO_ATENDIMENTO_ID = chamado.GRUPO_ATENDIMENTO_ID;
                    objChamado.INVENTARIO_ID = chamado.INVENTARIO_ID;
                    objChamado.SLA_ID = chamado.SLA_ID;
                    objChamado.TIPO_CHAMADO_ID = chamado.TIPO_CHAMADO_ID;
                    // A null attendant on the input clears the assignment, the same effect
                    // RetirarAtendente has on all of a technician's open tickets.
                    objChamado.USUARIO_ATENDENTE_ID = chamado.USUARIO_ATENDENTE_ID;
                    objChamado.CHAMADO_DATA_SOLUCAO = chamado.CHAMADO_DATA_SOLUCAO;
                    objChamado.CHAMADO_EQUIPAMENTO_PARADO = chamado.CHAMADO_EQUIPAMENTO_PARADO;
                    objChamado.CHAMADO_TEMPO_EFETIVO_ATENDIMENTO = chamado.CHAMADO_TEMPO_EFETIVO_ATENDIMENTO;
                    objChamado.CHAMADO_PRIMEIRO_ATENDIMENTO = chamado.CHAMADO_PRIMEIRO_ATENDIMENTO;
                    objChamado.CHAMADO_ITERACAO = chamado.CHAMADO_ITERACAO;
                    objChamado.CHAMADO_PESQUISA_NOTA = chamado.CHAMADO_PESQUISA_NOTA;
                    objChamado.CHAMADO_PESQUISA_OBSERVACAO = chamado.CHAMADO_PESQUISA_OBSERVACAO;
                    objChamado.CHAMADO_NUMERO_CLIENTE = chamado.CHAMADO_NUMERO_CLIENTE;
                    objChamado.CHAMADO_CONTADOR_GERAL = chamado.CHAMADO_CONTADOR_GERAL;
                    objChamado.CHAMADO_VALOR_CHAMADO = chamado.CHAMADO_VALOR_CHAMADO;
                    // FILA_ID, PROJETO_ID, LOCAL_ID, CHAMADO_CHAVE and the SLA fields written by
                    // atualizaTempo are also outside this list, so an update keeps their stored
                    // values.
                    objChamado.CHAMADO_VALOR_DESLOCAMENTO = chamado.CHAMADO_VALOR_DESLOCAMENTO;
                }

                db.SaveChanges();
                return true;
            }
            catch
            {
                return false;
                //ignorar
            }
        }

        /// <summary>
        /// Changes only USUARIO_ATENDENTE_ID and leaves every other field as stored. Because
        /// idTecnico is a plain int it cannot clear the assignment; RetirarAtendente, or
        /// AtualizarChamado with a null attendant, does that.
        /// </summary>
        public bool AtualizarTecnicoChamado(int idChamado, int idTecnico)
        {
            try
            {

                LORNEVIKEntities db = new LORNEVIKEntities();
                var chamado = db.CHAMADOes.Where(c => c.CHAMADO_ID == idChamado).FirstOrDefault();

                // An unknown id is ignored and still returns true.
                if (chamado != null)
                {
                     chamado.USUARIO_ATENDENTE_ID = idTecnico;
                }
                db.SaveChanges();
                return true;
            }
            catch
            {
                return false;
                //ignorar
            }
        }

        public List<REL_CHAMADOS> ObterEquipamentosParados()
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // The inner join on the attendant drops tickets with no attendant assigned.
                // Stopped equipment tickets in status 6 are left out.
                var objChamado = from c in db.CHAMADOes
                                 join ate in db.USUARIOs on c.USUARIO_ATENDENTE_ID equals ate.USUARIO_ID
                                 where c.CHAMADO_EQUIPAMENTO_PARADO == true
                                 && c.CHAMADO_STATUS_ID != 6
                                 select new REL_CHAMADOS
                                 {
                                     // TECNICO comes from the joined attendant, while
                                     // USUARIO_LOGIN comes from the ticket's own USUARIO
                                     // navigation, so the two can name different users.
                                     CHAMADO_ID = c.CHAMADO_ID,
                                     CHAMADO_DATA_CHAMADO = c.CHAMADO_DATA_CHAMADO,
                                     CHAMADO_DATA_SOLUCAO = c.CHAMADO_DATA_SOLUCAO,
                                     CHAMADO_DESCRICAO = c.CHAMADO_DESCRICAO,
                                     CHAMADO_STATUS_DESCRICAO = c.CHAMADO_STATUS.CHAMADO_STATUS_DESCRICAO,
                                     GRUPO_ATENDIMENTO_DESCRICAO = c.GRUPO_ATENDIMENTO.GRUPO_ATENDIMENTO_DESCRICAO,
                                     INVENTARIO_SERIAL = c.INVENTARIO.INVENTARIO_SERIAL,
                                     SLA_ID = c.SLA_ID,
                                     TECNICO = ate.USUARIO_NOME,
                                     USUARIO_LOGIN = c.USUARIO.USUARIO_LOGIN,
                                     CHAMADO_SOLUCAO = c.CHAMADO_SOLUCAO
                                 };

                // The query runs only here at ToList, inside the try, so a database error at this
                // point also becomes null.
                return objChamado.ToList();
            }
            catch
            {
                return null;
                //ignorar
            }
        }

        /// <summary>
        /// Saves the attachment as given. This method makes no check of its own that the ticket
        /// exists or that the file name is new for that ticket, which matters because
        /// obterChamadosAnexo(int, String) returns only one match per name.
        /// </summary>
        public bool inserirChamadoAnexo(CHAMADO_ANEXO anexo)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                var conteudo = db.CHAMADO_ANEXO.Add(anexo);
                db.SaveChanges();
                return true;
            }
            catch (Exception)
            {
                return false;
                //ignorar
            }
        }

        /// <summary>
        /// An unknown ticket gives an empty list, while null means the query failed. The order of
        /// attachments is not fixed.
        /// </summary>
        public List<CHAMADO_ANEXO> obterListaAnexos(int idChamado)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                var listaAnexo = db.CHAMADO_ANEXO.Where(c => c.CHAMADO_ID == idChamado).Select(c => c).ToList();
                return listaAnexo;
            }
            catch
            {
                return null;
                //ignorar
            }
        }

        /// <summary>
        /// Matches the ticket and the exact file name; when several attachments of a ticket share a
        /// name, one is returned and which one is not fixed.
        /// </summary>
        public CHAMADO_ANEXO obterChamadosAnexo(int idChamado, String filename)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();

                var objAnexo = db.CHAMADO_ANEXO.Where(c => c.CHAMADO_ID == idChamado  && c.CHAMADO_ANEXO_FILE_NAME == filename)
                    .FirstOrDefault<CHAMADO_ANEXO>();
                return objAnexo;
            }
            catch
            {
                return null;
                //ignorar
            }
        }

        /// <summary>
        /// Finds an attachment by its own id, whatever ticket it belongs to.
        /// </summary>
        public CHAMADO_ANEXO obterChamadosAnexo(int idChamadoAnexo)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();

                var objAnexo = db.CHAMADO_ANEXO.Where(c => c.CHAMADO_ANEXO_ID == idChamadoAnexo)
                    .FirstOrDefault<CHAMADO_ANEXO>();
                return objAnexo;
            }
            catch
            {
                return null;
                //ignorar
            }
        }

        /// <summary>
        /// Deletes by id only: the passed object supplies CHAMADO_ANEXO_ID, and the row is reloaded
        /// here because Remove needs an entity tracked by the same context that saves.
        /// </summary>
        public Boolean ApagarChamadoAnexo(CHAMADO_ANEXO anexo)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                var objAnexo = db.CHAMADO_ANEXO.Where(c => c.CHAMADO_ANEXO_ID == anexo.CHAMADO_ANEXO_ID).FirstOrDefault();
                if (objAnexo != null)
                {
                    db.CHAMADO_ANEXO.Remove(objAnexo);
                    db.SaveChanges();
                }
                // A row that is already gone skips the save and still returns true, so true means
                // the row is absent afterwards, not that this call removed it.
                return true;
            }
            catch
            {
                return false;
                  //ignorar
            }
        }

        //Histórico Chamado
        //Histórico
        public bool inserirChamadoHistorico(CHAMADO_HISTORICO hist)
        {
            try
            {
                // The caller must set CHAMADO_HISTORICO_DATA, because obterListaHistorico,
                // obterUltimoHistorico and obterChamadoHistorico all order entries by it.
                LORNEVIKEntities db = new LORNEVIKEntities();
                var conteudo = db.CHAMADO_HISTORICO.Add(hist);
                db.SaveChanges();
                return true;
            }
            catch
            {
                return false;
                //ignorar
            }
        }

        //Todo Histórico do chamado
        public List<CHAMADO_HISTORICO> obterListaHistorico(int idChamado)
        {
            // Oldest first; obterChamadoHistorico returns the same entries newest first as web
            // rows.
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                var listaHistorico = db.CHAMADO_HISTORICO.Where(c => c.CHAMADO_ID == idChamado)
                    .OrderBy(p => p.CHAMADO_HISTORICO_DATA)
                    .Select(c => c).ToList();
                return listaHistorico;
            }
            catch
            {
                return null;
                //ignorar
            }
        }

        /// <summary>
        /// No history and a failed query both give null.
        /// </summary>
        public CHAMADO_HISTORICO obterUltimoHistorico(int idChamado)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // Newest by CHAMADO_HISTORICO_DATA. When two entries share the same timestamp,
                // which one is returned is not fixed.
                var objChamado = db.CHAMADO_HISTORICO.Where(c => c.CHAMADO_ID == idChamado)
                    .OrderByDescending(p => p.CHAMADO_HISTORICO_DATA)
                    .Take(1).FirstOrDefault();

                return objChamado;
            }
            catch
            {
                return null;
                //ignorar
            }
        }
        /// <summary>
        /// This compares CHAMADO_HISTORICO_OBSERVACAO, not the CHAMADO_HISTORICO_DESCRICAO that
        /// obterChamadoHistorico and obterListaUltimoHistorico show, so an entry can match here
        /// while showing different text there.
        /// </summary>
        public CHAMADO_HISTORICO obterUltimoHistoricoAtendimento(int idChamado)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // Matches on an exact history text, so a change to that wording elsewhere stops
                // this from finding the record. It returns null when no such entry exists.
                var objChamado = db.CHAMADO_HISTORICO.Where(c => c.CHAMADO_ID == idChamado
                    && c.CHAMADO_HISTORICO_OBSERVACAO == "Iniciado atendimento efetivo")
                    .OrderByDescending(p => p.CHAMADO_HISTORICO_DATA)
                    .Take(1).FirstOrDefault();

                return objChamado;
            }
            catch
            {
                return null;
                //ignorar
            }
        }
        /// <summary>
        /// Per service group, QTDE_MAQUINAS counts tickets in status 6 and QTDE_CHAMADOS tickets in
        /// any other status. For example, a group with five tickets, two of them in status 6, gives
        /// QTDE_MAQUINAS 2 and QTDE_CHAMADOS 3. No project, active or date filter applies.
        /// </summary>
        public List<CHAMADO_EQUIPAMENTO> obterListaChamadoGrupo()
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // Groups by service group description only. Tickets with no group fall into a
                // single row whose key is null.
                var chamado = db.CHAMADOes.GroupBy(c => new { c.GRUPO_ATENDIMENTO.GRUPO_ATENDIMENTO_DESCRICAO }, c => new { c.CHAMADO_STATUS_ID })
                    .Select(g => new CHAMADO_EQUIPAMENTO
                    {
                        EQUIPAMENTO = g.Key.GRUPO_ATENDIMENTO_DESCRICAO,

                        QTDE_MAQUINAS = g.Count(p => p.CHAMADO_STATUS_ID == 6),

                        QTDE_CHAMADOS = g.Count(p => p.CHAMADO_STATUS_ID != 6)
                    }).ToList();

                return chamado;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// erro is empty on success and carries the exception message on failure, so a caller can
        /// tell an empty list from a failed query, which most other list methods here do not allow.
        /// </summary>
        public List<CHAMADO> obterListaChamadosFinaliza(out String erro)
        {
            try
            {
                
                // Assigned before any work, since an out parameter must be set on the success
                // path; the catch sets it again with the message.
                erro = "";
                // The three-day window is measured from DateTime.Now, so the result depends on the
                // server clock and time zone.
                DateTime dt = DateTime.Now.AddDays(-3);

                LORNEVIKEntities db = new LORNEVIKEntities();
                // Picks status 4 tickets solved more than three days ago, measured from local
                // server time. A null solution date fails the comparison, so those tickets are
                // never picked.
                var chamado = db.CHAMADOes.Where(p => p.CHAMADO_STATUS_ID == 4
                    && p.CHAMADO_DATA_SOLUCAO < dt
                    ).ToList();
                return chamado;
            }
            catch(Exception ex)
            {
                erro = ex.Message;
                return null;
                //ignorar
            }
        }


        /// <summary>
        /// Builds CHAMADO_WEB rows for one technician. Equipment comes from the inventory item when
        /// INVENTARIO_ID is set and otherwise from TIPO_EQUIPAMENTO. Location fields come from the
        /// queue's LOCAL when FILA_ID is set and otherwise from the ticket's own LOCAL; only the
        /// queue branch prefixes LOCAL_NOME with LOCAL_TIPO, so type "A" and name "B" show as "A -
        /// B" there and as "B" otherwise.
        /// </summary>
        public List<CHAMADO_WEB> obterListaChamadosTecnico(int idUsuario)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // Lists a technician's tickets excluding statuses 4, 6 and 8.
                var cbt = db.CHAMADOes.Where(c => c.CHAMADO_STATUS_ID != 6
                    && c.CHAMADO_STATUS_ID != 8
                    && c.CHAMADO_STATUS_ID != 4
                    && c.USUARIO_ATENDENTE_ID == idUsuario)
                    .Select(c => new CHAMADO_WEB
                    {
                        EQUIPAMENTO = (c.INVENTARIO_ID != null) ? c.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO : c.TIPO_EQUIPAMENTO.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO,
                        EQUIPAMENTO_ID = (c.INVENTARIO_ID != null) ? c.INVENTARIO.EQUIPAMENTO_ID : c.TIPO_EQUIPAMENTO.EQUIPAMENTO_ID,
                        LOCAL_NOME = (c.FILA_ID != null) ? c.FILA.LOCAL.LOCAL_TIPO + " - " + c.FILA.LOCAL.LOCAL_NOME : c.LOCAL.LOCAL_NOME,
                        LOCAL_ENDERECO = (c.FILA_ID != null) ? c.FILA.LOCAL.LOCAL_ENDERECO : c.LOCAL.LOCAL_ENDERECO,
                        LOCAL_NUMERO = (c.FILA_ID != null) ? c.FILA.LOCAL.LOCAL_NUMERO : c.LOCAL.LOCAL_NUMERO,
                        LOCAL_COMPLEMENTO = (c.FILA_ID != null) ? c.FILA.LOCAL.LOCAL_COMPLEMENTO : c.LOCAL.LOCAL_COMPLEMENTO,
                        LOCAL_BAIRRO = (c.FILA_ID != null) ? c.FILA.LOCAL.LOCAL_BAIRRO : c.LOCAL.LOCAL_BAIRRO,
                        LOCAL_CIDADE = (c.FILA_ID != null) ? c.FILA.LOCAL.CIDADE.CIDADE_NOME : c.LOCAL.CIDADE.CIDADE_NOME,
                        LOCAL_ID = (c.FILA_ID != null) ? c.FILA.LOCAL_ID : c.LOCAL.LOCAL_ID,
                        LOCAL_RESPONSAVEL = (c.FILA_ID != null) ? c.FILA.LOCAL.LOCAL_RESPONSAVEL : c.LOCAL.LOCAL_RESPONSAVEL,
                        LOCAL_REFERENCIA = (c.FILA_ID != null) ? c.FILA.LOCAL.LOCAL_REFERENCIA : c.LOCAL.LOCAL_REFERENCIA,
                        LOCAL_TELEFONE = (c.FILA_ID != null) ? c.FILA.LOCAL.LOCAL_TELEFONE : c.LOCAL.LOCAL_TELEFONE,
                        CHAMADO_DATA_ABERTURA = c.CHAMADO_DATA_ABERTURA,
                        CHAMADO_DESCRICAO = (c.TIPO_EQUIPAMENTO_ID == null) ? c.CHAMADO_DESCRICAO : c.TIPO_EQUIPAMENTO.CONTRATO.CONTRATO_NUMERO + " - " + c.CHAMADO_DESCRICAO,
                        CHAMADO_ID = c.CHAMADO_ID,
                        CHAMADO_ITERACAO = c.CHAMADO_ITERACAO,
                        STATUS_CHAMADO = c.CHAMADO_STATUS.CHAMADO_STATUS_DESCRICAO,
                        STATUS_CHAMADO_ID = c.CHAMADO_STATUS_ID,
                        SOLICITANTE = c.USUARIO.USUARIO_NOME,
                        EQUIPAMENTO_GARANTIA = false,
                        EQUIPAMENTO_SEM_COMUNICACAO = true,
                        PROJETO = c.PROJETO.PROJETO_NOME,
                        IMPRESSORA_SERIAL = (c.INVENTARIO == null) ? "" : c.INVENTARIO.INVENTARIO_SERIAL
                    }).ToList();
                // CHAMADO_DESCRICAO gains the contract number and " - " in front when
                // TIPO_EQUIPAMENTO_ID is set. EQUIPAMENTO_GARANTIA is always false,
                // EQUIPAMENTO_SEM_COMUNICACAO always true, and IMPRESSORA_SERIAL is an empty
                // string when there is no inventory item.
                return cbt;
            }
            catch
            {
                return null;
                //ignorar
            }
        }

        /// <summary>
        /// Newest first; CHAMADO_ID is filled from the argument and TECNICO is the name of the
        /// USUARIO linked to each entry. An unknown ticket gives an empty list.
        /// </summary>
        public List<CHAMADO_HISTORICO_WEB> obterChamadoHistorico(int idChamado)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                var lst = db.CHAMADO_HISTORICO.Where(c => c.CHAMADO_ID == idChamado).Select(c =>
                    new CHAMADO_HISTORICO_WEB
                    {
                        CHAMADO_HISTORICO_DATA = c.CHAMADO_HISTORICO_DATA,
                        CHAMADO_HISTORICO_DESCRICAO = c.CHAMADO_HISTORICO_DESCRICAO,
                        CHAMADO_ID = idChamado,
                        TECNICO = c.USUARIO.USUARIO_NOME
                    }).OrderByDescending(p=>p.CHAMADO_HISTORICO_DATA).ToList();
                return lst;
            }
            catch (Exception)
            {
                return null;
                //ignorar
            }
        }

        /// <summary>
        /// idTecnico null reports every attendant, and both date bounds are exclusive.
        /// CHAMADO_DATA_ULT_ATENDIMENTO holds the solution date and CHAMADO_HISTORICO_DESCRICAO
        /// holds the ticket's CHAMADO_SOLUCAO text, not a history entry.
        /// </summary>
        public List<ATENDIMENTO_TECNICO> obterAtendimentoTecnico(DateTime dtInicio, DateTime dtFim, int? idTecnico)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // The inner join drops tickets with no attendant. The date filter is on
                // CHAMADO_DATA_CHAMADO, but the output's CHAMADO_DATA_CHAMADO holds the opening
                // date.
                var objChamado = from ch in db.CHAMADOes
                                 join tec in db.USUARIOs on ch.USUARIO_ATENDENTE_ID equals tec.USUARIO_ID
                                 where ch.CHAMADO_DATA_CHAMADO > dtInicio
                                    && ch.CHAMADO_DATA_CHAMADO < dtFim
                                    && (ch.USUARIO_ATENDENTE_ID == idTecnico || idTecnico == null)
                                 select new ATENDIMENTO_TECNICO
                                 {
                                     // LOCAL_NOME is read only through the queue, with no fallback
                                     // to the ticket's own LOCAL as obterListaChamadosTecnico has.
                                     CHAMADO_ID = ch.CHAMADO_ID,
                                     TECNICO = tec.USUARIO_NOME,
                                     LOCAL_NOME = ch.FILA.LOCAL.LOCAL_NOME,
                                     CHAMADO_DATA_ULT_ATENDIMENTO = ch.CHAMADO_DATA_SOLUCAO,
                                     CHAMADO_DATA_CHAMADO = ch.CHAMADO_DATA_ABERTURA,
                                     CHAMADO_DESCRICAO = ch.CHAMADO_DESCRICAO,
                                     EQUIPAMENTO_DESCRICAO = ch.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO,
                                     INVENTARIO_SERIAL = ch.INVENTARIO.INVENTARIO_SERIAL,
                                     CHAMADO_HISTORICO_DESCRICAO = ch.CHAMADO_SOLUCAO,
                                     CHAMADO_VALOR_CHAMADO = ch.CHAMADO_VALOR_CHAMADO,
                                     CHAMADO_VALOR_DESLOCAMENTO = ch.CHAMADO_VALOR_DESLOCAMENTO
                                 };

                // Sorted by solution date. Where that date is null, those rows sort by the
                // database's null ordering.
                return objChamado.OrderBy(p=>p.CHAMADO_DATA_ULT_ATENDIMENTO).ToList();
            }
            catch
            {
                return null;
                //ignorar
            }

        }

        /// <summary>
        /// idUsuario null checks every requester; a value limits the check to tickets that user
        /// opened. Deactivated tickets still count. If tickets 10 and 12 both match and come back
        /// in that order, the result is 10.
        /// </summary>
        public int  ExisteChamadoAberto(int idInventario, int? idUsuario)
        {
            // This cutoff is not used by the query below.
            DateTime dtAceito = DateTime.Now.AddDays(-3);
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // An inventory item counts as having an open ticket unless the ticket is in status
                // 6 or 8 or its status description is "RMA". When idUsuario is null, tickets from
                // any requester count.
                var ch = db.CHAMADOes.Where(c => c.INVENTARIO_ID == idInventario
                 && (idUsuario == null || c.USUARIO_ID == idUsuario)
                && c.CHAMADO_STATUS_ID != 6
                && c.CHAMADO_STATUS_ID != 8
                && c.CHAMADO_STATUS.CHAMADO_STATUS_DESCRICAO != "RMA"
                ).ToList();
                // Returns the id of the first match in database order, or 0 when none is found. A
                // failure also returns 0, so callers cannot tell "none found" from an error.
                if (ch.Count > 0)
                    return ch.ElementAt(0).CHAMADO_ID;
                else
                    return 0;
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// idProjeto null means every project, and both bounds on the opening date are exclusive.
        /// Deactivated tickets are not filtered out.
        /// </summary>
        public List<CHAMADO> obterListaChamados(int? idProjeto, DateTime dtInicio, DateTime dtFim, bool? bSoFechados)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();

                // true limits the list to statuses 4 and 6; false or null returns every status
                // except 8.
                if (bSoFechados == true)
                {
                    var ch = db.CHAMADOes.Where(c => c.CHAMADO_STATUS_ID != 8
                    && (c.CHAMADO_STATUS_ID == 4 || c.CHAMADO_STATUS_ID == 6)
                    && (idProjeto == c.PROJETO_ID || idProjeto == null)
                    && (c.CHAMADO_DATA_ABERTURA < dtFim && c.CHAMADO_DATA_ABERTURA > dtInicio)
                    ).ToList();
                    return ch;                    
                }
                else
                {
                    var ch = db.CHAMADOes.Where(c => c.CHAMADO_STATUS_ID != 8
                    && (idProjeto == c.PROJETO_ID || idProjeto == null)
                    && (c.CHAMADO_DATA_ABERTURA < dtFim && c.CHAMADO_DATA_ABERTURA > dtInicio)
                    ).ToList();
                    return ch;
                }
               
                
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Pending counterpart of the closed branch above: statuses 4, 6 and 8 are excluded, so
        /// with the same project and window this list and obterListaChamados with bSoFechados true
        /// together cover every ticket outside status 8.
        /// </summary>
        public List<CHAMADO> obterListaChamadosPendentes(int? idProjeto, DateTime dtInicio, DateTime dtFim)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                    var ch = db.CHAMADOes.Where(c => c.CHAMADO_STATUS_ID != 8
                    && c.CHAMADO_STATUS_ID != 4
                    && c.CHAMADO_STATUS_ID != 6
                    && (idProjeto == c.PROJETO_ID || idProjeto == null)
                    && (c.CHAMADO_DATA_ABERTURA < dtFim && c.CHAMADO_DATA_ABERTURA > dtInicio)
                    ).ToList();
                    return ch;
                
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Stores a first-response record; obterAcaoChamado and obterlista1Atendimento read these
        /// records back.
        /// </summary>
        public int inserirIteracao(CHAMADO_1_ATENDIMENTO atendimento, int idUsuario)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                var aten = db.CHAMADO_1_ATENDIMENTO.Add(atendimento);

                db.SaveChanges();
                // The id is filled in by SaveChanges. On failure this returns 0.
                return aten.CHAMADO_1_ATENDIMENTO_ID;
            }
            catch
            {

                return 0;
                //ignorar
            }

        }
        public CHAMADO_1_ATENDIMENTO obterAcaoChamado (int idChamado)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // Returns the first first-response record found for the ticket, with no defined
                // order.
                var objChamado = db.CHAMADO_1_ATENDIMENTO.Where(c => c.CHAMADO_ID == idChamado
                ).FirstOrDefault();

                return objChamado;
            }
            catch
            {
                return null;
                //ignorar
            }
        }
        
        /// <summary>
        /// Counts justifications per type for tickets opened strictly inside the window; idprojeto
        /// null means every project.
        /// </summary>
        public List<V_GRAFICO> obterlistaJustificativa(DateTime dtInicio, DateTime dtFim, int? idprojeto)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // The inner join counts only tickets that have a justification. A ticket with
                // several justifications is counted once for each.
                var objChamado = from c in db.CHAMADOes
                             join cj in db.CHAMADO_JUSTIFICATIVA on c.CHAMADO_ID equals cj.CHAMADO_ID
                             where (idprojeto == null|| idprojeto == c.PROJETO_ID)
                                && c.CHAMADO_DATA_ABERTURA > dtInicio 
                                && c.CHAMADO_DATA_ABERTURA < dtFim
                             group c by new { cj.CHAMADO_JUSTIFICATIVA_TIPO.CHAMADO_JUSTIFICATIVA_TIPO_DESCRICAO, cj.CHAMADO_JUSTIFICATIVA_TIPO.CHAMADO_JUSTIFICATIVA_TIPO_ID }
                             into g
                             select new V_GRAFICO
                             {
                                 // _ID and _CAMPO carry the type id and description, and
                                 // _QUANTIDADE the number of joined rows; keying on both keeps
                                 // types with the same description apart.
                                 _ID = g.Key.CHAMADO_JUSTIFICATIVA_TIPO_ID,
                                 _CAMPO = g.Key.CHAMADO_JUSTIFICATIVA_TIPO_DESCRICAO,
                                 _QUANTIDADE = g.Count()
                             };
                
                return objChamado.ToList();
            }
            catch {
                return null;
            }
        }

        /// <summary>
        /// Per project, adds the ticket values and the travel values of tickets opened strictly
        /// inside the window. For example, tickets valued 100 and 50 with travel 20 and 0 give
        /// _VALOR 170. The inner join leaves out tickets whose PROJETO_ID matches no PROJETO row.
        /// </summary>
        public List<V_GRAFICO> obterlistaCustos(DateTime dtInicio, DateTime dtFim, int? idprojeto)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                var objChamado = from c in db.CHAMADOes
                                 join Pr in db.PROJETO on c.PROJETO_ID equals Pr.PROJETO_ID
                                 where (idprojeto == null || idprojeto == c.PROJETO_ID)
                                    && c.CHAMADO_DATA_ABERTURA > dtInicio
                                    && c.CHAMADO_DATA_ABERTURA < dtFim
                                 group c by new { Pr.PROJETO_NOME, Pr.PROJETO_ID }
                                 into g
                                 select new V_GRAFICO
                                 {
                                     _ID = g.Key.PROJETO_ID,
                                     _CAMPO = g.Key.PROJETO_NOME,
                                     _VALOR = g.Sum(p => p.CHAMADO_VALOR_CHAMADO) + g.Sum(p => p.CHAMADO_VALOR_DESLOCAMENTO)

                                 };

                return objChamado.ToList();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Same sum as obterlistaCustos, grouped by service group; the inner join leaves out
        /// tickets with no matching group, so the group totals can add up to less than the project
        /// totals.
        /// </summary>
        public List<V_GRAFICO> obterlistaCustosPorGrupo(DateTime dtInicio, DateTime dtFim, int? idprojeto)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                var objChamado = from c in db.CHAMADOes
                                 join gr in db.GRUPO_ATENDIMENTO on c.GRUPO_ATENDIMENTO_ID equals gr.GRUPO_ATENDIMENTO_ID
                                 where (idprojeto == null || idprojeto == c.PROJETO_ID)
                                    && c.CHAMADO_DATA_ABERTURA > dtInicio
                                    && c.CHAMADO_DATA_ABERTURA < dtFim
                                 group c by new { gr.GRUPO_ATENDIMENTO_DESCRICAO, gr.GRUPO_ATENDIMENTO_ID }
                                 into g
                                 select new V_GRAFICO
                                 {
                                     _ID = g.Key.GRUPO_ATENDIMENTO_ID,
                                     _CAMPO = g.Key.GRUPO_ATENDIMENTO_DESCRICAO,
                                     _VALOR = g.Sum(p => p.CHAMADO_VALOR_CHAMADO) + g.Sum(p => p.CHAMADO_VALOR_DESLOCAMENTO)

                                 };

                return objChamado.ToList();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns every justification type, unfiltered.
        /// </summary>
        public List<CHAMADO_JUSTIFICATIVA_TIPO> obterListaTipoJustificativa()
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                var listaJust = db.CHAMADO_JUSTIFICATIVA_TIPO.Select(c => c).ToList();
                return listaJust;
            }
            catch
            {
                return null;
                //ignorar
            }
        }

        //obter dados de justificativa de chamado
        public CHAMADO_JUSTIFICATIVA obterJustificativaChamado(int idChamado)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // Takes the first justification of the ticket in no fixed order;
                // atualizaJustificativa picks its row the same way.
                var objChamado = db.CHAMADO_JUSTIFICATIVA.Where(c => c.CHAMADO_ID == idChamado).FirstOrDefault();

                return objChamado;
            }
            catch
            {
                return null;
                //ignorar
            }
        }
        //inserir  justificativa
        public Boolean InserirJustificativa(CHAMADO_JUSTIFICATIVA just)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // No check for an existing justification on the ticket is made here, so repeated
                // calls leave several rows, each counted by obterlistaJustificativa.
                CHAMADO_JUSTIFICATIVA itemJust = db.CHAMADO_JUSTIFICATIVA.Add(just);
                db.SaveChanges();
                return true;
            }
            catch(Exception ex)
            {
                return false;
                //ignorar
            }
        }
        //update
        public Boolean atualizaJustificativa(CHAMADO_JUSTIFICATIVA just)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // Updates the first justification found for the ticket. When none exists, the null
                // dereference makes this return false.
                var objChamado = db.CHAMADO_JUSTIFICATIVA.Where(c => c.CHAMADO_ID == just.CHAMADO_ID).FirstOrDefault();
                // Only the date, description and type are copied; the stored row keeps its own
                // CHAMADO_ID and key.
                objChamado.CHAMADO_JUSTIFICATIVA_DATA = just.CHAMADO_JUSTIFICATIVA_DATA;
                objChamado.CHAMADO_JUSTIFICATIVA_DESCRICAO = just.CHAMADO_JUSTIFICATIVA_DESCRICAO;
                objChamado.CHAMADO_JUSTIFICATIVA_TIPO_ID = just.CHAMADO_JUSTIFICATIVA_TIPO_ID;
                
                db.SaveChanges();
                return true;
            }
            catch(Exception ex)
            {
                return false;
            }
        }

        public List<RANKING_IMPRESSAO> RelCustoParceiro(DateTime dtInicio, DateTime dtFim, int? idprojeto)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // Ranks attendants by the number and cost of tickets in status 4 or 6 only.
                // Attendants with the same name are merged into one row.
                var objChamado = from c in db.CHAMADOes
                                 join usr in db.USUARIOs on c.USUARIO_ATENDENTE_ID equals usr.USUARIO_ID
                                 where (idprojeto == null || idprojeto == c.PROJETO_ID)
                                    && c.CHAMADO_DATA_ABERTURA > dtInicio
                                    && c.CHAMADO_DATA_ABERTURA < dtFim
                                    &&(c.CHAMADO_STATUS_ID == 4 || c.CHAMADO_STATUS_ID == 6)
                                 group c by new { usr.USUARIO_NOME }
                                 into g
                                 select new RANKING_IMPRESSAO
                                 {
                                     // PAG_TOTAL holds the ticket count and CUSTO the travel plus
                                     // ticket values. For example, an attendant with tickets
                                     // valued 80 and 40 and travel of 10 on each gets PAG_TOTAL 2
                                     // and CUSTO 140.
                                     DESCRICAO = g.Key.USUARIO_NOME,
                                     PAG_TOTAL = g.Count(),
                                     CUSTO = g.Sum(p => p.CHAMADO_VALOR_DESLOCAMENTO) + g.Sum(p => p.CHAMADO_VALOR_CHAMADO)
                                 };

                return objChamado.ToList();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Stores a computed SLA time on one ticket. The report projections read fields of the same
        /// three names from VW_REL_CHAMADOS, and AtualizarChamado does not overwrite them.
        /// </summary>
        public bool atualizaTempo(int idChamado, DateTime dtCalculado, TimeSpan? tempoCalculado)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                CHAMADO ch = db.CHAMADOes.Where(c => c.CHAMADO_ID == idChamado).FirstOrDefault();

                // Splits the measured time into whole days and a sub-day remainder. For example, 2
                // days 5 hours 30 minutes stores 2 in CHAMADO_SLA_CALCULADO_DIAS and 05:30 in
                // CHAMADO_SLA_CALCULADO. The days are kept apart so the remainder stays under 24
                // hours and fits a time-of-day column. A null tempoCalculado or an unknown
                // idChamado throws here, and the method then returns false.
                ch.CHAMADO_SLA_CALCULADO_DIAS = tempoCalculado.Value.Days;
                // Rebuilds the whole-day part from the value just stored, so the subtraction on
                // the next line takes away exactly the days that were saved.
                TimeSpan valida = new TimeSpan(ch.CHAMADO_SLA_CALCULADO_DIAS.Value, 0, 0, 0);
                // Continuing the example, 2.05:30:00 minus 2.00:00:00 leaves 05:30:00.
                TimeSpan valida2 = tempoCalculado.Value - valida;
                ch.CHAMADO_SLA_CALCULADO = valida2;
                // dtCalculado is stored as given.
                ch.CHAMADO_DATA_SLA_CALCULADO = dtCalculado;

                db.SaveChanges();

                return true;
            }
            catch (Exception ex){
                return false;
            }
        }

        /// <summary>
        /// Statuses 4 and 6 are left out, so those tickets keep their attendant for reports, while
        /// status 8 tickets lose it too. All changes go in one SaveChanges, so they are written
        /// together or not at all; no match still returns true.
        /// </summary>
        public bool RetirarAtendente(int idAtendente)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                //Procuro todos os chamados abertos que estão com esse técnico
                var objChamado = db.CHAMADOes.Where(c => c.CHAMADO_STATUS_ID != 4
                        && c.CHAMADO_STATUS_ID != 6
                        && c.USUARIO_ATENDENTE_ID == idAtendente).ToList();
                // Changes are only tracked inside this loop; nothing reaches the database until
                // the SaveChanges after it.
                foreach(var item in objChamado)
                {
                    item.USUARIO_ATENDENTE_ID = null;
                }

                db.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Same rule as RetirarAtendente, applied to GRUPO_ATENDIMENTO_ID: tickets outside statuses
        /// 4 and 6 lose the group, all in one save, and no match still returns true.
        /// </summary>
        public bool RetirarGrupo(int idGrupo)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                //Procuro todos os chamados abertos que estão com esse grupo
                var objChamado = db.CHAMADOes.Where(c => c.CHAMADO_STATUS_ID != 4
                        && c.CHAMADO_STATUS_ID != 6
                        && c.GRUPO_ATENDIMENTO_ID == idGrupo).ToList();
                foreach (var item in objChamado)
                {
                    item.GRUPO_ATENDIMENTO_ID = null;
                }

                db.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public List<REL_CHAMADOS> obterListaChamados(out String erro)
        {
            try
            {
                
                erro = "";
                LORNEVIKEntities db = new LORNEVIKEntities();
                // Takes its rows from the report view. The inner join on SLAs drops tickets with
                // no matching SLA. Distinct removes duplicate rows the view may produce.
                var objChamado = from c in db.VW_REL_CHAMADOS
                                 join s in db.SLAs on c.SLA_ID equals s.SLA_ID
                                 where c.CHAMADO_STATUS_ID != 4
                                 && c.CHAMADO_STATUS_ID != 6
                                 && c.CHAMADO_ATIVO == true
                                 select new REL_CHAMADOS
                                 {
                                     // TEMPO_SLA takes the view's SLA_TEMPO while SLA_TEMPO takes
                                     // the joined SLA row's; CHAMADO_DATA_ULT_ATENDIMENTO falls
                                     // back to the opening date when the view has no last-service
                                     // date.
                                     CHAMADO_DATA_CHAMADO = c.CHAMADO_DATA_ABERTURA,
                                     CHAMADO_ID = c.CHAMADO_ID,
                                     CHAMADO_STATUS_ID = c.CHAMADO_STATUS_ID,
                                     CHAMADO_STATUS_DESCRICAO = c.CHAMADO_STATUS_DESCRICAO,
                                     CHAMADO_ASSUNTO = c.CHAMADO_ASSUNTO,
                                     GRUPO_ATENDIMENTO_DESCRICAO = c.GRUPO_ATENDIMENTO_DESCRICAO,
                                     INVENTARIO_SERIAL = c.INVENTARIO_SERIAL,
                                     TIPO_CHAMADO_DESCRICAO = c.TIPO_CHAMADO_DESCRICAO,
                                     USUARIO_LOGIN = c.USUARIO_LOGIN,
                                     SLA_ID = c.SLA_ID,
                                     TEMPO_SLA = c.SLA_TEMPO,
                                     TECNICO = c.USUARIO_NOME,
                                     SLA_TEMPO = s.SLA_TEMPO,
                                     CHAMADO_DESCRICAO = c.CHAMADO_DESCRICAO,
                                     CHAMADO_DATA_SOLUCAO = c.CHAMADO_DATA_SOLUCAO,
                                     CHAMADO_SOLUCAO = c.CHAMADO_SOLUCAO,
                                     EQUIPAMENTO_DESCRICAO = c.EQUIPAMENTO_DESCRICAO,
                                     TEMPO_SLA_1_ATEND = c.SLA_TEMPO_1_ATENDIMENTO,
                                     CHAMADO_DATA_1_ATENDIMENTO = c.CHAMADO_PRIMEIRO_ATENDIMENTO,
                                     AGRUPAMENTO_DESCRICAO = c.AGRUPAMENTO_DESCRICAO,
                                     LOCAL_NOME = c.LOCAL_TIPO + " - " + c.LOCAL_NOME,
                                     PROJETO = c.PROJETO_NOME,
                                     CHAMADO_DATA_ULT_ATENDIMENTO = (c.ULT_ATENDIMENTO == null) ? c.CHAMADO_DATA_ABERTURA : c.ULT_ATENDIMENTO,
                                     CIDADE_ID = c.CIDADE_ID,
                                     CHAMADO_DATA_SLA_CALCULADO = c.CHAMADO_DATA_SLA_CALCULADO,
                                     CHAMADO_SLA_CALCULADO = c.CHAMADO_SLA_CALCULADO,
                                     CHAMADO_SLA_CALCULADO_DIAS = c.CHAMADO_SLA_CALCULADO_DIAS
                                 };

                // Distinct compares every projected field, so two rows for one ticket that differ
                // in any field both remain; the list is then ordered by CHAMADO_ID.
                return objChamado.Distinct().OrderBy(p => p.CHAMADO_ID).ToList();
            }
            catch (Exception ex)
            {
                erro = ex.Message;
                return null;
            }
        }

        public List<REL_CHAMADOS> obterListaChamados(int idChamado)
        {
            try {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // Returns a list, possibly empty, for a single ticket id. Deactivated tickets are
                // left out.
                var objChamado = from c in db.VW_REL_CHAMADOS
                                 join s in db.SLAs on c.SLA_ID equals s.SLA_ID
                                 where c.CHAMADO_ID == idChamado
                                 && c.CHAMADO_ATIVO == true
                                 select new REL_CHAMADOS
                                 {
                                     CHAMADO_DATA_CHAMADO = c.CHAMADO_DATA_ABERTURA,
                                     CHAMADO_ID = c.CHAMADO_ID,
                                     CHAMADO_STATUS_ID = c.CHAMADO_STATUS_ID,
                                     CHAMADO_STATUS_DESCRICAO = c.CHAMADO_STATUS_DESCRICAO,
                                     CHAMADO_ASSUNTO = c.CHAMADO_ASSUNTO,
                                     GRUPO_ATENDIMENTO_DESCRICAO = c.GRUPO_ATENDIMENTO_DESCRICAO,
                                     INVENTARIO_SERIAL = c.INVENTARIO_SERIAL,
                                     TIPO_CHAMADO_DESCRICAO = c.TIPO_CHAMADO_DESCRICAO,
                                     USUARIO_LOGIN = c.USUARIO_LOGIN,
                                     SLA_ID = c.SLA_ID,
                                     TEMPO_SLA = c.SLA_TEMPO,
                                     TECNICO = c.USUARIO_NOME,
                                     SLA_TEMPO = s.SLA_TEMPO,
                                     CHAMADO_DESCRICAO = c.CHAMADO_DESCRICAO,
                                     CHAMADO_DATA_SOLUCAO = c.CHAMADO_DATA_SOLUCAO,
                                     CHAMADO_SOLUCAO = c.CHAMADO_SOLUCAO,
                                     EQUIPAMENTO_DESCRICAO = c.EQUIPAMENTO_DESCRICAO,
                                     TEMPO_SLA_1_ATEND = c.SLA_TEMPO_1_ATENDIMENTO,
                                     CHAMADO_DATA_1_ATENDIMENTO = c.CHAMADO_PRIMEIRO_ATENDIMENTO,
                                     AGRUPAMENTO_DESCRICAO = c.AGRUPAMENTO_DESCRICAO,
                                     LOCAL_NOME = c.LOCAL_TIPO + " - " + c.LOCAL_NOME,
                                     PROJETO = c.PROJETO_NOME,
                                     CHAMADO_DATA_ULT_ATENDIMENTO = (c.ULT_ATENDIMENTO == null) ? c.CHAMADO_DATA_ABERTURA : c.ULT_ATENDIMENTO,
                                     CIDADE_ID = c.CIDADE_ID,
                                     CHAMADO_DATA_SLA_CALCULADO = c.CHAMADO_DATA_SLA_CALCULADO,
                                     CHAMADO_SLA_CALCULADO = c.CHAMADO_SLA_CALCULADO,
                                     CHAMADO_SLA_CALCULADO_DIAS = c.CHAMADO_SLA_CALCULADO_DIAS
                                 }; 
                // Same projection, Distinct and order as the list above, without the status
                // filter; a failure gives null with no message.
                return objChamado.Distinct().OrderBy(p => p.CHAMADO_ID).ToList();
            }
            catch(Exception ex)
            {
                return null;
            }

        }

        // Filtros comuns das listas de chamados do relatório (view VW_REL_CHAMADOS). Um argumento
        // null (ou serial vazio, lista de status vazia) não filtra. Quem não é admin vê só os
        // chamados que abriu ou os dos seus grupos de atendimento.
        private IQueryable<VW_REL_CHAMADOS> filtrarListaChamados(LORNEVIKEntities db, int? idProjeto, int? idAgrupamento,
                                                                int? idLocal, int? idTipoChamado, int? idGrupoAtendimento,
                                                                DateTime? dtinicio, DateTime? fim, string serial, List<int> idstatus,
                                                                int? idAtendente, int? idChamado, DateTime? fechadosIni, DateTime? fechadosFim,
                                                                int idUsuario, List<int> lstProjetos, bool isAdmin, List<int> gruposAtendimento)
        {
            // An empty or null serial turns the serial test off. Otherwise it is upper-cased and
            // trimmed once here and compared with the view column treated the same way, so " ab1 "
            // finds "AB1".
            bool todosSeriais = String.IsNullOrEmpty(serial);
            string serialBusca = todosSeriais ? "" : serial.ToUpper().Trim();
            // An empty status list counts as no filter, so new List<int>() returns every status
            // rather than none.
            bool todosStatus = idstatus == null || idstatus.Count == 0;
            // Null lists become empty ones so the Contains tests below always read a list; the
            // flags decide whether those tests apply.
            List<int> status = idstatus ?? new List<int>();
            // Unlike idstatus, only null means every project: an empty lstProjetos matches no
            // project and the result is empty.
            bool todosProjetos = lstProjetos == null;
            List<int> projetos = lstProjetos ?? new List<int>();
            // A null group list grants no group access, so a non-admin then sees only tickets
            // whose USUARIO_ID is idUsuario.
            List<int> grupos = gruposAtendimento ?? new List<int>();

            // Returns the query unexecuted; it runs inside the caller's try. All tests are joined
            // with AND, and these date bounds are inclusive, so fim at midnight still leaves out
            // tickets opened later that day. GRUPO_ATENDIMENTO_ID ?? 0 lets a ticket with no group
            // be seen through the group list only if 0 is in it.
            return db.VW_REL_CHAMADOS.Where(c => c.CHAMADO_ATIVO == true
                && (idProjeto == null || c.PROJETO_ID == idProjeto)
                && (todosProjetos || projetos.Contains(c.PROJETO_ID))
                && (idAgrupamento == null || c.AGRUPAMENTO_ID == idAgrupamento)
                && (idLocal == null || c.LOCAL_ID == idLocal)
                && (idTipoChamado == null || c.TIPO_CHAMADO_ID == idTipoChamado)
                && (idGrupoAtendimento == null || c.GRUPO_ATENDIMENTO_ID == idGrupoAtendimento)
                && (dtinicio == null || c.CHAMADO_DATA_ABERTURA >= dtinicio)
                && (fim == null || c.CHAMADO_DATA_ABERTURA <= fim)
                && (todosSeriais || c.INVENTARIO_SERIAL.ToUpper().Trim() == serialBusca)
                && (todosStatus || status.Contains(c.CHAMADO_STATUS_ID))
                && (idAtendente == null || c.USUARIO_ATENDENTE_ID == idAtendente)
                && (idChamado == null || c.CHAMADO_ID == idChamado)
                && (fechadosIni == null || c.CHAMADO_DATA_SOLUCAO >= fechadosIni)
                && (fechadosFim == null || c.CHAMADO_DATA_SOLUCAO <= fechadosFim)
                && (isAdmin || c.USUARIO_ID == idUsuario || grupos.Contains(c.GRUPO_ATENDIMENTO_ID ?? 0)));
        }

        /// <summary>
        /// Passes false, so CONTRATO_NUMERO and CHAMADO_COM_PAUSA stay null in these rows.
        /// </summary>
        public List<REL_CHAMADOS> obterListaChamados(int? idProjeto, int? idAgrupamento, int? idLocal, int? idTipoChamado,
                                                     int? idGrupoAtendimento, DateTime? dtinicio, DateTime? fim, string serial,
                                                     List<int> idstatus, int? idAtendente, int? idChamado, DateTime? fechadosIni,
                                                     DateTime? fechadosFim, int idUsuario, List<int> lstProjetos, bool isAdmin,
                                                     int idPerfil, List<int> gruposAtendimento, out String erro)
        {
            // idPerfil já chega traduzido em isAdmin e gruposAtendimento pelo chamador.
            return listarRelChamados(false, idProjeto, idAgrupamento, idLocal, idTipoChamado, idGrupoAtendimento, dtinicio, fim,
                                     serial, idstatus, idAtendente, idChamado, fechadosIni, fechadosFim, idUsuario, lstProjetos,
                                     isAdmin, gruposAtendimento, out erro);
        }

        /// <summary>
        /// permVisualizaCliente goes into the isAdmin slot, so when it is true the requester and
        /// group visibility test is skipped; gruposAtendimentoUsuario is the group list used when
        /// it is false.
        /// </summary>
        public List<REL_CHAMADOS> obterListaChamadosView(int? idProjeto, int? idAgrupamento, int? idLocal, int? idTipoChamado,
                                                         int? idGrupoAtendimento, DateTime? dtinicio, DateTime? fim, string serial,
                                                         List<int> idstatus, int? idAtendente, int? idChamado, DateTime? fechadosIni,
                                                         DateTime? fechadosFim, int idUsuario, List<int> lstProjetos, bool permVisualizaCliente,
                                                         int idPerfil, List<int> gruposAtendimentoUsuario, out String erro)
        {
            // Mesmos filtros da lista acima; esta traz também contrato e pausa.
            return listarRelChamados(true, idProjeto, idAgrupamento, idLocal, idTipoChamado, idGrupoAtendimento, dtinicio, fim,
                                     serial, idstatus, idAtendente, idChamado, fechadosIni, fechadosFim, idUsuario, lstProjetos,
                                     permVisualizaCliente, gruposAtendimentoUsuario, out erro);
        }

        // As duas listas acima; com contratoEPausa preenche também CONTRATO_NUMERO e CHAMADO_COM_PAUSA.
        private List<REL_CHAMADOS> listarRelChamados(bool contratoEPausa, int? idProjeto, int? idAgrupamento, int? idLocal,
                                                     int? idTipoChamado, int? idGrupoAtendimento, DateTime? dtinicio, DateTime? fim,
                                                     string serial, List<int> idstatus, int? idAtendente, int? idChamado,
                                                     DateTime? fechadosIni, DateTime? fechadosFim, int idUsuario, List<int> lstProjetos,
                                                     bool isAdmin, List<int> gruposAtendimento, out String erro)
        {
            try
            {
                erro = "";
                LORNEVIKEntities db = new LORNEVIKEntities();
                // The filter and this projection form one query, sent to the database at ToList
                // below.
                var objChamado = from c in filtrarListaChamados(db, idProjeto, idAgrupamento, idLocal, idTipoChamado,
                                                                idGrupoAtendimento, dtinicio, fim, serial, idstatus, idAtendente,
                                                                idChamado, fechadosIni, fechadosFim, idUsuario, lstProjetos,
                                                                isAdmin, gruposAtendimento)
                                 select new REL_CHAMADOS
                                 {
                                     // Both SLA fields come from the view's SLA_TEMPO, and there
                                     // is no join to SLAs, so unlike obterListaChamados(out
                                     // String) a ticket is not dropped for lacking an SLA row.
                                     CHAMADO_DATA_CHAMADO = c.CHAMADO_DATA_ABERTURA,
                                     CHAMADO_ID = c.CHAMADO_ID,
                                     CHAMADO_STATUS_ID = c.CHAMADO_STATUS_ID,
                                     CHAMADO_STATUS_DESCRICAO = c.CHAMADO_STATUS_DESCRICAO,
                                     CHAMADO_ASSUNTO = c.CHAMADO_ASSUNTO,
                                     GRUPO_ATENDIMENTO_DESCRICAO = c.GRUPO_ATENDIMENTO_DESCRICAO,
                                     INVENTARIO_SERIAL = c.INVENTARIO_SERIAL,
                                     TIPO_CHAMADO_DESCRICAO = c.TIPO_CHAMADO_DESCRICAO,
                                     USUARIO_LOGIN = c.USUARIO_LOGIN,
                                     SLA_ID = c.SLA_ID,
                                     TEMPO_SLA = c.SLA_TEMPO,
                                     TECNICO = c.USUARIO_NOME,
                                     SLA_TEMPO = c.SLA_TEMPO,
                                     CHAMADO_DESCRICAO = c.CHAMADO_DESCRICAO,
                                     CHAMADO_DATA_SOLUCAO = c.CHAMADO_DATA_SOLUCAO,
                                     CHAMADO_SOLUCAO = c.CHAMADO_SOLUCAO,
                                     EQUIPAMENTO_DESCRICAO = c.EQUIPAMENTO_DESCRICAO,
                                     TEMPO_SLA_1_ATEND = c.SLA_TEMPO_1_ATENDIMENTO,
                                     CHAMADO_DATA_1_ATENDIMENTO = c.CHAMADO_PRIMEIRO_ATENDIMENTO,
                                     AGRUPAMENTO_DESCRICAO = c.AGRUPAMENTO_DESCRICAO,
                                     CONTRATO_NUMERO = contratoEPausa ? c.CONTRATO_NUMERO : null,
                                     LOCAL_NOME = c.LOCAL_TIPO + " - " + c.LOCAL_NOME,
                                     PROJETO = c.PROJETO_NOME,
                                     CHAMADO_DATA_ULT_ATENDIMENTO = (c.ULT_ATENDIMENTO == null) ? c.CHAMADO_DATA_ABERTURA : c.ULT_ATENDIMENTO,
                                     CIDADE_ID = c.CIDADE_ID,
                                     CHAMADO_DATA_SLA_CALCULADO = c.CHAMADO_DATA_SLA_CALCULADO,
                                     CHAMADO_SLA_CALCULADO = c.CHAMADO_SLA_CALCULADO,
                                     CHAMADO_SLA_CALCULADO_DIAS = c.CHAMADO_SLA_CALCULADO_DIAS,
                                     CHAMADO_COM_PAUSA = contratoEPausa ? (int?)c.CHAMADO_COM_PAUSA : null
                                 };

                // Distinct over all projected fields, then order by CHAMADO_ID; erro stays empty
                // on success.
                return objChamado.Distinct().OrderBy(p => p.CHAMADO_ID).ToList();
            }
            catch (Exception ex)
            {
                erro = ex.Message;
                return null;
            }
        }

        public List<REL_CHAMADOS> obterListaChamadosFechados(int? idProjeto, int? idGrupoAtendimento, int? idAtendente,
                                                             DateTime? dtFechadoIni, DateTime? dtFechadoFim)
        {
            // Fechados são os status 4 e 6; as datas limitam a data de solução.
            string erro;
            // isAdmin true and idUsuario 0 lift the visibility limits, null lstProjetos allows
            // every project, and there is no opening-date window. The local erro is dropped, so a
            // failure shows only as a null result.
            return listarRelChamados(false, idProjeto, null, null, null, idGrupoAtendimento, null, null, null, new List<int> { 4, 6 },
                                     idAtendente, null, dtFechadoIni, dtFechadoFim, 0, null, true, null, out erro);
        }

        public List<CHAMADO_SEM_ACAO> obterListaUltimoHistorico()
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // Chamados em aberto (fora dos status 4, 6 e 8) com a última ação do histórico;
                // sem histórico, a última ação fica vazia com a data de abertura.
                var lista = (from c in db.CHAMADOes
                             where c.CHAMADO_ATIVO == true
                             && c.CHAMADO_STATUS_ID != 4 && c.CHAMADO_STATUS_ID != 6 && c.CHAMADO_STATUS_ID != 8
                             select new CHAMADO_SEM_ACAO
                             {
                                 // FILA_NOME is read through the queue and stays null for a ticket
                                 // with no queue, while LOCAL_NOME falls back to the ticket's own
                                 // LOCAL.
                                 CHAMADO_ID = c.CHAMADO_ID,
                                 CLIENTE = c.PROJETO.CLIENTE.CLIENTE_NOME,
                                 LOCAL_NOME = (c.FILA_ID != null) ? c.FILA.LOCAL.LOCAL_NOME : c.LOCAL.LOCAL_NOME,
                                 FILA_NOME = c.FILA.FILA_NOME,
                                 INVENTARIO_SERIAL = c.INVENTARIO.INVENTARIO_SERIAL,
                                 DATA_ABERTURA = c.CHAMADO_DATA_ABERTURA,
                                 DATA_ULT_ACAO = c.CHAMADO_DATA_ABERTURA,
                                 PROBLEMA = c.CHAMADO_DESCRICAO
                             }).ToList();

                // Fetches the newest history entry of each open active ticket through a per-ticket
                // maximum-date subquery; if two entries share that date, both come back.
                var ultimos = (from h in db.CHAMADO_HISTORICO
                               where h.CHAMADO.CHAMADO_ATIVO == true
                               && h.CHAMADO.CHAMADO_STATUS_ID != 4 && h.CHAMADO.CHAMADO_STATUS_ID != 6 && h.CHAMADO.CHAMADO_STATUS_ID != 8
                               && h.CHAMADO_HISTORICO_DATA == db.CHAMADO_HISTORICO.Where(x => x.CHAMADO_ID == h.CHAMADO_ID).Max(x => x.CHAMADO_HISTORICO_DATA)
                               select new { h.CHAMADO_ID, h.CHAMADO_HISTORICO_DESCRICAO, h.CHAMADO_HISTORICO_DATA }).ToList();

                // Merges in memory: each ticket takes the first of its newest entries found in the
                // list. A ticket with no entry keeps the opening date in DATA_ULT_ACAO and
                // CHAMADO_ULTIMA_ACAO unset.
                foreach (var item in lista)
                {
                    var ult = ultimos.FirstOrDefault(h => h.CHAMADO_ID == item.CHAMADO_ID);
                    if (ult != null)
                    {
                        item.CHAMADO_ULTIMA_ACAO = ult.CHAMADO_HISTORICO_DESCRICAO;
                        item.DATA_ULT_ACAO = ult.CHAMADO_HISTORICO_DATA;
                    }
                }
                return lista;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// QTDE_MAQUINAS counts the model's inventory rows and QTDE_CHAMADOS every ticket whose
        /// inventory item is of that model, in any status. A model with three inventory items and
        /// five tickets gives 3 and 5; tickets with no inventory item count under no model.
        /// </summary>
        public List<CHAMADO_EQUIPAMENTO> obterListaEquipamentoChamado()
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // Por modelo de equipamento: máquinas do inventário e chamados abertos para elas.
                var chamado = db.EQUIPAMENTO.Select(e => new CHAMADO_EQUIPAMENTO
                {
                    EQUIPAMENTO = e.EQUIPAMENTO_DESCRICAO,
                    QTDE_MAQUINAS = e.INVENTARIO.Count(),
                    QTDE_CHAMADOS = db.CHAMADOes.Count(c => c.INVENTARIO.EQUIPAMENTO_ID == e.EQUIPAMENTO_ID)
                }).ToList();

                return chamado;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// QTDE_MAQUINAS here counts the location's queues, not machines. Each ticket counts once:
        /// by its queue's location when FILA_ID is set, else by its own LOCAL_ID, so a queued
        /// ticket whose LOCAL_ID names another place counts only for the queue's location.
        /// </summary>
        public List<CHAMADO_EQUIPAMENTO> obterListaChamadoLocalidade()
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // Por local: filas do local e chamados do local (o da fila, ou o do chamado sem fila).
                var chamado = db.LOCAL.Select(l => new CHAMADO_EQUIPAMENTO
                {
                    EQUIPAMENTO = l.LOCAL_NOME,
                    QTDE_MAQUINAS = l.FILAs.Count(),
                    QTDE_CHAMADOS = db.CHAMADOes.Count(c => (c.FILA_ID != null && c.FILA.LOCAL_ID == l.LOCAL_ID) || (c.FILA_ID == null && c.LOCAL_ID == l.LOCAL_ID))
                }).ToList();

                return chamado;
            }
            catch
            {
                return null;
            }
        }

        public List<V_GRAFICO> obterlista1Atendimento(DateTime dtInicio, DateTime dtFim, int? idprojeto)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // Conta as ações de primeiro atendimento dos chamados abertos no período.
                var objChamado = from a in db.CHAMADO_1_ATENDIMENTO
                                 where (idprojeto == null || idprojeto == a.CHAMADO.PROJETO_ID)
                                    && a.CHAMADO.CHAMADO_DATA_ABERTURA > dtInicio
                                    && a.CHAMADO.CHAMADO_DATA_ABERTURA < dtFim
                                    && a.CHAMADO_1_ATENDIMENTO_ACAO_ID != null
                                 group a by new { a.CHAMADO_1_ATENDIMENTO_ACAO.CHAMADO_1_ATENDIMENTO_ACAO_ID, a.CHAMADO_1_ATENDIMENTO_ACAO.CHAMADO_1_ATENDIMENTO_ACAO_DESCRICAO }
                                 into g
                                 select new V_GRAFICO
                                 {
                                     // One row per action type with its count; records without an
                                     // action are excluded above, and both date bounds on the
                                     // ticket's opening date are exclusive.
                                     _ID = g.Key.CHAMADO_1_ATENDIMENTO_ACAO_ID,
                                     _CAMPO = g.Key.CHAMADO_1_ATENDIMENTO_ACAO_DESCRICAO,
                                     _QUANTIDADE = g.Count()
                                 };

                return objChamado.ToList();
            }
            catch
            {
                return null;
            }
        }

        public List<CHAMADO_SOLICITACAO> RelChamadoSolicitacao(int? idProjeto, int? idAgrupamento, string serial, string partnumber,
                                                               DateTime? dtInicio, DateTime? dtFim, bool Todos)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // Serial and part number are compared as given, with no trimming or upper-casing;
                // null or empty turns each filter off.
                bool todosSeriais = String.IsNullOrEmpty(serial);
                bool todosPartNumber = String.IsNullOrEmpty(partnumber);
                // Solicitações de consumível feitas por chamado. Sem Todos, só as de chamados não
                // finalizados.
                var lista = from s in db.SOLICITACAO_CONSUMIVEL
                            join u in db.USUARIOs on s.CHAMADO.USUARIO_ATENDENTE_ID equals (int?)u.USUARIO_ID into tecnicos
                            from tec in tecnicos.DefaultIfEmpty()
                            where s.CHAMADO_ID != null
                            && (idProjeto == null || s.CHAMADO.PROJETO_ID == idProjeto)
                            && (idAgrupamento == null || s.LOCAL.AGRUPAMENTO_ID == idAgrupamento)
                            && (todosSeriais || s.CHAMADO.INVENTARIO.INVENTARIO_SERIAL == serial)
                            && (todosPartNumber || s.CONSUMIVEL.CONSUMIVEL_PART_NUMBER == partnumber)
                            && (dtInicio == null || s.SOLICITACAO_CONSUMIVEL_DATA_SOLICITACAO >= dtInicio)
                            && (dtFim == null || s.SOLICITACAO_CONSUMIVEL_DATA_SOLICITACAO <= dtFim)
                            && (Todos || s.CHAMADO.CHAMADO_FINALIZADO != true)
                            select new CHAMADO_SOLICITACAO
                            {
                                // The attendant join is a left join through DefaultIfEmpty, so
                                // requests whose ticket has no attendant still appear with TECNICO
                                // null. Address fields come from the request's LOCAL, not the
                                // ticket's, and the request dates are inclusive bounds.
                                PROJETO = s.CHAMADO.PROJETO.PROJETO_NOME,
                                CHAMADO_ID = s.CHAMADO.CHAMADO_ID,
                                EQUIPAMENTO_DESCRICAO = s.CHAMADO.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO,
                                CONSUMIVEL_DESCRICAO = s.CONSUMIVEL.CONSUMIVEL_DESCRICAO,
                                ERP = s.SOLICITACAO_CONSUMIVEL_NUMERO_ERP,
                                SOLICITACAO_ID = s.SOLICITACAO_CONSUMIVEL_ID,
                                DT_SOLICITACAO = s.SOLICITACAO_CONSUMIVEL_DATA_SOLICITACAO,
                                LOCAL = s.LOCAL.LOCAL_NOME,
                                TECNICO = tec.USUARIO_NOME,
                                PART_NUMBER = s.CONSUMIVEL.CONSUMIVEL_PART_NUMBER,
                                STATUS_CHAMADO = s.CHAMADO.CHAMADO_STATUS.CHAMADO_STATUS_DESCRICAO,
                                STATUS_SOLICITACAO = s.SOLICITACAO_STATUS.SOLICITACAO_STATUS_DESCRICAO,
                                SERIAL_CHAMADO = s.CHAMADO.INVENTARIO.INVENTARIO_SERIAL,
                                ENDERECO = s.LOCAL.LOCAL_ENDERECO,
                                NUMERO = s.LOCAL.LOCAL_NUMERO,
                                COMPLEMENTO = s.LOCAL.LOCAL_COMPLEMENTO,
                                BAIRRO = s.LOCAL.LOCAL_BAIRRO,
                                CIDADE = s.LOCAL.CIDADE.CIDADE_NOME,
                                CEP = s.LOCAL.LOCAL_CEP,
                                RESPONSAVEL = s.LOCAL.LOCAL_RESPONSAVEL
                            };

                // Ordered by CHAMADO_ID only, so several requests on one ticket come in no fixed
                // order.
                return lista.OrderBy(p => p.CHAMADO_ID).ToList();
            }
            catch
            {
                return null;
            }
        }
    }

}
