/*
 * Runs the logical-meter executable end to end under mono-service and checks what it does with
 * print jobs. Each test builds a Servico in its own temp folder, copies the built binaries into
 * it, rewrites the shipped config with the test's settings and the tests' connection string, and
 * starts the service with its event log written as files. The tests create printer folders before
 * starting the service, wait for "Iniciando monitoramento" in the log, and only then drop .job
 * files into the spool. Esperar polls until the log, a folder or the rows read by Registros show
 * the effect, and the asserts check that text and those rows. Dispose stops the process and
 * deletes the whole folder.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using VELDAFEN.BilhetagemLogica;
using WELMERA;
using Xunit;

namespace LORNEVIK.Tests
{
    /// <summary>
    /// G1-G3 of the logical meter: LORNEVIKLogico.exe run under mono-service with its shipped config (the
    /// tests' database and the settings of each test), a spool folder for the PrinterQueueWatch stand-in
    /// and its event log in files.
    /// </summary>
    public class LogicoTests
    {
        /// <summary>
        /// Owns one service run: the folder tree, the copied application and the started process,
        /// all released by Dispose.
        /// </summary>
        sealed class Servico : IDisposable
        {
            /// <summary>
            /// Pasta is the root, App holds the copied binaries and config, Trabalho is the
            /// process's working directory, Spool holds the printer folders, and Eventos receives
            /// the event-log files.
            /// </summary>
            public readonly string Pasta, App, Trabalho, Spool, Eventos;
            /// <summary>
            /// Stays null until Executar runs, so Dispose can tell whether there is a process to
            /// stop.
            /// </summary>
            Process processo;

            public Servico(string tag)
            {
                // The tag names the folder. File.Copy below does not overwrite, so the constructor
                // throws if a folder with the same tag still holds those files.
                Pasta = Path.Combine(Path.GetTempPath(), "lornevik-logico-" + tag);
                App = Path.Combine(Pasta, "app");
                Trabalho = Path.Combine(Pasta, "work");
                Spool = Path.Combine(Pasta, "spool");
                Eventos = Path.Combine(Pasta, "ev");
                foreach (var p in new[] { App, Trabalho, Spool, Eventos })
                    Directory.CreateDirectory(p);
                // Copies from the test output folder, where the service executable,
                // PrinterAgent.exe and every referenced dll are built.
                string bin = AppDomain.CurrentDomain.BaseDirectory;
                // The "LORNEVIKLogico.exe*" pattern matches the executable and its .exe.config,
                // which Configurar loads and rewrites.
                foreach (var f in Directory.GetFiles(bin, "*.dll").Concat(Directory.GetFiles(bin, "LORNEVIKLogico.exe*")).Concat(Directory.GetFiles(bin, "PrinterAgent.exe")))
                    File.Copy(f, Path.Combine(App, Path.GetFileName(f)));
            }

            public void Impressora(string nome, string porta)
            {
                Directory.CreateDirectory(Path.Combine(Spool, nome));
                // Each test passes the same address here as it gave JobDados.Fila for the queue it
                // created.
                File.WriteAllText(Path.Combine(Spool, nome, "printer.ini"), "port=" + porta + "\nserver=SERVIDOR\ncolour=true\nquality=600\n");
            }

            public void Job(string impressora, string nome, string user, string documento, int paginas, int copias, bool cor)
            {
                // The job file is named nome + ".job". The bool is written with bool.ToString, so
                // Job("HP", "1", "ana", "relatorio.pdf", 3, 2, true) writes pages=3, copies=2,
                // colour=True and machine=PC-ana.
                File.WriteAllText(Path.Combine(Spool, impressora, nome + ".job"),
                    "user=" + user + "\ndocument=" + documento + "\npages=" + paginas + "\ncopies=" + copias + "\ncolour=" + cor + "\nduplex=false\nmachine=PC-" + user + "\n");
            }

            public void Iniciar(params string[] ajustes)
            {
                // The config has to be written before the process starts, because the service
                // reads its settings at startup.
                Configurar(ajustes);
                // --no-daemon keeps mono-service in the foreground, so the started process is the
                // service itself. The lock file and the working directory both sit in Trabalho.
                Executar("mono-service", "--no-daemon -l:" + Path.Combine(Trabalho, "svc.lock") + " -d:" + Trabalho + " " + Path.Combine(App, "LORNEVIKLogico.exe"));
            }

            // The shipped settings, the tests' database and the given settings.
            public void Configurar(params string[] ajustes)
            {
                string arquivo = Path.Combine(App, "LORNEVIKLogico.exe.config");
                var config = XDocument.Load(arquivo);
                // The caller's settings are applied first and the spool folder and debug flag
                // last, so either one passed by a caller is overwritten.
                var ajustesDoTeste = ajustes.Concat(new[] { "PastaSpool=" + Spool, "debug=true" });
                foreach (var a in ajustesDoTeste)
                {
                    // The string is split at the first '=' only, so a value may contain further
                    // '=' characters. "Intervalo=1" gives key "Intervalo" and value "1".
                    var kv = a.Split(new[] { '=' }, 2);
                    // Single requires the key to appear exactly once in the shipped appSettings,
                    // so an unknown key throws. A setting without '=' leaves kv with one element
                    // and fails on kv[1].
                    config.Root.Element("appSettings").Elements("add").Single(e => (string)e.Attribute("key") == kv[0]).SetAttributeValue("value", kv[1]);
                }
                // Taken from the test assembly's own config, so the service writes to the same
                // database that Registros and the BL calls read.
                string conexao = ConfigurationManager.ConnectionStrings["LORNEVIKEntities"].ConnectionString;
                // Only the first add element under connectionStrings is rewritten.
                config.Root.Element("connectionStrings").Element("add").SetAttributeValue("connectionString", conexao);
                config.Save(arquivo);
            }

            public void Executar(string programa, string argumentos)
            {
                // UseShellExecute must be false for EnvironmentVariables to be passed to the
                // child.
                var info = new ProcessStartInfo(programa, argumentos) { UseShellExecute = false, WorkingDirectory = Trabalho };
                // MONO_EVENTLOG_TYPE set to "local:" plus a path makes Mono's EventLog store
                // entries as files under Eventos, where Log reads them.
                info.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + Eventos;
                processo = Process.Start(info);
            }

            public string Log()
            {
                string pasta = Path.Combine(Eventos, "Application");
                // Until the service writes its first entry the folder is missing and Log returns
                // "", so Contains checks inside Esperar simply stay false.
                if (!Directory.Exists(pasta))
                    return "";
                // Files are ordered by their numeric name, so "10.log" comes after "9.log", where
                // a string sort would put it before. Only the lines after the first six of each
                // file are kept, and that is the text the asserts search. A .log file with a
                // non-numeric name would make int.Parse throw.
                return string.Join("\n", Directory.GetFiles(pasta, "*.log").OrderBy(f => int.Parse(Path.GetFileNameWithoutExtension(f)))
                                                  .Select(f => string.Join("\n", File.ReadAllLines(f).Skip(6))));
            }

            public static void Esperar(Func<bool> condicao, int segundos)
            {
                var limite = DateTime.Now.AddSeconds(segundos);
                // The condition is evaluated every 500 ms until it holds or the deadline passes.
                // On a timeout the method returns without error, so the assert that follows is
                // what fails. The condition may have side effects (see the deletion case below).
                while (!condicao() && DateTime.Now < limite)
                    Thread.Sleep(500);
            }

            public void Dispose()
            {
                // Only a process that was started and is still running is stopped. Dispose still
                // deletes the folder when the start never happened.
                if (processo != null && !processo.HasExited)
                {
                    // SIGTERM is sent through the kill command so mono-service can stop the
                    // service in order. This WaitForExit waits only for the kill command itself.
                    Process.Start("kill", "-TERM " + processo.Id).WaitForExit();
                    // The service gets 20 seconds to exit before it is killed outright.
                    if (!processo.WaitForExit(20000))
                        processo.Kill();
                }
                // Recursive delete of the whole run, including the copied binaries and the event
                // log.
                Directory.Delete(Pasta, true);
            }
        }

        /// <summary>
        /// Renders each row of the project as "login:document:document pages:printed pages:print
        /// type id". The one-page, one-copy job of the virtual-queue test reads
        /// "carla&lt;tag&gt;:oficio.pdf:1:1:1". A new context is used on each call, so rows the
        /// service commits later are seen.
        /// </summary>
        static string[] Registros(int idProjeto)
        {
            return new LORNEVIKEntities().BILHETAGEM_LOGICA.Where(b => b.PROJETO_ID == idProjeto)
                .Select(b => b.USUARIO_BILHETAGEM.USUARIO_BILHEATEGM_LOGIN + ":" + b.BILHETAGEM_LOGICA_DOCUMENTO + ":" + b.BILHETAGEM_LOGICA_PAGINAS_DOCUMENTO + ":" + b.BILHETAGEM_LOGICA_PAGINAS_IMPRESSA + ":" + b.TIPO_IMPRESSAO_ID)
                .ToArray();
        }

        // Every printer of the spooler is added to the monitor at start.
        [Fact]
        public void Inicio_MonitoraTodasAsImpressoras()
        {
            using (var servico = new Servico(JobDados.Tag()))
            {
                servico.Impressora("HP Sala 1", "127.0.0.72");
                servico.Impressora("Colorida ES8473 MFP(PCL6)", "127.0.0.73");
                servico.Iniciar();
                Servico.Esperar(() => servico.Log().Contains("Iniciando monitoramento"), 20);

                // The printers are listed in alphabetical order, each followed by "\n", even
                // though "HP Sala 1" was created first.
                Assert.Contains("Iniciando monitoramento das seguintes impressoras: \nColorida ES8473 MFP(PCL6)\nHP Sala 1\n", servico.Log());
            }
        }

        // With BDLocal: the job dropped in the spool becomes a row with its user, document, pages (times copies) and colour.
        [Fact]
        public void Job_RegistradoNoBanco()
        {
            var tag = JobDados.Tag();
            var projeto = JobDados.Projeto(tag);
            JobDados.Fila(projeto, tag, "127.0.0.71", true);
            var bilhetador = JobDados.Bilhetador(projeto);
            using (var servico = new Servico(tag))
            {
                servico.Impressora("HP", "127.0.0.71");
                servico.Iniciar("idBilhetador=" + bilhetador.BILHETADOR_ID, "BDLocal=true");
                Servico.Esperar(() => servico.Log().Contains("Iniciando monitoramento"), 20);
                servico.Job("HP", "1", "ana" + tag, "relatorio.pdf", 3, 2, true);
                // Polls the database for up to 40 seconds for the first row.
                Servico.Esperar(() => Registros(projeto.PROJETO_ID).Length > 0, 40);

                // 3 pages times 2 copies gives the 6 printed pages. The last field holds the type
                // id the service stored for this colour job.
                Assert.Equal(new[] { "ana" + tag + ":relatorio.pdf:3:6:3" }, Registros(projeto.PROJETO_ID));

                // A job deleted while it spools never prints: the meter stops waiting for it and goes on.
                string arquivo = Path.Combine(servico.Spool, "HP", "2.job");
                servico.Job("HP", "2", "bia" + tag, "rascunho.pdf", 2, 1, false);
                // Each poll touches the job file's write time, so the file looks freshly written,
                // and then checks whether "Sem cota!" occurs at least twice in the log: splitting
                // on it yields more than two parts.
                Servico.Esperar(() => { File.SetLastWriteTime(arquivo, DateTime.Now); return servico.Log().Split(new[] { "Sem cota!" }, StringSplitOptions.None).Length > 2; }, 40);
                // Deleting the file while the service waits on it is the case under test.
                File.Delete(arquivo);
                Servico.Esperar(() => Registros(projeto.PROJETO_ID).Length > 1, 40);
                // Document "rascunho.pdf", 2 pages times 1 copy gives 2 printed pages.
                Assert.Contains("bia" + tag + ":rascunho.pdf:2:2:1", Registros(projeto.PROJETO_ID));
            }
        }

        // Without BDLocal: the job goes to an XML file under "arquivos", which importarArquivo then stores
        // with the document's pages, as the database path does.
        [Fact]
        public void Job_GravadoEmArquivoEImportado()
        {
            var tag = JobDados.Tag();
            var projeto = JobDados.Projeto(tag);
            JobDados.Fila(projeto, tag, "127.0.0.74", false);
            var bilhetador = JobDados.Bilhetador(projeto);
            using (var servico = new Servico(tag))
            {
                servico.Impressora("HP", "127.0.0.74");
                servico.Iniciar("idBilhetador=" + bilhetador.BILHETADOR_ID, "BDLocal=false");
                Servico.Esperar(() => servico.Log().Contains("Iniciando monitoramento"), 20);
                servico.Job("HP", "1", "bia" + tag, "planilha.xlsx", 4, 2, false);
                // The XML is looked for in "arquivos" under the copied application folder, not
                // under the working directory.
                string arquivos = Path.Combine(servico.App, "arquivos");
                Servico.Esperar(() => Directory.Exists(arquivos) && Directory.GetFiles(arquivos, "*.xml").Length > 0, 40);

                // Single requires exactly one XML file. The import runs in the test process
                // against the same database.
                Assert.True(new BilhetagemLogicaBL().importarArquivo(XDocument.Load(Directory.GetFiles(arquivos, "*.xml").Single())));
                // 4 pages times 2 copies gives 8 printed pages.
                Assert.Equal(new[] { "bia" + tag + ":planilha.xlsx:4:8:1" }, Registros(projeto.PROJETO_ID));
            }
        }

        // With quotas: the user over quota (pages times copies) is refused and not registered, the one within quota is.
        // The printer (SNMP agent) answers with the queue's serial.
        [Fact]
        public void Job_CotaDoUsuarioDecide()
        {
            var tag = JobDados.Tag();
            var projeto = JobDados.Projeto(tag);
            var fila = JobDados.Fila(projeto, tag, "127.0.0.75", false);
            var bilhetador = JobDados.Bilhetador(projeto);
            // User quotas: 5 pages for ana and 100 for bia.
            Assert.True(new CotaBL().inserirCotaUsuario(projeto.PROJETO_ID, "ana" + tag, 5, null));
            Assert.True(new CotaBL().inserirCotaUsuario(projeto.PROJETO_ID, "bia" + tag, 100, null));
            // At most 10 pages a job on the queue.
            Assert.True(new CotaBL().inserirCotaConfiguracao(projeto.PROJETO_ID, 10, false, false));
            // Attaches a queue quota to the configuration just inserted. Single requires the
            // project to have exactly that one configuration.
            Assert.True(new CotaBL().inserirCotaFila(new CotaBL().obterListCotaConfiguracao(projeto.PROJETO_ID).Single().COTA_CONFIGURACAO_ID, 10, 10, null, fila.FILA_ID));
            using (var servico = new Servico(tag))
            {
                servico.Impressora("HP", "127.0.0.75");
                string dados = Path.Combine(servico.Pasta, "agente.txt");
                // The agent serves the values listed in this file, one "identifier type value"
                // entry per line. The serial entry carries the tag, so it belongs to this run.
                File.WriteAllText(dados, "1.3.6.1.2.1.1.1.0 string Lexmark MS610dn\n1.3.6.1.2.1.43.5.1.1.17.1 string S" + tag + "\n1.3.6.1.2.1.43.10.2.1.4.1.1 counter 1000\n");
                // The agent listens on the queue's address at port 161. It is stopped in finally,
                // so the socket is released even when an assert fails.
                var agente = new PrinterAgent.Agent("127.0.0.75", 161, dados);
                agente.Start();
                try
                {
                    servico.Iniciar("idBilhetador=" + bilhetador.BILHETADOR_ID, "BDLocal=true", "cotaUser=true", "EnderecoOkidata=http://127.0.0.1:9");
                    Servico.Esperar(() => servico.Log().Contains("Iniciando monitoramento"), 20);
                    // 3 pages times 2 copies gives 6, over ana's quota of 5, so the job is
                    // refused.
                    servico.Job("HP", "1", "ana" + tag, "contrato.pdf", 3, 2, false);
                    Servico.Esperar(() => servico.Log().Contains("Cota do usuário ultrapassada"), 40);
                    // 5 pages times 1 copy gives 5, within bia's 100 and within the queue's 10, so
                    // this is the only row expected.
                    servico.Job("HP", "2", "bia" + tag, "memorando.doc", 5, 1, false);
                    Servico.Esperar(() => Registros(projeto.PROJETO_ID).Length > 0, 40);
                    // Within the user's quota but over the queue's: refused as well.
                    servico.Job("HP", "3", "bia" + tag, "manual.doc", 12, 1, false);
                    // 12 pages stays within bia's 100 but goes over the queue's 10.
                    Servico.Esperar(() => servico.Log().Contains("Cota da fila ultrapassada"), 40);

                    Assert.Contains("Ultrapassou a cota!Cota do usuário ultrapassada", servico.Log());
                    Assert.Contains("Ultrapassou a cota!Cota da fila ultrapassada", servico.Log());
                    // Only the memorando job is stored. Neither refused job produced a row.
                    Assert.Equal(new[] { "bia" + tag + ":memorando.doc:5:5:1" }, Registros(projeto.PROJETO_ID));
                }
                finally { agente.Stop(); }
            }
        }

        // Virtual-queue mode. A job the redirect robot sends gets back the user of its entry in the redirect
        // folder. The housekeeping pass (first tick after one minute): the WMI part fails and is logged;
        // the "<jobId>.del" markers are still swept (cancel tried, marker removed), other files stay.
        [Fact]
        public void FilaVirtual_JobDoRoboETemporizadorVarreMarcadores()
        {
            var tag = JobDados.Tag();
            var projeto = JobDados.Projeto(tag);
            JobDados.Fila(projeto, tag, "127.0.0.76", false);
            var bilhetador = JobDados.Bilhetador(projeto);
            using (var servico = new Servico(tag))
            {
                // "apagar" is passed as CaminhoApagar. "Redir" is created inside the service's
                // working directory.
                string apagar = Path.Combine(servico.Pasta, "apagar"), redir = Path.Combine(servico.Trabalho, "Redir");
                Directory.CreateDirectory(apagar);
                Directory.CreateDirectory(redir);
                File.WriteAllText(Path.Combine(apagar, "123.del"), "");
                File.WriteAllText(Path.Combine(apagar, "nota.txt"), "");
                // The entry file is named after the queue's address plus "_1.xml". It pairs the
                // document "oficio.pdf" with the user "carla" + tag.
                File.WriteAllText(Path.Combine(redir, "127.0.0.76_1.xml"), new XElement("Jobs", new XElement("JobRedirecionado", new XElement("dt", DateTime.Now.ToString()),
                    new XElement("Document", "oficio.pdf"), new XElement("IDOriginal", 40000), new XElement("user", "carla" + tag))).ToString());
                servico.Impressora("HP", "127.0.0.76");
                servico.Iniciar("FilaVirtual=true", "Intervalo=1", "CaminhoApagar=" + apagar, "idBilhetador=" + bilhetador.BILHETADOR_ID, "BDLocal=true");
                Servico.Esperar(() => servico.Log().Contains("Iniciando monitoramento"), 20);
                // The job arrives as "URedirect", and the stored row must carry carla's login
                // instead.
                servico.Job("HP", "1", "URedirect", "oficio.pdf", 1, 1, false);
                Servico.Esperar(() => Registros(projeto.PROJETO_ID).Length > 0, 40);
                Assert.Equal(new[] { "carla" + tag + ":oficio.pdf:1:1:1" }, Registros(projeto.PROJETO_ID));

                // 90 seconds covers the first timer tick, which comes after one minute.
                Servico.Esperar(() => !File.Exists(Path.Combine(apagar, "123.del")), 90);

                // Only the ".del" marker is removed. "nota.txt" stays.
                Assert.Equal(new[] { "nota.txt" }, Directory.GetFiles(apagar).Select(Path.GetFileName));
                string log = servico.Log();
                Assert.Contains("Erro ao apagar jobs antigos: The method or operation is not implemented.", log);
                Assert.Contains("Cancelando job: 123", log);
                Assert.Contains("Não foi possivel cancelar o job", log);
            }
        }
    }
}
