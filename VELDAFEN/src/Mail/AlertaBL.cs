/*
 * Alert subscriptions, each an email with an alert type and an optional project, are created,
 * changed, removed and listed by passing ALERTA records to a new AlertaDAO on every call.
 * EnviarAlerta reads the subscriptions that match a type and project and sends each one a mail
 * through a single MailBL. It picks the mail method from the numeric type it was given. Data such
 * as serial, IP, consumable and forecast date come in as parameters and go to the mail method
 * unchanged.
 */
using WELMERA;
using WELMERA.Alerta;
using System;
using System.Collections.Generic;

namespace VELDAFEN.Mail
{
    public class AlertaBL
    {
        /// <summary>
        /// Builds a new ALERTA from the three values and returns whatever the DAO's insert reports.
        /// </summary>
        public bool inserirAlerta(string email, int idTipoAlerta, int? idProjeto)
        {
            ALERTA alerta = new ALERTA();
            alerta.ALERTA_EMAIL = email;
            alerta.PROJETO_ID = idProjeto;
            alerta.TIPO_ALERTA_ID = idTipoAlerta;
            AlertaDAO alertaDAO = new AlertaDAO();
            return alertaDAO.inserirAlerta(alerta);


        }

        /// <summary>
        /// Loads the existing subscription, changes its fields and saves them through the DAO's
        /// atualizarAlerta.
        /// </summary>
        public bool atualizarAlerta(string email, int idTipoAlerta, int? idProjeto, int idAlerta)
        {
            AlertaDAO alertaDAO = new AlertaDAO();
            // If obterlerta gives back null for an unknown idAlerta, the assignments below throw
            // NullReferenceException instead of returning false.
            ALERTA alerta = alertaDAO.obterlerta(idAlerta);
            alerta.TIPO_ALERTA_ID = idTipoAlerta;
            alerta.PROJETO_ID = idProjeto;
            alerta.ALERTA_EMAIL = email;
            return alertaDAO.atualizarAlerta(alerta, 0);
        }

        public bool deletarAlerta(int idAlerta, int idUsuario)
        {
            AlertaDAO alertaDAO = new AlertaDAO();
            return alertaDAO.deletarAlerta(idAlerta, idUsuario);
        }

        public ALERTA obterlerta(int idAlerta)
        {
            AlertaDAO alertaDAO = new AlertaDAO();
            return alertaDAO.obterlerta(idAlerta);
        }

        public List<ALERTA> obterListAlerta(int? idTipoAlerta, int? idProjeto)
        {
            AlertaDAO alertaDAO = new AlertaDAO();
            return alertaDAO.obterListAlerta(idTipoAlerta, idProjeto);
        }

        /// <summary>
        /// The branches test only the idTipoAlerta argument, so every subscription found gets the
        /// same kind of mail. A type with no branch below, such as 7, finds its subscriptions but
        /// sends nothing, and true is still returned. An exception from MailBL stops the loop and
        /// reaches the caller.
        /// </summary>
        public bool EnviarAlerta(int idTipoAlerta, int? idProjeto, int? idLocal, string serial, string IP,
            string consumivel = null, DateTime? dtPrevisao = null)
        {

            MailBL mailBL = new MailBL();

            List<ALERTA> listAlerta = obterListAlerta(idTipoAlerta, idProjeto);
            // This writes to the Windows Event Log under source LORNEVIKDiario. Writing fails if that
            // source does not exist and the process cannot create it.
            System.Diagnostics.EventLog.WriteEntry("LORNEVIKDiario", "Enviando " + listAlerta.Count.ToString() + " alertas!", System.Diagnostics.EventLogEntryType.Information);

            foreach (var alerta in listAlerta)
            {

                if (idTipoAlerta == 1)
                {
                    mailBL.sendMailConsumiveisNãoOriginais(alerta.ALERTA_EMAIL, serial, IP, consumivel);
                }
                else if (idTipoAlerta == 4)
                {
                    mailBL.sendMailImpressoraOff(alerta.ALERTA_EMAIL, serial, IP);
                }
                else if (idTipoAlerta == 3)
                {
                    mailBL.sendMailTrocaAntecipada(alerta.ALERTA_EMAIL, serial, IP, consumivel, dtPrevisao);
                }
                else if (idTipoAlerta == 2)
                {
                    mailBL.sendMailEntregaConsumiveis(alerta.ALERTA_EMAIL, consumivel, dtPrevisao);
                }
                else if (idTipoAlerta == 5)
                {
                    // Types 5 and 6 use the same mail method and differ only in the number passed:
                    // 7 here and 14 below.
                    mailBL.sendMailChamadosCriticos(alerta.ALERTA_EMAIL, 7);
                }
                else if (idTipoAlerta == 6)
                {
                    // Uses the local clock, so on any other day a type 6 subscription is skipped
                    // with no mail.
                    if (DateTime.Now.DayOfWeek == DayOfWeek.Monday)
                        mailBL.sendMailChamadosCriticos(alerta.ALERTA_EMAIL, 14);
                }
                else if (idTipoAlerta == 8)
                {
                    mailBL.sendMailSolicitacoesPendentes(alerta.ALERTA_EMAIL);
                }
                else if (idTipoAlerta == 9)
                {
                    // Types 9 and 13 name the subscription's project, or the alert's one for a
                    // subscription with no project.
                    mailBL.sendMailTrocaToner(alerta.ALERTA_EMAIL, alerta.PROJETO != null ? alerta.PROJETO.PROJETO_NOME : new Projeto.ProjetoBL().obterProjeto(idProjeto.Value).PROJETO_NOME, serial, IP, consumivel);
                }
                else if (idTipoAlerta == 11)
                {
                    System.Diagnostics.EventLog.WriteEntry("LORNEVIKDiario", "Entrou no If certo!", System.Diagnostics.EventLogEntryType.Information);
                    mailBL.sendMailChamadosSemAcao(alerta.ALERTA_EMAIL);
                }
                else if (idTipoAlerta == 13)
                {
                    // Stays empty when no idLocal is given, and the empty name is still passed to
                    // sendMailEstoqueBaixo.
                    string nomeLocal = string.Empty;
                    if (idLocal != null)
                    {
                        LOCAL local = new Local.LocalBL().obterLocal(idLocal.Value);
                        nomeLocal = local.LOCAL_NOME;
                    }

                    // A subscription without PROJETO needs idProjeto to have a value, since
                    // idProjeto.Value throws InvalidOperationException on null. The fallback
                    // queries the project again for each such subscription.
                    mailBL.sendMailEstoqueBaixo(alerta.ALERTA_EMAIL, alerta.PROJETO != null ? alerta.PROJETO.PROJETO_NOME : new Projeto.ProjetoBL().obterProjeto(idProjeto.Value).PROJETO_NOME, nomeLocal, consumivel);
                }

            }

            // Reached only when no send threw; whatever the mail methods return is not looked at.
            return true;
        }

        public List<TIPO_ALERTA> obterListTipoAlerta()
        {
            AlertaDAO alertaDAO = new AlertaDAO();
            return alertaDAO.obterListTipoAlerta();
        }
    }
}
