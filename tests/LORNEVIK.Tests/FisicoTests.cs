/*
 * Runs the built meter program end to end on this machine. A shared fixture seeds a meter with
 * three printer queues into the database, starts SNMP agents for two of the addresses, and
 * launches the PortalService process on a free loopback port. The tests then point copies of the
 * meter's config at that port. One test starts the meter as a mono-service daemon and polls the
 * portal folder for the XML and log it sends; another runs the parameter fetch and scan inside a
 * separate AppDomain; the last two drive the installer dialog under a virtual X display.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using PrinterAgent;
using VELDAFEN.Bilhetador.Monitorar;
using WELMERA;
using Xunit;

namespace LORNEVIK.Tests
{
    /// <summary>
    /// xUnit runs this collection with parallelization disabled, so the working-folder change in
    /// one test cannot disturb another test running at the same time.
    /// </summary>
    [CollectionDefinition("Fisico", DisableParallelization = true)]
    public class FisicoColecao { }

    /// <summary>
    /// LORNEVIKFisico (the physical meter) as it runs: a meter in the database with two printers at
    /// SNMP agents (127.0.0.71 and .72) and one address where nothing answers (.73), the portal
    /// stand-in (stubs/PortalService) serving them through the library. The tests of this class run
    /// alone (AjustaParametrosDoPortalEVarreClasseD changes the working folder).
    /// </summary>
    [Collection("Fisico")]
    public class FisicoTests : IClassFixture<FisicoTests.Ambiente>
    {
        /// <summary>
        /// Class fixture built once before the first test and disposed after the last. The database
        /// rows, agents and PortalService process are shared by all four tests, and every name it
        /// writes carries Tag so repeated runs do not collide with rows left by earlier runs.
        /// </summary>
        public class Ambiente : IDisposable
        {
            /// <summary>
            /// Per-run temporary folder holding the agent data files, service and installer copies
            /// and the portal's working folder; Dispose deletes it recursively.
            /// </summary>
            public readonly string Pasta = Path.Combine(Path.GetTempPath(), "fisico-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            /// <summary>
            /// Eight upper-case hex characters appended to every seeded name, serial and login.
            /// </summary>
            public readonly string Tag = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
            public int IdBilhetador;
            public int Porta;
            readonly Agent[] agentes = new Agent[2];
            readonly Process portal;

            public Ambiente()
            {
                Directory.CreateDirectory(Path.Combine(Pasta, "portal"));
                // One timestamp is used for every creation, install and contract date.
                var agora = DateTime.Now;
                var equipamento = new EQUIPAMENTO { EQUIPAMENTO_DESCRICAO = "Equip " + Tag, EQUIPAMENTO_ATIVO = true, EQUIPAMENTO_DATA_CADASTRO = agora, EQUIPAMENTO_A3 = false };
                // The model's counter and toner OIDs are the ones the agents answer below, so
                // reading the counter OID of printer i yields Contador(i).
                equipamento.EQUIPAMENTO_TIPO_CONTADOR_OID.Add(new EQUIPAMENTO_TIPO_CONTADOR_OID { TIPO_CONTADOR_ID = 1, EQUIPAMENTO_TIPO_CONTADOR_OID_ENDERECO = ".1.3.6.1.2.1.43.10.2.1.4.1.1", EQUIPAMENTO_TIPO_CONTADOR_OID_ENDERECO_HTML = "", EQUIPAMENTO_TIPO_CONTADOR_OID_TIPO_BUSCA = 0 });
                equipamento.EQUIPAMENTO_CONSUMIVEL_OID.Add(new EQUIPAMENTO_CONSUMIVEL_OID
                {
                    CONSUMIVEL = new CONSUMIVEL { CONSUMIVEL_DESCRICAO = "Toner " + Tag, TIPO_CONSUMIVEL_ID = 1, TIPO_TONER_ID = 1 },
                    EQUIPAMENTO_CONSUMIVEL_OID_DESCRICAO = ".1.3.6.1.2.1.43.11.1.1.6.1.1", EQUIPAMENTO_CONSUMIVEL_OID_MAX = ".1.3.6.1.2.1.43.11.1.1.8.1.1",
                    EQUIPAMENTO_CONSUMIVEL_OID_LEVEL = ".1.3.6.1.2.1.43.11.1.1.9.1.1", EQUIPAMENTO_CONSUMIVEL_OID_HTML = "", EQUIPAMENTO_CONSUMIVEL_OID_TIPO_BUSCA = 0
                });
                var cidade = new CIDADE { CIDADE_NOME = "Cidade " + Tag, ESTADO = new ESTADO { ESTADO_NOME = "Estado " + Tag, PAIS = new PAIS { PAIS_DESCRICACAO = "Pais " + Tag } } };
                var projeto = new PROJETO
                {
                    PROJETO_NOME = "Projeto " + Tag, PROJETO_ATIVO = true, PROJETO_DATA_CADASTRO = agora,
                    CLIENTE = new CLIENTE { CLIENTE_NOME = "Cliente " + Tag, CLIENTE_ATIVO = true, CLIENTE_DATA_CADASTRO = agora, CIDADE = cidade }
                };
                // The local carries the meter. TEMPO_ENVIO 7, ENVIAR_LOG true and
                // MONITORAR_IMPRESSORA false are the values the scan test expects
                // AjustarParametros to write as Intervalo, EnviarLog and MonitorarImpressora.
                var local = new LOCAL
                {
                    LOCAL_NOME = "Local " + Tag, LOCAL_ATIVO = true, LOCAL_DATA_CADASTRO = agora, CIDADE = cidade,
                    AGRUPAMENTO = new AGRUPAMENTO { AGRUPAMENTO_DESCRICAO = "Agrup " + Tag, AGRUPAMENTO_ATIVO = true, AGRUPAMENTO_DATA_CADASTRO = agora, PROJETO = projeto },
                    // Timer 2 writes these settings; the scan of the machine's network stays off.
                    BILHETADOR = new BILHETADOR { BILHETADOR_DESCRICAO = "Bilhetador " + Tag, BILHETADOR_TEMPO_ENVIO = 7, BILHETADOR_MONITORAR_IMPRESSORA = false, BILHETADOR_ENVIAR_LOG = true, BILHETADOR_CAPTURAR_HTML = false }
                };
                var tipo = new TIPO_EQUIPAMENTO
                {
                    TIPO_EQUIPAMENTO_NOME = "Tipo " + Tag, TIPO_EQUIPAMENTO_DATA_CADASTRO = agora, TIPO_EQUIPAMENTO_QTDE_CONTRATADA = 3, EQUIPAMENTO = equipamento,
                    CONTRATO = new CONTRATO
                    {
                        CONTRATO_NUMERO = Tag, CONTRATO_ATIVO = true, CONTRATO_DATA_CADASTRO = agora, CONTRATO_INICIO = agora, CONTRATO_FIM = agora.AddYears(1),
                        TIPO_CONTRATO_ID = 1, PROJETO = projeto, USUARIO = new USUARIO { USUARIO_LOGIN = "u" + Tag, USUARIO_NOME = "Usuario " + Tag }
                    }
                };
                using (var ctx = new LORNEVIKEntities())
                {
                    // One queue per address .71, .72 and .73, all on the same local, type and
                    // model. ToList forces the lazy Select, so every FILA is added to the context
                    // before the save.
                    var filas = new[] { 71, 72, 73 }.Select(n => ctx.FILA.Add(new FILA
                    {
                        FILA_NOME = "Fila " + Tag + n, FILA_ATIVO = true, FILA_DATA_CADASTRO = agora, FILA_DATA_INSTALACAO = agora, LOCAL = local, TIPO_EQUIPAMENTO = tipo,
                        IMPRESSORA = new IMPRESSORA
                        {
                            IMPRESSORA_IP = "127.0.0." + n, IMPRESSORA_REDE = true, IMPRESSORA_ATIVA = true, IMPRESSORA_DATA_CADASTRO = agora, IMPRESSORA_DATA_INSTALACAO = agora,
                            INVENTARIO = new INVENTARIO { INVENTARIO_SERIAL = "INV" + Tag + n, INVENTARIO_DATA_CADASTRO = agora, INVENTARIO_EM_USO = true, EQUIPAMENTO = equipamento }
                        }
                    })).ToList();
                    // The first save assigns the FILA_ID values. Only then can each printer's
                    // FILA_ID be copied from its queue, and the second save stores that
                    // back-reference.
                    ctx.SaveChanges();
                    foreach (var fila in filas)
                        fila.IMPRESSORA.FILA_ID = fila.FILA_ID;
                    ctx.SaveChanges();
                    // The meter's generated id is only available after the save.
                    IdBilhetador = local.BILHETADOR.BILHETADOR_ID;
                }

                // Only .71 and .72 get agents. The .73 queue has no responder, and the tests check
                // that it is left out of the results.
                for (int i = 0; i < 2; i++)
                {
                    string dados = Path.Combine(Pasta, "agente" + (71 + i) + ".txt");
                    // Each line holds an OID, a type and a value. The level answers 5000 or 10000
                    // against a maximum of 20000, which the service test expects to reach the XML
                    // as toner status 25 and 50.
                    File.WriteAllLines(dados, new[]
                    {
                        "1.3.6.1.2.1.1.1.0 string Lexmark MS610dn",
                        "1.3.6.1.2.1.43.5.1.1.17.1 string " + Serial(i),
                        "1.3.6.1.2.1.43.10.2.1.4.1.1 counter " + Contador(i),
                        "1.3.6.1.2.1.43.11.1.1.6.1.1 string Black Toner Cartridge",
                        "1.3.6.1.2.1.43.11.1.1.8.1.1 integer 20000",
                        "1.3.6.1.2.1.43.11.1.1.9.1.1 integer " + (5000 * (i + 1))
                    });
                    // Each agent listens on port 161 of its own loopback address and serves the
                    // file written above.
                    agentes[i] = new Agent("127.0.0." + (71 + i), 161, dados);
                    agentes[i].Start();
                }

                // Binding port 0 lets the OS pick a free port. The listener is stopped at once so
                // that PortalService can bind the same number, which is passed to it as its
                // argument.
                var livre = new TcpListener(IPAddress.Loopback, 0);
                livre.Start();
                Porta = ((IPEndPoint)livre.LocalEndpoint).Port;
                livre.Stop();
                // The portal subfolder is the working directory. Arquivos and the service test's
                // log path both look inside this folder.
                portal = Process.Start(new ProcessStartInfo("mono", "\"" + Exe("stubs/PortalService", "PortalService.exe") + "\" " + Porta)
                {
                    WorkingDirectory = Path.Combine(Pasta, "portal"), UseShellExecute = false, RedirectStandardOutput = true
                });
                // Blocks until the process prints its first line, which must announce that it is
                // serving, so no test starts before the portal is up.
                string linha = portal.StandardOutput.ReadLine();
                Assert.StartsWith("PortalService: serving", linha);
                // The rest of the output is drained on a background thread. With
                // RedirectStandardOutput and no reader, a full pipe could stall the process.
                new Thread(() => portal.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();
            }

            /// <summary>
            /// For i = 0 this gives serial SN&lt;Tag&gt;71 and counter 40000 + 1111 = 41111; for i
            /// = 1 it gives SN&lt;Tag&gt;72 and 42222.
            /// </summary>
            public string Serial(int i) { return "SN" + Tag + (71 + i); }
            public int Contador(int i) { return 40000 + 1111 * (i + 1); }
            public string Arquivos { get { return Path.Combine(Pasta, "portal", "arquivos"); } }

            /// <summary>A copy of the meter's config with the portal stand-in's address and this meter.</summary>
            public void EscreverConfig(string arquivo, params string[] chavesValores)
            {
                // Each call starts again from the built meter config, so earlier copies never leak
                // into a later one.
                var doc = XDocument.Load(Exe("LORNEVIKFisico", "LORNEVIKFisico.exe.config"));
                // Keys and values alternate. Endereco and BilhetadorId come first, so every copy
                // targets this fixture's port and meter; the caller's pairs follow and are applied
                // after them.
                var valores = new[] { "Endereco", "127.0.0.1:" + Porta, "BilhetadorId", IdBilhetador.ToString() }.Concat(chavesValores).ToArray();
                for (int i = 0; i < valores.Length; i += 2)
                    doc.Root.Element("appSettings").Elements("add").Single(e => (string)e.Attribute("key") == valores[i]).SetAttributeValue("value", valores[i + 1]);
                doc.Save(arquivo);
            }

            public void Dispose()
            {
                // The PortalService process and the agents are stopped before their folder is
                // deleted.
                portal.Kill();
                portal.WaitForExit();
                foreach (var a in agentes)
                    a.Stop();
                Directory.Delete(Pasta, true);
            }
        }

        /// <summary>A program's file in its project's output (the same configuration as this test's).</summary>
        public static string Exe(string projeto, string arquivo)
        {
            // BaseDirectory ends in a separator; trimming it lets the DirectoryInfo start at the
            // output folder itself.
            var bin = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/'));
            // From tests/LORNEVIK.Tests/bin/<config>/<target>, five Parent steps reach the folder
            // holding tests. The result reuses the last two folder names, e.g.
            // ("stubs/PortalService", "PortalService.exe") gives
            // <root>/stubs/PortalService/bin/<config>/<target>/PortalService.exe.
            string raiz = bin.Parent.Parent.Parent.Parent.Parent.FullName;
            return Path.Combine(raiz, projeto, "bin", bin.Parent.Name, bin.Name, arquivo);
        }

        /// <summary>
        /// Starts a program with at most one extra environment variable and waits up to 120000 ms.
        /// The test fails if the program is still running after that; otherwise the method returns
        /// its exit code.
        /// </summary>
        static int Executar(string programa, string argumentos, string pasta, string variavel = null, string valor = null)
        {
            var info = new ProcessStartInfo(programa, argumentos) { WorkingDirectory = pasta, UseShellExecute = false };
            if (variavel != null)
                info.EnvironmentVariables[variavel] = valor;
            using (var p = Process.Start(info))
            {
                Assert.True(p.WaitForExit(120000), programa + " did not end");
                return p.ExitCode;
            }
        }

        static void CopiarPasta(string de, string para)
        {
            foreach (string arquivo in Directory.GetFiles(de, "*", SearchOption.AllDirectories))
            {
                // Stripping the source folder plus one separator gives the relative path, so
                // de/x/y.dll lands at para/x/y.dll. File.Copy throws if the target already exists.
                string destino = Path.Combine(para, arquivo.Substring(de.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(destino));
                File.Copy(arquivo, destino);
            }
        }

        readonly Ambiente amb;
        /// <summary>
        /// xUnit passes in the single shared fixture instance.
        /// </summary>
        public FisicoTests(Ambiente amb) { this.amb = amb; }

        [Fact]
        public void CicloDoServicoLeAsImpressorasEnviaArquivoELog()
        {
            string svc = Path.Combine(amb.Pasta, "svc");
            // The whole output folder is copied, so the daemon runs with its own config that can
            // be rewritten freely.
            CopiarPasta(Path.GetDirectoryName(Exe("LORNEVIKFisico", "LORNEVIKFisico.exe")), svc);
            amb.EscreverConfig(Path.Combine(svc, "LORNEVIKFisico.exe.config"), "Intervalo", "1", "EnviarLog", "true", "MonitorarImpressora", "false");
            Directory.CreateDirectory(Path.Combine(svc, "work"));
            // mono-service writes the daemon's process id into this lock file, and the finally
            // block reads it to stop the daemon.
            string trava = Path.Combine(svc, "svc.lock");
            // On Unix the backslashes are not separators, so the Windows-style string becomes one
            // file name inside the portal folder; the test waits for that file as this meter's log
            // on the portal side.
            string logServidor = Path.Combine(amb.Pasta, "portal", @"C:\DradaNix\LOG\" + amb.IdBilhetador + "_LOG.txt");

            // mono-service detaches and is expected to return 0 at once. MONO_EVENTLOG_TYPE sends
            // event-log writes to a folder inside the copy.
            Assert.Equal(0, Executar("mono-service", "-l:" + trava + " -d:" + Path.Combine(svc, "work") + " " + Path.Combine(svc, "LORNEVIKFisico.exe"), svc,
                "MONO_EVENTLOG_TYPE", "local:" + Path.Combine(svc, "evlog")));
            XElement arquivo = null;
            try
            {
                // One cycle: at the latest one interval (a minute) after the start.
                for (int s = 0; s < 100 && (arquivo == null || !File.Exists(logServidor)); s++)
                {
                    Thread.Sleep(1000);
                    // The files folder may not exist before the first upload. Among the XML files
                    // there, only one whose root is BilhetagemFisica counts.
                    arquivo = Directory.Exists(amb.Arquivos) ? Directory.GetFiles(amb.Arquivos, "*.xml").Select(f => XElement.Load(f)).FirstOrDefault(x => x.Name == "BilhetagemFisica") : null;
                }
            }
            finally
            {
                // SIGTERM is sent even when the wait failed. The loop then waits up to 10 s (20 ×
                // 500 ms) for the lock file to vanish before the asserts and the fixture's folder
                // deletion run.
                if (File.Exists(trava))
                    Executar("kill", "-TERM " + File.ReadAllText(trava).Trim(), svc);
                for (int s = 0; s < 20 && File.Exists(trava); s++)
                    Thread.Sleep(500);
            }

            Assert.NotNull(arquivo);
            var impressoras = arquivo.Element("Impressoras").Elements("Impressora").ToList();
            // The silent .73 address must not appear in the data.
            Assert.Equal(new[] { "127.0.0.71", "127.0.0.72" }, impressoras.Select(i => (string)i.Element("IP")).OrderBy(ip => ip));
            for (int i = 0; i < 2; i++)
            {
                // Printers are matched by serial. For i = 0 the test expects counter 41111 and
                // status 25 (5000 of 20000); for i = 1 it expects 42222 and 50.
                var imp = impressoras.Single(x => (string)x.Element("Serial") == amb.Serial(i));
                Assert.Equal(amb.Contador(i), (int)imp.Element("Contadores").Element("Contador").Element("Posicao"));
                Assert.Equal(25 * (i + 1), (int)imp.Element("Toners").Element("Toner").Element("Status"));
            }
            Assert.Contains("Serial: " + amb.Serial(1), File.ReadAllText(logServidor));
        }

        /// <summary>
        /// The method is static and captures nothing, so DoCallBack can run it in the other domain
        /// without marshalling an instance. AjustarParametros rewrites that domain's config file,
        /// and VarreClasseD is given the three-octet prefix whose results are checked below.
        /// </summary>
        static void AjustarEVarrer()
        {
            new MonitoramentoBL().AjustarParametros();
            string resultado;
            new MonitoramentoBL().VarreClasseD("127.0.0", out resultado);
        }

        [Fact]
        public void AjustaParametrosDoPortalEVarreClasseD()
        {
            // As timer 2 does it, in a domain whose config file is the meter's (AjustarParametros
            // writes into it); the scan's local file lands under the working folder.
            string pasta = Path.Combine(amb.Pasta, "f2");
            Directory.CreateDirectory(pasta);
            string config = Path.Combine(pasta, "LORNEVIKFisico.exe.config");
            // Intervalo 1 and IntervaloMonitor 5 are written first so the asserts can show the
            // portal's values replaced them.
            amb.EscreverConfig(config, "Intervalo", "1", "EnviarLog", "false", "IntervaloMonitor", "5");
            // The new domain gets the copied config as its ConfigurationFile, so the meter's code
            // reads and writes that copy instead of the test runner's config; ApplicationBase
            // stays the test output folder.
            var dominio = AppDomain.CreateDomain("fisico", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            string atual = Environment.CurrentDirectory;
            // Environment.CurrentDirectory is process-wide, which is why the collection disables
            // parallelism. It is restored before the domain is unloaded.
            Environment.CurrentDirectory = pasta;
            try
            {
                dominio.DoCallBack(AjustarEVarrer);
            }
            finally
            {
                Environment.CurrentDirectory = atual;
                AppDomain.Unload(dominio);
            }

            var gravado = XDocument.Load(config).Root.Element("appSettings").Elements("add").ToDictionary(e => (string)e.Attribute("key"), e => (string)e.Attribute("value"));
            // 7, True and False come from the meter row (TEMPO_ENVIO, ENVIAR_LOG,
            // MONITORAR_IMPRESSORA). 2 is the monitor time reported when the row leaves it unset,
            // as the Bilhetador test in ImpressoraJobTests also expects.
            Assert.Equal("7", gravado["Intervalo"]);
            Assert.Equal("2", gravado["IntervaloMonitor"]);
            Assert.Equal("True", gravado["EnviarLog"]);
            Assert.Equal("False", gravado["MonitorarImpressora"]);

            // The file name is built from the meter id, the prefix and the current month number,
            // e.g. 15_MONITORAMENTO_127.0.0_3.xml in March.
            string nome = amb.IdBilhetador + "_MONITORAMENTO_127.0.0_" + DateTime.Now.Month + ".xml";
            var achadas = XElement.Load(Path.Combine(amb.Arquivos, nome)).Elements("Impressora").ToList();
            Assert.Equal("127.0.0.71", (string)achadas.Single(i => (string)i.Element("Serial") == amb.Serial(0)).Element("IP"));
            Assert.Equal("127.0.0.72", (string)achadas.Single(i => (string)i.Element("Serial") == amb.Serial(1)).Element("IP"));
            Assert.DoesNotContain(achadas, i => (string)i.Element("IP") == "127.0.0.73");
            // The scan's local copy, named with the prefix, may sit anywhere below the working
            // folder, hence the recursive search.
            Assert.NotEmpty(Directory.GetFiles(pasta, "*impressoras_127.0.0.xml", SearchOption.AllDirectories));
        }

        /// <summary>installutil under Xvfb: fills the Instalador dialog with xdotool, then OK or Cancel.</summary>
        string Instalar(string tecla)
        {
            // Each key gets its own folder, inst-Return or inst-Escape, so the two installer tests
            // never share files.
            string pasta = Path.Combine(amb.Pasta, "inst-" + tecla);
            CopiarPasta(Path.GetDirectoryName(Exe("LORNEVIKFisico", "LORNEVIKFisico.exe")), pasta);
            // The script starts installutil in the background with its output in installutil.txt
            // and waits up to 30 s (60 × 0.5 s) for a window whose name contains Instala. It types
            // the address, the meter id and the interval into three fields separated by Tab,
            // presses the given key, then waits for installutil to exit.
            File.WriteAllText(Path.Combine(pasta, "dialogo.sh"),
                "mono /usr/lib/mono/4.5/installutil.exe LORNEVIKFisico.exe > installutil.txt 2>&1 &\n" +
                "for i in $(seq 1 60); do xdotool search --name Instala >/dev/null 2>&1 && break; sleep 0.5; done\n" +
                "sleep 1; xdotool type --delay 20 127.0.0.1:18123; xdotool key Tab; xdotool type --delay 20 4321; xdotool key Tab; xdotool type --delay 20 9\n" +
                "xdotool key " + tecla + "\nwait $!\n");
            // xvfb-run -a picks a free display. The exit code is the script's, which is
            // installutil's status as returned by wait.
            Assert.Equal(0, Executar("xvfb-run", "-a -s \"-screen 0 1024x768x24\" sh dialogo.sh", pasta));
            // Returns the config text as installutil left it in the copy.
            return File.ReadAllText(Path.Combine(pasta, "LORNEVIKFisico.exe.config"));
        }

        [Fact]
        public void InstaladorOkGravaIntervaloBilhetadorEEndereco()
        {
            // Return confirms the dialog, so each value the script typed must reach its key.
            var gravado = XDocument.Parse(Instalar("Return")).Root.Element("appSettings").Elements("add").ToDictionary(e => (string)e.Attribute("key"), e => (string)e.Attribute("value"));
            Assert.Equal("9", gravado["Intervalo"]);
            Assert.Equal("4321", gravado["BilhetadorId"]);
            Assert.Equal("127.0.0.1:18123", gravado["Endereco"]);
        }

        [Fact]
        public void InstaladorCanceladoNaoAlteraAConfiguracao()
        {
            // Escape cancels the dialog, so the copy's config must keep exactly the built text.
            string original = File.ReadAllText(Exe("LORNEVIKFisico", "LORNEVIKFisico.exe.config"));
            Assert.Equal(original, Instalar("Escape"));
        }
    }
}
