/*
 * Integration tests for the billing, rental, print and approval queries, run against a real
 * database mostly through the business-layer classes. NovoCenario builds one complete billing
 * graph under a fresh tag, saves it in its own context and returns the entities so tests can read
 * their generated IDs. Three of the tests then open a second context to add rows (access grants,
 * counter readings, extra billing rows, approvals) before calling the BL methods. Every expected
 * value is derived from the scenario's fixed counters and prices, so changing a quantity or price
 * in NovoCenario changes totals asserted across all four tests.
 */
using System;
using System.Linq;
using VELDAFEN.Faturamento;
using WELMERA;
using WELMERA.Faturamento;
using Xunit;

namespace LORNEVIK.Tests
{
    /// <summary>
    /// The billing and approval queries (FaturamentoDAO, FaturamentoAprovacaoDAO,
    /// FaturamentoLocacaoDAO, FaturamentoImpressaoDAO) through their BLs, on the
    /// local PostgreSQL (scripts/db.sh). Each test builds its own project, told apart by a fresh tag.
    /// </summary>
    public class DaoFaturamentoTests
    {
        /// <summary>
        /// One contract with two groups (A, B), one site, queue and printer in each, and one billing
        /// period: printer A 2000 mono pages, printer B 1000 mono and 200 colour pages, at 0.05 and
        /// 0.20 a page; rental rows of 100 (A) and 50 (B); general counter positions 3000 (A) and
        /// 1500 (B), colour 400 (B).
        /// </summary>
        class Cenario
        {
            /// <summary>
            /// Suffix appended to every name, the contract number and both serials ("S" + "A"/"B" +
            /// tag), so lookups by name or serial find only this test's rows.
            /// </summary>
            public string Tag;
            public PROJETO Projeto;
            public CONTRATO Contrato;
            public USUARIO Usuario;
            /// <summary>
            /// Each site gets its own group (AGRUPAMENTO) from novoLocal, which is what lets the
            /// tests split access and approval between A and B.
            /// </summary>
            public LOCAL LocalA, LocalB;
            public FILA FilaA, FilaB;
            public FATURAMENTO Faturamento;
        }

        static Cenario NovoCenario()
        {
            // Ten hex characters from a GUID formatted without hyphens, long enough that parallel
            // or repeated runs do not collide on names or serials.
            var tag = Guid.NewGuid().ToString("N").Substring(0, 10);
            // One shared timestamp so every creation date and the billing period boundaries line
            // up exactly.
            var agora = DateTime.Now;
            var db = new LORNEVIKEntities();
            var c = new Cenario { Tag = tag };
            // One city, state and country chain is shared by the client and both sites; it is
            // saved through navigation properties rather than added directly.
            var cidade = new CIDADE { CIDADE_NOME = "Cidade " + tag, ESTADO = new ESTADO { ESTADO_NOME = "Estado " + tag, PAIS = new PAIS { PAIS_DESCRICACAO = "Pais " + tag } } };
            c.Projeto = new PROJETO
            {
                PROJETO_NOME = "Projeto " + tag, PROJETO_ATIVO = true, PROJETO_DATA_CADASTRO = agora,
                CLIENTE = new CLIENTE { CLIENTE_NOME = "Cliente " + tag, CLIENTE_ATIVO = true, CLIENTE_DATA_CADASTRO = agora, CIDADE = cidade }
            };
            c.Usuario = new USUARIO { USUARIO_LOGIN = "u" + tag, USUARIO_NOME = "Usuario " + tag, USUARIO_ATIVO = true };
            c.Contrato = new CONTRATO
            {
                CONTRATO_NUMERO = tag, CONTRATO_ATIVO = true, CONTRATO_DATA_CADASTRO = agora, CONTRATO_INICIO = agora.AddYears(-1), CONTRATO_FIM = agora.AddYears(1),
                TIPO_CONTRATO_ID = 1, PROJETO = c.Projeto, USUARIO = c.Usuario
            };
            var fabricante = new FABRICANTE { FABRICANTE_DESCRICAO = "Fabricante " + tag, FABRICANTE_ATIVO = true, FABRICANTE_DATA_CADASTRO = agora };
            // The manufacturer is saved first so its generated FABRICANTE_ID exists when the
            // equipment below refers to it by scalar ID rather than by navigation.
            db.FABRICANTE.Add(fabricante);
            db.SaveChanges();
            var equipamento = new EQUIPAMENTO { EQUIPAMENTO_DESCRICAO = "Equip " + tag, EQUIPAMENTO_ATIVO = true, EQUIPAMENTO_COLORIDO = true, EQUIPAMENTO_DATA_CADASTRO = agora, FABRICANTE_ID = fabricante.FABRICANTE_ID };
            // The type is shared by both queues, so its prices and monthly rent apply to printers
            // A and B alike.
            var tipo = new TIPO_EQUIPAMENTO { TIPO_EQUIPAMENTO_NOME = "Tipo " + tag, TIPO_EQUIPAMENTO_DATA_CADASTRO = agora, TIPO_EQUIPAMENTO_QTDE_CONTRATADA = 2, EQUIPAMENTO = equipamento, CONTRATO = c.Contrato };
            // 50 per thousand pages gives the 0.05 per-page mono price; the colour row below gives
            // 0.20 from 200.
            var mono = new TIPO_EQUIPAMENTO_VALOR_IMPRESSAO { TIPO_EQUIPAMENTO = tipo, TAMANHO_PAPEL_ID = 1, TIPO_IMPRESSAO_ID = 1, TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_VALOR_MILHEIRO = 50, TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ATIVO = true, TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_DATA_CADASTRO = agora };
            var color = new TIPO_EQUIPAMENTO_VALOR_IMPRESSAO { TIPO_EQUIPAMENTO = tipo, TAMANHO_PAPEL_ID = 1, TIPO_IMPRESSAO_ID = 3, TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_VALOR_MILHEIRO = 200, TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ATIVO = true, TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_DATA_CADASTRO = agora };
            db.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.Add(mono);
            db.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.Add(color);
            // Monthly rent of 100 per queue of this type; it reappears as ValorEquipamento 100 in
            // the final report and as 2 × 100 = 200 in the forecast.
            db.TIPO_EQUIPAMENTO_LOCACAO.Add(new TIPO_EQUIPAMENTO_LOCACAO { TIPO_EQUIPAMENTO = tipo, TIPO_EQUIPAMENTO_LOCACAO_VALOR_MENSAL = 100, TIPO_EQUIPAMENTO_LOCACAO_ATIVO = true, TIPO_EQUIPAMENTO_LOCACAO_DATA_CADASTRO = agora });

            // Each call creates a site plus its own group under the scenario's project.
            Func<string, LOCAL> novoLocal = nome => new LOCAL
            {
                LOCAL_NOME = nome + " " + tag, LOCAL_ATIVO = true, LOCAL_DATA_CADASTRO = agora, CIDADE = cidade,
                AGRUPAMENTO = new AGRUPAMENTO { AGRUPAMENTO_DESCRICAO = "Agrup " + nome + " " + tag, AGRUPAMENTO_ATIVO = true, AGRUPAMENTO_DATA_CADASTRO = agora, PROJETO = c.Projeto }
            };
            // Builds a queue installed two months ago with a new printer and inventory entry; the
            // IP and serial distinguish A from B.
            Func<string, LOCAL, string, FILA> novaFila = (nome, local, ip) => new FILA
            {
                FILA_NOME = "Fila " + nome + " " + tag, FILA_ATIVO = true, FILA_DATA_CADASTRO = agora, FILA_DATA_INSTALACAO = agora.AddMonths(-2), LOCAL = local, TIPO_EQUIPAMENTO = tipo,
                IMPRESSORA = new IMPRESSORA
                {
                    IMPRESSORA_IP = ip, IMPRESSORA_REDE = true, IMPRESSORA_ATIVA = true, IMPRESSORA_DATA_CADASTRO = agora, IMPRESSORA_DATA_INSTALACAO = agora.AddMonths(-2),
                    INVENTARIO = new INVENTARIO { INVENTARIO_SERIAL = "S" + nome + tag, INVENTARIO_DATA_CADASTRO = agora, INVENTARIO_EM_USO = true, EQUIPAMENTO = equipamento }
                }
            };
            c.LocalA = novoLocal("A");
            c.LocalB = novoLocal("B");
            c.FilaA = novaFila("A", c.LocalA, "127.0.0.21");
            c.FilaB = novaFila("B", c.LocalB, "127.0.0.22");
            db.FILA.Add(c.FilaA);
            db.FILA.Add(c.FilaB);
            // Saving here assigns FILA_ID to both queues, which is needed before the printers can
            // point back at them.
            db.SaveChanges();
            // The printer-to-queue back reference is only known after the save above; the change
            // is written by the later SaveChanges because this context still tracks the printers.
            c.FilaA.IMPRESSORA.FILA_ID = c.FilaA.FILA_ID;
            c.FilaB.IMPRESSORA.FILA_ID = c.FilaB.FILA_ID;

            // The period runs from one month before today's date to today, both at midnight.
            c.Faturamento = new FATURAMENTO
            {
                PROJETO = c.Projeto, CONTRATO = c.Contrato, FATURAMENTO_STATUS_ID = 4, FATURAMENTO_ATIVO = true, FATURAMENTO_LIBERADO_APROVACAO = true,
                FATURAMENTO_DATA_CADASTRO = agora, FATURAMENTO_DATA_INICIAL = agora.Date.AddMonths(-1), FATURAMENTO_DATA_FINAL = agora.Date, FATURAMENTO_DATA_LIBERADO_APROVACAO = agora
            };
            // Rental rows: A for 30 days at 100, B for 15 days at 50, summing to the 150 rental
            // value in the summary.
            var locA = new FATURAMENTO_LOCACAO { FATURAMENTO = c.Faturamento, FILA = c.FilaA, FATURAMENTO_LOCACAO_DIAS = 30, FATURAMENTO_LOCACAO_VALOR = 100, FATURAMENTO_LOCACAO_DATA_CADASTRO = agora };
            var locB = new FATURAMENTO_LOCACAO { FATURAMENTO = c.Faturamento, FILA = c.FilaB, FATURAMENTO_LOCACAO_DIAS = 15, FATURAMENTO_LOCACAO_VALOR = 50, FATURAMENTO_LOCACAO_DATA_CADASTRO = agora };
            // Adds one print row; the printer is taken from the rental row's queue so a row can
            // never pair a queue with another queue's printer.
            Action<FATURAMENTO_LOCACAO, TIPO_EQUIPAMENTO_VALOR_IMPRESSAO, long, long, long, decimal> linha = (loc, valor, ini, fim, qtde, unit) =>
                db.FATURAMENTO_IMPRESSAO.Add(new FATURAMENTO_IMPRESSAO
                {
                    FATURAMENTO = c.Faturamento, FATURAMENTO_LOCACAO = loc, IMPRESSORA = loc.FILA.IMPRESSORA, TIPO_EQUIPAMENTO_VALOR_IMPRESSAO = valor,
                    FATURAMENTO_IMPRESSAO_CONTADOR_INICIAL = ini, FATURAMENTO_IMPRESSAO_CONTADOR_FINAL = fim, FATURAMENTO_IMPRESSAO_CONTADOR_QTDE = qtde,
                    FATURAMENTO_IMPRESSAO_VALOR_UNITARIO = unit, FATURAMENTO_IMPRESSAO_DATA_CADASTRO = agora
                });
            // Printer A mono: 3000 − 1000 = 2000 pages × 0.05 = 100.
            linha(locA, mono, 1000, 3000, 2000, 0.05m);
            // Printer B has two rows over the same counter range, mono 1000 × 0.05 = 50 and colour
            // 200 × 0.20 = 40.
            linha(locB, mono, 300, 1500, 1000, 0.05m);
            linha(locB, color, 300, 1500, 200, 0.20m);
            // Records the period-end counter position; its ticketing time is 22:00 the day before
            // the period's final date.
            Action<FILA, int, int> posicao = (fila, tipoContador, qtde) =>
                db.FATURAMENTO_COTADOR_FISICO_POSICAO.Add(new FATURAMENTO_COTADOR_FISICO_POSICAO
                {
                    FATURAMENTO = c.Faturamento, IMPRESSORA = fila.IMPRESSORA, TIPO_CONTADOR_ID = tipoContador, FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE = qtde,
                    FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM = agora.Date.AddHours(-2), FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_CADASTRO = agora
                });
            // Counter type 1 is the general counter and 3 the colour counter; printer A gets no
            // colour position.
            posicao(c.FilaA, 1, 3000);
            posicao(c.FilaB, 1, 1500);
            posicao(c.FilaB, 3, 400);
            // Saves everything added by graph through the print and position rows, including the
            // billing period itself.
            db.SaveChanges();
            return c;
        }

        /// <summary>
        /// Checks that user access by group, site filters and counter history shape the billing
        /// rows, then the handling of a swapped printer, a following period and a switched-off
        /// price.
        /// </summary>
        [Fact]
        public void LinhasDoFaturamento_SeguemLocalEUsuario()
        {
            var c = NovoCenario();
            // A separate context from the scenario's; only IDs of the scenario's rows are used to
            // link new rows here.
            var db = new LORNEVIKEntities();
            // The user sees only group A of the contract.
            db.USUARIO_PROJETO.Add(new USUARIO_PROJETO { USUARIO_ID = c.Usuario.USUARIO_ID, PROJETO_ID = c.Projeto.PROJETO_ID, CONTRATO_ID = c.Contrato.CONTRATO_ID, AGRUPAMENTO_ID = c.LocalA.AGRUPAMENTO_ID });
            db.SaveChanges();
            var bl = new FaturamentoBL();
            int idFat = c.Faturamento.FATURAMENTO_ID;

            // Without a user every print row comes back: A mono, B mono and B colour.
            Assert.Equal(3, bl.obterFaturamentoImpressao(idFat).Count);
            Assert.Equal(c.FilaA.IMPRESSORA_ID, Assert.Single(bl.obterFaturamentoImpressao(idFat, c.Usuario.USUARIO_ID)).IMPRESSORA_ID);
            // The site report for B yields a single row although B has two print rows, one row per
            // printer.
            Assert.Equal("SB" + c.Tag, Assert.Single(bl.RelFaturamentoLocal(null, idFat, c.LocalB.LOCAL_ID)).Serial);
            // Printer A, read first at 1000, has no colour or A3 amounts: its print value is its mono
            // amount, 2000 × 0.05.
            db.CONTADOR_FISICO.Add(new CONTADOR_FISICO { IMPRESSORA_ID = c.FilaA.IMPRESSORA_ID, TIPO_CONTADOR_ID = 1, CONTADOR_FISICO_QUANTIDADE = 1000, CONTADOR_FISICO_DATA = DateTime.Now.AddMonths(-2), CONTADOR_FISICO_DATA_REGISTRO = DateTime.Now });
            db.SaveChanges();
            Assert.Equal(100m, Assert.Single(bl.RelFaturamentoLocal(null, idFat, c.LocalA.LOCAL_ID)).valorMI);
            // No site filter: one row per printer, two in all.
            Assert.Equal(2, bl.RelFaturamentoLocal(null, idFat, null).Count);
            Assert.Equal("SA" + c.Tag, Assert.Single(bl.ObtemRelatorioFaturamentoDetalhado(idFat, c.Usuario.USUARIO_ID)).Serial);
            // Printer B has no reading at its start counter: the row keeps the period's start and still gets its colour start.
            var linhaB = bl.ObtemRelatorioFaturamentoDetalhado(idFat, null).Single(r => r.idImpressora == c.FilaB.IMPRESSORA_ID);
            // Comparing as object arrays checks both values in one assertion; the literal must be
            // 0L because a boxed int 0 does not equal a boxed long 0.
            Assert.Equal(new object[] { c.Faturamento.FATURAMENTO_DATA_INICIAL, 0L }, new object[] { linhaB.dtContadorInicial, linhaB.ContadorColorInicial });
            // Resolves the queue from a serial within a given billing period.
            Assert.Equal(c.FilaB.FILA_ID, new VELDAFEN.Fila.FilaBL().obterFila("SB" + c.Tag, idFat).FILA_ID);
            // A printer swapped out of queue A in the period carries its own print amount, 400 × 0.05.
            var linhaA = db.FATURAMENTO_IMPRESSAO.First(f => f.FATURAMENTO_ID == idFat && f.IMPRESSORA_ID == c.FilaA.IMPRESSORA_ID);
            // A second printer placed in queue A by FILA_ID, installed three months ago with the
            // same equipment model as printer A.
            var trocada = new IMPRESSORA
            {
                IMPRESSORA_IP = "127.0.0.23", IMPRESSORA_REDE = true, IMPRESSORA_DATA_CADASTRO = DateTime.Now, IMPRESSORA_DATA_INSTALACAO = DateTime.Now.AddMonths(-3), FILA_ID = c.FilaA.FILA_ID,
                INVENTARIO = new INVENTARIO { INVENTARIO_SERIAL = "ST" + c.Tag, INVENTARIO_DATA_CADASTRO = DateTime.Now, EQUIPAMENTO_ID = c.FilaA.IMPRESSORA.INVENTARIO.EQUIPAMENTO_ID }
            };
            // A reading at 100, three months back, matching the swapped printer's start counter
            // below.
            db.CONTADOR_FISICO.Add(new CONTADOR_FISICO { IMPRESSORA = trocada, TIPO_CONTADOR_ID = 1, CONTADOR_FISICO_QUANTIDADE = 100, CONTADOR_FISICO_DATA = DateTime.Now.AddMonths(-3), CONTADOR_FISICO_DATA_REGISTRO = DateTime.Now });
            // Charged under queue A's rental row and mono price: 500 − 100 = 400 pages × 0.05 =
            // 20.
            db.FATURAMENTO_IMPRESSAO.Add(new FATURAMENTO_IMPRESSAO
            {
                FATURAMENTO_ID = idFat, FATURAMENTO_LOCACAO_ID = linhaA.FATURAMENTO_LOCACAO_ID, IMPRESSORA = trocada, TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ID = linhaA.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ID,
                FATURAMENTO_IMPRESSAO_CONTADOR_INICIAL = 100, FATURAMENTO_IMPRESSAO_CONTADOR_FINAL = 500, FATURAMENTO_IMPRESSAO_CONTADOR_QTDE = 400, FATURAMENTO_IMPRESSAO_VALOR_UNITARIO = 0.05m, FATURAMENTO_IMPRESSAO_DATA_CADASTRO = DateTime.Now
            });
            // Period-end position of the swapped printer, equal to its final counter.
            db.FATURAMENTO_COTADOR_FISICO_POSICAO.Add(new FATURAMENTO_COTADOR_FISICO_POSICAO { FATURAMENTO_ID = idFat, IMPRESSORA = trocada, TIPO_CONTADOR_ID = 1, FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE = 500, FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM = DateTime.Today, FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_CADASTRO = DateTime.Now });

            // The next period: printer A's colour start is this period's colour position, 50; with no colour
            // position of its own it printed no colour, and both of its counters lose the 50.
            db.FATURAMENTO_COTADOR_FISICO_POSICAO.Add(new FATURAMENTO_COTADOR_FISICO_POSICAO { FATURAMENTO_ID = idFat, IMPRESSORA_ID = c.FilaA.IMPRESSORA_ID, TIPO_CONTADOR_ID = 3, FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE = 50, FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM = DateTime.Today, FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_CADASTRO = DateTime.Now });
            // Saved through the print row that refers to it rather than added on its own; it
            // starts today and lasts one month.
            var proximo = new FATURAMENTO
            {
                PROJETO_ID = c.Projeto.PROJETO_ID, CONTRATO_ID = c.Contrato.CONTRATO_ID, FATURAMENTO_STATUS_ID = 4, FATURAMENTO_ATIVO = true, FATURAMENTO_DATA_CADASTRO = DateTime.Now,
                FATURAMENTO_DATA_INICIAL = DateTime.Today, FATURAMENTO_DATA_FINAL = DateTime.Today.AddMonths(1), FATURAMENTO_DATA_LIBERADO_APROVACAO = DateTime.Now
            };
            // Printer A continues from this period's general position of 3000 to 3500.
            db.FATURAMENTO_IMPRESSAO.Add(new FATURAMENTO_IMPRESSAO
            {
                FATURAMENTO = proximo, FATURAMENTO_LOCACAO_ID = linhaA.FATURAMENTO_LOCACAO_ID, IMPRESSORA_ID = c.FilaA.IMPRESSORA_ID, TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ID = linhaA.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ID,
                FATURAMENTO_IMPRESSAO_CONTADOR_INICIAL = 3000, FATURAMENTO_IMPRESSAO_CONTADOR_FINAL = 3500, FATURAMENTO_IMPRESSAO_CONTADOR_QTDE = 500, FATURAMENTO_IMPRESSAO_VALOR_UNITARIO = 0.05m, FATURAMENTO_IMPRESSAO_DATA_CADASTRO = DateTime.Now
            });
            // Writes the swapped printer, its reading, row and position, the colour position and
            // the next period together.
            db.SaveChanges();

            // Site A now has two printers: the swapped one at 20 and printer A at 100, sorted so
            // order does not matter.
            Assert.Equal(new[] { 20m, 100m }, bl.RelFaturamentoLocal(null, idFat, c.LocalA.LOCAL_ID).Select(r => r.valorMI).OrderBy(v => v));
            var seguinte = Assert.Single(bl.ObtemRelatorioFaturamentoDetalhado(proximo.FATURAMENTO_ID, null));
            // Both counters drop by the colour position of 50: 3000 − 50 = 2950 and 3500 − 50 =
            // 3450.
            Assert.Equal(new[] { 2950L, 3450L }, new[] { seguinte.ContadorInicial, seguinte.ContadorFinal });

            // A price switched off is no longer charged.
            db.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.Single(p => p.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_NOME == "Tipo " + c.Tag && p.TIPO_IMPRESSAO_ID == 1).TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ATIVO = false;
            // The price row was loaded by this context, so the flag change is written here; both
            // printers share it, being of the same type.
            db.SaveChanges();
            // With the mono price off, only the colour price (print type 3) is left for printer A.
            Assert.Equal(3, Assert.Single(new TipoEquipamentoValorImpressaoBL().obterValorImpressora(c.FilaA.IMPRESSORA_ID)).TIPO_IMPRESSAO_ID);
        }

        /// <summary>
        /// Checks the final per-site report and the period summary against sums of the scenario's
        /// rows, with no extra data.
        /// </summary>
        [Fact]
        public void RelatorioFinalEResumo_SomamAsLinhasDoFaturamento()
        {
            var c = NovoCenario();
            var bl = new FaturamentoBL();
            int idFat = c.Faturamento.FATURAMENTO_ID;

            // The site filter on B gives one row that merges B's mono and colour lines.
            var b = Assert.Single(bl.ObtemRelatorioFaturamentoFinal(idFat, c.LocalB.LOCAL_ID));
            Assert.Equal(1000, b.QtdeMono);
            Assert.Equal(200, b.QtdeColor);
            // 1000 × 0.05 + 200 × 0.20 = 50 + 40 = 90.
            Assert.Equal(90m, b.valorTotal);
            // Comes from B's colour counter position of 400, not from its print rows, which end at
            // 1500.
            Assert.Equal(400, b.ContadorColorFinal);
            // B's rental row value for 15 days, while ValorEquipamento below is the type's full
            // monthly rent.
            Assert.Equal(50m, b.valorFila);
            Assert.Equal(100m, b.ValorEquipamento);

            var resumo = Assert.Single(bl.obterResumoFaturamento(idFat));
            Assert.Equal(2, resumo.QTDE_EQUIPAMENTO);
            // 100 + 50 from the two rental rows.
            Assert.Equal(150m, resumo.VALOR_LOCACAO);
            // 2000 + 1000 + 200 pages across all three print rows, colour included.
            Assert.Equal(3200, resumo.QTDE_IMPRESSAO);
            // 100 + 50 + 40.
            Assert.Equal(190m, resumo.VALOR_IMPRESSAO);
        }

        /// <summary>
        /// Checks that the forecast counts from the last period's positions to each printer's
        /// latest reading and prices the pages.
        /// </summary>
        [Fact]
        public void Previsao_ContaDaPosicaoDoUltimoFaturamentoAteALeituraMaisRecente()
        {
            var c = NovoCenario();
            var db = new LORNEVIKEntities();
            // Printer A: readings of the general counter before and after the period's position of
            // 3000; printer B: 300 pages after its position of 1500, 100 of them colour (position 400).
            db.CONTADOR_FISICO.Add(new CONTADOR_FISICO { IMPRESSORA_ID = c.FilaA.IMPRESSORA_ID, TIPO_CONTADOR_ID = 1, CONTADOR_FISICO_QUANTIDADE = 900, CONTADOR_FISICO_DATA = DateTime.Now.AddMonths(-2), CONTADOR_FISICO_DATA_REGISTRO = DateTime.Now });
            // The latest reading of A, five minutes ago, gives 3500 − 3000 = 500 pages; the 900
            // reading from two months back is older and is not counted.
            db.CONTADOR_FISICO.Add(new CONTADOR_FISICO { IMPRESSORA_ID = c.FilaA.IMPRESSORA_ID, TIPO_CONTADOR_ID = 1, CONTADOR_FISICO_QUANTIDADE = 3500, CONTADOR_FISICO_DATA = DateTime.Now.AddMinutes(-5), CONTADOR_FISICO_DATA_REGISTRO = DateTime.Now });
            // 1800 − 1500 = 300 general pages for B.
            db.CONTADOR_FISICO.Add(new CONTADOR_FISICO { IMPRESSORA_ID = c.FilaB.IMPRESSORA_ID, TIPO_CONTADOR_ID = 1, CONTADOR_FISICO_QUANTIDADE = 1800, CONTADOR_FISICO_DATA = DateTime.Now.AddMinutes(-5), CONTADOR_FISICO_DATA_REGISTRO = DateTime.Now });
            // 500 − 400 = 100 colour pages, leaving 300 − 100 = 200 mono pages for B.
            db.CONTADOR_FISICO.Add(new CONTADOR_FISICO { IMPRESSORA_ID = c.FilaB.IMPRESSORA_ID, TIPO_CONTADOR_ID = 3, CONTADOR_FISICO_QUANTIDADE = 500, CONTADOR_FISICO_DATA = DateTime.Now.AddMinutes(-5), CONTADOR_FISICO_DATA_REGISTRO = DateTime.Now });
            db.SaveChanges();
            long qtdeMono, qtdeMonoColor, qtdeColor;
            decimal? valorMono, valorMonoColor, valorColor, valorPI;

            // Takes the contract's ID and returns per-printer rows, with totals in the out
            // parameters.
            var lista = new FaturamentoBL().PrevisaoFaturamento(c.Contrato.CONTRATO_ID, out qtdeMono, out qtdeMonoColor, out qtdeColor, out valorMono, out valorMonoColor, out valorColor, out valorPI);

            // Both IDs are sorted on each side, so the assertion does not depend on the order of
            // the list.
            Assert.Equal(new[] { c.FilaA.IMPRESSORA_ID, c.FilaB.IMPRESSORA_ID }.OrderBy(i => i), lista.Select(r => r.idImpressora).OrderBy(i => i));
            // Only printer A's 500 pages; B's 200 mono pages are not part of this total.
            Assert.Equal(500, qtdeMono);
            // 500 × 0.05.
            Assert.Equal(25m, valorMono);
            // A colour printer's total is its mono part (200 pages) plus its colour part (100 pages).
            var b = lista.Single(r => r.idImpressora == c.FilaB.IMPRESSORA_ID);
            // 200 × 0.05 = 10, 100 × 0.20 = 20, total 30.
            Assert.Equal(new decimal?[] { 10m, 20m, 30m }, new[] { b.valorMIMono, b.valorMIColor, b.valorTotal });
            Assert.Equal(200m, valorPI); // the rent of both queues
        }

        /// <summary>
        /// Checks that approver assignments decide who sees which queue for approval, and that one
        /// recorded approval changes the pending checks per group, per period and per serial.
        /// </summary>
        [Fact]
        public void Aprovacao_ListasSeguemAprovadoresEAprovacoes()
        {
            var c = NovoCenario();
            int idFat = c.Faturamento.FATURAMENTO_ID;
            var db = new LORNEVIKEntities();
            // The user approves queue A only, and has approved it.
            db.FILA_APROVACAO.Add(new FILA_APROVACAO { FILA_ID = c.FilaA.FILA_ID, USUARIO_ID = c.Usuario.USUARIO_ID });
            db.SaveChanges();
            var bl = new FaturamentoAprovacaoBL();
            // Starts as true so the assertion below shows the call itself set it to false while
            // queue A awaits approval.
            bool aprovado = true;

            // The user is approver of queue A only, so just that queue is listed.
            var paraAprovar = Assert.Single(bl.ObterListaParaAprovar(c.Usuario.USUARIO_ID, idFat, ref aprovado));
            Assert.Equal(c.FilaA.FILA_ID, paraAprovar.idFila);
            Assert.False(aprovado);
            // Queue B has no FILA_APROVACAO row, so it is the only queue without an approver.
            Assert.Equal(c.FilaB.FILA_ID, Assert.Single(new FaturamentoLocacaoBL().ObtemFilaSemAprovador(idFat)).FILA_ID);
            // Only the user assigned to approve queue A is listed for the notice.
            Assert.Equal(c.Usuario.USUARIO_ID, Assert.Single(bl.ObterListaUsuariosParaAprovarEmail(idFat)).USUARIO_ID);

            // Records the user's approval of queue A in this period; the call reports success with
            // true.
            Assert.True(new FaturamentoAprovacaoDAO().AprovarFaturamento(new FATURAMENTO_FILA_APROVACAO
            {
                FATURAMENTO_ID = idFat, FILA_ID = c.FilaA.FILA_ID, USUARIO_ID = c.Usuario.USUARIO_ID, FATURAMENTO_FILA_APROVACAO_DATA = DateTime.Now, FATURAMENTO_FILA_APROVACAO_APROVADOR = "Aprovador " + c.Tag
            }, c.Usuario.USUARIO_ID));

            // Group A holds only queue A, now approved; with no group given, queue B still pending
            // makes the answer false.
            Assert.True(bl.TodasFilasAprovadas(c.LocalA.AGRUPAMENTO_ID, idFat));
            Assert.False(bl.TodasFilasAprovadas(null, idFat));
            // Lists every queue of the period whether approved or not, with approver and date
            // where present.
            var relatorio = bl.ObterListaParaAprovarRelatorio(idFat);
            Assert.Equal(2, relatorio.Count);
            Assert.Equal("Aprovador " + c.Tag, relatorio.Single(r => r.idFila == c.FilaA.FILA_ID).Aprovador);
            Assert.Null(relatorio.Single(r => r.idFila == c.FilaB.FILA_ID).DataAprovacao);
            // Looks up pending approval by serial within the project: B's printer is pending, A's
            // is not.
            Assert.True(bl.VerificaSePendenteAprovacao("SB" + c.Tag, c.Projeto.PROJETO_ID));
            Assert.False(bl.VerificaSePendenteAprovacao("SA" + c.Tag, c.Projeto.PROJETO_ID));
        }
    }
}
