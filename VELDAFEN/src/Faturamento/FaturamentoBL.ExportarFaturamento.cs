/*
 * Builds a one-sheet Excel billing statement for a single billing record with EPPlus and returns
 * it as an in-memory stream. ExportarFaturamento loads the current billing and the previous one
 * for the same project and contract, then fetches the billing lines and the printers under the
 * same location and user filters. The billing lines decide which optional five-column blocks the
 * header gets. Each printer then becomes one row, filled block by block while a moving column
 * cursor, nColuna, keeps every block under its header. Per-row and running totals feed a summary
 * row, an optional adjusted row and the workbook metadata before the package is saved.
 */
using System;
using System.IO;
using System.Linq;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using WELMERA;
using WELMERA.Faturamento;
using WELMERA.Impressora;
using System.Collections.Generic;
namespace VELDAFEN.Faturamento {
   public partial class FaturamentoBL {
       /// <summary>
       /// Returns msStream after the package has saved into it. idLocal and idUsuario only narrow
       /// the two DAO queries. bGeral switches columns 15 and 16 between general and mono counters.
       /// idClienteUp only selects the adjusted row at the end. Failures inside the per-block
       /// try/catch sections blank cells rather than abort, but errors in the unguarded lookups
       /// (billing record, contract id, row navigation, rental line) propagate out of this method.
       /// </summary>
       public MemoryStream ExportarFaturamento(string idClienteUp, int idFaturamento, int? idLocal, bool bGeral, int? idUsuario) {
           MemoryStream msStream = new MemoryStream();
           // fatAtual supplies the project, contract, period dates and the current counter
           // readings. Neither the record nor CONTRATO_ID is checked, so a null there throws on
           // the next lines rather than producing a sheet.
           FATURAMENTO fatAtual = obterFaturamento(idFaturamento);
           int idProjeto = fatAtual.PROJETO_ID;
           // fatAnterior may be null, and each place it is read checks for that. When it is null,
           // every initial counter falls back to the printer's first recorded counter from
           // ContadorDAO.
           FATURAMENTO fatAnterior = ObtemFaturamentoAnterior(idProjeto, fatAtual.CONTRATO_ID.Value, fatAtual.FATURAMENTO_ID);

           // Sheet-wide accumulators for the summary row. The int ones sum page quantities per
           // block and the decimal ones sum amounts per block, across all printer rows. valorTotal
           // adds up each row's final cell.
           int valorImp = 0;
           int valorImpGranot = 0;
           int valorImpA3 = 0;
           int valorImpGranotA3 = 0;
           int valorImpDig = 0;
           decimal valorTotalImp = 0;
           decimal valorTotalImpGranot = 0;
           decimal valorTotalImpA3 = 0;
           decimal valorTotalImpGranotA3 = 0;
           decimal valorTotalImpDig = 0;
           decimal valorTotal = 0;
           // Presence flags, set below from all billing lines. Each one adds a five-column block
           // to the header and to every row, even rows whose printer has no line of that kind;
           // there the lookup fails and the block is blanked by its catch.
           bool possuiGranot = false;
           bool possuiA3 = false;
           bool possuiGranotA3 = false;
           bool possuiDigitaliz = false;

           // lstFatImp holds every billing line of the invoice under the filters. It drives the
           // presence flags and is later sliced per printer, while lstImp decides which rows exist
           // and in what order.
           List<FATURAMENTO_IMPRESSAO> lstFatImp = new FaturamentoDAO().obterFaturamentoImpressao(idFaturamento, idLocal, idUsuario);

           List<IMPRESSORA> lstImp = new FaturamentoDAO().obterImpressoraFaturamento(idFaturamento, idLocal, idUsuario);
           // Lines with type id 3, on any paper, turn on the block headed Contador Color. These
           // Where/Count pairs are only used as greater-than-zero tests.
           int nMaqGranot = lstFatImp.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).ToList().Count();
           if (nMaqGranot > 0) possuiGranot = true;

           // Paper id 2 with type id 1 turns on the block headed A3 Mono.
           int nMaqA3 = lstFatImp.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).Count();
           if (nMaqA3 > 0) possuiA3 = true;

           // Paper id 2 with type id 3 turns on the block headed A3 Color.
           int nMaqA3Granot = lstFatImp.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).Count();
           if (nMaqA3Granot > 0) possuiGranotA3 = true;

           // Type id 5, on any paper, turns on the block headed Digita.
           int nMaqDig = lstFatImp.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 5).Count();
           if (nMaqDig > 0) possuiDigitaliz = true;

           // somaProducao and valorProducao are reset for each row, while valorLocacao accumulates
           // the rental of the rows that carry rental. nColuna is the shared column cursor: 20 is
           // the first column after the fixed A4 Mono columns 17-19.
           int somaProducao = 0;
           decimal valorLocacao = 0;
           decimal valorProducao = 0;
           int nColuna = 20;

           // The package is built over msStream, so Save at the end writes the xlsx bytes into it.
           // The only sheet is named Dados.
           using (ExcelPackage excelPackage = new ExcelPackage(msStream)) {
               ExcelWorksheet worksheet = excelPackage.Workbook.Worksheets.Add("Dados");

               // Row 2 holds the project name merged across A..AJ (columns 1-36) with a grey fill.
               // In EPPlus the fill pattern must be Solid before BackgroundColor can be set.
               worksheet.Cells["A2:AJ2"].Value = fatAtual.PROJETO.PROJETO_NOME.ToString();
               worksheet.Cells["A2:AJ2"].Style.Fill.PatternType = ExcelFillStyle.Solid;
               worksheet.Cells["A2:AJ2"].Merge = true;
               worksheet.Cells["A2:AJ2"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
               worksheet.Cells["A2:AJ2"].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightGray);

               // Contract number and measurement period each sit merged in A..D of rows 3 and 4.
               worksheet.Cells["A3:D3"].Merge = true;
               worksheet.Cells["A3:D3"].Value = "Numero do contrato " + fatAtual.CONTRATO.CONTRATO_NUMERO;
               worksheet.Cells["A3:D3"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

               worksheet.Cells["A4:D4"].Merge = true;
               // ToShortDateString follows the current thread culture, so the period text depends
               // on the server's culture settings.
               worksheet.Cells["A4:D4"].Value = "Periodo da medição: " + fatAtual.FATURAMENTO_DATA_INICIAL.ToShortDateString() + " até " + fatAtual.FATURAMENTO_DATA_FINAL.ToShortDateString();
               worksheet.Cells["A4:D4"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

               // Header row 5. Column 1 has no header because the data rows put a running sequence
               // number there.
               worksheet.Cells[5, 2].Value = "Agrupamento";
               worksheet.Cells[5, 3].Value = "Local";
               worksheet.Cells[5, 4].Value = "idFila";
               worksheet.Cells[5, 5].Value = "Fila";
               worksheet.Cells[5, 6].Value = "Centro de Custo";
               worksheet.Cells[5, 7].Value = "Tipo";
               worksheet.Cells[5, 8].Value = "Equipamento";
               worksheet.Cells[5, 9].Value = "Serial";
               worksheet.Cells[5, 10].Value = "Dias";
               worksheet.Cells[5, 11].Value = "Valor Mensal";
               worksheet.Cells[5, 12].Value = "Valor Aluguel";
               worksheet.Cells[5, 13].Value = "Data Inicio";
               worksheet.Cells[5, 14].Value = "Data Fim";
               // bGeral only changes these two labels here. The matching values are rewritten
               // after the blocks when bGeral is false.
               if (bGeral) {
                   worksheet.Cells[5, 15].Value = "Contador Geral Inicial";
                   worksheet.Cells[5, 16].Value = "Contador Geral Final";
               } else {
                   worksheet.Cells[5, 15].Value = "Contador Mono Inicial";
                   worksheet.Cells[5, 16].Value = "Contador Mono Final";
               }
               // The fixed mono columns are ordered quantity, unit value, amount. The optional
               // blocks below put unit value before quantity instead.
               worksheet.Cells[5, 17].Value = "qtde A4 Mono";
               worksheet.Cells[5, 18].Value = "Valor unit. A4 Mono";
               worksheet.Cells[5, 19].Value = "Valor A4 Mono";
               // Each optional block takes five columns in a fixed order: initial counter, final
               // counter, unit value, quantity, amount. The header order is Color, A3 Mono, A3
               // Color, Digita, and each data row must write its blocks into these same positions.
               if (possuiGranot) {
                   worksheet.Cells[5, nColuna].Value = "Contador Color Inicial"; nColuna++;
                   worksheet.Cells[5, nColuna].Value = "Contador Color Final"; nColuna++;
                   worksheet.Cells[5, nColuna].Value = "Valor unit. A4 Color"; nColuna++;
                   worksheet.Cells[5, nColuna].Value = "qtde A4 Color"; nColuna++;
                   worksheet.Cells[5, nColuna].Value = "Valor A4 Color"; nColuna++;
               }
               if (possuiA3) {
                   worksheet.Cells[5, nColuna].Value = "Contador A3 Mono Inicial"; nColuna++;
                   worksheet.Cells[5, nColuna].Value = "Contador A3 Mono Final"; nColuna++;
                   worksheet.Cells[5, nColuna].Value = "Valor unit. A3"; nColuna++;
                   worksheet.Cells[5, nColuna].Value = "qtde A3"; nColuna++;
                   worksheet.Cells[5, nColuna].Value = "Valor A3"; nColuna++;
               }
               if (possuiGranotA3) {
                   worksheet.Cells[5, nColuna].Value = "Contador A3 Color Inicial"; nColuna++;
                   worksheet.Cells[5, nColuna].Value = "Contador A3 Color Final"; nColuna++;
                   worksheet.Cells[5, nColuna].Value = "Valor unit. A3 Color"; nColuna++;
                   worksheet.Cells[5, nColuna].Value = "qtde A3 Color"; nColuna++;
                   worksheet.Cells[5, nColuna].Value = "Valor A3 Color"; nColuna++;
               }
               if (possuiDigitaliz) {
                   worksheet.Cells[5, nColuna].Value = "Contador Digita Inicial"; nColuna++;
                   worksheet.Cells[5, nColuna].Value = "Contador Digita Final"; nColuna++;
                   worksheet.Cells[5, nColuna].Value = "Valor unit. Digita"; nColuna++;
                   worksheet.Cells[5, nColuna].Value = "qtde Digita"; nColuna++;
                   worksheet.Cells[5, nColuna].Value = "Valor Digita"; nColuna++;
               }
               // Three closing columns follow whatever blocks were added. With no optional block
               // they land at 20-22; with all four (20 extra columns) they land at 40-42, the last
               // column the autofit loop reaches.
               worksheet.Cells[5, nColuna].Value = "soma Produção"; nColuna++;
               worksheet.Cells[5, nColuna].Value = "Valor impressões"; nColuna++;
               worksheet.Cells[5, nColuna].Value = "Valor total (Impressão + Locação)"; nColuna++;

               // idFilaAtual remembers the queue of the last row that was charged rental, so
               // consecutive printers on the same queue get rental only on the first of them. 0
               // means no row has been charged yet.
               int idFilaAtual = 0;
               // Data rows start at row 6, so nLinha - 5 gives 1, 2, 3… in column 1.
               int nLinha = 6;
               foreach (IMPRESSORA impressora in lstImp) {
                   // Each row restarts the cursor at column 20 and clears the per-row quantities
                   // and totals used by the bGeral adjustment and the closing columns.
                   nColuna = 20;
                   int nImp = 0;
                   int nImpA3 = 0;
                   int nImpGranotA3 = 0;
                   int nImpGranot = 0;
                   somaProducao = 0;
                   valorProducao = 0;
                   worksheet.Cells[nLinha, 1].Value = nLinha - 5;
                   // lstFatImpAuto is this printer's subset of the billing lines. Every per-block
                   // lookup below searches it by paper id and type id.
                   List<FATURAMENTO_IMPRESSAO> lstFatImpAuto = lstFatImp.Where(i => i.IMPRESSORA_ID == impressora.IMPRESSORA_ID).ToList();
                   // The FILA and INVENTARIO navigation chains are read outside any try. A printer
                   // with no queue or inventory record therefore ends the export with an
                   // exception.
                   worksheet.Cells[nLinha, 2].Value = impressora.FILA.LOCAL.AGRUPAMENTO.AGRUPAMENTO_DESCRICAO;
                   worksheet.Cells[nLinha, 3].Value = impressora.FILA.LOCAL.LOCAL_NOME;
                   worksheet.Cells[nLinha, 4].Value = impressora.FILA.FILA_ID;
                   worksheet.Cells[nLinha, 5].Value = impressora.FILA.FILA_NOME;
                   // When the queue has no cost center, the cell gets a single space rather than
                   // null.
                   worksheet.Cells[nLinha, 6].Value = impressora.FILA.CENTRO_CUSTO_CLIENTE_ID != null ? impressora.FILA.CENTRO_CUSTO_CLIENTE.CENTRO_CUSTO_CLIENTE_NOME : " ";
                   worksheet.Cells[nLinha, 7].Value = impressora.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_NOME;
                   worksheet.Cells[nLinha, 8].Value = impressora.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO;
                   worksheet.Cells[nLinha, 9].Value = impressora.INVENTARIO.INVENTARIO_SERIAL;

                   // Rental columns 10-12 are filled only for the first printer of a run sharing a
                   // queue. Later printers of that run, and any printer with no queue, get "Troca
                   // de maquina" in column 11 instead and add nothing to valorLocacao.
                   // ElementAt(0) throws when the printer has no billing lines.
                   if (idFilaAtual != impressora.FILA_ID && impressora.FILA_ID != null) {
                       worksheet.Cells[nLinha, 10].Value = lstFatImpAuto.ElementAt(0).FATURAMENTO_LOCACAO.FATURAMENTO_LOCACAO_DIAS;
                       // The monthly value comes from the first TIPO_EQUIPAMENTO_LOCACAO entry of
                       // the queue's equipment type; any further entries are ignored.
                       worksheet.Cells[nLinha, 11].Value = impressora.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_LOCACAO.ElementAt(0).TIPO_EQUIPAMENTO_LOCACAO_VALOR_MENSAL;
                       worksheet.Cells[nLinha, 12].Value = lstFatImpAuto.ElementAt(0).FATURAMENTO_LOCACAO.FATURAMENTO_LOCACAO_VALOR;
                       // Added under the same condition as the row total's rental part below, so
                       // valorLocacao matches the column 12 values of the charged rows.
                       valorLocacao += lstFatImpAuto.ElementAt(0).FATURAMENTO_LOCACAO.FATURAMENTO_LOCACAO_VALOR;
                   } else {
                       worksheet.Cells[nLinha, 11].Value = "Troca de maquina";
                   }

                   // Readings for counter type 1: the final one comes from the current billing
                   // and, when a previous billing exists, the initial one from that billing.
                   // Either may be null.
                   FATURAMENTO_COTADOR_FISICO_POSICAO contadorMonoFinal = fatAtual.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == 1).FirstOrDefault();
                   FATURAMENTO_COTADOR_FISICO_POSICAO contadorMonoInicial = null;
                   if (fatAnterior != null)
                       contadorMonoInicial = fatAnterior.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == 1).FirstOrDefault();

                   // This is fetched for every printer but only used as the fallback initial
                   // reading when no previous reading exists.
                   CONTADOR_FISICO firstContadorMono = new ContadorDAO().obterPrimeiroContador(impressora.IMPRESSORA_ID, 1);

                   //Preenchendo os contadores
                   try {
                       // For contract id 56, columns 13 and 14 come straight from the billing
                       // period instead of from reading dates.
                       if (fatAtual.CONTRATO_ID == 56) {
                           worksheet.Cells[nLinha, 13].Value = fatAtual.FATURAMENTO_DATA_INICIAL.ToString();
                       } else {
                           // Otherwise the start date is the previous reading's date, else the
                           // first counter's date. If both readings are null this throws, and the
                           // catch leaves the remaining counter cells of this row unset.
                           worksheet.Cells[nLinha, 13].Value = (contadorMonoInicial != null) ? contadorMonoInicial.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM.ToString() : firstContadorMono.CONTADOR_FISICO_DATA.ToString();
                       }
                       // Column 15 takes the initial counter from the same source as the start
                       // date. When bGeral is false it is overwritten after the blocks.
                       worksheet.Cells[nLinha, 15].Value = (contadorMonoInicial != null) ? contadorMonoInicial.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE : firstContadorMono.CONTADOR_FISICO_QUANTIDADE;

                       if (fatAtual.CONTRATO_ID == 56) {
                           worksheet.Cells[nLinha, 14].Value = fatAtual.FATURAMENTO_DATA_FINAL.ToString();
                       } else {
                           // The reading date becomes the end date only when it falls before the
                           // day after the period end; for a period end at midnight, that accepts
                           // any time on the last day. Later or null dates fall back to the period
                           // end. A null contadorMonoFinal throws before column 16 is written.
                           if (contadorMonoFinal.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM != null && contadorMonoFinal.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM < fatAtual.FATURAMENTO_DATA_FINAL.AddDays(1)) {
                               worksheet.Cells[nLinha, 14].Value = contadorMonoFinal.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM.ToString();

                           } else {
                               worksheet.Cells[nLinha, 14].Value = fatAtual.FATURAMENTO_DATA_FINAL.ToString();
                           }
                       }
                       worksheet.Cells[nLinha, 16].Value = contadorMonoFinal.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE;
                   } catch {
                   }
                   try {

                       // The A4 Mono line is paper id 1 with type id 1. If the printer has none,
                       // FirstOrDefault returns null and the property access throws. The catch
                       // then blanks columns 17-19 before anything is added to the totals.
                       worksheet.Cells[nLinha, 18].Value = lstFatImpAuto.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                       worksheet.Cells[nLinha, 17].Value = lstFatImpAuto.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE;
                       // nImp keeps this printer's mono quantity for the bGeral adjustment. The
                       // same value is added to the sheet-wide valorImp and to the row's
                       // somaProducao.
                       nImp = Convert.ToInt32(worksheet.Cells[nLinha, 17].Value);

                       valorImp += Convert.ToInt32(worksheet.Cells[nLinha, 17].Value);
                       somaProducao += Convert.ToInt32(worksheet.Cells[nLinha, 17].Value);
                       // Amount is quantity × unit value; for example, 1,200 pages at 0.05 give
                       // 60.00. The amount is read back from the cell into both the sheet total
                       // and the row's valorProducao.
                       worksheet.Cells[nLinha, 19].Value = lstFatImpAuto.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * lstFatImpAuto.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                       valorTotalImp += Convert.ToDecimal(worksheet.Cells[nLinha, 19].Value);
                       valorProducao += Convert.ToDecimal(worksheet.Cells[nLinha, 19].Value);
                   } catch {
                       worksheet.Cells[nLinha, 17].Value = "";

                       worksheet.Cells[nLinha, 18].Value = "";

                       worksheet.Cells[nLinha, 19].Value = "";
                   }

                   // The Color block uses counter type 3 and the line with paper id 1 and type id
                   // 3, starting at column 20. The inner catch repeats the same steps with null
                   // checks on the first-counter fallback, continuing from whatever column the
                   // cursor had reached. If that also throws, the outer catch resets the cursor to
                   // 20 and blanks columns 20-24, leaving it at 25.
                   if (possuiGranot) {
                       try {
                           try {
                               contadorMonoFinal = fatAtual.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == 3).FirstOrDefault();
                               if (fatAnterior != null) {
                                   // contadorMonoInicial and contadorMonoFinal are reused for
                                   // every counter type, so each block overwrites what the
                                   // previous block read.
                                   contadorMonoInicial = fatAnterior.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == 3).FirstOrDefault();
                                   if (contadorMonoInicial != null)
                                       worksheet.Cells[nLinha, nColuna].Value = contadorMonoInicial.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE;
                                   else {
                                       CONTADOR_FISICO contadorInicialP = new ContadorDAO().obterPrimeiroContador(impressora.IMPRESSORA_ID, 3);
                                       worksheet.Cells[nLinha, nColuna].Value = contadorInicialP.CONTADOR_FISICO_QUANTIDADE;
                                   }
                               } else {
                                   CONTADOR_FISICO contadorInicialP = new ContadorDAO().obterPrimeiroContador(impressora.IMPRESSORA_ID, 3);
                                   worksheet.Cells[nLinha, nColuna].Value = contadorInicialP.CONTADOR_FISICO_QUANTIDADE;
                               }
                               nColuna++;
                               // With no current reading, the final counter repeats the initial
                               // one, so the block shows no progress instead of an empty cell.
                               if (contadorMonoFinal == null) worksheet.Cells[nLinha, nColuna].Value = worksheet.Cells[nLinha, nColuna - 1].Value;
                               else worksheet.Cells[nLinha, nColuna].Value = contadorMonoFinal.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE;
                               nColuna++;
                               worksheet.Cells[nLinha, nColuna].Value = lstFatImpAuto.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                               nColuna++;
                               worksheet.Cells[nLinha, nColuna].Value = lstFatImpAuto.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE;
                               // With the cursor on the quantity column, nColuna - 3 is this
                               // block's initial counter cell, not the quantity. The bGeral
                               // adjustment subtracts this value from the general initial counter.
                               nImpGranot = Convert.ToInt32(worksheet.Cells[nLinha, nColuna - 3].Value);
                               // The quantity feeds the sheet-wide Color quantity and the row's
                               // production count. The amount two steps later feeds
                               // valorTotalImpGranot and valorProducao.
                               valorImpGranot += Convert.ToInt32(worksheet.Cells[nLinha, nColuna].Value);
                               somaProducao += Convert.ToInt32(worksheet.Cells[nLinha, nColuna].Value);
                               nColuna++;
                               worksheet.Cells[nLinha, nColuna].Value = lstFatImpAuto.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * lstFatImpAuto.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                               valorTotalImpGranot += Convert.ToDecimal(worksheet.Cells[nLinha, nColuna].Value);
                               valorProducao += Convert.ToDecimal(worksheet.Cells[nLinha, nColuna].Value);
                               nColuna++;
                           } catch {
                               contadorMonoFinal = fatAtual.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == 3).FirstOrDefault();
                               if (fatAnterior != null) {
                                   contadorMonoInicial = fatAnterior.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == 3).FirstOrDefault();
                                   if (contadorMonoInicial != null)
                                       worksheet.Cells[nLinha, nColuna].Value = contadorMonoInicial.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE;
                                   else {
                                       CONTADOR_FISICO contadorInicialP = new ContadorDAO().obterPrimeiroContador(impressora.IMPRESSORA_ID, 3);
                                       // In this retry a missing first counter leaves the cell
                                       // null instead of throwing.
                                       worksheet.Cells[nLinha, nColuna].Value = contadorInicialP != null ? (object)contadorInicialP.CONTADOR_FISICO_QUANTIDADE : null;
                                   }
                               } else {
                                   CONTADOR_FISICO contadorInicialP = new ContadorDAO().obterPrimeiroContador(impressora.IMPRESSORA_ID, 3);
                                   worksheet.Cells[nLinha, nColuna].Value = contadorInicialP != null ? (object)contadorInicialP.CONTADOR_FISICO_QUANTIDADE : null;
                               }
                               nColuna++;
                               if (contadorMonoFinal == null) worksheet.Cells[nLinha, nColuna].Value = worksheet.Cells[nLinha, nColuna - 1].Value;
                               else worksheet.Cells[nLinha, nColuna].Value = contadorMonoFinal.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE;
                               nColuna++;
                               worksheet.Cells[nLinha, nColuna].Value = lstFatImpAuto.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                               nColuna++;
                               worksheet.Cells[nLinha, nColuna].Value = lstFatImpAuto.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE;
                               nImpGranot = Convert.ToInt32(worksheet.Cells[nLinha, nColuna - 3].Value);
                               valorImpGranot += Convert.ToInt32(worksheet.Cells[nLinha, nColuna].Value);
                               somaProducao += Convert.ToInt32(worksheet.Cells[nLinha, nColuna].Value);
                               nColuna++;
                               worksheet.Cells[nLinha, nColuna].Value = lstFatImpAuto.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * lstFatImpAuto.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                               valorTotalImpGranot += Convert.ToDecimal(worksheet.Cells[nLinha, nColuna].Value);
                               valorProducao += Convert.ToDecimal(worksheet.Cells[nLinha, nColuna].Value);
                               nColuna++;
                           }
                       } catch {
                           nColuna = 20;
                           worksheet.Cells[nLinha, nColuna].Value = "";
                           nColuna++;
                           worksheet.Cells[nLinha, nColuna].Value = "";
                           nColuna++;
                           worksheet.Cells[nLinha, nColuna].Value = "";
                           nColuna++;
                           worksheet.Cells[nLinha, nColuna].Value = "";
                           nColuna++;
                           worksheet.Cells[nLinha, nColuna].Value = "";
                           nColuna++;
                       }
                   }
                   // The A3 Color header comes after A3 Mono, so the cursor first skips A3 Mono's
                   // five columns. This block is written there, and the A3 Mono block later steps
                   // back 10 columns to fill the gap. With the Color block present: the cursor
                   // goes 25 → 30, this block fills 30-34, and the cursor ends at 35. temporario
                   // keeps the block start for the catch.
                   if (possuiGranotA3) {
                       nColuna += 5;
                       int temporario = nColuna;
                       try {
                           contadorMonoFinal = fatAtual.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == 5).FirstOrDefault();
                           if (fatAnterior != null) {
                               contadorMonoInicial = fatAnterior.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == 5).FirstOrDefault();
                               if (contadorMonoInicial != null)
                                   worksheet.Cells[nLinha, nColuna].Value = contadorMonoInicial.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE;
                               else {
                                   CONTADOR_FISICO contadorInicialP = new ContadorDAO().obterPrimeiroContador(impressora.IMPRESSORA_ID, 5);
                                   worksheet.Cells[nLinha, nColuna].Value = contadorInicialP.CONTADOR_FISICO_QUANTIDADE;
                               }
                           } else {
                               CONTADOR_FISICO contadorInicialP = new ContadorDAO().obterPrimeiroContador(impressora.IMPRESSORA_ID, 5);
                               worksheet.Cells[nLinha, nColuna].Value = contadorInicialP.CONTADOR_FISICO_QUANTIDADE;
                           }
                           nColuna++;
                           // The final counter type 5 reading is not null-checked. If it is
                           // missing, this throws and the catch blanks the block.
                           worksheet.Cells[nLinha, nColuna].Value = contadorMonoFinal.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE;
                           nColuna++;
                           worksheet.Cells[nLinha, nColuna].Value = lstFatImpAuto.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                           nColuna++;
                           worksheet.Cells[nLinha, nColuna].Value = lstFatImpAuto.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE;
                           nColuna++;
                           // After the quantity, the cursor sits on the amount column, so nColuna
                           // - 4 is this block's initial counter and nColuna - 1 its quantity.
                           // nImpGranotA3 takes the initial counter for the bGeral adjustment.
                           nImpGranotA3 = Convert.ToInt32(worksheet.Cells[nLinha, nColuna - 4].Value);
                           valorImpGranotA3 += Convert.ToInt32(worksheet.Cells[nLinha, nColuna - 1].Value);
                           somaProducao += Convert.ToInt32(worksheet.Cells[nLinha, nColuna - 1].Value);
                           worksheet.Cells[nLinha, nColuna].Value = lstFatImpAuto.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * lstFatImpAuto.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                           decimal valorTemporario = Convert.ToDecimal(worksheet.Cells[nLinha, nColuna].Value);
                           valorTotalImpGranotA3 += valorTemporario;
                           nColuna++;
                           valorProducao += valorTemporario;
                       } catch {
                           // Whichever step failed, the catch puts the cursor right after the
                           // block (start + 5) and blanks the five cells from the saved start.
                           nColuna = temporario + 5;
                           worksheet.Cells[nLinha, temporario].Value = "";
                           temporario++;
                           worksheet.Cells[nLinha, temporario].Value = "";
                           temporario++;
                           worksheet.Cells[nLinha, temporario].Value = "";
                           temporario++;
                           worksheet.Cells[nLinha, temporario].Value = "";
                           temporario++;
                           worksheet.Cells[nLinha, temporario].Value = "";
                           temporario++;
                       }
                   }
                   // The A3 Mono block uses counter type 4 and the line with paper id 2 and type
                   // id 1. When A3 Color was just written, the cursor is 10 past this block's
                   // start; temporarioGA3 records that start for the catch.
                   if (possuiA3) {
                       int temporarioGA3 = 0;
                       try {
                           int gC5 = 0;
                           int gD5 = 0;
                           if (possuiGranotA3) {
                               temporarioGA3 = nColuna - 10;
                               // gC5 and gD5 take the A3 Color final (nColuna - 4) and initial
                               // (nColuna - 5) counters. They are set only when the final is a
                               // non-empty positive number, so they stay 0 when that block was
                               // blanked.
                               if (!String.IsNullOrEmpty(worksheet.Cells[nLinha, nColuna - 4].Value.ToString()) && Convert.ToInt32(worksheet.Cells[nLinha, nColuna - 4].Value) > 0) {
                                   gC5 = Convert.ToInt32(worksheet.Cells[nLinha, nColuna - 4].Value);
                                   gD5 = Convert.ToInt32(worksheet.Cells[nLinha, nColuna - 5].Value);
                               }
                               // Step back to this block's start, for example 35 → 25.
                               nColuna -= 10;
                           } else {
                               temporarioGA3 = nColuna;
                           }
                           contadorMonoFinal = fatAtual.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == 4).FirstOrDefault();
                           if (fatAnterior != null) {
                               contadorMonoInicial = fatAnterior.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == 4).FirstOrDefault();
                               // The A3 Mono counters are written net of the A3 Color counters.
                               // For example, a reading of 1,500 with an A3 Color initial of 400
                               // is written as 1,100.
                               if (contadorMonoInicial != null)
                                   worksheet.Cells[nLinha, nColuna].Value = contadorMonoInicial.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE - gD5;
                               else {
                                   CONTADOR_FISICO contadorInicialP = new ContadorDAO().obterPrimeiroContador(impressora.IMPRESSORA_ID, 4);
                                   worksheet.Cells[nLinha, nColuna].Value = contadorInicialP.CONTADOR_FISICO_QUANTIDADE - gD5;
                               }
                           } else {
                               CONTADOR_FISICO contadorInicialP = new ContadorDAO().obterPrimeiroContador(impressora.IMPRESSORA_ID, 4);
                               worksheet.Cells[nLinha, nColuna].Value = contadorInicialP.CONTADOR_FISICO_QUANTIDADE - gD5;
                           }
                           nColuna++;
                           // The final counter is netted with gC5. A null current reading throws
                           // here, and the catch blanks the block.
                           worksheet.Cells[nLinha, nColuna].Value = contadorMonoFinal.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE - gC5;
                           nColuna++;
                           worksheet.Cells[nLinha, nColuna].Value = lstFatImpAuto.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                           nColuna++;
                           worksheet.Cells[nLinha, nColuna].Value = lstFatImpAuto.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE;
                           nColuna++;
                           // As in the other blocks, nColuna - 4 is the (already netted) initial
                           // counter and nColuna - 1 the quantity.
                           nImpA3 = Convert.ToInt32(worksheet.Cells[nLinha, nColuna - 4].Value);
                           valorImpA3 += Convert.ToInt32(worksheet.Cells[nLinha, nColuna - 1].Value);
                           somaProducao += Convert.ToInt32(worksheet.Cells[nLinha, nColuna - 1].Value);
                           worksheet.Cells[nLinha, nColuna].Value = lstFatImpAuto.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * lstFatImpAuto.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                           valorTotalImpA3 += Convert.ToDecimal(worksheet.Cells[nLinha, nColuna].Value);
                           valorProducao += Convert.ToDecimal(worksheet.Cells[nLinha, nColuna].Value);
                           nColuna++;
                           // Jump back over the A3 Color block already written, so the cursor
                           // lands where the Digita block starts; for example 30 → 35.
                           if (possuiGranotA3) nColuna += 5;
                       } catch {
                           // On failure, the cursor goes to the end of this block, or past both A3
                           // blocks (start + 10) when A3 Color is present. Only this block's five
                           // cells are blanked.
                           if (!possuiGranotA3) nColuna = temporarioGA3 + 5;
                           else nColuna = temporarioGA3 + 10;
                           worksheet.Cells[nLinha, temporarioGA3].Value = "";
                           temporarioGA3++;
                           worksheet.Cells[nLinha, temporarioGA3].Value = "";
                           temporarioGA3++;
                           worksheet.Cells[nLinha, temporarioGA3].Value = "";
                           temporarioGA3++;
                           worksheet.Cells[nLinha, temporarioGA3].Value = "";
                           temporarioGA3++;
                           worksheet.Cells[nLinha, temporarioGA3].Value = "";
                           temporarioGA3++;
                       }
                   }
                   // The Digita block (line type id 5, any paper) takes its initial and final
                   // counters from the billing line's own fields, not from physical counter
                   // readings. It contributes nothing to the bGeral adjustment.
                   if (possuiDigitaliz) {
                       int temporarioDig = 0;
                       try {
                           // The blocks above already leave the cursor at the Digitalização
                           // start, so the block stays aligned with its header.
                           temporarioDig = nColuna;
                           // A printer without a type 5 line throws on this first lookup, and the
                           // block is blanked.
                           worksheet.Cells[nLinha, nColuna].Value = lstFatImpAuto.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 5).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_INICIAL;
                           nColuna++;
                           worksheet.Cells[nLinha, nColuna].Value = lstFatImpAuto.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 5).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_FINAL;
                           nColuna++;
                           worksheet.Cells[nLinha, nColuna].Value = lstFatImpAuto.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 5).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                           nColuna++;
                           worksheet.Cells[nLinha, nColuna].Value = lstFatImpAuto.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 5).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE;
                           valorImpDig += Convert.ToInt32(worksheet.Cells[nLinha, nColuna].Value);
                           somaProducao += Convert.ToInt32(worksheet.Cells[nLinha, nColuna].Value);
                           nColuna++;
                           worksheet.Cells[nLinha, nColuna].Value = lstFatImpAuto.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 5).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * lstFatImpAuto.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 5).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                           valorTotalImpDig += Convert.ToDecimal(worksheet.Cells[nLinha, nColuna].Value);
                           valorProducao += Convert.ToDecimal(worksheet.Cells[nLinha, nColuna].Value);
                           nColuna++;
                       } catch {
                           // Same recovery as the other blocks: the cursor moves to start + 5 and
                           // five cells are blanked.
                           nColuna = temporarioDig + 5;
                           worksheet.Cells[nLinha, temporarioDig].Value = "";
                           temporarioDig++;
                           worksheet.Cells[nLinha, temporarioDig].Value = "";
                           temporarioDig++;
                           worksheet.Cells[nLinha, temporarioDig].Value = "";
                           temporarioDig++;
                           worksheet.Cells[nLinha, temporarioDig].Value = "";
                           temporarioDig++;
                           worksheet.Cells[nLinha, temporarioDig].Value = "";
                           temporarioDig++;
                       }
                   }
                   // The closing three cells follow the last block, so their columns depend on
                   // which blocks exist.
                   worksheet.Cells[nLinha, nColuna].Value = somaProducao;
                   nColuna++;
                   worksheet.Cells[nLinha, nColuna].Value = valorProducao;
                   nColuna++;

                   // This is the same queue test as for the rental columns, evaluated before
                   // idFilaAtual changes, so a row's total includes rental exactly when its rental
                   // columns were filled. Storing the queue id any earlier would make this test
                   // treat the row as a repeat.
                   if (idFilaAtual != impressora.FILA_ID && impressora.FILA_ID != null) {
                       worksheet.Cells[nLinha, nColuna].Value = valorProducao + lstFatImpAuto.ElementAt(0).FATURAMENTO_LOCACAO.FATURAMENTO_LOCACAO_VALOR;
                       valorTotal += Convert.ToDecimal(worksheet.Cells[nLinha, nColuna].Value);
                       idFilaAtual = impressora.FILA_ID.Value;
                   } else {
                       // Rows without rental, including printers with no queue, total only their
                       // print amounts.
                       worksheet.Cells[nLinha, nColuna].Value = valorProducao;
                       valorTotal += Convert.ToDecimal(worksheet.Cells[nLinha, nColuna].Value);
                   }

                   // With bGeral false, column 15 becomes a mono initial counter: the initial
                   // counters of the Color, A3 Color and A3 Mono blocks are subtracted from the
                   // general initial counter. Column 16 then adds the mono quantity. Example:
                   // 10,000 − 3,000 − 400 − 1,100 = 5,500, plus 200 pages gives 5,700. An absent
                   // block contributes 0.
                   if (!bGeral) {
                       int countPaginas = Convert.ToInt32(worksheet.Cells[nLinha, 15].Value) - nImpGranot - nImpGranotA3 - nImpA3;
                       worksheet.Cells[nLinha, 15].Value = countPaginas;
                       worksheet.Cells[nLinha, 16].Value = countPaginas + nImp;
                   }

                   nLinha++;
               }

               // The summary row sits directly under the last printer. The rental total goes under
               // Valor Aluguel, and the mono quantity and amount go under columns 17 and 19.
               worksheet.Cells[nLinha, 11].Value = "Valor Locação:";
               worksheet.Cells[nLinha, 12].Value = valorLocacao;
               worksheet.Cells[nLinha, 17].Value = valorImp;
               worksheet.Cells[nLinha, 19].Value = valorTotalImp;
               // 23 and 24 are the quantity and amount columns of the first optional block (its
               // start 20 plus 3 and 4). Each present block moves them 5 to the right, following
               // the header order.
               nColuna = 23;
               if (possuiGranot) {
                   worksheet.Cells[nLinha, nColuna].Value = valorImpGranot;
                   worksheet.Cells[nLinha, nColuna + 1].Value = valorTotalImpGranot;
                   nColuna += 5;
               }
               if (possuiA3) {
                   worksheet.Cells[nLinha, nColuna].Value = valorImpA3;
                   worksheet.Cells[nLinha, nColuna + 1].Value = valorTotalImpA3;
                   nColuna += 5;
               }
               if (possuiGranotA3) {
                   worksheet.Cells[nLinha, nColuna].Value = valorImpGranotA3;
                   worksheet.Cells[nLinha, nColuna + 1].Value = valorTotalImpGranotA3;
                   nColuna += 5;
               }
               if (possuiDigitaliz) {
                   worksheet.Cells[nLinha, nColuna].Value = valorImpDig;
                   worksheet.Cells[nLinha, nColuna + 1].Value = valorTotalImpDig;
                   nColuna += 5;
               }
               // After the blocks, the cursor is 23 + 5 per block. Subtracting 3 gives the soma
               // Produção column (20 with no blocks, 30 with two), so the grand quantity, grand
               // amount and valorTotal line up with the three closing columns.
               nColuna -= 3;
               worksheet.Cells[nLinha, nColuna].Value = valorImp + valorImpGranot + valorImpA3 + valorImpGranotA3 + valorImpDig;
               worksheet.Cells[nLinha, nColuna + 1].Value = valorTotalImp + valorTotalImpGranot + valorTotalImpA3 + valorTotalImpGranotA3 + valorTotalImpDig;
               worksheet.Cells[nLinha, nColuna + 2].Value = valorTotal;
               nLinha++;
               // For one customer code (compared trimmed and upper-cased) and contract id 6, a row
               // below the summary repeats valorLocacao, valorTotalImp, valorTotalImpGranot,
               // valorTotalImpA3, valorTotalImpGranotA3 and valorTotal multiplied by a fixed
               // factor. Its columns are fixed and do not follow the presence flags.
               if (idClienteUp.ToUpper().Trim() == "GOLDEN" && fatAtual.CONTRATO_ID == 6) {
                   // The factor is converted from a double literal, and its label text uses
                   // decimal.ToString, so its formatting follows the current culture.
                   decimal valor = Convert.ToDecimal(1.2467003686);
                   worksheet.Cells[nLinha, 9].Value = ("Fator de reajuste:" + valor.ToString());
                   worksheet.Cells[nLinha, 10].Value = "Com reajuste:";
                   worksheet.Cells[nLinha, 11].Value = (valorLocacao * valor);
                   worksheet.Cells[nLinha, 16].Value = ("Fator de reajuste:" + valor.ToString());
                   worksheet.Cells[nLinha, 17].Value = "Com reajuste:";
                   worksheet.Cells[nLinha, 18].Value = (valorTotalImp * valor);
                   worksheet.Cells[nLinha, 21].Value = ("Fator de reajuste:" + valor.ToString());
                   worksheet.Cells[nLinha, 22].Value = "Com reajuste:";
                   worksheet.Cells[nLinha, 23].Value = (valorTotalImpGranot * valor);
                   worksheet.Cells[nLinha, 26].Value = ("Fator de reajuste:" + valor.ToString());
                   worksheet.Cells[nLinha, 27].Value = "Com reajuste:";
                   worksheet.Cells[nLinha, 28].Value = (valorTotalImpA3 * valor);
                   worksheet.Cells[nLinha, 31].Value = ("Fator de reajuste:" + valor.ToString());
                   worksheet.Cells[nLinha, 32].Value = "Com reajuste:";
                   worksheet.Cells[nLinha, 33].Value = (valorTotalImpGranotA3 * valor);
                   worksheet.Cells[nLinha, 34].Value = ("Fator de reajuste:" + valor.ToString());
                   worksheet.Cells[nLinha, 35].Value = "Com reajuste:";
                   worksheet.Cells[nLinha, 36].Value = (valorTotal * valor);
               }

               // Column widths are fitted to content for columns 1-42, which covers the widest
               // layout of 42 columns.
               for (int coluna = 1; coluna <= 42; coluna++) {
                   worksheet.Column(coluna).AutoFit();
               }

               // Fixed workbook metadata. The title ends with the month number of the period end,
               // without zero padding (for example, 3).
               excelPackage.Workbook.Properties.Title = "Relatorio_final_" + fatAtual.FATURAMENTO_DATA_FINAL.Month;
               excelPackage.Workbook.Properties.Author = "LORNEVIK-System";
               excelPackage.Workbook.Properties.Subject = "Planilha demonstrativa de faturamento.";
               excelPackage.Workbook.Properties.Company = "LorsaVio";
               excelPackage.Workbook.Properties.HyperlinkBase = new Uri("http://www.dradanix.example/");

               excelPackage.Workbook.Properties.SetCustomPropertyValue("Checked by", "DradaNix");

               // Save writes the package into msStream. It has to run inside the using block,
               // before the package is disposed.
               excelPackage.Save();
           }
           return msStream;
       }

   }
}
