/*
 * Builds one shared graph of uniquely named rows in the database and checks that the registry list
 * methods of the BL classes return exactly the rows of that graph. xUnit creates the Cadastro
 * fixture once for the class and hands it to each test through the constructor, so the three tests
 * only read its rows and never change them. Cadastro inserts parents before children with one save
 * per row, so every generated key is known before a dependent row uses it. The counters, dates and
 * quantities the tests expect follow from the values Cadastro writes, traced at each assertion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VELDAFEN.Agrupamento;
using VELDAFEN.BilhetagemLogica;
using VELDAFEN.Chamado;
using VELDAFEN.Cliente;
using VELDAFEN.Consumivel;
using VELDAFEN.Equipamento;
using VELDAFEN.Fila;
using VELDAFEN.Implantacao;
using VELDAFEN.Impressora;
using VELDAFEN.Local;
using VELDAFEN.Seguranca;
using WELMERA;
using Xunit;

namespace LORNEVIK.Tests
{
    /// <summary>
    /// The list methods of the registry DAOs, through the BL, against the local PostgreSQL server
    /// (scripts/db.sh), with a graph of unique rows inserted once for the class.
    /// </summary>
    public class DaoRegistryTests : IClassFixture<DaoRegistryTests.Cadastro>
    {
        /// <summary>
        /// The fixture shared by all tests of the class; its rows are read, never modified, so the
        /// tests may run in any order.
        /// </summary>
        private readonly Cadastro c;
        public DaoRegistryTests(Cadastro cadastro) { c = cadastro; }

        /// <summary>
        /// The same bounds Cadastro uses for its toner, physical and consumable readings, so the
        /// periods queried here line up with the inserted rows.
        /// </summary>
        private static readonly DateTime Jan1 = new DateTime(2020, 1, 1), Fev1 = new DateTime(2020, 2, 1);

        [Fact]
        public void FilasPorSerialFiltroStatusERanking()
        {
            var bl = new FilaBL();
            // Serial1 exists only on Impressora1's inventory row, so the lookup by serial has to
            // land on Fila1.
            Assert.Equal(c.Fila1.FILA_ID, bl.obterFila(c.Serial1).FILA_ID);
            // Fila1's printer is the network one and Fila2's the USB one; with this true argument
            // only Fila1 comes back for the project.
            Assert.Equal(new[] { c.Fila1.FILA_ID }, bl.obterFilas(null, null, null, c.Projeto.PROJETO_ID, null, null, null, true, null).Select(f => f.FILA_ID));
            // Both queues were created in the same Local of the same client, so filtering by
            // client and location gives two.
            Assert.Equal(2, bl.obterFilas(null, null, c.Cliente.CLIENTE_ID, null, null, null, c.Local.LOCAL_ID, null, null).Count);

            // Fila1's toner has readings of 90 at Jan1 and 40 at Jan1 plus 20 days, so the latest
            // is 40; its physical readings are 1000 at Jan1 plus 5 days and 1500 at Jan1 plus 25
            // days, so the last counter is 1500.
            var status = bl.statusFila(c.Projeto.PROJETO_ID, null, null, null, null);
            var s1 = status.Single(s => s._FILA_ID == c.Fila1.FILA_ID);
            Assert.Equal(c.Toner.TONER_ID, s1._TONER_ID);
            Assert.Equal(40, s1._TONER_CONTADOR_ULTIMA_BILHETAGEM);
            Assert.Equal(1500, s1._ULTIMO_CONTADOR);
            // Only Impressora1 got a TONER row, so Fila2's status carries no toner.
            Assert.Null(status.Single(s => s._FILA_ID == c.Fila2.FILA_ID)._TONER_ID);

            // With the cutoff at 2020-01-15, the reading of 1000 (Jan1 plus 5 days) falls before
            // it and the one of 1500 (Jan1 plus 25 days) after it, so the last counter is 1000.
            var manual = bl.FilasBilhetagemManual(null, c.Projeto.PROJETO_ID, null, null, null, new DateTime(2020, 1, 15));
            Assert.Equal(1000, manual.Single(s => s._FILA_ID == c.Fila1.FILA_ID)._ULTIMO_CONTADOR);

            // Between Jan1 and Fev1 Impressora1 went from 1000 to 1500, giving 500 pages;
            // Impressora2 has no physical readings, so the ranking holds only one printer.
            var ranking = Assert.Single(bl.obterRankingImpressora(c.Projeto.PROJETO_ID, null, null, Jan1, Fev1));
            Assert.Equal(c.Serial1, ranking.SERIAL);
            Assert.Equal(500, ranking.PAG_TOTAL);
        }

        [Fact]
        public void ConsumiveisEstoqueEAlertasPorLocalProjetoEImpressora()
        {
            var bl = new ConsumivelBL();
            // Toner1 and Kit are both linked to the Equipamento through CONSUMIVEL_EQUIPAMENTO;
            // the boolean picks which of the two the location lists.
            Assert.Equal(new[] { c.Toner1.CONSUMIVEL_ID }, bl.obterListaConsumiveisLocal(c.Local.LOCAL_ID, false).Select(x => x.CONSUMIVEL_ID));
            Assert.Equal(new[] { c.Kit.CONSUMIVEL_ID }, bl.obterListaConsumiveisLocal(c.Local.LOCAL_ID, true).Select(x => x.CONSUMIVEL_ID));
            // Papel is tied to no equipment, only to the contract through CONTRATO_CONSUMIVEL, and
            // that is how it reaches the project.
            Assert.Equal(new[] { c.Papel.CONSUMIVEL_ID }, bl.obterConsumiveisProjeto(c.Projeto.PROJETO_ID).Select(x => x.CONSUMIVEL_ID));

            // The only stock row is Toner1's, 5 units at Local; with 2 as the last argument no
            // stock row matches and the result is null.
            Assert.Equal(5, new EstoqueBL().obterEstoqueConsumivel(c.Local.LOCAL_ID, c.Impressora1.IMPRESSORA_ID, 1).ESTOQUE_CLIENTE_QTDE);
            Assert.Null(new EstoqueBL().obterEstoqueConsumivel(c.Local.LOCAL_ID, c.Impressora1.IMPRESSORA_ID, 2));

            // The kit's consumable counter on Impressora1 and its withdrawal alert share the
            // serial "K" plus the suffix, which is what ties the single alert to Serial1.
            var alerta = Assert.Single(new AlertaBL().obterAlertas(c.Serial1, 2, null, null));
            Assert.Equal(c.Kit.CONSUMIVEL_ID, alerta.CONSUMIVEL_ID);
        }

        [Fact]
        public void CadastrosAlcancadosPeloUsuarioPerfilOuCodigo()
        {
            // Usuario reaches the client only through its USUARIO_PROJETO row: project, then the
            // project's client.
            Assert.Equal(new[] { c.Cliente.CLIENTE_ID }, new ClienteBL().obterClientes(c.Usuario.USUARIO_ID).Select(x => x.CLIENTE_ID));
            // SemAcesso has no profile and no project link, so it reaches no client at all.
            Assert.Empty(new ClienteBL().obterClientesCombo(c.SemAcesso.USUARIO_ID));
            // The location is reached through the project's grouping, which owns Local.
            Assert.Equal(new[] { c.Local.LOCAL_ID }, new LocalBL().obterLocaisUsuario(c.Usuario.USUARIO_ID).Select(x => x.LOCAL_ID));
            // The equipment is reached through the contract's TIPO_EQUIPAMENTO row, the contract
            // being the one on the user's USUARIO_PROJETO link.
            Assert.Equal(new[] { c.Equipamento.EQUIPAMENTO_ID }, new EquipamentoBL().ObterListaEquipamentoContratoUsuario(c.Usuario.USUARIO_ID).Select(x => x.EQUIPAMENTO_ID));
            Assert.Equal(new[] { c.Usuario.USUARIO_ID }, new GrupoAtendimentoBL().ObterTecnicosGrupo(c.Grupo.GRUPO_ATENDIMENTO_ID).Select(x => x.USUARIO_ID));
            // Of the two modules created, only Modulo has an object granted to Perfil; the other
            // one must not appear.
            Assert.Equal(new[] { c.Modulo.MODULO_ID }, new ObjetoBL().obterListaModulo(c.Perfil.PERFIL_ID).Select(x => x.MODULO_ID));
            // The lookup goes by the location's ERP code and returns the grouping that owns that
            // location.
            Assert.Equal(new[] { c.Agrupamento.AGRUPAMENTO_ID }, new AgrupamentoBL().obterAgrupamentoERP(c.Local.LOCAL_CODIGO_ERP).Select(x => x.AGRUPAMENTO_ID));
        }


        /// <summary>
        /// One client, project, grouping and location read by one meter, with two printers (network
        /// and USB) in two queues, a service group, supplies, stock, counters and users.
        /// </summary>
        public class Cadastro
        {
            /// <summary>
            /// Ten hex characters of a new Guid per fixture instance; every name, login and serial
            /// below carries them, so rows left in the same database by other runs never match the
            /// filters of these tests.
            /// </summary>
            public string Sufixo = Guid.NewGuid().ToString("N").Substring(0, 10);
            /// <summary>
            /// Derived from Sufixo in the constructor; each is stored on the inventory row of its
            /// printer.
            /// </summary>
            public string Serial1, Serial2;
            public CLIENTE Cliente; public PROJETO Projeto; public AGRUPAMENTO Agrupamento; public LOCAL Local;
            public EQUIPAMENTO Equipamento; public CONTRATO Contrato; public TIPO_EQUIPAMENTO TipoEquipamento;
            public IMPRESSORA Impressora1, Impressora2; public FILA Fila1, Fila2; public TONER Toner;
            public USUARIO Usuario, SemAcesso; public PERFIL Perfil; public MODULO Modulo; public GRUPO_ATENDIMENTO Grupo;
            public CONSUMIVEL Toner1, Kit, Papel;

            /// <summary>
            /// Each row is saved in its own context right away, so the generated key is set on the
            /// returned object before the next row refers to it.
            /// </summary>
            private T Novo<T>(T obj) where T : class
            {
                using (var db = new LORNEVIKEntities())
                {
                    db.Set<T>().Add(obj);
                    db.SaveChanges();
                }
                return obj;
            }

            public Cadastro()
            {
                // instalacao is the installation date of printers and queues and the start of the
                // contract.
                DateTime agora = DateTime.Now, instalacao = new DateTime(2019, 12, 1);
                Serial1 = "S1" + Sufixo.ToUpper(); Serial2 = "S2" + Sufixo.ToUpper();

                // Country, state and city come first because client and location both point at the
                // city.
                var pais = Novo(new PAIS { PAIS_DESCRICACAO = "P" + Sufixo });
                var estado = Novo(new ESTADO { ESTADO_NOME = "E" + Sufixo, PAIS_ID = pais.PAIS_ID });
                var cidade = Novo(new CIDADE { CIDADE_NOME = "C" + Sufixo, ESTADO_ID = estado.ESTADO_ID });
                Cliente = Novo(new CLIENTE { CLIENTE_NOME = "Cli" + Sufixo, CLIENTE_ATIVO = true, CIDADE_ID = cidade.CIDADE_ID, CLIENTE_DATA_CADASTRO = agora });
                Projeto = Novo(new PROJETO { PROJETO_NOME = "Proj" + Sufixo, CLIENTE_ID = Cliente.CLIENTE_ID, PROJETO_ATIVO = true, PROJETO_DATA_CADASTRO = agora });
                Agrupamento = Novo(new AGRUPAMENTO { AGRUPAMENTO_DESCRICAO = "Agr" + Sufixo, PROJETO_ID = Projeto.PROJETO_ID, AGRUPAMENTO_ATIVO = true, AGRUPAMENTO_DATA_CADASTRO = agora });
                Local = Novo(new LOCAL { LOCAL_NOME = "Loc" + Sufixo, AGRUPAMENTO_ID = Agrupamento.AGRUPAMENTO_ID, CIDADE_ID = cidade.CIDADE_ID, LOCAL_ATIVO = true,
                                         LOCAL_DATA_CADASTRO = agora, LOCAL_CODIGO_ERP = "ERP" + Sufixo });

                var fabricante = Novo(new FABRICANTE { FABRICANTE_DESCRICAO = "F" + Sufixo, FABRICANTE_ATIVO = true, FABRICANTE_DATA_CADASTRO = agora });
                Equipamento = Novo(new EQUIPAMENTO { EQUIPAMENTO_DESCRICAO = "Eq" + Sufixo, EQUIPAMENTO_ATIVO = true, FABRICANTE_ID = fabricante.FABRICANTE_ID, EQUIPAMENTO_DATA_CADASTRO = agora });
                Perfil = Novo(new PERFIL { PERFIL_NOME = "Pf" + Sufixo, PERFIL_ATIVO = true });
                Usuario = Novo(new USUARIO { USUARIO_NOME = "U" + Sufixo, USUARIO_LOGIN = "u" + Sufixo, USUARIO_ATIVO = true, PERFIL_ID = Perfil.PERFIL_ID });
                SemAcesso = Novo(new USUARIO { USUARIO_NOME = "W" + Sufixo, USUARIO_LOGIN = "w" + Sufixo, USUARIO_ATIVO = true });
                // The contract runs three years from instalacao and belongs to the project and to
                // Usuario.
                Contrato = Novo(new CONTRATO { CONTRATO_NUMERO = "Ct" + Sufixo, CONTRATO_ATIVO = true, CONTRATO_DATA_CADASTRO = agora, CONTRATO_INICIO = instalacao,
                                               CONTRATO_FIM = instalacao.AddYears(3), PROJETO_ID = Projeto.PROJETO_ID, TIPO_CONTRATO_ID = 1, USUARIO_ID = Usuario.USUARIO_ID });
                // The equipment type ties the Equipamento to the contract; both queues use it.
                TipoEquipamento = Novo(new TIPO_EQUIPAMENTO { TIPO_EQUIPAMENTO_NOME = "T" + Sufixo, CONTRATO_ID = Contrato.CONTRATO_ID, EQUIPAMENTO_ID = Equipamento.EQUIPAMENTO_ID,
                                                              TIPO_EQUIPAMENTO_DATA_CADASTRO = agora, TIPO_EQUIPAMENTO_ATIVO = true });
                // This single row is what lets Usuario reach the client, the location and the
                // equipment in the third test.
                Novo(new USUARIO_PROJETO { USUARIO_ID = Usuario.USUARIO_ID, PROJETO_ID = Projeto.PROJETO_ID, CONTRATO_ID = Contrato.CONTRATO_ID });

                // true gives Impressora1 a network address and false gives Impressora2 "USB" with
                // no network flag.
                Impressora1 = NovaImpressora(Serial1, true, out Fila1, instalacao, agora);
                Impressora2 = NovaImpressora(Serial2, false, out Fila2, instalacao, agora);
                // The only toner, on Impressora1; Fila2 therefore has none in the queue status.
                Toner = Novo(new TONER { IMPRESSORA_ID = Impressora1.IMPRESSORA_ID, TIPO_TONER_ID = 1, TONER_ATIVO = true, TONER_DATA_CADASTRO = agora, TONER_SERIAL = "TN" + Sufixo });
                // Two toner readings, the later one (40) being the one the queue status reports.
                Novo(new CONTADOR_TONER { TONER_ID = Toner.TONER_ID, CONTADOR_TONER_QTDE = 90, CONTADOR_TONER_DATA = Jan1, CONTADOR_TONER_DATA_LEITURA = Jan1 });
                Novo(new CONTADOR_TONER { TONER_ID = Toner.TONER_ID, CONTADOR_TONER_QTDE = 40, CONTADOR_TONER_DATA = Jan1.AddDays(20), CONTADOR_TONER_DATA_LEITURA = Jan1.AddDays(20) });
                // Each tuple is a day offset from Jan1 and a page count: 1000 at day 5 and 1500 at
                // day 25, the values the queue status, the manual billing cutoff and the ranking
                // are checked against.
                foreach (var leitura in new[] { Tuple.Create(5, 1000), Tuple.Create(25, 1500) })
                    Novo(new CONTADOR_FISICO { IMPRESSORA_ID = Impressora1.IMPRESSORA_ID, TIPO_CONTADOR_ID = 1, CONTADOR_FISICO_QUANTIDADE = leitura.Item2,
                                               CONTADOR_FISICO_DATA = Jan1.AddDays(leitura.Item1), CONTADOR_FISICO_DATA_REGISTRO = agora });

                // A service group of the user.
                Grupo = Novo(new GRUPO_ATENDIMENTO { GRUPO_ATENDIMENTO_DESCRICAO = "G" + Sufixo, GRUPO_ATENDIMENTO_ATIVO = true });
                // Links Usuario to the group, making it the only technician the group lists.
                Novo(new USUARIO_GRUPO { USUARIO_ID = Usuario.USUARIO_ID, GRUPO_ATENDIMENTO_ID = Grupo.GRUPO_ATENDIMENTO_ID });

                // Supplies: a toner and a maintenance kit of the device, paper of the contract.
                Toner1 = Novo(new CONSUMIVEL { CONSUMIVEL_DESCRICAO = "Tn" + Sufixo, TIPO_CONSUMIVEL_ID = 1, TIPO_TONER_ID = 1 });
                Kit = Novo(new CONSUMIVEL { CONSUMIVEL_DESCRICAO = "Kit" + Sufixo, TIPO_CONSUMIVEL_ID = 3, TIPO_TONER_ID = 1 });
                Papel = Novo(new CONSUMIVEL { CONSUMIVEL_DESCRICAO = "Pap" + Sufixo, TIPO_CONSUMIVEL_ID = 2, TIPO_TONER_ID = 1 });
                // Toner1 and Kit are tied to the equipment, Papel only to the contract, which is
                // what splits them between the location and project queries.
                Novo(new CONSUMIVEL_EQUIPAMENTO { CONSUMIVEL_ID = Toner1.CONSUMIVEL_ID, EQUIPAMENTO_ID = Equipamento.EQUIPAMENTO_ID, CONSUMIVEL_EQUIPAMENTO_BUSCA = "Black" });
                Novo(new CONSUMIVEL_EQUIPAMENTO { CONSUMIVEL_ID = Kit.CONSUMIVEL_ID, EQUIPAMENTO_ID = Equipamento.EQUIPAMENTO_ID });
                Novo(new CONTRATO_CONSUMIVEL { CONSUMIVEL_ID = Papel.CONSUMIVEL_ID, CONTRATO_ID = Contrato.CONTRATO_ID });
                // The only stock row, 5 units of Toner1 at Local.
                Novo(new ESTOQUE_CLIENTE { CONSUMIVEL_ID = Toner1.CONSUMIVEL_ID, LOCAL_ID = Local.LOCAL_ID, ESTOQUE_CLIENTE_QTDE = 5, ESTOQUE_CLIENTE_ULT_ATUALIZACAO = agora });
                // The kit counter on Impressora1 and the alert below share the serial "K" plus the
                // suffix; that shared serial ties the alert to the printer.
                Novo(new CONTADOR_CONSUMIVEL { CONSUMIVEL_ID = Kit.CONSUMIVEL_ID, IMPRESSORA_ID = Impressora1.IMPRESSORA_ID, CONTADOR_CONSUMIVEL_SERIAL = "K" + Sufixo,
                                               CONTADOR_CONSUMIVEL_DATA_ATUAL = Jan1, CONTADOR_CONSUMIVEL_PREVISAO_TERMINO = Fev1 });
                Novo(new ALERTA_RETIRADA_CONSUMIVEL { CONSUMIVEL_ID = Kit.CONSUMIVEL_ID, CONSUMIVEL_SERIAL = "K" + Sufixo, ALERTA_RETIRADA_CONSUMIVEL_QTDE = 30, ALERTA_RETIRADA_CONSUMIVEL_DATA = Jan1 });

                // Security: a module with an object granted to the profile, and one without.
                Modulo = Novo(new MODULO { MODULO_NOME = "M" + Sufixo, MODULO_ORDEM_MENU = 1 });
                Novo(new MODULO { MODULO_NOME = "N" + Sufixo, MODULO_ORDEM_MENU = 2 });
                var objeto = Novo(new OBJETO { OBJETO_NOME = "O" + Sufixo, MODULO_ID = Modulo.MODULO_ID });
                // The grant of the object to Perfil is what makes Modulo, and only Modulo, show in
                // the profile's module list.
                Novo(new PERFIL_OBJETO { PERFIL_ID = Perfil.PERFIL_ID, OBJETO_ID = objeto.OBJETO_ID, FUNCIONALIDADE = 1 });
            }

            // A printer and its queue point at each other: the printer is saved first, then the
            // queue, then the printer's FILA_ID.
            private IMPRESSORA NovaImpressora(string serial, bool rede, out FILA fila, DateTime instalacao, DateTime agora)
            {
                // The serial lives on the inventory row, which the printer points at; this is how
                // the tests find printers and queues by serial.
                var inventario = Novo(new INVENTARIO { INVENTARIO_SERIAL = serial, EQUIPAMENTO_ID = Equipamento.EQUIPAMENTO_ID, INVENTARIO_DATA_CADASTRO = agora, INVENTARIO_EM_USO = true, INVENTARIO_ATIVO = true });
                using (var db = new LORNEVIKEntities())
                {
                    // The printer is saved first to obtain its key, which the queue needs.
                    var imp = db.IMPRESSORAs.Add(new IMPRESSORA { INVENTARIO_ID = inventario.INVENTARIO_ID, IMPRESSORA_IP = rede ? "127.0.0.9" : "USB", IMPRESSORA_REDE = rede,
                                                                  IMPRESSORA_ATIVA = true, IMPRESSORA_DATA_INSTALACAO = instalacao, IMPRESSORA_DATA_CADASTRO = agora });
                    db.SaveChanges();
                    fila = db.FILA.Add(new FILA { FILA_NOME = "Fila" + serial, LOCAL_ID = Local.LOCAL_ID, IMPRESSORA_ID = imp.IMPRESSORA_ID, TIPO_EQUIPAMENTO_ID = TipoEquipamento.TIPO_EQUIPAMENTO_ID,
                                                  FILA_ATIVO = true, FILA_DATA_INSTALACAO = instalacao, FILA_DATA_CADASTRO = agora });
                    db.SaveChanges();
                    // Saved a third time to close the loop back from the printer to its queue.
                    imp.FILA_ID = fila.FILA_ID;
                    db.SaveChanges();
                    return imp;
                }
            }
        }
    }
}
