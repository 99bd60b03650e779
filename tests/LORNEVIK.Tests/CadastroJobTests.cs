/*
 * Integration tests that build a full registry chain through the library's business classes
 * against a real database, then read it back and check the rules the classes enforce. Cadeia.Criar
 * saves user, city, state and country straight through the entity context. It then calls each
 * business class in dependency order, and every id it gets back feeds the next insert. The tests
 * check read-backs and updates, serials that are duplicated, unknown or already in use, contract
 * and mapping limits, counter arithmetic after a printer swap, and contract deactivation. Every
 * name and serial carries a fresh random tag, so by-name lookups with Single find only the current
 * chain's rows, even in a database that earlier runs have filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraraDor;
using VELDAFEN.Agrupamento;
using VELDAFEN.Cliente;
using VELDAFEN.Contrato;
using VELDAFEN.Equipamento;
using VELDAFEN.Fabricante;
using VELDAFEN.Fila;
using VELDAFEN.Implantacao;
using VELDAFEN.Local;
using VELDAFEN.Projeto;
using WELMERA;
using Xunit;

namespace LORNEVIK.Tests
{
    /// <summary>
    /// A registry chain made through the BLs as the portal makes it: country, state and city (the
    /// library has no insert for the first two), client, project, grouping, site, contract,
    /// manufacturer, equipment, equipment type with its prices, inventory, and one queue with its
    /// printer per serial. The other job tests build on it.
    /// </summary>
    public class Cadeia
    {
        /// <summary>
        /// The first ten hex digits of a GUID. Every name, login, e-mail and serial of the chain
        /// contains it, which is what lets the reads by name below return exactly one row.
        /// </summary>
        public string Tag;
        /// <summary>
        /// Filled by Criar in insertion order; each insert after the first needs ids set before it.
        /// </summary>
        public int idUsuario, idPais, idEstado, idCidade, idCliente, idProjeto, idAgrupamento, idLocal, idContrato, idFabricante, idEquipamento, idTipoEquipamento;
        /// <summary>
        /// Parallel lists: index i holds the serial and the stored queue made in loop pass i.
        /// </summary>
        public List<string> Seriais = new List<string>();
        public List<FILA> Filas = new List<FILA>();

        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens; ten of them allow 16^10 distinct
        /// tags, so two runs rarely share a tag.
        /// </summary>
        public static string NovaTag() { return Guid.NewGuid().ToString("N").Substring(0, 10); }

        // Ids the library treats apart (client rules in FaturamentoBL and FaturamentoAprovacaoBL); a
        // chain skips them so that a new database gives the same results as a used one.
        static readonly int[] ProjetosAParte = { 6, 9, 12, 24, 28 }, ContratosAParte = { 2, 3, 6, 56 };

        /// <summary>
        /// The equipment type is colour and A4, with rent 100.00 a month and 10.00 / 50.00 per
        /// thousand mono / colour pages; each queue gets its printer, installed with the counters
        /// given (general, colour).
        /// </summary>
        public static Cadeia Criar(int filas, int contadorGeral = 1000, int contadorColor = 100)
        {
            var c = new Cadeia { Tag = NovaTag() };
            var t = c.Tag;
            // The direct inserts are saved and their ids read before any business class call,
            // because the client insert needs the city and user ids.
            using (var db = new LORNEVIKEntities())
            {
                var usuario = new USUARIO { USUARIO_LOGIN = "u" + t, USUARIO_NOME = "Usuario " + t, USUARIO_EMAIL = "u" + t + "@cliente.example", USUARIO_ATIVO = true, USUARIO_DATA_CADASTRO = DateTime.Now };
                // State and country hang off the city, so the single SaveChanges below inserts all
                // three and fills their foreign keys; ESTADO_ID and ESTADO.PAIS_ID hold the
                // generated keys afterwards.
                var cidade = new CIDADE { CIDADE_NOME = "Cidade " + t, ESTADO = new ESTADO { ESTADO_NOME = "Estado " + t, PAIS = new PAIS { PAIS_DESCRICACAO = "Pais " + t } } };
                db.USUARIOs.Add(usuario);
                db.CIDADE.Add(cidade);
                db.SaveChanges();
                c.idUsuario = usuario.USUARIO_ID;
                c.idCidade = cidade.CIDADE_ID;
                c.idEstado = cidade.ESTADO_ID;
                c.idPais = cidade.ESTADO.PAIS_ID;
            }
            // inserirCliente returns the new client id, which the project insert needs.
            c.idCliente = new ClienteBL().inserirCliente("Cliente " + t, "00.000.000/0001-00", "Rua " + t, 10, null, "Razao " + t, null, "Centro", "00000-000", "0000-0000", null, c.idCidade, c.idUsuario);
            // Each id in ProjetosAParte makes the loop insert another project with the same name
            // and keep the next id. If the insert returns 6, a second project is added and its id
            // kept; the discarded project stays in the database.
            do c.idProjeto = new ProjetoBL().inserirProjeto("Projeto " + t, "00.000.000/0001-00", c.idCliente, 0, c.idUsuario);
            while (ProjetosAParte.Contains(c.idProjeto));
            c.idAgrupamento = new AgrupamentoBL().inserirAgrupamento(c.idProjeto, "Agrup " + t, c.idUsuario);
            // inserirLocal only reports success, so the site id is read back by project, grouping
            // and name; Single fails on zero or several matches.
            Assert.True(new LocalBL().inserirLocal(c.idAgrupamento, c.idCidade, "Local " + t, "Centro", null, "local" + t + "@cliente.example", "Rua " + t, 1, null, true,
                "Resp " + t, null, "L" + t, null, null, "Sede", null, "ERP" + t, null, null));
            c.idLocal = new LocalBL().obterLocais(null, c.idProjeto, c.idAgrupamento, null, null, "Local " + t, "").Single().LOCAL_ID;
            // Same retry as for projects. The contract runs from a year before today to a year
            // after, so today and the queue installation two months back both fall inside it.
            do c.idContrato = new ContratoBL().inserirContrato(c.idProjeto, "C" + t, DateTime.Today.AddYears(-1), DateTime.Today.AddYears(1), c.idUsuario, "obs", "ERP" + t, 5);
            while (ContratosAParte.Contains(c.idContrato));
            c.idFabricante = new FabricanteBL().inserirFabricante("Fabricante " + t);
            Assert.True(new EquipamentoBL().inserirEquipamento(c.idFabricante, "Modelo " + t, null, true, true, true, false));
            // The model is read back by manufacturer and name, because inserirEquipamento returns
            // a bool.
            c.idEquipamento = new EquipamentoBL().ObterListaEquipamentoAtivos(c.idFabricante, "Modelo " + t).Single().EQUIPAMENTO_ID;
            // One price row for mono and one for colour, both on A4, at 10.00 and 50.00 per
            // thousand pages.
            var precos = new List<EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL_DESCRICAO>
            {
                new EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL_DESCRICAO("Modelo " + t, c.idEquipamento, "Mono", 1, "A4", 1, 10m, 5000),
                new EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL_DESCRICAO("Modelo " + t, c.idEquipamento, "Color", 3, "A4", 1, 50m, 1000)
            };
            // filas + 1 units are contracted, so one more printer than Criar installs still fits.
            // Criar(1) gives two contracted units with one installed; the third install in the
            // serial test is then refused.
            c.idTipoEquipamento = new TipoEquipamentoBL().inserirTipoEquipamentoCompleto(c.idContrato, "Tipo " + t, filas + 1, 100m, c.idEquipamento, precos);
            // Each serial enters the inventory before its queue, because the queue insert refuses
            // a serial that is not in the inventory.
            for (int i = 0; i < filas; i++)
            {
                // For a tag starting "ab12" and i = 0, the serial is "SAB12…0".
                string serial = "S" + t.ToUpper() + i, result;
                Assert.True(new InventarioBL().inserirInventario(c.idEquipamento, serial, "NF" + i, out result), result);
                Assert.True(new FilaBL().inserirFila(c.idTipoEquipamento, c.idContrato, c.idLocal, "Fila " + t + " " + i, null, DateTime.Today.AddMonths(-2), serial,
                    "127.0.0." + (20 + i), contadorGeral, contadorColor, null, null, null, c.idUsuario, out result), result);
                c.Seriais.Add(serial);
                // The queue is read back by serial so that Filas holds the stored row with its id.
                c.Filas.Add(new FilaBL().obterFila(serial));
            }
            return c;
        }
    }

    public class CadastroJobTests
    {
        [Fact]
        public void CadeiaDoPaisAteAImpressora_LidaDeVoltaPelasBLs()
        {
            // Two queues, so three units contracted.
            var c = Cadeia.Criar(2);

            Assert.Contains(new PaisBL().obterPaises(), p => p.PAIS_ID == c.idPais);
            // Single holds because the new country has only the state created with it.
            Assert.Equal(c.idEstado, new EstadoBL().ObterEstado(c.idPais).Single().ESTADO_ID);
            Assert.Equal(c.idEstado, new EstadoBL().ObterEstadoCidade(c.idCidade).ESTADO_ID);
            Assert.Equal(c.idCidade, new CidadeBL().ObterCidades(c.idEstado).Single().CIDADE_ID);
            Assert.Equal(c.idCidade, new CidadeBL().ObterCidade("Cidade " + c.Tag).CIDADE_ID);
            // The schema ships the country and its 27 states: a new city is filed under state 1.
            Assert.Equal(1, new EstadoBL().ObterEstadoCidade(new CidadeBL().inserirCidade("Nova " + c.Tag, "AC")).ESTADO_ID);
            Assert.Equal(27, new EstadoBL().ObterEstado(1).Count);
            Assert.Equal("Razao " + c.Tag, new ClienteBL().obterCliente(c.idCliente).CLIENTE_RAZAO_SOCIAL);
            // The update changes the number from 10 to 11 and adds the complement "Sala 2"; the
            // next lines read both back joined by a space.
            Assert.True(new ClienteBL().atualizarCliente(c.idCliente, "Cliente " + c.Tag, "00.000.000/0001-00", "Rua " + c.Tag, 11, "Sala 2", "Razao " + c.Tag, null, "Centro", "00000-000", "0000-0000", null, c.idCidade, c.idUsuario));
            var cliente = new ClienteBL().obterCliente(c.idCliente);
            Assert.Equal("11 Sala 2", cliente.CLIENTE_NUMERO + " " + cliente.CLIENTE_COMPLEMENTO);
            // A name alone, with no company name, finds only its own client.
            Assert.Equal(new[] { c.idCliente }, new ClienteBL().obterClientes("Cliente " + c.Tag, "").Select(k => k.CLIENTE_ID));
            Assert.Contains(new ProjetoBL().obterProjeto(c.idCliente, ""), p => p.PROJETO_ID == c.idProjeto);
            Assert.Contains(new ProjetoBL().ObterListaProjetoUsuario(c.idUsuario), p => p.PROJETO_ID == c.idProjeto);
            Assert.Equal(c.idAgrupamento, new AgrupamentoBL().obterAgrupamentos(c.idProjeto, "").Single().AGRUPAMENTO_ID);
            Assert.Equal("Agrup " + c.Tag, new LocalBL().obterLocal(c.idLocal).AGRUPAMENTO.AGRUPAMENTO_DESCRICAO);
            Assert.Equal(c.idLocal, new LocalBL().obterLocalERP("ERP" + c.Tag).LOCAL_ID);
            // The site is updated with its stock flag now false and its type "Filial" in place of
            // "Sede"; the following read checks both.
            Assert.True(new LocalBL().AtualizaLocal(c.idLocal, c.idAgrupamento, c.idCidade, "Local " + c.Tag, "Centro", null, "local" + c.Tag + "@cliente.example", "Rua " + c.Tag, 1, null, false,
                "Resp " + c.Tag, null, "L" + c.Tag, null, null, "Filial", null, "ERP" + c.Tag, null, c.idUsuario));
            var local = new LocalBL().obterLocal(c.idLocal);
            Assert.Equal("False|Filial", local.LOCAL_ESTOQUE + "|" + local.LOCAL_TIPO);
            Assert.Contains(new ContratoBL().obterContratos(c.idProjeto, (int?)null), k => k.CONTRATO_ID == c.idContrato);
            Assert.Equal("Fabricante " + c.Tag, new FabricanteBL().obterFabricante(c.idFabricante).FABRICANTE_DESCRICAO);
            Assert.Equal(c.idFabricante, new EquipamentoBL().obterEquipamento(c.idEquipamento).FABRICANTE_ID);
            var tipo = new TipoEquipamentoBL().obterTipoEquipamento(c.idTipoEquipamento);
            Assert.Equal(100m, tipo.TIPO_EQUIPAMENTO_LOCACAO.Single().TIPO_EQUIPAMENTO_LOCACAO_VALOR_MENSAL);
            // Two print rows: the mono and colour prices given to Criar.
            Assert.Equal(2, new TipoEquipamentoBL().obterTipoEquipamentoImpressao(c.idTipoEquipamento).Count);
            Assert.True(tipo.TIPO_EQUIPAMENTO_COLOR);
            // The combo name is the type name, " - " and the model name, one entry per type of the
            // contract.
            Assert.Equal(new[] { "Tipo " + c.Tag + " - Modelo " + c.Tag }, new TipoEquipamentoBL().obterTipoEquipamentosCombo(c.idContrato).Select(k => k.TIPO_EQUIPAMENTO_NOME));
            // An A3 model that is not colour still prints A3 in black and white.
            Assert.True(new EquipamentoBL().inserirEquipamento(c.idFabricante, "A3 " + c.Tag, null, false, false, false, true));
            int idA3 = new EquipamentoBL().ObterListaEquipamentoAtivos(c.idFabricante, "A3 " + c.Tag).Single().EQUIPAMENTO_ID;
            Assert.Equal(2, new LORNEVIKEntities().EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL.Count(e => e.EQUIPAMENTO_ID == idA3 && e.TAMANHO_PAPEL_ID == 2));
            Assert.Equal("Local " + c.Tag, new FilaBL().obterImplantado(c.idProjeto).First().LOCAL);

            // Only the contract filter is set; both id lists are sorted because the query's order
            // is not fixed.
            var filas = new FilaBL().obterFilas(c.idContrato, null, null, null, null, null, null, null, null);
            Assert.Equal(c.Filas.Select(f => f.FILA_ID).OrderBy(i => i), filas.Select(f => f.FILA_ID).OrderBy(i => i));
            foreach (var serial in c.Seriais)
            {
                var fila = new FilaBL().obterFila(serial);
                Assert.Equal(c.idLocal, fila.LOCAL_ID);
                // The printer of each queue points back to that queue, and its inventory holds the
                // serial used to install it.
                Assert.Equal(fila.FILA_ID, fila.IMPRESSORA.FILA_ID);
                Assert.Equal(serial, fila.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL);
                Assert.Equal(c.idProjeto, fila.LOCAL.AGRUPAMENTO.PROJETO_ID);
            }
            // The manufacturer's inventory holds the two serials Criar added.
            Assert.Equal(2, new InventarioBL().ObterListaEquipamentos(c.idFabricante, null, null).Count);

            // Deployment plan and installation report of a third unit of the model at the site.
            string serialRat = "R" + c.Tag.ToUpper(), result;
            // A plan for one unit of the model at the site under the contract; the mapping is then
            // read back as the contract's only one.
            Assert.True(new MapeamentoBL().inserirMapeamento(c.idContrato, c.idEquipamento, c.idLocal, 1, DateTime.Today, null));
            var mapeamento = new MapeamentoBL().ObterListaMapeada(c.idContrato, null, null, null, null).Single();
            Assert.True(new InventarioBL().inserirInventario(c.idEquipamento, serialRat, "NF", out result), result);
            // The report records initial counter 500; AtualizarRAT changes it to 510, which is
            // read back by the RAT's own id.
            Assert.True(new RatBL().inserirRAT(mapeamento.MAPEAMENTO_ID, c.idLocal, c.idEquipamento, serialRat, "127.0.0.30", "127.0.0.1", "255.0.0.0", "Tecnico", "M1", "Fila R", "P1", null, 500, DateTime.Today, out result), result);
            Assert.Equal(serialRat, new RatBL().obterRat(mapeamento.MAPEAMENTO_ID, null, null).Single().RAT_SERIAL);
            // The RAT id comes from the list by mapping, because inserirRAT returns a bool.
            int idRat = new RatBL().obterRat(mapeamento.MAPEAMENTO_ID, null, null).Single().RAT_ID;
            Assert.True(new RatBL().AtualizarRAT(idRat, mapeamento.MAPEAMENTO_ID, c.idLocal, c.idEquipamento, serialRat, "127.0.0.30", "127.0.0.1", "255.0.0.0", "Tecnico", "M1", "Fila R", "P1", null, 510, DateTime.Today, out result), result);
            Assert.Equal(510, new RatBL().obterRat(idRat).RAT_CONTADOR_INICIAL);

            // An accessory priced for the equipment type and fitted to the first queue.
            Assert.True(new AcessorioBL().inserirAcessorio("Acessorio " + c.Tag));
            int idAcessorio = new AcessorioBL().obterAcessorio("Acessorio " + c.Tag).Single().ACESSORIO_ID;
            // The accessory costs 15.00 a month for the equipment type and is then fitted to the
            // first queue from today.
            Assert.True(new AcessorioBL().SalvarAcessorioContrato(idAcessorio, c.idTipoEquipamento, 15m));
            Assert.Equal(15m, new AcessorioBL().obterAcessorioContrato(c.idContrato).Single().TIPO_EQUIPAMENTO_ACESSORIO_VALOR_MENSAL);
            Assert.True(new AcessorioBL().inserirFilaAcessorio(c.Filas[0].FILA_ID, idAcessorio, c.idTipoEquipamento, DateTime.Today, null));
            Assert.Equal(idAcessorio, new AcessorioBL().obterListaFilaAcessorio(c.Filas[0].FILA_ID).Single().ACESSORIO_ID);
            // Priced again, the accessory is listed once for the type; with its links switched off, not at all.
            Assert.True(new AcessorioBL().SalvarAcessorioContrato(idAcessorio, c.idTipoEquipamento, 18m));
            Assert.Equal(idAcessorio, Assert.Single(new AcessorioBL().obterAcessorioEquipamento(c.idTipoEquipamento)).ACESSORIO_ID);
            // Every accessory link of the contract is switched off one by one; each call must
            // succeed.
            foreach (var link in new AcessorioBL().obterAcessorioContrato(c.idContrato))
                Assert.True(new AcessorioBL().desativarTipoAcessorio(link.TIPO_EQUIPAMENTO_ACESSORIO_ID));
            Assert.Empty(new AcessorioBL().obterAcessorioEquipamento(c.idTipoEquipamento));

            // A PC reported by the project's meter: its model has a type in a second contract (made
            // after another type, so type and contract ids differ), its mainboard is an inventory
            // serial of the model, and it gets a queue of its own.
            string placa = "PC" + c.Tag.ToUpper();
            // The PC model has every flag false, so it has neither colour nor paper sizes of its
            // own.
            Assert.True(new EquipamentoBL().inserirEquipamento(c.idFabricante, "PC " + c.Tag, null, false, false, false, false));
            int idEquipamentoPC = new EquipamentoBL().ObterListaEquipamentoAtivos(c.idFabricante, "PC " + c.Tag).Single().EQUIPAMENTO_ID;
            int idContratoPC = new ContratoBL().inserirContrato(c.idProjeto, "CPC" + c.Tag, DateTime.Today, DateTime.Today.AddYears(1), c.idUsuario, null, null, null);
            // Its return value is unused; only its insertion ahead of the PC type matters.
            new TipoEquipamentoBL().inserirTipoEquipamentoCompleto(idContratoPC, "Outro " + c.Tag, 1, 0m, c.idEquipamento, new List<EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL_DESCRICAO>());
            int idTipoPC = new TipoEquipamentoBL().inserirTipoEquipamentoCompleto(idContratoPC, "Tipo PC " + c.Tag, 1, 0m, idEquipamentoPC, new List<EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL_DESCRICAO>());
            Assert.True(new VELDAFEN.Bilhetador.BilhetadorBL().inserirBilhetador(c.idProjeto, "Bilhetador " + c.Tag, c.idUsuario));
            int idBilhetador = new VELDAFEN.Bilhetador.BilhetadorBL().obterBilhetador(c.idProjeto).BILHETADOR_ID;
            Assert.True(new InventarioBL().inserirInventario(idEquipamentoPC, placa, "NF", out result), result);
            // InserirPC must return a non-null result. The queue read back by mainboard serial
            // shows that the call also created a queue for the PC.
            Assert.NotNull(new VELDAFEN.PC.PCBL().InserirPC("chip", "fab", "PC " + c.Tag, "500GB", "8GB", placa, "cpu", DateTime.Now, "PC-" + c.Tag, idBilhetador, "00:11:22:33:44:55", "sn"));
            var filaPC = new FilaBL().obterFila(placa);
            // The queue's type is the one made for the PC model, not the "Outro" type inserted
            // before it in the same contract.
            Assert.Equal(idTipoPC, filaPC.TIPO_EQUIPAMENTO_ID);
            Assert.Equal(placa, new FilaPCBL().ObterFilaPC(filaPC.FILA_ID).FILA_PC_PLACA_MAE);
        }

        [Fact]
        public void InventarioEFila_RecusamSerialRepetidoDesconhecidoUsadoOuAlemDoContratado()
        {
            // The two contracted units leave room for one more installation.
            var c = Cadeia.Criar(1); // two units contracted, one installed
            string result, novo = "N" + c.Tag.ToUpper(), outro = "O" + c.Tag.ToUpper();
            // Installs a serial as a new queue at the site, passing 10 as the general counter and
            // 4 in the third counter slot; result receives the library's message.
            Func<string, bool> instalar = serial => new FilaBL().inserirFila(c.idTipoEquipamento, c.idContrato, c.idLocal, "Fila " + serial, null, DateTime.Today, serial, "127.0.0.40", 10, null, 4, null, null, c.idUsuario, out result);

            // A leading space and lower case still match the stored serial, so the duplicate check
            // ignores surrounding spaces and case.
            Assert.False(new InventarioBL().inserirInventario(c.idEquipamento, " " + c.Seriais[0].ToLower(), "NF", out result));
            Assert.Equal("Impressora já cadastrada!", result);
            // A serial with an inner space is found again as it was stored.
            Assert.True(new InventarioBL().inserirInventario(c.idEquipamento, "E " + c.Tag, "NF", out result), result);
            // The same serial, inner space included, is refused the second time.
            Assert.False(new InventarioBL().inserirInventario(c.idEquipamento, "E " + c.Tag, "NF", out result));
            // The serial is not in the inventory yet, so the queue insert is refused.
            Assert.False(instalar(novo));
            Assert.Equal("Não existe esse numero de série em nosso inventário!", result);
            // The first chain serial already sits in a queue.
            Assert.False(instalar(c.Seriais[0]));
            Assert.Equal("Esta numero de série já esta sendo utilizado por outro equipamento!", result);

            // Both serials now exist, so the remaining checks are the contract limit and the A3
            // counters.
            Assert.True(new InventarioBL().inserirInventario(c.idEquipamento, novo, "NF", out result), result);
            Assert.True(new InventarioBL().inserirInventario(c.idEquipamento, outro, "NF", out result), result);
            // An A3 model gets its A3 reading at installation.
            var db = new LORNEVIKEntities();
            db.EQUIPAMENTO.Single(e => e.EQUIPAMENTO_ID == c.idEquipamento).EQUIPAMENTO_A3 = true;
            db.SaveChanges();
            Assert.True(instalar(novo), result);
            // On success result is left empty.
            Assert.Equal("", result);
            int idNovo = new FilaBL().obterFila(novo).IMPRESSORA_ID;
            // Two physical counter rows are expected for the new printer: type 1 with 10 and type
            // 4 with 4, the values the lambda passed.
            Assert.Equal(new[] { "1:10", "4:4" }, db.CONTADOR_FISICO.Where(l => l.IMPRESSORA_ID == idNovo).OrderBy(l => l.TIPO_CONTADOR_ID).ToList().Select(l => l.TIPO_CONTADOR_ID + ":" + l.CONTADOR_FISICO_QUANTIDADE));
            // With two units contracted and two installed, the third install is refused.
            Assert.False(instalar(outro));
            Assert.Equal("Excedeu o numero de equipamentos contratados!", result);
            Assert.Equal(2, new FilaBL().obterFilas(c.idContrato, null, null, null, null, null, c.idLocal, null, null).Count);
            // Both contracted units are in queues: no installation report is taken for a third.
            Assert.False(new RatBL().inserirRAT(null, c.idLocal, c.idEquipamento, outro, "127.0.0.42", null, null, "Tecnico", "M1", "Fila", null, null, 0, DateTime.Today, out result));
            Assert.Equal("Excedeu o numero de equipamentos contratados!", result);

            // After a swap each printer counts up to its own reading: 1000 to 1500 on the one taken out,
            // 200 to 260 on the one put in.
            Assert.True(new FilaBL().RealizaTrocaImpressora(new FilaBL().obterFila(c.Filas[0].FILA_ID), DateTime.Today, "1500", null, outro, "200", null, null, out result, c.idUsuario), result);
            // A new reading of 260 gives (1500 − 1000) + (260 − 200) = 500 + 60 = 560 pages for
            // the queue.
            Assert.Equal(560, new FilaBL().obteQtdeImpressa(c.Filas[0].FILA_ID, 260));
        }

        [Fact]
        public void Mapeamento_LimitaOsRatsEFicaPresoAosInstalados()
        {
            // No queues, so one unit is contracted and none installed.
            var c = Cadeia.Criar(0);
            string result, s1 = "R1" + c.Tag.ToUpper(), s2 = "R2" + c.Tag.ToUpper();
            Assert.True(new InventarioBL().inserirInventario(c.idEquipamento, s1, "NF", out result), result);
            Assert.True(new InventarioBL().inserirInventario(c.idEquipamento, s2, "NF", out result), result);
            // The plan allows one unit of the model at the site.
            Assert.True(new MapeamentoBL().inserirMapeamento(c.idContrato, c.idEquipamento, c.idLocal, 1, null, null));
            int idMapeamento = new MapeamentoBL().ObterListaMapeada(c.idContrato, null, null, null, null).Single().MAPEAMENTO_ID;
            // Adds an installation report for a serial under the mapping; result receives the
            // library's message.
            Func<string, bool> rat = serial => new RatBL().inserirRAT(idMapeamento, c.idLocal, c.idEquipamento, serial, "127.0.0.41", null, null, "Tecnico", "M1", "Fila", null, null, 0, DateTime.Today, out result);

            Assert.False(rat("X" + c.Tag));
            Assert.Equal("Não existe esse numero de série em nosso inventário!", result);
            // The first report fills the mapping's quantity of 1, so the second serial is refused.
            Assert.True(rat(s1), result);
            Assert.False(rat(s2));
            Assert.Equal("Excedido o numero de equipamentos desse modelo na distribuição!", result);

            // A mapping that already has a report cannot be switched off.
            Assert.False(new MapeamentoBL().desativarMapeamento(idMapeamento, out result));
            Assert.Equal("Esse mapeamento já possui equipamentos instalados e por isso não pode ser excluidos!", result);
            int idOutroContrato = new ContratoBL().inserirContrato(c.idProjeto, "D" + c.Tag, DateTime.Today, DateTime.Today.AddYears(1), c.idUsuario, null, null, null);
            // Moving the mapping to another contract is refused, and the next line shows the
            // contract unchanged.
            Assert.False(new MapeamentoBL().AtualizarMapeamento(idMapeamento, idOutroContrato, c.idEquipamento, c.idLocal, 1, null, null, out result));
            Assert.Equal(c.idContrato, new MapeamentoBL().obterMapeamento(idMapeamento).CONTRATO_ID);
            // The same contract with quantity 3 is accepted and stored.
            Assert.True(new MapeamentoBL().AtualizarMapeamento(idMapeamento, c.idContrato, c.idEquipamento, c.idLocal, 3, null, null, out result), result);
            Assert.Equal(3, new MapeamentoBL().obterMapeamento(idMapeamento).MAPEAMENTO_QUANTIDADE);
        }

        [Fact]
        public void DesativarContrato_RetiraAsFilasESuasImpressoras()
        {
            var c = Cadeia.Criar(2);
            // A queue of another contract at the same site stays.
            string result, serialOutro = "O" + c.Tag.ToUpper();
            // A second contract in the same project, with a one-unit type using the same model.
            int idOutroContrato = new ContratoBL().inserirContrato(c.idProjeto, "D" + c.Tag, DateTime.Today, DateTime.Today.AddYears(1), c.idUsuario, null, null, null);
            int idOutroTipo = new TipoEquipamentoBL().inserirTipoEquipamentoCompleto(idOutroContrato, "Outro " + c.Tag, 1, 0m, c.idEquipamento, new List<EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL_DESCRICAO>());
            Assert.True(new InventarioBL().inserirInventario(c.idEquipamento, serialOutro, "NF", out result), result);
            // Its queue is at the chain's site, so only the contract tells the queues apart.
            Assert.True(new FilaBL().inserirFila(idOutroTipo, idOutroContrato, c.idLocal, "Fila " + serialOutro, null, DateTime.Today, serialOutro, "127.0.0.43", 10, null, null, null, null, c.idUsuario, out result), result);
            // Deactivating the contract must drop its two queues and their printers but leave the
            // other contract's queue.
            Assert.True(new ContratoBL().desativarContrato(c.idContrato, DateTime.Today));

            Assert.False(new ContratoBL().obterContrato(c.idContrato).CONTRATO_ATIVO);
            Assert.Empty(new FilaBL().obterFilas(c.idContrato, null, null, null, null, null, null, null, null));
            foreach (var serial in c.Seriais)
                Assert.Null(new FilaBL().obterFila(serial));
            Assert.NotNull(new FilaBL().obterFila(serialOutro));
        }
    }
}
