/*
 * Builds two billing spreadsheets with EPPlus for one billing record and returns each as a
 * MemoryStream that holds the saved workbook. Both methods load the record through
 * obterFaturamento and write a merged title row plus contract and period lines. They then fill a
 * "Dados_Faturamento" sheet from row 6 down, autofit the columns, set the document properties and
 * save the package into the stream before returning it. ExportarFaturamentoJallazaCP writes one
 * block per device from the final billing report, spreads colour devices over two rows, and ends
 * with totals. ExportarFaturamentoRALLATRO writes one summary row per grouping of the project,
 * with rental and mono/colour print figures. The two methods share no state, and each call opens
 * its own package and stream.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELMERA.Faturamento;
using WELMERA.Fila;
using WELMERA;
using BraraDor;
using System.Net.Mail;
using WELMERA.Agrupamento;
using System.IO;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System.Drawing;

namespace VELDAFEN.Faturamento
{
    public partial class FaturamentoBL
    {
        /// <summary>
        /// Writes one block per report line, with a running device number in column A and the data
        /// in columns B to S, then adds a totals section. The caller takes ownership of the
        /// returned stream.
        /// </summary>
        public MemoryStream ExportarFaturamentoJallazaCP(int idFaturamento)
        {
            MemoryStream memoryStream = new MemoryStream();
            // The title reads PROJETO and CONTRATO from this record. Both must be loaded and
            // non-null, or the export stops with a NullReferenceException.
            WELMERA.FATURAMENTO faturamento = new VELDAFEN.Faturamento.FaturamentoBL().obterFaturamento(idFaturamento);
            using (ExcelPackage excelPackage = new ExcelPackage(memoryStream))
            {
                var pagina = excelPackage.Workbook.Worksheets.Add("Dados_Faturamento");

                pagina.Cells[1, 1].Value = "Faturamento " + faturamento.PROJETO.PROJETO_NOME + " - " + faturamento.CONTRATO.CONTRATO_OBSERVACAO;
                pagina.Cells[1, 1].Style.Font.Name = "Arial";
                pagina.Cells[1, 1].Style.Font.Size = 18;

                // The title is merged across A to S, the 19 columns the data rows use, so it is
                // centred over the whole table.
                pagina.Cells["A1:S1"].Style.Fill.PatternType = ExcelFillStyle.Solid;
                pagina.Cells["A1:S1"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                pagina.Cells["A1:S1"].Merge = true;
                pagina.Cells["A1:S1"].Style.Fill.BackgroundColor.SetColor(Color.White);
                pagina.Cells["A1:S1"].Style.Font.Color.SetColor(Color.DarkSeaGreen);


                pagina.Cells[2, 3].Value = "Numero do Contrato:";
                pagina.Cells[2, 4].Value = faturamento.CONTRATO.CONTRATO_NUMERO;

                pagina.Cells[3, 3].Value = "Periodo da medição: ";
                // ToShortDateString follows the current thread culture, so the period text changes
                // with the server's locale.
                pagina.Cells[3, 4].Value = faturamento.FATURAMENTO_DATA_INICIAL.ToShortDateString() + " a " + faturamento.FATURAMENTO_DATA_FINAL.ToShortDateString();



                pagina.Cells[5, 2].Value = "Unidade";
                pagina.Cells[5, 3].Value = "Local";
                pagina.Cells[5, 4].Value = "Modelo Equipamento";
                pagina.Cells[5, 5].Value = "Serial";
                pagina.Cells[5, 6].Value = "Numero Preço Jallaza Locação";
                pagina.Cells[5, 7].Value = "Locação Mensal";
                pagina.Cells[5, 8].Value = "Matiz";
                pagina.Cells[5, 9].Value = "Numero Preço Jallaza";
                pagina.Cells[5, 10].Value = "Bilhete Inicial";
                pagina.Cells[5, 11].Value = "Bilhete Final";
                pagina.Cells[5, 12].Value = "Contador Total Inicial";
                pagina.Cells[5, 13].Value = "Parcial Mono / Color";
                pagina.Cells[5, 14].Value = "Contador Total Final";
                pagina.Cells[5, 15].Value = "Parcial Mono / Color";
                pagina.Cells[5, 16].Value = "Produção";
                pagina.Cells[5, 17].Value = "Custo por cento";
                pagina.Cells[5, 18].Value = "Valor Produção";
                pagina.Cells[5, 19].Value = "Valor Total Mensal";

                // x counts sheet rows below the header and i counts devices. They drift apart once
                // a colour device takes two rows: with mono, colour and mono devices, i runs 1, 2,
                // 3 while the blocks land on rows 6, 7 to 8, and 9.
                int x = 0;
                int i = 0;
                decimal totalLocacao = 0;
                bool Parzebra = true;
                decimal totalCustoImpressao = 0;

                // Sheet rows follow the order of this list. An empty list leaves only the headers
                // and a totals section of zeros on row 6.
                List<BraraDor.RELATORIO_FATURAMENTO> lstNew = ObtemRelatorioFaturamentoFinal(idFaturamento, null);
                foreach (var item in lstNew)
                {
                    i = i + 1;
                    x = x + 1;

                    pagina.Cells[5 + x, 1].Value = i.ToString();
                    pagina.Cells[5 + x, 2].Value = item.Local;
                    pagina.Cells[5 + x, 3].Value = item.Fila;
                    pagina.Cells[5 + x, 4].Value = item.Equipamento;
                    pagina.Cells[5 + x, 5].Value = item.Serial;
                    pagina.Cells[5 + x, 6].Value = "";
                    pagina.Cells[5 + x, 7].Value = item.ValorEquipamento;
                    totalLocacao = totalLocacao + (decimal)item.ValorEquipamento;

                    pagina.Cells[5 + x, 8].Value = item.EquipamentoColorido == true ? "Policromatica" : "Monocromatica";
                    pagina.Cells[5 + x, 9].Value = item.TipoEquipamento;
                    pagina.Cells[5 + x, 10].Value = item.dtContadorInicial.ToShortDateString();
                    // dtContadorFinal is nullable, and .Value needs it to be set. A line without a
                    // final date throws InvalidOperationException, and no workbook is returned.
                    pagina.Cells[5 + x, 11].Value = item.dtContadorFinal.Value.ToShortDateString();
                    pagina.Cells[5 + x, 12].Value = item.ContadorInicial;

                    pagina.Cells[5 + x, 14].Value = item.ContadorFinal;
                    pagina.Cells[5 + x, 16].Value = item.paginas;
                    // Column 17 shows the unit price per hundred pages, so a valorUnitario of 0.05
                    // appears as 5.
                    pagina.Cells[5 + x, 17].Value = item.valorUnitario * 100;
                    // Column 18 is pages times unit price, for example 2000 × 0.05 = 100. The same
                    // product feeds totalCustoImpressao, so the footer figure in column 18 is the
                    // sum of this column.
                    pagina.Cells[5 + x, 18].Value = item.valorUnitario * item.paginas;
                    totalCustoImpressao = totalCustoImpressao + (decimal)(item.valorUnitario * item.paginas);
                    // Column 19 adds the report's own valorTotal to the rental, not the column 18
                    // product computed above.
                    pagina.Cells[5 + x, 19].Value = item.valorTotal + item.ValorEquipamento;

                    // A colour device takes two rows. The first row carries the colour counters in
                    // columns 13 and 15, and the second row carries the mono counters. Columns 8,
                    // 13 and 15 are not merged, so each row keeps its own Monocromatica or
                    // Policromatica label and its own final split.
                    if (item.EquipamentoColorido == true)
                    {
                        pagina.Cells[5 + x, 8].Value = "Policromatica";

                        pagina.Cells[5 + x, 13].Value = item.ContadorColorInicial;
                        pagina.Cells[5 + x, 15].Value = item.ContadorColorFinal;

                        // These merges span this row and the next one, so they have to run before
                        // x is increased below.
                        pagina.Cells[(5 + x), 1, ((6 + x)), 1].Merge = true;
                        pagina.Cells[(5 + x), 2, ((6 + x)), 2].Merge = true;
                        pagina.Cells[(5 + x), 3, ((6 + x)), 3].Merge = true;
                        pagina.Cells[(5 + x), 4, ((6 + x)), 4].Merge = true;
                        pagina.Cells[(5 + x), 5, ((6 + x)), 5].Merge = true;
                        pagina.Cells[(5 + x), 6, ((6 + x)), 6].Merge = true;
                        pagina.Cells[(5 + x), 7, ((6 + x)), 7].Merge = true;
                        pagina.Cells[(5 + x), 9, ((6 + x)), 9].Merge = true;
                        pagina.Cells[(5 + x), 10, ((6 + x)), 10].Merge = true;
                        pagina.Cells[(5 + x), 11, ((6 + x)), 11].Merge = true;
                        pagina.Cells[(5 + x), 12, ((6 + x)), 12].Merge = true;
                        pagina.Cells[(5 + x), 14, ((6 + x)), 14].Merge = true;

                        pagina.Cells[(5 + x), 16, ((6 + x)), 16].Merge = true;
                        pagina.Cells[(5 + x), 17, ((6 + x)), 17].Merge = true;
                        pagina.Cells[(5 + x), 18, ((6 + x)), 18].Merge = true;
                        pagina.Cells[(5 + x), 19, ((6 + x)), 19].Merge = true;

                        // From here on, 5 + x points at the second row of the colour block.
                        x = x + 1;


                        pagina.Cells[5 + x, 8].Value = "Monocromatica";
                        // The mono split is derived as total minus colour. Totals of 10000 and
                        // 12500 with colour counts of 3000 and 3800 give 7000 and 8700.
                        pagina.Cells[5 + x, 13].Value = item.ContadorInicial - item.ContadorColorInicial;
                        pagina.Cells[5 + x, 15].Value = item.ContadorFinal - item.ContadorColorFinal;

                        // Parzebra alternates the fill per device, not per sheet row. After the
                        // increment, rows 4 + x to 5 + x are the block's two rows: if the first
                        // device is colour, x is 2 here and rows 6 and 7 are shaded light grey.
                        if (Parzebra == true)
                        {
                            Parzebra = false;
                            pagina.Cells[(4 + x), 1, ((5 + x)), 19].Style.Fill.PatternType = ExcelFillStyle.Solid;
                            pagina.Cells[(4 + x), 1, ((5 + x)), 19].Style.Fill.BackgroundColor.SetColor(Color.LightGray);
                        }
                        else
                        {
                            Parzebra = true;
                            pagina.Cells[(4 + x), 1, ((5 + x)), 19].Style.Fill.PatternType = ExcelFillStyle.Solid;
                            pagina.Cells[(4 + x), 1, ((5 + x)), 19].Style.Fill.BackgroundColor.SetColor(Color.GhostWhite);
                        }
                    }
                    else
                    {
                        pagina.Cells[5 + x, 8].Value = "Monocromatica";
                        pagina.Cells[5 + x, 13].Value = item.ContadorInicial;
                        pagina.Cells[5 + x, 15].Value = item.ContadorFinal;

                        // A mono device shades only its own row. The next device gets the other
                        // colour because the flag has been flipped.
                        if (Parzebra == true)
                        {
                            Parzebra = false;
                            pagina.Cells[(5 + x), 1, ((5 + x)), 19].Style.Fill.PatternType = ExcelFillStyle.Solid;
                            pagina.Cells[(5 + x), 1, ((5 + x)), 19].Style.Fill.BackgroundColor.SetColor(Color.LightGray);
                        }
                        else
                        {
                            Parzebra = true;
                            pagina.Cells[(5 + x), 1, ((5 + x)), 19].Style.Fill.PatternType = ExcelFillStyle.Solid;
                            pagina.Cells[(5 + x), 1, ((5 + x)), 19].Style.Fill.BackgroundColor.SetColor(Color.GhostWhite);
                        }

                    }


                }

                // The totals row comes right after the last data row. With three devices ending on
                // row 9, x becomes 5 and the row lands on 10.
                x = x + 1;
                pagina.Cells[5 + x, 1].Value = "Valor Total Locação";
                pagina.Cells[5 + x, 1, 5 + x, 6].Merge = true;
                pagina.Cells[5 + x, 1, 5 + x, 6].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                // Column 7 holds the sum of ValorEquipamento over every device, which matches the
                // Locação Mensal column.
                pagina.Cells[5 + x, 7].Value = totalLocacao;

                pagina.Cells[5 + x, 8].Value = "Valor Total Serviços                                                          Variável";
                pagina.Cells[5 + x, 8, 5 + x, 17].Merge = true;
                pagina.Cells[5 + x, 8, 5 + x, 17].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                pagina.Cells[5 + x, 18].Value = totalCustoImpressao;
                // This cell is rental plus print cost, for example 1000 + 250 = 1250. It is built
                // from the two running totals, not by summing column 19 above.
                pagina.Cells[5 + x, 19].Value = totalLocacao + totalCustoImpressao;
                x = x + 1;

                // "Total Fixo" repeats the rental total on its own in column 18, one row below.
                pagina.Cells[5 + x, 17].Value = "Total Fixo";
                decimal ValorTotal = totalLocacao;
                pagina.Cells[5 + x, 18].Value = ValorTotal;
                // x is increased twice so that one empty row separates Total Fixo from Geral.
                x = x + 1;
                x = x + 1;

                pagina.Cells[5 + x, 17].Value = "Geral";
                // Geral equals the column 19 figure on the totals row: print cost plus rental.
                decimal Valorfinal = totalCustoImpressao + ValorTotal;
                pagina.Cells[5 + x, 18].Value = Valorfinal;

                // Definir tamanho das colunas da minha planilha.
                pagina.Column(1).AutoFit();
                // AutoFit runs after every value is written, because it sizes each column from the
                // content present at that moment.
                pagina.Column(2).AutoFit();
                pagina.Column(3).AutoFit();
                pagina.Column(4).AutoFit();
                pagina.Column(5).AutoFit();
                pagina.Column(6).AutoFit();
                pagina.Column(7).AutoFit();
                pagina.Column(8).AutoFit();
                pagina.Column(9).AutoFit();
                pagina.Column(10).AutoFit();
                pagina.Column(11).AutoFit();
                pagina.Column(12).AutoFit();
                pagina.Column(13).AutoFit();
                pagina.Column(14).AutoFit();
                pagina.Column(15).AutoFit();
                pagina.Column(16).AutoFit();
                pagina.Column(17).AutoFit();

                pagina.Column(18).AutoFit();
                pagina.Column(19).AutoFit();

                // The month has no leading zero, so a period ending in March gives
                // "Relatorio_final_3".
                excelPackage.Workbook.Properties.Title = "Relatorio_final_" + faturamento.FATURAMENTO_DATA_FINAL.Month.ToString();
                excelPackage.Workbook.Properties.Author = "LORNEVIK-System";
                excelPackage.Workbook.Properties.Subject = "Planilha demonstrativa de faturamento.";
                excelPackage.Workbook.Properties.Company = "LorsaVio";
                excelPackage.Workbook.Properties.HyperlinkBase = new Uri("http://www.company.example/");
                excelPackage.Workbook.Properties.SetCustomPropertyValue("Checked by", "UpTechnologies");

                // Save writes the finished workbook into memoryStream. It must run inside the
                // using block, before the package is disposed.
                excelPackage.Save();
            }
            return memoryStream;
        }

        /// <summary>
        /// Writes one summary row per grouping of the record's project. Each row shows the number
        /// of distinct FILA_ID values with rental entries, their rental sum, and mono and colour
        /// page counts with their value. There is no totals row, so the last grouping row ends the
        /// sheet.
        /// </summary>
        public MemoryStream ExportarFaturamentoRALLATRO(int idFaturamento)
        {
            MemoryStream memoryStream = new MemoryStream();
            WELMERA.FATURAMENTO faturamento = new VELDAFEN.Faturamento.FaturamentoBL().obterFaturamento(idFaturamento);
            using (ExcelPackage excelPackage = new ExcelPackage(memoryStream))
            {
                var pagina = excelPackage.Workbook.Worksheets.Add("Dados_Faturamento");

                pagina.Cells[1, 1].Value = "Faturamento " + faturamento.PROJETO.PROJETO_NOME + " - " + faturamento.CONTRATO.CONTRATO_OBSERVACAO;
                pagina.Cells[1, 1].Style.Font.Name = "Arial";
                pagina.Cells[1, 1].Style.Font.Size = 18;

                pagina.Cells["A1:S1"].Style.Fill.PatternType = ExcelFillStyle.Solid;
                pagina.Cells["A1:S1"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                pagina.Cells["A1:S1"].Merge = true;
                pagina.Cells["A1:S1"].Style.Fill.BackgroundColor.SetColor(Color.White);
                pagina.Cells["A1:S1"].Style.Font.Color.SetColor(Color.Black);


                pagina.Cells[2, 1].Value = "Numero do Contrato:";
                pagina.Cells[2, 2].Value = faturamento.CONTRATO.CONTRATO_NUMERO;

                pagina.Cells[3, 1].Value = "Periodo da medição: ";
                pagina.Cells[3, 2].Value = faturamento.FATURAMENTO_DATA_INICIAL.ToShortDateString() + " a " + faturamento.FATURAMENTO_DATA_FINAL.ToShortDateString();

                // Row 4 labels the column groups. C4:D4 spans the equipment count and rental value
                // under "Locação", and E4:I4 spans the five print columns under "Impressão".
                pagina.Cells[4, 3].Value = "Locação: ";
                pagina.Cells["C4:D4"].Style.Fill.PatternType = ExcelFillStyle.Solid;
                pagina.Cells["C4:D4"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                pagina.Cells["C4:D4"].Merge = true;
                pagina.Cells["C4:D4"].Style.Fill.BackgroundColor.SetColor(Color.White);
                pagina.Cells["C4:D4"].Style.Font.Color.SetColor(Color.Black);

                pagina.Cells[4, 5].Value = "Impressão";
                pagina.Cells["E4:I4"].Style.Fill.PatternType = ExcelFillStyle.Solid;
                pagina.Cells["E4:I4"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                pagina.Cells["E4:I4"].Merge = true;
                pagina.Cells["E4:I4"].Style.Fill.BackgroundColor.SetColor(Color.White);
                pagina.Cells["E4:I4"].Style.Font.Color.SetColor(Color.Black);


                pagina.Cells[5, 1].Value = "Secretaria";
                pagina.Cells[5, 2].Value = "Periodo";
                pagina.Cells[5, 3].Value = "Quantidade Equipamento";
                pagina.Cells[5, 4].Value = "Valor Locaçao Total";
                pagina.Cells[5, 5].Value = "Produçao Mono";
                pagina.Cells[5, 6].Value = "Valor Produçao mono";
                pagina.Cells[5, 7].Value = "Produçao Color";
                pagina.Cells[5, 8].Value = "Valor Produçao Color";
                pagina.Cells[5, 9].Value = "Total Soma de Total";


                int linha = 0;
                // Every grouping returned here gets a row, even one with no billing entries. Such
                // a row shows zero for all of its counts and sums.
                List<AGRUPAMENTO> lstNew = new VELDAFEN.Agrupamento.AgrupamentoBL().obterAgrupamentos(faturamento.PROJETO_ID, string.Empty);
                foreach (WELMERA.AGRUPAMENTO item in lstNew)
                {
                    linha = linha + 1;
                    pagina.Cells[5 + linha, 1].Value = item.AGRUPAMENTO_DESCRICAO;
                    // The period shows the month name and day of the final date in the current
                    // culture, for example "March 31" under an English culture.
                    pagina.Cells[5 + linha, 2].Value = faturamento.FATURAMENTO_DATA_FINAL.ToString("MMMM dd");
                    // Rental entries are fetched by billing record and grouping, with one query
                    // per sheet row.
                    var FatLocacao = new FaturamentoLocacaoBL().ObtemListaFatLocacao(faturamento.FATURAMENTO_ID, item.AGRUPAMENTO_ID);
                    // Distinct collapses repeated FILA_ID values, so a queue with two rental
                    // entries is counted once, while both values still add into column 4.
                    pagina.Cells[5 + linha, 3].Value = FatLocacao.Select(a => a.FILA_ID).Distinct().Count();
                    pagina.Cells[5 + linha, 4].Value = FatLocacao.Select(a => a.FATURAMENTO_LOCACAO_VALOR).Sum();

                    var FatImpressao = new FaturamentoImpressaoDAO().listaFaturamentoImpressoraAgrupamento(faturamento.FATURAMENTO_ID, item.AGRUPAMENTO_ID).ToList();
                    // Entries with TIPO_IMPRESSAO_ID 1 feed the mono columns and entries with 3
                    // feed the colour columns; entries with any other id appear in neither.
                    // Reading TIPO_EQUIPAMENTO_VALOR_IMPRESSAO on each entry requires that
                    // navigation to be loaded.
                    var FatImpressaoMono = FatImpressao.Where(a => a.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).ToList();
                    pagina.Cells[5 + linha, 5].Value = FatImpressaoMono.Select(m => m.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE).Sum();
                    // Each entry contributes its quantity times its own unit price, so entries at
                    // different prices are weighted separately. For example, 1000 at 0.04 plus 500
                    // at 0.05 gives 65.
                    pagina.Cells[5 + linha, 6].Value = FatImpressaoMono.Select(m => m.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * m.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO).Sum();
                    var FatImpressaoColor = FatImpressao.Where(a => a.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).ToList();
                    pagina.Cells[5 + linha, 7].Value = FatImpressaoColor.Select(m => m.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE).Sum();
                    pagina.Cells[5 + linha, 8].Value = FatImpressaoColor.Select(m => m.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * m.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO).Sum();
                    // The total reads columns 8 and 6 back from the cells and adds them. It covers
                    // print value only and leaves the column 4 rental out.
                    pagina.Cells[5 + linha, 9].Value = Convert.ToDecimal(pagina.Cells[5 + linha, 8].Value) + Convert.ToDecimal(pagina.Cells[5 + linha, 6].Value);
                }


                // Definir tamanho das colunas da minha planilha.
                pagina.Column(1).AutoFit();
                pagina.Column(2).AutoFit();
                pagina.Column(3).AutoFit();
                pagina.Column(4).AutoFit();
                pagina.Column(5).AutoFit();
                pagina.Column(6).AutoFit();
                pagina.Column(7).AutoFit();
                pagina.Column(8).AutoFit();
                pagina.Column(9).AutoFit();



                // Same property rule as the device sheet: the title carries the final date's month
                // number without padding.
                excelPackage.Workbook.Properties.Title = "Relatorio_final_" + faturamento.FATURAMENTO_DATA_FINAL.Month.ToString();
                excelPackage.Workbook.Properties.Author = "LORNEVIK-System";
                excelPackage.Workbook.Properties.Subject = "Planilha demonstrativa de faturamento.";
                excelPackage.Workbook.Properties.Company = "LorsaVio";
                excelPackage.Workbook.Properties.HyperlinkBase = new Uri("http://www.company.example/");
                excelPackage.Workbook.Properties.SetCustomPropertyValue("Checked by", "UpTechnologies");

                // Save writes the workbook into the stream before the using block disposes the
                // package.
                excelPackage.Save();
            }
            return memoryStream;
        }
    }
}
