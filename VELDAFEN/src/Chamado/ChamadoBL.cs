/*
 * Opens, finalizes and reports on service tickets (CHAMADO records) and hands the persistence work
 * to DAO. The insert paths fill a fresh record with status 1, active and not cancelled or
 * finished, and a new random key, store it, and return the new id. Most of them then send
 * notification emails and write an opening history entry. The web-service and preventive paths
 * first resolve the queue, ticket type, SLA or printer from a serial and then reuse the insert
 * logic. FinalizarChamado closes a ticket through AtualizarChamado with status 6, and
 * obterListaChamados loads report rows and derives per-row SLA times, overshoot minutes and
 * display strings.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;

namespace VELDAFEN.Chamado
{
    public partial class ChamadoBL
    {

        /// <summary>
        /// Creates a ticket for an inventory item unless one is already open, notifies partners,
        /// the follow-up address and project alerts, then logs the opening in history. It returns
        /// the new id, the id of the already open ticket, or 0 when anything outside the email
        /// block throws.
        /// </summary>
        public int inserirChamado(int idTipoChamado, Int32? idSLA, int idProjeto, int idFila, Int32? idGrupoAtendimento, DateTime dataChamado,
                                  string assunto, string descricao, int idInventario, string email, bool? bMaquinaParada, int idUsuario, string NumeroCliente, Int32? ContadorGeral, Int32? idTecnico,
                                  string Telefone, string Contato, int idUsuarioInclusao)
        {
            try
            {
                // A missing "Cliente" setting makes ToString throw, and the outer catch then
                // returns 0 before anything is stored.
                string Cliente = ConfigurationManager.AppSettings["Cliente"].ToString();

                //valida se o inventario ja possui chamado aberto
                int ja_existe_chamado_saida = ExisteChamadoAberto(idInventario, null);
                // A positive result is returned as is, so callers get the existing ticket's id and
                // no second ticket, email or history entry is created for the same inventory item.
                if (ja_existe_chamado_saida > 0) { return ja_existe_chamado_saida; }

                WELMERA.CHAMADO obj = new WELMERA.CHAMADO();

                obj.TIPO_CHAMADO_ID = idTipoChamado;
                obj.SLA_ID = idSLA;
                obj.PROJETO_ID = idProjeto;
                obj.INVENTARIO_ID = idInventario;
                obj.FILA_ID = idFila;
                obj.GRUPO_ATENDIMENTO_ID = idGrupoAtendimento;
                // The opening date is always the server clock, while CHAMADO_DATA_CHAMADO keeps
                // the date the caller supplied.
                obj.CHAMADO_DATA_ABERTURA = DateTime.Now;
                obj.CHAMADO_DATA_CHAMADO = dataChamado;
                obj.CHAMADO_ASSUNTO = assunto;
                obj.CHAMADO_ATIVO = true;
                obj.CHAMADO_CANCELADO = false;
                obj.CHAMADO_DESCRICAO = descricao;
                // New tickets start at status 1; FinalizarChamado later sets 6, and the report
                // treats 6 and 4 as finished.
                obj.CHAMADO_STATUS_ID = 1;
                obj.CHAMADO_EMAIL_ACOMPANHAMENTO = email;
                obj.CHAMADO_FINALIZADO = false;
                obj.CHAMADO_CONTADOR_GERAL = ContadorGeral;
                obj.USUARIO_ID = idUsuario;
                obj.CHAMADO_EQUIPAMENTO_PARADO = bMaquinaParada;
                obj.CHAMADO_NUMERO_CLIENTE = NumeroCliente;
                obj.USUARIO_ATENDENTE_ID = idTecnico;
                obj.CHAMADO_CONTATO = Contato;
                obj.CHAMADO_CONTATO_TELEFONE = Telefone;
                Guid keyGuid = new Guid();
                keyGuid = Guid.NewGuid();
                obj.CHAMADO_CHAVE = keyGuid;

                // Every email and the history entry below are keyed by this id, so they must run
                // after the insert.
                int id = DAO.inserirChamado(obj, idUsuario);

                // The notifications sit in their own try so that a mail failure does not change
                // the returned id.
                try
                {
                    // The client name is compared after upper-casing and trimming, so " golden"
                    // also matches. For that client the partner email goes out only for a positive
                    // id on project 14; every other client gets it unconditionally.
                    if (Cliente.ToUpper().Trim() == "GOLDEN")
                    {
                        if (id > 0 && idProjeto == 14)
                        {
                            new Mail.MailBL().sendMailChamadoParceiro(id);
                        }
                    }
                    else if (Cliente.ToUpper().Trim() == "LS")
                    {
                        new Mail.MailBL().sendMailChamadoParceiro(id);
                    }
                    else
                    {
                        new Mail.MailBL().sendMailChamadoParceiro(id);
                    }

                    // The opening email goes out only when a follow-up address was given; an empty
                    // string counts as none.
                    if (!string.IsNullOrEmpty(email))
                        new Mail.MailBL().sendMailChamadoAberto(id);
                    // Each alert of the fixed kind 12 set up for the project receives its own copy
                    // of the opening alert, one MailBL call per entry.
                    List<WELMERA.ALERTA> listaAlerta = new Mail.AlertaBL().obterListAlerta(12, idProjeto);
                    foreach (var item in listaAlerta)
                        new Mail.MailBL().sendMailChamadoAbertoAlerta(item.ALERTA_EMAIL, id);
                }
                catch
                {
                }

                // The history entry is written after the emails; an email failure is ignored and
                // does not stop the history entry or the returned id.
                inserirChamadoHistorico("Abertura de chamado!", "Chamado aberto!", idUsuarioInclusao, id, false);

                return id;
            }
            catch (Exception ex)
            {
                // The message and the first inner message are written with WriteAllLines, which
                // overwrites the log file each time, so only the latest failure is kept. Returning
                // 0 is how callers detect the failure.
                string[] lines = { "Message:", (ex.Message + "\n Inner:" + (ex.InnerException != null ? ex.InnerException.Message : string.Empty)) };
                System.IO.File.WriteAllLines(@"C:\Dradanix\LogChamado.txt", lines);
                return 0;
            }
        }

        /// <summary>
        /// Creates a ticket that is not tied to an inventory item or a queue, so there is no
        /// open-ticket check and no partner or alert mail. Only the follow-up email and the opening
        /// history entry follow the insert; the return values match inserirChamado.
        /// </summary>
        public int inserirChamadoSistema(int idTipoChamado, int? idSLA, int idProjeto, int? idGrupoAtendimento, DateTime dataChamado,
                                   string assunto, string descricao, string email, bool? bMaquinaParada, int idUsuario, string NumeroCliente, int? ContadorGeral, int? idTecnico,
                                   string Telefone, string Contato, int idUsuarioInclusao)
        {
            try
            {
                string Cliente = ConfigurationManager.AppSettings["Cliente"].ToString();


                WELMERA.CHAMADO obj = new WELMERA.CHAMADO();

                obj.TIPO_CHAMADO_ID = idTipoChamado;
                obj.SLA_ID = idSLA;
                obj.PROJETO_ID = idProjeto;
                obj.INVENTARIO_ID = null;
                obj.FILA_ID = null;
                obj.GRUPO_ATENDIMENTO_ID = idGrupoAtendimento;
                obj.CHAMADO_DATA_ABERTURA = DateTime.Now;
                obj.CHAMADO_DATA_CHAMADO = dataChamado;
                obj.CHAMADO_ASSUNTO = assunto;
                obj.CHAMADO_ATIVO = true;
                obj.CHAMADO_CANCELADO = false;
                obj.CHAMADO_DESCRICAO = descricao;
                obj.CHAMADO_STATUS_ID = 1;
                obj.CHAMADO_EMAIL_ACOMPANHAMENTO = email;
                obj.CHAMADO_FINALIZADO = false;
                obj.CHAMADO_CONTADOR_GERAL = ContadorGeral;
                obj.USUARIO_ID = idUsuario;
                obj.CHAMADO_EQUIPAMENTO_PARADO = bMaquinaParada;
                obj.CHAMADO_NUMERO_CLIENTE = NumeroCliente;
                obj.USUARIO_ATENDENTE_ID = idTecnico;
                obj.CHAMADO_CONTATO = Contato;
                obj.CHAMADO_CONTATO_TELEFONE = Telefone;
                // A new random key is generated for each ticket and stored on the record.
                Guid keyGuid = new Guid();
                keyGuid = Guid.NewGuid();
                obj.CHAMADO_CHAVE = keyGuid;

                int id = DAO.inserirChamado(obj, idUsuario);

                try
                {
                    // As in inserirChamado, a mail failure is swallowed and the history entry is
                    // still written.
                    if (!string.IsNullOrEmpty(email))
                        new Mail.MailBL().sendMailChamadoAberto(id);
                }
                catch
                {
                }

                inserirChamadoHistorico("Abertura de chamado!", "Chamado aberto!", idUsuarioInclusao, id, false);

                return id;
            }
            catch (Exception ex)
            {
                // Same failure handling as inserirChamado: the log file is overwritten and 0 is
                // returned.
                string[] lines = { "Message:", (ex.Message + "\n Inner:" + (ex.InnerException != null ? ex.InnerException.Message : string.Empty)) };
                System.IO.File.WriteAllLines(@"C:\Dradanix\LogChamado.txt", lines);
                return 0;
            }
        }

        /// <summary>
        /// Creates an installation ticket for an equipment type at a location and builds the
        /// subject and description from the type and its contract. It writes no history entry and
        /// sends no follow-up email. It returns 0 on any exception without logging.
        /// </summary>
        public int inserirChamadoinstalacao(int idTipoChamado, int idProjeto, int idLocal, int idTipoEquipamento, int? idGrupoAtendimento, DateTime dataChamado,
                                  string email, string txtObservacao, string contato, string telefoneContato, int? idTecnico, int idUsuario)
        {
            try
            {
                // A type that is not found leaves tipoEquip null, the property reads below throw,
                // and the method returns 0.
                WELMERA.TIPO_EQUIPAMENTO tipoEquip = new Contrato.TipoEquipamentoBL().obterTipoEquipamento(idTipoEquipamento);

                WELMERA.CHAMADO obj = new WELMERA.CHAMADO();

                obj.TIPO_CHAMADO_ID = idTipoChamado;
                // The SLA is fixed at 61 for every installation ticket instead of being looked up
                // per project.
                obj.SLA_ID = 61;
                obj.PROJETO_ID = idProjeto;
                obj.INVENTARIO_ID = null;
                obj.FILA_ID = null;
                obj.GRUPO_ATENDIMENTO_ID = idGrupoAtendimento;
                obj.CHAMADO_DATA_ABERTURA = DateTime.Now;
                obj.USUARIO_ATENDENTE_ID = idTecnico;
                obj.CHAMADO_DATA_CHAMADO = dataChamado;
                // For a type named M400 on contract C-10 with observation "sala 2", the subject is
                // "Instalar M400" and the description "Instalar equipamento no contrato C-10
                // modelo M400: sala 2".
                obj.CHAMADO_ASSUNTO = "Instalar " + tipoEquip.TIPO_EQUIPAMENTO_NOME;
                obj.CHAMADO_ATIVO = true;
                obj.CHAMADO_CANCELADO = false;
                obj.CHAMADO_DESCRICAO = "Instalar equipamento no contrato " + tipoEquip.CONTRATO.CONTRATO_NUMERO + " modelo "
                    + tipoEquip.TIPO_EQUIPAMENTO_NOME + ": " + txtObservacao;
                obj.CHAMADO_STATUS_ID = 1;
                obj.CHAMADO_EMAIL_ACOMPANHAMENTO = email;
                obj.CHAMADO_FINALIZADO = false;
                obj.USUARIO_ID = idUsuario;
                obj.CHAMADO_EQUIPAMENTO_PARADO = false;
                obj.LOCAL_ID = idLocal;
                obj.CHAMADO_CONTATO = contato;
                obj.CHAMADO_CONTATO_TELEFONE = telefoneContato;
                obj.TIPO_EQUIPAMENTO_ID = idTipoEquipamento;
                Guid keyGuid = new Guid();
                keyGuid = Guid.NewGuid();
                obj.CHAMADO_CHAVE = keyGuid;

                int id = DAO.inserirChamado(obj, idUsuario);

                // The partner mail is sent here outside any inner try, so a mail exception sends
                // control to the catch and makes the method return 0 even though the ticket was
                // already stored.
                if (id > 0 && idProjeto == 14)
                {
                    new Mail.MailBL().sendMailChamadoParceiro(id);
                }
                return id;
            }
            catch
            {
                return 0;
            }
        }


        /// <summary>
        /// Opens a corrective-maintenance ticket from an external integration identified only by a
        /// printer serial. It returns either a validation message or the ticket id as text.
        /// </summary>
        public string inserirChamadoWebSerice(string Serial, string descricao, string responsavel, string email, string telefone)
        {
            try
            {
                // Each lookup that finds nothing returns a readable message instead of an id, and
                // later steps are not reached.
                WELMERA.FILA fila = new Fila.FilaBL().obterFila(Serial);
                if (fila == null)
                    return "Serial não encontrado!";

                TipoChamadoBL tcBL = new TipoChamadoBL();
                // The ticket type is found by its exact description, so renaming that type in the
                // data makes every integration call return the "not registered" message.
                WELMERA.TIPO_CHAMADO tp = tcBL.ObterTipoChamado("Manutenção Corretiva");
                if (tp == null)
                    return "Tipo chamado não cadastrado!";

                // The SLA is chosen by the project of the queue's location grouping plus the
                // corrective type, with the second criterion left null.
                WELMERA.SLA sla = new SLABL().obterSLA(fila.LOCAL.AGRUPAMENTO.PROJETO_ID, null, tp.TIPO_CHAMADO_ID);
                if (sla == null)
                    return "SLA não cadastrado!";

                // User and inclusion user are both fixed at 1, and the machine is never marked as
                // stopped. Because inserirChamado is reused, the result may be the id of an
                // already open ticket for the same inventory item, or "0" when that method failed.
                int id = inserirChamado(tp.TIPO_CHAMADO_ID, sla.SLA_ID, fila.LOCAL.AGRUPAMENTO.PROJETO_ID, fila.FILA_ID, null, DateTime.Now,
                                  "Chamado aberto integração", descricao, fila.IMPRESSORA.INVENTARIO_ID, email, false, 1, string.Empty, null, null, telefone, responsavel, 1);

                return id.ToString();
            }
            catch (Exception ex)
            {
                // Errors go to the Windows event log under the connector source, and the exception
                // message itself is returned to the caller as the result string.
                System.Diagnostics.EventLog.WriteEntry("LORNEVIKConector", "Chamados webService: " + ex.Message);
                return ex.Message;
            }
        }

        /// <summary>
        /// Decides from a device status text whether a preventive ticket is worth opening, using
        /// the number of tray accessories on the queue to ignore low or empty warnings from trays
        /// that should not trigger one. It returns the ticket id, or 0 when nothing is opened or on
        /// error.
        /// </summary>
        public int inserirChamadoPreventivo(int idProjeto, string Serial, string problema, int tipoChamado, int idUsuario)
        {
            try
            {
                WELMERA.FILA fila = new Fila.FilaBL().obterFila(Serial);
                // Serials without a queue and queues whose location is in grouping 59 are skipped
                // with 0.
                if (fila == null || fila.LOCAL.AGRUPAMENTO_ID == 59)
                    return 0;
                List<WELMERA.FILA_ACESSORIO> listaAcessorio = new Fila.AcessorioBL().obterListaFilaAcessorio(fila.FILA_ID);
                // Trays are counted as accessories whose description contains "Bandeja"; Contains
                // is case-sensitive here.
                int contBandejas = listaAcessorio.Where(s => s.ACESSORIO.ACESSORIO_DESCRICAO.Contains("Bandeja")).Count();
                // A tray warning only counts when it matches the tray count. For example, with one
                // tray, "Tray 1 Empty" or "Tray 2 Low" opens a ticket, while "Tray 1 Low" falls
                // through these checks and returns 0 unless the text also contains "Close" or
                // "Paper".
                if (problema.Contains("Tray 1 Low"))
                {
                    if (contBandejas == 0)
                        return chamadoPreventivo(idProjeto, Serial, tipoChamado, idUsuario, problema);
                }
                if (problema.Contains("Tray 1 Empty") || problema.Contains("Tray 2 Low"))
                {
                    if (contBandejas == 1)
                        return chamadoPreventivo(idProjeto, Serial, tipoChamado, idUsuario, problema);
                }
                if (problema.Contains("Tray 3 Low") || problema.Contains("Tray 2 Empty"))
                {
                    if (contBandejas == 2)
                        return chamadoPreventivo(idProjeto, Serial, tipoChamado, idUsuario, problema);
                }
                if (problema.Contains("Tray 4 Low") || problema.Contains("Tray 3 Empty"))
                {
                    if (contBandejas == 3)
                        return chamadoPreventivo(idProjeto, Serial, tipoChamado, idUsuario, problema);
                }
                // Any text containing "Close" or "Paper" opens a ticket whatever the tray count.
                if (problema.Contains("Close") || problema.Contains("Paper"))
                {
                    return chamadoPreventivo(idProjeto, Serial, tipoChamado, idUsuario, problema);
                }
                // A null problem text throws at the first Contains and is caught, giving 0 as
                // well.
                return 0;
            }
            catch (Exception ex)
            {
                System.Diagnostics.EventLog.WriteEntry("LORNEVIKConector", "Chamados preventivos: " + ex.Message);
                return 0;
            }

        }

        /// <summary>
        /// Opens or updates a preventive ticket for the printer with the given serial. It has no
        /// try of its own, so a printer or SLA that is not found throws to the caller, which
        /// inserirChamadoPreventivo turns into 0.
        /// </summary>
        public int chamadoPreventivo(int idProjeto, string Serial, int tipoChamado, int idUsuario, string problema)
        {
            WELMERA.IMPRESSORA imp = new Impressora.ImpressoraBL().obterImpressora(Serial);
            WELMERA.SLA sla = new SLABL().obterSLA(idProjeto, null, tipoChamado);

            // Unlike inserirChamado, the open-ticket check here is made with the acting user
            // instead of null.
            int IdChamado = ExisteChamadoAberto(imp.INVENTARIO_ID, idUsuario);
            if (IdChamado > 0)
            {
                WELMERA.CHAMADO chamadob = obterChamado(IdChamado);
                // An existing open ticket is reused. A problem text that differs from its
                // description is added as an automatic history entry, and the existing id is
                // returned without creating a new ticket.
                if (chamadob.CHAMADO_DESCRICAO != problema)
                {
                    List<WELMERA.CHAMADO_HISTORICO> lstHist = obterListaHistorico(chamadob.CHAMADO_ID);
                    WELMERA.CHAMADO_HISTORICO hist = lstHist.Where(i => i.CHAMADO_HISTORICO_DESCRICAO == problema).FirstOrDefault();
                        inserirChamadoHistorico(problema, "Status automatico", idUsuario, chamadob.CHAMADO_ID, false);
                }
                return IdChamado;
            }

            WELMERA.CHAMADO chamado = new WELMERA.CHAMADO();

            chamado.TIPO_CHAMADO_ID = tipoChamado;
            chamado.SLA_ID = sla.SLA_ID;
            chamado.PROJETO_ID = idProjeto;
            chamado.INVENTARIO_ID = imp.INVENTARIO_ID;
            chamado.FILA_ID = imp.FILA_ID;
            chamado.GRUPO_ATENDIMENTO_ID = null;
            chamado.CHAMADO_DATA_ABERTURA = DateTime.Now;
            chamado.CHAMADO_DATA_CHAMADO = DateTime.Now;
            // New preventive tickets take a fixed subject, the problem text as description, a
            // fixed follow-up address, and the location and equipment type of the printer's queue.
            chamado.CHAMADO_ASSUNTO = "Manutenção Preventiva";
            chamado.CHAMADO_ATIVO = true;
            chamado.CHAMADO_CANCELADO = false;
            chamado.CHAMADO_DESCRICAO = problema;
            chamado.CHAMADO_STATUS_ID = 1;
            chamado.CHAMADO_EMAIL_ACOMPANHAMENTO = "chamados@cliente.example";
            chamado.CHAMADO_FINALIZADO = false;
            chamado.USUARIO_ID = idUsuario;
            chamado.CHAMADO_EQUIPAMENTO_PARADO = false;
            chamado.LOCAL_ID = imp.FILA.LOCAL_ID;
            chamado.TIPO_EQUIPAMENTO_ID = imp.FILA.TIPO_EQUIPAMENTO_ID;
            Guid keyGuid = new Guid();
            keyGuid = Guid.NewGuid();
            chamado.CHAMADO_CHAVE = keyGuid;

            // Unlike inserirChamado, no opening history entry is written for a ticket created
            // here.
            int id = DAO.inserirChamado(chamado, idUsuario);

            // The tested value is a non-empty literal, so the opening email is sent for every
            // ticket created here, and a mail exception propagates to the caller.
            if (!string.IsNullOrEmpty("chamados@cliente.example"))
                new Mail.MailBL().sendMailChamadoAberto(id);
            return id;
        }

        /// <summary>
        /// Finds a ticket by type and serial, marks it solved as of now, and saves it through
        /// AtualizarChamado, returning that call's result. It returns false on any exception,
        /// including a ticket that is not found.
        /// </summary>
        public bool FinalizarChamado(int idProjeto, string Serial, string problema, int tipoChamado, int idUsuario)
        {
            try
            {
                WELMERA.CHAMADO chamado = obterChamado(tipoChamado, Serial);

                // The type description is trimmed and upper-cased before comparison. For uninstall
                // tickets the printer and the queue are also deactivated, and failures there are
                // ignored so the ticket is still closed.
                if (chamado.TIPO_CHAMADO.TIPO_CHAMADO_DESCRICAO.Trim().ToUpper() == "DESINSTALAÇÃO")
                {
                    try
                    {
                        new Impressora.ImpressoraBL().desativarImpressora((int)chamado.FILA.IMPRESSORA_ID, DateTime.Now);
                        new Fila.FilaBL().desativarFila((int)chamado.FILA_ID, DateTime.Now);
                    }
                    catch { }
                }

                chamado.CHAMADO_DATA_SOLUCAO = DateTime.Now;
                chamado.CHAMADO_SOLUCAO = "Chamado solucionado!";
                chamado.CHAMADO_STATUS_ID = 6;
                chamado.CHAMADO_PRIMEIRO_ATENDIMENTO = DateTime.Now;
                // The effective service time is in whole minutes since opening; a ticket opened at
                // 10:00 and closed at 11:30 gets 90.
                TimeSpan ts = DateTime.Now - chamado.CHAMADO_DATA_ABERTURA;
                chamado.CHAMADO_TEMPO_EFETIVO_ATENDIMENTO = (int)ts.TotalMinutes;
                string msg = "";

                // Only the values passed here reach AtualizarChamado; the ticket is saved as
                // finished with status 6, reason 1 and a fresh first-attendance time, and the
                // message it reports is discarded.
                bool atualizar = AtualizarChamado(chamado.TIPO_CHAMADO_ID
                        , chamado.SLA_ID
                        , chamado.GRUPO_ATENDIMENTO_ID
                        , chamado.CHAMADO_STATUS_ID
                        , idUsuario
                        , chamado.CHAMADO_ASSUNTO
                        , chamado.CHAMADO_DESCRICAO
                        , chamado.CHAMADO_DATA_CHAMADO
                        , chamado.CHAMADO_SOLUCAO
                        , chamado.CHAMADO_CANCELADO
                        , true //isFinalizado
                        , chamado.CHAMADO_EMAIL_ACOMPANHAMENTO
                        , DateTime.Now //Primeiro atendimento,
                        , chamado.CHAMADO_ID
                        , string.Empty //Motivo cancenlametno
                        , chamado.CHAMADO_EQUIPAMENTO_PARADO
                        , idUsuario
                        , string.Empty
                        , null
                        , chamado.CHAMADO_VALOR_CHAMADO
                        , chamado.CHAMADO_VALOR_DESLOCAMENTO
                        , 1 //id motivo
                        , false
                        , out msg);

                return atualizar;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Passes the filters straight to the DAO and returns its list unchanged.
        /// </summary>
        public List<BraraDor.REL_CHAMADOS> obterListaChamadosFechados(int? idProjeto, int? idGrupoAtendimento,
                                                                        int? idAtendente, DateTime? dtFechadoIni,
                                                                        DateTime? dtFechadoFim)
        {
            List<BraraDor.REL_CHAMADOS> lista = DAO.obterListaChamadosFechados(idProjeto, idGrupoAtendimento,
                                                                        idAtendente, dtFechadoIni,
                                                                        dtFechadoFim);
            return lista;
        }

        /// <summary>
        /// Obtem a lista de chamados de acordo com os parametros
        /// </summary>
        /// <param name="idProjeto">Id do projeto</param>
        /// <param name="idAgrupamento">Id do Agrupamento</param>
        /// <param name="idLocal">Id do local</param>
        /// <param name="idTipoChamado">Id do tipo do chamado</param>
        /// <param name="idGrupoAtendimento">Id do grupo de atendimento</param>
        /// <param name="dtinicio">Data de inicio de abertura do chamado</param>
        /// <param name="fim">Data final de abertura do chamado</param>
        /// <param name="serial">Serial da impressora do chamado</param>
        /// <param name="idstatus">Status do chamado</param>
        /// <param name="idChamado">Id do chamado</param>
        /// <param name="idAtendente">Id do tecnico que atendeu o chamado</param>
        /// <param name="fechadosIni">Data de inicio de fechamento</param>
        /// <param name="fechadosFim">Data final do fechamento</param>
        /// <param name="tempoTotal">Tempo total do chamado</param>
        public List<BraraDor.REL_CHAMADOS> obterListaChamados(int? idProjeto, int? idAgrupamento,
                                                                int? idLocal, int? idTipoChamado,
                                                                int? idGrupoAtendimento, DateTime? dtinicio,
                                                                DateTime? fim, string serial, List<int> idstatus,
                                                                int? idChamado, int? idAtendente, DateTime? fechadosIni,
                                                                DateTime? fechadosFim, out TimeSpan tempoTotal, int idUsuario,
                                                                string Cliente, int idPerfil, bool calcua1atendimento, out string erro)
        {
            // erro starts empty, is passed to the DAO, and is replaced by a count prefix once a
            // list comes back.
            erro = string.Empty;

            SLABL sLABL = new SLABL();
            tempoTotal = new TimeSpan();

            List<int> lstProjeto = new List<int>();

            // The user's project ids and service-group ids are collected and handed to the DAO,
            // which applies them as visibility filters together with isAdmin.
            List<WELMERA.PROJETO> projeto = new Seguranca.UsuarioBL().ObterProjetosUsuario(idUsuario);
            foreach (var item in projeto)
                lstProjeto.Add(item.PROJETO_ID);

            // Clients other than GOLDEN and LOW always get isAdmin true. For GOLDEN only profiles
            // 1, 5, 14 and 18 keep it, and for LOW only profiles 1 and 2.
            bool isAdmin = true;
            if (Cliente == "GOLDEN")
            {
                if (idPerfil != 1 && idPerfil != 5 && idPerfil != 18 && idPerfil != 14)
                    isAdmin = false;
            }
            if (Cliente == "LOW")
            {
                if (idPerfil != 1 && idPerfil != 2)
                    isAdmin = false;
            }

            List<int> lstGrupo = new List<int>();
            List<WELMERA.GRUPO_ATENDIMENTO> listaGrupo = new GrupoAtendimentoBL().ObterListaGrupoAtendimento(idUsuario, idPerfil);
            foreach (var item in listaGrupo)
                lstGrupo.Add(item.GRUPO_ATENDIMENTO_ID);

            List<BraraDor.REL_CHAMADOS> lista = new List<BraraDor.REL_CHAMADOS>();
            {
                lista = DAO.obterListaChamados(idProjeto, idAgrupamento, idLocal, idTipoChamado,
                                            idGrupoAtendimento, dtinicio, fim, serial, idstatus,
                                            idAtendente, idChamado, fechadosIni, fechadosFim,
                                            idUsuario, lstProjeto, isAdmin, idPerfil, lstGrupo, out erro);

            }

            // A null list returns null and leaves erro as the DAO set it.
            if (lista == null) return null;

            erro = "Qtde de chamados: " + lista.Count + " - ";
            foreach (BraraDor.REL_CHAMADOS item in lista)
            {
                // Each row is processed in its own try, so a row with a missing value stops
                // partway and keeps the fields set so far while the loop goes on.
                try
                {
                    item.STATUS_SLA = 0;
                    // Rows without an SLA keep STATUS_SLA 0 and none of the fields below,
                    // including the FINALIZADO or ABERTO label, are filled.
                    if (item.SLA_ID != null)
                    {
                        #region valida
                        int SLA_CALCULADO_DIAS = item.CHAMADO_SLA_CALCULADO_DIAS.Value;

                        // The whole days and the stored time span are added. With 1 day and 05:30,
                        // TEMPO_CHAMADO is 1.05:30 and the text is 24+5, shown as "29hs 30m".
                        TimeSpan _slaDias = new TimeSpan(SLA_CALCULADO_DIAS, 0, 0, 0); //dias em hora
                        item.TEMPO_CHAMADO = _slaDias + item.CHAMADO_SLA_CALCULADO.Value;

                        int totalTempo = (item.TEMPO_CHAMADO.Value.Days * 24) + item.TEMPO_CHAMADO.Value.Hours;
                        item.TEMPO_CHAMADO_REL = totalTempo + "hs " + item.TEMPO_CHAMADO.Value.Minutes + "m";

                        if (calcua1atendimento)
                        {
                            #region calcula tempo p 1 atendimento

                            if (item.CHAMADO_DATA_1_ATENDIMENTO != null)
                            {
                                // The first-attendance time is computed in minutes from the SLA
                                // and city. Only minutes at or above the target count as
                                // overshoot, and overshoot is capped at 960 (16 hours) with the
                                // rest moved to ACIMA_16_HORAS. Example: 1500 minutes against a
                                // target of 240 gives 1260 over, split into 960 and 300.
                                item.SLA_1_ATENDIMENTO = Convert.ToInt32(sLABL.calculaSLA1Atendimento(item.CHAMADO_DATA_CHAMADO,
                                                         (DateTime)item.CHAMADO_DATA_1_ATENDIMENTO, (int)item.SLA_ID, (int)item.CIDADE_ID).TotalMinutes);

                                if (item.SLA_1_ATENDIMENTO < item.TEMPO_SLA_1_ATEND.Value)
                                {
                                    item.HORAS_UTRAPASSADAS = 0;
                                    item.ACIMA_16_HORAS = 0;
                                }
                                else
                                {
                                    item.HORAS_UTRAPASSADAS = item.SLA_1_ATENDIMENTO - item.TEMPO_SLA_1_ATEND;
                                    if (item.HORAS_UTRAPASSADAS > 960)
                                    {
                                        item.ACIMA_16_HORAS = item.HORAS_UTRAPASSADAS - 960;
                                        item.HORAS_UTRAPASSADAS = 960;
                                    }
                                    else
                                        item.ACIMA_16_HORAS = 0;
                                }
                            }

                            #endregion
                        }

                        if (item.CHAMADO_DATA_SOLUCAO != null)
                        {
                            // Solved tickets get the time used in minutes, days times 1440 plus
                            // the span; 1 day and 330 minutes give 1770. SME projects subtract the
                            // first-attendance minutes from it.
                            item.SLA_ATENDIDO = (item.CHAMADO_SLA_CALCULADO_DIAS * 1440) + Convert.ToInt32(item.CHAMADO_SLA_CALCULADO.Value.TotalMinutes);

                            if (item.PROJETO == "SME")
                                item.SLA_ATENDIDO = item.SLA_ATENDIDO - item.SLA_1_ATENDIMENTO;


                            // The overshoot past TEMPO_SLA is split the same way as above, capped
                            // at 1440 (24 hours) with the excess in ACIMA_24_HORAS.
                            if (item.SLA_ATENDIDO < item.TEMPO_SLA.Value)
                            {
                                item.HORAS_UTRAPASSADAS_2 = 0;
                                item.ACIMA_24_HORAS = 0;
                            }
                            else
                            {
                                item.HORAS_UTRAPASSADAS_2 = item.SLA_ATENDIDO - item.TEMPO_SLA;
                                if (item.HORAS_UTRAPASSADAS_2 > 1440)
                                {
                                    item.ACIMA_24_HORAS = item.HORAS_UTRAPASSADAS_2 - 1440;
                                    item.HORAS_UTRAPASSADAS_2 = 1440;
                                }
                                else
                                    item.ACIMA_24_HORAS = 0;
                            }


                        }

                        // STATUS_SLA becomes 1 when the total ticket time in minutes exceeds
                        // TEMPO_SLA.
                        if (item.TEMPO_CHAMADO.Value.TotalMinutes > (double)item.TEMPO_SLA)
                            item.STATUS_SLA = 1;

                        // The solution text is replaced by a status label for display: statuses 6
                        // and 4 read FINALIZADO, all others ABERTO.
                        if (item.CHAMADO_STATUS_ID == 6 || item.CHAMADO_STATUS_ID == 4)
                            item.CHAMADO_SOLUCAO = "FINALIZADO";
                        else
                            item.CHAMADO_SOLUCAO = "ABERTO";

                        // The out total adds up only the ticket times of rows that reached this
                        // point.
                        tempoTotal = tempoTotal + (TimeSpan)item.TEMPO_CHAMADO; ////diferenca tempo entre abertura e fim da contagem SLA

                        //se for SLA extendido , para calcular quantas horas passou do sla              
                        TimeSpan ts1 = new TimeSpan((int)item.TEMPO_SLA / 60, 0, 0); //transforma minutos do SLA em horas para comparar
                        // The SLA minutes are turned into whole hours with integer division, so a
                        // TEMPO_SLA of 90 counts as 1 hour. With 29:30 used and 480 minutes, the
                        // difference is 21:30, shown as "21hs 30m". A ticket still under its SLA
                        // gives a negative span and negative parts in the text.
                        TimeSpan db2 = (TimeSpan)item.TEMPO_CHAMADO - ts1; //diferenca entre tempo do chamado e SLA
                        int totalTempoChamado = (db2.Days * 24) + db2.Hours;
                        item.TEMPO_CHAMADO_SLA = totalTempoChamado + "hs " + db2.Minutes + "m";

                        // For LS and LOW the elapsed-time text is replaced by the SLA time stored
                        // in minutes; 125 is shown as "2hs 5m", and a missing value as "0hs 0m".
                        if (Cliente == "LS" || Cliente == "LOW") //pegar o tempo do SLA do banco sql
                        {
                            if (item.SLA_TEMPO != null)
                            {
                                int hora = (int)item.SLA_TEMPO / 60;
                                int minu = (int)item.SLA_TEMPO % 60;

                                item.TEMPO_CHAMADO_REL = hora + "hs " + minu + "m";
                            }
                            else
                            {
                                item.TEMPO_CHAMADO_REL = "0hs 0m";
                            }
                        }
                    }
                    #endregion
                }
                catch { }

            }
            return lista;
        }
    }
}
