/*
 * Builds an Excel workbook of printed-page volumes and billed values for one billing record and
 * returns it as a MemoryStream. It reads the billing record for its period and project, places a
 * styled title and a two-row column header, and reserves row 6 for grand totals. It then writes
 * one row per queue of the project, starting at row 7. Each row has page counts and values split
 * by paper size (A4, A3) and by the Mono and Color column groups. The totals are accumulated in
 * local counters during the loop and written into row 6 only after every queue has been processed.
 */
using System;
using System.IO;
using System.Linq;

namespace VELDAFEN.Faturamento
{
    public partial class FaturamentoBL
    {
        /// <summary>
        /// Returns a stream holding the saved workbook for the billing record with id
        /// idFaturamento; the package is built over that stream and saved into it before the method
        /// returns.
        /// </summary>
        public MemoryStream ExportarFaturamentoLanlavio(int idFaturamento)
        {
            // The workbook bytes end up in this stream, which is handed back to the caller rather
            // than disposed here.
            MemoryStream Mems = new MemoryStream();

            // Get faturamento
            var faturamento = new FaturamentoBL().obterFaturamento(idFaturamento);

            // The four page counters and the ValorSoma accumulators, plus ValorTotalGeral, sum
            // over all queues for row 6. ValorTotalA4, ValorTotalA3, ValorTotalA4Color and
            // ValorTotalA3Color instead hold the current queue's unit price and are overwritten on
            // each pass.
            int ImpressoesA4 = 0;
            int ImpressoesA3 = 0;
            int ImpressaoColorA4 = 0;
            int ImpressaoColorA3 = 0;
            decimal ValorTotalA4 = 0;
            decimal ValorTotalA4Color = 0;
            decimal ValorTotalA3 = 0;
            decimal ValorTotalA3Color = 0;
            decimal ValorTotalGeral = 0;
            decimal ValorSomaA4 = 0;
            decimal ValorSomaA3 = 0;
            decimal ValorSomaA3Color = 0;

            // The package writes into Mems; Save inside this block is what fills the stream before
            // the package is disposed.
            using (OfficeOpenXml.ExcelPackage xl = new OfficeOpenXml.ExcelPackage(Mems))
            {
                // Add Sheet
                OfficeOpenXml.ExcelWorksheet excelWorksheet = xl.Workbook.Worksheets.Add("Volume por dispositivos");

                // Add Headers
                excelWorksheet.Cells[1, 1].Value = "Relatório Administrativo/nVolume por Grupo de Dispositivo e Tipo de Papel";
                // Rows 1 and 2 are merged across A to Q so the title spans all 17 columns used by
                // the data rows.
                excelWorksheet.Cells[1, 1].Style.Font.Name = "Verdana";
                excelWorksheet.Cells[1, 1].Style.Font.Size = 18;
                excelWorksheet.Cells["A1:Q2"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                excelWorksheet.Cells["A1:Q2"].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                excelWorksheet.Cells["A1:Q2"].Merge = true;
                excelWorksheet.Cells["A1:Q2"].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.White);
                excelWorksheet.Cells["A1:Q2"].Style.Font.Color.SetColor(System.Drawing.Color.Black);

                // ToShortDateString formats both dates with the current thread culture, so the
                // period text depends on the server's culture settings.
                excelWorksheet.Cells[3, 1].Value = "Periodo de: " + faturamento.FATURAMENTO_DATA_INICIAL.ToShortDateString() + " a " + faturamento.FATURAMENTO_DATA_FINAL.ToShortDateString();
                excelWorksheet.Cells[3, 1].Style.Font.Name = "Verdana";
                excelWorksheet.Cells[3, 1].Style.Font.Size = 11;
                excelWorksheet.Cells["A3:Q3"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                excelWorksheet.Cells["A3:Q3"].Merge = true;
                excelWorksheet.Cells["A3:Q3"].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.White);
                excelWorksheet.Cells["A3:Q3"].Style.Font.Color.SetColor(System.Drawing.Color.Black);

                // Row 4 groups the columns: A to E stay blank over the descriptive fields, and F
                // to I, J to M and N to Q each cover four columns. Within each group those are the
                // A4 count, its value, the A3 count and its value.
                excelWorksheet.Cells[4, 1].Value = "";
                excelWorksheet.Cells["A4:E4"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                excelWorksheet.Cells["A4:E4"].Merge = true;

                excelWorksheet.Cells[4, 6].Value = "Totais";
                excelWorksheet.Cells["F4:I4"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                excelWorksheet.Cells["F4:I4"].Merge = true;

                excelWorksheet.Cells[4, 10].Value = "Mono";
                excelWorksheet.Cells["J4:M4"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                excelWorksheet.Cells["J4:M4"].Merge = true;

                excelWorksheet.Cells[4, 14].Value = "Color";
                excelWorksheet.Cells["N4:Q4"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                excelWorksheet.Cells["N4:Q4"].Merge = true;

                excelWorksheet.Cells["A4:Q4"].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.DarkGreen);
                excelWorksheet.Cells["A4:Q4"].Style.Font.Color.SetColor(System.Drawing.Color.White);

                // Column 2 gets no header here and no data in the loop; detail rows fill columns 3
                // to 17.
                excelWorksheet.Cells[5, 1].Value = "Site";
                excelWorksheet.Cells[5, 3].Value = "Grupo Dispositivo";
                excelWorksheet.Cells[5, 4].Value = "Endreço IP";
                excelWorksheet.Cells[5, 5].Value = "Modelo";

                excelWorksheet.Cells[5, 6].Value = "A4";
                excelWorksheet.Cells[5, 7].Value = "Valores";
                excelWorksheet.Cells[5, 8].Value = "A3";
                excelWorksheet.Cells[5, 9].Value = "Valores";

                excelWorksheet.Cells[5, 10].Value = "A4";
                excelWorksheet.Cells[5, 11].Value = "Valores";
                excelWorksheet.Cells[5, 12].Value = "A3";
                excelWorksheet.Cells[5, 13].Value = "Valores";

                excelWorksheet.Cells[5, 14].Value = "A4";
                excelWorksheet.Cells[5, 15].Value = "Valores";
                excelWorksheet.Cells[5, 16].Value = "A3";
                excelWorksheet.Cells[5, 17].Value = "Valores";

                excelWorksheet.Cells["A5:Q5"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                excelWorksheet.Cells["A5:Q5"].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.DarkGreen);
                excelWorksheet.Cells["A5:Q5"].Style.Font.Color.SetColor(System.Drawing.Color.White);

                // Row 6 only gets its label and styling here; its numeric cells are written after
                // the loop, once all queues have been added up.
                excelWorksheet.Cells[6, 1].Value = "Total Geral";
                excelWorksheet.Cells["A6:Q6"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                excelWorksheet.Cells["A6:E6"].Merge = true;
                excelWorksheet.Cells["A6:Q6"].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.Green);
                excelWorksheet.Cells["A6:Q6"].Style.Font.Color.SetColor(System.Drawing.Color.White);

                // Pages Data
                var impressoes = new WELMERA.Faturamento.FaturamentoDAO().obterFaturamentoImpressao(idFaturamento, null, null);
                var impressoras = new VELDAFEN.Fila.FilaBL().obterFilas(null, null, null, faturamento.PROJETO_ID, null, null, null,null,1);

                // Reseta a Contagem de linhas
                int row = 7;
                // The row index advances at the end of this block, or in the catch if anything in
                // the outer try throws, such as a null IMPRESSORA or TIPO_EQUIPAMENTO, so the next
                // printer gets its own row. Any counts already added to the running totals for the
                // failed printer stay in them.
                foreach (var impressora in impressoras)
                {
                    try
                    {
                        // Columns 3 to 5 take the queue name, the printer IP and the equipment
                        // description; the page and value columns follow.
                        excelWorksheet.Cells[row, 3].Value = impressora.FILA_NOME;
                        excelWorksheet.Cells[row, 3].Style.Font.Name = "Arial";
                        excelWorksheet.Cells[row, 3].Style.Font.Size = 8;
                        excelWorksheet.Cells[row, 3].Style.Font.Bold = true;

                        excelWorksheet.Cells[row, 4].Value = impressora.IMPRESSORA.IMPRESSORA_IP;
                        excelWorksheet.Cells[row, 5].Value = impressora.TIPO_EQUIPAMENTO.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO;
                        // Lines with TIPO_IMPRESSAO_ID up to 2 fill the Mono columns, and lines
                        // with 3 or more fill the Color columns. TAMANHO_PAPEL_ID 1 feeds the A4
                        // columns and 2 feeds the A3 columns, matching the row 5 headers.
                        excelWorksheet.Cells[row, 10].Value = (from f in impressoes
                                                               where
                                                                     f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID <= 2 &&
                                                                     f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 &&
                                                                     f.IMPRESSORA_ID == impressora.IMPRESSORA_ID
                                                               select f.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE).Sum();

                        // The count is read back from the cell with Convert.ToInt32, so the cell
                        // value is the single source for the counter, the value column and the
                        // totals in columns 6 to 9.
                        ImpressoesA4 += Convert.ToInt32(excelWorksheet.Cells[row, 10].Value);

                        // The unit price is the highest one among the matching rows, and it is
                        // applied to the summed count. For example, rows of 100 pages at 0.05 and
                        // 50 pages at 0.04 give 150 * 0.05 = 7.50 in column 11. Sum over no rows
                        // is 0, and over no rows the price is taken as 0.
                        ValorTotalA4 = (from f in impressoes
                                        where
                                              f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID <= 2 &&
                                              f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 &&
                                              f.IMPRESSORA_ID == impressora.IMPRESSORA_ID
                                        select f.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO).DefaultIfEmpty().Max();

                        // Column 11 is the queue's mono A4 count times that price. ValorSomaA4
                        // gets the same product so that row 6 column 11 equals the sum of column
                        // 11 over all rows.
                        excelWorksheet.Cells[row, 11].Value = (Convert.ToInt32(excelWorksheet.Cells[row, 10].Value) * ValorTotalA4);
                        ValorSomaA4 += (Convert.ToInt32(excelWorksheet.Cells[row, 10].Value) * ValorTotalA4);

                        // Each of the three inner try blocks isolates one paper and colour
                        // combination, so a failure in one leaves only that combination's later
                        // cells empty while the others and the row still complete.
                        try
                        {
                            excelWorksheet.Cells[row, 12].Value = (from f in impressoes
                                                                   where
                                                                         f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID <= 2 &&
                                                                         f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2 &&
                                                                         f.IMPRESSORA_ID == impressora.IMPRESSORA_ID
                                                                   select f.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE).Sum();

                            ImpressoesA3 += Convert.ToInt32(excelWorksheet.Cells[row, 12].Value);

                            // Without DefaultIfEmpty, Max over no matching lines throws. The catch
                            // then skips column 13 and the A3 accumulation, but column 12 and
                            // ImpressoesA3 have already received 0. ValorTotalA3 keeps the price
                            // from an earlier queue, and only ever multiplies a count of 0 for
                            // this row.
                            ValorTotalA3 = (from f in impressoes
                                            where
                                                  f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID <= 2 &&
                                                  f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2 &&
                                                  f.IMPRESSORA_ID == impressora.IMPRESSORA_ID
                                            select f.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO).Max();

                            excelWorksheet.Cells[row, 13].Value = (Convert.ToInt32(excelWorksheet.Cells[row, 12].Value) * ValorTotalA3);
                            ValorSomaA3 += (Convert.ToInt32(excelWorksheet.Cells[row, 12].Value) * ValorTotalA3);
                        }
                        catch { }

                        try
                        {
                            // As in the A3 block, an empty match makes the Max below throw after
                            // this count (0) is stored. The color A4 value cell stays empty and
                            // ValorTotalA4Color keeps its earlier value.
                            excelWorksheet.Cells[row, 14].Value = (from f in impressoes
                                                                   where
                                                                         f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID >= 3 &&
                                                                         f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 &&
                                                                         f.IMPRESSORA_ID == impressora.IMPRESSORA_ID
                                                                   select f.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE).Sum();

                            ImpressaoColorA4 += Convert.ToInt32(excelWorksheet.Cells[row, 14].Value);

                            ValorTotalA4Color = (from f in impressoes
                                                 where
                                                       f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID >= 3 &&
                                                       f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 &&
                                                       f.IMPRESSORA_ID == impressora.IMPRESSORA_ID
                                                 select f.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO).Max();

                            // ValorTotalGeral accumulates only color A4 values, count times price
                            // per queue. Row 6 uses it both in column 15 and inside the A4 total
                            // of column 7.
                            ValorTotalGeral += (Convert.ToInt32(excelWorksheet.Cells[row, 14].Value) * ValorTotalA4Color);

                            excelWorksheet.Cells[row, 15].Value = (Convert.ToInt32(excelWorksheet.Cells[row, 14].Value) * ValorTotalA4Color);
                        }
                        catch { }

                        try
                        {
                            // The color A3 block follows the same pattern, feeding
                            // ImpressaoColorA3 and ValorSomaA3Color. An empty match again leaves
                            // column 17 empty through the Max throwing.
                            excelWorksheet.Cells[row, 16].Value = (from f in impressoes
                                                                   where
                                                                         f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID >= 3 &&
                                                                         f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2 &&
                                                                         f.IMPRESSORA_ID == impressora.IMPRESSORA_ID
                                                                   select f.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE).Sum();

                            ImpressaoColorA3 += Convert.ToInt32(excelWorksheet.Cells[row, 16].Value);

                            ValorTotalA3Color = (from f in impressoes
                                                 where
                                                       f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID >= 3 &&
                                                       f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2 &&
                                                       f.IMPRESSORA_ID == impressora.IMPRESSORA_ID
                                                 select f.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO).Max();

                            excelWorksheet.Cells[row, 17].Value = (Convert.ToInt32(excelWorksheet.Cells[row, 16].Value) * ValorTotalA3Color);
                            ValorSomaA3Color += (Convert.ToInt32(excelWorksheet.Cells[row, 16].Value) * ValorTotalA3Color);
                        }
                        catch { }

                        try
                        {
                            // Columns 6 to 9 combine mono and color for each paper size. For
                            // example, 100 mono A4 pages at 0.05 and 20 color A4 pages at 0.30
                            // give 120 in column 6 and 5.00 + 6.00 = 11.00 in column 7. A cell
                            // that was never set reads as 0 through Convert.ToInt32 of null, so a
                            // skipped block adds nothing.
                            excelWorksheet.Cells[row, 6].Value = (Convert.ToInt32(excelWorksheet.Cells[row, 10].Value) + Convert.ToInt32(excelWorksheet.Cells[row, 14].Value));
                            excelWorksheet.Cells[row, 7].Value = ((Convert.ToInt32(excelWorksheet.Cells[row, 10].Value) * ValorTotalA4) + (Convert.ToInt32(excelWorksheet.Cells[row, 14].Value) * ValorTotalA4Color));
                            excelWorksheet.Cells[row, 8].Value = (Convert.ToInt32(excelWorksheet.Cells[row, 12].Value) + Convert.ToInt32(excelWorksheet.Cells[row, 16].Value));
                            excelWorksheet.Cells[row, 9].Value = (Convert.ToInt32(excelWorksheet.Cells[row, 12].Value) * ValorTotalA3) + (Convert.ToInt32(excelWorksheet.Cells[row, 16].Value) * ValorTotalA3Color);
                        }
                        catch
                        {
                        }

                        // The row advances here on success and in the outer catch on failure, so
                        // each queue moves the row index by exactly one.
                        row++;
                    }
                    catch { row++; }
                }

                // The grand total row 6 is filled only after the loop, above the detail rows. The
                // values come from per-printer sums of count times that printer's price. The page
                // counters hold sums over all printers.
                excelWorksheet.Cells[6, 6].Value = (ImpressoesA4 + ImpressaoColorA4);
                // Column 7 adds the mono A4 and color A4 value sums, and column 9 adds the mono A3
                // and color A3 value sums. This mirrors how columns 7 and 9 are built per row.
                excelWorksheet.Cells[6, 7].Value = (ValorSomaA4 + ValorTotalGeral);
                excelWorksheet.Cells[6, 8].Value = (ImpressoesA3 + ImpressaoColorA3);
                excelWorksheet.Cells[6, 9].Value = (ValorSomaA3 + ValorSomaA3Color);

                // Columns 10 to 17 of row 6 take each accumulator directly, so each one is the
                // column sum of the detail rows beneath it, apart from rows that failed partway.
                excelWorksheet.Cells[6, 10].Value = (ImpressoesA4);
                excelWorksheet.Cells[6, 11].Value = (ValorSomaA4);
                excelWorksheet.Cells[6, 12].Value = (ImpressoesA3);
                excelWorksheet.Cells[6, 13].Value = (ValorSomaA3);

                excelWorksheet.Cells[6, 14].Value = (ImpressaoColorA4);
                excelWorksheet.Cells[6, 15].Value = ValorTotalGeral;
                excelWorksheet.Cells[6, 16].Value = (ImpressaoColorA3);
                excelWorksheet.Cells[6, 17].Value = (ValorSomaA3Color);

                // Column widths are fitted only after every row and the totals are written, so the
                // widths account for the data and not just the headers.
                excelWorksheet.Column(1).AutoFit();
                excelWorksheet.Column(2).AutoFit();
                excelWorksheet.Column(3).AutoFit();
                excelWorksheet.Column(4).AutoFit();
                excelWorksheet.Column(5).AutoFit();
                excelWorksheet.Column(6).AutoFit();
                excelWorksheet.Column(7).AutoFit();
                excelWorksheet.Column(8).AutoFit();
                excelWorksheet.Column(9).AutoFit();
                excelWorksheet.Column(10).AutoFit();
                excelWorksheet.Column(11).AutoFit();
                excelWorksheet.Column(12).AutoFit();
                excelWorksheet.Column(13).AutoFit();
                excelWorksheet.Column(14).AutoFit();
                excelWorksheet.Column(15).AutoFit();
                excelWorksheet.Column(16).AutoFit();
                excelWorksheet.Column(17).AutoFit();

                // The title carries the month number of the final date only, for example a period
                // ending in March gives "Relatorio_final_3".
                xl.Workbook.Properties.Title = "Relatorio_final_" + faturamento.FATURAMENTO_DATA_FINAL.Month.ToString();
                xl.Workbook.Properties.Author = "LORNEVIK-System";
                xl.Workbook.Properties.Subject = "Planilha demonstrativa de faturamento.";
                xl.Workbook.Properties.Company = "ExemploTec";
                xl.Workbook.Properties.HyperlinkBase = new Uri(@"http://www.exemplotec.example/");

                xl.Workbook.Properties.SetCustomPropertyValue("Checked by", "ExemploTecnologia");

                // Saving writes the whole package into Mems; without this call the returned stream
                // would not contain the workbook.
                xl.Save();
            }

            // The stream is returned after the package has been saved and disposed; the caller
            // owns it from here.
            return Mems;
        }
    }
}
