/*
 * Builds a billing statement spreadsheet for one billing record and returns it as an in-memory
 * workbook. The method loads the current billing and the previous billing for the same project and
 * contract. It writes one worksheet row per printer in the billing, filtered by location when one
 * is given. Each row combines rental figures, start and end counter readings, and mono and color
 * print quantities and values. A final row carries the running totals, and then the workbook is
 * saved into the stream that is returned.
 */
using WELMERA;
using WELMERA.Faturamento;
using WELMERA.Impressora;
using WELMERA.Inventario;
using System;
using System.IO;
using System.Linq;
using OfficeOpenXml;

namespace VELDAFEN.Faturamento
{
    public partial class FaturamentoBL
    {
        /// <summary>
        /// Returns a stream holding the saved workbook; the stream is created here and left open,
        /// so the caller owns it after the package is disposed.
        /// </summary>
        public MemoryStream ExportarFaturamentoDOC1(string idClienteUp, int idFaturamento, int? idLocal)
        {
            MemoryStream fileStream = new MemoryStream();
            // The current billing is the source of the final counter readings and of the end date
            // used in column 12 and in the title.
            var fatu = obterFaturamento(idFaturamento);
            var id_pROJETO = fatu.PROJETO_ID;
            var fat = ObtemFaturamentoAnterior(id_pROJETO, fatu.CONTRATO_ID.Value, fatu.FATURAMENTO_ID);
            // The package is created over fileStream, so Save at the end writes the workbook bytes
            // into it.
            using (var stream = new ExcelPackage(fileStream))
            {
                var ws = stream.Workbook.Worksheets.Add("Consumo");
                ws.Cells[1, 1].Value = "Agrapamento";
                ws.Cells[1, 2].Value = "Local";
                ws.Cells[1, 3].Value = "Fila";
                ws.Cells[1, 4].Value = "Centro de Custo";
                ws.Cells[1, 5].Value = "Equipamento";
                ws.Cells[1, 6].Value = "Serial";
                ws.Cells[1, 7].Value = "Dias";
                ws.Cells[1, 8].Value = "Valor Mensal";
                ws.Cells[1, 9].Value = "Valor Aluguel";
                ws.Cells[1, 10].Value = "Data Inicio";
                ws.Cells[1, 11].Value = "Contador Inicial";
                ws.Cells[1, 12].Value = "Data Fim";
                ws.Cells[1, 13].Value = "Contador Final";
                ws.Cells[1, 14].Value = "Valor unit. A4 Mono";
                ws.Cells[1, 15].Value = "qtde A4 Mono";
                ws.Cells[1, 16].Value = "Valor A4 Mono";
                ws.Cells[1, 17].Value = "Valor unit. A4 Color";
                ws.Cells[1, 18].Value = "qtde A4 Color";
                ws.Cells[1, 19].Value = "Valor A4 Color";

                // These totals add up across every printer row and are written once, in the totals
                // row after the loop.
                long qtdeA4Mono = 0;
                long qtdeA4Color = 0;
                decimal valorA4Mono = 0;
                decimal valorA4Color = 0;
                decimal somaValorLocacao = 0;

                // Both lists use the same billing id and optional location, so detail lines and
                // printers come from the same filtered set.
                var faturamentoImpressaoList = new FaturamentoDAO().obterFaturamentoImpressao(idFaturamento, idLocal);
                var lstImpressoras = new FaturamentoDAO().obterImpressoraFaturamento(idFaturamento, idLocal);
                int idFila = 0;
                // Row 1 holds the headers, and j is incremented before each printer, so the first
                // printer lands on row 2.
                int j = 1;
                foreach (var imp in lstImpressoras)
                {
                    j++;
                    // Only the billing print lines of this printer; the rental and print columns
                    // below read from this subset.
                    var faturmentoImpressoraDetalhe = faturamentoImpressaoList.Where(i => i.IMPRESSORA_ID == imp.IMPRESSORA_ID).ToList();
                    ws.Cells[j, 1].Value = imp.FILA.LOCAL.AGRUPAMENTO.AGRUPAMENTO_DESCRICAO;
                    ws.Cells[j, 2].Value = imp.FILA.LOCAL.LOCAL_NOME;
                    ws.Cells[j, 3].Value = imp.FILA.FILA_NOME;
                    // A queue without a cost center gets an empty cell instead of a name.
                    ws.Cells[j, 4].Value = imp.FILA.CENTRO_CUSTO_CLIENTE_ID.HasValue ? imp.FILA.CENTRO_CUSTO_CLIENTE.CENTRO_CUSTO_CLIENTE_NOME : "";
                    ws.Cells[j, 5].Value = imp.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO;
                    ws.Cells[j, 6].Value = imp.INVENTARIO.INVENTARIO_SERIAL;

                    // Since idFila starts at 0, only printers with a queue get rental days, monthly
                    // value and rental value, and only those add to the rental total. Printers
                    // without a queue show "Troca de maquina" and contribute nothing to it.
                    if (idFila != imp.FILA_ID && imp.FILA_ID.HasValue)
                    {
                        // ElementAt(0) needs at least one detail line for this printer, and this
                        // block sits outside the try blocks, so an empty subset raises out of the
                        // whole method.
                        ws.Cells[j, 7].Value = faturmentoImpressoraDetalhe.ElementAt(0).FATURAMENTO_LOCACAO.FATURAMENTO_LOCACAO_DIAS;
                        // The monthly value is read from the first rental entry of the queue's
                        // equipment type.
                        ws.Cells[j, 8].Value = imp.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_LOCACAO.ElementAt(0).TIPO_EQUIPAMENTO_LOCACAO_VALOR_MENSAL;
                        // Adds the same value that goes into column 9, so the total in the last
                        // row equals the sum of the numeric column 9 cells.
                        somaValorLocacao = somaValorLocacao + faturmentoImpressoraDetalhe.ElementAt(0).FATURAMENTO_LOCACAO.FATURAMENTO_LOCACAO_VALOR;
                        ws.Cells[j, 9].Value = faturmentoImpressoraDetalhe.ElementAt(0).FATURAMENTO_LOCACAO.FATURAMENTO_LOCACAO_VALOR;
                        // idFila changes only here, so a queue repeats the else branch until a
                        // different queue appears. Example with queues 5, 5, 7: rows get rental,
                        // "Troca de maquina", rental. With 5, null, 5: rental, then "Troca de
                        // maquina" twice.
                        idFila = imp.FILA_ID.Value;
                    }
                    else
                    {

                        ws.Cells[j, 7].Value = "Troca de maquina";
                        ws.Cells[j, 8].Value = "";
                        ws.Cells[j, 9].Value = "";
                    }

                    // Final reading comes from the current billing's physical counter positions of
                    // counter type 1; it is null when none exists, which fails inside the try
                    // below.
                    var cotadorFinal = fatu.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == imp.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == 1).FirstOrDefault();
                    FATURAMENTO_COTADOR_FISICO_POSICAO cotadorInicial = null;
                    // With a previous billing, its counter type 1 reading for this printer becomes
                    // the start point.
                    if (fat != null)
                        cotadorInicial = fat.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == imp.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == 1).FirstOrDefault();
                    // First counter ever recorded for the printer, used as the start point when no
                    // earlier billing reading was found.
                    var bilhetageminicial = new ContadorDAO().obterPrimeiroContador(imp.IMPRESSORA_ID, 1);
                    // A failure in the counter block leaves its remaining cells unwritten, and the
                    // mono block still runs. A failure in the mono block blanks only columns 14 to
                    // 16. A missing final reading or a missing A4 mono line (FirstOrDefault
                    // returning null) each land in their own catch.
                    try
                    {
                        //VALORES
                        ws.Cells[j, 10].Value = (cotadorInicial == null ? bilhetageminicial.CONTADOR_FISICO_DATA : cotadorInicial.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM).ToString();
                        // Start quantity follows the same choice as the start date, so both cells
                        // come from one source.
                        ws.Cells[j, 11].Value = cotadorInicial != null ? cotadorInicial.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE : bilhetageminicial.CONTADOR_FISICO_QUANTIDADE;

                        // A reading dated before the day after the billing end date is shown as
                        // is; a later or null reading is replaced by the billing end date. With an
                        // end date at midnight of day D, a reading at D 18:00 is kept and one at
                        // D+1 08:00 shows D.
                        if (cotadorFinal.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM != null && cotadorFinal.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM < fatu.FATURAMENTO_DATA_FINAL.AddDays(1))
                            ws.Cells[j, 12].Value = cotadorFinal.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM.ToString();
                        else
                            ws.Cells[j, 12].Value = fatu.FATURAMENTO_DATA_FINAL.ToString();

                        // End quantity is always the reading's own quantity, even when column 12
                        // shows the billing end date.
                        ws.Cells[j, 13].Value = cotadorFinal.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE;
                    }
                    catch
                    {
                    }
                    try
                    {

                        // The line with paper size 1 and print type 1 feeds the mono columns. The
                        // total is updated first, so a missing line throws before any total
                        // changes.
                        qtdeA4Mono = qtdeA4Mono + faturmentoImpressoraDetalhe.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1
                                                                                       && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE;
                        ws.Cells[j, 14].Value = faturmentoImpressoraDetalhe.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1
                                                                                      && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                        ws.Cells[j, 15].Value = faturmentoImpressoraDetalhe.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1
                                                                                      && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE;

                        // Value is quantity times unit price; for example 1500 prints at 0.05 add
                        // 75.00 to the mono total.
                        valorA4Mono = valorA4Mono + (faturmentoImpressoraDetalhe.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1
                                                                                        && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE *
                                                                                          faturmentoImpressoraDetalhe.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1
                                                                                       && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO);

                        // The row value uses the same product as the total, so column 16 cells add
                        // up to the mono value in the totals row.
                        ws.Cells[j, 16].Value = faturmentoImpressoraDetalhe.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1
                                                                                      && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE *
                                                                                        faturmentoImpressoraDetalhe.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1
                                                                                       && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                    }
                    catch
                    {
                        // Clears the mono cells so a partly written row shows blanks in columns 14
                        // to 16.
                        ws.Cells[j, 14].Value = "";
                        ws.Cells[j, 15].Value = "";
                        ws.Cells[j, 16].Value = "";
                    }
                    try
                    {
                        // Print type 3 with paper size 1 feeds the color columns. Both totals are
                        // updated before the cells, and a missing line throws at this first
                        // statement, leaving the totals untouched.
                        qtdeA4Color = qtdeA4Color + faturmentoImpressoraDetalhe.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1
                                                                                   && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE;
                        valorA4Color = valorA4Color + (faturmentoImpressoraDetalhe.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1
                                                                                    && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE *
                                                                                     faturmentoImpressoraDetalhe.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1
                                                                                   && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO);
                        ws.Cells[j, 17].Value = faturmentoImpressoraDetalhe.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1
                                                                                  && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                        ws.Cells[j, 18].Value = faturmentoImpressoraDetalhe.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1
                                                                                  && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE;
                        ws.Cells[j, 19].Value = faturmentoImpressoraDetalhe.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1
                                                                                   && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE *
                                                                                   faturmentoImpressoraDetalhe.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1
                                                                                  && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                    }
                    catch (Exception)
                    {
                        // Blanks the color cells of this row only; other rows and the totals are
                        // not affected.
                        ws.Cells[j, 17].Value = "";
                        ws.Cells[j, 18].Value = "";
                        ws.Cells[j, 19].Value = "";
                    }
                }
                // Totals go one row below the last printer; with no printers, j becomes 2 and the
                // totals row holds zeros.
                j++;
                ws.Cells[j, 8].Value = "Valor locação:";
                ws.Cells[j, 9].Value = somaValorLocacao;
                ws.Cells[j, 14].Value = "Valor Mono:";
                ws.Cells[j, 15].Value = qtdeA4Mono;
                ws.Cells[j, 16].Value = valorA4Mono;
                ws.Cells[j, 17].Value = "Valor Color:";
                ws.Cells[j, 18].Value = qtdeA4Color;
                ws.Cells[j, 19].Value = valorA4Color;
                // Widths are fitted after every value is written, so the totals row is included in
                // the fit.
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
                ws.Column(15).AutoFit();
                ws.Column(16).AutoFit();
                ws.Column(17).AutoFit();
                ws.Column(18).AutoFit();
                ws.Column(19).AutoFit();

                // Title ends with the month number of the billing end date, for example month 3
                // gives "Relatorio_final_3".
                stream.Workbook.Properties.Title = "Relatorio_final_" + fatu.FATURAMENTO_DATA_FINAL.Month.ToString();
                stream.Workbook.Properties.Author = "LORNEVIK-System";
                stream.Workbook.Properties.Subject = "Planilha demonstrativa de faturamento.";
                stream.Workbook.Properties.Company = "Contoso";
                stream.Workbook.Properties.HyperlinkBase = new Uri("http://www.contoso.example/");
                stream.Workbook.Properties.SetCustomPropertyValue("Checked by", "Contoso");
                // Writes the package into fileStream inside the using block, before the package is
                // disposed; without it the returned stream stays empty.
                stream.Save();
            }
            return fileStream;
        }
    }
}
