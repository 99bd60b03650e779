using WELMERA;
using WELMERA.Agrupamento;
using WELMERA.Chamados;
using WELMERA.Consumivel;
using WELMERA.Enum;
using WELMERA.Faturamento;
using BraraDor;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using VELDAFEN.Seguranca;

namespace VELDAFEN.Mail
{
    /// <summary>
    /// Composes the ticket, supply, quota, billing and alert e-mails and sends each one through
    /// EMailBL. The mail server comes from the "ServidorSMTP" setting and the sender from
    /// "EmailRemetente". Send failures are not reported: EMailBL returns false and the callers
    /// ignore the result.
    /// </summary>
    public class MailBL
    {
        string servidorSMTP = ConfigurationManager.AppSettings["ServidorSMTP"];
        string remetente = ConfigurationManager.AppSettings["EmailRemetente"];

        private bool Enviar(string email, string assunto, string titulo, string mensagem)
        {
            return new EMailBL().EnviarEmail(email, assunto, titulo, mensagem, remetente, string.Empty, servidorSMTP);
        }

        /// <summary>
        /// Ticket data shown in the ticket mails. A ticket without inventory or location shows
        /// those fields empty.
        /// </summary>
        private string DadosChamado(CHAMADO chamado)
        {
            LOCAL local = (chamado.FILA_ID != null) ? chamado.FILA.LOCAL : chamado.LOCAL;
            return "Chamado nº: " + chamado.CHAMADO_ID +
                "<br/>Projeto: " + chamado.PROJETO.PROJETO_NOME +
                "<br/>Tipo: " + chamado.TIPO_CHAMADO.TIPO_CHAMADO_DESCRICAO +
                "<br/>Serial: " + (chamado.INVENTARIO != null ? chamado.INVENTARIO.INVENTARIO_SERIAL : string.Empty) +
                "<br/>Local: " + (local != null ? local.LOCAL_NOME : string.Empty) +
                "<br/>Assunto: " + chamado.CHAMADO_ASSUNTO +
                "<br/>Descrição: " + chamado.CHAMADO_DESCRICAO +
                "<br/>Data de abertura: " + chamado.CHAMADO_DATA_ABERTURA.ToString("dd/MM/yyyy HH:mm");
        }

        #region [ Chamados ]

        /// <summary>
        /// Tells the technicians of the ticket's service group that a ticket was opened for them.
        /// A ticket without a group sends nothing.
        /// </summary>
        public void sendMailChamadoParceiro(int id)
        {
            CHAMADO chamado = new ChamadoDAO().obterChamado(id);
            if (chamado.GRUPO_ATENDIMENTO == null)
                return;
            foreach (USUARIO_GRUPO tecnico in chamado.GRUPO_ATENDIMENTO.USUARIO_GRUPO)
                Enviar(tecnico.USUARIO.USUARIO_EMAIL, "Novo chamado nº " + id, "Foi aberto um chamado para o grupo de atendimento " + chamado.GRUPO_ATENDIMENTO.GRUPO_ATENDIMENTO_DESCRICAO + "!", DadosChamado(chamado));
        }

        /// <summary>
        /// Confirms the opening of the ticket to its follow-up address.
        /// </summary>
        public void sendMailChamadoAberto(int id)
        {
            CHAMADO chamado = new ChamadoDAO().obterChamado(id);
            Enviar(chamado.CHAMADO_EMAIL_ACOMPANHAMENTO, "Chamado nº " + id + " aberto", "Seu chamado foi aberto!", DadosChamado(chamado));
        }

        /// <summary>
        /// Alerts a subscriber of the ticket-opening alert.
        /// </summary>
        public void sendMailChamadoAbertoAlerta(string email, int id)
        {
            CHAMADO chamado = new ChamadoDAO().obterChamado(id);
            Enviar(email, "Alerta: chamado nº " + id + " aberto", "Foi aberto um chamado no projeto " + chamado.PROJETO.PROJETO_NOME + "!", DadosChamado(chamado));
        }

        /// <summary>
        /// Tells the follow-up address that the ticket was finished and awaits its confirmation.
        /// </summary>
        public void sendMailFinalizacaoChamado(int idChamado)
        {
            CHAMADO chamado = new ChamadoDAO().obterChamado(idChamado);
            Enviar(chamado.CHAMADO_EMAIL_ACOMPANHAMENTO, "Chamado nº " + idChamado + " finalizado", "Seu chamado foi finalizado e aguarda a sua confirmação!",
                DadosChamado(chamado) + "<br/>Solução: " + chamado.CHAMADO_SOLUCAO);
        }

        /// <summary>
        /// Lists the pending tickets opened more than dias days ago. Nothing is sent when there is
        /// none.
        /// </summary>
        public void sendMailChamadosCriticos(string email, int dias)
        {
            List<CHAMADO> lista = new ChamadoDAO().obterListaChamadosPendentes(null).Where(c => c.CHAMADO_DATA_ABERTURA < DateTime.Now.AddDays(-dias)).OrderBy(c => c.CHAMADO_DATA_ABERTURA).ToList();
            if (lista.Count == 0)
                return;
            string mensagem = string.Empty;
            foreach (CHAMADO c in lista)
                mensagem += "Chamado nº " + c.CHAMADO_ID + " - aberto em " + c.CHAMADO_DATA_ABERTURA.ToString("dd/MM/yyyy") + " - " + c.CHAMADO_ASSUNTO + "<br/>";
            Enviar(email, "Chamados abertos há mais de " + dias + " dias", "Existem " + lista.Count + " chamado(s) pendente(s) há mais de " + dias + " dias!", mensagem);
        }

        /// <summary>
        /// Lists the open tickets with their last action. Nothing is sent when there is none.
        /// </summary>
        public void sendMailChamadosSemAcao(string email)
        {
            List<CHAMADO_SEM_ACAO> lista = new ChamadoDAO().obterListaUltimoHistorico();
            if (lista.Count == 0)
                return;
            string mensagem = string.Empty;
            foreach (CHAMADO_SEM_ACAO c in lista.OrderBy(c => c.DATA_ULT_ACAO))
                mensagem += "Chamado nº " + c.CHAMADO_ID + " - " + c.LOCAL_NOME + " - " + c.INVENTARIO_SERIAL + " - última ação em " + c.DATA_ULT_ACAO.ToString("dd/MM/yyyy") + ": " + c.CHAMADO_ULTIMA_ACAO + "<br/>";
            Enviar(email, "Chamados sem ação", "Existem " + lista.Count + " chamado(s) aguardando ação!", mensagem);
        }

        #endregion

        #region [ Consumíveis ]

        public void sendMailSolicitacao(string email, int idSolicitacao, string consumivel)
        {
            Enviar(email, "Solicitação nº " + idSolicitacao + " registrada", "Sua solicitação de consumível foi registrada!",
                "Solicitação nº: " + idSolicitacao + "<br/>Consumível: " + consumivel);
        }

        public void sendMailCancelamentoSolicitacao(string email, int idSolicitacao, string consumivel, string observacao)
        {
            Enviar(email, "Solicitação nº " + idSolicitacao + " cancelada", "Sua solicitação de consumível foi cancelada!",
                "Solicitação nº: " + idSolicitacao + "<br/>Consumível: " + consumivel + "<br/>Observação: " + observacao);
        }

        /// <summary>
        /// Lists the pending supply requests. Nothing is sent when there is none.
        /// </summary>
        public void sendMailSolicitacoesPendentes(string email)
        {
            List<SOLICITACAO_CONSUMIVEL> lista = new SolicitacaoDAO().obterSolicitacaoPendente();
            if (lista.Count == 0)
                return;
            string mensagem = string.Empty;
            foreach (SOLICITACAO_CONSUMIVEL s in lista)
                mensagem += "Solicitação nº " + s.SOLICITACAO_CONSUMIVEL_ID + " - " + s.SOLICITACAO_CONSUMIVEL_DATA_SOLICITACAO.ToString("dd/MM/yyyy") + " - " + s.CONSUMIVEL.CONSUMIVEL_DESCRICAO + " - " + s.LOCAL.LOCAL_NOME + "<br/>";
            Enviar(email, "Solicitações pendentes", "Existem " + lista.Count + " solicitação(ões) de consumível pendente(s)!", mensagem);
        }

        /// <summary>
        /// Sent to every subscriber of the low-toner alert of the project.
        /// </summary>
        public void sendMailAlertaToner(int idProjeto, string serial, string serialToner, string toner, string projeto, string status)
        {
            foreach (ALERTA alerta in new WELMERA.Alerta.AlertaDAO().obterListAlerta((int)EnumTipoAlerta.Nivel_toner_baixo, idProjeto))
                Enviar(alerta.ALERTA_EMAIL, "Alerta de toner baixo - " + serial, "O nível do toner está baixo!",
                    "Projeto: " + projeto + "<br/>Serial da impressora: " + serial + "<br/>Serial do toner: " + serialToner + "<br/>Toner: " + toner + "<br/>Nível: " + status + "%");
        }

        public void sendMailConsumiveisNãoOriginais(string email, string serial, string IP, string consumivel)
        {
            Enviar(email, "Alerta de consumível não original - " + serial, "Foi instalado um consumível não original!",
                "Serial: " + serial + "<br/>IP: " + IP + "<br/>Consumível: " + consumivel);
        }

        public void sendMailTrocaAntecipada(string email, string serial, string IP, string consumivel, DateTime? dtPrevisao)
        {
            Enviar(email, "Alerta de troca antecipada - " + serial, "O consumível foi trocado antes do prazo previsto!",
                "Serial: " + serial + "<br/>IP: " + IP + "<br/>Consumível: " + consumivel + "<br/>Previsão de troca: " + (dtPrevisao.HasValue ? dtPrevisao.Value.ToString("dd/MM/yyyy") : string.Empty));
        }

        public void sendMailEntregaConsumiveis(string email, string consumivel, DateTime? dtPrevisao)
        {
            Enviar(email, "Entrega de consumíveis", "Há consumível a ser entregue!",
                "Consumível: " + consumivel + "<br/>Previsão de entrega: " + (dtPrevisao.HasValue ? dtPrevisao.Value.ToString("dd/MM/yyyy") : string.Empty));
        }

        public void sendMailTrocaToner(string email, string projeto, string serial, string IP, string toner)
        {
            Enviar(email, "Troca de toner - " + serial, "Foi trocado o toner " + toner + " da impressora!",
                "Projeto: " + projeto + "<br/>Serial: " + serial + "<br/>IP: " + IP + "<br/>Toner: " + toner);
        }

        public void sendMailEstoqueBaixo(string email, string projeto, string local, string consumivel)
        {
            Enviar(email, "Alerta de estoque baixo - " + consumivel, "O estoque do consumível está baixo!",
                "Projeto: " + projeto + "<br/>Local: " + local + "<br/>Consumível: " + consumivel);
        }

        #endregion

        public void sendMailImpressoraOff(string email, string serial, string IP)
        {
            Enviar(email, "Alerta de impressora off-line - " + serial, "A impressora está off-line!",
                "Serial: " + serial + "<br/>IP: " + IP);
        }

        /// <summary>
        /// Tells a quota-alert subscriber that a user's print job went over the quota and was
        /// cancelled.
        /// </summary>
        public void sendEmailAlertaCota(string usuario, string observacao, string email)
        {
            Enviar(email, "Alerta de cota - " + usuario, "O usuário " + usuario + " ultrapassou a cota de impressão!",
                "Usuário: " + usuario + "<br/>O trabalho de impressão foi cancelado." + (string.IsNullOrEmpty(observacao) ? string.Empty : "<br/>" + observacao));
        }

        /// <summary>
        /// Tells the approvers of the grouping that all its queues were approved in the billing.
        /// </summary>
        public void EnviaMailTic(int idAgrupamento, int idFaturamento)
        {
            AGRUPAMENTO agrupamento = new AgrupamentoDAO().obterAgrupamento(idAgrupamento);
            FATURAMENTO faturamento = new FaturamentoDAO().obterFaturamento(idFaturamento);
            foreach (AGRUPAMENTO_APROVACAO aprovador in agrupamento.AGRUPAMENTO_APROVACAO)
                Enviar(aprovador.USUARIO.USUARIO_EMAIL, "Faturamento nº " + idFaturamento + " aprovado - " + agrupamento.AGRUPAMENTO_DESCRICAO,
                    "Todas as filas do agrupamento " + agrupamento.AGRUPAMENTO_DESCRICAO + " foram aprovadas!",
                    "Faturamento nº: " + idFaturamento + "<br/>Período: " + faturamento.FATURAMENTO_DATA_INICIAL.ToString("dd/MM/yyyy") + " a " + faturamento.FATURAMENTO_DATA_FINAL.ToString("dd/MM/yyyy"));
        }

        public void EnviarEmailEsqueciSenha(string novaSenha, string email)
        {
            Enviar(email, "Nova senha!", "Sua senha no sistema LORNEVIK foi alterada!", "Sua nova senha é: " + novaSenha);
        }
    }
}
