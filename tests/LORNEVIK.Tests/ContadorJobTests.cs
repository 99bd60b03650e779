/*
 * Integration tests of the physical-counter paths of ContadorBL: the uploaded XML file, manual
 * readings and their checks, offline printers, USB files and the alert mails they trigger. Each
 * test builds a fresh Parque, whose unique tag keeps its rows apart from those of other tests. It
 * then feeds ContadorBL a document made by the static XElement helpers below and reads the outcome
 * back through a new LORNEVIKEntities or a BL call. Parque.Novo must run first, because Contador,
 * Alerta, Contadores and Serial use the ids and objects it saves. Mail tests wrap the import in a
 * CaixaDeCorreio, so messages can be counted per address.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using MailServer;
using VELDAFEN.Impressora;
using WELMERA;
using Xunit;

namespace LORNEVIK.Tests
{
    /// <summary>
    /// A project with one meter (BILHETADOR), one site read by it and n printers of one device model, each in a
    /// queue of its own, saved through LORNEVIKEntities under a fresh tag.
    /// </summary>
    internal sealed class Parque
    {
        /// <summary>
        /// Ten hex digits taken from a GUID, appended to every name, serial, code and login, so
        /// assertions can pick out this park's rows.
        /// </summary>
        public string Tag;
        public PROJETO Projeto;
        public BILHETADOR Bilhetador;
        public LOCAL Local;
        public EQUIPAMENTO Equipamento;
        public TIPO_EQUIPAMENTO Tipo;
        public List<IMPRESSORA> Impressoras = new List<IMPRESSORA>();

        /// <summary>
        /// Reads the in-memory graph built by Novo, so it runs no query; the serial is "S" + index
        /// + tag.
        /// </summary>
        public string Serial(int i) { return Impressoras[i].INVENTARIO.INVENTARIO_SERIAL; }

        /// <summary>A project with its client and city, not saved.</summary>
        public static PROJETO NovoProjeto(string tag)
        {
            // Each call builds a new city, state and country; nothing is saved here, and Novo
            // saves them by reaching the project through the grouping and the contract.
            var cidade = new CIDADE { CIDADE_NOME = "Cidade " + tag, ESTADO = new ESTADO { ESTADO_NOME = "Estado " + tag, PAIS = new PAIS { PAIS_DESCRICACAO = "Pais " + tag } } };
            return new PROJETO
            {
                PROJETO_NOME = "Projeto " + tag, PROJETO_ATIVO = true, PROJETO_DATA_CADASTRO = DateTime.Now,
                CLIENTE = new CLIENTE { CLIENTE_NOME = "Cliente " + tag, CLIENTE_ATIVO = true, CLIENTE_DATA_CADASTRO = DateTime.Now, CIDADE = cidade }
            };
        }

        /// <summary>
        /// Builds n printers, each with its own queue, under one site, one type and one model;
        /// colorido sets both the model's and the type's colour flags. Everything is saved through
        /// one context in two SaveChanges calls, because the back references need ids the first
        /// save generates.
        /// </summary>
        public static Parque Novo(int n, bool colorido = true)
        {
            // Format "N" gives 32 hex digits without hyphens; only the first 10 are kept.
            var tag = Guid.NewGuid().ToString("N").Substring(0, 10);
            var agora = DateTime.Now;
            var p = new Parque { Tag = tag };
            p.Projeto = NovoProjeto(tag);
            var cidade = p.Projeto.CLIENTE.CIDADE;
            p.Bilhetador = new BILHETADOR { BILHETADOR_DESCRICAO = "Bilhetador " + tag };
            // The site reaches the project only through its grouping, and reaches the meter
            // directly.
            p.Local = new LOCAL
            {
                LOCAL_NOME = "Sede " + tag, LOCAL_CODIGO = "L" + tag, LOCAL_ATIVO = true, LOCAL_DATA_CADASTRO = agora, CIDADE = cidade, BILHETADOR = p.Bilhetador,
                AGRUPAMENTO = new AGRUPAMENTO { AGRUPAMENTO_DESCRICAO = "Agrup " + tag, AGRUPAMENTO_ATIVO = true, AGRUPAMENTO_DATA_CADASTRO = agora, PROJETO = p.Projeto }
            };
            p.Equipamento = new EQUIPAMENTO
            {
                EQUIPAMENTO_DESCRICAO = "Modelo " + tag, EQUIPAMENTO_ATIVO = true, EQUIPAMENTO_DATA_CADASTRO = agora,
                EQUIPAMENTO_COLORIDO = colorido, EQUIPAMENTO_A3 = false, EQUIPAMENTO_MULTIFUNCIONAL = true
            };
            // The contract carries a new user; ArquivoUSB_GravaContadoresDasImpressorasConhecidas
            // reads that user's id after the save.
            p.Tipo = new TIPO_EQUIPAMENTO
            {
                TIPO_EQUIPAMENTO_NOME = "Tipo " + tag, TIPO_EQUIPAMENTO_DATA_CADASTRO = agora, TIPO_EQUIPAMENTO_QTDE_CONTRATADA = 10, TIPO_EQUIPAMENTO_ATIVO = true,
                TIPO_EQUIPAMENTO_COLOR = colorido, EQUIPAMENTO = p.Equipamento,
                CONTRATO = new CONTRATO
                {
                    CONTRATO_NUMERO = tag, CONTRATO_ATIVO = true, CONTRATO_DATA_CADASTRO = agora, CONTRATO_INICIO = agora.AddYears(-1), CONTRATO_FIM = agora.AddYears(1),
                    TIPO_CONTRATO_ID = 1, PROJETO = p.Projeto, USUARIO = new USUARIO { USUARIO_LOGIN = "u" + tag, USUARIO_NOME = "Usuario " + tag }
                }
            };
            // One context serves both saves, so the second SaveChanges updates the entities the
            // first one inserted and still tracks.
            var db = new LORNEVIKEntities();
            var filas = new List<FILA>();
            for (int i = 0; i < n; i++)
            {
                var impressora = new IMPRESSORA
                {
                    IMPRESSORA_IP = "127.0.0." + (10 + i), IMPRESSORA_REDE = true, IMPRESSORA_ATIVA = true, IMPRESSORA_DATA_CADASTRO = agora,
                    IMPRESSORA_DATA_INSTALACAO = agora.AddMonths(-2),
                    INVENTARIO = new INVENTARIO { INVENTARIO_SERIAL = "S" + i + tag, INVENTARIO_DATA_CADASTRO = agora, INVENTARIO_EM_USO = true, INVENTARIO_ATIVO = true, EQUIPAMENTO = p.Equipamento }
                };
                var fila = new FILA
                {
                    FILA_NOME = "Fila" + i + " " + tag, FILA_ATIVO = true, FILA_DATA_CADASTRO = agora, FILA_DATA_INSTALACAO = agora.AddMonths(-2),
                    LOCAL = p.Local, TIPO_EQUIPAMENTO = p.Tipo, IMPRESSORA = impressora
                };
                // Adding the queue also adds its printer, inventory and model, because EF inserts
                // everything reachable from an added entity.
                db.FILA.Add(fila);
                filas.Add(fila);
                p.Impressoras.Add(impressora);
            }
            // The site and the type bring in the meter, grouping, project, client, city chain,
            // contract and user; with n = 0 only these are saved.
            db.LOCAL.Add(p.Local);
            db.TIPO_EQUIPAMENTO.Add(p.Tipo);
            db.SaveChanges();
            // The printer points back at its queue once the queue has its id.
            p.Bilhetador.PROJETO_ID = p.Projeto.PROJETO_ID;
            // Tests read FILA_ID.Value, so it must be set before Novo returns.
            for (int i = 0; i < n; i++)
                p.Impressoras[i].FILA_ID = filas[i].FILA_ID;
            // This save writes only the meter's project id and each printer's queue id.
            db.SaveChanges();
            return p;
        }

        /// <summary>
        /// Registers an address under an alert type for this project; the mail tests tell messages
        /// apart by the address they were sent to.
        /// </summary>
        public void Alerta(int idTipoAlerta, string email)
        {
            var db = new LORNEVIKEntities();
            db.ALERTAs.Add(new ALERTA { TIPO_ALERTA_ID = idTipoAlerta, PROJETO_ID = Projeto.PROJETO_ID, ALERTA_EMAIL = email });
            db.SaveChanges();
        }

        /// <summary>
        /// Writes a reading straight into CONTADOR_FISICO, without ContadorBL's checks, to set up a
        /// printer's history; data is the reading's date and the registration date is now.
        /// </summary>
        public void Contador(int i, int idTipoContador, int qtde, DateTime data, bool manual, int? idUsuario = null)
        {
            var db = new LORNEVIKEntities();
            db.CONTADOR_FISICO.Add(new CONTADOR_FISICO
            {
                IMPRESSORA_ID = Impressoras[i].IMPRESSORA_ID, TIPO_CONTADOR_ID = idTipoContador, CONTADOR_FISICO_QUANTIDADE = qtde,
                CONTADOR_FISICO_DATA = data, CONTADOR_FISICO_DATA_REGISTRO = DateTime.Now, CONTADOR_FISICO_MANUAL = manual, USUARIO_ID = idUsuario
            });
            db.SaveChanges();
        }

        /// <summary>
        /// A new context on each call returns rows as stored by the BL, not cached objects; sorting
        /// by type, then quantity, keeps the asserted arrays stable, e.g. "1:10000", "3:2500".
        /// </summary>
        public List<CONTADOR_FISICO> Contadores(int i)
        {
            // Copies the id into a local, so the query captures only an int.
            int id = Impressoras[i].IMPRESSORA_ID;
            return new LORNEVIKEntities().CONTADOR_FISICO.Where(c => c.IMPRESSORA_ID == id).OrderBy(c => c.TIPO_CONTADOR_ID).ThenBy(c => c.CONTADOR_FISICO_QUANTIDADE).ToList();
        }
    }

    /// <summary>The mail server stand-in on 127.0.0.1:25 (the ServidorSMTP setting), saving into a folder of its own.</summary>
    internal sealed class CaixaDeCorreio : IDisposable
    {
        /// <summary>
        /// A new temporary folder for each instance, so Para sees only files this instance's server
        /// wrote.
        /// </summary>
        readonly string pasta = Path.Combine(Path.GetTempPath(), "mail-" + Guid.NewGuid().ToString("N"));
        readonly SmtpStandIn servidor;

        public CaixaDeCorreio()
        {
            // Field initializers run before the constructor body, so pasta exists when the server
            // starts; Start runs before any test code sends mail.
            servidor = new SmtpStandIn(25, pasta);
            servidor.Start();
        }

        /// <summary>The messages sent to this address (other tests may send mail meanwhile).</summary>
        public List<string> Para(string email)
        {
            // Rereads every .eml on each call, so counts cover the whole life of the box; the
            // match is plain text on the "To: " header.
            return Directory.GetFiles(pasta, "*.eml").Select(File.ReadAllText).Where(m => m.Contains("To: " + email)).ToList();
        }

        public void Dispose()
        {
            // Stops the server before removing the folder, so nothing is still being written into
            // it.
            servidor.Stop();
            Directory.Delete(pasta, true);
        }
    }

    /// <summary>
    /// The physical counters (ContadorBL) as the portal calls it: the XML file LORNEVIKFisico uploads
    /// (written as BilhetarBL.enviarBilhetagem writes it), manual readings with their validation, offline
    /// printers, USB files and the toner alerts sent through AlertaBL/MailBL to the mail stand-in.
    /// </summary>
    public class ContadorJobTests
    {
        /// <summary>
        /// One 24-hour format for every date in the file: header, counters, toners and consumables.
        /// </summary>
        const string F = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// Null arrays become empty Contadores, Toners or Consumiveis elements, because XElement
        /// ignores null content.
        /// </summary>
        static XElement Impressora(string serial, string ip, XElement[] contadores, XElement[] toners = null, XElement[] consumiveis = null)
        {
            return new XElement("Impressora", new XElement("ID", 1), new XElement("Serial", serial), new XElement("IP", ip),
                new XElement("Modelo", string.Empty), new XElement("Fabricante", 1),
                new XElement("Contadores", contadores), new XElement("Toners", toners), new XElement("Consumiveis", consumiveis));
        }

        static XElement Contador(int tipo, int posicao, DateTime data)
        {
            return new XElement("Contador", new XElement("TipoContadorID", tipo), new XElement("Posicao", posicao), new XElement("DataLeitura", data.ToString(F)));
        }

        /// <summary>
        /// Status is the level the import stores as CONTADOR_TONER_QTDE; Paginas is always empty
        /// and Genuino is "True" or "False", or empty when genuino is null.
        /// </summary>
        static XElement Toner(int cor, string serial, int status, DateTime data, bool? genuino = true)
        {
            return new XElement("Toner", new XElement("CorID", cor), new XElement("TonerSerial", serial), new XElement("Status", status),
                new XElement("DataLeitura", data.ToString(F)), new XElement("Rendimento", 6000), new XElement("Paginas", (int?)null),
                new XElement("DataInstalacao", string.Empty), new XElement("Genuino", genuino.ToString()));
        }

        /// <summary>
        /// The footer's QuantidadeImpressoras always equals the number of printers passed.
        /// </summary>
        static XDocument Arquivo(string servidor, params XElement[] impressoras)
        {
            return new XDocument(new XElement("BilhetagemFisica",
                new XElement("Header", new XElement("DataArquivo", DateTime.Now.ToString(F)), new XElement("NomeServidor", servidor)),
                new XElement("Impressoras", impressoras),
                new XElement("Footer", new XElement("QuantidadeImpressoras", impressoras.Length))));
        }

        /// <summary>
        /// Two known printers and one unknown serial; the import still returns true, and the
        /// asserts cover only the known ones.
        /// </summary>
        [Fact]
        public void ImportaArquivoDoBilhetador_GravaContadoresTonersEConsumiveis()
        {
            var p = Parque.Novo(2);
            var db = new LORNEVIKEntities();
            var kit = new CONSUMIVEL { CONSUMIVEL_DESCRICAO = "Kit " + p.Tag, TIPO_CONSUMIVEL_ID = 3 };
            db.CONSUMIVELs.Add(kit);
            // Printer 0 starts marked offline since yesterday; the import clears it, as the
            // ObterImpressoraOffLine assert shows.
            db.IMPRESSORA_OFFLINE.Add(new IMPRESSORA_OFFLINE { IMPRESSORA_ID = p.Impressoras[0].IMPRESSORA_ID, IMPRESSORA_OFFLINE_DATA = DateTime.Now.AddDays(-1) });
            db.SaveChanges();
            // Today at 08:00, used for every reading in this file.
            var hoje = DateTime.Now.Date.AddHours(8);

            var doc = Arquivo("SRV" + p.Tag,
                Impressora(p.Serial(0), "127.0.0.10",
                    new[] { Contador(1, 10000, hoje), Contador(3, 2500, hoje) },
                    new[] { Toner(1, "T" + p.Tag, 80, hoje), Toner(2, string.Empty, 60, hoje) },
                    new[] { new XElement("Consumivel", new XElement("CONSUMIVEL_ID", kit.CONSUMIVEL_ID), new XElement("CONSUMIVEL_QTDE", "90"),
                        new XElement("CONSUMIVEL_SERIAL", "K" + p.Tag), new XElement("CONSUMIVEL_DATA", hoje.ToString(F)), new XElement("CONSUMIVEL_GENUINO", "True")) }),
                Impressora(p.Serial(1), "127.0.0.11", new[] { Contador(1, 5000, hoje) }),
                Impressora("DESCONHECIDA" + p.Tag, "127.0.0.99", new[] { Contador(1, 1, hoje) }));

            Assert.True(new ContadorBL().importaDadosArquivo(doc));

            Assert.Equal(new[] { "1:10000", "3:2500" }, p.Contadores(0).Select(c => c.TIPO_CONTADOR_ID + ":" + c.CONTADOR_FISICO_QUANTIDADE));
            Assert.Equal(new[] { "1:5000" }, p.Contadores(1).Select(c => c.TIPO_CONTADOR_ID + ":" + c.CONTADOR_FISICO_QUANTIDADE));
            Assert.All(p.Contadores(0), c => Assert.False(c.CONTADOR_FISICO_MANUAL));

            var toners = new TonerBL().ObterTonerAtivosImpressora(p.Impressoras[0].IMPRESSORA_ID).OrderBy(t => t.TIPO_TONER_ID).ToList();
            // A toner without a serial is stored as the printer serial + "_" + colour id, e.g.
            // "S0<tag>_2".
            Assert.Equal(new[] { "T" + p.Tag, p.Serial(0) + "_2" }, toners.Select(t => t.TONER_SERIAL));
            var leituras = toners.Select(t => new ContadorBL().obterlistContadorToner(t.TONER_ID).Single()).ToList();
            Assert.Equal(new[] { 80, 60 }, leituras.Select(l => l.CONTADOR_TONER_QTDE));
            // Each toner reading keeps the general counter of the same file, here 10000, which is
            // also the part's starting printer counter.
            Assert.All(leituras, l => Assert.Equal(10000, l.CONTADOR_TONER_CONTADOR_IMPRESSORA));

            int id0 = p.Impressoras[0].IMPRESSORA_ID;
            var consumivel = new LORNEVIKEntities().CONTADOR_CONSUMIVEL.Single(c => c.IMPRESSORA_ID == id0);
            Assert.Equal("K" + p.Tag, consumivel.CONTADOR_CONSUMIVEL_SERIAL);
            Assert.Equal(10000, consumivel.CONTADOR_CONSUMIVEL_CONTADOR_IMPRESSORA_INICIAL);

            Assert.Null(new WELMERA.Impressora.ContadorDAO().ObterImpressoraOffLine(id0));
            var bilhetador = new VELDAFEN.Bilhetador.BilhetadorBL().obterBilhetadorid(p.Bilhetador.BILHETADOR_ID);
            // The meter takes the server name from the file's header.
            Assert.Equal("SRV" + p.Tag, bilhetador.BILHETADOR_SERVIDOR);
        }
    
        [Fact]
        public void ImportaArquivo_DescartaLeituraMenorEApagaManuaisMaiores()
        {
            // Printer 0 has an automatic 8000 from yesterday; printer 1 has manual 6500 and 4000
            // from yesterday.
            var p = Parque.Novo(2);
            var ontem = DateTime.Now.Date.AddDays(-1);
            p.Contador(0, 1, 8000, ontem, false);   // collected before: the file's 7000 is stale
            p.Contador(1, 1, 6500, ontem, true);    // typed by hand above what the printer says
            p.Contador(1, 1, 4000, ontem, true);

            Assert.True(new ContadorBL().importaDadosArquivo(Arquivo("SRV" + p.Tag,
                Impressora(p.Serial(0), "127.0.0.10", new[] { Contador(1, 7000, DateTime.Now) }),
                Impressora(p.Serial(1), "127.0.0.11", new[] { Contador(1, 5000, DateTime.Now) }))));

            // The file's 7000 is below the stored 8000, so printer 0 keeps only 8000.
            Assert.Equal(new int?[] { 8000 }, p.Contadores(0).Select(c => c.CONTADOR_FISICO_QUANTIDADE));
            // For printer 1 the manual 6500, above the file's 5000, is gone; the manual 4000 stays
            // and 5000 is added as automatic.
            Assert.Equal(new[] { "4000:True", "5000:False" }, p.Contadores(1).Select(c => c.CONTADOR_FISICO_QUANTIDADE + ":" + c.CONTADOR_FISICO_MANUAL));

            // A caller whose config has no Cliente setting still gets the general counter stored.
            var config = XDocument.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            // Removes the appSettings entry whose key is Cliente; Single throws unless the test
            // config holds exactly one.
            config.Descendants("add").Single(a => (string)a.Attribute("key") == "Cliente").Remove();
            string arquivoConfig = Path.Combine(Path.GetTempPath(), "sem-cliente-" + p.Tag + ".config");
            config.Save(arquivoConfig);
            // The new domain reads arquivoConfig as its configuration file, so ContadorBL there
            // runs without the Cliente setting.
            var semCliente = AppDomain.CreateDomain("SemCliente", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = arquivoConfig });
            // The document crosses the domain boundary as text and is parsed again on the other
            // side.
            semCliente.SetData("arquivo", Arquivo("SRV" + p.Tag, Impressora(p.Serial(0), "127.0.0.10", new[] { Contador(1, 9000, DateTime.Now) })).ToString());
            semCliente.DoCallBack(ImportarArquivoDoDominio);
            // The boxed bool set by ImportarArquivoDoDominio comes back through GetData.
            Assert.Equal(true, semCliente.GetData("importado"));
            AppDomain.Unload(semCliente);
            File.Delete(arquivoConfig);
            // 9000 is above the stored 8000, so it is added beside it.
            Assert.Equal(new int?[] { 8000, 9000 }, p.Contadores(0).Select(c => c.CONTADOR_FISICO_QUANTIDADE));
        }

        /// <summary>
        /// Runs inside the other domain: reads the text stored under "arquivo" and stores the
        /// import's result under "importado".
        /// </summary>
        static void ImportarArquivoDoDominio()
        {
            var dominio = AppDomain.CurrentDomain;
            dominio.SetData("importado", new ContadorBL().importaDadosArquivo(XDocument.Parse((string)dominio.GetData("arquivo"))));
        }

        [Fact]
        public void ImportaArquivo_AlertasDeTonerBaixoTrocaENaoOriginal()
        {
            // The addresses registered under types 7, 9 and 1 receive the low-toner, toner-change
            // and non-genuine mails asserted below.
            var p = Parque.Novo(1);
            string baixo = "baixo" + p.Tag + "@cliente.example", troca = "troca" + p.Tag + "@cliente.example", original = "original" + p.Tag + "@cliente.example";
            p.Alerta(7, baixo);
            p.Alerta(9, troca);
            p.Alerta(1, original);
            var kit = new CONSUMIVEL { CONSUMIVEL_DESCRICAO = "Kit " + p.Tag, TIPO_CONSUMIVEL_ID = 3 };
            var db = new LORNEVIKEntities();
            db.CONSUMIVELs.Add(kit);
            db.SaveChanges();
            var hoje = DateTime.Now;

            using (var correio = new CaixaDeCorreio())
            {
                // The colour-1 cartridge is at 12; the colour-3 one is at 70 and not genuine; the
                // part reports "OK" and is not genuine.
                Assert.True(new ContadorBL().importaDadosArquivo(Arquivo("SRV" + p.Tag,
                    Impressora(p.Serial(0), "127.0.0.10", new[] { Contador(1, 100, hoje) },
                        new[] { Toner(1, "T" + p.Tag, 12, hoje), Toner(3, "M" + p.Tag, 70, hoje, false) },
                        new[] { new XElement("Consumivel", new XElement("CONSUMIVEL_ID", kit.CONSUMIVEL_ID), new XElement("CONSUMIVEL_QTDE", "OK"),
                            new XElement("CONSUMIVEL_SERIAL", "K" + p.Tag), new XElement("CONSUMIVEL_DATA", hoje.ToString(F)), new XElement("CONSUMIVEL_GENUINO", "False")) }))));

                // Below 15%: the low-toner mail, with the cartridge's colour.
                var mail = Assert.Single(correio.Para(baixo));
                Assert.Contains("Subject: Alerta de toner baixo - " + p.Serial(0), mail);
                Assert.Contains("T" + p.Tag, mail);
                Assert.Contains("Black", mail);
                // Each new cartridge: the toner-change mail; a non-genuine cartridge or part: its own.
                Assert.Equal(2, correio.Para(troca).Count);
                var naoOriginais = correio.Para(original);
                // One mail for the non-genuine toner and one for the non-genuine part, whose
                // description appears in the message.
                Assert.Equal(2, naoOriginais.Count);
                Assert.Single(naoOriginais, m => m.Contains("Toner"));
                Assert.Single(naoOriginais, m => m.Contains("Kit " + p.Tag));
            }
        }

        [Fact]
        public void ImportaArquivo_TonerSemSerialQueSobeMaisDe20PontosEhOutroCartucho()
        {
            var p = Parque.Novo(1);
            var bl = new ContadorBL();
            // Day one: a colour-2 cartridge whose serial is only blanks, at 10.
            Assert.True(bl.importaDadosArquivo(Arquivo("SRV" + p.Tag, Impressora(p.Serial(0), "127.0.0.10",
                new[] { Contador(1, 1000, DateTime.Now.AddDays(-1)) }, new[] { Toner(2, " ", 10, DateTime.Now.AddDays(-1)) }))));
            // Day two: the same blank serial at 95; a rise of 85 points is over 20, so the import
            // treats it as another cartridge.
            Assert.True(bl.importaDadosArquivo(Arquivo("SRV" + p.Tag, Impressora(p.Serial(0), "127.0.0.10",
                new[] { Contador(1, 1100, DateTime.Now) }, new[] { Toner(2, " ", 95, DateTime.Now) }))));

            var toners = new TonerBL().ObterTonerImpressora(p.Impressoras[0].IMPRESSORA_ID);
            // Both cartridges stay stored, and only the new one is active.
            Assert.Equal(2, toners.Count);
            var ativo = Assert.Single(toners, t => t.TONER_ATIVO);
            Assert.Equal(p.Serial(0) + "_2", ativo.TONER_SERIAL);
            // The active cartridge holds only the 95 reading; the 10 stays with the old one.
            Assert.Equal(new[] { 95 }, new ContadorBL().obterlistContadorToner(ativo.TONER_ID).Select(l => l.CONTADOR_TONER_QTDE));
            // The old cartridge keeps the serial + "_" prefix; only the prefix is asserted.
            Assert.StartsWith(p.Serial(0) + "_", toners.Single(t => !t.TONER_ATIVO).TONER_SERIAL);
        }

        [Fact]
        public void LeituraManualPorFila_GravaGeralEColorDoDia()
        {
            var p = Parque.Novo(1);
            var usuario = new USUARIO { USUARIO_LOGIN = "m" + p.Tag, USUARIO_NOME = "Operador " + p.Tag, USUARIO_ATIVO = true };
            var db = new LORNEVIKEntities();
            db.USUARIOs.Add(usuario);
            db.SaveChanges();
            // Three days ago at 10:00; the stored date becomes that day's 23:59, per the assert
            // below.
            var dia = DateTime.Now.Date.AddDays(-3).AddHours(10);
            int idErro;
            string resultado;

            // Queue-based entry: the first text is the general reading and the third the colour
            // one, stored as types 1 and 3.
            Assert.True(new ContadorBL().inserirContador(p.Impressoras[0].FILA_ID.Value, dia, "6000", "", "1500", "", true, usuario.USUARIO_ID, out idErro, out resultado), resultado);

            var lidos = p.Contadores(0);
            Assert.Equal(new[] { "1:6000", "3:1500" }, lidos.Select(c => c.TIPO_CONTADOR_ID + ":" + c.CONTADOR_FISICO_QUANTIDADE));
            Assert.All(lidos, c => Assert.Equal(dia.Date.AddDays(1).AddMinutes(-1), c.CONTADOR_FISICO_DATA));
            Assert.All(lidos, c => Assert.True(c.CONTADOR_FISICO_MANUAL && c.USUARIO_ID == usuario.USUARIO_ID));
            // Readings flagged manual are listed with _Manual "Sim".
            Assert.Equal("Sim", Assert.Single(new ContadorBL().obterContadoresImpressora(p.Impressoras[0].IMPRESSORA_ID))._Manual);

            // A model with no A3 flag takes a set; a set whose general reading is refused is refused
            // whole, though its colour reading goes in.
            db.EQUIPAMENTO.Single(e => e.EQUIPAMENTO_ID == p.Equipamento.EQUIPAMENTO_ID).EQUIPAMENTO_A3 = null;
            db.SaveChanges();
            int fila = p.Impressoras[0].FILA_ID.Value;
            // Next day, 6500 and 1600 are above 6000 and 1500, so the set goes in.
            Assert.True(new ContadorBL().inserirContador(fila, dia.AddDays(1), "6500", "", "1600", "", true, usuario.USUARIO_ID, out idErro, out resultado), resultado);
            // Same day, 6400 is below the 6500 just stored, so the call fails with the message
            // asserted below.
            Assert.False(new ContadorBL().inserirContador(fila, dia.AddDays(1), "6400", "", "1700", "", true, usuario.USUARIO_ID, out idErro, out resultado));
            Assert.Equal("Contador inferior a um já cadastrado!", resultado);
        }

        [Fact]
        public void InserirContador_RecusaLeituraMenorETextoInvalido()
        {
            var p = Parque.Novo(1);
            var ontem = DateTime.Now.Date.AddDays(-1);
            // Automatic 5000 from yesterday at 09:00; every check below compares with it.
            p.Contador(0, 1, 5000, ontem.AddHours(9), false);
            var bl = new ContadorBL();
            int tipoErro;
            string resultado;

            var menor = new CONTADOR_FISICO { IMPRESSORA_ID = p.Impressoras[0].IMPRESSORA_ID, TIPO_CONTADOR_ID = 1, CONTADOR_FISICO_QUANTIDADE = 4999, CONTADOR_FISICO_DATA = DateTime.Now, CONTADOR_FISICO_MANUAL = true, CONTADOR_FISICO_DATA_REGISTRO = DateTime.Now };
            // This overload returns 0 on refusal: 4999 is below 5000.
            Assert.Equal(0, bl.inserirContador(menor, true, out tipoErro, out resultado, null));
            Assert.Equal("Contador inferior a um já cadastrado!", resultado);

            // Dated before the stored reading's day: nothing earlier to compare with, so it goes in.
            var anterior = new CONTADOR_FISICO { IMPRESSORA_ID = p.Impressoras[0].IMPRESSORA_ID, TIPO_CONTADOR_ID = 1, CONTADOR_FISICO_QUANTIDADE = 4000, CONTADOR_FISICO_DATA = ontem.AddDays(-1), CONTADOR_FISICO_MANUAL = true, CONTADOR_FISICO_DATA_REGISTRO = DateTime.Now };
            // A reading dated before yesterday has nothing earlier to compare with, so it is
            // stored even though it is below 5000.
            Assert.True(bl.inserirContador(anterior, true, out tipoErro, out resultado, null) > 0, resultado);

            // Text that isn't a number is refused before any comparison.
            Assert.False(bl.inserirContador(p.Impressoras[0].FILA_ID.Value, DateTime.Now, "seis mil", "", "", "", true, 1, out tipoErro, out resultado));
            Assert.Equal("Contador Geral invalido!", resultado);
            // The serial-based overload applies the same lower-reading check: 4500 < 5000.
            Assert.False(bl.inserirContador(p.Serial(0), DateTime.Now, "4500", "", true, out tipoErro, out resultado, 1, null));
            Assert.Equal("Contador inferior a um já cadastrado!", resultado);
            // Only 4000 and 5000 are stored; every refused reading left nothing behind.
            Assert.Equal(new int?[] { 4000, 5000 }, p.Contadores(0).Select(c => c.CONTADOR_FISICO_QUANTIDADE));

            // Before a manual set is typed in: colour within general, and the mono part (general - colour) never shrinking.
            p.Contador(0, 3, 1000, ontem.AddHours(9), false);
            string erro;
            // Stored values are general 5000, colour 1000, so mono 4000; 5200 and 1100 give mono
            // 4100, which passes.
            Assert.True(bl.ValidaContadores(p.Impressoras[0].IMPRESSORA_ID, 5200, 1100, null, null, DateTime.Now, out erro), erro);
            // 5200 and 1300 give mono 3900 < 4000, so the mono part would shrink.
            Assert.False(bl.ValidaContadores(p.Impressoras[0].IMPRESSORA_ID, 5200, 1300, null, null, DateTime.Now, out erro));
            Assert.Equal("Contadores estão registrando faturamentos negativos!", erro);
            // Colour 5300 is above general 5200.
            Assert.False(bl.ValidaContadores(p.Impressoras[0].IMPRESSORA_ID, 5200, 5300, null, null, DateTime.Now, out erro));
            Assert.Equal("Contador color não pode ser maior que o contador geral!", erro);
        }

        [Fact]
        public void ImpressorasOffLine_MarcaUmaVezEAlerta()
        {
            var p = Parque.Novo(2);
            string email = "off" + p.Tag + "@cliente.example";
            // The address registered under type 4 receives the offline mails.
            p.Alerta(4, email);
            // Printers with no counters in the file; the asserts below show both are marked
            // offline.
            var doc = Arquivo("SRV" + p.Tag, Impressora(p.Serial(0), "127.0.0.10", null), Impressora(p.Serial(1), "127.0.0.11", null));
            var bl = new ContadorBL();

            using (var correio = new CaixaDeCorreio())
            {
                bl.AtualizaImpressoraOffLine(doc);
                // The second call finds both printers already marked, so it sends no more mail:
                // two mails in all, one per printer.
                bl.AtualizaImpressoraOffLine(doc);

                var mails = correio.Para(email);
                Assert.Equal(2, mails.Count);
                Assert.Single(mails, m => m.Contains("Subject: Alerta de impressora off-line - " + p.Serial(1)));
            }
            // Both printers of the project are listed as offline.
            Assert.Equal(p.Impressoras.Select(i => i.IMPRESSORA_ID).OrderBy(i => i), bl.ObterImpressorasOffLine(p.Projeto.PROJETO_ID).Select(o => o.IMPRESSORA_ID).OrderBy(i => i));
        }

        [Fact]
        public void ArquivoUSB_GravaContadoresDasImpressorasConhecidas()
        {
            var p = Parque.Novo(2);
            var ontem = DateTime.Now.Date.AddDays(-1);
            // Earlier readings of the colour printer: 500 colour pages for each 1000 general ones.
            int idUsuario = p.Tipo.CONTRATO.USUARIO.USUARIO_ID;
            // History of printer 0: general 10000 to 11000 and colour 2000 to 2500, a ratio of 500
            // / 1000 = 0.5.
            p.Contador(0, 1, 10000, ontem.AddDays(-10), false, idUsuario);
            p.Contador(0, 1, 11000, ontem.AddDays(-5), false, idUsuario);
            p.Contador(0, 3, 2000, ontem.AddDays(-10), false, idUsuario);
            p.Contador(0, 3, 2500, ontem.AddDays(-5), false, idUsuario);
            // Builds a USB ticket carrying serial, model, general counter and yesterday's date.
            Func<string, string, XElement> bilhete = (serial, contador) => new XElement("Bilhete",
                new XElement("Serial", serial), new XElement("Modelo", "Modelo " + p.Tag), new XElement("Contador", contador), new XElement("Data", ontem.ToString(F)));
            var doc = new XDocument(new XElement("BilhetagemUSB",
                new XElement("Header", new XElement("NomeServidor", "USB" + p.Tag)),
                bilhete(p.Serial(0), "12000"), bilhete(p.Serial(1), "0"), bilhete("DESCONHECIDA" + p.Tag, "900")));

            // Printer 1 reports 0 and the unknown serial matches no printer; neither makes the
            // import fail.
            Assert.True(new ContadorBL().importaDadosArquivoUSB(doc));

            // The general reading and the colour one estimated from it: 2500 + 1000 * 0.5.
            Assert.Equal(new[] { "1:10000", "1:11000", "1:12000", "3:2000", "3:2500", "3:3000" }, p.Contadores(0).Select(c => c.TIPO_CONTADOR_ID + ":" + c.CONTADOR_FISICO_QUANTIDADE));
            // The new general and estimated colour readings keep the ticket's date, not today.
            Assert.All(p.Contadores(0).Where(c => c.CONTADOR_FISICO_QUANTIDADE == 12000 || c.CONTADOR_FISICO_QUANTIDADE == 3000), c => Assert.Equal(ontem, c.CONTADOR_FISICO_DATA));
            // A counter of 0 leaves printer 1 with no readings.
            Assert.Empty(p.Contadores(1));
            // The known printer's name becomes the header's NomeServidor, as this assert shows.
            Assert.Equal("USB" + p.Tag, new ImpressoraBL().obterImpressora(p.Impressoras[0].IMPRESSORA_ID).IMPRESSORA_NOME);
        }
}
}
