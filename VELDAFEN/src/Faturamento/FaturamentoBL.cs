/*
 * Manages billing records per project and contract: it validates and creates billing periods,
 * reads them through the data-access classes, recomputes and edits their totals and status, and
 * approves them. Every method builds its own new DAO or BL object, so no state is shared between
 * calls. Adding or deactivating a discount or extra value calls SumarizaFaturamento, which
 * rebuilds the totals from the stored items and saves them through atualizaFaturamento.
 * atualizaFaturamento also applies the status transitions and writes a log entry. The automatic
 * approval job approves each pending queue entry first and then the billing itself through
 * AprovarFaturamento.
 */
using VELDAFEN.BilhetagemLogica;
using VELDAFEN.Seguranca;
using WELMERA;
using WELMERA.Faturamento;
using BraraDor;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;

namespace VELDAFEN.Faturamento
{
    public partial class FaturamentoBL
    {
        /// <summary>
        /// Parses both dates and rejects the request when the contract already has an open billing
        /// or when the last billing ends after the new start date; otherwise it inserts a new
        /// record. Every rejection or exception returns false with a message in Result.
        /// </summary>
        public bool inserirFaturamento(int idProjeto, string dtFaturamentoInicio, string dtFaturamentoFinal, int idContrato, out string Result)
        {
            try
            {
                // Set first so the out parameter already holds a value on every early return.
                Result = string.Empty;
                FaturamentoDAO daoFat = new FaturamentoDAO();
                DateTime DtIni;
                try
                {
                    // Convert.ToDateTime parses with the current culture and returns
                    // DateTime.MinValue for a null string instead of throwing, so only malformed
                    // text reaches this catch.
                    DtIni = Convert.ToDateTime(dtFaturamentoInicio);
                }
                catch
                {
                    Result = "Selecione uma data inicial Valida!";
                    return false;
                }

                DateTime DtFinal;
                try
                {
                    DtFinal = Convert.ToDateTime(dtFaturamentoFinal);
                }
                catch
                {
                    Result = "Selecione uma data final Valida!";
                    return false;
                }


                // Checked before the overlap test, so an open billing is reported even when its
                // dates would not overlap.
                FATURAMENTO obj = daoFat.obterFaturamentoAberto(idProjeto, idContrato);
                if (obj != null)
                {
                    Result = "Existe um faturamento aberto para esse contrato! Favor finalizar antes de incluir um novo!";
                    return false;
                }

                FATURAMENTO lastFat = daoFat.obterUltimoFaturamento(idProjeto, idContrato);
                // The comparison is strictly greater: if the last billing ends on the 31st, a new
                // start on the 15th is rejected, while a start on the 31st itself is accepted.
                // When no previous billing exists, any start date passes.
                if (lastFat != null && lastFat.FATURAMENTO_DATA_FINAL > DtIni)
                {
                    Result = "Já existe um faturamento para esse periodo!";
                    return false;
                }

                // A new billing starts active, not finalized, not released for approval, with
                // status 1 and the current time as its creation date.
                FATURAMENTO fat = new FATURAMENTO();
                fat.FATURAMENTO_ATIVO = true;
                fat.FATURAMENTO_DATA_CADASTRO = DateTime.Now;
                fat.FATURAMENTO_DATA_INICIAL = DtIni;
                fat.FATURAMENTO_DATA_FINAL = DtFinal;
                fat.FATURAMENTO_FINALIZADO = false;
                fat.FATURAMENTO_LIBERADO_APROVACAO = false;
                fat.PROJETO_ID = idProjeto;
                fat.FATURAMENTO_STATUS_ID = 1;
                fat.CONTRATO_ID = idContrato;


                // The DAO may write its own message into Result through the ref parameter.
                return daoFat.inserirFaturamento(fat, ref Result);

            }
            catch (Exception ex)
            {
                // The exception text is appended after the fixed message, on a new line.
                Result = "Não possivel inserir faturamento!\n" + ex.Message;
                return false;
            }
        }
        public FATURAMENTO obterFaturamento(int idFaturamento)
        {
            return new WELMERA.Faturamento.FaturamentoDAO().obterFaturamento(idFaturamento);
        }
        public List<FATURAMENTO> obterListaFaturamento(int idProjeto, int? idContrato, bool? bFinalizado, int? idStatusFaturamento)
        {
            return new WELMERA.Faturamento.FaturamentoDAO().obterListaFaturamento(idProjeto, idContrato, bFinalizado, idStatusFaturamento);
        }
        public FATURAMENTO ObtemFaturamentoAnterior(int idProjeto, int idContrato, int idFatAtual)
        {
            return new WELMERA.Faturamento.FaturamentoDAO().ObtemFaturamentoAnterior(idProjeto, idContrato, idFatAtual);
        }

        public FATURAMENTO obterFaturamentoContrato(int idContrato)
        {
            // The contract's billings are loaded with a null finalized filter, and the one with
            // the highest FATURAMENTO_ID is returned, or null if the contract has none.
            return new WELMERA.Faturamento.FaturamentoDAO().obterListaFaturamentoContrato(idContrato, null).OrderByDescending(p => p.FATURAMENTO_ID).FirstOrDefault();
        }
        public List<FATURAMENTO> obterListaFaturamentoFinalizado(int idContrato, bool Finalizado)
        {
            return new WELMERA.Faturamento.FaturamentoDAO().obterListaFaturamentoContrato(idContrato, Finalizado);
        }
        /// <summary>
        /// Fills the print and rental values on each returned billing from that user's print rows.
        /// The values are set only on the objects in memory and are not saved.
        /// </summary>
        public List<FATURAMENTO> obterListaFaturamentoFinalizado(int idContrato, bool Finalizado, int idUsuario)
        {
            List<FATURAMENTO> Result = new List<FATURAMENTO>();
            List<FATURAMENTO> lstFat = obterListaFaturamentoFinalizado(idContrato, Finalizado);
            foreach (FATURAMENTO fat in lstFat)
            {
                var imp = new WELMERA.Faturamento.FaturamentoDAO().obterFaturamentoImpressao(fat.FATURAMENTO_ID, null, idUsuario);
                // Each row contributes its counter quantity times its unit price, so rows of 1000
                // × 0.05 and 200 × 0.10 give a print value of 70.
                List<decimal> valorTotalImp = imp.Select(a => (((decimal)a.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE) * a.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO)).ToList();
                fat.FATURAMENTO_VALOR_IMPRESSAO = valorTotalImp.Select(t => t).Sum();

                // Distinct collapses repeated rental objects, so a rental referenced by several
                // print rows adds its value only once.
                var lstLocacao = imp.Select(a => a.FATURAMENTO_LOCACAO).Distinct().ToList();
                fat.FATURAMENTO_VALOR_LOCACAO = lstLocacao.Sum(fi => fi.FATURAMENTO_LOCACAO_VALOR);
                Result.Add(fat);
            }
            return Result;
        }
        public List<FATURAMENTO> obterListaFaturamentoLiberar(int idProjeto)
        {
            // Returns the project's billings with status 4, whatever their contract or finalized
            // state.
            return obterListaFaturamento(idProjeto, null, null, 4);
        }

        private FATURAMENTO_COTADOR_FISICO_POSICAO obterContadorAnterior(int idImpressora, int idTipoContador)
        {
            return new WELMERA.Faturamento.FaturamentoDAO().obterContadorAnterior(idImpressora, idTipoContador);
        }

        /// <summary>
        /// Stores one physical counter reading for a printer, billing and counter type, with the
        /// billing date given and the current time as its creation date.
        /// </summary>
        private bool gravarContadorPosição(int idImpressora, int idFaturamento, int qtde, int idTipoContador, DateTime DtBilhetagem)
        {
            FATURAMENTO_COTADOR_FISICO_POSICAO cont = new FATURAMENTO_COTADOR_FISICO_POSICAO();
            cont.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_CADASTRO = DateTime.Now;
            cont.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM = DtBilhetagem;
            cont.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE = qtde;
            cont.FATURAMENTO_ID = idFaturamento;
            cont.IMPRESSORA_ID = idImpressora;
            cont.TIPO_CONTADOR_ID = idTipoContador;
            return new WELMERA.Faturamento.FaturamentoDAO().inserirContadorPosicao(cont);
        }
        /// <summary>
        /// Deletes the billing record and then its log, counter, print, queue and other-value rows,
        /// in that order. Only the main delete can write into erro.
        /// </summary>
        private bool apagaFaturamento(int idFaturamento, ref string erro)
        {
            FaturamentoDAO fDao = new FaturamentoDAO();
            // A failure deleting the main record stops the method before the dependent deletes
            // run. The method stops at the first dependent delete that fails, leaving the later
            // ones undone.
            if (!fDao.apagarFaturamento(idFaturamento, ref erro)) return false;
            if (!fDao.apagaFaturamentoLog(idFaturamento)) return false;
            if (!fDao.apagaFaturamentoContad(idFaturamento)) return false;
            if (!fDao.apagaFaturamentoImp(idFaturamento)) return false;
            if (!fDao.apagaFaturamentoFila(idFaturamento)) return false;
            if (!fDao.apagaFaturamentoOutros(idFaturamento)) return false;

            return true;
        }

        public FATURAMENTO ObtemFaturamentoAberto(int idProjeto, int idContrato)
        {
            return new WELMERA.Faturamento.FaturamentoDAO().ObtemFaturamentoAberto(idProjeto, idContrato);
        }
        public FATURAMENTO ObterProximoFaturamentoFechar(out string erro)
        {
            erro = string.Empty;
            return new WELMERA.Faturamento.FaturamentoDAO().ObterProximoFaturamentoFechar(out erro);
        }

        public FATURAMENTO ObterFaturamentoAtualizarCota()
        {
            return new WELMERA.Faturamento.FaturamentoDAO().ObterFaturamentoAtualizarCota();
        }

        public System.Collections.IList ObtemRelatorioFaturamento(int idFaturamento)
        {
            return new WELMERA.Faturamento.FaturamentoDAO().ObtemRelatorioFaturamento(idFaturamento);
        }
        public FATURAMENTO obterFaturamentoAprovar(int idProjeto)
        {
            // Returns the first billing the DAO reports as awaiting approval for the project, or
            // null when there is none.
            return new WELMERA.Faturamento.FaturamentoDAO().obterFaturamentoAprovar(idProjeto).FirstOrDefault();
        }

        public FATURAMENTO obterFaturamentoAprovarUsuario(int idUsuario)
        {
            // Reads from the approval DAO instead of the billing DAO and keeps only the first
            // billing pending for that user.
            return new WELMERA.Faturamento.FaturamentoAprovacaoDAO().ObterFaturamentoAprovacaoUsuario(idUsuario).FirstOrDefault();
        }

        public FATURAMENTO obterFaturamentoRelatorioFinal(int idProjeto)
        {
            return new WELMERA.Faturamento.FaturamentoDAO().obterFaturamentoRelatorioFinal(idProjeto);
        }

        public FATURAMENTO obterFaturamentoAprovarContrato(int idContrato)
        {
            return new WELMERA.Faturamento.FaturamentoDAO().obterFaturamentoAprovarContrato(idContrato);
        }

        public FATURAMENTO obterUltFaturamentoLiberado(int idContrato)
        {
            return new WELMERA.Faturamento.FaturamentoDAO().obterUltFaturamentoLiberado(idContrato);
        }
        /// <summary>
        /// Rebuilds the four totals from the stored items. "Outros" is the sum of other values plus
        /// accessories. Passing null for the finalized, active and status arguments means only the
        /// amounts change; the call runs as user 1.
        /// </summary>
        private void SumarizaFaturamento(int idFaturamento)
        {
            FATURAMENTO fat = obterFaturamento(idFaturamento);
            decimal totalImpressao = new FaturamentoImpressaoDAO().valorTotaImpressoes(idFaturamento);
            decimal totalLocacao = new FaturamentoLocacaoDAO().valorTotaLocacao(idFaturamento);
            decimal totalDesconto = new FaturamentoDAO().valorTotaDesconto(idFaturamento);
            decimal totalOutros = new FaturamentoDAO().valorTotaOutros(idFaturamento) + new FaturamentoDAO().valorTotaAcessorios(idFaturamento);
            // For contract 6, the print, rental and other totals are multiplied by this fixed
            // rate, but the discount is not. For example, a print total of 100 becomes
            // 124.67003686.
            if (fat.CONTRATO_ID == 6)
            {
                var taxa = Convert.ToDecimal(1.2467003686);
                totalImpressao *= taxa;
                totalLocacao *= taxa;
                totalOutros *= taxa;
            }

            atualizaFaturamento(idFaturamento, totalLocacao, totalImpressao, totalOutros, totalDesconto, null, null, null, 1);
        }
        /// <summary>
        /// Loads the billing and overwrites only the arguments that are not null. It then applies
        /// any status change, writes a log entry and saves. Any exception, including a billing that
        /// does not exist, makes it return false.
        /// </summary>
        public bool atualizaFaturamento(int idFaturamento, decimal? valorLocacao, decimal? valorImpressao, decimal?
                                        valorOutros, decimal? valorDesconto, bool? finalizado, bool? ativo, int? idStatus, int idUsuario)
        {
            try
            {
                FATURAMENTO fat = obterFaturamento(idFaturamento);
                if (valorImpressao != null) fat.FATURAMENTO_VALOR_IMPRESSAO = valorImpressao.Value;
                if (valorLocacao != null) fat.FATURAMENTO_VALOR_LOCACAO = valorLocacao.Value;
                if (valorOutros != null) fat.FATURAMENTO_OUTROS_VALORES = valorOutros.Value;
                if (valorDesconto != null) fat.FATURAMENTO_VALOR_DESCONTO = valorDesconto.Value;
                if (finalizado != null) fat.FATURAMENTO_FINALIZADO = finalizado.Value;
                if (ativo != null) fat.FATURAMENTO_ATIVO = ativo.Value;
                // A request for 6 is stored as 7 when the project has any quota configuration. A
                // request for 4 also marks the billing as released and stamps the release time. A
                // request for 1 clears the release flag. Any other value, or a status equal to the
                // current one, is copied as given, so re-requesting 4 does not refresh the release
                // time.
                if (idStatus != null)
                {
                    //cálculo de cota atrelado ao faturamento, a mudar o status 6 para 7
                    //no cálculo acaba mudando o cálculo do faturamento também
                    if (fat.FATURAMENTO_STATUS_ID != idStatus.Value && idStatus == 6)
                    {
                        //verifica as cotas para mudar ou não o status para fazer todo o cálculo
                        List<COTA_CONFIGURACAO> lstCfg = new CotaBL().obterListCotaConfiguracao(fat.PROJETO_ID);
                        if (lstCfg.Count > 0)
                            fat.FATURAMENTO_STATUS_ID = 7;
                        else
                            fat.FATURAMENTO_STATUS_ID = (int)idStatus;

                    }
                    else if (fat.FATURAMENTO_STATUS_ID != idStatus.Value && idStatus == 4)
                    {
                        fat.FATURAMENTO_STATUS_ID = 4;
                        fat.FATURAMENTO_LIBERADO_APROVACAO = true;
                        fat.FATURAMENTO_DATA_LIBERADO_APROVACAO = DateTime.Now;
                    }
                    else if (fat.FATURAMENTO_STATUS_ID != idStatus.Value && idStatus == 1)
                    {
                        fat.FATURAMENTO_STATUS_ID = 1;
                        fat.FATURAMENTO_LIBERADO_APROVACAO = false;
                    }
                    else
                    {

                        fat.FATURAMENTO_STATUS_ID = idStatus.Value;
                    }
                }

                // The log write has its own empty catch, so a logging failure never blocks the
                // save. An entry of type 2 is written on every call, even when no status was
                // passed, and it records the resulting status.
                try
                {
                    LOG log = new LOG();
                    log.LOG_DATA  = DateTime.Now;
                    log.TIPO_LOG_ID = 2;
                    log.LOG_DESCRICAO = "Faturamento alterado status " + fat.FATURAMENTO_STATUS_ID;
                    log.LOG_ROW_ID   = (long)fat.FATURAMENTO_ID;
                    log.USUARIO_ID = idUsuario;
                    new LogBL().inserirLog(log);
                }
                catch { }
                return new FaturamentoDAO().atualizaFaturamento(fat);
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Finds billings pending finalization and auto-approves those released for approval longer
        /// ago than the contract's configured number of days. For example, with 5 days configured,
        /// a billing released 6 days ago is approved. Contracts with no day count set are skipped.
        /// </summary>
        public bool finalizarFaturamentoAprovacaoVencida(out string result, bool debug)
        {
            result = string.Empty;
            try
            {

                List<FATURAMENTO> lstFatPend = new WELMERA.Faturamento.FaturamentoDAO().obterFaturamentoPendentefinalizar();
                // The count is written to the event log only when debug is true.
                if (debug)
                    EventLog.WriteEntry("LORNEVIKDiario", "Será finalizados " + lstFatPend.Count.ToString() + " Faturamentos!", EventLogEntryType.Information);
                foreach (FATURAMENTO fat in lstFatPend)
                {
                    if (fat.CONTRATO.CONTRATO_DIAS_APROVACAO_AUT != null)
                    {
                        DateTime dtRef = DateTime.Now.AddDays(-fat.CONTRATO.CONTRATO_DIAS_APROVACAO_AUT.Value);
                        if (fat.FATURAMENTO_DATA_LIBERADO_APROVACAO < dtRef)
                        {
                            List<FATURAMENTO_APROVACAO> lstAprova = new FaturamentoAprovacaoBL().ObterListaParaAprovarRelatorio(fat.FATURAMENTO_ID);
                            // Each queue entry is approved under the "Sitema" name before the
                            // billing itself is approved, so the queue approvals come first.
                            foreach (FATURAMENTO_APROVACAO aprov in lstAprova)
                            {
                                //aprova a fila
                                new FaturamentoAprovacaoBL().AprovarFaturamento(fat.FATURAMENTO_ID, aprov.idFila, "Sitema", 1, "0");
                            }
                            //aprova o faturamento
                            AprovarFaturamento(fat.FATURAMENTO_ID, 1);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // An exception stops the loop, so billings approved before the failure stay
                // approved. The error is recorded with the Information entry type.
                EventLog.WriteEntry("LORNEVIKDiario", "Erro ao finalizar faturamento: " + ex.Message, EventLogEntryType.Information);
                result = "Message: " + ex.Message + " - Inner: " + ex.InnerException;
                return false;
            }
        }
        public bool AprovarFaturamento(int idFaturamento, int idUsuario)
        {
            FATURAMENTO fat = obterFaturamento(idFaturamento);
            // Projects 6 and 12 move to status 5 and leave the finalized flag as it is. Every
            // other project also gets FATURAMENTO_FINALIZADO set to true.
            if (fat.PROJETO_ID == 6 || fat.PROJETO_ID == 12)
                return atualizaFaturamento(idFaturamento, null, null, null, null, null, null, 5, idUsuario);
            else
                return atualizaFaturamento(idFaturamento, null, null, null, null, true, null, 5, idUsuario);
        }

        /// <summary>
        /// Parses the value with the current culture and stores an active discount, optionally tied
        /// to a queue entry, and then recomputes the billing totals. If the DAO save fails, it
        /// returns false and leaves result empty.
        /// </summary>
        public bool SalvarDesconto(int? idFila, int idFaturamento, string Justificativa, string valor, out string result)
        {
            result = string.Empty;
            decimal vlr;
            try
            {
                vlr = Convert.ToDecimal(valor);
            }
            catch
            {
                result = "Digite um valor valido!";
                return false;
            }
            FATURAMENTO_DESCONTO desconto = new FATURAMENTO_DESCONTO();
            desconto.FILA_ID = idFila;
            desconto.FATURAMENTO_DESCONTO_ATIVO = true;
            desconto.FATURAMENTO_DESCONTO_DATA_CADASTRO = DateTime.Now;
            desconto.FATURAMENTO_DESCONTO_VALOR = vlr;
            desconto.FATURAMENTO_DESCONTO_JUSTIFICATIVA = Justificativa;
            desconto.FATURAMENTO_ID = idFaturamento;

            // The totals are recomputed only after a successful save, so a failed save leaves them
            // unchanged.
            if (new WELMERA.Faturamento.FaturamentoDAO().SalvarDesconto(desconto))
            {
                SumarizaFaturamento(idFaturamento);
                return true;
            }
            else
                return false;
        }

        public List<FATURAMENTO_DESCONTO> obterDescontoFat(int idFaturamento, int? idAgrupamento)
        {
            return new WELMERA.Faturamento.FaturamentoDAO().obterDescontoFat(idFaturamento, idAgrupamento);
        }
        /// <summary>
        /// idFaturamento is not checked against the discount; it only selects which billing gets
        /// its totals recomputed after the deactivation succeeds.
        /// </summary>
        public bool DesativarDesconto(int idDesconto, int idFaturamento)
        {
            if (new WELMERA.Faturamento.FaturamentoDAO().DesativarDesconto(idDesconto))
            {
                SumarizaFaturamento(idFaturamento);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Works like SalvarDesconto for an extra value, which has no queue entry. A successful
        /// save recomputes the totals, so the new value shows up in FATURAMENTO_OUTROS_VALORES.
        /// </summary>
        public bool SalvarOutros(int idFaturamento, string Justificativa, string valor, out string result)
        {
            result = string.Empty;
            decimal vlr;
            try
            {
                vlr = Convert.ToDecimal(valor);
            }
            catch
            {
                result = "Digite um valor valido!";
                return false;
            }
            FATURAMENTO_OUTROS_VALOES outro = new FATURAMENTO_OUTROS_VALOES();
            outro.FATURAMENTO_OUTROS_VALOES_ATIVO = true;
            outro.FATURAMENTO_OUTROS_VALOES_DATA_CADASTRO = DateTime.Now;
            outro.FATURAMENTO_OUTROS_VALOES_VALOR = vlr;
            outro.FATURAMENTO_OUTROS_VALOES_JUSTIFICATIVA = Justificativa;
            outro.FATURAMENTO_ID = idFaturamento;

            if (new WELMERA.Faturamento.FaturamentoDAO().SalvarOutros(outro))
            {
                SumarizaFaturamento(idFaturamento);
                return true;
            }
            else
                return false;
        }

        public List<FATURAMENTO_OUTROS_VALOES> obterOutrosFat(int idFaturamento)
        {
            return new WELMERA.Faturamento.FaturamentoDAO().obterOutrosFat(idFaturamento);
        }
        /// <summary>
        /// Recomputes the totals of the billing passed in only after the DAO reports a successful
        /// deactivation; on failure it returns false without touching the totals.
        /// </summary>
        public bool DesativarOutros(int idOutros, int idFaturamento)
        {
            if (new WELMERA.Faturamento.FaturamentoDAO().DesativarOutrosValores(idOutros))
            {
                SumarizaFaturamento(idFaturamento);
                return true;
            }
            else
                return false;
        }
    }
}
