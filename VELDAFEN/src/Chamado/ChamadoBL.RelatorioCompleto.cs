/*
 * Builds an Excel workbook in memory that lists the service calls fetched for a date range and
 * summarises them. RelChamadoDetalhado supplies the rows once, and every sheet is filled from that
 * single list. The first sheet gets one row per call, plus the latest history entry read through
 * obterUltimoHistorico. The second sheet places three grouped tables side by side, built with LINQ
 * from the same list: count per type, and total value and count per partner and per client. The
 * package saves into a MemoryStream, which is handed back to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraraDor;
using WELMERA;
using System.IO;
using System.Drawing;

namespace VELDAFEN.Chamado
{
    public partial class ChamadoBL
    {
        /// <summary>
        /// Produces the .xlsx bytes for calls between dtInicio and dtFim. The caller receives the
        /// same stream the package saved into, so it gets a finished workbook rather than a path or
        /// a file.
        /// </summary>
        public System.IO.MemoryStream ExportarRelatorioCompleto(DateTime dtInicio, DateTime dtFim)
        {
            // Declared outside the using block and passed to the package constructor, so Save
            // writes here and the stream is still referenced after the package is disposed.
            var streamRetorno = new System.IO.MemoryStream();

            // Fetched once with null as the first and last arguments; the detail rows and all
            // three summary tables are derived from this one list, so they always agree with each
            // other.
            List<CHAMADO_DETALHE> lstChamadosDetalhado = RelChamadoDetalhado(null, dtInicio, dtFim, null);

            // The package writes into streamRetorno only when Save is called, which happens at the
            // end of this block before disposal.
            using (OfficeOpenXml.ExcelPackage xlPackage = new OfficeOpenXml.ExcelPackage(streamRetorno))
            {
                // Sheets are added in this order, so the detail tab comes first and the summary
                // tab second in the workbook.
                var worksheet = xlPackage.Workbook.Worksheets.Add("1º Atendimento");
                var worksheetResumo = xlPackage.Workbook.Worksheets.Add("Resumo");

                //inicio cabeçalho
                worksheet.Cells[1, 1].Value = "CONTROLE DE CHAMADOS - 1º ATENDIMENTO";
                worksheet.Cells[1, 1].Style.Font.Name = "Arial";
                worksheet.Cells[1, 1].Style.Font.Bold = true;
                worksheet.Cells[1, 1].Style.Font.Size = 16;
                // A1:P1 spans 16 columns, the same width as the 16 headers written in row 3, so
                // the merged title is centred over the whole table.
                worksheet.Cells["A1:P1"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                worksheet.Cells["A1:P1"].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                worksheet.Cells["A1:P1"].Merge = true;
                worksheet.Cells["A1:P1"].Style.Fill.BackgroundColor.SetColor(Color.White);
                worksheet.Cells["A1:P1"].Style.Font.Color.SetColor(Color.DarkBlue);

                // ToShortDateString follows the current culture, so the period text changes format
                // with the server's regional settings.
                worksheet.Cells[2, 1].Value = "Periodo da medição: " + dtInicio.ToShortDateString() + " até " + dtFim.ToShortDateString();
                worksheet.Cells["A2:P2"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                worksheet.Cells["A2:P2"].Merge = true;
                worksheet.Cells["A2:P2"].Style.Fill.BackgroundColor.SetColor(Color.White);
                worksheet.Cells["A2:P2"].Style.Font.Color.SetColor(Color.DarkBlue);
                //fim cabeçalho

                //inicio colunas
                worksheet.Cells["A3:P3"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                worksheet.Cells["A3:P3"].Style.Fill.BackgroundColor.SetColor(Color.DarkBlue);
                worksheet.Cells["A3:P3"].Style.Font.Color.SetColor(Color.White);

                // Row 3 holds the column titles; data rows start at row 4 because the loop counter
                // starts at 3 and is incremented before each write.
                worksheet.Cells[3, 1].Value = "Analista";
                worksheet.Cells[3, 2].Value = "Nº Chamado";
                worksheet.Cells[3, 3].Value = "Modelo";
                worksheet.Cells[3, 4].Value = "Serial";
                worksheet.Cells[3, 5].Value = "Cliente";
                worksheet.Cells[3, 6].Value = "Local";
                worksheet.Cells[3, 7].Value = "Tipo Chamado";
                worksheet.Cells[3, 8].Value = "Data Abertura";
                worksheet.Cells[3, 9].Value = "Data 1 atendimento";
                worksheet.Cells[3, 10].Value = "Ação";
                worksheet.Cells[3, 11].Value = "Equipamento Parado";
                worksheet.Cells[3, 12].Value = "Grupo";
                worksheet.Cells[3, 13].Value = "Valor Chamado";
                worksheet.Cells[3, 14].Value = "Valor Deslocamento";
                worksheet.Cells[3, 15].Value = "Valor Total";
                worksheet.Cells[3, 16].Value = "Ultima ação";
                //fim colunas

                //resumo inicio
                 //inicio cabeçalho
                worksheetResumo.Cells[1, 1].Value = "Resumo analitico";
                worksheetResumo.Cells[1, 1].Style.Font.Name = "Arial";
                worksheetResumo.Cells[1, 1].Style.Font.Bold = true;
                worksheetResumo.Cells[1, 1].Style.Font.Size = 16;
                // A:J covers the three summary tables: A–B, D–F and H–J, with columns C and G left
                // empty as separators.
                worksheetResumo.Cells["A1:J1"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                worksheetResumo.Cells["A1:J1"].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                worksheetResumo.Cells["A1:J1"].Merge = true;
                worksheetResumo.Cells["A1:J1"].Style.Fill.BackgroundColor.SetColor(Color.White);
                worksheetResumo.Cells["A1:J1"].Style.Font.Color.SetColor(Color.DarkBlue);

                worksheetResumo.Cells[2, 1].Value = "Periodo da medição: " + dtInicio.ToShortDateString() + " até " + dtFim.ToShortDateString();
                worksheetResumo.Cells["A2:J2"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                worksheetResumo.Cells["A2:J2"].Merge = true;
                worksheetResumo.Cells["A2:J2"].Style.Fill.BackgroundColor.SetColor(Color.White);
                worksheetResumo.Cells["A2:J2"].Style.Font.Color.SetColor(Color.DarkBlue);
                //fim cabeçalho

                worksheetResumo.Cells[3, 1].Value = "Chamados por tipo";
                worksheetResumo.Cells["A3:B3"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                worksheetResumo.Cells["A3:B3"].Merge = true;
                worksheetResumo.Cells["A3:B3"].Style.Fill.BackgroundColor.SetColor(Color.White);
                worksheetResumo.Cells["A3:B3"].Style.Font.Color.SetColor(Color.DarkBlue);

                // Row 4 holds the sub-headers of each summary table, and their data starts at row
                // 5.
                worksheetResumo.Cells[4, 1].Value = "Tipo";
                worksheetResumo.Cells[4, 2].Value = "Qtde";

                worksheetResumo.Cells[3, 4].Value = "Custo por Parceiro";
                worksheetResumo.Cells["D3:F3"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                worksheetResumo.Cells["D3:F3"].Merge = true;
                worksheetResumo.Cells["D3:F3"].Style.Fill.BackgroundColor.SetColor(Color.White);
                worksheetResumo.Cells["D3:F3"].Style.Font.Color.SetColor(Color.DarkBlue);
                
                worksheetResumo.Cells[4, 4].Value = "Parceiro";
                worksheetResumo.Cells[4, 5].Value = "Valor Total";
                worksheetResumo.Cells[4, 6].Value = "Qtde";

                worksheetResumo.Cells[3, 8].Value = "Custo por Cliente";
                worksheetResumo.Cells["H3:J3"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                worksheetResumo.Cells["H3:J3"].Merge = true;
                worksheetResumo.Cells["H3:J3"].Style.Fill.BackgroundColor.SetColor(Color.White);
                worksheetResumo.Cells["H3:J3"].Style.Font.Color.SetColor(Color.DarkBlue);

                worksheetResumo.Cells[4, 8].Value = "Cliente";
                worksheetResumo.Cells[4, 9].Value = "Valor Total";
                worksheetResumo.Cells[4, 10].Value = "Qtde";
                //resumo fim

                int i = 3;

                foreach (var chamado in lstChamadosDetalhado)
                {
                    i++;
                    worksheet.Cells[i, 1].Value = chamado.ANALISTA;
                    worksheet.Cells[i, 2].Value = chamado.CHAMADO_ID;
                    worksheet.Cells[i, 3].Value = chamado.EQUIPAMENTO_DESCRICAO; 
                    worksheet.Cells[i, 4].Value = chamado.INVENTARIO_SERIAL; 
                    worksheet.Cells[i, 5].Value = chamado.CLIENTE; 
                    worksheet.Cells[i, 6].Value = chamado.LOCAL_NOME;
                    worksheet.Cells[i, 7].Value = chamado.TIPO_CHAMADO;
                    // Date and time are joined into a string, so the cell holds text rather than
                    // an Excel date value, and sorting in Excel will be alphabetical.
                    worksheet.Cells[i, 8].Value = chamado.DATA_ABERTURA.ToShortDateString() + " " + chamado.DATA_ABERTURA.ToShortTimeString();
                    // A call with no first-attendance time gets an empty string instead of a date.
                    worksheet.Cells[i, 9].Value = chamado.DATA_1_ATENDIMENTO.HasValue ? chamado.DATA_1_ATENDIMENTO.Value.ToShortDateString() + " " + chamado.DATA_1_ATENDIMENTO.Value.ToShortTimeString() : "";
                    // One history lookup is made per call, so N rows mean N lookups. The same
                    // entry fills column 10 (description) and column 16 (observation); when it is
                    // null, both cells stay blank.
                    CHAMADO_HISTORICO txtUltAnalise = obterUltimoHistorico(chamado.CHAMADO_ID);
                    if (txtUltAnalise != null)
                        worksheet.Cells[i, 10].Value = txtUltAnalise.CHAMADO_HISTORICO_DESCRICAO;
                    worksheet.Cells[i, 11].Value = chamado.EQUIPAMENTO_PARADO;
                    worksheet.Cells[i, 12].Value = chamado.GRUPO_PARCEIRO;
                    // Unit, travel and total values are copied from the record as they are; column
                    // 15 is not computed from columns 13 and 14.
                    worksheet.Cells[i, 13].Value = chamado.CHAMADO_VALOR_UNITARIO; 
                    worksheet.Cells[i, 14].Value = chamado.CHAMADO_VALOR_DESLOCAMENTO; 
                    worksheet.Cells[i, 15].Value = chamado.CHAMADO_VALOR_TOTAL;
                    if (txtUltAnalise != null)
                        worksheet.Cells[i, 16].Value = txtUltAnalise.CHAMADO_HISTORICO_OBSERVACAO; 
                }

                //resumo Tipo chamado
                worksheetResumo.Cells["A4:B12"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                worksheetResumo.Cells["A4:B12"].Style.Fill.BackgroundColor.SetColor(Color.White);
                worksheetResumo.Cells["A4:B12"].Style.Border.Bottom.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                worksheetResumo.Cells["A4:B12"].Style.Border.Left.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                worksheetResumo.Cells["A4:B12"].Style.Border.Right.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                worksheetResumo.Cells["A4:B12"].Style.Border.Top.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;

                // Groups by the type text alone, so equal strings are counted together. With LINQ
                // to Objects, groups appear in the order their key is first met. For types A, B, A
                // this gives A=2 and B=1. _ID is a constant 1 and is not written to the sheet.
                List<V_GRAFICO> lResumoTipo = (from a in lstChamadosDetalhado
                                              group a by new
                                              {
                                                  a.TIPO_CHAMADO,
                                              } into b
                                              select new V_GRAFICO
                                              {
                                                  _ID = 1,
                                                  _CAMPO = b.Key.TIPO_CHAMADO,
                                                  _QUANTIDADE = b.Count()
                                              }).ToList();

                 // Reset so the type table starts at row 5, directly under its row-4 sub-header.
                 i = 4;
                foreach (var resumo in lResumoTipo)
                {
                    i++;
                    worksheetResumo.Cells[i, 1].Value = resumo._CAMPO;
                    worksheetResumo.Cells[i, 2].Value = resumo._QUANTIDADE; 
                }

                //resumo parceiro
                worksheetResumo.Cells["D4:F22"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                worksheetResumo.Cells["D4:F22"].Style.Fill.BackgroundColor.SetColor(Color.White);
                worksheetResumo.Cells["D4:F22"].Style.Border.Bottom.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                worksheetResumo.Cells["D4:F22"].Style.Border.Left.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                worksheetResumo.Cells["D4:F22"].Style.Border.Right.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                worksheetResumo.Cells["D4:F22"].Style.Border.Top.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;

                // Per partner, the totals are summed and the calls counted. For example, calls of
                // 100 and 50 for the same partner give _VALOR 150 and _QUANTIDADE 2.
                List<V_GRAFICO> lResumoParceiro = (from a in lstChamadosDetalhado
                                                 group a by new
                                                 {
                                                     a.GRUPO_PARCEIRO,
                                                  } into b
                                                 select new V_GRAFICO
                                                 {
                                                     _VALOR = b.Sum(p=> p.CHAMADO_VALOR_TOTAL),
                                                     _CAMPO = b.Key.GRUPO_PARCEIRO,
                                                     _QUANTIDADE = b.Count()
                                                 }).ToList();


                // Each summary table restarts at row 5 in its own columns, so the three tables are
                // independent side by side and can have different lengths.
                i = 4;
                foreach (var resumo in lResumoParceiro)
                {
                    i++;
                    worksheetResumo.Cells[i, 4].Value = resumo._CAMPO;
                    worksheetResumo.Cells[i, 5].Value = resumo._VALOR;
                    worksheetResumo.Cells[i, 6].Value = resumo._QUANTIDADE;
                }

                //resumo cliente
                List<V_GRAFICO> lResumoCliente = (from a in lstChamadosDetalhado
                                                   group a by new
                                                   {
                                                       a.CLIENTE,
                                                   } into b
                                                   select new V_GRAFICO
                                                   {
                                                       _VALOR = b.Sum(p => p.CHAMADO_VALOR_TOTAL),
                                                       _CAMPO = b.Key.CLIENTE,
                                                       _QUANTIDADE = b.Count()
                                                   }).ToList();

                // Styling is separate from the values, so applying it after the query instead of
                // before does not change the result.
                worksheetResumo.Cells["H4:J22"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                worksheetResumo.Cells["H4:J22"].Style.Fill.BackgroundColor.SetColor(Color.White);
                worksheetResumo.Cells["H4:J22"].Style.Border.Bottom.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                worksheetResumo.Cells["H4:J22"].Style.Border.Left.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                worksheetResumo.Cells["H4:J22"].Style.Border.Right.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                worksheetResumo.Cells["H4:J22"].Style.Border.Top.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;

                // The client rows go into columns H–J, starting at row 5 like the other two
                // tables.
                i = 4;
                foreach (var resumo in lResumoCliente)
                {
                    i++;
                    worksheetResumo.Cells[i, 8].Value = resumo._CAMPO;
                    worksheetResumo.Cells[i, 9].Value = resumo._VALOR;
                    worksheetResumo.Cells[i, 10].Value = resumo._QUANTIDADE;
                }


                //Ajuste das colunas 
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
                worksheet.Column(13).AutoFit();
                worksheet.Column(14).AutoFit();
                worksheet.Column(15).AutoFit();
                worksheet.Column(16).AutoFit();

                // All ten summary columns are fitted, including the empty separator columns 3 and
                // 7.
                worksheetResumo.Column(1).AutoFit();
                worksheetResumo.Column(2).AutoFit();
                worksheetResumo.Column(3).AutoFit();
                worksheetResumo.Column(4).AutoFit();
                worksheetResumo.Column(5).AutoFit();
                worksheetResumo.Column(6).AutoFit();
                worksheetResumo.Column(7).AutoFit();
                worksheetResumo.Column(8).AutoFit();
                worksheetResumo.Column(9).AutoFit();
                worksheetResumo.Column(10).AutoFit();

                // These set the document metadata stored in the file properties; they do not
                // affect the cells.
                xlPackage.Workbook.Properties.Title = "Resumo dos chamados.";
                xlPackage.Workbook.Properties.Author = "LORNEVIK-System";
                xlPackage.Workbook.Properties.Subject = "Planilha demonstrativa do resumo de chamados.";
                xlPackage.Workbook.Properties.Company = "LorsaVio";
                xlPackage.Workbook.Properties.HyperlinkBase = new Uri(@"http://www.dradanix.com.br/");
                xlPackage.Workbook.Properties.SetCustomPropertyValue("Checked by", "DradaNix");
                // This writes the whole workbook into streamRetorno. It must run inside the using
                // block; without it the returned stream would hold no workbook.
                xlPackage.Save();
            }

            // The caller owns the returned stream and is responsible for disposing it.
            return streamRetorno;

        }
    }
}
