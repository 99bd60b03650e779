/*
 * Builds a billing workbook for one billing record with EPPlus and returns it in a memory stream.
 * The record and its impression records are loaded once. The impressions are then filtered in
 * memory per group by print type, machine color flag and paper size into five categories. Page
 * counts and unit prices for these categories drive both the per-group blocks of the first sheet
 * and one row per group on the Dados sheet. Running totals kept across the group loop feed a
 * summary block under the last group, and discounts with no group are subtracted there. The last
 * two sheets list every impression record and then sum pages and value per distinct queue
 * observation text, which is labeled as the district.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELMERA.Faturamento;
using BraraDor;
using System.IO;
using WELMERA;
using OfficeOpenXml.Style;

namespace VELDAFEN.Faturamento
{
    public partial class FaturamentoBL
    {
        
        /// <summary>
        /// The result is the sheet layout written into the returned stream, so the row offsets used
        /// below must stay in step with each other. The package is saved before the stream is
        /// handed back.
        /// </summary>
        public MemoryStream ExportarFaturamentoSME(int idFaturamento)
        {
            MemoryStream memoryStream = new MemoryStream();
            // Loaded through a new FaturamentoBL instance. If the call returns null, the title
            // write below throws a NullReferenceException before anything is saved.
            FATURAMENTO _faturamento = new FaturamentoBL().obterFaturamento(idFaturamento);
            // Page counts per category, summed over all groups for the summary block after the
            // loop. They are int, so Convert.ToInt32 throws an OverflowException if a count read
            // back from a cell is out of int range.
            int totalMonoAgrupamento = 0;
            int totalMonoColoridaAgrupamento = 0;
            int totalColoridoAgrupamento = 0;
            int totalMonoA3Agrupamento = 0;
            int totalColoridoA3Agrupamento = 0;

            // Value per category, summed over all groups from the unrounded count-times-price
            // products. The summary values can therefore differ in the last decimal places from
            // the sum of the rounded column 5 cells.
            decimal valorMonoAgrupamento = 0;
            decimal valorMonoColoridaAgrupamento = 0;
            decimal valorColoridoAgrupamento = 0;
            decimal valorMonoA3Agrupamento = 0;
            decimal valorColoridoA3Agrupamento = 0;
            // Grand value: each group's total before that group's own discounts, later reduced
            // only by the discounts fetched with a null group.
            decimal valueFinal = 0;

            // The package writes into memoryStream only when Save is called at the end of this
            // block.
            using (OfficeOpenXml.ExcelPackage excelPackage = new OfficeOpenXml.ExcelPackage(memoryStream))
            {
                // Sheets are added in this order, which becomes the tab order of the saved file:
                // billing blocks, per-group data rows, per-record list, per-district totals.
                OfficeOpenXml.ExcelWorksheet worksheet = excelPackage.Workbook.Worksheets.Add("Dados_Faturamento");
                OfficeOpenXml.ExcelWorksheet worksheetDados = excelPackage.Workbook.Worksheets.Add("Dados");
                OfficeOpenXml.ExcelWorksheet worksheetDistrito = excelPackage.Workbook.Worksheets.Add("Faturamento_distrito");
                OfficeOpenXml.ExcelWorksheet worksheetDistritoAgrupado = excelPackage.Workbook.Worksheets.Add("Distrito");
                
                worksheet.Cells[1, 1].Value = "Faturamento " + _faturamento.PROJETO.PROJETO_NOME;
                worksheet.Cells[1, 1].Style.Font.Name = "Arial";
                worksheet.Cells[1, 1].Style.Font.Bold = true;
                worksheet.Cells[1, 1].Style.Font.Size = 14;

                // The title in A1 spans columns A to E, the width of the billing blocks below.
                worksheet.Cells["A1:E1"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                worksheet.Cells["A1:E1"].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                worksheet.Cells["A1:E1"].Merge = true;
                worksheet.Cells["A1:E1"].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightGray);
                worksheet.Cells["A1:E1"].Style.Font.Color.SetColor(System.Drawing.Color.Blue);

                // Row 2 holds the headers for columns B to E. Column A is left for group names and
                // row labels.
                worksheet.Cells[2, 2].Value = "Milheiro Impresso";
                worksheet.Cells[2, 3].Value = "Produção";
                worksheet.Cells[2, 4].Value = "Valor Pagina";
                worksheet.Cells[2, 5].Value = "Total";

                // Column 1 of the Dados sheet has no header and gets the group description in each
                // data row. Each category takes three columns: count, unit price and value.
                worksheetDados.Cells[1, 2].Value = "Data";
                worksheetDados.Cells[1, 3].Value = "OS";
                worksheetDados.Cells[1, 4].Value = "Mês de Competencia";
                worksheetDados.Cells[1, 5].Value = "NF";
                worksheetDados.Cells[1, 6].Value = "Mono";
                worksheetDados.Cells[1, 7].Value = "Valor Mono";
                worksheetDados.Cells[1, 8].Value = "Valor Mensal Mono";
                worksheetDados.Cells[1, 9].Value = "Mono da Color";
                worksheetDados.Cells[1, 10].Value = "Valor Mono da Color";
                worksheetDados.Cells[1, 11].Value = "Valor mensal mono da Color";
                worksheetDados.Cells[1, 12].Value = "Color";
                worksheetDados.Cells[1, 13].Value = "Valor Color";
                worksheetDados.Cells[1, 14].Value = "Valor Mensal Color";
                worksheetDados.Cells[1, 15].Value = "A3 Mono";
                worksheetDados.Cells[1, 16].Value = "Valor A3 Mono";
                worksheetDados.Cells[1, 17].Value = "Valor Mensal A3 Mono";
                worksheetDados.Cells[1, 18].Value = "A3 Color";
                worksheetDados.Cells[1, 19].Value = "Valor A3 Color";
                worksheetDados.Cells[1, 20].Value = "Valor Mensal A3 Color";
                worksheetDados.Cells[1, 21].Value = "soma Produção";
                worksheetDados.Cells[1, 22].Value = "Valor Sem desconto";
                worksheetDados.Cells[1, 23].Value = "Desconto";
                worksheetDados.Cells[1, 24].Value = "Valor com desconto";

                

                // All impression records for this billing, read once. Every query below filters
                // this list in memory.
                List<FATURAMENTO_IMPRESSAO> impressoes = new FaturamentoDAO().obterFaturamentoImpressao(idFaturamento);

                // i is the first row of the current group's block on the first sheet, below header
                // row 2. row is the current data row on the Dados sheet, below its header.
                int i = 3;
                int row = 2;
                // One block per group of the project, including groups with no impressions, whose
                // counts and values come out as 0.
                foreach (var item in _faturamento.PROJETO.AGRUPAMENTOes)
                {
                    
                    worksheet.Cells[i, 1].Value = item.AGRUPAMENTO_DESCRICAO;
                    worksheet.Cells[i, 1].Style.Font.Size = 12;
                    worksheet.Cells[i, 1].Style.Font.Bold = true;
                    worksheet.Cells[i, 1].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                    worksheet.Cells[i, 1].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.Yellow);

                    // Block rows i to i+4 hold the five categories in this fixed order, and every
                    // later reference to i+1 through i+4 depends on it.
                    worksheet.Cells[i, 2].Value = "Mono";
                    worksheet.Cells[i + 1, 2].Value = "Mono da Color";
                    worksheet.Cells[i + 2, 2].Value = "Color";
                    worksheet.Cells[i + 3, 2].Value = "A3 Mono";
                    worksheet.Cells[i + 4, 2].Value = "A3 Color";

                    long totalImpressao = 0;
                    decimal maxValorMono = 0;
                    decimal maxValorMonoA3 = 0;
                    decimal maxValorColoridoA3 = 0;

                    // Column 3 of each category row gets the summed counter quantity of the
                    // group's matching records. Type ids up to 2 count as mono and 3 or more as
                    // color; paper size 1 feeds the first three rows and size 2 the A3 rows.
                    // Records with any other paper size fall in no row, and an empty match sums to
                    // 0.
                    worksheet.Cells[i, 3].Value = impressoes.Where(f => f.FATURAMENTO_LOCACAO.FILA.LOCAL.AGRUPAMENTO_ID == item.AGRUPAMENTO_ID).Where(f => f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID <= 2 && f.FATURAMENTO_LOCACAO.FILA.TIPO_EQUIPAMENTO.EQUIPAMENTO.EQUIPAMENTO_COLORIDO == false && f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1).Sum(f => f.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE);
                    // Counts are read back from the cells rather than kept in locals, so the cell
                    // values are what all later totals use.
                    totalMonoAgrupamento += Convert.ToInt32(worksheet.Cells[i, 3].Value);

                    // Mono pages from machines flagged as color form their own row and are priced
                    // separately below. The other rows ignore the machine's color flag.
                    worksheet.Cells[i+1, 3].Value = impressoes.Where(f => f.FATURAMENTO_LOCACAO.FILA.LOCAL.AGRUPAMENTO_ID == item.AGRUPAMENTO_ID).Where(f => f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID <= 2  && f.FATURAMENTO_LOCACAO.FILA.TIPO_EQUIPAMENTO.EQUIPAMENTO.EQUIPAMENTO_COLORIDO == true && f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1).Sum(f => f.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE);
                    totalMonoColoridaAgrupamento += Convert.ToInt32(worksheet.Cells[i+1, 3].Value);

                    worksheet.Cells[i + 2, 3].Value = impressoes.Where(f => f.FATURAMENTO_LOCACAO.FILA.LOCAL.AGRUPAMENTO_ID == item.AGRUPAMENTO_ID).Where(f => f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID >= 3 && f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1).Sum(f => f.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE);

                    worksheet.Cells[i + 3, 3].Value = impressoes.Where(f => f.FATURAMENTO_LOCACAO.FILA.LOCAL.AGRUPAMENTO_ID == item.AGRUPAMENTO_ID).Where(f => f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID <= 2 && f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2).Sum(f => f.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE);
                    worksheet.Cells[i + 4, 3].Value = impressoes.Where(f => f.FATURAMENTO_LOCACAO.FILA.LOCAL.AGRUPAMENTO_ID == item.AGRUPAMENTO_ID).Where(f => f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID >= 3 && f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2).Sum(f => f.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE);

                    // Only the color count on paper size 1 goes into this total. The A3 counts are
                    // added to their own totals further down.
                    totalColoridoAgrupamento += Convert.ToInt32(worksheet.Cells[i+2, 3].Value);


                    // Pages of all five categories of the group, used for the block's total row
                    // and the Dados sum column. Example: 1000, 50, 200, 0 and 10 give 1260.
                    totalImpressao = Convert.ToInt64(worksheet.Cells[i, 3].Value) + Convert.ToInt64(worksheet.Cells[i + 1, 3].Value) + Convert.ToInt64(worksheet.Cells[i + 2, 3].Value) + Convert.ToInt64(worksheet.Cells[i + 3, 3].Value) + Convert.ToInt64(worksheet.Cells[i + 4, 3].Value);

                    // One unit price is applied to all pages of a category in a group: the highest
                    // price for mono and the lowest for color. A group with no mono A4 record on a
                    // non-color machine gets a mono price of 0.
                    maxValorMono = impressoes.Where(f => f.FATURAMENTO_LOCACAO.FILA.LOCAL.AGRUPAMENTO_ID == item.AGRUPAMENTO_ID).Where(f => f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID <= 2 && f.FATURAMENTO_LOCACAO.FILA.TIPO_EQUIPAMENTO.EQUIPAMENTO.EQUIPAMENTO_COLORIDO == false && f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1).Select(p => p.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO).DefaultIfEmpty(0).Max();
                    // Prices are written as text with the R$ prefix and the current culture's
                    // decimal separator, so column 4 is not numeric.
                    worksheet.Cells[i, 4].Value = "R$ " + maxValorMono.ToString();
                    decimal minValorColorido = 0;
                    // Min on an empty sequence throws, and the catch then keeps the color price at
                    // 0. The catch also swallows any other exception from the query.
                    try
                    {
                       minValorColorido = impressoes.Where(f => f.FATURAMENTO_LOCACAO.FILA.LOCAL.AGRUPAMENTO_ID == item.AGRUPAMENTO_ID).Where(f => f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID >= 3 && f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1).Min(p => p.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO);
                    }
                    catch
                    {
                        minValorColorido = 0;
                    }
                                       
                    worksheet.Cells[i + 2, 4].Value = "R$ " + minValorColorido.ToString();


                    decimal minValorMonoColorida = 0;
                    // A group with no mono record on a color machine takes the color price
                    // computed just above instead. For example, with color records at 0.30 and
                    // 0.25 and no such mono records, the mono-da-color price becomes 0.25.
                    try
                    {
                        minValorMonoColorida = impressoes.Where(f => f.FATURAMENTO_LOCACAO.FILA.LOCAL.AGRUPAMENTO_ID == item.AGRUPAMENTO_ID).Where(f => f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID <= 2 && f.FATURAMENTO_LOCACAO.FILA.TIPO_EQUIPAMENTO.EQUIPAMENTO.EQUIPAMENTO_COLORIDO == true && f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1).Min(p => p.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO);
                    }
                    catch
                    {
                        minValorMonoColorida = minValorColorido;
                    }
                    worksheet.Cells[i + 1, 4].Value = "R$ " + minValorMonoColorida.ToString();

                    // A3 counts are accumulated here, after the A4 prices and before the A3
                    // prices.
                    totalMonoA3Agrupamento += Convert.ToInt32(worksheet.Cells[i + 3, 3].Value);
                    totalColoridoA3Agrupamento += Convert.ToInt32(worksheet.Cells[i + 4, 3].Value);
                    // Max throws on an empty sequence, and the empty catch leaves the price at the
                    // 0 it was given at the top of this iteration. The same holds for the A3 color
                    // price below.
                    try
                    {
                        maxValorMonoA3 = impressoes.Where(f => f.FATURAMENTO_LOCACAO.FILA.LOCAL.AGRUPAMENTO_ID == item.AGRUPAMENTO_ID).Where(f => f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID <= 2 && f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2).Max(p => p.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO);
                    }
                    catch
                    {
                    }
                    worksheet.Cells[i + 3, 4].Value = "R$ " + maxValorMonoA3.ToString();

                    try
                    {
                        maxValorColoridoA3 = impressoes.Where(f => f.FATURAMENTO_LOCACAO.FILA.LOCAL.AGRUPAMENTO_ID == item.AGRUPAMENTO_ID).Where(f => f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID >= 3 && f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2).Max(p => p.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO);
                    }
                    catch
                    {
                    }
                    worksheet.Cells[i + 4, 4].Value = "R$ " + maxValorColoridoA3.ToString();

                    // Column 5 is count times unit price, formatted with up to six decimals and
                    // parsed back to a decimal, which rounds it. For example, 1000 pages at a max
                    // mono price of 0.07 give 70. The test sends a zero count straight to the
                    // literal 0.
                    if (Convert.ToDecimal(worksheet.Cells[i, 3].Value) != 0) worksheet.Cells[i, 5].Value = Convert.ToDecimal((Convert.ToDecimal(worksheet.Cells[i, 3].Value) * maxValorMono).ToString("#.######"));
                    else worksheet.Cells[i, 5].Value = 0;

                    if (Convert.ToDecimal(worksheet.Cells[i+1, 3].Value) != 0) worksheet.Cells[i + 1, 5].Value = Convert.ToDecimal((Convert.ToDecimal(worksheet.Cells[i + 1, 3].Value) * minValorMonoColorida).ToString("#.######"));
                    else worksheet.Cells[i + 1, 5].Value = 0;

                    if (Convert.ToDecimal(worksheet.Cells[i+2, 3].Value) != 0) worksheet.Cells[i + 2, 5].Value = Convert.ToDecimal((Convert.ToDecimal(worksheet.Cells[i + 2, 3].Value) * minValorColorido).ToString("#.######"));
                    else worksheet.Cells[i + 2, 5].Value = 0;

                    // The A3 rows have no test. A zero product formats as an empty string, its
                    // parse throws, and the catch writes 0.
                    try
                    {
                        worksheet.Cells[i+3, 5].Value = Convert.ToDecimal((Convert.ToDecimal(worksheet.Cells[i + 3, 3].Value) * maxValorMonoA3).ToString("#.######"));
                    }
                    catch
                    {
                        worksheet.Cells[i + 3, 5].Value = 0;
                    }

                    try
                    {
                        worksheet.Cells[i+4, 5].Value = Convert.ToDecimal((Convert.ToDecimal(worksheet.Cells[i + 4, 3].Value) * maxValorColoridoA3).ToString("#.######"));
                    }
                    catch
                    {
                        worksheet.Cells[i + 4, 5].Value = 0;
                    }

                    // Group values are added to the run-wide totals using the raw products, not
                    // the rounded column 5 values.
                    valorMonoAgrupamento += Convert.ToDecimal(worksheet.Cells[i, 3].Value) * maxValorMono;
                    valorMonoColoridaAgrupamento += Convert.ToDecimal(worksheet.Cells[i + 1, 3].Value) * minValorMonoColorida;
                    valorColoridoAgrupamento += Convert.ToDecimal(worksheet.Cells[i + 2, 3].Value) * minValorColorido;

                    valorMonoA3Agrupamento += Convert.ToDecimal(worksheet.Cells[i + 3, 3].Value) * maxValorMonoA3;
                    valorColoridoA3Agrupamento += Convert.ToDecimal(worksheet.Cells[i + 4, 3].Value) * maxValorColoridoA3;

                    // One Dados row per group, in the same order as the blocks.
                    worksheetDados.Cells[row, 1].Value = item.AGRUPAMENTO_DESCRICAO;
                    // The text shows the 21st of the month after the period's final date. The year
                    // is taken from the advanced month. Month
                    // names follow the current culture.
                    worksheetDados.Cells[row, 2].Value = "21 de " + _faturamento.FATURAMENTO_DATA_FINAL.AddMonths(1).Date.ToString("MMMM") + " de " + _faturamento.FATURAMENTO_DATA_FINAL.AddMonths(1).Year.ToString();
                    worksheetDados.Cells[row, 3].Value = "";
                    // Competence month: the month name of the period's final date, in the current
                    // culture.
                    worksheetDados.Cells[row, 4].Value = _faturamento.FATURAMENTO_DATA_FINAL.ToString("MMMM");
                    worksheetDados.Cells[row, 5].Value = "";
                    // Counts are copied from column 3 of the block. The price columns get the
                    // decimal price, unlike the text in column 4 of the first sheet.
                    worksheetDados.Cells[row, 6].Value = worksheet.Cells[i, 3].Value;

                    worksheetDados.Cells[row, 7].Value = maxValorMono;
                    // The value passes through TruncateDecimal with 6 and is then written as a
                    // string. Columns 8, 11, 14, 17 and 20 therefore hold text, and a zero value
                    // shows as an empty cell because the format yields no digits.
                    decimal totalMono = TruncateDecimal( Convert.ToDecimal(Convert.ToDecimal(worksheet.Cells[i, 3].Value) * maxValorMono), 6);
                    worksheetDados.Cells[row, 8].Value = totalMono.ToString("#.######");

                    worksheetDados.Cells[row, 9].Value = worksheet.Cells[i + 1, 3].Value;
                    worksheetDados.Cells[row, 10].Value = minValorMonoColorida;
                    decimal totalMonoColorida = TruncateDecimal(Convert.ToDecimal(Convert.ToDecimal(worksheet.Cells[i + 1, 3].Value) * minValorMonoColorida),6);
                    worksheetDados.Cells[row, 11].Value = totalMonoColorida.ToString("#.######");

                    worksheetDados.Cells[row, 12].Value = worksheet.Cells[i + 2, 3].Value;
                    worksheetDados.Cells[row, 13].Value = minValorColorido;
                    decimal totalColorido = TruncateDecimal(Convert.ToDecimal(Convert.ToDecimal(worksheet.Cells[i + 2, 3].Value) * minValorColorido), 6);
                    worksheetDados.Cells[row, 14].Value = totalColorido.ToString("#.######");


                    worksheetDados.Cells[row, 15].Value = worksheet.Cells[i + 3, 3].Value;
                    worksheetDados.Cells[row, 16].Value = maxValorMonoA3;
                    decimal totalMonoA3 = TruncateDecimal(Convert.ToDecimal(Convert.ToDecimal(worksheet.Cells[i + 3, 3].Value) * maxValorMonoA3), 6);
                    worksheetDados.Cells[row, 17].Value = totalMonoA3.ToString("#.######");

                    worksheetDados.Cells[row, 18].Value = worksheet.Cells[i + 4, 3].Value;
                    worksheetDados.Cells[row, 19].Value = maxValorColoridoA3;
                    decimal totalColoridoA3 = TruncateDecimal(Convert.ToDecimal(Convert.ToDecimal(worksheet.Cells[i + 4, 3].Value) * maxValorColoridoA3), 6);
                    worksheetDados.Cells[row, 20].Value = totalColoridoA3.ToString("#.######");
                    worksheetDados.Cells[row, 21].Value = totalImpressao;

                    // The group's value is the sum of the five values computed for the Dados
                    // sheet, not of column 5 of the block.
                    decimal valorSemDesconto = totalColorido + totalMono + totalMonoColorida + totalColoridoA3 + totalMonoA3;

                    // Added before the group's own discounts are taken off, so those discounts
                    // never reduce valueFinal.
                    valueFinal += valorSemDesconto;
                    
                    // Discounts recorded for this billing and group are summed, written to column
                    // 23 as text, and subtracted. Example: 120.5 with discounts of 10 and 5.5
                    // gives 120.5 in column 22, 15.5 in column 23 and 105 in column 24.
                    List<FATURAMENTO_DESCONTO> descontosAgrupamento = obterDescontoFat(idFaturamento, item.AGRUPAMENTO_ID);
                    if (valorSemDesconto != 0) worksheetDados.Cells[row, 22].Value = Convert.ToDecimal(valorSemDesconto.ToString("#.######"));
                    else worksheetDados.Cells[row, 22].Value = 0;

                    if (descontosAgrupamento.Count > 0)
                    {
                        decimal totalDescontoAgrupamento = descontosAgrupamento.Select(agr => agr.FATURAMENTO_DESCONTO_VALOR).Sum();
                        worksheetDados.Cells[row, 23].Value = totalDescontoAgrupamento.ToString("#.######");
                        valorSemDesconto -= totalDescontoAgrupamento;
                    }
                    else worksheetDados.Cells[row, 23].Value = 0;

                    // From here valorSemDesconto holds the value after the group's discounts, and
                    // the block's Final row uses it too.
                    if (valorSemDesconto != 0) worksheetDados.Cells[row, 24].Value = Convert.ToDecimal(valorSemDesconto.ToString("#.######"));
                    else worksheetDados.Cells[row, 24].Value = 0;


                    worksheet.Cells[i + 5, 1].Value = "TOTAL";
                    worksheet.Cells[i + 5, 1].Style.Font.Bold = true;
                    worksheet.Cells[i + 5, 1].Style.Font.Size = 12;

                    // Column 3 of this row keeps the group's page total.
                    worksheet.Cells[i + 5, 3].Value = totalImpressao;
                    worksheet.Cells[i + 5, 3].Style.Font.Bold = true;
                    worksheet.Cells[i + 5, 3].Style.Font.Size = 12;

                    worksheet.Cells[i + 5, 5].Value = valorSemDesconto;
                    worksheet.Cells[i + 5, 5].Style.Font.Bold = true;
                    worksheet.Cells[i + 5, 5].Style.Font.Size = 12;


                    // The label in column 1 and the value in column 5 are replaced by the discount
                    // texts below, so only the page total written above remains of that content.
                    // Column 4 gets a fixed 0.00% text.
                    worksheet.Cells[i + 5, 1].Value = "Desconto 25%";
                    worksheet.Cells[i + 5, 1].Style.Font.Color.SetColor(System.Drawing.Color.Red);
                    worksheet.Cells[i + 5, 1].Style.Font.Bold = true;

                    worksheet.Cells[i + 5, 4].Value = "0.00%";
                    worksheet.Cells[i + 5, 4].Style.Font.Bold = true;

                    worksheet.Cells[i + 5, 5].Value = "R$  -";
                    worksheet.Cells[i + 5, 5].Style.Font.Color.SetColor(System.Drawing.Color.Red);
                    worksheet.Cells[i + 5, 5].Style.Font.Bold = true;

                    worksheet.Cells[i + 6, 1].Value = "Outros Descontos";
                    worksheet.Cells[i + 6, 1].Style.Font.Color.SetColor(System.Drawing.Color.Red);
                    worksheet.Cells[i + 6, 1].Style.Font.Bold = true;

                    worksheet.Cells[i + 6, 4].Value = "";
                    worksheet.Cells[i + 6, 4].Style.Font.Bold = true;

                    // The group's discount sum is computed again for the Outros Descontos row and
                    // shown as text. With no discounts, the cell shows a dash.
                    if (descontosAgrupamento.Count > 0)
                    {
                        decimal totalDescontoAgrupamento = descontosAgrupamento.Select(agr => agr.FATURAMENTO_DESCONTO_VALOR).Sum();

                        worksheet.Cells[i + 6, 5].Value = "R$ " + totalDescontoAgrupamento.ToString("#.######");
                    }
                    else
                    {
                        worksheet.Cells[i + 6, 5].Value = "R$  -";
                    }
                    worksheet.Cells[i + 6, 5].Style.Font.Color.SetColor(System.Drawing.Color.Red);
                    worksheet.Cells[i + 6, 5].Style.Font.Bold = true;
                    

                    worksheet.Cells[i + 7, 1].Value = "Final";
                    worksheet.Cells[i + 7, 1].Style.Font.Bold = true;
                    worksheet.Cells[i + 7, 1].Style.Font.Size = 13;

                    // Final is the group's value after its discounts, rounded by the same
                    // format-and-parse step.
                    if (valorSemDesconto != 0) worksheet.Cells[i + 7, 5].Value = Convert.ToDecimal(valorSemDesconto.ToString("#.######"));
                    else worksheet.Cells[i + 7, 5].Value = 0;

                    worksheet.Cells[i + 7, 5].Style.Font.Bold = true;
                    worksheet.Cells[i + 7, 5].Style.Font.Size = 13;

                    // A block uses rows i to i+7, and the next one starts after one blank row. For
                    // example, the first group fills rows 3 to 10 and the second starts at row 12.
                    i += 9;
                    row++;
                }
                // Mono
                worksheet.Cells[i, 2].Value = "Valor Mensal - Impressão Mono";
                worksheet.Cells[i, 2].Style.Font.Bold = true;
                worksheet.Cells[i, 2].Style.Font.Size = 14;

                // The summary starts at the row after the last block's blank row, or at row 3 when
                // the project has no groups. Its rows follow the same category order as the
                // blocks.
                worksheet.Cells[i, 3].Value = totalMonoAgrupamento;

                // A zero total is written as 0 directly, since the parse of an empty string would
                // throw. The same holds for the next two categories; the overall value below is
                // formatted with a leading 0 instead.
                if (valorMonoAgrupamento != 0) worksheet.Cells[i, 5].Value = Convert.ToDecimal(valorMonoAgrupamento.ToString("#.######"));
                else worksheet.Cells[i, 5].Value = 0;

                // Mono da Color
                worksheet.Cells[i+1, 2].Value = "Valor Mensal - Impressão Mono da color";
                worksheet.Cells[i+1, 2].Style.Font.Bold = true;
                worksheet.Cells[i+1, 2].Style.Font.Size = 14;

                worksheet.Cells[i+1, 3].Value = totalMonoColoridaAgrupamento;


                if (valorMonoColoridaAgrupamento != 0) worksheet.Cells[i+1, 5].Value = Convert.ToDecimal(valorMonoColoridaAgrupamento.ToString("#.######"));
                else worksheet.Cells[i+1, 5].Value = 0;


                // Colorido
                worksheet.Cells[i + 2, 2].Value = "Valor Mensal - Impressão Colorida";
                worksheet.Cells[i + 2, 2].Style.Font.Bold = true;
                worksheet.Cells[i + 2, 2].Style.Font.Size = 14;

                // Only the paper size 1 color total; the A3 counts follow in their own rows.
                worksheet.Cells[i + 2, 3].Value = totalColoridoAgrupamento;
                if (valorColoridoAgrupamento != 0) worksheet.Cells[i + 2, 5].Value = Convert.ToDecimal(valorColoridoAgrupamento.ToString("#.######"));
                else worksheet.Cells[i + 2, 5].Value = 0;

                // Mono A3
                worksheet.Cells[i + 3, 2].Value = "Valor Mensal - Impressão A3 Mono";
                worksheet.Cells[i + 3, 2].Style.Font.Bold = true;
                worksheet.Cells[i + 3, 2].Style.Font.Size = 14;

                worksheet.Cells[i + 3, 3].Value = totalMonoA3Agrupamento;

                if (valorMonoA3Agrupamento != 0) worksheet.Cells[i + 3, 5].Value = Convert.ToDecimal(valorMonoA3Agrupamento.ToString("#.######"));
                else worksheet.Cells[i + 3, 5].Value = 0;

                // Colorida A3
                worksheet.Cells[i + 4, 2].Value = "Valor Mensal - Impressão A3 Colorida";
                worksheet.Cells[i + 4, 2].Style.Font.Bold = true;
                worksheet.Cells[i + 4, 2].Style.Font.Size = 14;

                worksheet.Cells[i + 4, 3].Value = totalColoridoA3Agrupamento;

                // With no else branch, a zero A3 color value leaves this cell empty.
                if (valorColoridoA3Agrupamento != 0) worksheet.Cells[i + 4, 5].Value = Convert.ToDecimal(valorColoridoA3Agrupamento.ToString("#.######"));

                // Total
                worksheet.Cells[i + 5, 3].Value = totalColoridoA3Agrupamento + totalMonoAgrupamento + totalMonoColoridaAgrupamento + totalColoridoAgrupamento + totalMonoA3Agrupamento;
                worksheet.Cells[i + 5, 5].Value = Convert.ToDecimal((valorColoridoA3Agrupamento + valorMonoAgrupamento + valorMonoColoridaAgrupamento + valorColoridoAgrupamento + valorMonoA3Agrupamento).ToString("0.######"));

                // Discounts fetched with a null group are the only ones subtracted from
                // valueFinal. Their sum is shown as text, or a dash when there are none.
                List<FATURAMENTO_DESCONTO> descontos = obterDescontoFat(idFaturamento, null);
                if (descontos.Count > 0)
                {
                    decimal totalDescontoAgrupamento = descontos.Select(agr => agr.FATURAMENTO_DESCONTO_VALOR).Sum();

                    worksheet.Cells[i + 6, 2].Value = "Total Desconto";
                    worksheet.Cells[i + 6, 5].Value = "R$ " +  totalDescontoAgrupamento.ToString("#.######"); ;

                    valueFinal -= totalDescontoAgrupamento;
                }
                else
                {
                    worksheet.Cells[i + 6, 2].Value = "Total Desconto";
                    worksheet.Cells[i + 6, 5].Value = "R$   -   ";
                }


                worksheet.Cells[i + 7, 2].Value = "Valor Final";
                worksheet.Cells[i + 7, 2].Style.Font.Bold = true;
                worksheet.Cells[i + 7, 2].Style.Font.Size = 14;

                // Written as text with up to six decimals, and the cell stays empty when
                // valueFinal is 0. Example: groups totalling 300 before their own discounts, with
                // null-group discounts of 20, give 280.
                if (valueFinal != 0) worksheet.Cells[i + 7, 5].Value = valueFinal.ToString("#.######");
                worksheet.Cells[i + 7, 5].Style.Font.Bold = true;
                worksheet.Cells[i + 7, 5].Style.Font.Size = 14;

                // Widths are fitted after all values are written, since AutoFit measures the
                // content already in the cells.
                worksheet.Column(1).AutoFit();
                worksheet.Column(2).AutoFit();
                worksheet.Column(3).AutoFit();
                worksheet.Column(4).AutoFit();
                worksheet.Column(5).AutoFit();
                worksheet.Column(6).AutoFit();

                worksheetDados.Column(1).AutoFit();
                worksheetDados.Column(2).AutoFit();
                worksheetDados.Column(3).AutoFit();
                worksheetDados.Column(4).AutoFit();
                worksheetDados.Column(5).AutoFit();
                worksheetDados.Column(6).AutoFit();
                worksheetDados.Column(7).AutoFit();
                worksheetDados.Column(8).AutoFit();
                worksheetDados.Column(9).AutoFit();
                worksheetDados.Column(10).AutoFit();
                worksheetDados.Column(11).AutoFit();
                worksheetDados.Column(12).AutoFit();
                worksheetDados.Column(13).AutoFit();
                worksheetDados.Column(14).AutoFit();
                worksheetDados.Column(15).AutoFit();
                worksheetDados.Column(16).AutoFit();
                worksheetDados.Column(17).AutoFit();
                worksheetDados.Column(18).AutoFit();

                //worksheetDistrito
                worksheetDistrito.Cells[1, 1].Value = "Agrupamento";
                worksheetDistrito.Cells[1, 2].Value = "Serial";
                worksheetDistrito.Cells[1, 3].Value = "Equipamento";
                worksheetDistrito.Cells[1, 4].Value = "Local";
                worksheetDistrito.Cells[1, 5].Value = "Tipo";
                worksheetDistrito.Cells[1, 6].Value = "EOL";
                worksheetDistrito.Cells[1, 7].Value = "Distrito";
                worksheetDistrito.Cells[1, 8].Value = "Tipo impressao";
                worksheetDistrito.Cells[1, 9].Value = "Paginas";
                worksheetDistrito.Cells[1, 10].Value = "Valor";

                worksheetDistrito.Cells["A1:J1"].Style.Font.Bold = true;
                worksheetDistrito.Cells["A1:J1"].Style.Font.Size = 14;
                worksheetDistrito.Cells["A1:J1"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                worksheetDistrito.Cells["A1:J1"].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightGray);
                worksheetDistrito.Cells["A1:J1"].Style.Font.Color.SetColor(System.Drawing.Color.Blue);


                row = 1;
                // One row per impression record, starting at row 2, because row is incremented
                // before each write.
                foreach (var item in impressoes)
                {
                    row++;
                     worksheetDistrito.Cells[row, 1].Value = item.FATURAMENTO_LOCACAO.FILA.LOCAL.AGRUPAMENTO.AGRUPAMENTO_DESCRICAO;
                     worksheetDistrito.Cells[row, 2].Value = item.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL; ;
                     worksheetDistrito.Cells[row, 3].Value = item.IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO;
                     worksheetDistrito.Cells[row, 4].Value = item.FATURAMENTO_LOCACAO.FILA.LOCAL.LOCAL_NOME;
                     worksheetDistrito.Cells[row, 5].Value = item.FATURAMENTO_LOCACAO.FILA.LOCAL.LOCAL_TIPO;
                     worksheetDistrito.Cells[row, 6].Value = item.FATURAMENTO_LOCACAO.FILA.LOCAL.LOCAL_CODIGO;
                     // The queue observation text is shown as the district, and the last sheet
                     // groups by the same value.
                     worksheetDistrito.Cells[row, 7].Value = item.FATURAMENTO_LOCACAO.FILA.FILA_OBSERVACAO;
                     // The print type column joins the paper size and print type descriptions with
                     // a space.
                     worksheetDistrito.Cells[row, 8].Value = item.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL.TAMANHO_PAPEL_DESCRICAO + " " + item.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO.TIPO_IMPRESSAO_DESCRICAO;
                     worksheetDistrito.Cells[row, 9].Value = item.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE;
                     // The value is the record's own count times its own unit price, unlike the
                     // first sheet, which applies one max or min price per category and group.
                     worksheetDistrito.Cells[row, 10].Value = item.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * item.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                }

                worksheetDistrito.Column(1).AutoFit();
                worksheetDistrito.Column(2).AutoFit();
                worksheetDistrito.Column(3).AutoFit();
                worksheetDistrito.Column(4).AutoFit();
                worksheetDistrito.Column(5).AutoFit();
                worksheetDistrito.Column(6).AutoFit();
                worksheetDistrito.Column(7).AutoFit();
                worksheetDistrito.Column(8).AutoFit();
                worksheetDistrito.Column(9).AutoFit();
                worksheetDistrito.Column(10).AutoFit();

                //worksheetDistritoAgrupado
                worksheetDistritoAgrupado.Cells[1, 1].Value = "Distrito";
                worksheetDistritoAgrupado.Cells[1, 2].Value = "Qtde paginas";
                worksheetDistritoAgrupado.Cells[1, 3].Value = "Valor";

                worksheetDistritoAgrupado.Cells["A1:C1"].Style.Font.Bold = true;
                worksheetDistritoAgrupado.Cells["A1:C1"].Style.Font.Size = 14;
                worksheetDistritoAgrupado.Cells["A1:C1"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                worksheetDistritoAgrupado.Cells["A1:C1"].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightGray);
                worksheetDistritoAgrupado.Cells["A1:C1"].Style.Font.Color.SetColor(System.Drawing.Color.Blue);
                
                // Distinct observation texts by exact string match, with null as its own group.
                // Each one then scans the full list twice for its pages and value. Example: Norte
                // 100 pages at 0.05, Norte 50 at 0.05 and Sul 20 at 0.30 give Norte 150 and 7.5,
                // and Sul 20 and 6.
                List<string> distritos = impressoes.Select(a => a.FATURAMENTO_LOCACAO.FILA.FILA_OBSERVACAO).Distinct().ToList();

                row = 1;
                foreach (string item in distritos)
                {
                    row++;
                    worksheetDistritoAgrupado.Cells[row, 1].Value = item;
                    long totalQuantidade = impressoes.Where(p => p.FATURAMENTO_LOCACAO.FILA.FILA_OBSERVACAO == item).Select(p => p.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE).Sum();
                    worksheetDistritoAgrupado.Cells[row, 2].Value = totalQuantidade;
                    decimal totalValor = impressoes.Where(p => p.FATURAMENTO_LOCACAO.FILA.FILA_OBSERVACAO == item).Select(p => p.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * p.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO).Sum();
                    worksheetDistritoAgrupado.Cells[row, 3].Value = totalValor;
                }

                worksheetDistritoAgrupado.Column(1).AutoFit();
                worksheetDistritoAgrupado.Column(2).AutoFit();
                worksheetDistritoAgrupado.Column(3).AutoFit();

                // The title carries the month number of the period's final date, for example 3 for
                // a March end date.
                excelPackage.Workbook.Properties.Title = "Relatorio_final_" + _faturamento.FATURAMENTO_DATA_FINAL.Month;
                excelPackage.Workbook.Properties.Author = "LORNEVIK-System";
                excelPackage.Workbook.Properties.Subject = "Planilha demonstrativa de faturamento.";
                excelPackage.Workbook.Properties.Company = "EmpresaExemplo";
                excelPackage.Workbook.Properties.HyperlinkBase = new Uri("http://www.empresaexemplo.example/");
                excelPackage.Workbook.Properties.SetCustomPropertyValue("Checked by", "EmpresaExemplo");

                // Save writes the whole package into memoryStream, so values set after this call
                // would not reach the returned stream.
                excelPackage.Save();
            }
            return memoryStream;
        }

        
    }
}
