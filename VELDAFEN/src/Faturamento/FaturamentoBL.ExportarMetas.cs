/*
 * Builds an Excel workbook in memory that compares each group's fixed target with the counter
 * totals of recent billings, and returns the stream. It loads two billing lists and the project's
 * groups, then writes one row per group: the group description, a target chosen by group id, and
 * one summed counter cell per billing. Cells for the current list and the previous list alternate
 * across the columns. Each cell is coloured by comparing it with the row's target. A second method
 * only passes a billing id to the DAO for its summary.
 */
using WELMERA;
using WELMERA.Faturamento;
using BraraDor;
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System.IO;
using WELMERA.Impressora;
using System.Drawing;
using VELDAFEN.Agrupamento;


namespace VELDAFEN.Faturamento
{
    #region "FaturamentoBL"

    public partial class FaturamentoBL
    {
        ///<summary>
        ///Método Responsável por gerar a planilha comparativa de metas x realizado
        ///</summary>
        public MemoryStream ExportarFaturamentoMetas(int idProjeto)
        {
            // The package writes into this stream on Save, and the same stream is returned to the
            // caller.
            MemoryStream arquivo = new MemoryStream();

            // Both lists use the same date, one year before now. They differ only in the second
            // argument, 2 here and 3 below, and that argument is handed to the DAO unchanged.
            List<FATURAMENTO> faturamentoAnterior = new FaturamentoDAO().ObterUltimosFaturamento(DateTime.Now.AddYears(-1), 2);
            List<FATURAMENTO> faturamentoAtual = new FaturamentoDAO().ObterUltimosFaturamento(DateTime.Now.AddYears(-1), 3);

            // Groups come from the project given by idProjeto.
            List<AGRUPAMENTO> agrupamento = new AgrupamentoBL().obterAgrupamentos(idProjeto, "");            

            using (ExcelPackage pck = new ExcelPackage(arquivo))
            {
                // Row 1 holds the merged title, row 2 the headers and row 3 onward one group each.
                ExcelWorksheet worksheet = pck.Workbook.Worksheets.Add("MetasxRealizado");
                worksheet.Cells["A1:Z1"].Value = "RELATÓRIO METAS x REALIZADO";
                worksheet.Cells["A1:Z1"].Style.Fill.PatternType = ExcelFillStyle.Solid;
                worksheet.Cells["A1:Z1"].Merge = true;
                worksheet.Cells["A1:Z1"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                worksheet.Cells["A1:Z1"].Style.Fill.BackgroundColor.SetColor(Color.LightGray);

                worksheet.Cells[2, 1].Value = "Instituto";
                worksheet.Cells[2, 2].Value = "Meta";

                // Rows are 1-based in this API, so data starts right under the header row.
                int linha = 3;
                foreach (var item in agrupamento)
                {
                    try
                    {
                        worksheet.Cells[linha, 1].Value = item.AGRUPAMENTO_DESCRICAO;

                        // Group ids 2 to 10 get a hard-coded target. Any other id leaves the Meta
                        // cell empty.
                        switch (item.AGRUPAMENTO_ID)
                        {
                            case 2:
                                worksheet.Cells[linha, 2].Value = 738416;
                                break;
                            case 3:
                                worksheet.Cells[linha, 2].Value = 1398653;
                                break;
                            case 4:
                                worksheet.Cells[linha, 2].Value = 120534;
                                break;
                            case 5:
                                worksheet.Cells[linha, 2].Value = 118924;
                                break;
                            case 6:
                                worksheet.Cells[linha, 2].Value = 122903;
                                break;
                            case 7:
                                worksheet.Cells[linha, 2].Value = 246522;
                                break;
                            case 8:
                                worksheet.Cells[linha, 2].Value = 86323;
                                break;
                            case 9:
                                worksheet.Cells[linha, 2].Value = 745247;
                                break;
                            case 10: 
                                worksheet.Cells[linha, 2].Value = 37510;
                                break;
                            default: break;
                        }

                        // Current billings take the odd columns 3, 5, 7 and so on, and previous
                        // billings take the even ones starting at 4. With two of each, the columns
                        // are C and E for current and D and F for previous.
                        int coluna = 3;
                        foreach (var faturamento in faturamentoAtual)
                        {
                            // Row 2's headers are rewritten for every group with the same values.
                            // They come out right as long as the billing lists have at least one
                            // group to loop over.
                            worksheet.Cells[2, coluna].Value = "Novo " + faturamento.FATURAMENTO_DATA_FINAL.Month.ToString() + "/" + faturamento.FATURAMENTO_DATA_FINAL.Year.ToString();
                            // Each cell opens a new DAO query for one billing and one group, so
                            // the number of queries is groups × (current + previous billings).
                            worksheet.Cells[linha, coluna].Value = new FaturamentoImpressaoDAO().listaFaturamentoImpressoraAgrupamento(faturamento.FATURAMENTO_ID, item.AGRUPAMENTO_ID).Sum(p => p.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE);
                            worksheet.Cells[linha, coluna].Style.Fill.PatternType = ExcelFillStyle.Solid;
                            // An empty Meta cell converts to 0, so any positive total there turns
                            // red. Example: with target 120534, a total of 130000 is red, and
                            // 120534 or less is green.
                            if (Convert.ToInt32(worksheet.Cells[linha, coluna].Value) > Convert.ToInt32(worksheet.Cells[linha, 2].Value))
                                worksheet.Cells[linha, coluna].Style.Fill.BackgroundColor.SetColor(Color.OrangeRed);
                            else
                                worksheet.Cells[linha, coluna].Style.Fill.BackgroundColor.SetColor(Color.LightGreen);
                            // The column moves by 2 to skip the slot used by the other list.
                            coluna++; coluna++;
                        }

                        coluna = 4;
                        // Starting at 4 puts each previous billing next to a current one.
                        foreach (var faturamentoA in faturamentoAnterior)
                        {
                            // The header text is the month and year of the billing's final date,
                            // for example "Ant. 3/2023", with no leading zero.
                            worksheet.Cells[2, coluna].Value = "Ant. " + faturamentoA.FATURAMENTO_DATA_FINAL.Month.ToString() + "/" + faturamentoA.FATURAMENTO_DATA_FINAL.Year.ToString();
                            worksheet.Cells[linha, coluna].Value = new FaturamentoImpressaoDAO().listaFaturamentoImpressoraAgrupamento(faturamentoA.FATURAMENTO_ID, item.AGRUPAMENTO_ID).Sum(p => p.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE);
                            worksheet.Cells[linha, coluna].Style.Fill.PatternType = ExcelFillStyle.Solid;
                            // The same rule applies as for current billings: a total above the
                            // target is red, and a total equal to or below it is green.
                            if (Convert.ToInt32(worksheet.Cells[linha, coluna].Value) > Convert.ToInt32(worksheet.Cells[linha, 2].Value))
                                worksheet.Cells[linha, coluna].Style.Fill.BackgroundColor.SetColor(Color.OrangeRed);
                            else
                                worksheet.Cells[linha, coluna].Style.Fill.BackgroundColor.SetColor(Color.LightGreen);
                            coluna++; coluna++;
                        }

                        // This increment sits inside the try, and the catch repeats it, so a group
                        // that throws keeps its partial row and the next group starts below it.
                        linha++;
                    }
                    catch (Exception erro)
                    {
                        // The caught message is kept only in a local.
                        string erroMensagem = erro.Message;
                        linha++;
                    }
                }

                // Only columns A to L are auto-fitted. With more than five billings in a list, the
                // later columns keep their default width.
                worksheet.Column(1).AutoFit();
                worksheet.Column(2).AutoFit();
                worksheet.Column(3).AutoFit();
                worksheet.Column(4).AutoFit();
                worksheet.Column(5).AutoFit();
                worksheet.Column(6).AutoFit();
                worksheet.Column(7).AutoFit();
                worksheet.Column(8).AutoFit();
                worksheet.Column(9).AutoFit();
                worksheet.Column(10).AutoFit();
                worksheet.Column(11).AutoFit();
                worksheet.Column(12).AutoFit();
                    
                // These are document metadata only and do not change the sheet's contents.
                pck.Workbook.Properties.Title = "MetasxRealizado";
                pck.Workbook.Properties.Author = "LORNEVIK-System";
                pck.Workbook.Properties.Subject = "Planilha comparativa de metas.";
                pck.Workbook.Properties.Company = "Nortevia";
                pck.Workbook.Properties.HyperlinkBase = new Uri("http://www.nortevia.example/");
                pck.Workbook.Properties.SetCustomPropertyValue("Checked by", "Nortevia");

                // Save must run before the using block disposes the package, or the stream stays
                // empty.
                pck.Save();
            }

            return arquivo;
        }

        /// <summary>
        /// Passes the billing id straight to the DAO and returns its list as is.
        /// </summary>
        public List<RESUMO_FATURAMENTO> obterResumoFaturamento(int idFaturamento)
        {
            return new FaturamentoDAO().obterResumoFaturamento(idFaturamento);
        }
    }

    #endregion
}
