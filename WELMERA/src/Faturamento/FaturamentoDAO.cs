/*
 * Reads and writes billing periods (FATURAMENTO) and their child rows (counter positions, logs,
 * print rows, rental rows, discounts, other values, accessories) through an Entity Framework
 * context, and builds report rows from them. Every public method creates its own LORNEVIKEntities,
 * runs one query or one change, and turns any exception into null, false or 0; only a few also
 * pass an error text back. Most lookups select periods by project, contract, the active and
 * finalized flags, the release flag and a numeric status id. The report methods share
 * linhasFaturamento, which composes the filtered print-row query, and montarRelatorio, which runs
 * it and folds the rows into one report line per period, rental row and printer. The apaga*
 * methods each delete one kind of child row and save on their own, so a failure partway through a
 * sequence of them leaves the earlier deletions in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Data.Entity;
using System.Linq.Expressions;

using BraraDor;

namespace WELMERA.Faturamento
{
    /// <summary>
    /// Holds no fields. Every method opens a new context, so an entity returned by one call is not
    /// tracked by the context of another; a caller changes a stored period through
    /// atualizaFaturamento or desativarFaturamento, which reload the row by id in their own
    /// context.
    /// </summary>
    public class FaturamentoDAO
    {

        /// <summary>
        /// Adds the given entity to a new context and saves it. Returns true with result empty on
        /// success; on any exception it returns false and puts the exception's stack trace, not its
        /// message, in result.
        /// </summary>
        public Boolean inserirFaturamento(FATURAMENTO objFaturamento, ref string result)
        {
            // Cleared first, so a caller that reuses the variable sees an empty string after a
            // successful insert.
            result = string.Empty;
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                objEntities.FATURAMENTO.Add(objFaturamento);
                objEntities.SaveChanges();

                return true;

            }
            catch (Exception ex)
            {
                // Only the stack trace is kept, so the exception type and message do not reach the
                // caller.
                result = ex.StackTrace;
                return false;
            }
        }

        /// <summary>
        /// Looks the period up by id alone. The active flag is not checked, so a deactivated period
        /// is returned as well; null means no row or a failed query.
        /// </summary>
        public FATURAMENTO obterFaturamento(int idFaturamento)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var faturamento = objEntities.FATURAMENTO.Where(p => p.FATURAMENTO_ID == idFaturamento).FirstOrDefault();
                return faturamento;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Picks among the project and contract's active periods, finalized or open, the one with
        /// the latest FATURAMENTO_DATA_FINAL.
        /// </summary>
        public FATURAMENTO obterUltimoFaturamento(int idProjeto, int idContrato)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                // If two periods share the latest end date, the ordering has no tie-breaker, so
                // which one comes back is up to the database.
                var faturamento = objEntities.FATURAMENTO.Where(p => p.PROJETO_ID == idProjeto && p.CONTRATO_ID == idContrato && p.FATURAMENTO_ATIVO == true).OrderByDescending(p => p.FATURAMENTO_DATA_FINAL).FirstOrDefault();
                return faturamento;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Active periods of the project and contract that are not finalized; the query has no
        /// ordering, so with more than one open period the row returned is whichever the database
        /// yields first. ObtemFaturamentoAberto runs the same filter.
        /// </summary>
        public FATURAMENTO obterFaturamentoAberto(int idProjeto, int idContrato)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var faturamento = objEntities.FATURAMENTO.Where(p => p.PROJETO_ID == idProjeto && p.CONTRATO_ID == idContrato && p.FATURAMENTO_ATIVO == true && p.FATURAMENTO_FINALIZADO == false).FirstOrDefault();
                return faturamento;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Each nullable argument set to null drops its condition. For example idContrato null,
        /// bFinalizado false and idStatusFaturamento null give every active open period of the
        /// project across all its contracts; only inactive periods are always left out.
        /// </summary>
        public List<FATURAMENTO> obterListaFaturamento(int idProjeto, int? idContrato, bool? bFinalizado, int? idStatusFaturamento)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var lista = objEntities.FATURAMENTO.Where(p => p.PROJETO_ID == idProjeto && (idContrato == null || p.CONTRATO_ID == idContrato) && p.FATURAMENTO_ATIVO == true && (bFinalizado == null || bFinalizado == p.FATURAMENTO_FINALIZADO) && (idStatusFaturamento == null || idStatusFaturamento == p.FATURAMENTO_STATUS_ID)).ToList();
                return lista;

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Same pattern as obterListaFaturamento, but keyed on the contract alone, so periods of
        /// every project under that contract are included.
        /// </summary>
        public List<FATURAMENTO> obterListaFaturamentoContrato(int idContrato, bool? bFinalizado)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var lista = objEntities.FATURAMENTO.Where(p => p.CONTRATO_ID == idContrato && p.FATURAMENTO_ATIVO == true && (bFinalizado == null || bFinalizado == p.FATURAMENTO_FINALIZADO)).ToList();
                return lista;

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Soft delete: sets the active flag to false and keeps the row.
        /// </summary>
        public Boolean desativarFaturamento(int idFaturamento)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var fat = objEntities.FATURAMENTO.Where(p => p.FATURAMENTO_ID == idFaturamento).FirstOrDefault();
                // When no row has the id, fat is null and this line throws; the catch then returns
                // false, which is how a missing id is reported.
                fat.FATURAMENTO_ATIVO = false;
                objEntities.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reloads the stored row by fat's id and copies onto it only the nine fields below; dates,
        /// project, contract and other columns keep their stored values whatever fat holds.
        /// </summary>
        public Boolean atualizaFaturamento(FATURAMENTO fat)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var objPesq = objEntities.FATURAMENTO.Where(p => p.FATURAMENTO_ID == fat.FATURAMENTO_ID).FirstOrDefault();
                // When no row matches, nothing is changed and the method still returns true, so
                // true does not prove a row was updated.
                if (objPesq != null)
                {
                    objPesq.FATURAMENTO_VALOR_IMPRESSAO = fat.FATURAMENTO_VALOR_IMPRESSAO;
                    objPesq.FATURAMENTO_VALOR_LOCACAO = fat.FATURAMENTO_VALOR_LOCACAO;
                    objPesq.FATURAMENTO_OUTROS_VALORES = fat.FATURAMENTO_OUTROS_VALORES;
                    objPesq.FATURAMENTO_VALOR_DESCONTO = fat.FATURAMENTO_VALOR_DESCONTO;
                    objPesq.FATURAMENTO_FINALIZADO = fat.FATURAMENTO_FINALIZADO;
                    objPesq.FATURAMENTO_ATIVO = fat.FATURAMENTO_ATIVO;
                    objPesq.FATURAMENTO_LIBERADO_APROVACAO = fat.FATURAMENTO_LIBERADO_APROVACAO;
                    objPesq.FATURAMENTO_STATUS_ID = fat.FATURAMENTO_STATUS_ID;
                    objPesq.FATURAMENTO_DATA_LIBERADO_APROVACAO = fat.FATURAMENTO_DATA_LIBERADO_APROVACAO;
                }
                // Saves only the changes of this new context, that is, the copied fields.
                objEntities.SaveChanges();
                return true;

            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Counter reading of the printer and counter type taken from finalized periods. The
        /// highest FATURAMENTO_ID stands for the latest period: with positions in finalized periods
        /// 10 and 12 the one from 12 is returned. The period's active flag is not checked.
        /// </summary>
        public FATURAMENTO_COTADOR_FISICO_POSICAO obterContadorAnterior(int idImpressora, int idTipoContador)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var lAnt = (from p in objEntities.FATURAMENTO_COTADOR_FISICO_POSICAO
                            join f in objEntities.FATURAMENTO on p.FATURAMENTO_ID equals f.FATURAMENTO_ID
                            where p.IMPRESSORA_ID == idImpressora && p.TIPO_CONTADOR_ID == idTipoContador && f.FATURAMENTO_FINALIZADO == true
                            select p).OrderByDescending(m => m.FATURAMENTO_ID).FirstOrDefault();
                return lAnt;
                
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Adds one log row for a period and saves it; false on any exception.
        /// </summary>
        public Boolean inserirLogFaturamento(LOG_FATURAMENTO objLogFaturamento)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                objEntities.LOG_FATURAMENTO.Add(objLogFaturamento);
                objEntities.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Adds one counter position and saves it; false on any exception.
        /// </summary>
        public Boolean inserirContadorPosicao(FATURAMENTO_COTADOR_FISICO_POSICAO contPosicao)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                objEntities.FATURAMENTO_COTADOR_FISICO_POSICAO.Add(contPosicao);
                objEntities.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Loads every log row of the period, marks each for removal and sends all deletions in one
        /// SaveChanges call. With no rows it saves nothing and still returns true.
        /// </summary>
        public Boolean apagaFaturamentoLog(int idFaturamento)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var listaLog = (from l in objEntities.LOG_FATURAMENTO
                                where l.FATURAMENTO_ID == idFaturamento
                                select l).ToList();
                foreach (var itemLog in listaLog)
                {
                    objEntities.LOG_FATURAMENTO.Remove(itemLog);
                }

                objEntities.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes the period's print rows in the same way as apagaFaturamentoLog.
        /// </summary>
        public Boolean apagaFaturamentoImp(int idFaturamento)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var listaLog = (from l in objEntities.FATURAMENTO_IMPRESSAO
                                where l.FATURAMENTO_ID == idFaturamento
                                select l).ToList();
                foreach (var itemLog in listaLog)
                {
                    objEntities.FATURAMENTO_IMPRESSAO.Remove(itemLog);
                }

                objEntities.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes the period's counter positions in the same way as apagaFaturamentoLog.
        /// </summary>
        public Boolean apagaFaturamentoContad(int idFaturamento)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var listaLog = (from l in objEntities.FATURAMENTO_COTADOR_FISICO_POSICAO
                                where l.FATURAMENTO_ID == idFaturamento
                                select l).ToList();
                foreach (var itemLog in listaLog)
                {
                    objEntities.FATURAMENTO_COTADOR_FISICO_POSICAO.Remove(itemLog);
                }

                objEntities.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes the period's rental rows (FATURAMENTO_LOCACAO) in the same way as
        /// apagaFaturamentoLog.
        /// </summary>
        public Boolean apagaFaturamentoFila(int idFaturamento)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var listaLog = (from l in objEntities.FATURAMENTO_LOCACAO
                                where l.FATURAMENTO_ID == idFaturamento
                                select l).ToList();
                foreach (var itemLog in listaLog)
                {
                    objEntities.FATURAMENTO_LOCACAO.Remove(itemLog);
                }

                objEntities.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes the period's other-value rows, active or not, in the same way as
        /// apagaFaturamentoLog.
        /// </summary>
        public Boolean apagaFaturamentoOutros(int idFaturamento)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var listaLog = (from l in objEntities.FATURAMENTO_OUTROS_VALOES
                                where l.FATURAMENTO_ID == idFaturamento
                                select l).ToList();
                foreach (var itemLog in listaLog)
                {
                    objEntities.FATURAMENTO_OUTROS_VALOES.Remove(itemLog);
                }

                objEntities.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Same filter as obterFaturamentoAberto, written as query syntax; also unordered.
        /// </summary>
        public FATURAMENTO ObtemFaturamentoAberto(int idProjeto, int idContrato)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var objPesq = (from pr in objEntities.FATURAMENTO where pr.FATURAMENTO_ATIVO == true && pr.PROJETO_ID == idProjeto && pr.CONTRATO_ID == idContrato && pr.FATURAMENTO_FINALIZADO == false select pr).FirstOrDefault();

                return objPesq;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Latest active period of the contract, by end date, with status id 4 or higher, in any
        /// project and finalized or not.
        /// </summary>
        public FATURAMENTO ObtemFaturamentoPrevisao(int idContrato)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var objPesq = (from pr in objEntities.FATURAMENTO where pr.FATURAMENTO_ATIVO == true && pr.CONTRATO_ID == idContrato && pr.FATURAMENTO_STATUS_ID >= 4 orderby pr.FATURAMENTO_DATA_FINAL descending select pr).FirstOrDefault();

                return objPesq;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The active period of the same project and contract with the highest id below idFatAtual,
        /// so ids are used as the sequence of periods. With active periods 5, 8 and 11 and
        /// idFatAtual 11 it returns 8; the finalized flag is not checked.
        /// </summary>
        public FATURAMENTO ObtemFaturamentoAnterior(int idProjeto, int idContrato, int idFatAtual)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var objPesq = (from pr in objEntities.FATURAMENTO where pr.FATURAMENTO_ATIVO == true && pr.PROJETO_ID == idProjeto && pr.CONTRATO_ID == idContrato && pr.FATURAMENTO_ID < idFatAtual orderby pr.FATURAMENTO_ID descending select pr).FirstOrDefault();

                return objPesq;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The position of one printer and counter type stored for the given period; null when
        /// none.
        /// </summary>
        public FATURAMENTO_COTADOR_FISICO_POSICAO obterContadorPosicao(int idfaturamento, int idImpressora, int idTipoContador)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var lPos = (from ant in objEntities.FATURAMENTO_COTADOR_FISICO_POSICAO where ant.FATURAMENTO_ID == idfaturamento && ant.IMPRESSORA_ID == idImpressora && ant.TIPO_CONTADOR_ID == idTipoContador select ant).FirstOrDefault();

                return lPos;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Every position stored for the period, for all printers and counter types.
        /// </summary>
        public List<FATURAMENTO_COTADOR_FISICO_POSICAO> obterFaturamentoContadorPosicao(int idfaturamento)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var lPos = (from ant in objEntities.FATURAMENTO_COTADOR_FISICO_POSICAO where ant.FATURAMENTO_ID == idfaturamento select ant).ToList();

                return lPos;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The first active period, in any project or contract, with status id 1 that is neither
        /// released for approval nor finalized. The query has no ordering.
        /// </summary>
        public FATURAMENTO ObterProximoFaturamentoFechar(out string erro)
        {
            erro = string.Empty;
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var objPesq = (from fat in objEntities.FATURAMENTO
                               where fat.FATURAMENTO_ATIVO == true &&
                               fat.FATURAMENTO_STATUS_ID == 1 &&
                               fat.FATURAMENTO_LIBERADO_APROVACAO == false &&
                               fat.FATURAMENTO_FINALIZADO == false
                               select fat).FirstOrDefault();
                return objPesq;
            }
            catch (Exception execp)
            {
                // Concatenating a null InnerException adds nothing, so the text then ends in " -
                // ".
                erro = execp.Message + " - " + execp.InnerException;
                return null;
            }
        }

        /// <summary>
        /// First active period with status id 7, in any project; no ordering.
        /// </summary>
        public FATURAMENTO ObterFaturamentoAtualizarCota()
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var objPesq = (from fat in objEntities.FATURAMENTO
                               where fat.FATURAMENTO_ATIVO == true &&
                               fat.FATURAMENTO_STATUS_ID == 7
                               select fat).FirstOrDefault();
                return objPesq;
            }
            catch
            {
                return null;
            }

        }

        /// <summary>
        /// Periods of the project with status id 4; the active flag is not checked.
        /// </summary>
        public List<FATURAMENTO> obterFaturamentoAprovar(int idProjeto)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var objPesq = (from p in objEntities.FATURAMENTO
                               where p.FATURAMENTO_STATUS_ID == 4 &&
                               p.PROJETO_ID == idProjeto
                               select p).ToList();


                return objPesq;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Periods of every project with status id 4 that already have a release date.
        /// </summary>
        public List<FATURAMENTO> obterFaturamentoPendentefinalizar()
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var objPesq = (from p in objEntities.FATURAMENTO
                               where p.FATURAMENTO_STATUS_ID == 4 &&
                               p.FATURAMENTO_DATA_LIBERADO_APROVACAO != null
                               select p).ToList();


                return objPesq;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Of the project's released periods with status id 4, 5 or 6, the one with the highest id;
        /// the active flag is not checked.
        /// </summary>
        public FATURAMENTO obterFaturamentoRelatorioFinal(int idProjeto)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var objPesq = (from p in objEntities.FATURAMENTO
                               where (p.FATURAMENTO_STATUS_ID == 4 || p.FATURAMENTO_STATUS_ID == 6 || p.FATURAMENTO_STATUS_ID == 5) &&
                               p.PROJETO_ID == idProjeto && p.FATURAMENTO_LIBERADO_APROVACAO == true
                               orderby p.FATURAMENTO_ID descending
                               select p).FirstOrDefault();


                return objPesq;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// First period of the contract with status id 4, unordered and whether active or not.
        /// </summary>
        public FATURAMENTO obterFaturamentoAprovarContrato(int idContrato)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var objPesq = (from p in objEntities.FATURAMENTO
                               where p.FATURAMENTO_STATUS_ID == 4 &&
                               p.CONTRATO_ID == idContrato
                               select p).FirstOrDefault();

                return objPesq;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The contract's period with the highest id among those released or finalized; the active
        /// flag is not checked.
        /// </summary>
        public FATURAMENTO obterUltFaturamentoLiberado(int idContrato)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var objPesq = (from p in objEntities.FATURAMENTO
                               where (p.FATURAMENTO_LIBERADO_APROVACAO == true || p.FATURAMENTO_FINALIZADO == true) &&
                               p.CONTRATO_ID == idContrato
                               orderby p.FATURAMENTO_ID descending
                               select p).FirstOrDefault();


                return objPesq;
            }
            catch
            {
                return null;
            }
        }

        #region DESCONTOS

        /// <summary>
        /// Adds one discount row and saves it.
        /// </summary>
        public Boolean SalvarDesconto(FATURAMENTO_DESCONTO obj)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                objEntities.FATURAMENTO_DESCONTO.Add(obj);
                objEntities.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Active discounts of the period. With idAgrupamento set, only discounts whose queue's
        /// site belongs to that group are kept; null keeps all.
        /// </summary>
        public List<FATURAMENTO_DESCONTO> obterDescontoFat(int idFaturamento, int? idAgrupamento)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var lista = (from des in objEntities.FATURAMENTO_DESCONTO
                             where des.FATURAMENTO_ID == idFaturamento && (idAgrupamento == null || idAgrupamento == des.FILA.LOCAL.AGRUPAMENTO_ID) && des.FATURAMENTO_DESCONTO_ATIVO == true
                             select des).ToList();
                return lista;

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Soft delete of one discount. Unlike desativarFaturamento, a missing id is checked here
        /// and returns false without an exception.
        /// </summary>
        public Boolean DesativarDesconto(int idDesconto)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var desconto = (from des in objEntities.FATURAMENTO_DESCONTO
                                where des.FATURAMENTO_DESCONTO_ID == idDesconto
                                select des).FirstOrDefault();
                if (desconto != null)
                {
                    desconto.FATURAMENTO_DESCONTO_ATIVO = false;
                    objEntities.SaveChanges();
                return true;
                }
                else {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Sum of the period's active discounts, computed in the database.
        /// </summary>
        public decimal valorTotaDesconto(int idFaturamento)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var lista = (from des in objEntities.FATURAMENTO_DESCONTO
                             where des.FATURAMENTO_ID == idFaturamento && des.FATURAMENTO_DESCONTO_ATIVO == true
                             select des.FATURAMENTO_DESCONTO_VALOR).Sum();
                // With no matching rows the database sum is null and materialising it as decimal
                // throws; the catch then returns 0, the same value as for any other failure.
                return lista;

            }
            catch
            {
                return 0;
            }

        }

        #endregion

        #region PRODUTOS E SERVIÇOS - OUTROS

        /// <summary>
        /// Adds one other-value row and saves it.
        /// </summary>
        public Boolean SalvarOutros(FATURAMENTO_OUTROS_VALOES obj)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                objEntities.FATURAMENTO_OUTROS_VALOES.Add(obj);
                objEntities.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Active other-value rows of the period.
        /// </summary>
        public List<FATURAMENTO_OUTROS_VALOES> obterOutrosFat(int idFaturamento)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var lista = (from des in objEntities.FATURAMENTO_OUTROS_VALOES
                             where des.FATURAMENTO_ID == idFaturamento && des.FATURAMENTO_OUTROS_VALOES_ATIVO == true
                             select des).ToList();
                return lista;

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Soft delete of one other-value row; false when the id is not found.
        /// </summary>
        public Boolean DesativarOutrosValores(int idOutros)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var outros = (from des in objEntities.FATURAMENTO_OUTROS_VALOES where des.FATURAMENTO_OUTROS_VALOES_ID == idOutros select des).FirstOrDefault();
                if (outros != null)
                {
                outros.FATURAMENTO_OUTROS_VALOES_ATIVO = false;
                objEntities.SaveChanges();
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
        /// Sum of the period's active other values; no rows gives 0 through the catch, as in
        /// valorTotaDesconto.
        /// </summary>
        public decimal valorTotaOutros(int idFaturamento)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var lista = (from des in objEntities.FATURAMENTO_OUTROS_VALOES
                             where des.FATURAMENTO_ID == idFaturamento && des.FATURAMENTO_OUTROS_VALOES_ATIVO == true
                             select des.FATURAMENTO_OUTROS_VALOES_VALOR).Sum();
                return lista;

            }
            catch
            {
                return 0;
            }

        }

        /// <summary>
        /// Sum of the period's accessory values. There is no active filter here, so every accessory
        /// row counts; no rows gives 0 through the catch.
        /// </summary>
        public decimal valorTotaAcessorios(int idFaturamento)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var lista = (from des in objEntities.FATURAMENTO_ACESSORIO
                             where des.FATURAMENTO_ID == idFaturamento
                             select des.FATURAMENTO_ACESSORIO_VALOR).Sum();
                return lista;

            }
            catch
            {
                return 0;
            }

        }

        #endregion

        #region IMPRESSÕES

        /// <summary>
        /// Groups print rows by the printer's current queue (IMPRESSORA.FILA). A printer moved to
        /// another site since billing is therefore placed in its new group, unlike in
        /// obterFaturamentoImpressaoAgruopamento.
        /// </summary>
        public List<FATURAMENTO_IMPRESSAO> obterFaturamentoImpressaoAgrupamento(int idFaturamento, int idAgrupamento)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var lista = (from p in objEntities.FATURAMENTO_IMPRESSAO
                             where p.FATURAMENTO_ID == idFaturamento && idAgrupamento == p.IMPRESSORA.FILA.LOCAL.AGRUPAMENTO_ID
                             select p).Distinct().ToList();
                return lista;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Groups print rows by the queue of their rental row, that is, where the printer was
        /// billed, rather than by the printer's current queue.
        /// </summary>
        public List<FATURAMENTO_IMPRESSAO> obterFaturamentoImpressaoAgruopamento(int idFaturamento, int idAgrupamento)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var lista = (from p in objEntities.FATURAMENTO_IMPRESSAO
                             where p.FATURAMENTO_ID == idFaturamento && p.FATURAMENTO_LOCACAO.FILA.LOCAL.AGRUPAMENTO_ID == idAgrupamento
                             select p).ToList();
                return lista;
            }
            catch (Exception e)
            {
                return null;
            }
        }


        /// <summary>
        /// Printers of the period whose current queue is in the group, each once, ordered by the
        /// current site name.
        /// </summary>
        public List<IMPRESSORA> obterImpressoraFaturamentoAgrupamento(int idFaturamento, int idAgrupamento)
        {
            try
            {

                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var lista = (from p in objEntities.FATURAMENTO_IMPRESSAO
                             join im in objEntities.IMPRESSORAs on p.IMPRESSORA_ID equals im.IMPRESSORA_ID
                             where p.FATURAMENTO_ID == idFaturamento && im.FILA.LOCAL.AGRUPAMENTO_ID == idAgrupamento
                             select im).Distinct().OrderBy(p => p.FILA.LOCAL.LOCAL_NOME).ToList();
                return lista;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Print rows of the period. idLocal keeps the rows whose rental row's queue is at that
        /// site; idUsuario keeps the rows of the groups the user sees in USUARIO_PROJETO for the
        /// period's contract (a row with no group there covers the whole contract). A null
        /// argument filters nothing.
        /// </summary>
        public List<FATURAMENTO_IMPRESSAO> obterFaturamentoImpressao(int idFaturamento, int? idLocal = null, int? idUsuario = null)
        {
            // linhasFaturamento only composes the query; ToList runs it here, in this context.
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                return linhasFaturamento(objEntities, idFaturamento, idLocal, idUsuario).ToList();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Printers with print rows selected as in obterFaturamentoImpressao, each once, ordered
        /// by the site name and id of the queue they were billed under, so the printers of one
        /// queue (including a swapped-out one whose FILA_ID is now null) come together.
        /// </summary>
        public List<IMPRESSORA> obterImpressoraFaturamento(int idFaturamento, int? idLocal = null, int? idUsuario = null)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                // Ordering follows the queue of the rental row, not the printer's current queue.
                var lista = (from p in linhasFaturamento(objEntities, idFaturamento, idLocal, idUsuario)
                             orderby p.FATURAMENTO_LOCACAO.FILA.LOCAL.LOCAL_NOME, p.FATURAMENTO_LOCACAO.FILA_ID, p.IMPRESSORA_ID
                             select p.IMPRESSORA).ToList();
                // The context returns one instance per printer, so Distinct keeps the first place
                // of each.
                return lista.Distinct().ToList();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns an unexecuted query, so the caller's own ordering and projection run with these
        /// filters in one SQL statement. The USUARIO_PROJETO subquery uses objEntities, so the
        /// caller must pass the same context its query starts from; LINQ to Entities rejects a
        /// query that mixes two contexts.
        /// </summary>
        private IQueryable<FATURAMENTO_IMPRESSAO> linhasFaturamento(LORNEVIKEntities objEntities, int idFaturamento, int? idLocal, int? idUsuario)
        {
            return objEntities.FATURAMENTO_IMPRESSAO.Where(p => p.FATURAMENTO_ID == idFaturamento
                && (idLocal == null || p.FATURAMENTO_LOCACAO.FILA.LOCAL_ID == idLocal)
                && (idUsuario == null || objEntities.USUARIO_PROJETO.Any(up => up.USUARIO_ID == idUsuario && up.CONTRATO_ID == p.FATURAMENTO.CONTRATO_ID
                    && (up.AGRUPAMENTO_ID == null || up.AGRUPAMENTO_ID == p.FATURAMENTO_LOCACAO.FILA.LOCAL.AGRUPAMENTO_ID))));
        }

        #endregion

        #region RELATÓRIOS

        /// <summary>
        /// Forecast for the running period: one row per active printer on an active queue of the
        /// contract in the project, for counter type tipo (1 general, 3 colour), priced with the A4
        /// rate of the same print type id. The start is the position recorded in idFaturamento,
        /// or the printer's first reading when there is none; the end is its latest reading.
        /// Printers with no reading of that type are left out.
        /// </summary>
        public List<BraraDor.RELATORIO_FATURAMENTO> PrevisaoFaturamento(int idContrato, int? idFaturamento, int idProjeto, int tipo)
        {
            // Counter type tipo is also used as TIPO_IMPRESSAO_ID when the rate is looked up, so
            // the two ids are assumed to line up.
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                // Loads all qualifying printers in one query, projected to the columns the report
                // needs, in the order the rows are emitted: site name, then queue id.
                var impressoras = (from i in objEntities.IMPRESSORAs
                                   where i.IMPRESSORA_ATIVA == true && i.FILA.FILA_ATIVO == true && i.FILA.TIPO_EQUIPAMENTO.CONTRATO_ID == idContrato && i.FILA.LOCAL.AGRUPAMENTO.PROJETO_ID == idProjeto
                                   orderby i.FILA.LOCAL.LOCAL_NOME, i.FILA_ID
                                   select new
                                   {
                                       i.IMPRESSORA_ID,
                                       i.IMPRESSORA_IP,
                                       i.INVENTARIO.INVENTARIO_SERIAL,
                                       i.INVENTARIO.EQUIPAMENTO_ID,
                                       i.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO,
                                       FILA_ID = i.FILA.FILA_ID,
                                       i.FILA.FILA_NOME,
                                       i.FILA.LOCAL_ID,
                                       i.FILA.LOCAL.LOCAL_NOME,
                                       i.FILA.LOCAL.AGRUPAMENTO_ID,
                                       i.FILA.LOCAL.AGRUPAMENTO.AGRUPAMENTO_DESCRICAO,
                                       i.FILA.TIPO_EQUIPAMENTO_ID,
                                       i.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_NOME,
                                       i.FILA.TIPO_EQUIPAMENTO.CONTRATO.CONTRATO_NUMERO
                                   }).ToList();
                // Distinct equipment type ids, so the rates and rentals of all printers are
                // fetched in two queries instead of one per printer.
                List<int> tipos = impressoras.Select(i => i.TIPO_EQUIPAMENTO_ID).Distinct().ToList();
                // Rates for paper size 1 and the requested print type; if several active rates
                // exist for a type, the first one found is used below.
                var valores = objEntities.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.Where(v => tipos.Contains(v.TIPO_EQUIPAMENTO_ID) && v.TAMANHO_PAPEL_ID == 1 && v.TIPO_IMPRESSAO_ID == tipo && v.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ATIVO == true).ToList();
                var locacoes = objEntities.TIPO_EQUIPAMENTO_LOCACAO.Where(l => tipos.Contains(l.TIPO_EQUIPAMENTO_ID) && l.TIPO_EQUIPAMENTO_LOCACAO_ATIVO == true).ToList();

                List<BraraDor.RELATORIO_FATURAMENTO> lista = new List<BraraDor.RELATORIO_FATURAMENTO>();
                foreach (var imp in impressoras)
                {
                    // Per printer, the latest reading of the counter type that has both a date and
                    // a quantity. This and the lookups below run one query each per printer.
                    CONTADOR_FISICO ultimo = objEntities.CONTADOR_FISICO.Where(c => c.IMPRESSORA_ID == imp.IMPRESSORA_ID && c.TIPO_CONTADOR_ID == tipo && c.CONTADOR_FISICO_DATA != null && c.CONTADOR_FISICO_QUANTIDADE != null).OrderByDescending(c => c.CONTADOR_FISICO_DATA).FirstOrDefault();
                    // A printer with no usable reading produces no report row.
                    if (ultimo == null)
                        continue;
                    FATURAMENTO_COTADOR_FISICO_POSICAO posicao = null;
                    // Without a period id there is no stored start position, so the start falls
                    // back to the first reading.
                    if (idFaturamento != null)
                        posicao = objEntities.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(c => c.FATURAMENTO_ID == idFaturamento && c.IMPRESSORA_ID == imp.IMPRESSORA_ID && c.TIPO_CONTADOR_ID == tipo).FirstOrDefault();
                    long inicial;
                    if (posicao != null)
                        inicial = posicao.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE;
                    else
                        inicial = (long)objEntities.CONTADOR_FISICO.Where(c => c.IMPRESSORA_ID == imp.IMPRESSORA_ID && c.TIPO_CONTADOR_ID == tipo && c.CONTADOR_FISICO_DATA != null && c.CONTADOR_FISICO_QUANTIDADE != null).OrderBy(c => c.CONTADOR_FISICO_DATA).FirstOrDefault().CONTADOR_FISICO_QUANTIDADE;
                    var valor = valores.Where(v => v.TIPO_EQUIPAMENTO_ID == imp.TIPO_EQUIPAMENTO_ID).FirstOrDefault();
                    var locacao = locacoes.Where(l => l.TIPO_EQUIPAMENTO_ID == imp.TIPO_EQUIPAMENTO_ID).FirstOrDefault();
                    // A type with no matching rate prices at 0, which makes the unit and total
                    // values of its rows 0.
                    decimal valorMI = valor != null ? valor.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_VALOR_MILHEIRO : 0;
                    // Example: start 10000 and latest reading 12500 give 2500 pages. A latest
                    // reading below the start gives a negative count.
                    long paginas = (long)ultimo.CONTADOR_FISICO_QUANTIDADE - inicial;

                    BraraDor.RELATORIO_FATURAMENTO rel = new BraraDor.RELATORIO_FATURAMENTO();
                    rel.idContrato = idContrato;
                    rel.Contrato = imp.CONTRATO_NUMERO;
                    rel.idAgrupamento = imp.AGRUPAMENTO_ID;
                    rel.Agrupamento = imp.AGRUPAMENTO_DESCRICAO;
                    rel.idLocal = imp.LOCAL_ID;
                    rel.Local = imp.LOCAL_NOME;
                    rel.idFila = imp.FILA_ID;
                    rel.Fila = imp.FILA_NOME;
                    // The monthly rental of the equipment type, 0 when there is no active rental
                    // row or its value is null.
                    rel.valorFila = locacao != null ? locacao.TIPO_EQUIPAMENTO_LOCACAO_VALOR_MENSAL ?? 0 : 0;
                    rel.idImpressora = imp.IMPRESSORA_ID;
                    rel.Serial = imp.INVENTARIO_SERIAL;
                    rel.IP = imp.IMPRESSORA_IP;
                    rel.idEquipamento = imp.EQUIPAMENTO_ID;
                    rel.Equipamento = imp.EQUIPAMENTO_DESCRICAO;
                    rel.idTipoEquipamento = imp.TIPO_EQUIPAMENTO_ID;
                    rel.TipoEquipamento = imp.TIPO_EQUIPAMENTO_NOME;
                    rel.ContadorInicial = inicial;
                    rel.ContadorFinal = (long)ultimo.CONTADOR_FISICO_QUANTIDADE;
                    rel.dtContadorFinal = ultimo.CONTADOR_FISICO_DATA;
                    rel.paginas = paginas;
                    rel.valorMI = valorMI;
                    // valorMI is a price per thousand pages; with valorMI 30 the unit price is
                    // 0.03.
                    rel.valorUnitario = valorMI / 1000;
                    // Continuing the example, 30 / 1000 * 2500 = 75. The division comes first, and
                    // decimal keeps the fraction.
                    rel.valorTotal = valorMI / 1000 * paginas;
                    lista.Add(rel);
                }
                return lista;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// One anonymous row per print row of the period, ordered by site and queue: group, site,
        /// queue, serial, equipment, paper size, print type, counters, pages, unit price, value and
        /// the rental days and value of its queue.
        /// </summary>
        public System.Collections.IList ObtemRelatorioFaturamento(int idFaturamento)
        {
            // The rows are anonymous, so they are returned as a non-generic IList and callers can
            // only reach the columns by property name, for example through data binding. The
            // period's active flag is not checked.
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var lista = (from p in objEntities.FATURAMENTO_IMPRESSAO
                             where p.FATURAMENTO_ID == idFaturamento
                             orderby p.FATURAMENTO_LOCACAO.FILA.LOCAL.LOCAL_NOME, p.FATURAMENTO_LOCACAO.FILA_ID, p.IMPRESSORA_ID
                             select new
                             {
                                 AGRUPAMENTO = p.FATURAMENTO_LOCACAO.FILA.LOCAL.AGRUPAMENTO.AGRUPAMENTO_DESCRICAO,
                                 LOCAL = p.FATURAMENTO_LOCACAO.FILA.LOCAL.LOCAL_NOME,
                                 FILA = p.FATURAMENTO_LOCACAO.FILA.FILA_NOME,
                                 SERIAL = p.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL,
                                 EQUIPAMENTO = p.IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO,
                                 TAMANHO_PAPEL = p.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL.TAMANHO_PAPEL_DESCRICAO,
                                 TIPO_IMPRESSAO = p.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO.TIPO_IMPRESSAO_DESCRICAO,
                                 CONTADOR_INICIAL = p.FATURAMENTO_IMPRESSAO_CONTADOR_INICIAL,
                                 CONTADOR_FINAL = p.FATURAMENTO_IMPRESSAO_CONTADOR_FINAL,
                                 QUANTIDADE = p.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE,
                                 VALOR_UNITARIO = p.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO,
                                 VALOR = p.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * p.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO,
                                 DIAS_LOCACAO = p.FATURAMENTO_LOCACAO.FATURAMENTO_LOCACAO_DIAS,
                                 VALOR_LOCACAO = p.FATURAMENTO_LOCACAO.FATURAMENTO_LOCACAO_VALOR
                             }).ToList();
                return lista;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// One row per printer and queue billed in the period (see montarRelatorio); idLocal keeps
        /// one site, as in obterFaturamentoImpressao.
        /// </summary>
        public List<BraraDor.RELATORIO_FATURAMENTO> ObtemRelatorioFaturamentoFinal(int idFaturamento, int? idLocal)
        {
            // No user filter is applied; only the site filter when idLocal is set.
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                return montarRelatorio(objEntities, linhasFaturamento(objEntities, idFaturamento, idLocal, null));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Same rows as ObtemRelatorioFaturamentoFinal, limited to what idUsuario sees as in
        /// obterFaturamentoImpressao; the rows of one queue are consecutive.
        /// </summary>
        public List<BraraDor.RELATORIO_FATURAMENTO> ObtemRelatorioFaturamentoDetalhado(int idFaturamento, int? idUsuario)
        {
            // No site filter is applied, only the user's visible groups.
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                return montarRelatorio(objEntities, linhasFaturamento(objEntities, idFaturamento, null, idUsuario));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The rows of one printer in every active period that billed it.
        /// </summary>
        public List<BraraDor.RELATORIO_FATURAMENTO> ObtemRelatorioFaturamentoDetalhadoImp(int idImpressora)
        {
            // Not built on linhasFaturamento: it selects by printer across all active periods.
            // Rows of the same queue then come out in ascending period start, from the last
            // ordering key in montarRelatorio.
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                return montarRelatorio(objEntities, objEntities.FATURAMENTO_IMPRESSAO.Where(p => p.IMPRESSORA_ID == idImpressora && p.FATURAMENTO.FATURAMENTO_ATIVO == true));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Totals of the period per equipment type of the billed queues: queues billed, rental
        /// value, pages and print value.
        /// </summary>
        public List<BraraDor.RESUMO_FATURAMENTO> obterResumoFaturamento(int idFaturamento)
        {
            // Both queries are loaded whole, then grouped and summed in memory.
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                // Groups are built from the rental rows, so an equipment type that only appears in
                // print rows has no summary row.
                var locacoes = (from l in objEntities.FATURAMENTO_LOCACAO
                                where l.FATURAMENTO_ID == idFaturamento
                                select new { l.FILA.TIPO_EQUIPAMENTO_ID, l.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_NOME, l.FATURAMENTO_LOCACAO_VALOR }).ToList();
                var impressoes = (from p in objEntities.FATURAMENTO_IMPRESSAO
                                  where p.FATURAMENTO_ID == idFaturamento
                                  select new { p.FATURAMENTO_LOCACAO.FILA.TIPO_EQUIPAMENTO_ID, p.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE, p.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO }).ToList();
                // g.Count() counts rental rows of the type. Example: two rental rows of a type
                // worth 100 and 150, plus print rows of that type with 1000 pages at 0.05 and 200
                // at 0.10, give a count of 2, rental 250, 1200 pages and print value 70.
                return (from l in locacoes
                        group l by new { l.TIPO_EQUIPAMENTO_ID, l.TIPO_EQUIPAMENTO_NOME } into g
                        orderby g.Key.TIPO_EQUIPAMENTO_NOME
                        select new BraraDor.RESUMO_FATURAMENTO(g.Key.TIPO_EQUIPAMENTO_NOME, g.Count(), g.Sum(l => l.FATURAMENTO_LOCACAO_VALOR),
                            impressoes.Where(p => p.TIPO_EQUIPAMENTO_ID == g.Key.TIPO_EQUIPAMENTO_ID).Sum(p => p.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE),
                            impressoes.Where(p => p.TIPO_EQUIPAMENTO_ID == g.Key.TIPO_EQUIPAMENTO_ID).Sum(p => p.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * p.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO))).ToList();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Builds one report row per period, queue and printer from the given print rows, ordered
        /// by site, queue and printer. Counters come from the print rows (lowest start, highest
        /// end); quantities, unit prices and values per paper size (1 A4, 2 A3) and print type
        /// (1/2 mono, 3/4 colour); valorMI and valorTotal are the print value; ValorEquipamento is
        /// the monthly rental of the queue's equipment type and valorFila, DiasLocacao the rental
        /// row; valorOutros the accessories of the queue; the colour end counter and the end date
        /// come from the period's positions (type 3 and type 1, the date falling back to the
        /// period end), and the start date is the period start.
        /// </summary>
        private List<BraraDor.RELATORIO_FATURAMENTO> montarRelatorio(LORNEVIKEntities objEntities, IQueryable<FATURAMENTO_IMPRESSAO> linhas)
        {
            // One SQL query loads the flattened print rows with every navigated column the report
            // needs; everything after it runs in memory.
            var dados = (from p in linhas
                         select new
                         {
                             p.FATURAMENTO_ID,
                             p.FATURAMENTO.FATURAMENTO_DATA_INICIAL,
                             p.FATURAMENTO.FATURAMENTO_DATA_FINAL,
                             p.FATURAMENTO.CONTRATO_ID,
                             p.FATURAMENTO.CONTRATO.CONTRATO_NUMERO,
                             p.FATURAMENTO_LOCACAO_ID,
                             p.FATURAMENTO_LOCACAO.FATURAMENTO_LOCACAO_DIAS,
                             p.FATURAMENTO_LOCACAO.FATURAMENTO_LOCACAO_VALOR,
                             p.FATURAMENTO_LOCACAO.FILA_ID,
                             p.FATURAMENTO_LOCACAO.FILA.FILA_NOME,
                             p.FATURAMENTO_LOCACAO.FILA.LOCAL_ID,
                             p.FATURAMENTO_LOCACAO.FILA.LOCAL.LOCAL_NOME,
                             p.FATURAMENTO_LOCACAO.FILA.LOCAL.LOCAL_ENDERECO,
                             p.FATURAMENTO_LOCACAO.FILA.LOCAL.AGRUPAMENTO_ID,
                             p.FATURAMENTO_LOCACAO.FILA.LOCAL.AGRUPAMENTO.AGRUPAMENTO_DESCRICAO,
                             p.FATURAMENTO_LOCACAO.FILA.TIPO_EQUIPAMENTO_ID,
                             p.FATURAMENTO_LOCACAO.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_NOME,
                             CENTRO_CUSTO = p.FATURAMENTO_LOCACAO.FILA.CENTRO_CUSTO_CLIENTE.CENTRO_CUSTO_CLIENTE_NOME,
                             p.IMPRESSORA_ID,
                             p.IMPRESSORA.IMPRESSORA_IP,
                             p.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL,
                             p.IMPRESSORA.INVENTARIO.EQUIPAMENTO_ID,
                             p.IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO,
                             p.IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_COLORIDO,
                             p.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID,
                             p.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID,
                             p.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO,
                             p.FATURAMENTO_IMPRESSAO_CONTADOR_INICIAL,
                             p.FATURAMENTO_IMPRESSAO_CONTADOR_FINAL,
                             p.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE
                         }).ToList();

            // These distinct ids feed the Contains filters below, so positions, accessories and
            // rentals are fetched in three queries instead of one per report row.
            List<int> faturamentos = dados.Select(d => d.FATURAMENTO_ID).Distinct().ToList();
            List<int> impressoras = dados.Select(d => d.IMPRESSORA_ID).Distinct().ToList();
            List<int> tipos = dados.Select(d => d.TIPO_EQUIPAMENTO_ID).Distinct().ToList();
            // Only counter types 1 and 3 are needed. The period and printer filters are
            // independent, so some extra positions may load; each group picks its own at 1065.
            var posicoes = objEntities.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(c => faturamentos.Contains(c.FATURAMENTO_ID) && impressoras.Contains(c.IMPRESSORA_ID) && (c.TIPO_CONTADOR_ID == 1 || c.TIPO_CONTADOR_ID == 3)).ToList();
            var acessorios = objEntities.FATURAMENTO_ACESSORIO.Where(a => faturamentos.Contains(a.FATURAMENTO_ID)).ToList();
            var locacoes = objEntities.TIPO_EQUIPAMENTO_LOCACAO.Where(l => tipos.Contains(l.TIPO_EQUIPAMENTO_ID) && l.TIPO_EQUIPAMENTO_LOCACAO_ATIVO == true).ToList();

            List<BraraDor.RELATORIO_FATURAMENTO> lista = new List<BraraDor.RELATORIO_FATURAMENTO>();
            // The key includes the rental row, so a printer billed under two queues in one period
            // gives two report rows. Groups are ordered by the site and queue of their first row,
            // then printer, then period start.
            foreach (var g in dados.GroupBy(d => new { d.FATURAMENTO_ID, d.FATURAMENTO_LOCACAO_ID, d.IMPRESSORA_ID }).OrderBy(g => g.First().LOCAL_NOME).ThenBy(g => g.First().FILA_ID).ThenBy(g => g.Key.IMPRESSORA_ID).ThenBy(g => g.First().FATURAMENTO_DATA_INICIAL))
            {
                // d supplies the period, rental, queue and printer columns, which are the same for
                // every row of the group; paper size, print type, counters and prices differ per
                // row and are aggregated below.
                var d = g.First();
                // Example: A4 rows of print type 1 with 1000 pages at 0.02 and type 3 with 200
                // pages at 0.20 give QtdeMono 1000, QtdeColor 200, valorMIMono 20, valorMIColor
                // 40, valorMI 60 and 1200 pages. A row with a paper size other than 1 or 2 falls
                // into none of the four buckets but still counts in paginas and valorMI.
                var monoA4 = g.Where(l => l.TAMANHO_PAPEL_ID == 1 && (l.TIPO_IMPRESSAO_ID == 1 || l.TIPO_IMPRESSAO_ID == 2)).ToList();
                var colorA4 = g.Where(l => l.TAMANHO_PAPEL_ID == 1 && (l.TIPO_IMPRESSAO_ID == 3 || l.TIPO_IMPRESSAO_ID == 4)).ToList();
                var monoA3 = g.Where(l => l.TAMANHO_PAPEL_ID == 2 && (l.TIPO_IMPRESSAO_ID == 1 || l.TIPO_IMPRESSAO_ID == 2)).ToList();
                var colorA3 = g.Where(l => l.TAMANHO_PAPEL_ID == 2 && (l.TIPO_IMPRESSAO_ID == 3 || l.TIPO_IMPRESSAO_ID == 4)).ToList();
                var posGeral = posicoes.Where(c => c.FATURAMENTO_ID == d.FATURAMENTO_ID && c.IMPRESSORA_ID == d.IMPRESSORA_ID && c.TIPO_CONTADOR_ID == 1).FirstOrDefault();
                var posColor = posicoes.Where(c => c.FATURAMENTO_ID == d.FATURAMENTO_ID && c.IMPRESSORA_ID == d.IMPRESSORA_ID && c.TIPO_CONTADOR_ID == 3).FirstOrDefault();
                var locacao = locacoes.Where(l => l.TIPO_EQUIPAMENTO_ID == d.TIPO_EQUIPAMENTO_ID).FirstOrDefault();

                BraraDor.RELATORIO_FATURAMENTO rel = new BraraDor.RELATORIO_FATURAMENTO();
                // A period with no contract id reports contract 0.
                rel.idContrato = d.CONTRATO_ID ?? 0;
                rel.Contrato = d.CONTRATO_NUMERO;
                rel.idAgrupamento = d.AGRUPAMENTO_ID;
                rel.Agrupamento = d.AGRUPAMENTO_DESCRICAO;
                rel.idLocal = d.LOCAL_ID;
                rel.Local = d.LOCAL_NOME;
                rel.Local_endereco = d.LOCAL_ENDERECO;
                rel.idFila = d.FILA_ID;
                rel.Fila = d.FILA_NOME;
                rel.CentroCusto = d.CENTRO_CUSTO;
                rel.idTipoEquipamento = d.TIPO_EQUIPAMENTO_ID;
                rel.TipoEquipamento = d.TIPO_EQUIPAMENTO_NOME;
                rel.idImpressora = d.IMPRESSORA_ID;
                rel.Serial = d.INVENTARIO_SERIAL;
                rel.IP = d.IMPRESSORA_IP;
                rel.idEquipamento = d.EQUIPAMENTO_ID;
                rel.Equipamento = d.EQUIPAMENTO_DESCRICAO;
                rel.EquipamentoColorido = d.EQUIPAMENTO_COLORIDO;
                // Taken across all rows of the group, whatever their paper size or print type.
                rel.ContadorInicial = g.Min(l => l.FATURAMENTO_IMPRESSAO_CONTADOR_INICIAL);
                rel.ContadorFinal = g.Max(l => l.FATURAMENTO_IMPRESSAO_CONTADOR_FINAL);
                rel.paginas = g.Sum(l => l.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE);
                rel.QtdeMono = monoA4.Sum(l => l.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE);
                rel.QtdeColor = colorA4.Sum(l => l.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE);
                rel.QtdeMonoA3 = monoA3.Sum(l => l.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE);
                rel.QtdeColorA3 = colorA3.Sum(l => l.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE);
                // The unit price of the first row in the bucket; an empty bucket gives 0, the
                // decimal default, and other prices in a bucket with several rows are not shown.
                rel.valorUnitario = monoA4.Select(l => l.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO).FirstOrDefault();
                rel.valorUnitarioColor = colorA4.Select(l => l.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO).FirstOrDefault();
                rel.valorUnitarioA3 = monoA3.Select(l => l.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO).FirstOrDefault();
                rel.valorUnitarioColorA3 = colorA3.Select(l => l.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO).FirstOrDefault();
                rel.valorMIMono = monoA4.Sum(l => l.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * l.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO);
                rel.valorMIColor = colorA4.Sum(l => l.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * l.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO);
                rel.valorMIMonoA3 = monoA3.Sum(l => l.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * l.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO);
                rel.valorMIColorA3 = colorA3.Sum(l => l.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * l.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO);
                rel.valorMI = g.Sum(l => l.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * l.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO);
                // The total holds the print value only; rental, equipment and accessory values
                // stay in their own fields.
                rel.valorTotal = rel.valorMI;
                // First active rental rate of the equipment type; 0 when there is none or its
                // value is null.
                rel.ValorEquipamento = locacao != null ? locacao.TIPO_EQUIPAMENTO_LOCACAO_VALOR_MENSAL ?? 0 : 0;
                rel.valorFila = d.FATURAMENTO_LOCACAO_VALOR;
                rel.DiasLocacao = d.FATURAMENTO_LOCACAO_DIAS;
                // Summed in memory, so no accessories give 0. Every printer row of the same queue
                // and period carries this same sum.
                rel.valorOutros = acessorios.Where(a => a.FATURAMENTO_ID == d.FATURAMENTO_ID && a.FILA_ID == d.FILA_ID).Sum(a => a.FATURAMENTO_ACESSORIO_VALOR);
                // Stays null when the period stored no type 3 position for the printer.
                rel.ContadorColorFinal = posColor != null ? (long?)posColor.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE : null;
                rel.dtContadorInicial = d.FATURAMENTO_DATA_INICIAL;
                // The billing date of the type 1 position when present, otherwise the period's end
                // date.
                rel.dtContadorFinal = posGeral != null && posGeral.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM != null ? posGeral.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM : d.FATURAMENTO_DATA_FINAL;
                lista.Add(rel);
            }
            return lista;
        }

        #endregion

        /// <summary>
        /// Deletes the period through the P_DELETE_FATURAMENTO stored procedure, reached as a
        /// function import of the context. The integer it returns is not inspected, so true only
        /// means no exception was raised.
        /// </summary>
        public Boolean apagarFaturamento(int idFaturamento, ref string erro)
        {
            erro = string.Empty;
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                int retorno = objEntities.P_DELETE_FATURAMENTO(idFaturamento);
                return true;
            }
            catch (Exception execp)
            {
                // Message and inner exception are joined with " - "; a null inner exception leaves
                // the text ending in " - ".
                erro = execp.Message + " - " + execp.InnerException;
                return false;
            }
        }

        public FATURAMENTO_COTADOR_FISICO_POSICAO obterUltimoFaturamentoImpressaoFechado(int idImpressora)
        {
            try
            {
                // Local server time; a period whose end date lies in the future is not considered.
                var dtAtual = DateTime.Now;
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                // Takes the type 1 reading of the printer from the period with the latest end
                // date among those that ended before now.
                var contadorPosicao = (from cp in objEntities.FATURAMENTO_COTADOR_FISICO_POSICAO where cp.IMPRESSORA_ID == idImpressora && cp.TIPO_CONTADOR_ID == 1 && cp.FATURAMENTO.FATURAMENTO_DATA_FINAL < dtAtual orderby cp.FATURAMENTO.FATURAMENTO_DATA_FINAL descending select cp).FirstOrDefault();
                return contadorPosicao;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Periods, active or not, whose end date is later than one month before now.
        /// </summary>
        public List<FATURAMENTO> obterListaFaturamentoUltimoMes()
        {
            try
            {
                // AddMonths clamps the day to the shorter month: run on 31 March it compares with
                // 28 or 29 February.
                var dt = DateTime.Now.AddMonths(-1);
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var lista = objEntities.FATURAMENTO.Where(p =>  p.FATURAMENTO_DATA_FINAL > dt).ToList();
                return lista;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// One row per combination of project name, end counter, period end and printer serial.
        /// VALOR is the largest single quantity times price in the group, not their sum: rows of 20
        /// and 40 with the same end counter give one row of 40, while rows with different end
        /// counters become separate lines.
        /// </summary>
        public List<BraraDor.REL_FATURAMENTO_INTERNO> obterFaturamentoImpressaoInterno(int idFaturamento)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var listaDetalhe = (from p in objEntities.FATURAMENTO_IMPRESSAO
                                    where p.FATURAMENTO_ID == idFaturamento
                                    group new
                                    {
                                        p.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE,
                                        p.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO
                                    } by new
                                    {
                                        p.FATURAMENTO.PROJETO.PROJETO_NOME,
                                        p.FATURAMENTO_IMPRESSAO_CONTADOR_FINAL,
                                        p.FATURAMENTO.FATURAMENTO_DATA_FINAL,
                                        p.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL
                                    } into g
                                    select new BraraDor.REL_FATURAMENTO_INTERNO()
                                    {
                                        CLIENTE = g.Key.PROJETO_NOME,
                                        CONTADOR_GERAL = g.Key.FATURAMENTO_IMPRESSAO_CONTADOR_FINAL,
                                        FATURAMENTO_DATA = g.Key.FATURAMENTO_DATA_FINAL,
                                        INVENTARIO_SERIAL = g.Key.INVENTARIO_SERIAL,
                                        VALOR = g.Max(m => m.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * m.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO)
                                    }).ToList();

                return listaDetalhe;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        
        /// <summary>
        /// Active periods of the project and contract with status id 4.
        /// </summary>
        public List<FATURAMENTO> obterFaturamentoAprovarDir(int idProjeto, int idContrato)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var objPesq = (from p in objEntities.FATURAMENTO
                               where p.PROJETO_ID == idProjeto && p.CONTRATO_ID == idContrato && p.FATURAMENTO_ATIVO == true && p.FATURAMENTO_STATUS_ID == 4
                               select p).ToList();


                return objPesq;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Builds two lists of lines per site and period start, one for rental values and one for
        /// print values, and returns them together.
        /// </summary>
        public List<BraraDor.REL_FATURAMENTO_INTERNO> obterFaturamentoAgrupadoLocal(int idFaturamento)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                // Joins every TIPO_EQUIPAMENTO_LOCACAO row of the queue's equipment type, active
                // or not, so a type with two rate rows contributes each rental row twice to the
                // sums of its group.
                var listaDetalhe = (from p in objEntities.FATURAMENTO_LOCACAO
                                    join tl in objEntities.TIPO_EQUIPAMENTO_LOCACAO on p.FILA.TIPO_EQUIPAMENTO_ID equals tl.TIPO_EQUIPAMENTO_ID
                                    where p.FATURAMENTO_ID == idFaturamento
                                    group new
                                    {
                                        p.FATURAMENTO_LOCACAO_VALOR,
                                        p.FATURAMENTO_LOCACAO_DIAS,
                                        p.FILA.FILA_DATA_INSTALACAO,
                                        tl.TIPO_EQUIPAMENTO_LOCACAO_VALOR_MENSAL
                                    } by new
                                    {
                                        p.FILA.LOCAL.LOCAL_NOME,
                                        p.FATURAMENTO.FATURAMENTO_DATA_INICIAL
                                    } into g
                                    select new BraraDor.REL_FATURAMENTO_INTERNO()
                                    {
                                        CLIENTE = "Custo fixo das impressoras - " + g.Key.LOCAL_NOME,
                                        CONTADOR_GERAL = g.Max(m => m.FATURAMENTO_LOCACAO_DIAS),
                                        FATURAMENTO_DATA = g.Min(m => m.FILA_DATA_INSTALACAO) < g.Key.FATURAMENTO_DATA_INICIAL ? g.Key.FATURAMENTO_DATA_INICIAL : g.Min(m => m.FILA_DATA_INSTALACAO),
                                        VALOR_FRANQUIA = g.Sum(m => m.TIPO_EQUIPAMENTO_LOCACAO_VALOR_MENSAL).Value,
                                        VALOR = g.Sum(m => m.FATURAMENTO_LOCACAO_VALOR)
                                    }).ToList();

                // Print rows are grouped by the printer's current queue site
                // (IMPRESSORA.FILA.LOCAL), while the rental list above uses the rental row's
                // queue.
                var listaDetalheAgrupado = (from p in objEntities.FATURAMENTO_IMPRESSAO
                                            where p.FATURAMENTO_ID == idFaturamento
                                            group new
                                            {
                                                p.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE,
                                                p.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO,
                                                p.IMPRESSORA.FILA.FILA_DATA_INSTALACAO,
                                                p.FATURAMENTO_LOCACAO.FATURAMENTO_LOCACAO_DIAS
                                            } by new
                                            {
                                                p.IMPRESSORA.FILA.LOCAL.LOCAL_NOME,
                                                p.FATURAMENTO.FATURAMENTO_DATA_INICIAL
                                            } into g
                                            select new BraraDor.REL_FATURAMENTO_INTERNO()
                                            {
                                                CLIENTE = "Serviço de impressão corporativa - " + g.Key.LOCAL_NOME,
                                                CONTADOR_GERAL = (long)g.Max(m => m.FATURAMENTO_LOCACAO_DIAS),
                                                FATURAMENTO_DATA = g.Min(m => m.FILA_DATA_INSTALACAO) < g.Key.FATURAMENTO_DATA_INICIAL ? g.Key.FATURAMENTO_DATA_INICIAL : g.Min(m => m.FILA_DATA_INSTALACAO),
                                                INVENTARIO_SERIAL = "",
                                                VALOR = g.Sum(m => m.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * m.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO)
                                            }).ToList();

                // Enumerable.Union yields the rental lines first, then the print lines not already
                // yielded.
                return listaDetalhe.Union(listaDetalheAgrupado).ToList();
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// All log rows of the period, in the order the database returns them.
        /// </summary>
        public List<LOG_FATURAMENTO> obterListaLogFaturamento(int idFaturamento)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var lista = objEntities.LOG_FATURAMENTO.Where(p => p.FATURAMENTO_ID == idFaturamento).ToList();
                return lista;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Matches the start date by exact equality, time part included, among the contract's
        /// active periods; returns the first match.
        /// </summary>
        public FATURAMENTO obterFaturamento(DateTime dtInicio, int idContrato)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var faturamento = objEntities.FATURAMENTO.Where(p => p.FATURAMENTO_DATA_INICIAL == dtInicio && p.CONTRATO_ID == idContrato && p.FATURAMENTO_ATIVO == true).FirstOrDefault();
                return faturamento;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Active periods of the contract whose end date is strictly later than dtfaturamento, in
        /// any project.
        /// </summary>
        public List<FATURAMENTO> ObterUltimosFaturamento(DateTime dtfaturamento, int idContrato)
        {
            try
            {
                LORNEVIKEntities objEntities = new LORNEVIKEntities();
                var faturamento = objEntities.FATURAMENTO.Where(p => p.CONTRATO_ID == idContrato
                    && p.FATURAMENTO_ATIVO == true
                    && p.FATURAMENTO_DATA_FINAL > dtfaturamento).ToList();

                return faturamento;
            }
            catch
            {
                return null;
            }
        }

    }
}
