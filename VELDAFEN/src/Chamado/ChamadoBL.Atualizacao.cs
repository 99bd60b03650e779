/*
 * Applies an edit to an existing ticket (CHAMADO). It loads the ticket, compares each incoming
 * field with the stored value and writes a history entry for every difference. It also adjusts
 * status-dependent data such as effective service minutes, first-service time, attendant and
 * solution date, then refreshes SLA data, saves through ChamadoDAO and, when status 4 is set,
 * sends a closing e-mail. History entries are inserted as each change is found, before the ticket
 * is saved, so they stay recorded even when the final save reports false. The other methods handle
 * attachments (a file on disk plus a database row), history rows, the two-step close (the
 * attendant finishes, then the client confirms) and top-five counts by equipment and by location.
 */
using WELMERA;
using BraraDor;
using System;
using System.Collections.Generic;
using System.Linq;
using VELDAFEN.Mail;
using System.IO;
using WELMERA.Enum;
using WELMERA.Chamados;
using VELDAFEN.Impressora;
using VELDAFEN.Seguranca;
using VELDAFEN.Fila;
using System.Configuration;

namespace VELDAFEN.Chamado
{
    /// <summary>
    /// Classe com as regras de negócio de Chamados.
    /// </summary>
    public partial class ChamadoBL
    {
        /// <summary>
        /// Returns the DAO save result on success. It returns false with Erro set when the
        /// attendant already has an open ticket, when a required action is missing, or when an
        /// exception escapes. The loaded entity is changed in place, so later checks see earlier
        /// changes. For example, status 3 clears USUARIO_ATENDENTE_ID in the status block, and the
        /// attendant block further down then compares idUsuarioAtendente against null rather than
        /// the stored attendant.
        /// </summary>
        public bool AtualizarChamado(int idTipoChamado, int? idSLA, int? idGrupoAtendimento, int idStatusChamado, int? idUsuarioAtendente, string assunto, string descricao, DateTime dataChamado, string solucao, bool? cancelado, bool? finalizado, string email, DateTime? dataSolucao, int idChamado, string Mensagem, bool? bMaquinaParada, int idUsuarioAlteracao, string NumeroCliente, int? ContadorGeral, decimal? valorChamado, decimal? valorDeslocamento, int? idAcao, bool bTecnico, out string Erro)
        {
            try
            {
                string msger = "";
                Erro = "";
                bool finalizarChamado = false;
                // Loads the pending tickets of the attendant this edit assigns, not of the current
                // holder.
                List<CHAMADO> Chamados = obterListaChamadosPendentes(idUsuarioAtendente);
                // Excludes the ticket being edited, so re-saving a ticket that is already in
                // status 2 does not block itself. Statuses 2 and 7 both count as busy.
                List<CHAMADO> chamadoAbertos = Chamados.Where(d => d.CHAMADO_ID != idChamado && (d.CHAMADO_STATUS_ID == 2 || d.CHAMADO_STATUS_ID == 7)).ToList();

                // Only a request for status 2 is blocked. For example, if the attendant holds
                // ticket 10 in status 7 and ticket 11 is set to 2, the call returns false and the
                // message names ticket 10. Nothing has been written at this point.
                if (chamadoAbertos.Count > 0 && (idStatusChamado == 2)) //2 - EM ATENDIMENTO
                {
                    Erro = "Técnico possui um chamado em atendimento. Chamado nº" + chamadoAbertos.ElementAt(0).CHAMADO_ID.ToString() + "! Favor finalizar para prosseguir com um novo chamado!";
                    msger += Erro;
                    return false;
                }


                CHAMADO chamado = obterChamado(idChamado);
                string strHistorico = string.Empty;

                // Whenever the stored status is 2 and the request is not a pause (12), every save
                // records an action row, even if the status itself stays 2.
                if (chamado.CHAMADO_STATUS_ID == 2 && idStatusChamado != 12) //EM ATENDIMENTO
                {
                    //INSERIR ACAO
                    try
                    {
                        // Technician callers skip the check. Otherwise an action is required only
                        // when the "Cliente" app setting, trimmed and uppercased, equals "LS". The
                        // return leaves before any write. If the setting is absent, ToString
                        // throws, the empty catch below swallows it and the check is skipped.
                        if (!bTecnico)
                        {
                            string cliente = ConfigurationManager.AppSettings["Cliente"].ToString();
                            if (cliente.ToUpper().Trim() == "LS" && !idAcao.HasValue)
                            {
                                Erro = "É obrigatório a escolha de uma ação!";
                                return false;
                            }
                        }

                        // Credits the action to the stored attendant, that is, whoever held the
                        // ticket before this edit. If that id is null, .Value throws and the empty
                        // catch skips the action row without stopping the update.
                        CHAMADO_1_ATENDIMENTO iteracao = new CHAMADO_1_ATENDIMENTO();
                        iteracao.CHAMADO_ID = idChamado;
                        iteracao.USUARIO_ID = chamado.USUARIO_ATENDENTE_ID.Value;
                        iteracao.CHAMADO_1_ATENDIMENTO_DATA = DateTime.Now;
                        iteracao.CHAMADO_1_ATENDIMENTO_ACAO_ID = idAcao;
                        new ChamadoDAO().inserirIteracao(iteracao, idUsuarioAlteracao);
                    }
                    catch
                    {
                    }
                }

                // On a type change, the history shows the old and new type descriptions. The SLA
                // is then looked up again by project and new type, and the old SLA_ID is kept when
                // none is found.
                if (chamado.TIPO_CHAMADO_ID != idTipoChamado)
                {
                    //INSERIR HISTORICO

                    WELMERA.TIPO_CHAMADO chamado1 = new TipoChamadoBL().ObterTipoChamado(idTipoChamado);


                    strHistorico = "Alterado o tipo do chamado de " + chamado.TIPO_CHAMADO.TIPO_CHAMADO_DESCRICAO + " para " + chamado1.TIPO_CHAMADO_DESCRICAO; ;
                    inserirChamadoHistorico(strHistorico, Mensagem, idUsuarioAlteracao, idChamado, false);

                    chamado.TIPO_CHAMADO_ID = idTipoChamado;
                    WELMERA.SLA sla = new SLABL().obterSLA(chamado.PROJETO_ID, null, idTipoChamado);

                    if (sla != null)
                        chamado.SLA_ID = sla.SLA_ID;
                }

                // Exact, case-sensitive comparison. The description check further down ignores
                // case and outer spaces instead.
                if (chamado.CHAMADO_ASSUNTO != assunto)
                {
                    //INSERIR HISTORICO
                    strHistorico = "Alterado o assunto do chamado de " + chamado.CHAMADO_ASSUNTO + " para " + assunto;
                    inserirChamadoHistorico(strHistorico, Mensagem, idUsuarioAlteracao, idChamado, false);


                    chamado.CHAMADO_ASSUNTO = assunto;
                }

                // A null idSLA means "leave unchanged", so the SLA is never cleared here. Because
                // this runs after the type block, an explicit idSLA overrides the SLA picked for a
                // new type.
                if (chamado.SLA_ID != idSLA && idSLA != null)
                {
                    //INSERIR HISTORICO
                    WELMERA.SLA sla = new SLABL().obterSLA((int)idSLA);

                    strHistorico = (chamado.SLA != null ? "Alterado o SLA do chamado de " + chamado.SLA.TIPO_CHAMADO.TIPO_CHAMADO_DESCRICAO + " para " : "Alterado o SLA do chamado para ") + sla.TIPO_CHAMADO.TIPO_CHAMADO_DESCRICAO;
                    inserirChamadoHistorico(strHistorico, Mensagem, idUsuarioAlteracao, idChamado, false);

                    chamado.SLA_ID = idSLA;
                }

                // As with the SLA, a null group leaves the group unchanged. The history wording
                // depends on whether a group was set before.
                if (chamado.GRUPO_ATENDIMENTO_ID != idGrupoAtendimento && idGrupoAtendimento != null)
                {
                    //INSERIR HISTORICO
                    WELMERA.GRUPO_ATENDIMENTO grupo = new GrupoAtendimentoBL().ObterGrupoAtendimento((int)idGrupoAtendimento);

                    if (chamado.GRUPO_ATENDIMENTO_ID != null)
                    {
                        strHistorico = "Alterado o Grupo de atendimento do chamado de " + chamado.GRUPO_ATENDIMENTO.GRUPO_ATENDIMENTO_DESCRICAO + " para " + grupo.GRUPO_ATENDIMENTO_DESCRICAO;
                        inserirChamadoHistorico(strHistorico, Mensagem, idUsuarioAlteracao, idChamado, false);
                    }
                    else
                    {
                        strHistorico = "Alterado o Grupo de atendimento do chamado para " + grupo.GRUPO_ATENDIMENTO_DESCRICAO;
                        inserirChamadoHistorico(strHistorico, Mensagem, idUsuarioAlteracao, idChamado, false);
                    }
                    chamado.GRUPO_ATENDIMENTO_ID = idGrupoAtendimento;
                }

                // The stored status must stay unchanged until the final assignment in this block.
                // The effective-time calculation, the "from X to Y" history and the pause check
                // all read the old status.
                if (chamado.CHAMADO_STATUS_ID != idStatusChamado)
                {
                    // The city comes from the queue's location when the ticket has a queue,
                    // otherwise from the ticket's own location, and is passed to the SLA time
                    // calculation.
                    int idCidade = (chamado.FILA_ID == null) ? chamado.LOCAL.CIDADE_ID : chamado.FILA.LOCAL.CIDADE_ID;
                    //calculo do SLA 
                    if (chamado.CHAMADO_STATUS_ID == 2) //EM ATENDIMENTO
                    {
                        //obter historico

                        CHAMADO_HISTORICO ultimoHistorico = new ChamadoDAO().obterUltimoHistoricoAtendimento(chamado.CHAMADO_ID);

                        // The start point is the DAO's last attendance history. Entering status 2
                        // writes one such entry with the iteration flag set, below. When the DAO
                        // returns null, the start point falls back to the opening date.
                        if (ultimoHistorico != null)
                        {

                            TimeSpan ts = new SLABL().calculaSLA(ultimoHistorico.CHAMADO_HISTORICO_DATA, DateTime.Now, chamado.SLA_ID, idCidade);

                            TimeSpan pause = new ChamadoPausaBL().obterminutospausa(chamado.CHAMADO_ID);

                            TimeSpan realdiff = ts - pause;

                            if (chamado.CHAMADO_TEMPO_EFETIVO_ATENDIMENTO != null)
                                chamado.CHAMADO_TEMPO_EFETIVO_ATENDIMENTO = chamado.CHAMADO_TEMPO_EFETIVO_ATENDIMENTO + Convert.ToInt32(realdiff.TotalMinutes);
                            else
                                chamado.CHAMADO_TEMPO_EFETIVO_ATENDIMENTO = Convert.ToInt32(realdiff.TotalMinutes);
                        }
                        else
                        {
                            TimeSpan ts = new SLABL().calculaSLA(chamado.CHAMADO_DATA_ABERTURA, DateTime.Now, chamado.SLA_ID, idCidade);
                            TimeSpan pause = new ChamadoPausaBL().obterminutospausa(chamado.CHAMADO_ID);

                            TimeSpan realdiff = ts - pause;

                            if (chamado.CHAMADO_TEMPO_EFETIVO_ATENDIMENTO != null)
                                chamado.CHAMADO_TEMPO_EFETIVO_ATENDIMENTO = chamado.CHAMADO_TEMPO_EFETIVO_ATENDIMENTO + Convert.ToInt32(realdiff.TotalMinutes);
                            else
                                chamado.CHAMADO_TEMPO_EFETIVO_ATENDIMENTO = Convert.ToInt32(realdiff.TotalMinutes);
                        }
                    }

                    // Status 4: for the uninstallation type, the printer and its queue are
                    // deactivated first. Any failure there, including a ticket without a queue, is
                    // ignored. The solution date is then always reset to now, and the closing mail
                    // is flagged.
                    if (idStatusChamado == 4) //4 - FINALIZADO
                    {
                        if (chamado.TIPO_CHAMADO.TIPO_CHAMADO_DESCRICAO.Trim().ToUpper() == "DESINSTALAÇÃO")
                        {
                            try
                            {
                                new ImpressoraBL().desativarImpressora(chamado.FILA.IMPRESSORA_ID, DateTime.Now);
                                new FilaBL().desativarFila(chamado.FILA_ID.Value, DateTime.Now);
                            }
                            catch
                            {
                            }
                        }
                        chamado.CHAMADO_DATA_SOLUCAO = DateTime.Now;
                        finalizarChamado = true;

                        //INSERIR HISTORICO
                        strHistorico = "Chamado finalizado pelo atendente e aguardando a confirmação do cliente! ";
                        inserirChamadoHistorico(strHistorico, Mensagem, idUsuarioAlteracao, idChamado, false);
                    }
                    else if (idStatusChamado == 5) //5 - REABERTO
                    {
                        //INSERIR HISTORICO
                        strHistorico = "Chamado reaberto pelo cliente!";
                        inserirChamadoHistorico(strHistorico, Mensagem, idUsuarioAlteracao, idChamado, false);

                    }
                    else if (idStatusChamado == 3) //3 - AGUARDANDO ATENDENTE
                    {
                        chamado.USUARIO_ATENDENTE_ID = null;
                    }
                    else if (idStatusChamado == 6)
                    {
                        if (chamado.TIPO_CHAMADO.TIPO_CHAMADO_DESCRICAO.Trim().ToUpper() == "DESINSTALAÇÃO")
                        {
                            try
                            {
                                new ImpressoraBL().desativarImpressora(chamado.FILA.IMPRESSORA_ID, DateTime.Now);
                                new FilaBL().desativarFila(chamado.FILA_ID.Value, DateTime.Now);
                            }
                            catch
                            {
                            }
                        }

                        if (chamado.CHAMADO_DATA_SOLUCAO == null)
                            chamado.CHAMADO_DATA_SOLUCAO = DateTime.Now;

                        if (chamado.USUARIO_ATENDENTE_ID == null)
                        {
                            if (idUsuarioAtendente != null)
                                chamado.USUARIO_ATENDENTE_ID = idUsuarioAtendente;
                            else
                                chamado.USUARIO_ATENDENTE_ID = idUsuarioAlteracao;
                        }

                    }

                    // The first-attendance time is stamped only once, on the first move to 2 or 3,
                    // and never overwritten.
                    if (idStatusChamado == 2 || idStatusChamado == 3)
                    {
                        if (chamado.CHAMADO_PRIMEIRO_ATENDIMENTO == null)
                        {
                            chamado.CHAMADO_PRIMEIRO_ATENDIMENTO = DateTime.Now;
                        }
                    }

                    // Entering status 2 writes a fixed entry with the iteration flag set instead
                    // of the generic status-change text.
                    if (idStatusChamado == 2)
                    {
                        inserirChamadoHistorico("Chamado em atendimento!", "Iniciado atendimento efetivo", idUsuarioAlteracao, idChamado, true);
                    }
                    else
                    {
                        WELMERA.CHAMADO_STATUS altera = new ChamadoStatusBL().ObterChamadoStatus((int)idStatusChamado);

                        // CHAMADO_STATUS still describes the stored status here, because the new
                        // id is assigned only at the end of this block.
                        strHistorico = "Alterado o status do chamado de " + chamado.CHAMADO_STATUS.CHAMADO_STATUS_DESCRICAO + " para " + altera.CHAMADO_STATUS_DESCRICAO;
                        inserirChamadoHistorico(strHistorico, Mensagem, idUsuarioAlteracao, idChamado, false);
                    }

                    // Leaving a pause (12) closes the open pause only when its pause type is 2.
                    // Pauses of other types stay open.
                    if (chamado.CHAMADO_STATUS_ID == 12) //PAUSA
                    {
                        WELMERA.CHAMADO_PAUSA pauasa = new VELDAFEN.Chamado.ChamadoPausaBL().ObterPausaChamado(chamado.CHAMADO_ID);

                        if (pauasa != null)
                        {
                            if (pauasa.TIPO_CHAMADO_PAUSA_ID == 2) //REALIZAR ATENDIMENTO
                                new ChamadoPausaBL().FinalizarPausa(chamado.CHAMADO_ID, DateTime.Now, idUsuarioAlteracao);
                        }

                    }

                    chamado.CHAMADO_STATUS_ID = idStatusChamado;
                }

                // Three history wordings: replace, assign and remove. When both values are null
                // they are equal, so nothing is logged.
                if (chamado.USUARIO_ATENDENTE_ID != idUsuarioAtendente)
                {
                    //INSERIR HISTORICO
                    WELMERA.USUARIO atende, atende1;
                    if (chamado.USUARIO_ATENDENTE_ID != null && idUsuarioAtendente != null)
                    {
                        atende = new VELDAFEN.Seguranca.UsuarioBL().ObterUsuario((int)chamado.USUARIO_ATENDENTE_ID);
                        atende1 = new UsuarioBL().ObterUsuario((int)idUsuarioAtendente);
                        strHistorico = "Alterado o atendente do chamado de " + atende.USUARIO_NOME + " para " + atende1.USUARIO_NOME;

                        inserirChamadoHistorico(strHistorico, Mensagem, idUsuarioAlteracao, idChamado, false);
                    }
                    else if (chamado.USUARIO_ATENDENTE_ID == null && idUsuarioAtendente != null)
                    {
                        atende1 = new UsuarioBL().ObterUsuario((int)idUsuarioAtendente);

                        strHistorico = "Alterado o atendente do chamado para " + atende1.USUARIO_NOME;

                        inserirChamadoHistorico(strHistorico, Mensagem, idUsuarioAlteracao, idChamado, false);
                    }
                    else if (chamado.USUARIO_ATENDENTE_ID != null && idUsuarioAtendente == null)
                    {
                        strHistorico = "Retirado o atendente do chamado";

                        inserirChamadoHistorico(strHistorico, Mensagem, idUsuarioAlteracao, idChamado, false);
                    }

                    chamado.USUARIO_ATENDENTE_ID = idUsuarioAtendente;
                }

                // Case and outer spaces are ignored, so "abc " and "ABC" are not treated as a
                // change. A null stored or incoming description throws, and the outer catch turns
                // that into false with the exception message.
                if (chamado.CHAMADO_DESCRICAO.ToUpper().Trim() != descricao.ToUpper().Trim())
                {
                    //INSERIR HISTORICO
                    strHistorico = "Alterado a descrição do chamado " + chamado.CHAMADO_DESCRICAO + " para " + descricao;
                    inserirChamadoHistorico(strHistorico, Mensagem, idUsuarioAlteracao, idChamado, false);

                    chamado.CHAMADO_DESCRICAO = descricao;
                }

                // The comparison includes the time of day, but the history prints only the dates.
                // A time-only change therefore logs two equal dates.
                if (chamado.CHAMADO_DATA_CHAMADO != dataChamado)
                {
                    //INSERIR HISTORICO
                    strHistorico = "Alterado a data do chamado " + chamado.CHAMADO_DATA_CHAMADO.ToShortDateString() + " para " + dataChamado.ToShortDateString();
                    inserirChamadoHistorico(strHistorico, Mensagem, idUsuarioAlteracao, idChamado, false);

                    chamado.CHAMADO_DATA_CHAMADO = dataChamado;
                }

                // A null or false flag never clears an existing cancellation. It only records a
                // new one.
                if (cancelado.HasValue && cancelado.Value == true) //CANCELAMENTO DO CHAMADO
                {
                    //INSERIR HISTORICO
                    strHistorico = "Chamado cancelado";
                    inserirChamadoHistorico(strHistorico, Mensagem, idUsuarioAlteracao, idChamado, false);

                    chamado.CHAMADO_CANCELADO = true;
                }

                // Exact comparison, so a change from null to an empty string also counts as a
                // change and is logged.
                if (chamado.CHAMADO_EMAIL_ACOMPANHAMENTO != email)
                {
                    //INSERIR HISTORICO
                    strHistorico = "Alterado o e-mail do chamado " + chamado.CHAMADO_EMAIL_ACOMPANHAMENTO + " para " + email;
                    inserirChamadoHistorico(strHistorico, Mensagem, idUsuarioAlteracao, idChamado, false);

                    chamado.CHAMADO_EMAIL_ACOMPANHAMENTO = email;
                }

                // The history is written only on change, but both monetary values are assigned
                // unconditionally below. A null value prints nothing after "R$".
                if (chamado.CHAMADO_VALOR_CHAMADO != valorChamado)
                {
                    strHistorico = "Alterado o valor do chamado para R$" + valorChamado.ToString(); ;
                    inserirChamadoHistorico(strHistorico, Mensagem, idUsuarioAlteracao, idChamado, false);
                }


                if (chamado.CHAMADO_VALOR_DESLOCAMENTO != valorDeslocamento)
                {
                    strHistorico = "Alterado o valor de deslocamento do chamado para R$" + valorDeslocamento.ToString(); ;
                    inserirChamadoHistorico(strHistorico, Mensagem, idUsuarioAlteracao, idChamado, false);
                }

                // The machine-stopped flag is overwritten without history, including with null.
                chamado.CHAMADO_EQUIPAMENTO_PARADO = bMaquinaParada;
                chamado.CHAMADO_VALOR_CHAMADO = valorChamado;
                chamado.CHAMADO_VALOR_DESLOCAMENTO = valorDeslocamento;

                // Any change to the solution, even clearing it, is logged with the "Finalizado ...
                // solução" text.
                if (chamado.CHAMADO_SOLUCAO != solucao)
                {
                    //INSERIR HISTORICO
                    strHistorico = "Finalizado o chamado com a seguinte solução: " + solucao;
                    inserirChamadoHistorico(strHistorico, Mensagem, idUsuarioAlteracao, idChamado, false);

                    chamado.CHAMADO_SOLUCAO = solucao;
                }

                // A null counter leaves the stored counter unchanged.
                if (ContadorGeral != null && chamado.CHAMADO_CONTADOR_GERAL != ContadorGeral)
                {
                    chamado.CHAMADO_CONTADOR_GERAL = ContadorGeral;
                    strHistorico = "Alterado o contador do chamado: " + ContadorGeral;
                    inserirChamadoHistorico(strHistorico, Mensagem, idUsuarioAlteracao, idChamado, false);
                    chamado.CHAMADO_SOLUCAO = solucao;
                }

                // Every entry above already carries Mensagem as its observation. A non-empty
                // Mensagem also gets its own "Observação" entry.
                if (!string.IsNullOrEmpty(Mensagem))
                {
                    strHistorico = "Observação: " + Mensagem;
                    inserirChamadoHistorico(strHistorico, Mensagem, idUsuarioAlteracao, idChamado, false);
                }

                // A null or empty number never clears the stored client number.
                if (!string.IsNullOrEmpty(NumeroCliente) && NumeroCliente != chamado.CHAMADO_NUMERO_CLIENTE)
                {
                    strHistorico = "Numero do cliente: " + NumeroCliente;
                    inserirChamadoHistorico(strHistorico, Mensagem, idUsuarioAlteracao, idChamado, false);
                    chamado.CHAMADO_NUMERO_CLIENTE = NumeroCliente;
                }

                // Refreshes SLA data for this ticket alone, passing nulls for every measure. Its
                // out values are not used, and any failure is ignored. It runs before the save
                // below.
                try
                {
                    List<int> chamadosAcompanhados = new List<int>();
                    TimeSpan ts = new TimeSpan();

                    string strRetorno = "";
                    int? attendance = null;
                    int? execution = null;
                    int? reaction = null;
                    int? attendancePause = null;
                    int? executionPause = null;
                    DateTime? dateAttendance = null;
                    DateTime? dateExecution = null;
                    string backlogTime = string.Empty;

                    AtualizarSLAChamados(attendance, execution, reaction, attendancePause, executionPause, dateAttendance, dateExecution, backlogTime, chamadosAcompanhados, idChamado, null, null, null, out ts, 1, 1, out strRetorno);
                }
                catch
                {
                }

                // This one call persists every in-memory change made above. Its result becomes the
                // return value, whatever happens with the mail.
                bool salvo = new ChamadoDAO().AtualizarChamado(chamado, idUsuarioAlteracao);
                try
                {
                    // strHistorico holds only the last history text. Both branches send the
                    // closing e-mail only when status 4 was set in this call. Mail failures do not
                    // stop the update. It is sent after the save, so it shows the solution.
                    if (string.IsNullOrEmpty(strHistorico))
                    {
                        if (finalizarChamado)
                            new MailBL().sendMailFinalizacaoChamado(idChamado);
                    }
                    else
                    {
                        if (finalizarChamado)
                            new MailBL().sendMailFinalizacaoChamado(idChamado);
                    }
                }
                catch
                {
                }
                return salvo;
            }
            catch (Exception ex)
            {
                // Any unhandled failure, including from the save, is reported through Erro.
                // History entries already inserted are not undone.
                Erro = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Records only the attachment's metadata, with the current time. The file is expected to
        /// already exist at url. Any exception returns false.
        /// </summary>
        public bool inserirChamadoAnexo(int idChamado, string url, string filename)
        {
            try
            {
                CHAMADO_ANEXO anexo = new CHAMADO_ANEXO();
                anexo.CHAMADO_ID = idChamado;
                anexo.CHAMADO_ANEXO_URL = url;
                anexo.CHAMADO_ANEXO_FILE_NAME = filename;
                anexo.CHAMADO_ANEXO_DATA = DateTime.Now;


                return new ChamadoDAO().inserirChamadoAnexo(anexo);
            }
            catch
            {
                return false;
            }
        }
        public List<CHAMADO_ANEXO> obterListaAnexo(int idChamado)
        {
            return new ChamadoDAO().obterListaAnexos(idChamado);
        }
        /// <summary>
        /// Retorna um registro de anexo de chamado
        /// </summary>
        public CHAMADO_ANEXO obterChamadosAnexo(int idChamado, string filename)
        {
            return new ChamadoDAO().obterChamadosAnexo(idChamado, filename);
        }
        public CHAMADO_ANEXO obterChamadosAnexo(int idChamadoAnexo)
        {
            return new ChamadoDAO().obterChamadosAnexo(idChamadoAnexo);
        }
        /// <summary>
        /// Deletes the file first, then the row. If the file deletion throws, the row is kept and
        /// false is returned. File.Delete does not throw for a file that does not exist. An unknown
        /// id makes the lookup's result null, and the resulting exception also returns false.
        /// </summary>
        public bool apagarChamadoAnexo(int idChamadoAnexo)
        {
            try
            {
                CHAMADO_ANEXO chamadoAnexo = obterChamadosAnexo(idChamadoAnexo);
                File.Delete(chamadoAnexo.CHAMADO_ANEXO_URL);

                return new ChamadoDAO().ApagarChamadoAnexo(chamadoAnexo);
            }
            catch
            {
                return false;
            }

        }
        /// <summary>
        /// Insere um histórico de chamado.
        /// </summary>
        /// <param name="descricao">Descrição do chamado.</param>
        /// <param name="mensagem">Menssagem do chamado.</param>
        /// <param name="idUsuario">ID do usuario que movimentou.</param>
        /// <param name="idChamado">ID do chamado.</param>
        public bool inserirChamadoHistorico(string descricao, string mensagem, int idUsuario, int idChamado, bool iteracao)
        {
            CHAMADO_HISTORICO historico = new CHAMADO_HISTORICO();
            historico.CHAMADO_HISTORICO_DATA = DateTime.Now;
            historico.CHAMADO_HISTORICO_DESCRICAO = descricao;
            historico.CHAMADO_HISTORICO_OBSERVACAO = mensagem;
            historico.USUARIO_ID = idUsuario;
            historico.CHAMADO_ID = idChamado;
            historico.CHAMADO_HISTORICO_ITERACAO = iteracao;
            return new ChamadoDAO().inserirChamadoHistorico(historico);
        }
        /// <summary>
        /// Ao finalizar o chamado.
        /// </summary>
        /// <param name="idChamado">Número do chamado.</param>
        /// <param name="solucao">Solução do chamado.</param>
        /// <param name="idUsuario">ID do usuário que finalizou o chamado.</param>
        public bool FinalizarChamado(int idChamado, string solucao, int ContadorGeral, int idUsuario)
        {
            CHAMADO chamado = obterChamado(idChamado);

            if (chamado.TIPO_CHAMADO.TIPO_CHAMADO_DESCRICAO.Trim().ToUpper() == "DESINSTALAÇÃO")
            {
                try
                {
                    new ImpressoraBL().desativarImpressora(chamado.FILA.IMPRESSORA_ID, DateTime.Now);
                    new FilaBL().desativarFila(chamado.FILA_ID.Value, DateTime.Now);
                }
                catch
                {
                }
            }
            chamado.CHAMADO_DATA_SOLUCAO = DateTime.Now;
            chamado.CHAMADO_SOLUCAO = solucao;
            chamado.CHAMADO_STATUS_ID = Convert.ToInt32(EnumStatusChamado.AguardandoConfirmacao);
            chamado.USUARIO_ATENDENTE_ID = idUsuario;
            chamado.CHAMADO_CONTADOR_GERAL = ContadorGeral;

            string erro = "";
            // This passes status 4 (FINALIZADO) with bTecnico true, so the mandatory-action check
            // is skipped. It uses action 1 and keeps both monetary values.
            return AtualizarChamado(chamado.TIPO_CHAMADO_ID, chamado.SLA_ID, chamado.GRUPO_ATENDIMENTO_ID, chamado.CHAMADO_STATUS_ID, chamado.USUARIO_ATENDENTE_ID, chamado.CHAMADO_ASSUNTO, chamado.CHAMADO_DESCRICAO, chamado.CHAMADO_DATA_CHAMADO, chamado.CHAMADO_SOLUCAO, chamado.CHAMADO_CANCELADO, chamado.CHAMADO_FINALIZADO, chamado.CHAMADO_EMAIL_ACOMPANHAMENTO, chamado.CHAMADO_DATA_SOLUCAO, chamado.CHAMADO_ID, "Finalizando chamado", chamado.CHAMADO_EQUIPAMENTO_PARADO, idUsuario, string.Empty, chamado.CHAMADO_CONTADOR_GERAL, chamado.CHAMADO_VALOR_CHAMADO, chamado.CHAMADO_VALOR_DESLOCAMENTO, 1, true, out erro);

        }
        /// <summary>
        /// Obtém uma lista com os históricos de um chamado.
        /// </summary>
        public List<CHAMADO_HISTORICO> obterListaHistorico(int idChamado)
        {
            return new ChamadoDAO().obterListaHistorico(idChamado);
        }
        /// <summary>
        /// Obtém o último registro de histórico
        /// </summary>
        public CHAMADO_HISTORICO obterUltimoHistorico(int idChamado)
        {
            return new WELMERA.Chamados.ChamadoDAO().obterUltimoHistorico(idChamado);
        }
        /// <summary>
        /// O cliente confirma que o atendimento foi realizado.
        /// </summary>
        /// <param name="idchamado">Número do chamado.</param>
        /// <param name="Observacao">Observação</param>
        /// <param name="idUsuario">ID do usuário que confirmou o atendimento.</param>
        public bool ConfimarFinalizacaoChamado(int idchamado, int? NotaPesquisa, string Observacao, int idUsuario)
        {
            try
            {


                CHAMADO chamado = obterChamado(idchamado);
                chamado.CHAMADO_STATUS_ID = Convert.ToInt32(EnumStatusChamado.Finalizado);
                chamado.CHAMADO_FINALIZADO = true;
                chamado.CHAMADO_PESQUISA_OBSERVACAO = Observacao;
                chamado.CHAMADO_PESQUISA_NOTA = NotaPesquisa;
                if (new ChamadoDAO().AtualizarChamado(chamado, idUsuario))
                {
                    inserirChamadoHistorico("Confirmado o atendimento do chamado!", Observacao, idUsuario, idchamado, false);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Drops zero counts and keeps the five highest. OrderByDescending is stable, so ties keep
        /// the DAO's order.
        /// </summary>
        public List<CHAMADO_EQUIPAMENTO> obterListaEquipamentoChamado()
        {

            List<CHAMADO_EQUIPAMENTO> lstchamado = new ChamadoDAO().obterListaEquipamentoChamado();

            List<CHAMADO_EQUIPAMENTO> retorno = lstchamado.Where(ch => ch.QTDE_CHAMADOS > 0).OrderByDescending(p => p.QTDE_CHAMADOS).Take(5).ToList();

            return retorno;
        }
        /// <summary>
        /// Same filtering and top-five rule as the equipment list, applied to the per-location
        /// counts.
        /// </summary>
        public List<CHAMADO_EQUIPAMENTO> obterListaChamadoLocalidade()
        {

            List<CHAMADO_EQUIPAMENTO> lstchamado = new ChamadoDAO().obterListaChamadoLocalidade();

            List<CHAMADO_EQUIPAMENTO> retorno = lstchamado.Where(ch => ch.QTDE_CHAMADOS > 0).OrderByDescending(p => p.QTDE_CHAMADOS).Take(5).ToList();

            return retorno;
        }
    }
}
