/*
 * Drives billing runs end to end, from opening through counter adjustment, extra values and
 * approval to reports and spreadsheet exports, each test on a fresh Cadeia of client, contract,
 * queues and printers. AbrirEFechar opens a run and writes the rental, print and counter position
 * rows that the closing service would; AjustarFaturamentoImpressora then sets each printer's end
 * readings, from which the BL derives pages and values. A run must be open before it is adjusted,
 * and it must be released (status 4) before approval finalizes it (status 5). Expected numbers
 * follow from each chain's rent of 100.00 per queue and prices of 10.00 mono and 50.00 colour a
 * thousand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VELDAFEN.Faturamento;
using WELMERA;
using WELMERA.Faturamento;
using Xunit;

namespace LORNEVIK.Tests
{
    /// <summary>
    /// Billing through FaturamentoBL, FaturamentoLocacaoBL, FaturamentoAprovacaoBL and the
    /// TipoEquipamento*BL on a registry chain of their own (see Cadeia). The closing of a run (its
    /// rental and print rows and counter positions) is done by a service outside the library; the
    /// tests do that part through the DAOs, as that service does.
    /// </summary>
    public class FaturamentoJobTests
    {
        /// <summary>
        /// The first instant of last month, and Fim its last second; whatever day the tests run,
        /// the two bound one whole closed month.
        /// </summary>
        static readonly DateTime Inicio = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-1);
        static readonly DateTime Fim = Inicio.AddMonths(1).AddSeconds(-1);

        /// <summary>
        /// Opens a run for the chain's contract and closes it as the closing service does: one
        /// rental row per queue at its type's monthly rent, one print row per price of the
        /// printer's type (nothing printed yet), and the general and colour positions.
        /// </summary>
        internal static FATURAMENTO AbrirEFechar(Cadeia c, DateTime inicio, DateTime fim)
        {
            string result;
            // Dates go to the BL as strings in the current culture; the BL parses them and returns
            // its message in result when it refuses.
            Assert.True(new FaturamentoBL().inserirFaturamento(c.idProjeto, inicio.ToString(), fim.ToString(), c.idContrato, out result), result);
            var fat = new FaturamentoBL().ObtemFaturamentoAberto(c.idProjeto, c.idContrato);
            foreach (var fila in c.Filas)
            {
                var aluguel = new TipoEquipamentoLocacaoBL().obterTipoEquipamentoLocacaoPorEquipamento(fila.TIPO_EQUIPAMENTO_ID);
                var anterior = new FaturamentoDAO().obterContadorAnterior(fila.IMPRESSORA_ID, 1);
                // A printer that was billed before starts where the previous run left its general
                // position; otherwise it starts at its first physical reading. In the second test,
                // run 2 therefore starts at run 1's 3000, not at the first reading.
                long inicial = anterior != null ? anterior.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE : new VELDAFEN.Impressora.ContadorBL().obterPrimeiroContador(fila.IMPRESSORA_ID, 1).CONTADOR_FISICO_QUANTIDADE.Value;
                int idLocacao = new FaturamentoLocacaoBL().inserirFaturamentoLocacao(new FATURAMENTO_LOCACAO
                {
                    FATURAMENTO_ID = fat.FATURAMENTO_ID, FILA_ID = fila.FILA_ID, FATURAMENTO_LOCACAO_DIAS = 30,
                    FATURAMENTO_LOCACAO_VALOR = aluguel.TIPO_EQUIPAMENTO_LOCACAO_VALOR_MENSAL.Value, FATURAMENTO_LOCACAO_DATA_CADASTRO = DateTime.Now
                });
                Assert.True(idLocacao > 0);
                var precos = new TipoEquipamentoValorImpressaoBL().obterValorImpressora(fila.IMPRESSORA_ID);
                foreach (var preco in precos)
                    Assert.True(new FaturamentoImpressaoDAO().inserirFaturamentoImpressao(new FATURAMENTO_IMPRESSAO
                    {
                        FATURAMENTO_ID = fat.FATURAMENTO_ID, FATURAMENTO_LOCACAO_ID = idLocacao, IMPRESSORA_ID = fila.IMPRESSORA_ID,
                        TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ID = preco.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ID, FATURAMENTO_IMPRESSAO_VALOR_UNITARIO = preco.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_VALOR_MILHEIRO / 1000,
                        FATURAMENTO_IMPRESSAO_CONTADOR_INICIAL = inicial, FATURAMENTO_IMPRESSAO_CONTADOR_FINAL = inicial, FATURAMENTO_IMPRESSAO_DATA_CADASTRO = DateTime.Now
                    }) > 0);
                // Counter type 1 always gets a position; type 3 gets one too when the printer's
                // prices include print type 3, the colour position the adjustment below fills in.
                foreach (int tipoContador in precos.Any(p => p.TIPO_IMPRESSAO_ID == 3) ? new[] { 1, 3 } : new[] { 1 })
                    Assert.True(new FaturamentoDAO().inserirContadorPosicao(new FATURAMENTO_COTADOR_FISICO_POSICAO
                    {
                        FATURAMENTO_ID = fat.FATURAMENTO_ID, IMPRESSORA_ID = fila.IMPRESSORA_ID, TIPO_CONTADOR_ID = tipoContador,
                        FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_CADASTRO = DateTime.Now, FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM = fim
                    }));
            }
            return fat;
        }

        [Fact]
        public void Faturamento_DosContadoresAAprovacao()
        {
            var c = Cadeia.Criar(2, 1000, 100);
            var bl = new FaturamentoBL();
            string result = null;

            // An impossible date is refused with the BL's message before any run is created.
            Assert.False(bl.inserirFaturamento(c.idProjeto, "31/31/2020", Fim.ToString(), c.idContrato, out result));
            Assert.Equal("Selecione uma data inicial Valida!", result);
            int idFat = AbrirEFechar(c, Inicio, Fim).FATURAMENTO_ID;
            // A second run for the same contract is refused while the first is still open, even
            // when its period does not overlap.
            Assert.False(bl.inserirFaturamento(c.idProjeto, Fim.AddDays(1).ToString(), Fim.AddMonths(1).ToString(), c.idContrato, out result));
            Assert.Equal("Existe um faturamento aberto para esse contrato! Favor finalizar antes de incluir um novo!", result);

            // The readings at the end of the period: 2000 pages on the first printer, 500 of them
            // colour; 1000 on the second, 200 colour. Mono costs 10.00 and colour 50.00 a thousand.
            int imp0 = c.Filas[0].IMPRESSORA_ID, imp1 = c.Filas[1].IMPRESSORA_ID;
            // The run starts at 1000 general and 100 colour: 3000 and 600 give 2000 pages, 500 of
            // them colour, so 1500 mono and 500 colour; the second printer's 2000 and 300 give 800
            // mono and 200 colour.
            Assert.True(bl.AjustarFaturamentoImpressora(idFat, imp0, 3000, 600, null, null, ref result), result);
            Assert.True(bl.AjustarFaturamentoImpressora(idFat, imp1, 2000, 300, null, null, ref result), result);
            // 900 is below the 1000 the run starts from, so the adjustment is refused and the
            // earlier lines stay as they are.
            Assert.False(bl.AjustarFaturamentoImpressora(idFat, imp1, 900, 300, null, null, ref result));
            Assert.Equal("Contadores estão gerando uma produção negativa!", result);
            var linhas = bl.obterFaturamentoImpressao(idFat);
            // Sorted, since the order of the lines is not part of the contract: 200 and 800 from
            // the second printer, 500 and 1500 from the first.
            Assert.Equal(new long[] { 200, 500, 800, 1500 }, linhas.Select(l => l.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE).OrderBy(q => q));
            var locacoes = new FaturamentoLocacaoBL().ObtemListaFatLocacao(idFat, c.idAgrupamento);
            Assert.Equal(2, locacoes.Count);
            // One rental row per queue, each with two print rows, mono and colour.
            Assert.Equal(2, new FaturamentoLocacaoBL().ObtemImpressoesCobradas(locacoes[0].FATURAMENTO_LOCACAO_ID).Count);

            // An accessory of the first queue (billed by the closing service), other values and a
            // discount.
            Assert.True(new VELDAFEN.Fila.AcessorioBL().inserirAcessorio("Acessorio " + c.Tag));
            int idAcessorio = new VELDAFEN.Fila.AcessorioBL().obterAcessorio("Acessorio " + c.Tag).Single().ACESSORIO_ID;
            Assert.True(new FaturamentoAcessorioDAO().inserirFaturamentoLocacao(new FATURAMENTO_ACESSORIO
            {
                FATURAMENTO_ID = idFat, FILA_ID = c.Filas[0].FILA_ID, ACESSORIO_ID = idAcessorio, FATURAMENTO_ACESSORIO_VALOR = 15m
            }) > 0);
            // "dez" is not a number, so the discount is refused with a message.
            Assert.False(bl.SalvarDesconto(c.Filas[0].FILA_ID, idFat, "Erro", "dez", out result));
            Assert.Equal("Digite um valor valido!", result);
            Assert.True(bl.SalvarDesconto(c.Filas[0].FILA_ID, idFat, "Dias parados", "5", out result));
            Assert.True(bl.SalvarOutros(idFat, "Frete", "7", out result));
            Assert.True(bl.SalvarOutros(idFat, "Engano", "100", out result));
            // The 100.00 value is disabled, so only the 7.00 freight stays among the other values.
            Assert.True(bl.DesativarOutros(bl.obterOutrosFat(idFat).Single(o => o.FATURAMENTO_OUTROS_VALOES_VALOR == 100m).FATURAMENTO_OUTROS_VALOES_ID, idFat));
            var fat = bl.obterFaturamento(idFat);
            Assert.Equal(58m, fat.FATURAMENTO_VALOR_IMPRESSAO);   // 15 + 25 + 8 + 10
            Assert.Equal(200m, fat.FATURAMENTO_VALOR_LOCACAO);
            Assert.Equal(22m, fat.FATURAMENTO_OUTROS_VALORES);    // 7 + accessory 15
            Assert.Equal(5m, fat.FATURAMENTO_VALOR_DESCONTO);

            // Released for approval, each queue approved, then the run.
            Assert.True(bl.atualizaFaturamento(idFat, null, null, null, null, null, null, 4, c.idUsuario));
            Assert.Equal(idFat, bl.obterListaFaturamentoLiberar(c.idProjeto).Single().FATURAMENTO_ID);
            var aprovacao = new FaturamentoAprovacaoBL();
            Assert.Equal(2, aprovacao.ObterListaParaAprovarRelatorio(idFat).Count);
            // After one of the two queues is approved, the run is not fully approved; the check
            // accepts a null grouping as well as the chain's.
            Assert.True(aprovacao.AprovarFaturamento(idFat, c.Filas[0].FILA_ID, "Aprovador " + c.Tag, c.idUsuario, "RF1"));
            Assert.False(aprovacao.TodasFilasAprovadas(null, idFat));
            Assert.True(aprovacao.AprovarFaturamento(idFat, c.Filas[1].FILA_ID, "Aprovador " + c.Tag, c.idUsuario, "RF1"));
            Assert.True(aprovacao.TodasFilasAprovadas(c.idAgrupamento, idFat));
            // Approving the run itself sets status 5, marks it finalized and leaves the contract
            // with no open run.
            Assert.True(bl.AprovarFaturamento(idFat, c.idUsuario));
            fat = bl.obterFaturamento(idFat);
            Assert.Equal(5, fat.FATURAMENTO_STATUS_ID);
            Assert.True(fat.FATURAMENTO_FINALIZADO);
            Assert.Null(bl.ObtemFaturamentoAberto(c.idProjeto, c.idContrato));

            // Reports.
            var final = bl.ObtemRelatorioFaturamentoFinal(idFat, null);
            // One value per printer: 15 + 25 = 40 for the first and 8 + 10 = 18 for the second.
            Assert.Equal(new[] { 40m, 18m }, final.Select(r => r.valorTotal));
            Assert.Equal(2, bl.ObtemRelatorioFaturamentoDetalhado(idFat, c.idUsuario).Count);
            var resumo = bl.obterResumoFaturamento(idFat).Single();
            // The summary counts both printers, rent of 2 × 100, and 2000 + 1000 = 3000 pages.
            Assert.Equal(new object[] { 2, 200m, 3000L, 58m }, new object[] { resumo.QTDE_EQUIPAMENTO, resumo.VALOR_LOCACAO, resumo.QTDE_IMPRESSAO, resumo.VALOR_IMPRESSAO });
            Assert.Equal(58m, bl.obterListaFaturamentoFinalizado(c.idContrato, true, c.idUsuario).Single().FATURAMENTO_VALOR_IMPRESSAO);
        }

        [Fact]
        public void SegundoFaturamento_ComecaNasPosicoesDoAnteriorFinalizado()
        {
            var c = Cadeia.Criar(1, 1000, 100);
            var bl = new FaturamentoBL();
            string result = null;
            int imp = c.Filas[0].IMPRESSORA_ID;
            // Run 1 covers the month before Inicio and ends one second before it, so it does not
            // overlap run 2.
            int idFat1 = AbrirEFechar(c, Inicio.AddMonths(-1), Inicio.AddSeconds(-1)).FATURAMENTO_ID;
            Assert.True(bl.AjustarFaturamentoImpressora(idFat1, imp, 3000, 600, null, null, ref result), result);
            Assert.True(bl.AprovarFaturamento(idFat1, c.idUsuario));

            // A run overlapping the finalized one is refused; the next one starts at its positions.
            Assert.False(bl.inserirFaturamento(c.idProjeto, Inicio.AddDays(-10).ToString(), Fim.ToString(), c.idContrato, out result));
            Assert.Equal("Já existe um faturamento para esse periodo!", result);
            // Run 2 finds run 1's positions (3000 general, 600 colour) as its start.
            int idFat2 = AbrirEFechar(c, Inicio, Fim).FATURAMENTO_ID;
            Assert.Equal(idFat1, bl.ObtemFaturamentoAnterior(c.idProjeto, c.idContrato, idFat2).FATURAMENTO_ID);
            // 2900 is below run 1's 3000, so the production would be negative and is refused.
            Assert.False(bl.AjustarFaturamentoImpressora(idFat2, imp, 2900, 650, null, null, ref result));
            Assert.Equal("Contadores estão gerando uma produção negativa!", result);
            // 3500 − 3000 = 500 pages, of which 700 − 600 = 100 are colour, leaving 400 mono.
            Assert.True(bl.AjustarFaturamentoImpressora(idFat2, imp, 3500, 700, null, null, ref result), result);
            Assert.Equal(new long[] { 100, 400 }, bl.obterFaturamentoImpressao(idFat2).Select(l => l.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE).OrderBy(q => q));
            Assert.Equal(9m, bl.obterFaturamento(idFat2).FATURAMENTO_VALOR_IMPRESSAO); // 400 x 0.01 + 100 x 0.05
            // The printer's pages per run: 2000 in run 1 and 500 in run 2.
            Assert.Equal(new long[] { 2000, 500 }, bl.ObtemRelatorioFaturamentoDetalhadoImp(imp).Select(r => r.paginas));
        }

        [Fact]
        public void AprovacaoVencida_AprovaAsFilasEOFaturamento()
        {
            // No counter arguments, unlike the other chains.
            var c = Cadeia.Criar(2); // the contract approves by itself 5 days after the release
            var bl = new FaturamentoBL();
            string result = null;
            int idFat = AbrirEFechar(c, Inicio, Fim).FATURAMENTO_ID;
            foreach (var fila in c.Filas)
                Assert.True(bl.AjustarFaturamentoImpressora(idFat, fila.IMPRESSORA_ID, 1500, 200, null, null, ref result), result);
            // Released for approval (status 4), which starts the contract's approval deadline.
            Assert.True(bl.atualizaFaturamento(idFat, null, null, null, null, null, null, 4, c.idUsuario));

            // Released 4 days ago: not yet; 6 days ago: approved.
            Action<int> liberadoHa = dias =>
            {
                using (var db = new LORNEVIKEntities())
                {
                    db.FATURAMENTO.Single(f => f.FATURAMENTO_ID == idFat).FATURAMENTO_DATA_LIBERADO_APROVACAO = DateTime.Now.AddDays(-dias);
                    db.SaveChanges();
                }
            };
            liberadoHa(4);
            // Four days is inside the deadline: the call succeeds but the run stays at status 4.
            Assert.True(bl.finalizarFaturamentoAprovacaoVencida(out result, false), result);
            Assert.Equal(4, bl.obterFaturamento(idFat).FATURAMENTO_STATUS_ID);
            liberadoHa(6);
            // Six days is past it: every queue is approved and the run finalized at status 5.
            Assert.True(bl.finalizarFaturamentoAprovacaoVencida(out result, false), result);
            Assert.True(new FaturamentoAprovacaoBL().TodasFilasAprovadas(null, idFat));
            var fat = bl.obterFaturamento(idFat);
            Assert.Equal(5, fat.FATURAMENTO_STATUS_ID);
            Assert.True(fat.FATURAMENTO_FINALIZADO);
        }

        [Fact]
        public void TiposDeEquipamento_AluguelEPrecosDoContrato()
        {
            var c = Cadeia.Criar(0);
            var tipoBL = new TipoEquipamentoBL();
            // 4 is stored as the contracted quantity, read back below.
            Assert.True(tipoBL.inserirTipoEquipamento(4, "Mono " + c.Tag, true, false, c.idEquipamento, c.idContrato));
            int idTipo = tipoBL.obterTipoEquipamentoContrato(c.idContrato).Single(t => t.TIPO_EQUIPAMENTO_NOME == "Mono " + c.Tag).TIPO_EQUIPAMENTO_ID;
            Assert.Equal(4, tipoBL.obterTipoEquipamento(idTipo).TIPO_EQUIPAMENTO_QTDE_CONTRATADA);

            // A new rent does not end the old one; the old one is ended by hand.
            var locacaoBL = new TipoEquipamentoLocacaoBL();
            Assert.True(locacaoBL.inserirTipoEquipamentoLocacao(60m, idTipo));
            // Read while 60.00 is the only rental row; after the next insert the type has two
            // active rows until the old one is disabled.
            int idAntigo = locacaoBL.obterTipoEquipamentoLocacaoPorEquipamento(idTipo).TIPO_EQUIPAMENTO_LOCACAO_ID;
            Assert.True(locacaoBL.inserirTipoEquipamentoLocacao(75m, idTipo));
            // Only after this does the lookup by type return the 75.00 rental; the old row stays,
            // inactive.
            Assert.True(locacaoBL.desativarTipoEquipamentoLocacao(idAntigo));
            Assert.Equal(75m, locacaoBL.obterTipoEquipamentoLocacaoPorEquipamento(idTipo).TIPO_EQUIPAMENTO_LOCACAO_VALOR_MENSAL);
            Assert.False(locacaoBL.obterTipoEquipamentoLocacao(idAntigo).TIPO_EQUIPAMENTO_LOCACAO_ATIVO);

            var precoBL = new TipoEquipamentoValorImpressaoBL();
            // Two prices for the type: 8.00 for paper size 1 and 16.00 for paper size 2.
            Assert.True(precoBL.inserirTipo_Equipamento_Valor_Impressao(idTipo, 1, 1, 8m));
            Assert.True(precoBL.inserirTipo_Equipamento_Valor_Impressao(idTipo, 2, 1, 16m));
            var precos = precoBL.obterListaTipoEquipamentoValor_Impressao(idTipo);
            Assert.Equal(new[] { 8m, 16m }, precos.Select(p => p.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_VALOR_MILHEIRO).OrderBy(v => v));
            int idA3 = precos.Single(p => p.TAMANHO_PAPEL_ID == 2).TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ID;
            // Disabling removes the price from the type's list, but it can still be read by its ID
            // with its value of 16.00.
            Assert.True(precoBL.desativarTipo_Equipamento_Valor_Impressao(idA3));
            Assert.Equal(8m, precoBL.obterListaTipoEquipamentoValor_Impressao(idTipo).Single().TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_VALOR_MILHEIRO);
            Assert.Equal(16m, precoBL.obterTipo_Equipamento_Valor_Impressao(idA3).TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_VALOR_MILHEIRO);

            // The chain's own type plus the one created here; once that one is disabled, only the
            // chain's is left.
            Assert.Equal(2, tipoBL.obterTipoEquipamentoContrato(c.idContrato).Count);
            Assert.True(tipoBL.desativarTipoEquipamento(idTipo));
            Assert.Equal(c.idTipoEquipamento, tipoBL.obterTipoEquipamentoContrato(c.idContrato).Single().TIPO_EQUIPAMENTO_ID);
        }

        /// <summary>
        /// A fleet of three queues in one site: the chain's two colour printers and a mono one of
        /// type "TIPO 1" (rent 60.00, 8.00 a thousand), the colour ones in cost centre A and the
        /// mono one in B, each queue approved by the chain's user; and its run, adjusted and
        /// released for approval (status 4).
        /// </summary>
        internal static Cadeia FrotaMistaLiberada(out int idFat)
        {
            var c = Cadeia.Criar(2, 1000, 100);
            string result = null, serial = "M" + c.Tag.ToUpper();
            // A mono equipment of the chain's manufacturer, found again by its unique name to get
            // its key.
            Assert.True(new VELDAFEN.Equipamento.EquipamentoBL().inserirEquipamento(c.idFabricante, "Mono " + c.Tag, null, false, false, false, false));
            int idEquipamento = new VELDAFEN.Equipamento.EquipamentoBL().ObterListaEquipamentoAtivos(c.idFabricante, "Mono " + c.Tag).Single().EQUIPAMENTO_ID;
            Assert.True(new TipoEquipamentoBL().inserirTipoEquipamento(1, "TIPO 1", false, false, idEquipamento, c.idContrato));
            int idTipo = new TipoEquipamentoBL().obterTipoEquipamentoContrato(c.idContrato).Single(t => t.EQUIPAMENTO_ID == idEquipamento).TIPO_EQUIPAMENTO_ID;
            // Rent of 60.00 and a single price of 8.00 a thousand, so the mono printer gets no
            // colour counter position.
            Assert.True(new TipoEquipamentoLocacaoBL().inserirTipoEquipamentoLocacao(60m, idTipo));
            Assert.True(new TipoEquipamentoValorImpressaoBL().inserirTipo_Equipamento_Valor_Impressao(idTipo, 1, 1, 8m));
            var centroCustoBL = new VELDAFEN.BilhetagemLogica.CentroCustoClienteBL();
            Assert.True(centroCustoBL.inserirCentroCustoCliente("CC A " + c.Tag, c.idProjeto, null, null, null));
            Assert.True(centroCustoBL.inserirCentroCustoCliente("CC B " + c.Tag, c.idProjeto, null, null, null));
            var centros = centroCustoBL.obterListCentroCustoCliente(c.idProjeto);
            // Both cost centres are found by their tagged names among the project's cost centres.
            int ccA = centros.Single(cc => cc.CENTRO_CUSTO_CLIENTE_NOME == "CC A " + c.Tag).CENTRO_CUSTO_CLIENTE_ID, ccB = centros.Single(cc => cc.CENTRO_CUSTO_CLIENTE_NOME == "CC B " + c.Tag).CENTRO_CUSTO_CLIENTE_ID;
            Assert.True(new VELDAFEN.Implantacao.InventarioBL().inserirInventario(idEquipamento, serial, "NF", out result), result);
            // The third queue is created in cost centre B with the 5000 passed here; its later end
            // reading of 8000 gives the 3000 pages at 0.008, the 24.00 in the export totals.
            Assert.True(new VELDAFEN.Fila.FilaBL().inserirFila(idTipo, c.idContrato, c.idLocal, "Fila " + c.Tag + " 2", null, DateTime.Today.AddMonths(-2), serial, "127.0.0.22", 5000, null, null, null, ccB, c.idUsuario, out result), result);
            c.Seriais.Add(serial);
            c.Filas.Add(new VELDAFEN.Fila.FilaBL().obterFila(serial));
            foreach (var fila in c.Filas)
            {
                // Only queues without a cost centre get A, which means the chain's two; the new
                // one already has B.
                if (fila.CENTRO_CUSTO_CLIENTE_ID == null)
                    Assert.True(new VELDAFEN.Fila.FilaBL().AtualizaFila(fila.FILA_ID, null, fila.IMPRESSORA_ID, fila.FILA_NOME, ccA, null));
                // The chain's user becomes approver of each queue, which the approval exports
                // below depend on.
                Assert.True(new VELDAFEN.Seguranca.UsuarioBL().inserirAprovador(c.idUsuario, fila.FILA_ID));
            }

            var bl = new FaturamentoBL();
            idFat = AbrirEFechar(c, Inicio, Fim).FATURAMENTO_ID;
            Assert.True(bl.AjustarFaturamentoImpressora(idFat, c.Filas[0].IMPRESSORA_ID, 3000, 600, null, null, ref result), result);
            Assert.True(bl.AjustarFaturamentoImpressora(idFat, c.Filas[1].IMPRESSORA_ID, 2000, 300, null, null, ref result), result);
            // No colour reading: the mono printer has no colour position.
            Assert.True(bl.AjustarFaturamentoImpressora(idFat, c.Filas[2].IMPRESSORA_ID, 8000, null, null, null, ref result), result);
            Assert.True(bl.atualizaFaturamento(idFat, null, null, null, null, null, null, 4, c.idUsuario));
            return c;
        }

        [Fact]
        public void Exportacoes_AbremComAsLinhasDosDados()
        {
            int idFat;
            var c = FrotaMistaLiberada(out idFat);
            var bl = new FaturamentoBL();
            var aprovacao = new FaturamentoAprovacaoBL();
            // A row-counting helper for spreadsheets, shared with the consumable tests.
            Func<MemoryStream, int, int, int, int> linhas = ConsumivelJobTests.LinhasPlanilha;

            // While the run waits for approval: what the approver sees.
            Assert.Equal(3, linhas(bl.ExportarRelatorioAprovador(c.idUsuario), 4, 1, 2));
            var jallazaCP = aprovacao.ExportarRelAprovacoesJallazaCP(c.idUsuario, idFat, true);
            Assert.Equal(3, linhas(jallazaCP, 3, 1, 2));
            Assert.Equal(100d, Celula(jallazaCP, 3, 5));
            // Approving the three queues leaves nothing pending for the project.
            foreach (var fila in c.Filas)
                Assert.True(aprovacao.AprovarFaturamento(idFat, fila.FILA_ID, "Aprovador", c.idUsuario, "RF1"));
            Assert.Empty(new FaturamentoAprovacaoBL().ObterListaParaAprovarRelatorio(idFat, c.idProjeto, true));

            // One row per printer (three), then the totals: printing 82.00 (40 + 18 + 24) and rent
            // 260.00 (100 + 100 + 60).
            var geral = bl.ExportarFaturamento("LORNEVIK", idFat, null, true, null);
            Assert.Equal(3, linhas(geral, 6, 1, 1));
            var totais = Celulas(geral, 9, null);
            // The last two cells of the totals row are the printing total and the grand total: 82
            // printing plus 260 rent gives 342.
            Assert.Equal(new object[] { 82d, 342d }, totais.Skip(totais.Length - 2).ToArray());
            // Filtered by the chain's location and user it still covers all three queues, since
            // all three sit in that location.
            Assert.Equal(3, linhas(bl.ExportarFaturamento("LORNEVIK", idFat, c.idLocal, false, c.idUsuario), 6, 1, 1));
            Assert.Equal(3, linhas(bl.ExportarFaturamentoDOC1("LORNEVIK", idFat, null), 2, 1, 1));
            // A text export: three printer lines and one line more, blank lines not counted.
            Assert.Equal(4, bl.ExportarFaturamentoDOC("LORNEVIK", idFat, null).Split('\n').Count(l => l != ""));
            Assert.Equal(3, linhas(bl.ExportarFaturamentoSerpro(idFat), 5, 1, 1));
            Assert.Equal(3, linhas(bl.ExportarFaturamentoJallaza(idFat, "LORNEVIK", null), 6, 1, 1));
            Assert.Equal(3, linhas(bl.ExportarFaturamentoJallazaCP(idFat), 6, 1, 5));
            var lanlavio = bl.ExportarFaturamentoLanlavio(idFat);
            Assert.Equal(3, linhas(lanlavio, 7, 1, 3));
            // Each printer's pages at its own price: 1500 × 0.01 + 800 × 0.01 + 3000 × 0.008.
            Assert.Equal(47d, Celula(lanlavio, 6, 11));
            // Per cost centre (A: the two colour queues, B: the mono one), per group, per district.
            var centroCusto = bl.ExportarFaturamentoCentroCusto(idFat, null);
            Assert.Equal(2, linhas(centroCusto, 4, 1, 2));
            Assert.Equal(2, linhas(centroCusto, 4, 2, 2));
            Assert.Equal(1, linhas(bl.ExportarFaturamentoRALLATRO(idFat), 6, 1, 1));
            var sme = bl.ExportarFaturamentoSME(idFat);
            Assert.Equal(1, linhas(sme, 2, 2, 1));
            Assert.Equal(5, linhas(sme, 2, 3, 1));
            // Items: the two equipment types' rent, then the three print lines.
            Assert.Equal(new[] { "1", "2", "3", "4", "5" }, Celulas(bl.ExportarFaturamentoMEC(idFat), null, 1).Select(v => v.ToString()).Where(v => v.All(char.IsDigit)));
            // Column 1 from its third non-blank cell: the chain's grouping, then the total row.
            Assert.Equal(new object[] { "Agrup " + c.Tag, "TOTAL" }, Celulas(bl.ExportarRelatoriopoAgrupamento(c.idContrato), null, 1).Skip(2).ToArray());
            // The approval report is the one of project 6's pending run: this run, moved there, one row per
            // printer. Other pending runs of project 6, left by other tests, are closed first.
            using (var db = new LORNEVIKEntities())
            {
                // Creates projects until one with ID 6 exists, trying at most six times, because
                // the approval report below reads that project.
                for (int i = 0; i < 6 && !db.PROJETO.Any(p => p.PROJETO_ID == 6); i++)
                    JobDados.Projeto(JobDados.Tag());
                // Other pending runs of project 6 are moved to status 6, so this run is the only
                // one with status 4 there.
                foreach (var outro in db.FATURAMENTO.Where(f => f.PROJETO_ID == 6 && f.FATURAMENTO_STATUS_ID == 4).ToList())
                    outro.FATURAMENTO_STATUS_ID = 6;
                var fat = db.FATURAMENTO.Find(idFat);
                fat.PROJETO_ID = 6;
                fat.FATURAMENTO_STATUS_ID = 4;
                db.SaveChanges();
            }
            // Column 3 after its header holds one serial per printer; both sides are sorted, so
            // only the set of serials is compared.
            Assert.Equal(c.Seriais.OrderBy(s => s), Celulas(aprovacao.ExportarRelAprovacoes(idFat), null, 3).Skip(1).Select(v => v.ToString()).OrderBy(s => s));
        }

        static double Celula(MemoryStream planilha, int linha, int coluna)
        {
            // Opens a copy of the bytes, so the passed stream can be read again by later calls
            // whatever its position; an empty cell converts to 0.
            using (var pacote = new OfficeOpenXml.ExcelPackage(new MemoryStream(planilha.ToArray())))
                return Convert.ToDouble(pacote.Workbook.Worksheets[1].Cells[linha, coluna].Value);
        }

        /// <summary>The values of one row or one column of the first sheet, blank cells left out.</summary>
        static object[] Celulas(MemoryStream planilha, int? linha, int? coluna)
        {
            using (var pacote = new OfficeOpenXml.ExcelPackage(new MemoryStream(planilha.ToArray())))
            {
                var ws = pacote.Workbook.Worksheets[1];
                // With a row given, every column up to the last used one is read across that row;
                // otherwise every used row is read down the given column.
                var valores = linha != null
                    ? Enumerable.Range(1, ws.Dimension.End.Column).Select(k => ws.Cells[linha.Value, k].Value)
                    : Enumerable.Range(1, ws.Dimension.End.Row).Select(r => ws.Cells[r, coluna.Value].Value);
                // Null cells and cells that render as empty text are both left out, so the
                // positions of the remaining values shift.
                return valores.Where(v => v != null && v.ToString() != "").ToArray();
            }
        }
    }
}
