/*
 * Integration tests that drive the billing, quota and registration BL classes against the
 * LORNEVIKEntities database. JobDados inserts a fresh project, queue, printer and meter under a
 * random tag for each test, and the assertions filter by that tag or by the new project id, so
 * rows left by earlier runs do not match. Jobs reach the BL either as an XML file built by Job and
 * Arquivo and passed to importarArquivo, or one at a time through inserirBilhetagemLogica. The
 * reports, quota checks and counter adjustment are then read back and compared with figures traced
 * from the fixture's rates and counters.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using OfficeOpenXml;
using VELDAFEN.BilhetagemLogica;
using WELMERA;
using Xunit;

namespace LORNEVIK.Tests
{
    /// <summary>
    /// Rows the job tests build on, each under a fresh tag: a project with its client, and a site with a
    /// queue and its printer (address 127.0.0.x, A4 mono 50 and A4 colour 200 per thousand pages).
    /// </summary>
    static class JobDados
    {
        /// <summary>
        /// Ten hex characters of a new GUID, appended to names, logins and numbers so that rows
        /// from different runs of the same test do not meet in the shared database.
        /// </summary>
        public static string Tag() { return Guid.NewGuid().ToString("N").Substring(0, 10); }

        public static PROJETO Projeto(string tag)
        {
            // One timestamp serves every registration date in the graph below.
            var agora = DateTime.Now;
            // The client, city, state and country are new rows, saved together with the project by
            // the single Add and SaveChanges below.
            var projeto = new PROJETO
            {
                PROJETO_NOME = "Projeto " + tag, PROJETO_ATIVO = true, PROJETO_DATA_CADASTRO = agora,
                CLIENTE = new CLIENTE
                {
                    CLIENTE_NOME = "Cliente " + tag, CLIENTE_ATIVO = true, CLIENTE_DATA_CADASTRO = agora,
                    CIDADE = new CIDADE { CIDADE_NOME = "Cidade " + tag, ESTADO = new ESTADO { ESTADO_NOME = "Estado " + tag, PAIS = new PAIS { PAIS_DESCRICACAO = "Pais " + tag } } }
                }
            };
            var db = new LORNEVIKEntities();
            db.PROJETO.Add(projeto);
            db.SaveChanges();
            // The save fills in PROJETO_ID and CLIENTE.CIDADE_ID, and Fila reads both of them.
            return projeto;
        }

        // A queue on a new site of its own grouping, with its printer pointing back at it.
        public static FILA Fila(PROJETO projeto, string nome, string ip, bool colorida)
        {
            var agora = DateTime.Now;
            var db = new LORNEVIKEntities();
            // One equipment row is shared by the equipment type and the printer's inventory, and
            // EQUIPAMENTO_COLORIDO carries the colour flag passed in.
            var equipamento = new EQUIPAMENTO { EQUIPAMENTO_DESCRICAO = "Equip " + nome, EQUIPAMENTO_ATIVO = true, EQUIPAMENTO_COLORIDO = colorida, EQUIPAMENTO_DATA_CADASTRO = agora };
            // The contract runs from one year ago to one year ahead, so jobs dated in the last
            // days fall inside it. TIPO_CONTRATO_ID refers to an existing row of id 1.
            var tipo = new TIPO_EQUIPAMENTO
            {
                TIPO_EQUIPAMENTO_NOME = "Tipo " + nome, TIPO_EQUIPAMENTO_DATA_CADASTRO = agora, TIPO_EQUIPAMENTO_QTDE_CONTRATADA = 1, EQUIPAMENTO = equipamento,
                CONTRATO = new CONTRATO
                {
                    CONTRATO_NUMERO = nome, CONTRATO_ATIVO = true, CONTRATO_DATA_CADASTRO = agora, CONTRATO_INICIO = agora.AddYears(-1), CONTRATO_FIM = agora.AddYears(1),
                    TIPO_CONTRATO_ID = 1, PROJETO_ID = projeto.PROJETO_ID, USUARIO = new USUARIO { USUARIO_LOGIN = "c" + nome, USUARIO_NOME = "Gestor " + nome }
                }
            };
            // Rate per thousand pages for paper size 1 and print type 1. At 50, ten mono pages
            // cost 10 × 50 / 1000 = 0.50, the 'relatorio' row of the import test.
            tipo.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.Add(new TIPO_EQUIPAMENTO_VALOR_IMPRESSAO { TAMANHO_PAPEL_ID = 1, TIPO_IMPRESSAO_ID = 1, TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_VALOR_MILHEIRO = 50, TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ATIVO = true, TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_DATA_CADASTRO = agora });
            // Print type 3 at 200 per thousand. Four colour pages cost 4 × 200 / 1000 = 0.80, the
            // 'Color Ampliado' row of the import test.
            tipo.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.Add(new TIPO_EQUIPAMENTO_VALOR_IMPRESSAO { TAMANHO_PAPEL_ID = 1, TIPO_IMPRESSAO_ID = 3, TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_VALOR_MILHEIRO = 200, TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ATIVO = true, TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_DATA_CADASTRO = agora });
            // The site's grouping gets the project id. The printer's inventory reuses the same
            // equipment row as the type.
            var fila = new FILA
            {
                FILA_NOME = "Fila " + nome, FILA_ATIVO = true, FILA_DATA_CADASTRO = agora, FILA_DATA_INSTALACAO = agora.AddMonths(-2), TIPO_EQUIPAMENTO = tipo,
                LOCAL = new LOCAL
                {
                    LOCAL_NOME = "Local " + nome, LOCAL_CODIGO = "L" + nome, LOCAL_ATIVO = true, LOCAL_DATA_CADASTRO = agora, CIDADE_ID = projeto.CLIENTE.CIDADE_ID,
                    AGRUPAMENTO = new AGRUPAMENTO { AGRUPAMENTO_DESCRICAO = "Agrup " + nome, AGRUPAMENTO_ATIVO = true, AGRUPAMENTO_DATA_CADASTRO = agora, PROJETO_ID = projeto.PROJETO_ID }
                },
                IMPRESSORA = new IMPRESSORA
                {
                    IMPRESSORA_IP = ip, IMPRESSORA_REDE = true, IMPRESSORA_ATIVA = true, IMPRESSORA_DATA_CADASTRO = agora, IMPRESSORA_DATA_INSTALACAO = agora.AddMonths(-2),
                    INVENTARIO = new INVENTARIO { INVENTARIO_SERIAL = "S" + nome, INVENTARIO_DATA_CADASTRO = agora, INVENTARIO_EM_USO = true, EQUIPAMENTO = equipamento }
                }
            };
            // The first save gives the queue its FILA_ID. Only then can the printer point back at
            // the queue, hence the second save on the same context.
            db.FILA.Add(fila);
            db.SaveChanges();
            fila.IMPRESSORA.FILA_ID = fila.FILA_ID;
            db.SaveChanges();
            // The returned queue still carries its IMPRESSORA, whose IMPRESSORA_ID the
            // physical-counter rows of the report test use.
            return fila;
        }

        public static BILHETADOR Bilhetador(PROJETO projeto)
        {
            var bilhetador = new BILHETADOR { BILHETADOR_DESCRICAO = "Bilhetador " + projeto.PROJETO_NOME, PROJETO_ID = projeto.PROJETO_ID };
            var db = new LORNEVIKEntities();
            db.BILHETADORs.Add(bilhetador);
            // When id 28 comes out, that row is kept and recursion adds another one, so the meter
            // returned never has id 28.
            db.SaveChanges();
            // BilhetagemLogicaBL reads meter 28 as meter 2.
            return bilhetador.BILHETADOR_ID == 28 ? Bilhetador(projeto) : bilhetador;
        }
    }

    /// <summary>
    /// Logical billing and quotas through the BL, as the portal and the logical meter call it.
    /// </summary>
    public class BilhetagemLogicaJobTests
    {
        // One Job element as LORNEVIKLogico.GerarXMLColetado writes it.
        static XElement Job(int id, string user, bool color, int paginas, string documento, string porta, DateTime data, bool? duplex, int idBilhetador)
        {
            // PagesPrinted and TotalPages both get paginas, so a test that wants a job with no
            // printed pages overwrites PagesPrinted afterwards. A null duplex gives an empty
            // Duplex element, because XElement ignores null content.
            return new XElement("Job",
                new XElement("ID", id), new XElement("User", user), new XElement("Color", color), new XElement("PagesPrinted", paginas),
                new XElement("TotalPages", paginas), new XElement("printName", "HP " + id), new XElement("Document", documento),
                new XElement("PaperSize", "A4 210 x 297 mm"), new XElement("PrintPort", porta), new XElement("TimeSubmitted", data),
                new XElement("PrintQuality", "600"), new XElement("Duplex", duplex), new XElement("idBilhetador", idBilhetador),
                new XElement("IP", "127.0.0.5"), new XElement("MachineName", "PC-" + user), new XElement("PrintHostName", "SERVIDOR"),
                new XElement("Contador", ""), new XElement("ContadorCopia", ""));
        }

        static XDocument Arquivo(params XElement[] jobs)
        {
            // The header carries the time and server name, and the footer's QuantidadeJobs is the
            // number of jobs passed in.
            return new XDocument(new XElement("BilhetagemLogica",
                new XElement("Header", new XElement("DataArquivo", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")), new XElement("NomeServidor", "SERVIDOR")),
                new XElement("Jobs", jobs),
                new XElement("Footer", new XElement("QuantidadeJobs", jobs.Length))));
        }

        [Fact]
        public void ImportarArquivo_GravaOsJobsComCustoEUsuario()
        {
            var tag = JobDados.Tag();
            var projeto = JobDados.Projeto(tag);
            var fila = JobDados.Fila(projeto, tag, "127.0.0.21", true);
            var bilhetador = JobDados.Bilhetador(projeto);
            var db = new LORNEVIKEntities();
            // The extension is 'x' plus the tag, so only 'relatorio.x<tag>' is expected to be
            // attributed to this application. The other documents show as 'Outros'.
            var aplicativo = new APLICATIVO { APLICATIVO_NOME = "App " + tag, APLICATIVO_EXTENSAO = "x" + tag };
            db.APLICATIVOes.Add(aplicativo);
            db.SaveChanges();
            // Nine in the morning today, well inside the window of one day on each side used by
            // the query.
            var hoje = DateTime.Today.AddHours(9);
            // A job with no printed pages is billed by its document pages.
            var semPaginas = Job(4, "bia" + tag, false, 4, "zerado", "IP_127.0.0.21", hoje.AddMinutes(7), false, bilhetador.BILHETADOR_ID);
            // PagesPrinted is 0 while TotalPages stays 4, and the expected 'zerado' row bills 4
            // mono pages at 4 × 50 / 1000 = 0.20.
            semPaginas.Element("PagesPrinted").Value = "0";
            // The same case, but on the unknown printer. Its 2 document pages are the 2 expected
            // among the rows kept apart.
            var semPaginasNemImpressora = Job(5, "ana" + tag, false, 2, "zerado.txt", "IP_127.0.0.99", hoje.AddMinutes(11), false, bilhetador.BILHETADOR_ID);
            semPaginasNemImpressora.Element("PagesPrinted").Value = "0";

            // Five jobs in one file, three on the known printer and two on the unknown one. The
            // import is expected to succeed.
            Assert.True(new BilhetagemLogicaBL().importarArquivo(Arquivo(semPaginas, semPaginasNemImpressora,
                Job(1, "ana" + tag, false, 10, "relatorio.x" + tag, "IP_127.0.0.21", hoje, null, bilhetador.BILHETADOR_ID),
                Job(2, "bia" + tag, true, 4, "foto", "IP_127.0.0.21", hoje.AddMinutes(5), true, bilhetador.BILHETADOR_ID),
                Job(3, "ana" + tag, false, 3, "semimpressora.txt", "IP_127.0.0.99", hoje.AddMinutes(9), false, bilhetador.BILHETADOR_ID))));

            // Filtered by project and a two-day window only. The last two arguments, 1 and 0, give
            // the administrator view that the approval test also uses.
            var lista = new BilhetagemLogicaBL().obterBilhetagemLogica(projeto.PROJETO_ID, null, null, null, null, null, hoje.AddDays(-1), hoje.AddDays(1), "", null, null, null, null, 1, 0);
            // Each row is rendered as document:user:pages:cost:type:application and sorted by
            // document. Jobs 3 and 5 are absent because their printer is unknown.
            Assert.Equal(new[] { "foto:bia" + tag + ":4:0.80:Color Ampliado:Outros", "relatorio.x" + tag + ":ana" + tag + ":10:0.50:Mono:App " + tag, "zerado:bia" + tag + ":4:0.20:Mono:Outros" },
                         lista.OrderBy(r => r.BILHETAGEM_LOGICA_DOCUMENTO).Select(r => r.BILHETAGEM_LOGICA_DOCUMENTO + ":" + r.USUARIO_BILHEATEGM_LOGIN + ":" + r.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA + ":"
                                           + r.BILHETAGEM_LOGICA_CUSTO.Value.ToString("0.00", CultureInfo.InvariantCulture) + ":" + r.TIPO_IMPRESSAO_DESCRICAO + ":" + r.APLICATIVO));
            Assert.All(lista, r => Assert.Equal("Fila " + tag, r.FILA_NOME));

            // The jobs sent to an unknown printer are kept apart, with both addresses as their printer,
            // the one with no printed pages by its document pages.
            var sem = new LORNEVIKEntities().BILHETAGEM_LOGICA_SEM_IMPRESSORA.Where(b => b.PROJETO_ID == projeto.PROJETO_ID).ToList();
            // Three pages come from job 3, and two from job 5, whose PagesPrinted was zeroed.
            Assert.Equal(new short?[] { 2, 3 }, sem.Select(b => b.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA).OrderBy(n => n));
            // The printer here is text: the job's address and the server name 'SERVIDOR' joined by
            // ' - '.
            Assert.All(sem, b => Assert.Equal("127.0.0.99 - SERVIDOR", b.IMPRESSORA_ID));
            // Two users for five jobs: ana and bia are each registered once for the project,
            // whichever printer their jobs went to.
            Assert.Equal(2, new LORNEVIKEntities().USUARIO_BILHETAGEM.Count(u => u.PROJETO_ID == projeto.PROJETO_ID));
        }

        [Fact]
        public void ImportarArquivo_JobIncompletoParaOArquivo()
        {
            var tag = JobDados.Tag();
            var projeto = JobDados.Projeto(tag);
            // A mono queue. The ports in this test are bare addresses, without the 'IP_' prefix of
            // the first test.
            JobDados.Fila(projeto, tag, "127.0.0.21", false);
            var bilhetador = JobDados.Bilhetador(projeto);
            var incompleto = Job(2, "bia" + tag, false, 2, "b.txt", "127.0.0.21", DateTime.Now, false, bilhetador.BILHETADOR_ID);
            // Dropping the User element makes job 2 the incomplete one, while jobs 1 and 3 stay
            // complete.
            incompleto.Element("User").Remove();

            // The job before the bad one stays stored; the file reports failure.
            Assert.False(new BilhetagemLogicaBL().importarArquivo(Arquivo(
                Job(1, "ana" + tag, false, 5, "a.txt", "127.0.0.21", DateTime.Now, false, bilhetador.BILHETADOR_ID), incompleto,
                Job(3, "ana" + tag, false, 7, "c.txt", "127.0.0.21", DateTime.Now, false, bilhetador.BILHETADOR_ID))));
            // Job 3's 7 pages are absent as well: nothing after the incomplete job is stored.
            Assert.Equal(new short?[] { 5 }, new LORNEVIKEntities().BILHETAGEM_LOGICA.Where(b => b.PROJETO_ID == projeto.PROJETO_ID).Select(b => b.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA).ToArray());
            // A meter id with no project stores nothing.
            Assert.False(new BilhetagemLogicaBL().inserirBilhetagemLogica("d.txt", "ana" + tag, 1, 1, DateTime.Now, "", -5, "127.0.0.21", "A4", false, false, "", "", "PC", null, null));
        }

        // Jobs of two queues registered by the meter (BDLocal), read back by the portal's reports.
        [Fact]
        public void Relatorios_EExportacaoFisicoXLogico()
        {
            var tag = JobDados.Tag();
            var projeto = JobDados.Projeto(tag);
            var filaA = JobDados.Fila(projeto, "A" + tag, "127.0.0.22", true);
            var filaB = JobDados.Fila(projeto, "B" + tag, "127.0.0.23", false);
            var bilhetador = JobDados.Bilhetador(projeto);
            // Three days ago at midnight. The jobs at hours 2 to 4 and the counter readings at
            // hours 1 and 20 all fall in the window from t0 to t0 plus one day.
            var t0 = DateTime.Today.AddDays(-3);
            var bl = new BilhetagemLogicaBL();
            // Each call stores one job with equal printed and document pages, dated t0 plus the
            // given hour, on the printer with the given address.
            Action<string, string, short, bool, int> job = (ip, user, paginas, color, hora) =>
                Assert.True(bl.inserirBilhetagemLogica("doc" + hora, user, paginas, paginas, t0.AddHours(hora), "600", bilhetador.BILHETADOR_ID, ip, "A4", false, color, "", "127.0.0.5", "PC-" + user, null, null));
            // Queue A gets ana's 10 mono and bia's 5 colour pages, and queue B gets ana's 7 mono
            // pages: 22 pages in all.
            job("127.0.0.22", "ana" + tag, 10, false, 2);
            job("127.0.0.22", "bia" + tag, 5, true, 3);
            job("127.0.0.23", "ana" + tag, 7, false, 4);
            var db = new LORNEVIKEntities();
            // Two readings per printer. A rises from 1000 to 1020 (20 pages) and B from 500 to 507
            // (7 pages).
            foreach (var leitura in new[] { Tuple.Create(filaA, 1, 1000), Tuple.Create(filaA, 20, 1020), Tuple.Create(filaB, 1, 500), Tuple.Create(filaB, 20, 507) })
                db.CONTADOR_FISICO.Add(new CONTADOR_FISICO { IMPRESSORA_ID = leitura.Item1.IMPRESSORA_ID, TIPO_CONTADOR_ID = 1, CONTADOR_FISICO_DATA = t0.AddHours(leitura.Item2), CONTADOR_FISICO_DATA_REGISTRO = DateTime.Now, CONTADOR_FISICO_QUANTIDADE = leitura.Item3 });
            db.SaveChanges();
            int id = projeto.PROJETO_ID;
            DateTime ini = t0, fim = t0.AddDays(1);

            // ana has 10 + 7 = 17 pages across both queues, and bia has 5.
            Assert.Equal(new[] { "ana" + tag + ":17", "bia" + tag + ":5" }, bl.obterRanking(id, ini, fim).Select(g => g._CAMPO + ":" + g._QUANTIDADE));
            // The same sums, keyed by the jobs' machine name, which is 'PC-' plus the user.
            Assert.Equal(new[] { "PC-ana" + tag + ":17", "PC-bia" + tag + ":5" }, bl.obterRankingOrigem(id, ini, fim).Select(g => g._CAMPO + ":" + g._QUANTIDADE));
            // Per grouping of the queue's site: A has 10 mono and 5 colour (15), B has 7 mono.
            // Rows of other users in the shared database are filtered out first.
            Assert.Equal(new[] { "Agrup A" + tag + ":10:5:15", "Agrup B" + tag + ":7:0:7", },
                         bl.obterRankingLogin(id, null, null, null, ini, fim, null).Where(r => r.DESCRICAO == "ana" + tag || r.DESCRICAO == "bia" + tag)
                           .GroupBy(r => r.LOCAL).OrderBy(g => g.Key).Select(g => g.Key + ":" + g.Sum(r => r.PAG_MONO) + ":" + g.Sum(r => r.PAG_COLORIDAS) + ":" + g.Sum(r => r.PAG_TOTAL)));
            Assert.Equal(17, bl.ConsumoBilhetagemLogicaLogin(id, "ana" + tag, ini, fim));
            int mono, color;
            // The out overload splits bia's 5 pages by colour, and all 5 are colour.
            bl.ConsumoBilhetagemLogicaLogin(id, "bia" + tag, ini, fim, out mono, out color);
            Assert.Equal(new[] { 0, 5 }, new[] { mono, color });
            // Each queue's share of the 22 pages in percent: 15 / 22 = 68.18 for A and 7 / 22 =
            // 31.82 for B.
            Assert.Equal(new[] { "Fila A" + tag + ":68.18", "Fila B" + tag + ":31.82" },
                         bl.obterBilhetagemFila(ini, fim, id).OrderBy(o => (string)o[0]).Select(o => o[0] + ":" + ((decimal)o[1]).ToString("0.00", CultureInfo.InvariantCulture)));
            Assert.Equal(2, bl.obterBilhetagemAgrupamento(ini, fim, id).Count);
            // No cost centre is set up in this project, so all 22 pages are expected in a single
            // row.
            Assert.Equal(22, bl.obterBilhetagemCentroCusto(id, ini, fim).Single()._QUANTIDADE);

            // The exported bytes are opened as an xlsx package so the sheet can be read back.
            using (var pacote = new ExcelPackage(new MemoryStream(bl.ExportarFisicoXLogico(id, null, null, ini, fim, 1, 0).ToArray())))
            {
                var planilha = pacote.Workbook.Worksheets["RelatorioFisicoXLogico"];
                // Data starts at row 3 with one row per printer, so the last row is 4.
                Assert.Equal(4, planilha.Dimension.End.Row);
                // Column 4 holds the inventory serial, column 10 the physical count and column 11
                // the logical count. The rows are sorted because their order is not asserted.
                var linhas = Enumerable.Range(3, 2).Select(l => planilha.Cells[l, 4].Text + ":" + planilha.Cells[l, 10].Text + ":" + planilha.Cells[l, 11].Text).OrderBy(l => l);
                // The serial is 'S' plus the queue name. A counted 20 and logged 15, and B counted
                // 7 and logged 7.
                Assert.Equal(new[] { "SA" + tag + ":20:15", "SB" + tag + ":7:7" }, linhas);
            }
            // A printer that counted pages but logged no job is listed, with no difference.
            var filaC = JobDados.Fila(projeto, "C" + tag, "127.0.0.27", false);
            // Printer C rises from 300 to 309 inside the window but has no job.
            foreach (var leitura in new[] { Tuple.Create(1, 300), Tuple.Create(20, 309) })
                db.CONTADOR_FISICO.Add(new CONTADOR_FISICO { IMPRESSORA_ID = filaC.IMPRESSORA_ID, TIPO_CONTADOR_ID = 1, CONTADOR_FISICO_DATA = t0.AddHours(leitura.Item1), CONTADOR_FISICO_DATA_REGISTRO = DateTime.Now, CONTADOR_FISICO_QUANTIDADE = leitura.Item2 });
            db.SaveChanges();
            var semJobs = Assert.Single(bl.obterFisicoXLogico(id, null, null, ini, fim, 1, 0), f => f.Serial == "SC" + tag);
            // Nine pages were counted and none logged, and Diferenca is expected to stay null
            // rather than 9.
            Assert.Equal(new[] { 9, 0 }, new[] { semJobs.QtdeFisico, semJobs.QtdeLogico });
            Assert.Null(semJobs.Diferenca);
        }

        // The page counts of a printer's jobs follow its counter: the rise to the next job is the earlier job's pages.
        [Fact]
        public void AjustarBilhetagem_CorrigeAsPaginasPeloContador()
        {
            var tag = JobDados.Tag();
            var projeto = JobDados.Projeto(tag);
            JobDados.Fila(projeto, tag, "127.0.0.29", false);
            var bilhetador = JobDados.Bilhetador(projeto);
            var bl = new BilhetagemLogicaBL();
            // Twenty hours ago, so all five jobs, one minute apart, sit inside the adjustment
            // window.
            var t0 = DateTime.Today.AddHours(-20);
            // One counter reading is stored with each job, and null means the job came without
            // one.
            int?[] contadores = { 1000, 1012, null, 1012, 1030 };
            // Every job claims 5 pages, so any other count in the result comes from the counters.
            for (int i = 0; i < contadores.Length; i++)
                Assert.True(bl.inserirBilhetagemLogica("doc" + i, "ana" + tag, 5, 5, t0.AddMinutes(i), "", bilhetador.BILHETADOR_ID, "127.0.0.29", "A4", false, false, "", "", "PC", contadores[i], null));

            // The window runs from one minute before t0 to one hour after it, which holds all five
            // jobs.
            bl.ajustarBilhetagemLogica(projeto.PROJETO_ID, t0.AddMinutes(-1), t0.AddHours(1));

            // doc0: 1000 -> 1012 is 12 pages; doc1: no rise to doc3, so it goes; doc2 has no counter; doc3: 18; doc4 is the last.
            var paginas = new LORNEVIKEntities().BILHETAGEM_LOGICA.Where(b => b.PROJETO_ID == projeto.PROJETO_ID).OrderBy(b => b.BILHETAGEM_LOGICA_DATA)
                                                .Select(b => b.BILHETAGEM_LOGICA_DOCUMENTO + ":" + b.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA).ToList();
            Assert.Equal(new[] { "doc0:12", "doc2:5", "doc3:18", "doc4:5" }, paginas);
        }

        // Projects approved per queue (approval type 1) show a queue's jobs to its approvers, and all jobs to administrators.
        [Fact]
        public void ListaComAprovacaoPorFila_MostraAoAprovadorSoAsSuasFilas()
        {
            var tag = JobDados.Tag();
            var projeto = JobDados.Projeto(tag);
            var filaA = JobDados.Fila(projeto, "A" + tag, "127.0.0.27", false);
            var filaB = JobDados.Fila(projeto, "B" + tag, "127.0.0.28", false);
            var bilhetador = JobDados.Bilhetador(projeto);
            var db = new LORNEVIKEntities();
            // Find loads the project on this context, so the approval type is saved by the same
            // SaveChanges as the approvers.
            db.PROJETO.Find(projeto.PROJETO_ID).PROJETO_APROVACAO_TIPO = 1;
            var aprovadorA = new USUARIO { USUARIO_LOGIN = "ap" + tag, USUARIO_NOME = "Aprovador " + tag };
            // Approver A is attached to queue A only, and queue B gets a different new user.
            db.FILA_APROVACAO.Add(new FILA_APROVACAO { FILA_ID = filaA.FILA_ID, USUARIO = aprovadorA });
            db.FILA_APROVACAO.Add(new FILA_APROVACAO { FILA_ID = filaB.FILA_ID, USUARIO = new USUARIO { USUARIO_LOGIN = "bp" + tag, USUARIO_NOME = "Outro " + tag } });
            // After the save, aprovadorA.USUARIO_ID holds its generated id, which is used as the
            // viewer below.
            db.SaveChanges();
            var bl = new BilhetagemLogicaBL();
            var agora = DateTime.Now;
            // One job on each queue at the same time: 3 pages on A and 4 on B.
            Assert.True(bl.inserirBilhetagemLogica("a.txt", "ana" + tag, 3, 3, agora, "", bilhetador.BILHETADOR_ID, "127.0.0.27", "A4", false, false, "", "", "PC", null, null));
            Assert.True(bl.inserirBilhetagemLogica("b.txt", "ana" + tag, 4, 4, agora, "", bilhetador.BILHETADOR_ID, "127.0.0.28", "A4", false, false, "", "", "PC", null, null));

            // Viewer level 2 with the approver's id and the login text 'ana', which both jobs'
            // user contains. Only queue A's job is expected.
            var doAprovador = bl.obterBilhetagemLogica(projeto.PROJETO_ID, null, null, null, null, null, agora.AddHours(-1), agora.AddHours(1), "ana", null, null, null, null, 2, aprovadorA.USUARIO_ID);
            Assert.Equal(new[] { "Fila A" + tag }, doAprovador.Select(r => r.FILA_NOME));
            // Level 1 with user 0 and no login text returns the jobs of both queues.
            var doAdministrador = bl.obterBilhetagemLogica(projeto.PROJETO_ID, null, null, null, null, null, agora.AddHours(-1), agora.AddHours(1), "", null, null, null, null, 1, 0);
            Assert.Equal(new[] { "Fila A" + tag, "Fila B" + tag }, doAdministrador.Select(r => r.FILA_NOME).OrderBy(n => n));
        }

        // The month windows of CotaBL are built as day/month/year text: the portal and the meter run in pt-BR.
        static T EmPtBr<T>(Func<T> f)
        {
            // The culture is restored in finally, so a failing call does not leave pt-BR on the
            // thread for later tests.
            var antes = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
            try { return f(); }
            finally { Thread.CurrentThread.CurrentCulture = antes; }
        }

        [Fact]
        public void Cotas_DeUsuarioAplicativoECentroDeCusto()
        {
            var tag = JobDados.Tag();
            var projeto = JobDados.Projeto(tag);
            JobDados.Fila(projeto, tag, "127.0.0.24", true);
            var bilhetador = JobDados.Bilhetador(projeto);
            var cota = new CotaBL();
            var ccBL = new CentroCustoClienteBL();
            // A cost centre with a mono quota of 30 and no colour quota.
            Assert.True(ccBL.inserirCentroCustoCliente("CC " + tag, projeto.PROJETO_ID, null, 30, null));
            var cc = ccBL.obterListCentroCustoCliente(projeto.PROJETO_ID).Single();
            // ana is placed in that cost centre, so her pages also count against its quota.
            Assert.NotNull(new UsuarioBilhetagemBL().inserirUsuarioBilhetagem("ana" + tag, "Ana", "A1", projeto.PROJETO_ID, cc.CENTRO_CUSTO_CLIENTE_ID));
            var db = new LORNEVIKEntities();
            var aplicativo = new APLICATIVO { APLICATIVO_NOME = "App " + tag, APLICATIVO_EXTENSAO = "x" + tag };
            db.APLICATIVOes.Add(aplicativo);
            db.SaveChanges();
            // Application quotas of 50 mono and 25 colour.
            Assert.True(new AplicativoBL().AtualizarAplicativos(50, 25, aplicativo.APLICATIVO_ID));
            // ana may print 20 mono and 5 colour pages, and bia 100 with no colour quota.
            Assert.True(cota.inserirCotaUsuario(projeto.PROJETO_ID, "ana" + tag, 20, 5));
            Assert.True(cota.inserirCotaUsuario(projeto.PROJETO_ID, "bia" + tag, 100, null));
            var bl = new BilhetagemLogicaBL();
            var agora = DateTime.Now;
            // Twelve mono pages of a document with the application's extension.
            Assert.True(bl.inserirBilhetagemLogica("a.x" + tag, "ana" + tag, 12, 12, agora, "", bilhetador.BILHETADOR_ID, "127.0.0.24", "A4", false, false, "", "", "PC", null, null));
            // Two colour pages of a plain .txt document, one second later.
            Assert.True(bl.inserirBilhetagemLogica("b.txt", "ana" + tag, 2, 2, agora.AddSeconds(1), "", bilhetador.BILHETADOR_ID, "127.0.0.24", "A4", false, true, "", "", "PC", null, null));

            Assert.Equal(new[] { "ana" + tag, "bia" + tag }, cota.ObterListaCotaUsuario(projeto.PROJETO_ID).Select(c => c.USUARIO_BILHETAGEM_COTA_LOGIN).OrderBy(l => l));
            // What is left: 20 − 12 = 8 mono and 5 − 2 = 3 colour.
            var restante = EmPtBr(() => cota.ObterCotaUsuarioQtde(bilhetador.BILHETADOR_ID, "ana" + tag));
            Assert.Equal(new[] { 8, 3 }, new[] { restante.qtdeMono, restante.qtdeColor });
            // 14 of 20 printed: 6 more pages fit, 7 do not; the one-argument check counts what is printed.
            Assert.False(EmPtBr(() => cota.UltrapassouCotaUser(bilhetador.BILHETADOR_ID, "ana" + tag, 6, null)));
            Assert.True(EmPtBr(() => cota.UltrapassouCotaUser(bilhetador.BILHETADOR_ID, "ana" + tag, 5, 2)));
            Assert.False(EmPtBr(() => cota.UltrapassouCotaUser(bilhetador.BILHETADOR_ID, "ana" + tag)));
            // Only the 12 pages of 'a.x<tag>' count for the application, so 50 − 12 = 38 mono
            // pages are left.
            var app = EmPtBr(() => cota.ObterCotaAplicativoQtde(aplicativo.APLICATIVO_ID));
            // The application printed no colour page: its whole colour quota is left.
            Assert.Equal(new[] { 38, 25 }, new[] { app.qtdeMono, app.qtdeColor });
            var centro = EmPtBr(() => cota.ObterCotaCentroCusto(cc.CENTRO_CUSTO_CLIENTE_ID));
            // Mono is 30 − 12 = 18. The colour quota was given as null and reads back as 1000.
            Assert.Equal(new[] { 18, 1000 }, new[] { centro.qtdeMono, centro.qtdeColor });
            // An extension that holds a shorter stored one is its own application, whose quotas apply.
            var longo = new APLICATIVO { APLICATIVO_NOME = "App longo " + tag, APLICATIVO_EXTENSAO = "x" + tag + "z" };
            db.APLICATIVOes.Add(longo);
            db.SaveChanges();
            // The stored 'x<tag>' is a prefix of 'x<tag>z', yet the lookup is expected to return
            // the longer, exact match.
            Assert.Equal(longo.APLICATIVO_ID, new AplicativoBL().obterAplicativo("x" + tag + "z").APLICATIVO_ID);

            var idAna = cota.ObterListaCotaUsuario(projeto.PROJETO_ID).Single(c => c.USUARIO_BILHETAGEM_COTA_LOGIN == "ana" + tag).USUARIO_BILHETAGEM_COTA_ID;
            // Lowers ana's quota to 14, which equals what she has printed.
            Assert.True(cota.atualizarCotaUsuario(idAna, 14, 5));
            // At 14 of 14, the one-argument check reports the quota as exceeded.
            Assert.True(EmPtBr(() => cota.UltrapassouCotaUser(bilhetador.BILHETADOR_ID, "ana" + tag)));
            Assert.True(cota.apagarCotaUsuario(idAna));
            // A second delete of the same id returns false.
            Assert.False(cota.apagarCotaUsuario(idAna));
        }

        [Fact]
        public void CotaPorFila_ConfiguracaoEFilas()
        {
            var tag = JobDados.Tag();
            var projeto = JobDados.Projeto(tag);
            var filaA = JobDados.Fila(projeto, "A" + tag, "127.0.0.25", false);
            var filaB = JobDados.Fila(projeto, "B" + tag, "127.0.0.26", false);
            var cota = new CotaBL();
            // A configuration with a default of 500 is created, and the next line reads its id
            // back.
            Assert.True(cota.inserirCotaConfiguracao(projeto.PROJETO_ID, 500, false, true));
            var config = cota.obterListCotaConfiguracao(projeto.PROJETO_ID).Single();
            // Raised to 800. The next line fails because -1 names no configuration.
            Assert.True(cota.atualizarCotaConfiguracao(projeto.PROJETO_ID, 800, true, true, config.COTA_CONFIGURACAO_ID, 0));
            Assert.False(cota.atualizarCotaConfiguracao(projeto.PROJETO_ID, 800, true, true, -1, 0));
            // Queue A gets 100 mono and 10 colour pages with no accumulated value, and queue B
            // gets 200 and 20.
            Assert.True(cota.inserirCotaFila(config.COTA_CONFIGURACAO_ID, 100, 10, null, filaA.FILA_ID));
            Assert.True(cota.inserirCotaFila(config.COTA_CONFIGURACAO_ID, 200, 20, null, filaB.FILA_ID));
            // Looked up by the queue's id, not by the quota's id.
            var cotaB = cota.obterCotaFilaPorId(filaB.FILA_ID);
            // Queue B becomes 250 and 25 with 3 accumulated, and queue A's quota is then deleted
            // by its queue id.
            Assert.True(cota.atualizarCotaFila(config.COTA_CONFIGURACAO_ID, 250, 25, 3, filaB.FILA_ID, cotaB.COTA_FILA_ID));
            Assert.True(cota.apagarCotaFila(filaA.FILA_ID));

            Assert.Equal(800, cota.obterCotaConfiguracao(config.COTA_CONFIGURACAO_ID).COTA_CONFIGURACAO_QTDE_PADRAO);
            var restantes = cota.obterListCotaFila(config.COTA_CONFIGURACAO_ID);
            // Only queue B's quota is left, with its updated values.
            Assert.Equal(new[] { "250:25:3" }, restantes.Select(c => c.COTA_FILA_QTDE + ":" + c.COTA_FILA_QTDE_COLOR + ":" + c.COTA_FILA_ACUMULADO));
        }

        [Fact]
        public void Cadastros_DelegacaoCentroDeCustoEUsuario()
        {
            var tag = JobDados.Tag();
            var projeto = JobDados.Projeto(tag);
            var delegacao = new DelegacaoBL();
            // Both users delegate to caio, and bia is added before ana.
            Assert.True(delegacao.inserirDelegacao(projeto.PROJETO_ID, "bia" + tag, "caio" + tag));
            Assert.True(delegacao.inserirDelegacao(projeto.PROJETO_ID, "ana" + tag, "caio" + tag));
            var delegacoes = delegacao.obterListDelegacao(projeto.PROJETO_ID);
            // Listed by creator login, ana first, regardless of the insertion order.
            Assert.Equal(new[] { "ana" + tag, "bia" + tag }, delegacoes.Select(d => d.DELEGACAO_LOGIN_CRIADOR));
            // Deletes ana's delegation. The second delete of the same id fails, and bia's
            // delegation remains.
            Assert.True(delegacao.apagarDelegacao(delegacoes[0].DELEGACAO_ID));
            Assert.False(delegacao.apagarDelegacao(delegacoes[0].DELEGACAO_ID));
            Assert.Single(delegacao.obterListDelegacao(projeto.PROJETO_ID));

            var cc = new CentroCustoClienteBL();
            // The Matriz gets quotas of 100 and 10, and the Filial below it gets none.
            Assert.True(cc.inserirCentroCustoCliente("Matriz " + tag, projeto.PROJETO_ID, null, 100, 10));
            var matriz = cc.obterListCentroCustoCliente(projeto.PROJETO_ID).Single();
            Assert.True(cc.inserirCentroCustoCliente("Filial " + tag, projeto.PROJETO_ID, matriz.CENTRO_CUSTO_CLIENTE_ID, null, null));
            var filial = cc.obterListCentroCustoCliente(projeto.PROJETO_ID).Single(c => c.CENTRO_CUSTO_CLIENTE_PAI_ID == matriz.CENTRO_CUSTO_CLIENTE_ID);
            // Renames the Filial and sets 40, which reads back as its mono quota.
            Assert.True(cc.atualizarCentrCustoCliente(filial.CENTRO_CUSTO_CLIENTE_ID, "Filial Sul " + tag, matriz.CENTRO_CUSTO_CLIENTE_ID, 0, 40, null));
            // The update returns false because -1 names no cost centre.
            Assert.False(cc.atualizarCentrCustoCliente(-1, "x", null, 0, null, null));
            Assert.Equal(40, cc.obterCentroCustoCliente(filial.CENTRO_CUSTO_CLIENTE_ID).CENTRO_CUSTO_CLIENTE_COTA_MONO);

            var usuarios = new UsuarioBilhetagemBL();
            var ana = usuarios.inserirUsuarioBilhetagem("ana" + tag, "Ana", "A1", projeto.PROJETO_ID, matriz.CENTRO_CUSTO_CLIENTE_ID);
            // bia stays in the Matriz. ana is registered again below in upper case, and the test
            // expects that to find the same row.
            usuarios.inserirUsuarioBilhetagem("bia" + tag, "Bia", "B1", projeto.PROJETO_ID, matriz.CENTRO_CUSTO_CLIENTE_ID);
            // The same login again only moves the user to the given cost centre.
            Assert.Equal(ana.USUARIO_BILHETAGEM_ID, usuarios.inserirUsuarioBilhetagem("ANA" + tag, "Outra", "A2", projeto.PROJETO_ID, filial.CENTRO_CUSTO_CLIENTE_ID).USUARIO_BILHETAGEM_ID);
            // After ana moved, only bia is left in the Matriz.
            Assert.Equal(new[] { "bia" + tag }, usuarios.ObterUsuarioBilhetagem(matriz.CENTRO_CUSTO_CLIENTE_ID).Select(u => u.USUARIO_BILHEATEGM_LOGIN));
            // Looking up by login gives the cost centre ana moved to, under its new name.
            Assert.Equal("Filial Sul " + tag, cc.obterCentroCustoCliente("ana" + tag).CENTRO_CUSTO_CLIENTE_NOME);
            // Again with no cost centre: the user leaves the one it had.
            usuarios.inserirUsuarioBilhetagem("ana" + tag, "Ana", "A1", projeto.PROJETO_ID, null);
            // The user row keeps its id, and only CENTRO_CUSTO_CLIENTE_ID is cleared.
            Assert.Null(new LORNEVIKEntities().USUARIO_BILHETAGEM.Single(u => u.USUARIO_BILHETAGEM_ID == ana.USUARIO_BILHETAGEM_ID).CENTRO_CUSTO_CLIENTE_ID);
            // Stores card 'K<tag>' for ana, and reading it back by card gives her login.
            Assert.True(usuarios.gravarCartao("ana" + tag, "K" + tag));
            Assert.Equal("ana" + tag, usuarios.obterLoginCartao("K" + tag));
            // An unknown card gives an empty string, not null.
            Assert.Equal(string.Empty, usuarios.obterLoginCartao("nenhum" + tag));
        }
    }
}
