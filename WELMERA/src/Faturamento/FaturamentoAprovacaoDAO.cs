/*
 * Reads and writes the data behind approving a billing period: counter readings, billed print
 * rows, rental prices, and approvals of queues and groups, all through an Entity Framework
 * context. Each query method creates its own LORNEVIKEntities context and runs its query inside a
 * try. A failure becomes a neutral value: null, 0 or false, or true in FilaJaAprovada. The client
 * and default variants only delegate to another method. The list methods for the approval screens
 * and report each build an IQueryable filter over FATURAMENTO_IMPRESSAO and pass it to
 * montarAprovacao, which runs it once, bulk-loads positions, approvals and rental prices, and
 * groups the rows in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraraDor;
using System.Data.Entity;

namespace WELMERA.Faturamento
{
    /// <summary>
    /// Has no fields, so no call depends on an earlier one.
    /// </summary>
    public class FaturamentoAprovacaoDAO
    {
        /// <summary>
        /// Finds the date of a counter-type-1 reading of the printer whose value equals Contador
        /// exactly. If several readings share that value, FirstOrDefault without ordering picks any
        /// one of them.
        /// </summary>
        public DateTime? ObterDataContador(long Contador, int idImpressora)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                CONTADOR_FISICO objContFisico = ent.CONTADOR_FISICO.Where(c => c.TIPO_CONTADOR_ID == 1 && c.IMPRESSORA_ID == idImpressora && c.CONTADOR_FISICO_QUANTIDADE == Contador).FirstOrDefault();
                // When no reading matches, objContFisico is null and reading its date throws. The
                // catch then returns null, so null means both "no such reading" and "query
                // failed".
                return objContFisico.CONTADOR_FISICO_DATA;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Uses the same match as ObterDataContador, limited to readings strictly before
        /// dtFinalFaturamento and taken newest first. Example: readings of 5000 on the 3rd and the
        /// 20th with an end date of the 15th return the 3rd; an end date of the 25th returns the
        /// 20th.
        /// </summary>
        public DateTime? ObterDataContadorFinal(long Contador, int idImpressora, DateTime dtFinalFaturamento)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                CONTADOR_FISICO objContFisico = ent.CONTADOR_FISICO.Where(c => c.TIPO_CONTADOR_ID == 1 && c.IMPRESSORA_ID == idImpressora && c.CONTADOR_FISICO_QUANTIDADE == Contador
                    && c.CONTADOR_FISICO_DATA < dtFinalFaturamento).OrderByDescending(p => p.CONTADOR_FISICO_DATA).FirstOrDefault();
                // A missing reading throws here and comes back as null from the catch.
                return objContFisico.CONTADOR_FISICO_DATA;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns all counter-type-1 readings of every printer in the project, reaching the
        /// project through printer, queue, site and group. It returns an empty list when nothing
        /// matches and null when the query fails.
        /// </summary>
        public List<CONTADOR_FISICO> ObterDataContador(int idProjeto)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                List<CONTADOR_FISICO> lstContFisico = ent.CONTADOR_FISICO.Where(c => c.TIPO_CONTADOR_ID == 1
                    && c.IMPRESSORA.FILA.LOCAL.AGRUPAMENTO.PROJETO_ID == idProjeto).Distinct().ToList();

                return lstContFisico;
            }
            catch
            {
                return null;
            }
        }
      
        /// <summary>
        /// Returns the billed count of the period's print row with print type 3 for this printer.
        /// If several such rows match, the first found is returned, not their sum. It returns 0
        /// both when no row exists and when the query fails.
        /// </summary>
        public long ObterContadorColorido(int idFaturamento, int idImpressora)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                FATURAMENTO_IMPRESSAO obji = ent.FATURAMENTO_IMPRESSAO.Where(fi => fi.FATURAMENTO_ID == idFaturamento && fi.IMPRESSORA_ID == idImpressora && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault();
                if (obji != null)
			    {
                    return obji.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE;
                }
                else
                {
                    return 0;
                }
            }
            catch {
                return 0;
            }
        }

        /// <summary>
        /// Inserts the row exactly as given; nothing here fills the period, queue or approver
        /// fields, so the caller must. A second call for the same queue and period adds another row
        /// unless the database rejects it. Readers such as montarAprovacao take only the first
        /// match. Any save failure gives false.
        /// </summary>
        public bool AprovarFaturamento(FATURAMENTO_FILA_APROVACAO obj, int idUsuario)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                ent.FATURAMENTO_FILA_APROVACAO.Add(obj);
                ent.SaveChanges();
                
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Inserts the group approval as given, like AprovarFaturamento. obterAprovacaoAgrupamento
        /// and ObterListaAprovacaoAgru read these rows back.
        /// </summary>
        public bool AprovarAgrupamento(FATURAMENTO_AGRUPAMENTO_APROVACAO obj, int idUsuario)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                ent.FATURAMENTO_AGRUPAMENTO_APROVACAO.Add(obj);
                ent.SaveChanges();

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the groups the user is listed to approve in AGRUPAMENTO_APROVACAO. There is no
        /// Distinct, so a user with several rows for one group, such as one per site, gets that
        /// group more than once.
        /// </summary>
        public List<AGRUPAMENTO> ObterAgrupamentoParaAprovar(int idUsuario,int idFaturamento)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();

                List<AGRUPAMENTO> lstAgrupamento = (from fa in ent.AGRUPAMENTO_APROVACAO
                                                      join a in ent.AGRUPAMENTOes on fa.AGRUPAMENTO_ID equals a.AGRUPAMENTO_ID
                                                      where fa.USUARIO_ID == idUsuario
                                                      select a).ToList<AGRUPAMENTO>();


                return lstAgrupamento;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the first site joined to any of the user's AGRUPAMENTO_APROVACAO rows. Rows with
        /// no LOCAL_ID don't join, and when several sites match, the pick is unordered. It returns
        /// null when the user has no site or the query fails.
        /// </summary>
        public LOCAL ObterLocalDefault(int idUsuario)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();

                LOCAL obj = (from lo in ent.LOCAL join aa in ent.AGRUPAMENTO_APROVACAO on lo.LOCAL_ID equals aa.LOCAL_ID
                             where aa.USUARIO_ID == idUsuario select lo).FirstOrDefault();
                             

                return obj;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null while the group has no approval for the period, and also when the query
        /// fails.
        /// </summary>
        public FATURAMENTO_AGRUPAMENTO_APROVACAO obterAprovacaoAgrupamento(int idFaturamento, int idAgrupamento)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                FATURAMENTO_AGRUPAMENTO_APROVACAO obj = (from aa in ent.FATURAMENTO_AGRUPAMENTO_APROVACAO
                                                         where aa.FATURAMENTO_ID == idFaturamento &&
                                                         aa.AGRUPAMENTO_ID == idAgrupamento
                                                         select aa).FirstOrDefault();
                return obj;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the project's period that is not finalized and is released for approval. If more
        /// than one qualifies, the choice is unordered.
        /// </summary>
        public FATURAMENTO ObterFaturamentoAprovacao(int idProjeto)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                FATURAMENTO obj = (from f in ent.FATURAMENTO
                               where f.PROJETO_ID == idProjeto && f.FATURAMENTO_FINALIZADO == false && f.FATURAMENTO_LIBERADO_APROVACAO == true
                               select f).FirstOrDefault();
                return obj;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Applies the same period filters, reached from a queue: the period needs a
        /// FATURAMENTO_LOCACAO row for that queue.
        /// </summary>
        public FATURAMENTO ObterFaturamentoAprovacaoFila(int idFila)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                FATURAMENTO obj = (from f in ent.FATURAMENTO join fl in ent.FATURAMENTO_LOCACAO on f.FATURAMENTO_ID equals fl.FATURAMENTO_ID 
                                   where f.FATURAMENTO_FINALIZADO == false && f.FATURAMENTO_LIBERADO_APROVACAO == true && fl.FILA_ID == idFila
                                   select f).FirstOrDefault();
                return obj;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Matches periods to the user through USUARIO_PROJETO by contract, and also requires
        /// status 4. A user linked to one contract by several USUARIO_PROJETO rows gets each period
        /// repeated.
        /// </summary>
        public List<FATURAMENTO> ObterFaturamentoAprovacaoUsuario(int idUsuario)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                List<FATURAMENTO> lstFaturamento = (from f in ent.FATURAMENTO 
                                   join up in ent.USUARIO_PROJETO on f.CONTRATO_ID equals up.CONTRATO_ID
                                   where up.USUARIO_ID == idUsuario && f.FATURAMENTO_FINALIZADO == false && f.FATURAMENTO_LIBERADO_APROVACAO == true && f.FATURAMENTO_STATUS_ID == 4
                                   select f ).ToList<FATURAMENTO>();
                return lstFaturamento;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Finds the approval through the serial in the inventory of the printer attached to the
        /// queue, not through the queue id.
        /// </summary>
        public FATURAMENTO_FILA_APROVACAO ObterFaturamentoFilaAprovacao(string serial, int idFaturamento)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                FATURAMENTO_FILA_APROVACAO fob = ent.FATURAMENTO_FILA_APROVACAO.Where(f => f.FILA.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL == serial && f.FATURAMENTO_ID == idFaturamento).FirstOrDefault();
                return fob;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns true when any approval row exists for the queue in this period.
        /// </summary>
        public bool FilaJaAprovada(int idFila, int idFaturamento)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                FATURAMENTO_FILA_APROVACAO ff = ent.FATURAMENTO_FILA_APROVACAO.Where(f => f.FILA_ID == idFila && f.FATURAMENTO_ID == idFaturamento).FirstOrDefault();
                if (ff == null)
                {
                    return false;
                }
                else
                {
                    return true;
                }

            }
            catch
            {
                // A failed query reports the queue as already approved, so a caller that skips
                // approved queues also skips this one.
                return true;
            }
        }

        /// <summary>
        /// Returns users with profile 3 who are listed as approvers of the group. A user with
        /// several rows for the group is repeated.
        /// </summary>
        public List<USUARIO> obterAprovadoresAgrupamento(int idAgrupamento)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();

                List<USUARIO> lstUsuario = (from u in ent.USUARIOs
                                            join Agr in ent.AGRUPAMENTO_APROVACAO on u.USUARIO_ID equals Agr.USUARIO_ID
                                            where u.PERFIL_ID == 3 && Agr.AGRUPAMENTO_ID == idAgrupamento
                                            select u).ToList<USUARIO>();
                return lstUsuario;

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Users to mail about the approval of the period: everyone linked in FILA_APROVACAO to a
        /// queue billed in it, each once.
        /// </summary>
        public List<USUARIO> obterListUsuariosEmailAprovacao(int idFaturamento)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                List<USUARIO> lstUsuario = (from fl in ent.FATURAMENTO_LOCACAO
                                            join fa in ent.FILA_APROVACAO on fl.FILA_ID equals fa.FILA_ID
                                            where fl.FATURAMENTO_ID == idFaturamento
                                            select fa.USUARIO).Distinct().ToList<USUARIO>();
                return lstUsuario;
            }
            catch
            {
                // Returns null rather than an empty list when the query fails, so callers must
                // check before mailing.
                return null;
            }
        }

        /// <summary>
        /// Approval rows of the period for the queues the user approves (FILA_APROVACAO).
        /// </summary>
        public List<BraraDor.FATURAMENTO_APROVACAO> ObterListaParaAprovar(int idUsuario, int idFaturamento)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                // The filter stays an IQueryable, so montarAprovacao runs it together with its
                // projection as one query. The Any keeps only print rows whose queue lists this
                // user. The user's queues with no print row in the period don't appear.
                return montarAprovacao(ent, idFaturamento, ent.FATURAMENTO_IMPRESSAO.Where(fi => fi.FATURAMENTO_ID == idFaturamento
                    && fi.FATURAMENTO_LOCACAO.FILA.FILA_APROVACAO.Any(fa => fa.USUARIO_ID == idUsuario)));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The code defines no rule of its own for this client variant, so it returns the plain
        /// list of ObterListaParaAprovar.
        /// </summary>
        public List<BraraDor.FATURAMENTO_APROVACAO> ObterListaParaAprovarSELLEZO(int idUsuario, int idFaturamento)
        {
            return ObterListaParaAprovar(idUsuario, idFaturamento);
        }

        /// <summary>
        /// Approval rows of the period for the queues at one site, for a user who approves the
        /// site's group in AGRUPAMENTO_APROVACAO (for the whole group or for that site).
        /// </summary>
        public List<BraraDor.FATURAMENTO_APROVACAO> ObterListaParaAprovarDiretorSME(int idUsuario, int idFaturamento, int idLocal)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                // A row with a null LOCAL_ID lets the user approve every site of the group; a row
                // with a site matches only that site. Example: a row for group 7 with no site
                // shows any idLocal in group 7, while a row for group 7 and site 12 shows only
                // idLocal 12. The site's own group must match the row either way.
                return montarAprovacao(ent, idFaturamento, ent.FATURAMENTO_IMPRESSAO.Where(fi => fi.FATURAMENTO_ID == idFaturamento
                    && fi.FATURAMENTO_LOCACAO.FILA.LOCAL_ID == idLocal
                    && ent.AGRUPAMENTO_APROVACAO.Any(aa => aa.USUARIO_ID == idUsuario && aa.AGRUPAMENTO_ID == fi.FATURAMENTO_LOCACAO.FILA.LOCAL.AGRUPAMENTO_ID && (aa.LOCAL_ID == null || aa.LOCAL_ID == idLocal))));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The code defines no rule of its own for the default variant, so it returns the plain
        /// list of ObterListaParaAprovarDiretorSME.
        /// </summary>
        public List<BraraDor.FATURAMENTO_APROVACAO> ObterListaParaAprovarDiretorSMEDefault(int idUsuario, int idFaturamento, int idLocal)
        {
            return ObterListaParaAprovarDiretorSME(idUsuario, idFaturamento, idLocal);
        }

        /// <summary>
        /// Approval rows of the period's approved queues (FATURAMENTO_FILA_APROVACAO) in one group.
        /// </summary>
        public List<BraraDor.FATURAMENTO_APROVACAO> ObterListaAprovados(int idAgrupamento, int idFaturamento)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                // The approval must belong to this period and to the row's queue; an approval from
                // another period does not count. Queues of the group without approval are left out
                // entirely.
                return montarAprovacao(ent, idFaturamento, ent.FATURAMENTO_IMPRESSAO.Where(fi => fi.FATURAMENTO_ID == idFaturamento
                    && fi.FATURAMENTO_LOCACAO.FILA.LOCAL.AGRUPAMENTO_ID == idAgrupamento
                    && ent.FATURAMENTO_FILA_APROVACAO.Any(a => a.FATURAMENTO_ID == idFaturamento && a.FILA_ID == fi.FATURAMENTO_LOCACAO.FILA_ID)));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Approval rows of every queue of the period for the approval report; semAprovacao keeps
        /// only the queues not yet approved. With idFaturamentoAnterior, DataIni is the date of
        /// the general counter position recorded for the printer in that period.
        /// </summary>
        public List<BraraDor.FATURAMENTO_APROVACAO> ObterListaParaAprovarRelatorio(int idFaturamento, int? idFaturamentoAnterior, bool semAprovacao)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                // With semAprovacao false, the left side of the OR is true and every print row
                // passes. With true, only rows whose queue has no approval in this period remain.
                List<BraraDor.FATURAMENTO_APROVACAO> lista = montarAprovacao(ent, idFaturamento, ent.FATURAMENTO_IMPRESSAO.Where(fi => fi.FATURAMENTO_ID == idFaturamento
                    && (!semAprovacao || !ent.FATURAMENTO_FILA_APROVACAO.Any(a => a.FATURAMENTO_ID == idFaturamento && a.FILA_ID == fi.FATURAMENTO_LOCACAO.FILA_ID))));
                // montarAprovacao has already set DataFim from this period's positions; this block
                // sets DataIni from the previous period's positions. Without
                // idFaturamentoAnterior, DataIni stays unset.
                if (idFaturamentoAnterior != null)
                {
                    // Loads the previous period's positions once and matches them in memory per
                    // row. A printer with no position there gets the date type's default value.
                    var posicoes = ent.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(c => c.FATURAMENTO_ID == idFaturamentoAnterior && c.TIPO_CONTADOR_ID == 1).ToList();
                    foreach (BraraDor.FATURAMENTO_APROVACAO f in lista)
                        f.DataIni = posicoes.Where(c => c.IMPRESSORA_ID == f.idImpressora).Select(c => c.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM).FirstOrDefault();
                }
                return lista;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The code defines no rule of its own for this client variant, so it returns the plain
        /// list of ObterListaParaAprovarRelatorio.
        /// </summary>
        public List<BraraDor.FATURAMENTO_APROVACAO> ObterListaParaAprovarRelatorioSELLEZO(int idFaturamento, int? idFaturamentoAnterior, bool semAprovacao)
        {
            return ObterListaParaAprovarRelatorio(idFaturamento, idFaturamentoAnterior, semAprovacao);
        }

        /// <summary>
        /// True when every queue billed in the period (in one group, or in all when idAgrupamento
        /// is null) has its FATURAMENTO_FILA_APROVACAO row; a failed query gives false.
        /// </summary>
        public bool TodasFilasAprovadas(int? idAgrupamento, int idFaturamento)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                // Asks whether no billed queue lacks an approval, so a period or group with no
                // FATURAMENTO_LOCACAO rows gives true. Example: a group with queues 10 and 11
                // where only 10 is approved finds 11, so the result is false.
                return !ent.FATURAMENTO_LOCACAO.Any(fl => fl.FATURAMENTO_ID == idFaturamento
                    && (idAgrupamento == null || fl.FILA.LOCAL.AGRUPAMENTO_ID == idAgrupamento)
                    && !ent.FATURAMENTO_FILA_APROVACAO.Any(a => a.FATURAMENTO_ID == idFaturamento && a.FILA_ID == fl.FILA_ID));
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// One row per group with queues billed in the period, by group name, with its group
        /// approval (FATURAMENTO_AGRUPAMENTO_APROVACAO) when there is one.
        /// </summary>
        public List<BraraDor.FATURAMENTO_APROVACAO> ObterListaAprovacaoAgru(int idFaturamento)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                // Takes groups from the queues billed in the period, so a group with no rental row
                // in the period is not listed. Distinct on the id and name pair runs in the
                // database.
                var agrupamentos = ent.FATURAMENTO_LOCACAO.Where(fl => fl.FATURAMENTO_ID == idFaturamento)
                    .Select(fl => new { fl.FILA.LOCAL.AGRUPAMENTO_ID, fl.FILA.LOCAL.AGRUPAMENTO.AGRUPAMENTO_DESCRICAO }).Distinct().ToList();
                // Loads the period's group approvals once and searches them in memory per group.
                // If a group has several approvals, the first loaded is shown.
                var aprovacoes = ent.FATURAMENTO_AGRUPAMENTO_APROVACAO.Where(a => a.FATURAMENTO_ID == idFaturamento).ToList();
                List<BraraDor.FATURAMENTO_APROVACAO> lista = new List<BraraDor.FATURAMENTO_APROVACAO>();
                foreach (var agr in agrupamentos.OrderBy(a => a.AGRUPAMENTO_DESCRICAO))
                {
                    FATURAMENTO_AGRUPAMENTO_APROVACAO aprovacao = aprovacoes.Where(a => a.AGRUPAMENTO_ID == agr.AGRUPAMENTO_ID).FirstOrDefault();
                    BraraDor.FATURAMENTO_APROVACAO f = new BraraDor.FATURAMENTO_APROVACAO();
                    f.Agrupamento = agr.AGRUPAMENTO_DESCRICAO;
                    // Groups not yet approved keep date, approver and register unset.
                    if (aprovacao != null)
                    {
                        f.DataAprovacao = aprovacao.FATURAMENTO_AGRUPAMENTO_APROVACAO_DATA;
                        f.Aprovador = aprovacao.FATURAMENTO_AGRUPAMENTO_APROVACAO_APROVADOR;
                        f.Registro = aprovacao.FATURAMENTO_AGRUPAMENTO_APROVACAO_REGISTRO_FUNCIONAL;
                    }
                    lista.Add(f);
                }
                return lista;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Builds one approval row per queue, printer and paper size from the given print rows,
        /// ordered by site, queue, printer and size. Counters come from the print rows (lowest
        /// start, highest end); QtdeMono sums print types 1 and 2, QtdeColor types 3 and 4 (null
        /// when the printer has no colour row), with their unit prices and totals; PrecoFixo is
        /// the monthly rental of the queue's equipment type and PrecoFixoFinal the rental billed;
        /// the approval comes from the queue's FATURAMENTO_FILA_APROVACAO row, DataFim and
        /// ContadorFinalColor from the period's positions (types 1 and 3).
        /// </summary>
        private List<BraraDor.FATURAMENTO_APROVACAO> montarAprovacao(LORNEVIKEntities ent, int idFaturamento, IQueryable<FATURAMENTO_IMPRESSAO> linhas)
        {
            // Flattens each print row with its rental, queue, site, printer and price-table data
            // in a single query. The grouping below then works in memory without touching
            // navigations again.
            var dados = (from fi in linhas
                         select new
                         {
                             fi.FATURAMENTO_LOCACAO_ID,
                             fi.FATURAMENTO_LOCACAO.FATURAMENTO_LOCACAO_VALOR,
                             fi.FATURAMENTO_LOCACAO.FILA_ID,
                             fi.FATURAMENTO_LOCACAO.FILA.FILA_NOME,
                             fi.FATURAMENTO_LOCACAO.FILA.LOCAL_ID,
                             fi.FATURAMENTO_LOCACAO.FILA.LOCAL.LOCAL_NOME,
                             fi.FATURAMENTO_LOCACAO.FILA.LOCAL.LOCAL_TIPO,
                             fi.FATURAMENTO_LOCACAO.FILA.LOCAL.LOCAL_RESPONSAVEL,
                             fi.FATURAMENTO_LOCACAO.FILA.LOCAL.AGRUPAMENTO.AGRUPAMENTO_DESCRICAO,
                             fi.FATURAMENTO_LOCACAO.FILA.TIPO_EQUIPAMENTO_ID,
                             fi.FATURAMENTO_LOCACAO.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_NOME,
                             CENTRO_CUSTO = fi.FATURAMENTO_LOCACAO.FILA.CENTRO_CUSTO_CLIENTE.CENTRO_CUSTO_CLIENTE_NOME,
                             fi.IMPRESSORA_ID,
                             fi.IMPRESSORA.IMPRESSORA_IP,
                             fi.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL,
                             fi.IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_COLORIDO,
                             fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID,
                             fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL.TAMANHO_PAPEL_DESCRICAO,
                             fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID,
                             fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO.TIPO_IMPRESSAO_DESCRICAO,
                             fi.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO,
                             fi.FATURAMENTO_IMPRESSAO_CONTADOR_INICIAL,
                             fi.FATURAMENTO_IMPRESSAO_CONTADOR_FINAL,
                             fi.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE
                         }).ToList();

            // The distinct printer and equipment-type ids limit the bulk loads below, and Contains
            // becomes an IN list. When no print row matches, the loads find nothing and the result
            // is an empty list.
            List<int> impressoras = dados.Select(d => d.IMPRESSORA_ID).Distinct().ToList();
            List<int> tipos = dados.Select(d => d.TIPO_EQUIPAMENTO_ID).Distinct().ToList();
            // Only counter types 1 and 3 of this period are loaded: type 1 gives DataFim and type
            // 3 gives ContadorFinalColor.
            var posicoes = ent.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(c => c.FATURAMENTO_ID == idFaturamento && impressoras.Contains(c.IMPRESSORA_ID) && (c.TIPO_CONTADOR_ID == 1 || c.TIPO_CONTADOR_ID == 3)).ToList();
            // Loads all queue approvals of the period, not only those for these queues, and
            // matches them by FILA_ID below.
            var aprovacoes = ent.FATURAMENTO_FILA_APROVACAO.Where(a => a.FATURAMENTO_ID == idFaturamento).ToList();
            // Loads only active rental prices. If one equipment type has several active prices,
            // the first loaded is used.
            var locacoes = ent.TIPO_EQUIPAMENTO_LOCACAO.Where(l => tipos.Contains(l.TIPO_EQUIPAMENTO_ID) && l.TIPO_EQUIPAMENTO_LOCACAO_ATIVO == true).ToList();

            List<BraraDor.FATURAMENTO_APROVACAO> lista = new List<BraraDor.FATURAMENTO_APROVACAO>();
            // Builds one output row per rental, printer and paper size, merging that combination's
            // print types into it. The site name and queue used for sorting are the same in every
            // row of a group, since the rental fixes the queue. Example: rows for rental 5,
            // printer 9, size A4 with types 1 and 3 become one row, with QtdeMono from type 1 and
            // QtdeColor from type 3.
            foreach (var g in dados.GroupBy(d => new { d.FATURAMENTO_LOCACAO_ID, d.IMPRESSORA_ID, d.TAMANHO_PAPEL_ID }).OrderBy(g => g.First().LOCAL_NOME).ThenBy(g => g.First().FILA_ID).ThenBy(g => g.Key.IMPRESSORA_ID).ThenBy(g => g.Key.TAMANHO_PAPEL_ID))
            {
                // Fields that depend only on the rental, printer or paper size are read from the
                // group's first row.
                var d = g.First();
                // Types 1 and 2 count as mono and types 3 and 4 as colour. Any other type id
                // enters neither sum but still shows in TipoImpressao and in the counters.
                var mono = g.Where(l => l.TIPO_IMPRESSAO_ID == 1 || l.TIPO_IMPRESSAO_ID == 2).ToList();
                var color = g.Where(l => l.TIPO_IMPRESSAO_ID == 3 || l.TIPO_IMPRESSAO_ID == 4).ToList();
                // Positions are matched by printer only, so two paper sizes of one printer get the
                // same DataFim and ContadorFinalColor.
                var posGeral = posicoes.Where(c => c.IMPRESSORA_ID == d.IMPRESSORA_ID && c.TIPO_CONTADOR_ID == 1).FirstOrDefault();
                var posColor = posicoes.Where(c => c.IMPRESSORA_ID == d.IMPRESSORA_ID && c.TIPO_CONTADOR_ID == 3).FirstOrDefault();
                var aprovacao = aprovacoes.Where(a => a.FILA_ID == d.FILA_ID).FirstOrDefault();
                var locacao = locacoes.Where(l => l.TIPO_EQUIPAMENTO_ID == d.TIPO_EQUIPAMENTO_ID).FirstOrDefault();

                BraraDor.FATURAMENTO_APROVACAO f = new BraraDor.FATURAMENTO_APROVACAO();
                f.Agrupamento = d.AGRUPAMENTO_DESCRICAO;
                f.TipoLocal = d.LOCAL_TIPO;
                f.idLocal = d.LOCAL_ID;
                f.LocalNome = d.LOCAL_NOME;
                f.Contato = d.LOCAL_RESPONSAVEL;
                f.idFila = d.FILA_ID;
                f.FilaNome = d.FILA_NOME;
                f.CentroCusto = d.CENTRO_CUSTO;
                f.TipoEquipamento = d.TIPO_EQUIPAMENTO_NOME;
                f.idImpressora = d.IMPRESSORA_ID;
                f.Serial = d.INVENTARIO_SERIAL;
                f.IP = d.IMPRESSORA_IP;
                f.EquipamentoColorido = d.EQUIPAMENTO_COLORIDO;
                f.idTamanho = d.TAMANHO_PAPEL_ID;
                f.Tamanho = d.TAMANHO_PAPEL_DESCRICAO;
                // Joins the distinct print-type descriptions of the combination with " / ", in the
                // order the rows came.
                f.TipoImpressao = string.Join(" / ", g.Select(l => l.TIPO_IMPRESSAO_DESCRICAO).Distinct());
                // Takes the lowest start and highest end across all print types of the
                // combination. Example: rows 1000–1500 and 1200–1300 give 1000 and 1500.
                f.ContadorInicial = g.Min(l => l.FATURAMENTO_IMPRESSAO_CONTADOR_INICIAL);
                f.ContadorFinal = g.Max(l => l.FATURAMENTO_IMPRESSAO_CONTADOR_FINAL);
                f.QtdeMono = mono.Sum(l => l.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE);
                // Null means the combination has no colour row at all, while 0 means colour rows
                // that billed nothing.
                f.QtdeColor = color.Count > 0 ? color.Sum(l => l.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE) : (long?)null;
                // The unit price comes from the first mono row, but the totals use each row's own
                // price. Example: 100 copies at 0.10 and 50 at 0.20 give PrecoUniMono 0.10 and
                // PrecoTotalMono 20.00.
                f.PrecoUniMono = mono.Select(l => l.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO).FirstOrDefault();
                // With no colour rows this is the type's default value.
                f.PrecoUniColor = color.Select(l => l.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO).FirstOrDefault();
                f.PrecoTotalMono = mono.Sum(l => l.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * l.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO);
                f.PrecoTotalColor = color.Sum(l => l.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * l.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO);
                // Adds only the copy totals; neither PrecoFixo nor PrecoFixoFinal is included.
                f.ValorTotal = f.PrecoTotalMono + f.PrecoTotalColor;
                // Is 0 when the equipment type has no active price or its monthly value is null.
                f.PrecoFixo = locacao != null ? locacao.TIPO_EQUIPAMENTO_LOCACAO_VALOR_MENSAL ?? 0 : 0;
                // Takes the rental billed on FATURAMENTO_LOCACAO, so every printer and paper size
                // row of the same rental repeats it.
                f.PrecoFixoFinal = d.FATURAMENTO_LOCACAO_VALOR;
                f.DataFim = posGeral != null ? posGeral.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM : null;
                f.ContadorFinalColor = posColor != null ? (long?)posColor.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE : null;
                // Without a queue approval in this period, the date, approver and register fields
                // stay unset.
                if (aprovacao != null)
                {
                    f.DataAprovacao = aprovacao.FATURAMENTO_FILA_APROVACAO_DATA;
                    f.Aprovador = aprovacao.FATURAMENTO_FILA_APROVACAO_APROVADOR;
                    f.Registro = aprovacao.FATURAMENTO_FILA_APROVACAO_REGISTRO_FUNCIONAL;
                }
                lista.Add(f);
            }
            return lista;
        }
    }
}
