/*
 * Builds an Excel workbook in memory that summarises one billing by client cost centre, and
 * returns it as a stream. Rental records and print-counter records for the billing and the
 * optional grouping are loaded first. The distinct cost centres of the rental records drive the
 * rows. Each centre gets one row on the "RC IMPRESSORAS" sheet, with counts of rented equipment
 * per type and the summed rental value. It also gets one row at the same index on the "RC COPIAS"
 * sheet, with page counts and the priced print total. Both sheets share one row counter, so their
 * rows stay aligned.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using WELMERA;
using WELMERA.Faturamento;
using BraraDor;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System.Xml.XPath;

namespace VELDAFEN.Faturamento
{
    public partial class FaturamentoBL
    {
        /// <summary> Exporta planilha Faturamento Centro Custo </summary>
        public MemoryStream ExportarFaturamentoCentroCusto(int idFaturamento, int? idAgrupamento)
        {
            // The package writes into this stream on Save, and this stream is what the method
            // returns.
            MemoryStream arquivo = new MemoryStream();

            // Rental records supply the cost centres, the equipment-type counts and the billing
            // period. Print records, loaded for the same billing and grouping, supply page counts
            // and prices.
            List<FATURAMENTO_LOCACAO> faturamentoLocacaoDAO = new FaturamentoLocacaoBL().ObtemListaFatLocacao(idFaturamento, idAgrupamento);
            List<FATURAMENTO_IMPRESSAO> faturamentoImpDAO = new FaturamentoImpressaoDAO().listaFaturamentoImpressoraAgrupamento(idFaturamento, idAgrupamento);

            // One row is written per distinct cost-centre object reached through the rental
            // records' FILA. A centre that appears only in print records gets no row, and its
            // print totals are not exported.
            List<CENTRO_CUSTO_CLIENTE> listaCent = faturamentoLocacaoDAO.Select(c => c.FILA.CENTRO_CUSTO_CLIENTE).Distinct().ToList();

            using (ExcelPackage excel = new ExcelPackage(arquivo))
            {
                //Adicionando a planilha de SAIDA
                ExcelWorksheet worksheetImpressoras = excel.Workbook.Worksheets.Add("RC IMPRESSORAS");
                ExcelWorksheet worksheetColor = excel.Workbook.Worksheets.Add("RC COPIAS");

                // The period title is read from the first rental record, outside the per-row try
                // block, so an empty rental list throws here and no workbook is produced. Dates
                // use the current culture's short date format.
                worksheetImpressoras.Cells["A2:I2"].Value = "COMPETÊNCIA: " + faturamentoLocacaoDAO.ElementAt(0).FATURAMENTO.FATURAMENTO_DATA_INICIAL.ToShortDateString() + " - "
                    + faturamentoLocacaoDAO.ElementAt(0).FATURAMENTO.FATURAMENTO_DATA_FINAL.ToShortDateString();
                worksheetImpressoras.Cells["A2:I2"].Style.Fill.PatternType = ExcelFillStyle.Solid;
                // The title is merged across columns A to I, matching the nine header columns of
                // this sheet. Column A stays empty in the data rows, which start at column B.
                worksheetImpressoras.Cells["A2:I2"].Merge = true;
                worksheetImpressoras.Cells["A2:I2"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                worksheetImpressoras.Cells["A2:I2"].Style.Fill.BackgroundColor.SetColor(Color.LightGray);

                //Cabeçalho planilha de Planilha Impressoras
                worksheetImpressoras.Cells[3, 2].Value = "Setor";
                // Columns C to G count rentals whose equipment type name is exactly TIPO 1 to TIPO
                // 5. Any other type name is left out of every column, including both totals.
                worksheetImpressoras.Cells[3, 3].Value = "Impressora Tipo 1";
                worksheetImpressoras.Cells[3, 4].Value = "Impressora Tipo 2";
                worksheetImpressoras.Cells[3, 5].Value = "Impressora Tipo 3";
                worksheetImpressoras.Cells[3, 6].Value = "Impressora Tipo 4";
                worksheetImpressoras.Cells[3, 7].Value = "Impressora Tipo 5";
                worksheetImpressoras.Cells[3, 8].Value = "Total de impressoras";
                worksheetImpressoras.Cells[3, 9].Value = "Total equivalente";


                // The same period title goes on the second sheet, merged over A to F to match its
                // six columns.
                worksheetColor.Cells["A2:F2"].Value = "COMPETÊNCIA: " + faturamentoLocacaoDAO.ElementAt(0).FATURAMENTO.FATURAMENTO_DATA_INICIAL.ToShortDateString() + " - "
                    + faturamentoLocacaoDAO.ElementAt(0).FATURAMENTO.FATURAMENTO_DATA_FINAL.ToShortDateString();
                worksheetColor.Cells["A2:F2"].Style.Fill.PatternType = ExcelFillStyle.Solid;
                worksheetColor.Cells["A2:F2"].Merge = true;
                worksheetColor.Cells["A2:F2"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                worksheetColor.Cells["A2:F2"].Style.Fill.BackgroundColor.SetColor(Color.LightGray);

                //Cabeçalho planilha de Planilha Color
                worksheetColor.Cells[3, 2].Value = "Setor";
                worksheetColor.Cells[3, 3].Value = "Qtde Mono";
                worksheetColor.Cells[3, 4].Value = "Qtde Color";
                worksheetColor.Cells[3, 5].Value = "Qtde Total";
                worksheetColor.Cells[3, 6].Value = "Total Equivalente";

                // This is the shared row index for both sheets. Data starts below the header on
                // row 3 and moves down only when a centre's whole block succeeds.
                int lineSetor = 4;

                foreach (CENTRO_CUSTO_CLIENTE cc in listaCent)
                {
                    // If anything in the block throws, such as a null navigation property, the
                    // exception is swallowed and lineSetor is not advanced. The next centre is
                    // then written on the same row, replacing the cells it sets.
                    try
                    {
                        int t1;
                        int t2;
                        int t3;
                        int t4;
                        int t5;
                        // tMono accumulates the rental values of all five types for the Total
                        // equivalente column.
                        decimal tMono = 0;


                        //Monocromatica
                        worksheetImpressoras.Cells[lineSetor, 2].Value = cc.CENTRO_CUSTO_CLIENTE_NOME;


                        // Each type is filtered twice, once for the count and once for the value
                        // sum. Example: a centre with two TIPO 1 rentals of 100 each and one TIPO
                        // 3 rental of 150 gets 2 in C, 1 in E, 3 in H and 350 in I.
                        t1 = faturamentoLocacaoDAO.Where(q => q.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID && q.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_NOME == "TIPO 1").Count();
                        worksheetImpressoras.Cells[lineSetor, 3].Value = t1;
                        tMono += faturamentoLocacaoDAO.Where(q => q.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID && q.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_NOME == "TIPO 1").Select(q => q.FATURAMENTO_LOCACAO_VALOR).Sum();

                        t2 = faturamentoLocacaoDAO.Where(q => q.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID && q.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_NOME == "TIPO 2").Count();
                        worksheetImpressoras.Cells[lineSetor, 4].Value = t2;
                        tMono += faturamentoLocacaoDAO.Where(q => q.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID && q.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_NOME == "TIPO 2").Select(q => q.FATURAMENTO_LOCACAO_VALOR).Sum();

                        t3 = faturamentoLocacaoDAO.Where(q => q.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID && q.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_NOME == "TIPO 3").Count();
                        worksheetImpressoras.Cells[lineSetor, 5].Value = t3;
                        tMono += faturamentoLocacaoDAO.Where(q => q.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID && q.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_NOME == "TIPO 3").Select(q => q.FATURAMENTO_LOCACAO_VALOR).Sum();

                        t4 = faturamentoLocacaoDAO.Where(q => q.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID && q.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_NOME == "TIPO 4").Count();
                        worksheetImpressoras.Cells[lineSetor, 6].Value = t4;
                        tMono += faturamentoLocacaoDAO.Where(q => q.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID && q.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_NOME == "TIPO 4").Select(q => q.FATURAMENTO_LOCACAO_VALOR).Sum();

                        t5 = faturamentoLocacaoDAO.Where(q => q.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID && q.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_NOME == "TIPO 5").Count();
                        worksheetImpressoras.Cells[lineSetor, 7].Value = t5;
                        tMono += faturamentoLocacaoDAO.Where(q => q.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID && q.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_NOME == "TIPO 5").Select(q => q.FATURAMENTO_LOCACAO_VALOR).Sum();

                        worksheetImpressoras.Cells[lineSetor, 8].Value = t1 + t2 + t3 + t4 + t5;
                        worksheetImpressoras.Cells[lineSetor, 9].Value = tMono;


                        // AutoFit runs again for every row, so the final widths reflect all cells
                        // written up to the last centre processed.
                        worksheetImpressoras.Column(1).AutoFit();
                        worksheetImpressoras.Column(2).AutoFit();
                        worksheetImpressoras.Column(3).AutoFit();
                        worksheetImpressoras.Column(4).AutoFit();
                        worksheetImpressoras.Column(5).AutoFit();
                        worksheetImpressoras.Column(6).AutoFit();
                        worksheetImpressoras.Column(7).AutoFit();
                        worksheetImpressoras.Column(8).AutoFit();
                        worksheetImpressoras.Column(9).AutoFit();





                        //Colorido
                        worksheetColor.Cells[lineSetor, 2].Value = cc.CENTRO_CUSTO_CLIENTE_NOME;

                        // Page counts are split by TIPO_IMPRESSAO_ID: records with 1 go to Qtde
                        // Mono and records with 3 go to Qtde Color. Records with any other ID
                        // appear in neither count, nor in Qtde Total.
                        long countMono = faturamentoImpDAO.Where(q => q.IMPRESSORA.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID && q.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1)
                                                          .Select(q => q.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE).Sum();
                        long countcolor = faturamentoImpDAO.Where(q => q.IMPRESSORA.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID && q.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3)
                                                          .Select(q => q.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE).Sum();

                        worksheetColor.Cells[lineSetor, 3].Value = countMono;
                        worksheetColor.Cells[lineSetor, 4].Value = countcolor;
                        worksheetColor.Cells[lineSetor, 5].Value = countcolor + countMono;

                        // The priced total covers every print record of the centre regardless of
                        // print type, multiplying quantity by unit price. Example: 1000 pages at
                        // 0.05 plus 200 pages at 0.50 gives 150, so column F can include pages
                        // that columns C to E do not show.
                        decimal cmc = faturamentoImpDAO.Where(q => q.IMPRESSORA.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID)
                                                       .Select(q => q.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * q.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO).Sum();
                        worksheetColor.Cells[lineSetor, 6].Value = cmc;


                        worksheetColor.Column(1).AutoFit();
                        worksheetColor.Column(2).AutoFit();
                        worksheetColor.Column(3).AutoFit();
                        worksheetColor.Column(4).AutoFit();
                        worksheetColor.Column(5).AutoFit();
                        worksheetColor.Column(6).AutoFit();

                        // This line is reached only after both sheets' rows for this centre are
                        // fully written.
                        lineSetor++;
                    }
                    catch { }
                }

            

                //Propriedades do excel
                excel.Workbook.Properties.Title = "FaturamentoSistemaCusto";
                // Workbook properties are set before Save so that they are written into the
                // package.
                excel.Workbook.Properties.Author = "LORNEVIK-System";
                excel.Workbook.Properties.Subject = "Planilha demonstrativa de faturamento.";
                excel.Workbook.Properties.Company = "LorsaVio";
                excel.Workbook.Properties.HyperlinkBase = new System.Uri("http://www.uptechnologies.example/");
                excel.Workbook.Properties.SetCustomPropertyValue("Checked by", "UpTecnologies");

                // Save writes the whole package into arquivo. It must run inside the using block,
                // since the stream receives nothing from the package until this call.
                excel.Save();
            }

            // The filled stream is returned; the package itself has already been disposed by the
            // using block.
            return arquivo;
        }
    }
}
