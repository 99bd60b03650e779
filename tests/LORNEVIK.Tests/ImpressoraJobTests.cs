/*
 * Exercises the printer, meter and toner business classes directly against the database. Each test
 * builds its own data, through Parque or by hand, marked with a fresh tag so runs do not collide,
 * then checks what the lists, lookups and updates return and store. ImpressoraBL covers the
 * meter's printer lists, address changes, list updates, deactivation and billing windows. The two
 * BilhetadorBL classes cover registration and the settings handed to the meter, and TonerBL covers
 * insertion, early-replacement alerts, yield forecasts and reports.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using VELDAFEN.Impressora;
using WELMERA;
using Xunit;

namespace LORNEVIK.Tests
{
    /// <summary>
    /// The printer and meter registry as the portal calls it: ImpressoraBL (with the printer list the
    /// portal stand-in serves to LORNEVIKFisico), both BilhetadorBL and TonerBL.
    /// </summary>
    public class ImpressoraJobTests
    {
        /// <summary>
        /// Gives a model two counter OIDs and two supplies, retires one of three printers, then
        /// checks the newer and older meter lists.
        /// </summary>
        [Fact]
        public void ListaDoBilhetador_TrazContadoresEConsumiveisDoModelo()
        {
            var p = Parque.Novo(3);
            var db = new LORNEVIKEntities();
            // The toner has consumable type 1 and a toner type; the kit has type 3 and no toner
            // type, and the list reports _toner True and False for them.
            var toner = new CONSUMIVEL { CONSUMIVEL_DESCRICAO = "Toner " + p.Tag, TIPO_CONSUMIVEL_ID = 1, TIPO_TONER_ID = 1 };
            var kit = new CONSUMIVEL { CONSUMIVEL_DESCRICAO = "Kit " + p.Tag, TIPO_CONSUMIVEL_ID = 3 };
            db.CONSUMIVELs.Add(toner);
            db.CONSUMIVELs.Add(kit);
            db.SaveChanges();
            int idEquip = p.Equipamento.EQUIPAMENTO_ID;
            // Counter type 1 keeps the default search type 0, while type 3 is given search type 1,
            // which produces the two strings expected below.
            db.EQUIPAMENTO_TIPO_CONTADOR_OID.Add(new EQUIPAMENTO_TIPO_CONTADOR_OID { EQUIPAMENTO_ID = idEquip, TIPO_CONTADOR_ID = 1, EQUIPAMENTO_TIPO_CONTADOR_OID_ENDERECO = ".1.3.6.1.2.1.43.10.2.1.4.1.1", EQUIPAMENTO_TIPO_CONTADOR_OID_ENDERECO_HTML = "/status.html" });
            db.EQUIPAMENTO_TIPO_CONTADOR_OID.Add(new EQUIPAMENTO_TIPO_CONTADOR_OID { EQUIPAMENTO_ID = idEquip, TIPO_CONTADOR_ID = 3, EQUIPAMENTO_TIPO_CONTADOR_OID_ENDERECO = ".1.3.6.1.4.1.641.2.1.5.3.0", EQUIPAMENTO_TIPO_CONTADOR_OID_TIPO_BUSCA = 1 });
            db.EQUIPAMENTO_CONSUMIVEL_OID.Add(new EQUIPAMENTO_CONSUMIVEL_OID { EQUIPAMENTO_ID = idEquip, CONSUMIVEL_ID = toner.CONSUMIVEL_ID, EQUIPAMENTO_CONSUMIVEL_OID_LEVEL = ".1.3.6.1.2.1.43.11.1.1.9.1.1", EQUIPAMENTO_CONSUMIVEL_OID_MAX = ".1.3.6.1.2.1.43.11.1.1.8.1.1" });
            // The kit has only a level OID, with no maximum.
            db.EQUIPAMENTO_CONSUMIVEL_OID.Add(new EQUIPAMENTO_CONSUMIVEL_OID { EQUIPAMENTO_ID = idEquip, CONSUMIVEL_ID = kit.CONSUMIVEL_ID, EQUIPAMENTO_CONSUMIVEL_OID_LEVEL = ".1.3.6.1.2.1.43.11.1.1.9.1.5" });
            // Only the toner gets a search key. The kit's _busca is therefore empty, and the older
            // list includes the toner alone.
            db.CONSUMIVEL_EQUIPAMENTO.Add(new CONSUMIVEL_EQUIPAMENTO { EQUIPAMENTO_ID = idEquip, CONSUMIVEL_ID = toner.CONSUMIVEL_ID, CONSUMIVEL_EQUIPAMENTO_BUSCA = "Black" });
            db.SaveChanges();
            // A printer taken out of service is no longer read.
            var bl = new ImpressoraBL();
            // Retiring the third printer leaves two printers in every list below.
            Assert.True(bl.desativarImpressora(p.Impressoras[2].IMPRESSORA_ID, DateTime.Now));

            // The list is sorted by serial so the comparisons do not depend on the order the
            // method returns.
            var lista = bl.ObterImpressrasBilhetadorNew(p.Bilhetador.BILHETADOR_ID).OrderBy(i => i._impressora_serial).ToList();

            Assert.Equal(new[] { p.Serial(0), p.Serial(1) }, lista.Select(i => i._impressora_serial));
            Assert.Equal(new[] { "127.0.0.10", "127.0.0.11" }, lista.Select(i => i._impressora_IP));
            var imp = lista[0];
            Assert.True(imp._impressora_color && imp._impressora_multi && !imp._impressora_A3);
            Assert.Equal(new[] { "1:.1.3.6.1.2.1.43.10.2.1.4.1.1:0", "3:.1.3.6.1.4.1.641.2.1.5.3.0:1" },
                imp._contadores.OrderBy(c => c._tipo_contador).Select(c => c._tipo_contador + ":" + c._oid + ":" + c._tipo_busca));
            var consumiveis = imp._consumiveis.OrderBy(c => c._id_consumivel).ToList();
            Assert.Equal(new[] { "Toner " + p.Tag + ":True:Black", "Kit " + p.Tag + ":False:" },
                consumiveis.Select(c => c._descricao + ":" + c._toner + ":" + c._busca));

            // The older lists: the supplies with a search key, and the printers whose toner can be read.
            var antiga = bl.ObterImpressrasBilhetador(p.Bilhetador.BILHETADOR_ID);
            Assert.Equal(2, antiga.Count);
            Assert.Equal(new[] { toner.CONSUMIVEL_ID + ":Black" }, antiga[0]._consumiveis.Select(c => c._idConsumivel + ":" + c._ChaveDeBusca));
            // Both remaining printers appear in the toner list and the full list, and the retired
            // one appears in neither.
            Assert.Equal(new[] { p.Serial(0), p.Serial(1) }, bl.ObterImpressrasBilhetadorTonner(p.Bilhetador.BILHETADOR_ID).Select(i => i._impressora_serial).OrderBy(x => x));
            Assert.Equal(2, bl.ObterTodasImpressrasBilhetador(p.Bilhetador.BILHETADOR_ID).Count);
        }
    
        /// <summary>
        /// Changes the second printer's address, moves the first through a serial-matched list,
        /// then retires the first and checks lookups and billing.
        /// </summary>
        [Fact]
        public void Impressoras_TrocaIPPorListaBuscaEDesativa()
        {
            var p = Parque.Novo(2);
            var bl = new ImpressoraBL();
            int id0 = p.Impressoras[0].IMPRESSORA_ID, id1 = p.Impressoras[1].IMPRESSORA_ID, idFila1 = p.Impressoras[1].FILA_ID.Value;

            // The address must be an IP, "USB" or the queue's name.
            Assert.False(bl.atualizarImpressora(true, "impressora-do-andar", idFila1, id1, 1));
            // USB with the network flag false is accepted, and the printer is then stored as not
            // networked.
            Assert.True(bl.atualizarImpressora(false, "USB", idFila1, id1, 1));
            // Printers are matched by serial. The unknown serial is ignored and the update still
            // reports success.
            Assert.True(bl.atualizarListaImpressora(new XDocument(new XElement("Impressoras",
                new XElement("Impressora", new XElement("Serial", p.Serial(0)), new XElement("IP", "127.0.0.20")),
                new XElement("Impressora", new XElement("Serial", "DESCONHECIDA" + p.Tag), new XElement("IP", "127.0.0.21"))))));

            // A lookup by IP within the project finds the first printer at its new address, and
            // its old .10 address no longer matches.
            Assert.Equal(id0, bl.obterImpressora("127.0.0.20", p.Projeto.PROJETO_ID).IMPRESSORA_ID);
            Assert.Null(bl.obterImpressora("127.0.0.10", p.Projeto.PROJETO_ID));
            Assert.Equal(id1, bl.obterImpressora(p.Serial(1) + "-B").IMPRESSORA_ID);
            Assert.False(bl.obterImpressora(id1).IMPRESSORA_REDE);
            var consumo = bl.obterImpressorasConsumo(p.Projeto.PROJETO_ID, null);
            Assert.Equal(new[] { "127.0.0.20", "USB" }, consumo.Select(c => c.IP).OrderBy(ip => ip));

            // Once retired, the plain lookup by serial returns null and only the retired-printer
            // lookup finds it; an id of -1 fails.
            Assert.True(bl.desativarImpressora(id0, DateTime.Now.AddDays(-10)));
            Assert.Null(bl.obterImpressora(p.Serial(0)));
            Assert.Equal(id0, bl.obterImpressoraDesativada(p.Serial(0)).IMPRESSORA_ID);
            Assert.False(bl.desativarImpressora(-1, DateTime.Now));
            // Retired ten days ago: still billed for the month, not for the last week.
            Assert.Single(bl.ObterImpressrasFaturamento(p.Impressoras[0].FILA_ID.Value, DateTime.Now.AddMonths(-1), DateTime.Now));
            Assert.Empty(bl.ObterImpressrasFaturamento(p.Impressoras[0].FILA_ID.Value, DateTime.Now.AddDays(-7), DateTime.Now));
            // The project list for the last month still counts both printers.
            Assert.Equal(2, bl.obterListaImpressoras(p.Projeto.PROJETO_ID, null, p.Local.LOCAL_ID, DateTime.Now.AddMonths(-1), DateTime.Now).Count);
        }

        /// <summary>
        /// Registers a meter for a fresh project, records a server and a receipt time, then reads
        /// the settings the meter program receives.
        /// </summary>
        [Fact]
        public void Bilhetador_CadastraRecebeArquivoEDaAsConfiguracoes()
        {
            var tag = Guid.NewGuid().ToString("N").Substring(0, 10);
            var projeto = Parque.NovoProjeto(tag);
            var db = new LORNEVIKEntities();
            db.PROJETO.Add(projeto);
            db.SaveChanges();
            var bl = new VELDAFEN.Bilhetador.BilhetadorBL();

            Assert.True(bl.inserirBilhetador(projeto.PROJETO_ID, "Bilhetador " + tag, 1));
            var bilhetador = bl.obterBilhetador(projeto.PROJETO_ID);
            Assert.Equal("Bilhetador " + tag, bilhetador.BILHETADOR_DESCRICAO);
            // A fixed time lets the stored value be compared exactly.
            var recebido = new DateTime(2026, 3, 10, 8, 15, 0);
            Assert.True(bl.atualizaDadosBilhetador(bilhetador.BILHETADOR_ID, "SRV" + tag, recebido));
            Assert.False(bl.atualizaDadosBilhetador(-1, "SRV" + tag, recebido));
            var lido = bl.obterBilhetadorid(bilhetador.BILHETADOR_ID);
            Assert.Equal("SRV" + tag, lido.BILHETADOR_SERVIDOR);
            Assert.Equal(recebido, lido.BILHETADOR_SERVIDOR_ULT_RECEBIMENTO);

            // What the portal stand-in hands LORNEVIKFisico (ObterBilhetador): unset settings take their defaults.
            var implantacao = new VELDAFEN.Implantacao.BilhetadorBL();
            Assert.Equal(bilhetador.BILHETADOR_ID, implantacao.obterBilhetadorPrj(projeto.PROJETO_ID).BILHETADOR_ID);
            var web = implantacao.obterBilhetador(bilhetador.BILHETADOR_ID);
            Assert.Equal(bilhetador.BILHETADOR_ID, web._bilhetador_id);
            // The monitor time of 2 in these defaults is also the value FisicoTests expects the
            // meter's config to receive.
            Assert.Equal("1.5", web._versao);
            Assert.True(web._envia_dados && web._capturar_HTML);
            Assert.False(web._monitorar_impressora || web._enviarLog);
            Assert.Equal(10, web._tempoEnvio);
            Assert.Equal(2, web._tempoMonitoramento);
        }

        /// <summary>
        /// Records one reading with the same reading and record date, failing the test if the
        /// insert is refused.
        /// </summary>
        static void Leitura(TONER toner, int qtde, int contadorImpressora, DateTime data)
        {
            Assert.True(new WELMERA.Impressora.ContadorDAO().inserirContadorTonner(new CONTADOR_TONER
            {
                TONER_ID = toner.TONER_ID, CONTADOR_TONER_QTDE = qtde, CONTADOR_TONER_CONTADOR_IMPRESSORA = contadorImpressora,
                CONTADOR_TONER_DATA_LEITURA = data, CONTADOR_TONER_DATA = data
            }));
        }

        /// <summary>
        /// Installing a second black toner while the first still reads 45 must retire the first,
        /// store an alert and send one mail.
        /// </summary>
        [Fact]
        public void Toner_TrocaAntesDoFimDesativaOAnteriorEAlerta()
        {
            var p = Parque.Novo(1);
            int id = p.Impressoras[0].IMPRESSORA_ID;
            string email = "retirada" + p.Tag + "@cliente.example";
            p.Alerta(3, email);
            var bl = new TonerBL();
            // Black (type 1) and cyan (type 2) are both installed 20 days ago; only black gets a
            // reading, 45 at counter 12000.
            var preto = bl.InserirToner("P1" + p.Tag, id, 1, 6000, null, DateTime.Now.AddDays(-20), true);
            var ciano = bl.InserirToner("C1" + p.Tag, id, 2, 6000, null, DateTime.Now.AddDays(-20), true);
            Leitura(preto, 45, 12000, DateTime.Now.AddDays(-1));

            // The mail check runs inside the using block, so the box is still open when its
            // messages are read.
            using (var correio = new CaixaDeCorreio())
            {
                // Same printer and type 1 as P1, so P1 is replaced before it has run out.
                var novo = bl.InserirToner("P2" + p.Tag, id, 1, 6000, null, DateTime.Now, true);
                Assert.NotNull(novo);
                Assert.Contains("Subject: Alerta de troca antecipada - " + p.Serial(0), Assert.Single(correio.Para(email)));
            }

            // Only cyan and the new black stay active, yet all three remain in the printer's full
            // list.
            Assert.Equal(new[] { "C1" + p.Tag, "P2" + p.Tag }, bl.ObterTonerAtivosImpressora(id).Select(t => t.TONER_SERIAL).OrderBy(x => x));
            Assert.Equal(3, bl.ObterTonerImpressora(id).Count);
            // The alert keeps the replaced toner's last level, 45, and its serial.
            var alerta = new LORNEVIKEntities().ALERTA_RETIRADA_CONSUMIVEL.Single(a => a.TONER_ID == preto.TONER_ID);
            Assert.Equal(45, alerta.ALERTA_RETIRADA_CONSUMIVEL_QTDE);
            Assert.Equal("P1" + p.Tag, alerta.CONSUMIVEL_SERIAL);
            // An unknown printer id makes the insert return null.
            Assert.Null(bl.InserirToner("P3" + p.Tag, -1, 1, null, null, null, true));
        }

        [Fact]
        public void Toner_PrevisaoDePaginasFimECobertura()
        {
            var p = Parque.Novo(1);
            int id = p.Impressoras[0].IMPRESSORA_ID;
            var bl = new TonerBL();
            var instalado = DateTime.Now.AddDays(-30);
            var toner = bl.InserirToner("P1" + p.Tag, id, 1, 6000, null, instalado, true);
            // Readings are 100% at counter 12000 on install day and 60% at 14000 ten days ago. The
            // update's counter of 15000 is measured from the first reading.
            Leitura(toner, 100, 12000, instalado);
            Leitura(toner, 60, 14000, DateTime.Now.AddDays(-10));

            // 3000 pages (15000 - 12000) for 60% used: 50 pages a point, 40% left gives 5000 pages,
            // half a day a point gives 20 days more, and 6000 rated pages at 5% over 5000 a coverage of 6%.
            Assert.True(bl.AtualizaDadosTonner("P1" + p.Tag, 1, 40, id, 6000, null, instalado, true, 15000));
            // An unknown serial fails the update.
            Assert.False(bl.AtualizaDadosTonner("NAOEXISTE" + p.Tag, 1, 40, id, 6000, null, instalado, true, 15000));

            var lido = bl.ObterToner(toner.TONER_ID);
            Assert.Equal(3000, lido.TONER_PAGINAS_IMPRESSA);
            Assert.Equal(5000, lido.TONER_PREVISAO_PAGINAS);
            Assert.Equal(6m, lido.TONER_COBERTURA);
            // Only the date is compared, since the time of day moves between the update and the
            // assert.
            Assert.Equal(DateTime.Now.AddDays(20).Date, lido.TONER_PREVISAO_TERMINO.Value.Date);

            // A toner whose readings never left 90% has used nothing yet: its rated yield at coverage 5.
            var cheio = bl.InserirToner("P2" + p.Tag, id, 1, 6000, null, instalado, true);
            Leitura(cheio, 90, 12000, instalado);
            Assert.True(bl.AtualizaDadosTonner("P2" + p.Tag, 1, 90, id, 6000, null, instalado, true, 15000));
            Assert.Equal(6000, bl.ObterToner(cheio.TONER_ID).TONER_PREVISAO_PAGINAS);
        }

        /// <summary>
        /// Three toners on two printers, one not original and one never read, feed the replacement
        /// and non-original reports.
        /// </summary>
        [Fact]
        public void Toner_RelatoriosDeReposicaoENaoOriginais()
        {
            var p = Parque.Novo(2);
            var bl = new TonerBL();
            var preto = bl.InserirToner("P" + p.Tag, p.Impressoras[0].IMPRESSORA_ID, 1, 6000, null, DateTime.Now.AddDays(-5), true);
            // The last argument false marks this cyan toner as not original, and it is the single
            // one the non-original report returns.
            var ciano = bl.InserirToner("C" + p.Tag, p.Impressoras[1].IMPRESSORA_ID, 2, 6000, null, DateTime.Now.AddDays(-5), false);
            bl.InserirToner("M" + p.Tag, p.Impressoras[1].IMPRESSORA_ID, 3, 6000, null, DateTime.Now.AddDays(-5), true); // never read
            Leitura(preto, 90, 1000, DateTime.Now.AddDays(-4));
            Leitura(preto, 70, 1800, DateTime.Now.AddDays(-2));
            Leitura(ciano, 50, 300, DateTime.Now.AddDays(-1));

            var rel = bl.ObterRelToner(p.Projeto.PROJETO_ID, null, null, null, null, true).OrderBy(r => r.TONER_SERIAL).ToList();
            // The unread magenta toner is absent. For black, INICIO and FINAL hold 70 and 90 and
            // PAGINAS is 1800 − 1000 = 800; the single cyan reading gives 50, 50 and 0.
            Assert.Equal(new[] { "C" + p.Tag + ":50:50:0", "P" + p.Tag + ":70:90:800" }, rel.Select(r => r.TONER_SERIAL + ":" + r.INICIO + ":" + r.FINAL + ":" + r.PAGINAS));
            Assert.Equal("Black", rel[1].TIPO_TONER);
            Assert.Equal("Sede " + p.Tag, rel[1].LOCAL_NOME);

            // The non-original entry carries the toner's serial, the serial of the second printer
            // it sits in, and Cyan as its type name.
            var nao = Assert.Single(bl.ObterTonerNãoOriginal(p.Projeto.PROJETO_ID, null, null));
            Assert.Equal("C" + p.Tag, nao.CONSUMIVEL_SERIAL);
            Assert.Equal(p.Serial(1), nao.SERIAL_IMPRESSORA);
            Assert.Equal("Cyan", nao.CONSUMIVEL);
        }
}
}
