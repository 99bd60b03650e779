/*
 * Technician actions on tickets: listing them, moving them between statuses, requesting parts and
 * recording printer counters. Each status change reloads the ticket with obterChamado and passes
 * its current fields back to AtualizarChamado, replacing only the status, attendant, solution or
 * history text that the action changes. AtualizarChamadoTecnico is the main path. For type 6
 * tickets it may create a queue entry and then saves the ticket. For other tickets it applies
 * status rules, makes best-effort IP and counter updates, saves the ticket, and then stores any
 * requested parts. Failures come back as false, with messages in out parameters or written through
 * LogBL.EscreverLogWS.
 */
using WELMERA.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using BraraDor;
using WELMERA;
using WELMERA.Chamados;

namespace VELDAFEN.Chamado
{
    public partial class ChamadoBL
    {
        /// <summary>
        /// The DAO returns every group row and the top five by QTDE_CHAMADOS are picked in memory.
        /// For example, counts 3, 9, 1, 7, 4, 8 give 9, 8, 7, 4, 3. Fewer than five rows are all
        /// returned, and ties keep the DAO's order because OrderByDescending is stable.
        /// </summary>
        public List<CHAMADO_EQUIPAMENTO> obterListaChamadoGrupo()
        {
            ChamadoDAO dao = new ChamadoDAO();
            List<CHAMADO_EQUIPAMENTO> lstretorno = dao.obterListaChamadoGrupo();
            List<CHAMADO_EQUIPAMENTO> list = lstretorno.Select(ch => ch).OrderByDescending(p => p.QTDE_CHAMADOS).Take(5).ToList();
            return list;
        }
        /// <summary>
        /// Two steps in order: the ticket is moved to AguardandoPeca with idUsuario as attendant,
        /// then one consumable request is made for the ticket's inventory item at its queue's
        /// location. If the status update succeeds but the request insert returns 0, the ticket
        /// stays in AguardandoPeca while false is returned.
        /// </summary>
        public Boolean SolicitarPeca(int idChamado, string Motivo, int idConsumivel, int qtde, int idUsuario)
        {
            VELDAFEN.Consumivel.SolicitacaoBL bl = new VELDAFEN.Consumivel.SolicitacaoBL();
            CHAMADO chamado = obterChamado(idChamado);
            string msgretorno = string.Empty;
            if (chamado.INVENTARIO_ID == null)
                return false;
            // Atualiza o chamado para pendente em peça
            if (AtualizarChamado(chamado.TIPO_CHAMADO_ID, chamado.SLA_ID, chamado.GRUPO_ATENDIMENTO_ID,
                Convert.ToInt32(EnumStatusChamado.AguardandoPeca), idUsuario, chamado.CHAMADO_ASSUNTO,
                chamado.CHAMADO_DESCRICAO, chamado.CHAMADO_DATA_CHAMADO, chamado.CHAMADO_SOLUCAO, chamado.CHAMADO_CANCELADO,
                chamado.CHAMADO_FINALIZADO, chamado.CHAMADO_EMAIL_ACOMPANHAMENTO, chamado.CHAMADO_DATA_SOLUCAO, idChamado, Motivo, true, idUsuario,
                string.Empty, null, null, null, 6, true, out msgretorno))
            {

                // The request text carries the ticket number so the request can be traced back to
                // it; ticket 1234 gives "Pedido solicitado pelo Técnico chamado nº 1234".
                string solicitacao = "Pedido solicitado pelo Técnico chamado nº " + idChamado.ToString();
                long? protocolo = null;
                string SqlResult = "";
                // INVENTARIO_ID was checked before the status change, so .Value has a value here.
                int retorno = bl.inserirSolicitacaoConsumivel(idConsumivel, chamado.FILA.LOCAL_ID, chamado.INVENTARIO_ID.Value,
                                                                    qtde, solicitacao, 0, protocolo, "pedidos@fornecedor.example", null, out SqlResult, idUsuario);
                // The insert's int result is the only success signal used here: 0 means failure
                // and any other value counts as success. SqlResult is not passed back to the
                // caller.
                if (retorno == 0)
                    return false;
                return true;
            }
            // Returns false when the status update fails, in which case no part request is
            // made.
            return false;
        }
        /// <summary>
        /// Puts the ticket back to AguardandoAtendimento with a null attendant, so no technician
        /// holds it. Motivo goes in the same argument position SolicitarPeca uses for its reason
        /// text. The result of AtualizarChamado is returned as is, and its message is discarded.
        /// </summary>
        public Boolean RetornaChamado(int idChamado, string Motivo, int idUsuario)
        {
            CHAMADO chamado = obterChamado(idChamado);
            string msgretorno = string.Empty;
            return AtualizarChamado(chamado.TIPO_CHAMADO_ID, chamado.SLA_ID, chamado.GRUPO_ATENDIMENTO_ID,
                Convert.ToInt32(EnumStatusChamado.AguardandoAtendimento), null, chamado.CHAMADO_ASSUNTO,
                chamado.CHAMADO_DESCRICAO, chamado.CHAMADO_DATA_CHAMADO, chamado.CHAMADO_SOLUCAO, chamado.CHAMADO_CANCELADO,
                chamado.CHAMADO_FINALIZADO, chamado.CHAMADO_EMAIL_ACOMPANHAMENTO, chamado.CHAMADO_DATA_SOLUCAO, idChamado, Motivo, true, idUsuario,
                string.Empty, null, null, null, null, false, out msgretorno);
        }

        /// <summary>
        /// Sets every ticket returned by obterListaChamadosFinaliza to Finalizado, keeping its
        /// attendant and equipment-stopped flag, with fixed history text. Processing stops at the
        /// first failed update. Tickets before it stay finalized and later ones are untouched, and
        /// erro holds the message from the failed call.
        /// </summary>
        public Boolean FinalizarChamadosPendentes(out string erro)
        {
            try
            {
                // erro is an out parameter, so it is set before any path can return; the DAO call
                // overwrites it.
                erro = "";
                ChamadoDAO vcDao = new ChamadoDAO();
                List<CHAMADO> lstChamados = vcDao.obterListaChamadosFinaliza(out erro);
                // A non-empty DAO message means the list is not used, so no ticket is updated.
                if (!string.IsNullOrEmpty(erro))
                    return false;
                foreach (CHAMADO c in lstChamados)
                {
                    if (!AtualizarChamado(c.TIPO_CHAMADO_ID, c.SLA_ID, c.GRUPO_ATENDIMENTO_ID,
                      Convert.ToInt32(EnumStatusChamado.Finalizado), c.USUARIO_ATENDENTE_ID, c.CHAMADO_ASSUNTO,
                      c.CHAMADO_DESCRICAO, c.CHAMADO_DATA_CHAMADO, c.CHAMADO_SOLUCAO, c.CHAMADO_CANCELADO,
                      c.CHAMADO_FINALIZADO, c.CHAMADO_EMAIL_ACOMPANHAMENTO, c.CHAMADO_DATA_SOLUCAO, c.CHAMADO_ID, "Finalizado chamado",
                      c.CHAMADO_EQUIPAMENTO_PARADO,5, string.Empty, null, null, null, 1, true, out erro))
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                erro = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// This and the next method are plain pass-throughs, each creating its own ChamadoDAO per
        /// call like the rest of this class.
        /// </summary>
        public List<CHAMADO_WEB> obterListaChamadosTecnico(int idUsuario)
        {
            ChamadoDAO sDao = new ChamadoDAO();
            return sDao.obterListaChamadosTecnico(idUsuario);
        }

        public List<CHAMADO_HISTORICO_WEB> obterChamadoHistorico(int idChamado)
        {
            ChamadoDAO sDao = new ChamadoDAO();
            return sDao.obterChamadoHistorico(idChamado);
        }

        /// <summary>
        /// Returns true only when the final ticket save succeeds and, if parts were asked for,
        /// every part request is stored. The order of steps matters. Status rules and the attendant
        /// are settled in memory first, then printer IP and counters are written, then the ticket
        /// is saved. Part requests come last, so a saved status change is kept even when a later
        /// part fails.
        /// </summary>
        public Boolean AtualizarChamadoTecnico(int idChamado, int idStatus, int idUsuario, string descricao, bool? solicitarPeca, string pecas, string IP, string Serial, int? contadorGeral,
            int? contadorColor, int Kilometragem, out string msgerro)
        {
            msgerro = string.Empty;
            VELDAFEN.Seguranca.LogBL blWS = new VELDAFEN.Seguranca.LogBL();
            // The start entry is written before the ticket is loaded, so every call leaves a log
            // line even when obterChamado throws into the outer catch.
            blWS.EscreverLogWS(1, "Iniciando", DateTime.Now, "Chamado " + idChamado.ToString());
            string texto = "";
            try
            {
                CHAMADO chamado = obterChamado(idChamado);
                // Type 6 tickets take a separate path that returns from inside its own try in
                // every branch. They never reach the description check, counters, IP or part steps
                // below.
                if (chamado.TIPO_CHAMADO_ID == 6)
                {
                    try
                    {
                        // The .Value reads on TIPO_EQUIPAMENTO_ID and LOCAL_ID throw
                        // InvalidOperationException when those are null. The inner catch then logs
                        // the exception and returns false.
                        string[] partesLog = new string[] {"TipoEquipamento: ", chamado.TIPO_EQUIPAMENTO_ID.Value.ToString(), " - Contrato: ",
                        chamado.TIPO_EQUIPAMENTO.CONTRATO_ID.ToString(), " - Local: ", chamado.LOCAL_ID.Value.ToString(), " Descricao: ",
                                    descricao,
                        " - Serial: ", Serial, " - IP: ", IP};
                        string textoLog = string.Join("", partesLog);
                        blWS.EscreverLogWS(1, textoLog, DateTime.Now, "Chamado " + chamado.CHAMADO_ID.ToString());
                        // Only a move to AguardandoConfirmacao creates a queue entry. Any other
                        // status goes straight to AtualizarChamado in the else branch.
                        if (idStatus == (int)EnumStatusChamado.AguardandoConfirmacao)
                        {
                            string SqlResultFila = string.Empty;
                            VELDAFEN.Fila.FilaBL blFila = new VELDAFEN.Fila.FilaBL();
                            // contadorGeral.Value throws when no general counter was sent, so this
                            // branch requires one and otherwise ends in the inner catch with
                            // false.
                            if (blFila.inserirFila(chamado.TIPO_EQUIPAMENTO_ID.Value, chamado.TIPO_EQUIPAMENTO.CONTRATO_ID,
                                chamado.LOCAL_ID.Value, descricao, string.Empty, DateTime.Now, Serial, IP, contadorGeral.Value,
                                contadorColor, null, null, null,idUsuario, out SqlResultFila))
                            {
                                blWS.EscreverLogWS(1, "Resultado: " + SqlResultFila, DateTime.Now, "Chamado " + chamado.CHAMADO_ID.ToString());
                                // The ticket is closed only after the queue insert succeeds. If
                                // this update fails, false is returned.
                                if (AtualizarChamado(chamado.TIPO_CHAMADO_ID, chamado.SLA_ID, chamado.GRUPO_ATENDIMENTO_ID,
                                    Convert.ToInt32(EnumStatusChamado.AguardandoConfirmacao), chamado.USUARIO_ATENDENTE_ID, chamado.CHAMADO_ASSUNTO,
                                    chamado.CHAMADO_DESCRICAO, chamado.CHAMADO_DATA_CHAMADO, "Impressora instalada", chamado.CHAMADO_CANCELADO,
                                    chamado.CHAMADO_FINALIZADO, chamado.CHAMADO_EMAIL_ACOMPANHAMENTO, DateTime.Now, chamado.CHAMADO_ID, chamado.CHAMADO_DESCRICAO,
                                    false, chamado.USUARIO_ATENDENTE_ID.Value, string.Empty, contadorGeral, null, null, null, true, out msgerro))
                                    return true;
                                blWS.EscreverLogWS(1, "Resultado: " + msgerro, DateTime.Now, "Chamado " + chamado.CHAMADO_ID.ToString());
                                return false;
                            }
                            else
                            {
                                // The queue insert's message is copied to msgerro so the caller
                                // sees why the call failed.
                                msgerro = SqlResultFila;
                                blWS.EscreverLogWS(1, "Resultado: " + SqlResultFila, DateTime.Now, "Chamado " + chamado.CHAMADO_ID.ToString());
                                return false;
                            }
                        }
                        else
                        {

                            // Other statuses on a type 6 ticket keep the current attendant. An
                            // empty solution text and the current time go in the solution
                            // positions.
                            if (AtualizarChamado(chamado.TIPO_CHAMADO_ID, chamado.SLA_ID, chamado.GRUPO_ATENDIMENTO_ID,
                                 idStatus, chamado.USUARIO_ATENDENTE_ID, chamado.CHAMADO_ASSUNTO,
                                 chamado.CHAMADO_DESCRICAO, chamado.CHAMADO_DATA_CHAMADO, string.Empty, chamado.CHAMADO_CANCELADO,
                                 chamado.CHAMADO_FINALIZADO, chamado.CHAMADO_EMAIL_ACOMPANHAMENTO, DateTime.Now, chamado.CHAMADO_ID, chamado.CHAMADO_DESCRICAO,
                                 false, chamado.USUARIO_ATENDENTE_ID.Value, string.Empty, contadorGeral, null, null, null, true, out msgerro))
                                return true;
                            blWS.EscreverLogWS(1, "Resultado: " + msgerro, DateTime.Now, "Chamado " + chamado.CHAMADO_ID.ToString());
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception in the type 6 path is logged with the ticket id and turned
                        // into false; msgerro may still be empty.
                        blWS.EscreverLogWS(1, "Exception: " + ex.Message, DateTime.Now, "Chamado " + idChamado.ToString());
                        return false;
                    }
                }
                // Checked against the stored status before it is overwritten. When that status is
                // 2, a description shorter than five characters after trimming is refused, so "ok
                // " (two characters) returns false. A null descricao throws into the outer catch.
                if (chamado.CHAMADO_STATUS_ID == 2 && descricao.Trim().Length < 5)
                    return false;
                // Escreve log.
                texto += idStatus + "\n";
                // From here the in-memory ticket holds the new status, so the checks below read
                // idStatus through chamado.CHAMADO_STATUS_ID.
                chamado.CHAMADO_STATUS_ID = idStatus;
                // The solution date and text are set here. The else further down assigns idUsuario
                // for every status other than AguardandoAtendimento, so the attendant cleared here
                // is idUsuario again by the time the ticket is saved.
                if (chamado.CHAMADO_STATUS_ID == Convert.ToInt32(EnumStatusChamado.AguardandoConfirmacao))
                {
                    chamado.USUARIO_ATENDENTE_ID = null;
                    chamado.CHAMADO_DATA_SOLUCAO = DateTime.Now;
                    chamado.CHAMADO_SOLUCAO = descricao;
                }
                // Only a return to AguardandoAtendimento leaves the ticket without an attendant,
                // and it adds a "Retirado Técnico" marker to the log text.
                if (chamado.CHAMADO_STATUS_ID == Convert.ToInt32(EnumStatusChamado.AguardandoAtendimento))
                {
                    try
                    {
                        chamado.USUARIO_ATENDENTE_ID = null;
                        texto += idStatus + "Retirado Técnico\n";
                    }
                    catch
                    {

                    }
                }
                else
                    chamado.USUARIO_ATENDENTE_ID = idUsuario;
                // Vamos fazer a validacao de 01 chamado por pessoa EM ATENDIMENTO
                if (chamado.CHAMADO_STATUS_ID == Convert.ToInt32(EnumStatusChamado.EmAtendimento))
                {
                    // A move to EmAtendimento is refused when the user already has any ticket from
                    // obterListaChamadosPendentesEmAtendimento. Nothing has been saved yet at that
                    // point. If the lookup throws, the exception is swallowed and the change goes
                    // ahead.
                    try
                    {
                        List<CHAMADO> lstChamados = obterListaChamadosPendentesEmAtendimento(idUsuario);
                        if (lstChamados.Count > 0)
                            return false;
                    }
                    catch
                    {

                    }
                }
                if (chamado.CHAMADO_STATUS_ID == 2 && idStatus != 2)
                {
                    // Atualiza tempos em atendimento
                    int local = 0;
                    // The city for SLA counting comes from the queue's location when the ticket
                    // has a queue, and from the ticket's own location otherwise.
                    if (chamado.FILA_ID != null)
                        local = chamado.FILA.LOCAL.CIDADE_ID;
                    else
                        local = chamado.LOCAL.CIDADE_ID;
                    CHAMADO_HISTORICO chamadoHistorico = new ChamadoDAO().obterUltimoHistoricoAtendimento(chamado.CHAMADO_ID);
                    if (chamadoHistorico != null)
                    {

                        // Effective service time runs from the last service history entry to now,
                        // counted by calculaSLA, minus pause time, and is added to any stored
                        // total. For example, 90 SLA minutes minus 20 paused adds 70.
                        // Convert.ToInt32 rounds halves to even, so 70.5 adds 70.
                        TimeSpan slaAberto = new SLABL().calculaSLA(chamadoHistorico.CHAMADO_HISTORICO_DATA,
                            DateTime.Now, chamado.SLA_ID, local);
                        TimeSpan minutosPausa = new ChamadoPausaBL().obterminutospausa(chamado.CHAMADO_ID);
                        TimeSpan slapausa = slaAberto - minutosPausa;
                        if (chamado.CHAMADO_TEMPO_EFETIVO_ATENDIMENTO != null)
                            chamado.CHAMADO_TEMPO_EFETIVO_ATENDIMENTO = chamado.CHAMADO_TEMPO_EFETIVO_ATENDIMENTO + Convert.ToInt32(slapausa.TotalMinutes);
                        else
                            chamado.CHAMADO_TEMPO_EFETIVO_ATENDIMENTO = Convert.ToInt32(slapausa.TotalMinutes);
                    }
                    else
                    {
                        TimeSpan slaAberto = new SLABL().calculaSLA(chamadoHistorico.CHAMADO_HISTORICO_DATA,
                            DateTime.Now, chamado.SLA_ID, local);
                        TimeSpan minutosPausa = new ChamadoPausaBL().obterminutospausa(chamado.CHAMADO_ID);
                        TimeSpan slapausa = slaAberto - minutosPausa;
                        if (chamado.CHAMADO_TEMPO_EFETIVO_ATENDIMENTO != null)
                            chamado.CHAMADO_TEMPO_EFETIVO_ATENDIMENTO = chamado.CHAMADO_TEMPO_EFETIVO_ATENDIMENTO + Convert.ToInt32(slapausa.TotalMinutes);
                        else
                            chamado.CHAMADO_TEMPO_EFETIVO_ATENDIMENTO = Convert.ToInt32(slapausa.TotalMinutes);
                    }
                }
                // Atualiza o Ip da Fila;
                if (!string.IsNullOrEmpty(IP))
                {
                    try
                    {
                        // The printer IP is updated only when the latest general counter reading
                        // is more than seven days old and the stored IP differs from the reported
                        // one after trimming. Any exception, such as a ticket without a queue, is
                        // swallowed.
                        VELDAFEN.Impressora.ContadorBL blC = new Impressora.ContadorBL();
                        var ultimoContador = blC.obterUltimoContador(chamado.FILA.IMPRESSORA_ID, DateTime.Now, (int)EnumTipoContador.CONTADOR_GERAL, null);
                        if (ultimoContador.CONTADOR_FISICO_DATA < DateTime.Now.AddDays(-7))
                        {
                            if (chamado.FILA.IMPRESSORA.IMPRESSORA_IP.Trim() != IP.Trim())
                            {
                                VELDAFEN.Impressora.ImpressoraBL blI = new Impressora.ImpressoraBL();
                                blI.atualizarImpressora(chamado.FILA.IMPRESSORA.IMPRESSORA_REDE, IP, chamado.FILA_ID.Value, chamado.FILA.IMPRESSORA_ID, idUsuario);
                            }
                        }
                    }
                    catch { }
                }
                if (contadorGeral != null)
                {
                    try
                    {
                        // The general counter is stored on the ticket and as a manual reading of
                        // type 1 for the queue's printer. The insert's id and error outputs are
                        // ignored and exceptions are swallowed, so a failed reading does not block
                        // the status change.
                        chamado.CHAMADO_CONTADOR_GERAL = contadorGeral.Value;

                        CONTADOR_FISICO contadorfisico = new CONTADOR_FISICO();
                        contadorfisico.CONTADOR_FISICO_DATA = DateTime.Now;
                        contadorfisico.CONTADOR_FISICO_DATA_REGISTRO = DateTime.Now;
                        contadorfisico.CONTADOR_FISICO_MANUAL = true;
                        contadorfisico.CONTADOR_FISICO_QUANTIDADE = contadorGeral.Value;
                        contadorfisico.IMPRESSORA_ID = chamado.FILA.IMPRESSORA_ID;
                        contadorfisico.TIPO_CONTADOR_ID = 1;
                        int IdRetorno = 0;
                        string Erro = string.Empty;
                        new VELDAFEN.Impressora.ContadorBL().inserirContador(contadorfisico, true, out IdRetorno, out Erro, idUsuario);
                    }
                    catch
                    {
                    }
                }
                if (contadorColor != null)
                {
                    try
                    {
                        // The color counter becomes a manual reading of type 3 only. Unlike the
                        // general counter, it is not copied onto the ticket.
                        CONTADOR_FISICO contadorfisico = new CONTADOR_FISICO();
                        contadorfisico.CONTADOR_FISICO_DATA = DateTime.Now;
                        contadorfisico.CONTADOR_FISICO_DATA_REGISTRO = DateTime.Now;
                        contadorfisico.CONTADOR_FISICO_MANUAL = true;
                        contadorfisico.CONTADOR_FISICO_QUANTIDADE = contadorColor.Value;
                        contadorfisico.IMPRESSORA_ID = chamado.FILA.IMPRESSORA_ID;
                        contadorfisico.TIPO_CONTADOR_ID = 3;
                        int IdRetorno = 0;
                        string Erro = string.Empty;
                        new VELDAFEN.Impressora.ContadorBL().inserirContador(contadorfisico, true, out IdRetorno, out Erro, idUsuario);
                    }
                    catch
                    {
                    }
                }
                // Escreve log.
                string erro = "";
                texto += "Vai atualiza! \n";
                // The save uses the in-memory fields changed above, with descricao as the history
                // text. Its message goes into the log text only, not into msgerro.
                bool atualizado = AtualizarChamado(chamado.TIPO_CHAMADO_ID, chamado.SLA_ID, chamado.GRUPO_ATENDIMENTO_ID,
                     chamado.CHAMADO_STATUS_ID, chamado.USUARIO_ATENDENTE_ID, chamado.CHAMADO_ASSUNTO,
                     chamado.CHAMADO_DESCRICAO, chamado.CHAMADO_DATA_CHAMADO, chamado.CHAMADO_SOLUCAO, chamado.CHAMADO_CANCELADO,
                     chamado.CHAMADO_FINALIZADO, chamado.CHAMADO_EMAIL_ACOMPANHAMENTO, chamado.CHAMADO_DATA_SOLUCAO, chamado.CHAMADO_ID, descricao,
                     chamado.CHAMADO_EQUIPAMENTO_PARADO, idUsuario, string.Empty, contadorGeral, null, null, null, true, out erro);
                if (atualizado)
                {

                    // Parts are requested only after a successful save and only when solicitarPeca
                    // is true; null or false skips them.
                    if (solicitarPeca != null && solicitarPeca == true)
                    {
                        // pecas holds "consumableId:quantity" pairs separated by ';'. "12:2;45:1"
                        // gives two requests: consumable 12 with quantity 2, and 45 with quantity
                        // 1. Entries with id 260 are skipped. A malformed entry such as "abc", or
                        // an empty one from a trailing ';', throws in Convert or ElementAt; it is
                        // logged and false is returned, while earlier requests stay stored. A null
                        // pecas throws into the outer catch.
                        string[] listaPecas = pecas.Split(';');
                        if (listaPecas.Count() == 0)
                        {
                            return false;
                        }
                        foreach (string str in listaPecas)
                        {
                            try
                            {
                                string[] parPeca = str.Split(':');
                                if (Convert.ToInt32(parPeca.ElementAt(0)) != 260)
                                {
                                    string erroSql = "";
                                    WELMERA.SOLICITACAO_CONSUMIVEL eSolicitacao = new WELMERA.SOLICITACAO_CONSUMIVEL();
                                    eSolicitacao.CONSUMIVEL_ID = Convert.ToInt32(parPeca.ElementAt(0));
                                    eSolicitacao.INVENTARIO_ID = chamado.INVENTARIO_ID;
                                    eSolicitacao.LOCAL_ID = chamado.FILA.LOCAL_ID;
                                    // The counters reported for this call are copied onto each
                                    // request as nullable longs, so a missing counter stays null.
                                    eSolicitacao.SOLICITACAO_CONSUMIVEL_CONTADOR_GERAL = (contadorGeral == null ? (long?)null : (long?)contadorGeral);
                                    eSolicitacao.SOLICITACAO_CONSUMIVEL_CONTADOR_COLOR = (contadorColor == null ? (long?)null : (long?)contadorColor);
                                    eSolicitacao.SOLICITACAO_CONSUMIVEL_DATA_SOLICITACAO = DateTime.Now;
                                    eSolicitacao.SOLICITACAO_CONSUMIVEL_EMAIL = chamado.CHAMADO_EMAIL_ACOMPANHAMENTO;
                                    eSolicitacao.SOLICITACAO_CONSUMIVEL_OBSERVACAO = "Solicitação feita via chamado técnico nº" + chamado.CHAMADO_ID;
                                    // Each request starts as PENDENTE and is linked to the ticket
                                    // and the requesting user, with the ticket number in its note.
                                    eSolicitacao.SOLICITACAO_STATUS_ID = (int)EnumStatusSolicitacao.PENDENTE;
                                    eSolicitacao.SOLICITACAO_CONSUMIVEL_QUANTIDADE = Convert.ToInt32(parPeca.ElementAt(1));
                                    eSolicitacao.CHAMADO_ID = chamado.CHAMADO_ID;
                                    eSolicitacao.USUARIO_SOLICITANTE = idUsuario;
                                    new WELMERA.Consumivel.SolicitacaoDAO().inserirSolicitacaoConsumivel(eSolicitacao, out erroSql, idUsuario);
                                    // A part request that is not stored ends the call with false.
                                    if (!string.IsNullOrEmpty(erroSql))
                                    {
                                        msgerro = erroSql;
                                        blWS.EscreverLogWS(1, "Resultado: " + erroSql, DateTime.Now, "Chamado " + idChamado.ToString());
                                        return false;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                blWS.EscreverLogWS(1, "Exception: " + ex.Message, DateTime.Now, "Chamado " + idChamado.ToString());
                                return false;
                            }
                        }
                    }
                }
                else
                    texto += "Não atualizou!";

                // Fim de escreve log...
                texto += "\n" + erro;
                // One summary entry carries the status, any "Retirado Técnico" marker, the update
                // outcome and the AtualizarChamado message.
                blWS.EscreverLogWS(1, "Iniciando", DateTime.Now, "Chamado " + idChamado.ToString() + " - " + texto);

                // Returns false when the final update failed, and the log text records
                // "Não atualizou!".
                return atualizado;
            }
            catch (Exception ex)
            {
                blWS.EscreverLogWS(1, "Exception: " + ex.Message, DateTime.Now, "Chamado " + idChamado.ToString());
                return false;
            }

        }

        /// <summary>
        /// Returns the DAO's int unchanged; what the value means is decided by
        /// ChamadoDAO.ExisteChamadoAberto.
        /// </summary>
        public int ExisteChamadoAberto(int idInventario, int? idUsuario)
        {
            ChamadoDAO sDao = new ChamadoDAO();
            return sDao.ExisteChamadoAberto(idInventario, idUsuario);
        }
        public List<BraraDor.CHAMADO_SOLICITACAO> RelChamadoSolicitacao(int? idProjeto, int? idAgrupamento, string serial, string partnumber, DateTime? dtInicio, DateTime? dtFim, bool Todos)
        {
            ChamadoDAO vcDao = new ChamadoDAO();
            return vcDao.RelChamadoSolicitacao(idProjeto, idAgrupamento, serial, partnumber, dtInicio, dtFim, Todos);

        }
        
    }
}
