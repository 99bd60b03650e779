/*
 * Builds billing reports from rental and print-reading data. FaturamentoCentroCusto groups a
 * single billing's rentals and readings by customer cost center and returns one summary object per
 * center. The two export methods each fetch their rows from other business or data-access classes
 * and write an EPPlus worksheet into a new MemoryStream. Each export follows the same order:
 * create the package over the stream, write a merged gray title in A2:M2, write headers in row 3
 * and data from row 4, autofit the columns, set workbook properties, then Save. No state is shared
 * between the methods; each creates its own helpers.
 */
using WELMERA;
using System;
using System.Collections.Generic;
using System.Linq;
using WELMERA.Faturamento;
using BraraDor;
using VELDAFEN.Agrupamento;
using System.Data;
using System.IO;
using System.Drawing;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using VELDAFEN;

namespace VELDAFEN.Faturamento
{
    public partial class FaturamentoBL
    {
        /// <summary>
        /// Builds one RELATORIO_FATURAMENTO per cost center found in the billing's rentals. A cost
        /// center that appears only in the print readings gets no entry. If there are no rentals,
        /// the loop never runs and an empty list is returned.
        /// </summary>
        public List<BraraDor.RELATORIO_FATURAMENTO> FaturamentoCentroCusto(int idFaturamento)
        {
            List<RELATORIO_FATURAMENTO> lst = new List<BraraDor.RELATORIO_FATURAMENTO>();
            


                // obtendo lista de locacoes dos equipamentos
                var cEquip = new FaturamentoLocacaoBL();
                var listaLocacoes = cEquip.ObtemListaFatLocacao(idFaturamento, null);

                // obtendo lista de leituras dos equipamentos
                var fidao = new FaturamentoImpressaoDAO();
                var listaImpressoes = fidao.listaFaturamentoImpressoraAgrupamento(idFaturamento, null);


                // todos os centros de custo que aparecem na lista
                List<CENTRO_CUSTO_CLIENTE> listagrupamento = listaLocacoes
                    .Select(c => c.FILA.CENTRO_CUSTO_CLIENTE)
                    .Distinct()
                    .ToList();

                // Distinct compares the cost-center objects themselves, so two rentals collapse
                // into one entry only when their CENTRO_CUSTO_CLIENTE values compare equal.
                foreach (var cc in listagrupamento)
                {
                    RELATORIO_FATURAMENTO objFat = new RELATORIO_FATURAMENTO();

                    // calculos 
                    int dlt1 = 0, dlt2 = 0, dlt3 = 0, dlt4 = 0, dlt5 = 0;
                    Decimal valEquip = 0;

                    objFat.Agrupamento = cc.CENTRO_CUSTO_CLIENTE_NOME;
                    // Each count and sum pair filters the rentals by this center's id and by an
                    // exact, case-sensitive equipment type name. Only the five listed names are
                    // included, so rentals of any other type add to neither the count nor the
                    // value. Example: three "TIPO 1" rentals worth 100 each and one "TIPO 3"
                    // rental worth 50 give DiasLocacao 4 and ValorEquipamento 350.
                    dlt1 = listaLocacoes.Where(q => q.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID && q.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_NOME == "TIPO 1").Count();
                    valEquip += listaLocacoes.Where(q => q.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID && q.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_NOME == "TIPO 1").Select(q => q.FATURAMENTO_LOCACAO_VALOR).Sum();
                    dlt2 = listaLocacoes.Where(q => q.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID && q.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_NOME == "TIPO 2").Count();
                    valEquip += listaLocacoes.Where(q => q.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID && q.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_NOME == "TIPO 2").Select(q => q.FATURAMENTO_LOCACAO_VALOR).Sum();
                    dlt3 = listaLocacoes.Where(q => q.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID && q.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_NOME == "TIPO 3").Count();
                    valEquip += listaLocacoes.Where(q => q.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID && q.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_NOME == "TIPO 3").Select(q => q.FATURAMENTO_LOCACAO_VALOR).Sum();
                    dlt4 = listaLocacoes.Where(q => q.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID && q.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_NOME == "TIPO 4").Count();
                    valEquip += listaLocacoes.Where(q => q.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID && q.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_NOME == "TIPO 4").Select(q => q.FATURAMENTO_LOCACAO_VALOR).Sum();
                    dlt5 = listaLocacoes.Where(q => q.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID && q.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_NOME == "TIPO 5").Count();
                    valEquip += listaLocacoes.Where(q => q.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID && q.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_NOME == "TIPO 5").Select(q => q.FATURAMENTO_LOCACAO_VALOR).Sum();

                    // This is a count of matching rental records, each record counting one, not a
                    // sum of any day field.
                    objFat.DiasLocacao = dlt1 + dlt2 + dlt3 + dlt4 + dlt5;

                    objFat.ValorEquipamento = valEquip;

                    //impressoes
                    long qtdePB = 0, qtdeCOR = 0;
                    decimal valorMi;

                    // impressoes PB
                    qtdePB = listaImpressoes
                        .Where(q => q.IMPRESSORA.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID && q.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1)
                        .Select(q => q.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE)
                        .Sum();

                    // impressoes COLOR
                    qtdeCOR = listaImpressoes
                        .Where(q => q.IMPRESSORA.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID && q.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3)
                        .Select(q => q.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE)
                        .Sum();

                    // Mono pages come from readings with TIPO_IMPRESSAO_ID 1 and color pages from
                    // id 3. Readings with any other id are left out of QtdeMono, QtdeColor and
                    // paginas.
                    objFat.QtdeMono = qtdePB;
                    objFat.QtdeColor = qtdeCOR;
                    objFat.paginas = qtdePB + qtdeCOR;


                    // calculo do mi 
                    valorMi = listaImpressoes
                        .Where(q => q.IMPRESSORA.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID)
                        .Select(q => q.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * q.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO)
                        .Sum();

                    // valorMI sums quantity times unit price over every reading for the center,
                    // whatever its print type. Readings with ids other than 1 and 3 therefore
                    // count here but not in paginas. Example: 1000 mono pages at 0.05 plus 200
                    // color pages at 0.30 give 50 + 60 = 110.
                    objFat.valorMI = valorMi;

                    lst.Add(objFat);
                }
            return lst;
        }

        /// <summary>
        /// Writes the list of approvals returned for the user into a single "Aprovacao" sheet and
        /// returns the stream holding the saved workbook.
        /// </summary>
        public MemoryStream ExportarRelatorioAprovador(int idUsuario)
        {
            Boolean poderAprovar = false;
            MemoryStream mStream = new MemoryStream();

            FaturamentoAprovacaoBL faturamentoaprovBL = new FaturamentoAprovacaoBL();
            // The ref flag is filled by the approval lookup, but only the returned list feeds the
            // sheet.
            List<FATURAMENTO_APROVACAO> lst = faturamentoaprovBL.ObterListaParaAprovarUsuario(idUsuario, ref poderAprovar);

            // The package is built over mStream, so the workbook bytes reach the stream only when
            // Save runs at the end of this block.
            using (ExcelPackage pck = new ExcelPackage(mStream))
            {
                ExcelWorksheet ws = pck.Workbook.Worksheets.Add("Aprovacao");

                // The title spans A through M, matching the last header column, 13. Headers and
                // data start at column 2, so column A stays empty.
                ws.Cells["A2:M2"].Value = "Aprovação";
                ws.Cells["A2:M2"].Style.Fill.PatternType = ExcelFillStyle.Solid;
                ws.Cells["A2:M2"].Merge = true;
                ws.Cells["A2:M2"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                ws.Cells["A2:M2"].Style.Fill.BackgroundColor.SetColor(Color.LightGray);

                ws.Cells[3, 2].Value = "Agrupamento";
                ws.Cells[3, 3].Value = "Fila";
                ws.Cells[3, 4].Value = "Centro de custo";
                ws.Cells[3, 5].Value = "Serial";
                ws.Cells[3, 6].Value = "IP";
                ws.Cells[3, 7].Value = "Data Inicial";
                ws.Cells[3, 8].Value = "Contador Inicial";
                ws.Cells[3, 9].Value = "Data Fim";
                ws.Cells[3, 10].Value = "Contador Final";
                ws.Cells[3, 11].Value = "Tamanho";
                ws.Cells[3, 12].Value = "QtdeMono";
                ws.Cells[3, 13].Value = "QtdeColor";

                // Row 4 is the first data row. Each approval takes one row, in list order, so an
                // empty list leaves just the title and headers.
                int row = 4; // lstar registro no excel na linha 4

                foreach (var aprovacao in lst)
                {
                    ws.Cells[row, 2].Value = aprovacao.Agrupamento;
                    ws.Cells[row, 3].Value = aprovacao.FilaNome;
                    ws.Cells[row, 4].Value = aprovacao.CentroCusto;
                    ws.Cells[row, 5].Value = aprovacao.Serial;
                    ws.Cells[row, 6].Value = aprovacao.IP;
                    ws.Cells[row, 7].Value = aprovacao.DataIni;
                    ws.Cells[row, 8].Value = aprovacao.ContadorInicial;
                    ws.Cells[row, 9].Value = aprovacao.DataFim;
                    ws.Cells[row, 10].Value = aprovacao.ContadorFinal;
                    ws.Cells[row, 11].Value = aprovacao.Tamanho;
                    ws.Cells[row, 12].Value = aprovacao.QtdeMono;
                    ws.Cells[row, 13].Value = aprovacao.QtdeColor;
                    row++;
                }

                // AutoFit measures the cell contents, so it must run after every value has been
                // written.
                ws.Column(1).AutoFit();
                ws.Column(2).AutoFit();
                ws.Column(3).AutoFit();
                ws.Column(4).AutoFit();
                ws.Column(5).AutoFit();
                ws.Column(6).AutoFit();
                ws.Column(7).AutoFit();
                ws.Column(8).AutoFit();
                ws.Column(9).AutoFit();
                ws.Column(10).AutoFit();
                ws.Column(11).AutoFit();
                ws.Column(12).AutoFit();
                ws.Column(13).AutoFit();

                // set some document properties
                pck.Workbook.Properties.Title = "Aprovacao";
                // These properties are only document metadata shown by spreadsheet programs; they
                // do not affect cell contents.
                pck.Workbook.Properties.Author = "LORNEVIK-System";
                pck.Workbook.Properties.Subject = "Planilha demonstrativa de aprovacao.";
                pck.Workbook.Properties.Company = "SolbeLia";
                pck.Workbook.Properties.HyperlinkBase = new Uri("http://www.cyvoto.example/");

                // set some custom property values
                pck.Workbook.Properties.SetCustomPropertyValue("Checked by", "CyvoTo");

                // Save serializes the workbook into mStream. Returning the stream before this
                // point would give the caller an empty stream.
                pck.Save();
            }
            return mStream;
        }


        /// <summary>
        /// Builds a grid of printed page counts. Rows are the project's groups, plus a TOTAL row,
        /// and columns are the contract's billings from the last year, counted back from the
        /// current clock time.
        /// </summary>
        public MemoryStream ExportarRelatoriopoAgrupamento(int idContrato)
        {
            MemoryStream mStream = new MemoryStream();

            FaturamentoDAO faturamentolocDAO = new FaturamentoDAO();
            List<FATURAMENTO> lst = faturamentolocDAO.ObterUltimosFaturamento(DateTime.Now.AddYears(-1), idContrato);

            AgrupamentoBL ag = new AgrupamentoBL();
            // The groups are taken from the first billing's project. If no billing is returned,
            // ElementAt(0) throws before any sheet is created.
            List<AGRUPAMENTO> agrupamentos = ag.obterAgrupamentos(lst.ElementAt(0).PROJETO_ID, "");

            using (ExcelPackage pck = new ExcelPackage(mStream))
            {
                ExcelWorksheet ws = pck.Workbook.Worksheets.Add("Evolucao");

                ws.Cells["A2:M2"].Value = "Evolução do Faturamento por Agrupamento";
                ws.Cells["A2:M2"].Style.Fill.PatternType = ExcelFillStyle.Solid;
                ws.Cells["A2:M2"].Merge = true;
                ws.Cells["A2:M2"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                ws.Cells["A2:M2"].Style.Fill.BackgroundColor.SetColor(Color.LightGray);
                // Column A holds the group names from row 4 down, with TOTAL on the row right
                // after the last group. Each billing then fills one column, starting at B.
                ws.Cells[3, 1].Value = "Agrupamento";

                int row = 4; // lstar registro no excel na linha 4
                foreach (AGRUPAMENTO agrupamento in agrupamentos)
                {
                    ws.Cells[row, 1].Value = agrupamento.AGRUPAMENTO_DESCRICAO;
                    row++;
                }
                ws.Cells[row, 1].Value = "TOTAL";
                int col = 2;
                foreach (FATURAMENTO faturamento in lst)
                {
                    List<FATURAMENTO_IMPRESSAO> impressoes = faturamento.FATURAMENTO_IMPRESSAO.ToList();
                    // The header is the final date's month and year with no zero padding, so month
                    // 3 is written as "3/" followed by the four-digit year.
                    ws.Cells[3, col].Value = faturamento.FATURAMENTO_DATA_FINAL.Month.ToString() + "/" + faturamento.FATURAMENTO_DATA_FINAL.Year.ToString();
                    // The row is reset for each billing column. The same group order used for the
                    // labels keeps each count on its group's row.
                    row = 4;
                    long total = 0;
                    foreach (AGRUPAMENTO agrupamento in agrupamentos)
                    {
                        // Sums the counter quantities of readings whose rental's queue location
                        // belongs to this group. Readings that match no listed group appear in no
                        // row and not in the total. Example: group A with 500 pages and group B
                        // with 300 gives a TOTAL of 800.
                        long qtdeTipo = impressoes.Where(r => r.FATURAMENTO_LOCACAO.FILA.LOCAL.AGRUPAMENTO_ID == agrupamento.AGRUPAMENTO_ID).Sum(r => r.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE);
                        ws.Cells[row, col].Value = qtdeTipo;
                        total += qtdeTipo;
                        row++;
                    }
                    // After the inner loop, row equals 4 plus the number of groups, which is the
                    // TOTAL label's row.
                    ws.Cells[row, col].Value = total;
                    col++;
                }

                // Columns A through N are fitted. That covers the label column and up to thirteen
                // billing columns.
                ws.Column(1).AutoFit();
                ws.Column(2).AutoFit();
                ws.Column(3).AutoFit();
                ws.Column(4).AutoFit();
                ws.Column(5).AutoFit();
                ws.Column(6).AutoFit();
                ws.Column(7).AutoFit();
                ws.Column(8).AutoFit();
                ws.Column(9).AutoFit();
                ws.Column(10).AutoFit();
                ws.Column(11).AutoFit();
                ws.Column(12).AutoFit();
                ws.Column(13).AutoFit();
                ws.Column(14).AutoFit();

                // set some document properties
                pck.Workbook.Properties.Title = "Evolucao";
                pck.Workbook.Properties.Author = "LORNEVIK-System";
                pck.Workbook.Properties.Subject = "Planilha demonstrativa de evolucao faturamento.";
                pck.Workbook.Properties.Company = "SolbeLia";
                pck.Workbook.Properties.HyperlinkBase = new Uri("http://www.cyvoto.example/");

                // set some custom property values
                pck.Workbook.Properties.SetCustomPropertyValue("Checked by", "CyvoTo");

                // As in the approval export, the bytes land in mStream only here, inside the using
                // block.
                pck.Save();
            }
            return mStream;
        }
    }
}
