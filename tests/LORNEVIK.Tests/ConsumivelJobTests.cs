using System;
using System.IO;
using System.Linq;
using OfficeOpenXml;
using VELDAFEN.Consumivel;
using VELDAFEN.Equipamento;
using WELMERA;
using Xunit;

namespace LORNEVIK.Tests
{
    /// <summary>
    /// Supplies through ConsumivelBL, EstoqueBL, SolicitacaoBL and Consumivel.AlertaBL on a
    /// registry chain of their own (see Cadeia).
    /// </summary>
    public class ConsumivelJobTests
    {
        /// <summary>The rows of a sheet (the first unless told) from primeiraLinha down that have a value in the given column (the first unless told).</summary>
        internal static int LinhasPlanilha(MemoryStream planilha, int primeiraLinha, int folha = 1, int coluna = 1)
        {
            using (var pacote = new ExcelPackage(new MemoryStream(planilha.ToArray())))
            {
                var ws = pacote.Workbook.Worksheets[folha];
                if (ws.Dimension == null) return 0;
                return Enumerable.Range(primeiraLinha, Math.Max(0, ws.Dimension.End.Row - primeiraLinha + 1)).Count(r => ws.Cells[r, coluna].Value != null && ws.Cells[r, coluna].Value.ToString() != "");
            }
        }

        [Fact]
        public void Suprimentos_CadastroEstoqueSolicitacoesERelatorios()
        {
            var c = Cadeia.Criar(2);
            int u = c.idUsuario;
            var consumivelBL = new ConsumivelBL();
            int preto = consumivelBL.inserirConsumivel(new CONSUMIVEL { CONSUMIVEL_DESCRICAO = "Toner preto " + c.Tag, TIPO_CONSUMIVEL_ID = 1, TIPO_TONER_ID = 1, CONSUMIVEL_RENDIMENTO = 10000 }, u);
            int ciano = consumivelBL.inserirConsumivel(new CONSUMIVEL { CONSUMIVEL_DESCRICAO = "Toner ciano " + c.Tag, TIPO_CONSUMIVEL_ID = 1, TIPO_TONER_ID = 2, CONSUMIVEL_RENDIMENTO = 8000 }, u);
            int cilindro = consumivelBL.inserirConsumivel("Cilindro " + c.Tag, 3, "PN" + c.Tag, 50000, "ERP" + c.Tag, u, 99m);
            foreach (int id in new[] { preto, ciano, cilindro })
                Assert.True(new EquipamentoBL().inserirConsumivelEquipamento(id, c.idEquipamento));
            Assert.Equal(3, consumivelBL.obterConsumiveisEquipamento(c.idEquipamento, null).Count);
            Assert.Equal(new[] { ciano, preto }.OrderBy(i => i), consumivelBL.obterListaConsumiveisLocal(c.idLocal, false).Select(k => k.CONSUMIVEL_ID).OrderBy(i => i));

            // Stock of the site: the two toners start at 0; 3 black ones come in and one is used.
            var estoqueBL = new EstoqueBL();
            Assert.Equal(new[] { 0, 0 }, estoqueBL.obterEstoqueLocalItens(c.idLocal, u).Select(e => e.ESTOQUE_CLIENTE_QTDE));
            Assert.True(estoqueBL.AdicionarEstoque(c.idLocal, preto, 3, false, u));
            Assert.True(estoqueBL.AbaterEstoqueToner(c.idLocal, c.Filas[0].IMPRESSORA_ID, 1));
            Assert.Equal(2, estoqueBL.obterEstoqueConsumivel(preto, c.idLocal).ESTOQUE_CLIENTE_QTDE);
            Assert.Equal(2, estoqueBL.RelEstoqueCliente(c.idProjeto, null).Count);

            // Requests: one from the portal, one through the integration service; an unknown toner
            // colour and an unknown serial are refused.
            var solicitacaoBL = new SolicitacaoBL();
            string erro;
            int s1 = solicitacaoBL.inserirSolicitacaoConsumivel(preto, c.idLocal, c.Filas[0].IMPRESSORA.INVENTARIO_ID, 2, "Pedido " + c.Tag, 1500, 150, null, null, out erro, u);
            Assert.True(s1 > 0, erro);
            int s2 = int.Parse(solicitacaoBL.inserirSolicitacaoWebService(c.Seriais[1], " ciano ", 1600, null, "0000-0000"));
            Assert.Equal("Toner invalido", solicitacaoBL.inserirSolicitacaoWebService(c.Seriais[1], "roxo", 1600, null, null));
            Assert.Equal("Serial não cadastrado", solicitacaoBL.inserirSolicitacaoWebService("X" + c.Tag, "preto", 1600, null, null));
            Assert.Equal(ciano, solicitacaoBL.ObterSolicitacao(s2).CONSUMIVEL_ID);

            // The ERP order number brings the 2 requested toners into stock; delivery, then a
            // cancellation.
            Assert.True(solicitacaoBL.AtualizaSolicitacao(s1, "PED" + c.Tag, null, null, DateTime.Today, u));
            Assert.Equal(4, estoqueBL.obterEstoqueConsumivel(preto, c.idLocal).ESTOQUE_CLIENTE_QTDE);
            Assert.True(solicitacaoBL.AtualizaSolicitacao(s1, "Entregue na portaria", "Recebedor " + c.Tag, "RG1", DateTime.Today, 120m, u));
            Assert.Equal("Entregue", solicitacaoBL.ObterStatusSolicitacao(s1));
            Assert.True(solicitacaoBL.CancelaSolicitacao(s2, u));
            Assert.Equal("Cancelado", solicitacaoBL.ObterStatusSolicitacao(s2));

            var relatorio = solicitacaoBL.ObterSolicitacaoSuprimentos(null, null, "", "", null, c.idProjeto, null, null, "", null, null, "", null);
            Assert.Equal(new[] { s1, s2 }, relatorio.Select(r => r.SOLICITACAO_CONSUMIVEL_ID).OrderBy(i => i));
            Assert.Equal(1, LinhasPlanilha(solicitacaoBL.ExportarSolicitacao(null, null, "", "", 4, c.idProjeto, null, "", null, null, "", null), 3));

            // The supply counters the meter reads (one cylinder per printer), the yield report and
            // its workbook, and an early-removal alert on the first cylinder.
            using (var db = new LORNEVIKEntities())
            {
                for (int i = 0; i < 2; i++)
                    db.CONTADOR_CONSUMIVEL.Add(new CONTADOR_CONSUMIVEL
                    {
                        CONSUMIVEL_ID = cilindro, IMPRESSORA_ID = c.Filas[i].IMPRESSORA_ID, CONTADOR_CONSUMIVEL_ATIVO = true, CONTADOR_CONSUMIVEL_SERIAL = "CIL" + i + c.Tag,
                        CONTADOR_CONSUMIVEL_CONTADOR_IMPRESSORA_INICIAL = 1000, CONTADOR_CONSUMIVEL_CONTADOR_IMPRESSORA_ATUAL = 4000, CONTADOR_CONSUMIVEL_DATA_INICIAL = DateTime.Today.AddDays(-30),
                        CONTADOR_CONSUMIVEL_DATA_ATUAL = DateTime.Today, CONTADOR_CONSUMIVEL_PREVISAO_TERMINO = DateTime.Today.AddDays(60), CONTADOR_CONSUMIVEL_QTDE_INICIAL = "100", CONTADOR_CONSUMIVEL_QTDE_ATUAL = i == 0 ? "40" : "OK"
                    });
                db.SaveChanges();
            }
            Assert.Equal(new[] { 40, 100 }, consumivelBL.RelatorioRendimentoNovoConsumivel(null, c.idProjeto, null, null, null, null, null).Select(r => r._QTDE_FINAL).OrderBy(q => q));
            Assert.Equal(2, LinhasPlanilha(consumivelBL.ExcellRendimento(null, c.idProjeto, null, null, null, null, true, out erro), 3));

            // What a purchase request shows for the first printer: its toners (a profile other
            // than 1 and 5 does not see maintenance parts), the last request and the cylinder's
            // counter data.
            var compras = consumivelBL.ObterConsumiveisEquipamento(c.idEquipamento, c.Filas[0].IMPRESSORA.INVENTARIO_ID, c.idContrato, 2);
            Assert.Equal(new[] { ciano, preto }.OrderBy(i => i), compras.Select(k => k.CONSUMIVEL_ID).OrderBy(i => i));
            Assert.Equal(s1, compras.Single(k => k.CONSUMIVEL_ID == preto).PROTOCOLO_ID);
            Assert.Equal(3, consumivelBL.ObterConsumiveisEquipamento(c.idEquipamento, c.Filas[0].IMPRESSORA.INVENTARIO_ID, null, 1).Count);

            var alertaBL = new AlertaBL();
            Assert.True(alertaBL.inserirAlerta(cilindro, "CIL0" + c.Tag, null, DateTime.Now) > 0);
            var trocas = alertaBL.obterAlertas(c.Seriais[0], 0, DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1));
            Assert.Equal("Fila " + c.Tag + " 0", trocas.Single().FILA_NOME);
            Assert.Empty(alertaBL.obterAlertas(c.Seriais[0], 1, DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1)));
        }
    }
}
