/*
 * Reads, updates and reports on print queue (FILA) rows, each tied to a printer, a location with
 * its grouping and project, and an equipment type with its contract. Every method builds its own
 * LORNEVIKEntities context and runs LINQ that Entity Framework turns into SQL. Any exception is
 * caught and becomes false or null, so a caller cannot tell a failure from an empty result. The
 * methods share no state. filtrarFilas is the only helper: it returns a query that has not run
 * yet, bound to the caller's context, and both obterFilas overloads with filters and
 * obterFilasComAprovacao add to it before running it. The report methods build status, billing and
 * ranking rows from joins with toners and counter readings.
 */
using BraraDor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;

namespace WELMERA.Fila
{
    /// <summary>
    /// Each method opens its own LORNEVIKEntities context and does not dispose it, so entities it
    /// returns stay attached to that context.
    /// </summary>
    public class FilaDAO
    {
        /// <summary>
        /// Adds and saves in one step. Any exception, including one raised by the database on save,
        /// is returned as false, and the cause is not passed on.
        /// </summary>
        public bool inserirFila(FILA objFila)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();
                DB.FILA.Add(objFila);
                DB.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public FILA obterFila(int idFila)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();
                // FirstOrDefault gives null when no row has this id, so a null result can mean
                // either that nothing was found or that the query failed.
                var busca = DB.FILA.Where(p => p.FILA_ID == idFila).FirstOrDefault();
                return busca;

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Looks for a queue whose printer has this serial and is inactive. An active queue on an
        /// inactive printer is preferred. Only when none exists is an inactive queue on an inactive
        /// printer tried. Queues on active printers are never returned here.
        /// </summary>
        public FILA obterFilaImpDesativada(string serial)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();
                var busca = DB.FILA.Where(p => p.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL == serial && p.FILA_ATIVO == true && p.IMPRESSORA.IMPRESSORA_ATIVA == false).FirstOrDefault();

                // The second query runs only when the first one found nothing.
                if (busca == null)
                    busca = DB.FILA.Where(p => p.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL == serial && p.FILA_ATIVO == false && p.IMPRESSORA.IMPRESSORA_ATIVA == false).FirstOrDefault();
                return busca;

            }
            catch
            {
                return null;
            }
        }
        #region métodos get
        public List<FILA> obterFilas()
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();
                var filas = DB.FILA.Where(p => p.FILA_ATIVO == true).ToList();

                return filas;

            }
            catch (Exception e)
            {
                // The message and inner exception text are written to a fixed file, replacing its
                // previous contents, so only the latest failure is kept. The caller still receives
                // only null.
                String erro = e.Message + " - " + e.InnerException;
                File.WriteAllText("C:\\Dradanix\\errot.txt", erro);
                return null;
            }
        }

        /// <summary>
        /// Marks the queue inactive and stamps its removal date instead of deleting the row. The
        /// period-based queries below, which look at installation and removal dates, can still see
        /// the queue for dates before the removal.
        /// </summary>
        public bool desativarFila(int idFila, DateTime dtRetirada) {
			try
			{
                LORNEVIKEntities DB = new LORNEVIKEntities();

				// When no row has this id, fila is null and the next line throws, which the catch
				// turns into false.
				var fila = DB.FILA.Where(p => p.FILA_ID == idFila).FirstOrDefault();
				fila.FILA_ATIVO = false;
                fila.FILA_DATA_RETIRADA = dtRetirada;
                DB.SaveChanges();
				return true;
			} catch {
				return false;
			}
		}

        /// <summary>
        /// Name, observation, printer and cost centre are always overwritten, and a null
        /// centrocusto clears the cost centre. The removal date changes only when dtRetirada has a
        /// value. Returns false when the id is unknown or the save throws.
        /// </summary>
        public bool AtualizaFila(int idFila, DateTime? dtRetirada, int idImpressora, string nome, int? centrocusto, string observacao)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();

                var fila = DB.FILA.Where(p => p.FILA_ID == idFila).FirstOrDefault();
                if (fila != null)
                {
                    if (dtRetirada.HasValue)
                        fila.FILA_DATA_RETIRADA = dtRetirada.Value;
                    fila.FILA_NOME = nome;
                    fila.FILA_OBSERVACAO = observacao;
                    fila.IMPRESSORA_ID = idImpressora;
                    fila.CENTRO_CUSTO_CLIENTE_ID = centrocusto;
                    DB.SaveChanges();
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Billable queues of a contract whose time in place overlaps the period, whether or not
        /// they are still active. A null FILA_FATURA counts as billable; only false excludes a
        /// queue.
        /// </summary>
        public List<FILA> ObterFilasFaturamento(int idContrato, DateTime dtInicio, DateTime dtFim)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();

                // Take a period from day 1 to day 31. A queue installed on day -5 and removed on
                // day 10 is included. One removed exactly on day 1 is excluded, because removal
                // must be strictly after dtInicio. One installed on day 31 is also excluded.
                var filas = DB.FILA.Where(p => p.TIPO_EQUIPAMENTO.CONTRATO_ID == idContrato &&
                    p.FILA_DATA_INSTALACAO < dtFim && 
                    (p.FILA_DATA_RETIRADA == null || p.FILA_DATA_RETIRADA > dtInicio) && 
                    (p.FILA_FATURA == null || p.FILA_FATURA == true)).ToList();

                return filas;
            }
            catch
            {
                return null;
            }
        }

        public List<FILA> ObterFilasAgrupamento(int idAgrupamento)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();

                // For grouping 19 only, every active queue of equipment type 98 is added wherever
                // it is located, and Distinct drops repeated rows.
                if (idAgrupamento == 19)
                {
                    var filasAgrupamento = DB.FILA.Where(p => (p.LOCAL.AGRUPAMENTO.AGRUPAMENTO_ID == idAgrupamento || p.TIPO_EQUIPAMENTO_ID == 98) && p.FILA_ATIVO == true).Distinct().ToList();
                    return filasAgrupamento;
                }
                else
                {
                    var filasAgrupamento = DB.FILA.Where(p => p.LOCAL.AGRUPAMENTO.AGRUPAMENTO_ID == idAgrupamento && p.FILA_ATIVO == true).ToList();
                    return filasAgrupamento;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Changes only name, location and cost centre, and a null CentroCusto clears the cost
        /// centre. Returns false for an unknown id or a failed save.
        /// </summary>
        public bool AtualizarFilaGrid(int idFila, string FilaNome, int idLocal, int? CentroCusto)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();

                var fila = DB.FILA.Where(p => p.FILA_ID == idFila).FirstOrDefault();
                if (fila != null)
                {
                    fila.FILA_NOME = FilaNome;
                    fila.LOCAL_ID = idLocal;
                    fila.CENTRO_CUSTO_CLIENTE_ID = CentroCusto;
                    DB.SaveChanges();
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public List<FILA> ObterFilasSemBilhetagem(int qtdeDias, int idProjeto, DateTime dtDesde)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();

                // The inner query collects the printer ids that have a counter reading dated
                // strictly after dtDesde, limited to active queues and printers of the same
                // project. A queue is kept only when its printer is not among them. Because the
                // inner query uses the same context, the whole test runs as one SQL statement. A
                // reading dated exactly at dtDesde does not count, so that queue is still listed.
                var filasSemBilhetagem = DB.FILA.Where(f => f.LOCAL.AGRUPAMENTO.PROJETO_ID == idProjeto && f.FILA_ATIVO == true && f.IMPRESSORA.IMPRESSORA_ATIVA == true && !DB.CONTADOR_FISICO.Where(c => c.IMPRESSORA.FILA.LOCAL.AGRUPAMENTO.PROJETO_ID == idProjeto && c.IMPRESSORA.FILA.FILA_ATIVO == true && c.IMPRESSORA.IMPRESSORA_ATIVA == true && c.CONTADOR_FISICO_DATA > dtDesde).Select(c => c.IMPRESSORA_ID).Any(impressora_id => impressora_id == f.IMPRESSORA_ID)).Distinct().ToList();

                return filasSemBilhetagem;

            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// A null idProjeto returns every queue, inactive ones included. A given project keeps only
        /// active queues. The LOCAL field carries the location name.
        /// </summary>
        public List<BraraDor.IMPLANTADO> obterImplantado(int? idProjeto)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();
                // With a null idProjeto the condition is true for every row, so no filter applies
                // at all.
                var implantados = (from M in DB.FILA
                                   where (idProjeto == null || (M.LOCAL.AGRUPAMENTO.PROJETO_ID == idProjeto && M.FILA_ATIVO == true))
                                   select new BraraDor.IMPLANTADO()
                                   {
                                       PROJETO = M.LOCAL.AGRUPAMENTO.PROJETO.PROJETO_NOME,
                                       AGRUPAMENTO = M.LOCAL.AGRUPAMENTO.AGRUPAMENTO_DESCRICAO,
                                       DATA_INSTALACAO = M.FILA_DATA_INSTALACAO,
                                       EQUIPAMENTO = M.IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO,
                                       LOCAL = M.LOCAL.LOCAL_NOME,
                                       BAIRRO = M.LOCAL.LOCAL_BAIRRO,
                                       CEP = M.LOCAL.LOCAL_CEP,
                                       CIDADE = M.LOCAL.CIDADE.CIDADE_NOME,
                                       COMPLEMENTO = M.LOCAL.LOCAL_COMPLEMENTO,
                                       ENDERECO = M.LOCAL.LOCAL_ENDERECO,
                                       NUMERO = M.LOCAL.LOCAL_NUMERO,
                                       TIPO = M.LOCAL.LOCAL_TIPO,
                                       FILA = M.FILA_NOME,
                                       IP = M.IMPRESSORA.IMPRESSORA_IP,
                                       SERIAL = M.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL
                                   });

                // The descending sort by project name is added to the query and runs in the
                // database when ToList executes it.
                return implantados.OrderByDescending(p => p.PROJETO).ToList();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// One row per queue of the project whose printer has logical billing records in that
        /// project. Inactive queues are included and labelled as such. Queues whose printer has no
        /// such record drop out because the join is an inner join.
        /// </summary>
        public List<EQUIPAMENTOS> obterEquipamentos(int idProjeto)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();

                var fila = DB.FILA;

                // Groups the project's logical billing records by printer and keeps each printer's
                // latest date. This stays a query, so the join below runs in SQL.
                var bilhetadas = from b in DB.BILHETAGEM_LOGICA
                                 where b.PROJETO_ID == idProjeto
                                 group b by new { b.IMPRESSORA_ID } into g
                                 select new
                                 {
                                     g.Key.IMPRESSORA_ID,
                                     Data = g.Max(p => p.BILHETAGEM_LOGICA_DATA)
                                 };


                var equipamentos = (from F in fila
                                    join BL in bilhetadas on F.IMPRESSORA_ID equals BL.IMPRESSORA_ID
                                    where F.LOCAL.AGRUPAMENTO.PROJETO_ID == idProjeto
                                    select new BraraDor.EQUIPAMENTOS()
                                    {
                                        // The ink values are fixed constants chosen by the colour
                                        // flag, not read from any table. A colour device gets 100,
                                        // 54, 47 and 45 for black, cyan, magenta and yellow. Any
                                        // other device gets 62 for black and 0 for the other
                                        // three.
                                        LOCAL = F.LOCAL.LOCAL_NOME,
                                        PROJETO = F.LOCAL.AGRUPAMENTO.PROJETO.PROJETO_NOME,
                                        FILA_NOME = F.FILA_NOME,
                                        ATIVO = (F.FILA_ATIVO == true) ? "ATIVO" : "DESATIVADO",
                                        SERIAL = F.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL,
                                        DESCRICAO = F.IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO,
                                        DATA = BL.Data,
                                        PRETO = (F.IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_COLORIDO == true) ? 100 : 62,
                                        CIANO = (F.IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_COLORIDO == true) ? 54 : 0,
                                        MAGENTA = (F.IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_COLORIDO == true) ? 47 : 0,
                                        AMARELO = (F.IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_COLORIDO == true) ? 45 : 0
                                    }).ToList();

                return equipamentos;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// The active queue whose active printer has this serial; null when none.
        /// </summary>
        public FILA obterFila(string serial)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();
                // With no ordering, when several active queues share this serial, which of them
                // comes back is not fixed.
                var busca = DB.FILA.Where(p => p.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL == serial && p.FILA_ATIVO == true && p.IMPRESSORA.IMPRESSORA_ATIVA == true).FirstOrDefault();
                return busca;
            }
            catch
            {
                return null;
            }
        }

        // Filtros comuns de obterFilas e obterFilasComAprovacao; um argumento null não filtra.
        private IQueryable<FILA> filtrarFilas(LORNEVIKEntities DB, int? idContrato, int? idTipoEquipamento, int? idCliente, int? idProjeto, int? idAgrupamento, int? idEquipamento, int? idLocal, bool? bRede)
        {
            // The query has not run yet and is bound to DB, so callers must add clauses and call
            // ToList on that same context. Each null argument makes its clause true for every row.
            // For example, passing only idProjeto 5 gives all active queues of project 5, across
            // every contract, type and location.
            return DB.FILA.Where(p => p.FILA_ATIVO == true
                && (idContrato == null || p.TIPO_EQUIPAMENTO.CONTRATO_ID == idContrato)
                && (idTipoEquipamento == null || p.TIPO_EQUIPAMENTO_ID == idTipoEquipamento)
                && (idCliente == null || p.LOCAL.AGRUPAMENTO.PROJETO.CLIENTE_ID == idCliente)
                && (idProjeto == null || p.LOCAL.AGRUPAMENTO.PROJETO_ID == idProjeto)
                && (idAgrupamento == null || p.LOCAL.AGRUPAMENTO_ID == idAgrupamento)
                && (idEquipamento == null || p.TIPO_EQUIPAMENTO.EQUIPAMENTO_ID == idEquipamento)
                && (idLocal == null || p.LOCAL_ID == idLocal)
                && (bRede == null || p.IMPRESSORA.IMPRESSORA_REDE == bRede));
        }

        public List<FILA> obterFilas(int? idContrato, int? idTipoEquipamento, int? idCliente, int? idProjeto, int? idAgrupamento, int? idEquipamento, int? idLocal, bool? bRede)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();
                var filas = filtrarFilas(DB, idContrato, idTipoEquipamento, idCliente, idProjeto, idAgrupamento, idEquipamento, idLocal, bRede).ToList();
                return filas;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// As obterFilas, limited to the queues the user approves (FILA_APROVACAO).
        /// </summary>
        public List<FILA> obterFilasComAprovacao(int? idContrato, int? idTipoEquipamento, int? idCliente, int? idProjeto, int? idAgrupamento, int? idEquipamento, int? idLocal, bool? bRede, int idUsuario)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();
                // The approval test is an Any over FILA_APROVACAO on the same context, so it
                // becomes part of the one SQL query. A queue with several approval rows for the
                // user still appears only once, because Any only tests that a row exists.
                var filas = filtrarFilas(DB, idContrato, idTipoEquipamento, idCliente, idProjeto, idAgrupamento, idEquipamento, idLocal, bRede)
                    .Where(p => DB.FILA_APROVACAO.Any(a => a.FILA_ID == p.FILA_ID && a.USUARIO_ID == idUsuario)).ToList();
                return filas;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// One row per active queue and active toner of its printer (a queue whose printer has no
        /// active toner gives one row with no toner), with the last general counter.
        /// </summary>
        public List<STATUS_EQUIPAMENTO> statusFila(int? idProjeto, int? idAgrupamento, int? idLocal, int? idContrato)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();
                // The group join followed by DefaultIfEmpty makes a left outer join, so t is null
                // for a queue whose printer has no active toner.
                var status = from f in DB.FILA
                             join t in DB.TONERs.Where(t => t.TONER_ATIVO == true) on f.IMPRESSORA_ID equals t.IMPRESSORA_ID into toners
                             from t in toners.DefaultIfEmpty()
                             where f.FILA_ATIVO == true
                                   && (idProjeto == null || f.LOCAL.AGRUPAMENTO.PROJETO_ID == idProjeto)
                                   && (idAgrupamento == null || f.LOCAL.AGRUPAMENTO_ID == idAgrupamento)
                                   && (idLocal == null || f.LOCAL_ID == idLocal)
                                   && (idContrato == null || f.TIPO_EQUIPAMENTO.CONTRATO_ID == idContrato)
                             select new STATUS_EQUIPAMENTO
                             {
                                 // The casts to int? let the toner columns come back null on rows
                                 // without a toner. _ULTIMO_CONTADOR is the highest type-1
                                 // quantity ever recorded for the printer, not the latest-dated
                                 // one. The long? cast gives null instead of failing when the
                                 // printer has no reading. A printer with four active toners
                                 // yields four rows that share the same counter.
                                 _AGRUPAMENTO = f.LOCAL.AGRUPAMENTO.AGRUPAMENTO_DESCRICAO,
                                 _FILA_ID = f.FILA_ID,
                                 _FILA_NOME = f.FILA_NOME,
                                 _IMPRESSORA_ID = f.IMPRESSORA_ID,
                                 _IP = f.IMPRESSORA.IMPRESSORA_IP,
                                 _EQUIPAMENTO = f.IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO,
                                 _INVENTARIO_SERIAL = f.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL,
                                 _TONER_ID = (int?)t.TONER_ID,
                                 _COLOR_ID = (int?)t.TIPO_TONER_ID,
                                 _COLOR = t.TIPO_TONER.TIPO_TONER_DESCRICAO,
                                 _RENDIMENTO = t.TONER_RENDIMENTO_FABRICANTE,
                                 _LOCAL_NOME = f.LOCAL.LOCAL_NOME,
                                 _LOCAL_CODIGO = f.LOCAL.LOCAL_CODIGO,
                                 _LOCAL_TELEFONE = f.LOCAL.LOCAL_TELEFONE,
                                 _LOCAL_RESPONSAVEL = f.LOCAL.LOCAL_RESPONSAVEL,
                                 _ULTIMO_CONTADOR = DB.CONTADOR_FISICO.Where(c => c.IMPRESSORA_ID == f.IMPRESSORA_ID && c.TIPO_CONTADOR_ID == 1).Max(c => (long?)c.CONTADOR_FISICO_QUANTIDADE)
                             };

                return status.OrderBy(s => s._FILA_NOME).ToList();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Queues in place on data whose printer is active, with the last general counter read up
        /// to data and its date. _COLOR_ID is 1 for colour devices and 0 otherwise.
        /// </summary>
        public List<STATUS_EQUIPAMENTO> FilasBilhetagemManual(int? idCliente, int? idProjeto, int? idAgrupamento, int? idLocal, int? idContrato, DateTime data)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();
                // A queue counts as in place on data when it was installed on or before that day
                // and not removed, or removed after it. FILA_ATIVO is not checked, so a queue
                // deactivated later still appears for an earlier date.
                var status = from f in DB.FILA
                             where f.FILA_DATA_INSTALACAO <= data
                                   && (f.FILA_DATA_RETIRADA == null || f.FILA_DATA_RETIRADA > data)
                                   && f.IMPRESSORA.IMPRESSORA_ATIVA == true
                                   && (idCliente == null || f.LOCAL.AGRUPAMENTO.PROJETO.CLIENTE_ID == idCliente)
                                   && (idProjeto == null || f.LOCAL.AGRUPAMENTO.PROJETO_ID == idProjeto)
                                   && (idAgrupamento == null || f.LOCAL.AGRUPAMENTO_ID == idAgrupamento)
                                   && (idLocal == null || f.LOCAL_ID == idLocal)
                                   && (idContrato == null || f.TIPO_EQUIPAMENTO.CONTRATO_ID == idContrato)
                             select new STATUS_EQUIPAMENTO
                             {
                                 // Both subqueries look only at type-1 readings dated up to data.
                                 // The highest quantity and the latest date are taken separately,
                                 // so they need not come from the same reading. For example,
                                 // readings (day 3, 500) and (day 5, 480) give 500 and day 5. The
                                 // toner fields are left unset.
                                 _AGRUPAMENTO = f.LOCAL.AGRUPAMENTO.AGRUPAMENTO_DESCRICAO,
                                 _FILA_ID = f.FILA_ID,
                                 _FILA_NOME = f.FILA_NOME,
                                 _IMPRESSORA_ID = f.IMPRESSORA_ID,
                                 _IP = f.IMPRESSORA.IMPRESSORA_IP,
                                 _EQUIPAMENTO = f.IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO,
                                 _INVENTARIO_SERIAL = f.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL,
                                 _COLOR_ID = f.IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_COLORIDO ? 1 : 0,
                                 _LOCAL_NOME = f.LOCAL.LOCAL_NOME,
                                 _LOCAL_CODIGO = f.LOCAL.LOCAL_CODIGO,
                                 _LOCAL_TELEFONE = f.LOCAL.LOCAL_TELEFONE,
                                 _LOCAL_RESPONSAVEL = f.LOCAL.LOCAL_RESPONSAVEL,
                                 _ULTIMO_CONTADOR = DB.CONTADOR_FISICO.Where(c => c.IMPRESSORA_ID == f.IMPRESSORA_ID && c.TIPO_CONTADOR_ID == 1 && c.CONTADOR_FISICO_DATA <= data).Max(c => (long?)c.CONTADOR_FISICO_QUANTIDADE),
                                 _TONER_DATA_ULTIMA_BILHETAGEM = DB.CONTADOR_FISICO.Where(c => c.IMPRESSORA_ID == f.IMPRESSORA_ID && c.TIPO_CONTADOR_ID == 1 && c.CONTADOR_FISICO_DATA <= data).Max(c => c.CONTADOR_FISICO_DATA)
                             };

                return status.OrderBy(s => s._FILA_NOME).ToList();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Pages of each printer in the period from its physical counters: the rise of the general
        /// counter (type 1) and of the colour counter (type 3) between the first and last reading
        /// in the period. Largest total first.
        /// </summary>
        public List<RANKING_IMPRESSAO> obterRankingImpressora(int idProjeto, int? idContrato, int? idAgrupamento, DateTime dtInicio, DateTime dtFim)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();
                // Both ends of the date range are inclusive. The project, contract and grouping
                // filters reach the queue through the printer's FILA navigation.
                var ranking = from c in DB.CONTADOR_FISICO
                              where c.IMPRESSORA.FILA.LOCAL.AGRUPAMENTO.PROJETO_ID == idProjeto
                                    && (idContrato == null || c.IMPRESSORA.FILA.TIPO_EQUIPAMENTO.CONTRATO_ID == idContrato)
                                    && (idAgrupamento == null || c.IMPRESSORA.FILA.LOCAL.AGRUPAMENTO_ID == idAgrupamento)
                                    && c.CONTADOR_FISICO_DATA >= dtInicio && c.CONTADOR_FISICO_DATA <= dtFim
                                    && (c.TIPO_CONTADOR_ID == 1 || c.TIPO_CONTADOR_ID == 3)
                              group c by new
                              {
                                  // Every other field in the key is reached through the same
                                  // printer, so grouping still gives one group per printer. Those
                                  // fields are carried so the mapping below can read them from
                                  // Key.
                                  c.IMPRESSORA_ID,
                                  c.IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO,
                                  c.IMPRESSORA.FILA.FILA_NOME,
                                  c.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL,
                                  c.IMPRESSORA.IMPRESSORA_IP,
                                  c.IMPRESSORA.FILA.LOCAL.LOCAL_NOME,
                                  c.IMPRESSORA.FILA.CENTRO_CUSTO_CLIENTE.CENTRO_CUSTO_CLIENTE_NOME
                              } into g
                              select new
                              {
                                  // The conditional turns readings of the other type into null,
                                  // which Max and Min skip, and ?? 0 covers a printer with no
                                  // reading of that type. Take type-1 readings 1000, 1500 and 1800
                                  // and type-3 readings 200 and 350. Total is 800 and Cor is 150,
                                  // so PAG_MONO is 650. A single reading of a type gives 0.
                                  g.Key,
                                  Total = (g.Max(x => x.TIPO_CONTADOR_ID == 1 ? x.CONTADOR_FISICO_QUANTIDADE : null) ?? 0) - (g.Min(x => x.TIPO_CONTADOR_ID == 1 ? x.CONTADOR_FISICO_QUANTIDADE : null) ?? 0),
                                  Cor = (g.Max(x => x.TIPO_CONTADOR_ID == 3 ? x.CONTADOR_FISICO_QUANTIDADE : null) ?? 0) - (g.Min(x => x.TIPO_CONTADOR_ID == 3 ? x.CONTADOR_FISICO_QUANTIDADE : null) ?? 0)
                              };

                // ToList runs the grouped query in the database. The mapping, the mono subtraction
                // and the descending sort by PAG_TOTAL then happen in memory.
                return ranking.ToList().Select(r => new RANKING_IMPRESSAO
                {
                    DESCRICAO = r.Key.EQUIPAMENTO_DESCRICAO,
                    FILA_NOME = r.Key.FILA_NOME,
                    SERIAL = r.Key.INVENTARIO_SERIAL,
                    IP = r.Key.IMPRESSORA_IP,
                    LOCAL = r.Key.LOCAL_NOME,
                    CENTRO_CUSTO = r.Key.CENTRO_CUSTO_CLIENTE_NOME,
                    PAG_TOTAL = r.Total,
                    PAG_COLORIDAS = r.Cor,
                    PAG_MONO = r.Total - r.Cor
                }).OrderByDescending(p => p.PAG_TOTAL).ToList();
            }
            catch
            {
                return null;
            }
        }
        #endregion
    }
}
