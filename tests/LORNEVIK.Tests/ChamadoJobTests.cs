/*
 * Integration tests of the ticket workflow through ChamadoBL and its registry classes, run against
 * the database. NovoCenario builds a project with a queue, a requester and a technician, a ticket
 * type, an SLA and a service group with the technician in it. Abrir opens tickets on a queue's
 * printer, and MudarStatus replays the portal's edit form with only status and attendant changed.
 * The tests follow attendance, pause, closing mail and confirmation, then cover duplicate tickets,
 * the one-ticket-per-technician rule, lists, working-hour SLAs with holidays, the registries, the
 * technician app, preventive tickets from printer alerts, and Excel exports read back with EPPlus.
 * Each scenario uses its own tag, so rows are found by name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OfficeOpenXml;
using VELDAFEN.Chamado;
using WELMERA;
using Xunit;

namespace LORNEVIK.Tests
{
    /// <summary>
    /// Tickets through ChamadoBL and its registries, as the portal calls them: a ticket opened on a queue's printer,
    /// attended by a technician of the service group, paused, closed and confirmed.
    /// </summary>
    public class ChamadoJobTests
    {
        /// <summary>
        /// State shared by one test: the tag, the project and queue, the ids of ticket type, SLA
        /// and service group, and the two users.
        /// </summary>
        sealed class Cenario
        {
            public string Tag;
            public PROJETO Projeto;
            public FILA Fila;
            public int Tipo, Sla, Grupo;
            public USUARIO Solicitante, Tecnico;
        }

        /// <summary>
        /// The users are saved first because the type, SLA and group inserts take a user id. The
        /// SLA and group are then read back, because their inserts return only a bool.
        /// </summary>
        static Cenario NovoCenario()
        {
            var c = new Cenario { Tag = JobDados.Tag() };
            c.Projeto = JobDados.Projeto(c.Tag);
            c.Fila = JobDados.Fila(c.Projeto, c.Tag, "127.0.0.31", false);
            c.Solicitante = new USUARIO { USUARIO_LOGIN = "s" + c.Tag, USUARIO_NOME = "Solicitante " + c.Tag, USUARIO_EMAIL = "s" + c.Tag + "@cliente.example" };
            c.Tecnico = new USUARIO { USUARIO_LOGIN = "t" + c.Tag, USUARIO_NOME = "Tecnico " + c.Tag, USUARIO_EMAIL = "t" + c.Tag + "@parceiro.example" };
            var db = new LORNEVIKEntities();
            db.USUARIOs.Add(c.Solicitante);
            db.USUARIOs.Add(c.Tecnico);
            // SaveChanges fills the two USUARIO_IDs used from here on.
            db.SaveChanges();
            // Type 6 registers a printer (ChamadoBL.AtualizarChamadoTecnico): a scenario skips it.
            do c.Tipo = new TipoChamadoBL().inserirTipoChamado("Corretiva " + c.Tag, null, c.Solicitante.USUARIO_ID);
            while (c.Tipo == 6);
            // The SLA is 8 hours and 0 minutes for solving and 2 hours and 0 minutes for first
            // attendance, on a 08:00 to 18:00 shift. It is stored in minutes, as 8 × 60 = 480 (the
            // list's TEMPO_SLA below).
            Assert.True(new SLABL().inserirSLA(c.Projeto.PROJETO_ID, null, c.Tipo, "SLA " + c.Tag, 8, 0, 2, 0, new TimeSpan(8, 0, 0), new TimeSpan(18, 0, 0), true, c.Solicitante.USUARIO_ID));
            c.Sla = new SLABL().obterSLA(c.Projeto.PROJETO_ID, null, c.Tipo).SLA_ID;
            var grupos = new GrupoAtendimentoBL();
            Assert.True(grupos.inserirGrupoAtendimento("Grupo " + c.Tag, c.Tecnico.USUARIO_ID));
            c.Grupo = grupos.ObterListaGrupoAtendimento().Single(g => g.GRUPO_ATENDIMENTO_DESCRICAO == "Grupo " + c.Tag).GRUPO_ATENDIMENTO_ID;
            Assert.True(grupos.inserirTecnicoGrupoAtendimento(c.Tecnico.USUARIO_ID, c.Grupo));
            return c;
        }

        /// <summary>
        /// Returns the ticket id. For a printer that already has an open ticket, it returns that
        /// ticket's id instead.
        /// </summary>
        static int Abrir(Cenario c, FILA fila, string assunto)
        {
            return new ChamadoBL().inserirChamado(c.Tipo, c.Sla, c.Projeto.PROJETO_ID, fila.FILA_ID, c.Grupo, DateTime.Now, assunto, "Nao imprime " + c.Tag,
                fila.IMPRESSORA.INVENTARIO_ID, c.Solicitante.USUARIO_EMAIL, true, c.Solicitante.USUARIO_ID, "", null, null, "5555-0000", "Contato " + c.Tag, c.Solicitante.USUARIO_ID);
        }

        // The portal's edit form: every field as stored, with the new status and attendant.
        static bool MudarStatus(int idChamado, int status, int? atendente, int idUsuario, out string erro)
        {
            // The ticket is read fresh, so every other field goes back exactly as stored.
            var ch = new ChamadoBL().obterChamado(idChamado);
            return new ChamadoBL().AtualizarChamado(ch.TIPO_CHAMADO_ID, ch.SLA_ID, ch.GRUPO_ATENDIMENTO_ID, status, atendente, ch.CHAMADO_ASSUNTO, ch.CHAMADO_DESCRICAO,
                ch.CHAMADO_DATA_CHAMADO, ch.CHAMADO_SOLUCAO, ch.CHAMADO_CANCELADO, ch.CHAMADO_FINALIZADO, ch.CHAMADO_EMAIL_ACOMPANHAMENTO, ch.CHAMADO_DATA_SOLUCAO, idChamado,
                "", ch.CHAMADO_EQUIPAMENTO_PARADO, idUsuario, "", null, null, null, null, false, out erro);
        }

        [Fact]
        public void Chamado_AbreAtendePausaFechaEConfirma()
        {
            var c = NovoCenario();
            var bl = new ChamadoBL();
            int id = Abrir(c, c.Fila, "Impressora parada");
            Assert.True(id > 0);
            string erro;

            // Status 2 puts the ticket in attendance with the technician as attendant; the history
            // records "Chamado em atendimento!".
            Assert.True(MudarStatus(id, 2, c.Tecnico.USUARIO_ID, c.Tecnico.USUARIO_ID, out erro), erro);
            // The pause is registered before the status change to 12, which the history records as
            // a move from attendance to pause.
            Assert.True(new ChamadoPausaBL().inserirPausa(id, "Aguardando o cliente", 2));
            Assert.True(MudarStatus(id, 12, c.Tecnico.USUARIO_ID, c.Tecnico.USUARIO_ID, out erro), erro);
            Assert.NotNull(new ChamadoPausaBL().ObterPausaChamado(id));
            // Back to attendance: a pause of type 2 ends there.
            Assert.True(MudarStatus(id, 2, c.Tecnico.USUARIO_ID, c.Tecnico.USUARIO_ID, out erro), erro);
            Assert.Null(new ChamadoPausaBL().ObterPausaChamado(id));
            // The ticket's only pause now has an end time.
            Assert.NotNull(new ChamadoPausaBL().ObterListPausaChamado(id).Single().CHAMADO_PAUSA_FIM);

            // Mails are read inside the using block. Removing "=\r\n" joins the quoted-printable
            // soft line breaks, so the solution text is found in one piece.
            using (var correio = new CaixaDeCorreio())
            {
                // The 12345 passed here is stored as the ticket's general counter.
                Assert.True(bl.FinalizarChamado(id, "Trocado o fusor", 12345, c.Tecnico.USUARIO_ID));
                // One closing mail to the requester, sent once the ticket is saved, so it shows the solution.
                var fechamento = Assert.Single(correio.Para(c.Solicitante.USUARIO_EMAIL).Select(m => m.Replace("=\r\n", string.Empty)), m => m.Contains("Seu chamado foi finalizado"));
                Assert.Contains("Trocado o fusor", fechamento);
            }
            // After FinalizarChamado the status reads 4, with solution, solution date and
            // first-attendance time filled.
            var fechado = bl.obterChamado(id);
            Assert.Equal(4, fechado.CHAMADO_STATUS_ID);
            Assert.Equal("Trocado o fusor", fechado.CHAMADO_SOLUCAO);
            Assert.Equal(12345, fechado.CHAMADO_CONTADOR_GERAL);
            Assert.NotNull(fechado.CHAMADO_DATA_SOLUCAO);
            Assert.NotNull(fechado.CHAMADO_PRIMEIRO_ATENDIMENTO);
            Assert.Equal(true, fechado.CHAMADO_EQUIPAMENTO_PARADO);
            Assert.True(bl.ConfimarFinalizacaoChamado(id, 5, "Resolvido", c.Solicitante.USUARIO_ID));
            // Confirmation moves the status from 4 to 6.
            Assert.Equal(6, bl.obterChamado(id).CHAMADO_STATUS_ID);

            // History order matters: opening first, confirmation last.
            var historico = bl.obterListaHistorico(id).Select(h => h.CHAMADO_HISTORICO_DESCRICAO).ToList();
            Assert.Equal("Abertura de chamado!", historico.First());
            Assert.Contains("Chamado em atendimento!", historico);
            Assert.Contains("Alterado o status do chamado de Em Atendimento para Em pausa", historico);
            Assert.Contains("Chamado finalizado pelo atendente e aguardando a confirmação do cliente! ", historico);
            Assert.Equal("Confirmado o atendimento do chamado!", historico.Last());
            Assert.All(bl.obterChamadoHistorico(id), h => Assert.Equal(id, h.CHAMADO_ID));
            // Closed tickets filtered by project, group and technician return only this ticket.
            var fechados = bl.obterListaChamadosFechados(c.Projeto.PROJETO_ID, c.Grupo, c.Tecnico.USUARIO_ID, null, null);
            Assert.Equal(new[] { id }, fechados.Select(f => f.CHAMADO_ID));
            Assert.Equal("Grupo " + c.Tag, fechados[0].GRUPO_ATENDIMENTO_DESCRICAO);
        }

        [Fact]
        public void Chamado_RegrasDeAberturaEAtendimentoEListas()
        {
            var c = NovoCenario();
            var bl = new ChamadoBL();
            // A second queue with its own printer, so a second ticket is not merged into the
            // first.
            var outraFila = JobDados.Fila(c.Projeto, "B" + c.Tag, "127.0.0.32", false);
            int primeiro = Abrir(c, c.Fila, "Atolamento");
            // A second ticket for the same printer while the first is open gives back the first.
            Assert.Equal(primeiro, Abrir(c, c.Fila, "Atolamento de novo"));
            int segundo = Abrir(c, outraFila, "Sem toner");
            Assert.NotEqual(primeiro, segundo);
            string erro;

            Assert.True(MudarStatus(primeiro, 2, c.Tecnico.USUARIO_ID, c.Tecnico.USUARIO_ID, out erro), erro);
            // One ticket in attendance per technician.
            Assert.False(MudarStatus(segundo, 2, c.Tecnico.USUARIO_ID, c.Tecnico.USUARIO_ID, out erro));
            Assert.Contains("Chamado nº" + primeiro, erro);
            // The refused ticket stays at status 1.
            Assert.Equal(1, bl.obterChamado(segundo).CHAMADO_STATUS_ID);
            // The technician's list holds only the ticket in attendance.
            Assert.Equal(new[] { primeiro }, bl.obterListaChamadosTecnico(c.Tecnico.USUARIO_ID).Select(w => w.CHAMADO_ID));

            // Handed back, the first ticket waits again without a technician, and the second can be taken.
            Assert.True(bl.RetornaChamado(primeiro, "Sem a peça", c.Tecnico.USUARIO_ID));
            var devolvido = bl.obterChamado(primeiro);
            Assert.Equal(new int?[] { 1, null }, new int?[] { devolvido.CHAMADO_STATUS_ID, devolvido.USUARIO_ATENDENTE_ID });
            Assert.True(MudarStatus(segundo, 2, c.Tecnico.USUARIO_ID, c.Tecnico.USUARIO_ID, out erro), erro);
            // The requester hands the first ticket back to the technician while the second is in
            // attendance; this call is accepted, and both tickets then appear in the technician's
            // list.
            Assert.True(bl.AtualizarAtendenteTecnico(primeiro, c.Tecnico.USUARIO_ID, c.Solicitante.USUARIO_ID, out erro));
            Assert.Equal(new[] { primeiro, segundo }, bl.obterListaChamadosTecnico(c.Tecnico.USUARIO_ID).Select(w => w.CHAMADO_ID).OrderBy(i => i));

            // The portal's list: the user's projects, filtered by status.
            var db = new LORNEVIKEntities();
            // Links the requester to the project and contract, so the user-filtered lists below
            // include this project's tickets.
            db.USUARIO_PROJETO.Add(new USUARIO_PROJETO { USUARIO_ID = c.Solicitante.USUARIO_ID, PROJETO_ID = c.Projeto.PROJETO_ID, CONTRATO_ID = c.Fila.TIPO_EQUIPAMENTO.CONTRATO_ID });
            db.SaveChanges();
            TimeSpan total;
            // Filtered on status 2, only the second ticket is listed; the first went back to
            // status 1 when handed back.
            var lista = bl.obterListaChamados(c.Projeto.PROJETO_ID, null, null, null, null, null, null, null, new List<int> { 2 }, null, null, null, null, out total,
                                              c.Solicitante.USUARIO_ID, "", 1, true, out erro);
            Assert.True(lista != null, erro);
            Assert.Equal(new[] { segundo }, lista.Select(r => r.CHAMADO_ID));
            // An open ticket shows "ABERTO" in the solution column, and its SLA time is the 480
            // minutes of the scenario's SLA.
            Assert.Equal("ABERTO", lista[0].CHAMADO_SOLUCAO);
            Assert.Equal(480, lista[0].TEMPO_SLA);
            // With statuses 1 and 2, the view lists both tickets.
            var visao = bl.obterListaChamadosview(c.Projeto.PROJETO_ID, null, null, null, null, null, null, null, new List<int> { 1, 2 }, null, null, null, null, out total,
                                                  c.Solicitante.USUARIO_ID, "", 1, false, out erro);
            Assert.True(visao != null, erro);
            Assert.Equal(new[] { primeiro, segundo }, visao.Select(r => r.CHAMADO_ID).OrderBy(i => i));
            Assert.Equal(2, bl.obterListaChamadosPendentes(c.Tecnico.USUARIO_ID).Count);
            // Open tickets with their last action, as the daily alert lists them.
            Assert.Equal(bl.obterUltimoHistorico(primeiro).CHAMADO_HISTORICO_DESCRICAO, bl.obterListaChamadosSemAcao().Single(a => a.CHAMADO_ID == primeiro).CHAMADO_ULTIMA_ACAO);
        }

        // Working time of a ticket solved two days after opening, over an 08-18 shift with a lunch hour.
        [Fact]
        public void SLA_ContaSoDiasUteisForaDosFeriados()
        {
            var c = NovoCenario();
            var cidade = c.Projeto.CLIENTE.CIDADE;
            var sla = new SLABL();
            var feriados = new FeriadoBL();
            // A Monday; every time in this test counts from it.
            var segunda = new DateTime(2025, 6, 2);
            // 8-18 with the lunch hour off: 8h on Monday, 9h on Tuesday and 3h on Wednesday.
            Assert.Equal(TimeSpan.FromHours(20), sla.calculaSLA(segunda.AddHours(9), segunda.AddDays(2).AddHours(11), c.Sla, cidade.CIDADE_ID));
            // A ticket opened just now and still open (after the shift end: nothing yet) never counts below zero.
            Assert.True(sla.calculaSLA(DateTime.Now, null, c.Sla, cidade.CIDADE_ID) >= TimeSpan.Zero);

            // The holiday is stored under another year with the Tuesday's day and month. EFeriado
            // matches it on the Tuesday, so the year is not compared.
            Assert.True(feriados.inserirFeriado("Padroeira " + c.Tag, new DateTime(2000, 6, 3), null, null, cidade.CIDADE_ID));
            Assert.True(feriados.EFeriado(segunda.AddDays(1), cidade.CIDADE_ID));
            Assert.False(feriados.EFeriado(segunda.AddDays(2), cidade.CIDADE_ID));
            // With Tuesday a holiday, only Monday's 8 hours and Wednesday's 3 remain: 8 + 3 = 11.
            Assert.Equal(TimeSpan.FromHours(11), sla.calculaSLA(segunda.AddHours(9), segunda.AddDays(2).AddHours(11), c.Sla, cidade.CIDADE_ID));
            Assert.Equal(40, feriados.QtdeHorasUteis(segunda, segunda.AddDays(4), c.Sla, cidade.CIDADE_ID));
            // A state holiday counts for its cities too.
            Assert.True(feriados.inserirFeriado("Data magna " + c.Tag, new DateTime(2000, 6, 4), null, cidade.ESTADO_ID, null));
            // Wednesday becomes a holiday too, through the city's state. From Monday 09:00 to
            // Thursday 10:00 that leaves Monday's 8 hours and Thursday's 08:00 to 10:00: 8 + 2 =
            // 10.
            Assert.Equal(TimeSpan.FromHours(10), sla.calculaSLA(segunda.AddHours(9), segunda.AddDays(3).AddHours(10), c.Sla, cidade.CIDADE_ID));

            // The tag suffix picks out this test's two holidays; deleting the first makes
            // ObterFeriado return null.
            var meus = feriados.ObterListaFeriados().Where(f => f.FERIADO_DESCRICAO.EndsWith(c.Tag)).ToList();
            Assert.Equal(2, meus.Count);
            Assert.True(feriados.ApagarFeriado(meus[0].FERIADO_ID));
            Assert.Null(feriados.ObterFeriado(meus[0].FERIADO_ID));

            Assert.True(sla.AtualizarSLA(c.Projeto.PROJETO_ID, null, c.Tipo, "SLA " + c.Tag, 4, 30, 1, 15, new TimeSpan(7, 0, 0), new TimeSpan(17, 0, 0), false, c.Sla, 0));
            var lido = sla.obterSLA(c.Sla);
            // 4 h 30 min gives 4 × 60 + 30 = 270 minutes; 1 h 15 min gives 60 + 15 = 75.
            Assert.Equal(new[] { 270, 75 }, new[] { lido.SLA_TEMPO, lido.SLA_TEMPO_1_ATENDIMENTO.Value });
            // An update for SLA id −1 fails.
            Assert.False(sla.AtualizarSLA(c.Projeto.PROJETO_ID, null, c.Tipo, "x", 1, 0, null, null, TimeSpan.Zero, TimeSpan.Zero, false, -1, 0));
            Assert.True(sla.desativarSLA(c.Sla, 0));
            // Once deactivated, the SLA is gone from the project's list.
            Assert.Empty(sla.obterListaSLA(c.Projeto.PROJETO_ID));
        }

        [Fact]
        public void Cadastros_StatusPrioridadeTipoGrupoEBaseDeConhecimento()
        {
            var c = NovoCenario();
            var status = new ChamadoStatusBL();
            // The new status is renamed, found among the active statuses, then deleted so that
            // ObterChamadoStatus returns null.
            Assert.True(status.inserirChamadoStatus("RMA " + c.Tag, 0));
            var rma = status.ObterListaChamadoStatus().Single(s => s.CHAMADO_STATUS_DESCRICAO == "RMA " + c.Tag);
            Assert.True(status.AtualizarChamadoStatus(rma.CHAMADO_STATUS_ID, "Devolvido " + c.Tag));
            Assert.Contains(status.ObterListaChamadoStatusAtivo(), s => s.CHAMADO_STATUS_DESCRICAO == "Devolvido " + c.Tag);
            Assert.DoesNotContain(status.ObterListaChamadoStatusAtivo(), s => s.CHAMADO_STATUS_ID == 6);
            Assert.True(status.ApagarChamadoStatus(rma.CHAMADO_STATUS_ID));
            Assert.Null(status.ObterChamadoStatus(rma.CHAMADO_STATUS_ID));

            // An SLA per priority: the ticket's priority picks it.
            var prioridades = new GrupoPrioridadeBL();
            Assert.True(prioridades.inserirGrupoPrioridade("Alta " + c.Tag, 0));
            Assert.True(prioridades.inserirGrupoPrioridade("Baixa " + c.Tag, 0));
            var alta = prioridades.ObterListaGrupoPrioridade().Single(g => g.GRUPO_PRIORIDADE_DESCRICAO == "Alta " + c.Tag);
            var baixa = prioridades.ObterListaGrupoPrioridade().Single(g => g.GRUPO_PRIORIDADE_DESCRICAO == "Baixa " + c.Tag);
            Assert.True(prioridades.AtualizarGrupoPrioridade(alta.GRUPO_PRIORIDADE_ID, "Urgente " + c.Tag));
            var tipos = new TipoChamadoBL();
            // The preventive type takes the scenario's type as its parent.
            int preventiva = tipos.inserirTipoChamado("Preventiva " + c.Tag, c.Tipo, 0);
            var sla = new SLABL();
            Assert.True(sla.inserirSLA(c.Projeto.PROJETO_ID, alta.GRUPO_PRIORIDADE_ID, preventiva, "Urgente", 4, 0, null, null, new TimeSpan(8, 0, 0), new TimeSpan(18, 0, 0), false, 0));
            Assert.True(sla.inserirSLA(c.Projeto.PROJETO_ID, baixa.GRUPO_PRIORIDADE_ID, preventiva, "Normal", 48, 0, null, null, new TimeSpan(8, 0, 0), new TimeSpan(18, 0, 0), false, 0));
            // The project has one SLA per priority for the same type: 4 hours gives 240 minutes,
            // 48 hours gives 2880.
            Assert.Equal(240, sla.obterSLA(c.Projeto.PROJETO_ID, alta.GRUPO_PRIORIDADE_ID, preventiva).SLA_TEMPO);
            Assert.Equal(2880, sla.obterSLA(c.Projeto.PROJETO_ID, baixa.GRUPO_PRIORIDADE_ID, preventiva).SLA_TEMPO);
            Assert.Equal("Urgente " + c.Tag, prioridades.ObterGrupoPrioridade(alta.GRUPO_PRIORIDADE_ID).GRUPO_PRIORIDADE_DESCRICAO);

            // Types: a child of the ticket type, found by its description; one in use cannot be deleted.
            Assert.Equal(c.Tipo, tipos.ObterTipoChamado(preventiva).TIPO_CHAMADO_PAI_ID);
            Assert.True(tipos.AtualizarTipoChamado(preventiva, null, "Preventiva mensal " + c.Tag));
            // The lookup by description ignores surrounding spaces and case.
            Assert.Equal(preventiva, tipos.ObterTipoChamado(" preventiva MENSAL " + c.Tag.ToUpper()).TIPO_CHAMADO_ID);
            int avulso = tipos.inserirTipoChamado("Avulso " + c.Tag, null, 0);
            // A type with nothing attached can be deleted.
            Assert.True(tipos.ApagarTipoChamado(avulso, 0));
            Assert.False(tipos.ApagarTipoChamado(c.Tipo, 0));
            Assert.Contains(tipos.obterListaTipoChamados(), t => t.TIPO_CHAMADO_ID == c.Tipo);

            // Groups: technicians, the groups a user sees, and deletion detaching tickets.
            var grupos = new GrupoAtendimentoBL();
            Assert.Equal(new[] { "Tecnico " + c.Tag }, grupos.ObterTecnicosGrupo(c.Grupo).Select(u => u.USUARIO_NOME));
            // The technician sees the group; the requester, who is not in it, sees none.
            Assert.Equal(new[] { c.Grupo }, grupos.ObterListaGrupoAtendimento(c.Tecnico.USUARIO_ID, 3).Select(g => g.GRUPO_ATENDIMENTO_ID));
            Assert.Empty(grupos.ObterListaGrupoAtendimento(c.Solicitante.USUARIO_ID, 3));
            Assert.True(grupos.AtualizarGrupoAtendimento(c.Grupo, "Campo " + c.Tag));
            int id = Abrir(c, c.Fila, "Ruido");
            // Deleting the group leaves the ticket with no group, and the group disappears from
            // the list.
            Assert.True(grupos.ApagarGrupoAtendimento(c.Grupo));
            Assert.Null(new ChamadoBL().obterChamado(id).GRUPO_ATENDIMENTO_ID);
            Assert.DoesNotContain(grupos.ObterListaGrupoAtendimento(), g => g.GRUPO_ATENDIMENTO_ID == c.Grupo);
            Assert.True(grupos.ApagarTecnicoGrupoAtendimento(c.Tecnico.USUARIO_ID, c.Grupo));
            // The technician's link can be removed only once; the second call finds nothing and
            // fails.
            Assert.False(grupos.ApagarTecnicoGrupoAtendimento(c.Tecnico.USUARIO_ID, c.Grupo));

            var baseConhecimento = new BaseConhecimentoBL();
            Assert.True(baseConhecimento.inserirBaseConhecimento(c.Tipo, "Manchas na folha " + c.Tag, "Trocar o cilindro"));
            Assert.True(baseConhecimento.inserirBaseConhecimento(c.Tipo, "Folha enrugada " + c.Tag, "Trocar o fusor"));
            // The search text matches only the second entry, so a single solution comes back.
            var achados = baseConhecimento.ObterListaBaseConhecimento("enrugada " + c.Tag);
            Assert.Equal(new[] { "Trocar o fusor" }, achados.Select(b => b.BASE_CONHECIMENTO_SOLUCAO));
            // After deletion, ObterBaseConhecimento returns null for that id.
            Assert.True(baseConhecimento.ApagarBaseConhecimento(achados[0].BASE_CONHECIMENTO_ID));
            Assert.Null(baseConhecimento.ObterBaseConhecimento(achados[0].BASE_CONHECIMENTO_ID));
        }

        // The technician's app: attends with the printer's counter, then finishes with the solution.
        [Fact]
        public void ChamadoTecnico_AtendeComContadorEFinaliza()
        {
            var c = NovoCenario();
            var bl = new ChamadoBL();
            int id = Abrir(c, c.Fila, "Manchas");
            string erro;
            // Attending with 5000 stores the counter on the ticket and also as a manual physical
            // counter of type 1 for the queue's printer.
            Assert.True(bl.AtualizarChamadoTecnico(id, 2, c.Tecnico.USUARIO_ID, "A caminho do cliente", null, null, "", "", 5000, null, 0, out erro), erro);
            var emAtendimento = bl.obterChamado(id);
            Assert.Equal(new int?[] { 2, c.Tecnico.USUARIO_ID, 5000 }, new int?[] { emAtendimento.CHAMADO_STATUS_ID, emAtendimento.USUARIO_ATENDENTE_ID, emAtendimento.CHAMADO_CONTADOR_GERAL });
            var contador = new LORNEVIKEntities().CONTADOR_FISICO.Single(f => f.IMPRESSORA_ID == c.Fila.IMPRESSORA_ID);
            Assert.Equal(new object[] { 5000, 1, true }, new object[] { contador.CONTADOR_FISICO_QUANTIDADE, contador.TIPO_CONTADOR_ID, contador.CONTADOR_FISICO_MANUAL });

            // In attendance, a description shorter than five characters is refused.
            Assert.False(bl.AtualizarChamadoTecnico(id, 4, c.Tecnico.USUARIO_ID, " ok ", null, null, "", "", null, null, 0, out erro));
            // Parts asked while waiting for them become requests of the ticket; a part that is not stored fails the call.
            int toner = new VELDAFEN.Consumivel.ConsumivelBL().inserirConsumivel(new CONSUMIVEL { CONSUMIVEL_DESCRICAO = "Toner " + c.Tag, TIPO_CONSUMIVEL_ID = 1, TIPO_TONER_ID = 1, CONSUMIVEL_RENDIMENTO = 10000 }, c.Tecnico.USUARIO_ID);
            // Parts are given as "id:quantity". For toner id 57 the string is "57:2", which
            // becomes one request of 2 for this ticket.
            Assert.True(bl.AtualizarChamadoTecnico(id, 3, c.Tecnico.USUARIO_ID, "Falta o toner", true, toner + ":2", "", "", null, null, 0, out erro), erro);
            // The id int.MaxValue matches no consumable, so the call fails.
            Assert.False(bl.AtualizarChamadoTecnico(id, 3, c.Tecnico.USUARIO_ID, "Falta o toner", true, int.MaxValue + ":1", "", "", null, null, 0, out erro));
            // Only the request of 2 exists, so the failed call added none.
            Assert.Equal(new[] { 2 }, new LORNEVIKEntities().SOLICITACAO_CONSUMIVEL.Where(s => s.CHAMADO_ID == id).Select(s => s.SOLICITACAO_CONSUMIVEL_QUANTIDADE));
            // Finishing with status 4 stores the description as the solution and as the history
            // note.
            Assert.True(bl.AtualizarChamadoTecnico(id, 4, c.Tecnico.USUARIO_ID, "Trocado o cilindro", null, null, "", "", null, null, 12, out erro), erro);
            var finalizado = bl.obterChamado(id);
            Assert.Equal(4, finalizado.CHAMADO_STATUS_ID);
            Assert.Equal("Trocado o cilindro", finalizado.CHAMADO_SOLUCAO);
            Assert.NotNull(finalizado.CHAMADO_DATA_SOLUCAO);
            Assert.Contains(bl.obterListaHistorico(id), h => h.CHAMADO_HISTORICO_OBSERVACAO == "Trocado o cilindro");
        }

        // Printer alerts open one preventive ticket per printer; the alert's end closes it.
        [Fact]
        public void ChamadoPreventivo_AbreUmPorImpressoraEFecha()
        {
            var c = NovoCenario();
            var bl = new ChamadoBL();
            string serial = c.Fila.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL;
            // The alert opens a preventive ticket with the SLA, queue and site found through the
            // serial; the next assertion checks them.
            int id = bl.inserirChamadoPreventivo(c.Projeto.PROJETO_ID, serial, "Paper Jam", c.Tipo, c.Solicitante.USUARIO_ID);
            Assert.True(id > 0);
            var chamado = bl.obterChamado(id);
            Assert.Equal(new object[] { "Manutenção Preventiva", c.Sla, c.Fila.FILA_ID, c.Fila.LOCAL_ID },
                         new object[] { chamado.CHAMADO_ASSUNTO, chamado.SLA_ID, chamado.FILA_ID, chamado.LOCAL_ID });
            // A second alert for the same printer returns the same ticket and adds its text to the
            // history.
            Assert.Equal(id, bl.inserirChamadoPreventivo(c.Projeto.PROJETO_ID, serial, "Close door", c.Tipo, c.Solicitante.USUARIO_ID));
            Assert.Contains(bl.obterListaHistorico(id), h => h.CHAMADO_HISTORICO_DESCRICAO == "Close door");
            // Alerts for a tray that is not the last one, or for an unknown serial, open nothing.
            Assert.Equal(0, bl.inserirChamadoPreventivo(c.Projeto.PROJETO_ID, serial, "Tray 2 Low", c.Tipo, c.Solicitante.USUARIO_ID));
            Assert.Equal(0, bl.inserirChamadoPreventivo(c.Projeto.PROJETO_ID, "X" + serial, "Paper Jam", c.Tipo, c.Solicitante.USUARIO_ID));

            // This overload closes by project, serial and alert text: status 6, a fixed solution
            // text, and the requester as attendant.
            Assert.True(bl.FinalizarChamado(c.Projeto.PROJETO_ID, serial, "Paper Jam", c.Tipo, c.Solicitante.USUARIO_ID));
            var fechado = bl.obterChamado(id);
            Assert.Equal(6, fechado.CHAMADO_STATUS_ID);
            Assert.Equal("Chamado solucionado!", fechado.CHAMADO_SOLUCAO);
            Assert.Equal(c.Solicitante.USUARIO_ID, fechado.USUARIO_ATENDENTE_ID);
            // 0 means the printer has no open ticket left.
            Assert.Equal(0, bl.ExisteChamadoAberto(c.Fila.IMPRESSORA.INVENTARIO_ID, null));
        }

        // The rows of a sheet (from its first data row) whose column col holds one of the ids.
        static List<int> Linhas(ExcelWorksheet planilha, int primeira, int col, params int[] ids)
        {
            // Math.Max keeps the count at zero when the sheet ends before the first data row. With
            // the last row 10 and first 4, rows 4 to 10 are checked. Cells are compared with each
            // id written in decimal.
            return Enumerable.Range(primeira, Math.Max(0, planilha.Dimension.End.Row - primeira + 1))
                             .Where(l => ids.Select(i => i.ToString()).Contains(planilha.Cells[l, col].Text)).ToList();
        }

        static ExcelPackage Abrir(MemoryStream exportado)
        {
            // The export is copied through ToArray into a new stream, so the package reads from
            // the start of its bytes whatever the exported stream's position.
            return new ExcelPackage(new MemoryStream(exportado.ToArray()));
        }

        [Fact]
        public void Relatorios_ExportacoesDeChamadosEmExcel()
        {
            var c = NovoCenario();
            var bl = new ChamadoBL();
            var outraFila = JobDados.Fila(c.Projeto, "B" + c.Tag, "127.0.0.33", false);
            int primeiro = Abrir(c, c.Fila, "Atolamento");
            int segundo = Abrir(c, outraFila, "Sem toner");
            string erro;
            // The first ticket ends closed and waiting for confirmation; the second goes to status
            // 3 with no attendant. Their exported statuses are checked at the end.
            Assert.True(MudarStatus(primeiro, 2, c.Tecnico.USUARIO_ID, c.Tecnico.USUARIO_ID, out erro), erro);
            Assert.True(bl.FinalizarChamado(primeiro, "Desatolado", 100, c.Tecnico.USUARIO_ID));
            Assert.True(MudarStatus(segundo, 3, null, c.Solicitante.USUARIO_ID, out erro), erro);
            // A window of one day each side of now, so both tickets opened in this test fall
            // inside it.
            DateTime ini = DateTime.Now.AddDays(-1), fim = DateTime.Now.AddDays(1);

            using (var pacote = Abrir(bl.ExportarRelatorioindiponibilidade(c.Projeto.PROJETO_ID, ini, fim)))
            {
                var detalhes = pacote.Workbook.Worksheets["Detalhes do chamado"];
                // Data starts at row 4, so row 5 as the last row means one row per ticket; column
                // 3 holds the queue names.
                Assert.Equal(5, detalhes.Dimension.End.Row);
                Assert.Equal(new[] { "Fila " + c.Tag, "Fila B" + c.Tag }.OrderBy(f => f), Enumerable.Range(4, 2).Select(l => detalhes.Cells[l, 3].Text).OrderBy(f => f));
                var locais = pacote.Workbook.Worksheets["Indisponibilidade"];
                // The unavailability sheet lists the sites of both queues, from row 4 to its last
                // row.
                Assert.Equal(new[] { "Local " + c.Tag, "Local B" + c.Tag }.OrderBy(f => f), Enumerable.Range(4, locais.Dimension.End.Row - 3).Select(l => locais.Cells[l, 1].Text).OrderBy(f => f));
            }
            // The other two cover every project: this test's tickets are among the rows.
            using (var pacote = Abrir(bl.ExportarRelatorioCompleto(ini, fim)))
            {
                var atendimento = pacote.Workbook.Worksheets["1º Atendimento"];
                // In the first-attendance sheet, the ticket id sits in column 2 and the project in
                // column 5.
                var linhas = Linhas(atendimento, 4, 2, primeiro, segundo);
                Assert.Equal(2, linhas.Count);
                Assert.All(linhas, l => Assert.Equal("Projeto " + c.Tag, atendimento.Cells[l, 5].Text));
                var resumo = pacote.Workbook.Worksheets["Resumo"];
                // The summary starts at row 5; the scenario's type row must count both tickets.
                var tipo = Enumerable.Range(5, resumo.Dimension.End.Row - 4).Single(l => resumo.Cells[l, 1].Text == "Corretiva " + c.Tag);
                Assert.Equal("2", resumo.Cells[tipo, 2].Text);
            }
            using (var pacote = Abrir(bl.ExportarRelatorioGeral(ini, fim)))
            {
                var geral = pacote.Workbook.Worksheets["1º Atendimento"];
                // In the general export the ticket id is in column 1, the status text in column 18
                // and the SLA state in column 19.
                var linhas = Linhas(geral, 4, 1, primeiro, segundo);
                Assert.Equal(new[] { "Aguardando Confirmação", "Aguardando Peça" }, linhas.Select(l => geral.Cells[l, 18].Text).OrderBy(t => t));
                Assert.All(linhas, l => Assert.Equal("Dentro SLA", geral.Cells[l, 19].Text));
            }
        }
    }
}
