/*
 * Builds an Excel workbook in memory with one "Dados" worksheet that reports a billing period: one
 * row per printer with rent, start and end counter readings, and quantities and values for four
 * print categories, then a totals row. Start readings come from the previous billing's stored
 * counter positions, or from the printer's first physical counter when there is no previous
 * billing. End readings come from the current billing's positions. Charged quantities and unit
 * prices come from the billing's print records. Several cells are written first and read back
 * later to derive other columns, so the order of the per-printer blocks matters. One client and
 * contract pair also gets an extra row with adjusted totals.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WELMERA;
using WELMERA.Faturamento;
using System.Drawing;
using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace VELDAFEN.Faturamento
{
    public partial class FaturamentoBL
    {
        /// <summary>
        /// método para exportar Faturamento Jallaza
        /// </summary>
        public MemoryStream ExportarFaturamentoJallaza(int idFaturamento, String clienteUp, Int32? idUsuario)
        {
            // The package created below writes into this stream, and the same stream is returned
            // to the caller once the package has been saved.
            MemoryStream ms = new MemoryStream();
            // The current billing supplies the header text, the period dates and the end-of-period
            // counter positions for every printer.
            FATURAMENTO fatCor = this.obterFaturamento(idFaturamento);
            // The previous billing for the same project and contract supplies the start readings.
            // When it is null, the first two counter blocks fall back to the printer's first
            // physical counter. The cast of CONTRATO_ID throws if the contract id is null.
            FATURAMENTO faturamentoAnterior = this.ObtemFaturamentoAnterior(fatCor.PROJETO_ID, (int)fatCor.CONTRATO_ID, fatCor.FATURAMENTO_ID);

            // These eight accumulators run across all printers and feed the totals row. The qtde
            // variables count pages and the somaQtde variables hold money values, despite their
            // names.
            int qtdeA4Mono = 0;
            int qtdeA4Color = 0;
            int qtdeA3Mono = 0;
            int qtdeA3Color = 0;
            decimal somaQtdeA4Mono = 0;
            decimal somaQtdeA4Color = 0;
            decimal somaQtdeA3Mono = 0;
            decimal somaQtdeA3Color = 0;
            // soma adds up column 36 (print value plus rent) over all rows. somaHeader adds up
            // column 9, the rent actually charged.
            decimal soma = 0;
            decimal somaHeader = 0;
            // These two are reset for each printer and become that row's production (column 34)
            // and print value (column 35).
            int ProducaoTotal = 0;
            decimal valorTotalImpressao = 0;
            // Holds the FILA_ID of the previously processed printer, so rent is charged only once
            // for a run of consecutive printers on the same queue. Starting at 0 means the first
            // printer is always charged unless its FILA_ID is 0.
            int filaId = 0;

            using (ExcelPackage pck = new ExcelPackage(ms))
            {
                ExcelWorksheet ws = pck.Workbook.Worksheets.Add("Dados");
                // The project name spans columns A through AJ (36 columns), matching the 36 data
                // columns written below.
                ws.Cells["A2:AJ2"].Value = fatCor.PROJETO.PROJETO_NOME.ToString();
                ws.Cells["A2:AJ2"].Style.Fill.PatternType = ExcelFillStyle.Solid;
                ws.Cells["A2:AJ2"].Merge = true;
                ws.Cells["A2:AJ2"].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                ws.Cells["A2:AJ2"].Style.Fill.BackgroundColor.SetColor(Color.LightGray);

                ws.Cells["A3:D3"].Merge = true;
                ws.Cells["A3:D3"].Value = "Numero do contrato " + fatCor.CONTRATO.CONTRATO_NUMERO;
                ws.Cells["A3:D3"].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;

                ws.Cells["A4:D4"].Merge = true;
                ws.Cells["A4:D4"].Value = "Periodo da medição: " + fatCor.FATURAMENTO_DATA_INICIAL.ToShortDateString() + " até " + fatCor.FATURAMENTO_DATA_FINAL.ToShortDateString();
                ws.Cells["A4:D4"].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;

                // Row 5 holds the column headers. Column 1 has no header but receives a running
                // row number for each printer.
                ws.Cells[5, 2].Value = "Local";
                ws.Cells[5, 3].Value = "Fila";
                ws.Cells[5, 4].Value = "Centro de Custo";
                ws.Cells[5, 5].Value = "Equipamento";
                ws.Cells[5, 6].Value = "Serial";
                ws.Cells[5, 7].Value = "Dias";
                ws.Cells[5, 8].Value = "Valor Mensal";
                ws.Cells[5, 9].Value = "Valor Aluguel";
                ws.Cells[5, 10].Value = "Data Inicio";
                ws.Cells[5, 11].Value = "Contador Inicial";
                ws.Cells[5, 12].Value = "Data Fim";
                ws.Cells[5, 13].Value = "Contador Final";
                ws.Cells[5, 14].Value = "Contador Mono Inicial";
                ws.Cells[5, 15].Value = "Contador Mono Final";
                ws.Cells[5, 16].Value = "Valor unit. A4 Mono";
                ws.Cells[5, 17].Value = "qtde A4 Mono";
                ws.Cells[5, 18].Value = "Valor A4 Mono";
                ws.Cells[5, 19].Value = "Contador Color Inicial";
                ws.Cells[5, 20].Value = "Contador Color Final";
                ws.Cells[5, 21].Value = "Valor unit. A4 Color";
                ws.Cells[5, 22].Value = "qtde A4 Color";
                ws.Cells[5, 23].Value = "Valor A4 Color";
                ws.Cells[5, 24].Value = "Contador A3 Mono Inicial";
                ws.Cells[5, 25].Value = "Contador A3 Mono Final";
                ws.Cells[5, 26].Value = "Valor unit. A3";
                ws.Cells[5, 27].Value = "qtde A3";
                ws.Cells[5, 28].Value = "Valor A3";
                ws.Cells[5, 29].Value = "Contador A3 Color Inicial";
                ws.Cells[5, 30].Value = "Contador A3 Color Final";
                ws.Cells[5, 31].Value = "Valor unit. A3 Color";
                ws.Cells[5, 32].Value = "qtde A3 Color";
                ws.Cells[5, 33].Value = "Valor A3 Color";
                ws.Cells[5, 34].Value = "soma Produção";
                ws.Cells[5, 35].Value = "Valor impressões";
                ws.Cells[5, 36].Value = "Valor total (Impressão + Locação)";

                // The print records hold, for each printer and paper/print-type pair, the billed
                // quantity and unit value, plus a link to the rental record that gives days and
                // rent.
                FaturamentoDAO fDAO = new FaturamentoDAO();
                List<FATURAMENTO_IMPRESSAO> lstImpressao = fDAO.obterFaturamentoImpressao(idFaturamento, null, idUsuario);

                FaturamentoDAO fDAO2 = new FaturamentoDAO();
                // Each printer becomes one output row, in the order this list returns them. The
                // queue-based rent rule at the FILA_ID check depends on printers of the same queue
                // being adjacent.
                List<IMPRESSORA> lstImpressora = fDAO2.obterImpressoraFaturamento(idFaturamento, null, idUsuario);
                // Data starts at row 6 because rows 2 to 5 hold the title, contract, period and
                // headers.
                int linha = 6;

                foreach (IMPRESSORA impressora in lstImpressora)
                {
                    ProducaoTotal = 0;
                    valorTotalImpressao = 0;
                    // Sequential item number. Row 6 gives 1, row 7 gives 2, and so on.
                    ws.Cells[linha, 1].Value = linha - 5;
                    // Narrows the billing's print records to this printer. Every price and
                    // quantity below is looked up in this sublist.
                    List<FATURAMENTO_IMPRESSAO> lstImpressaoEquip = lstImpressao.Where(i => i.IMPRESSORA_ID == impressora.IMPRESSORA_ID).ToList();
                    ws.Cells[linha, 2].Value = impressora.FILA.LOCAL.LOCAL_NOME;
                    ws.Cells[linha, 3].Value = impressora.FILA.FILA_NOME;
                    // When the queue has no client cost centre, a single space is written so the
                    // cell is not left empty.
                    ws.Cells[linha, 4].Value = impressora.FILA.CENTRO_CUSTO_CLIENTE_ID != null ? impressora.FILA.CENTRO_CUSTO_CLIENTE.CENTRO_CUSTO_CLIENTE_NOME : " ";
                    ws.Cells[linha, 5].Value = impressora.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO;
                    ws.Cells[linha, 6].Value = impressora.INVENTARIO.INVENTARIO_SERIAL;
                    // Days and rent are read from the first print record of the printer. An empty
                    // sublist makes ElementAt(0) throw outside any try block, which ends the whole
                    // export.
                    ws.Cells[linha, 7].Value = lstImpressaoEquip.ElementAt(0).FATURAMENTO_LOCACAO.FATURAMENTO_LOCACAO_DIAS;
                    // The monthly value is taken from the first rental entry of the queue's
                    // equipment type. It is shown for reference only; the charged amount is column
                    // 9.
                    ws.Cells[linha, 8].Value = impressora.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_LOCACAO.ElementAt(0).TIPO_EQUIPAMENTO_LOCACAO_VALOR_MENSAL;
                    // Rent is charged only when the queue differs from the previous printer's
                    // queue. For example, printers A and B on queue 7 followed by C on queue 9
                    // give A the rent, B zero and C the rent. Only charged amounts go into
                    // somaHeader.
                    if (impressora.FILA_ID != filaId)
                    {
                        somaHeader += lstImpressaoEquip.ElementAt(0).FATURAMENTO_LOCACAO.FATURAMENTO_LOCACAO_VALOR;
                        ws.Cells[linha, 9].Value = lstImpressaoEquip.ElementAt(0).FATURAMENTO_LOCACAO.FATURAMENTO_LOCACAO_VALOR;
                    }
                    else
                    {
                        ws.Cells[linha, 9].Value = 0;
                    }
                    // A null FILA_ID leaves filaId unchanged, so the next printer is compared with
                    // the last non-null queue seen.
                    if (impressora.FILA_ID != null)
                    {
                        filaId = (int)impressora.FILA_ID;
                    }
                    // The counter position with TIPO_CONTADOR_ID 1 feeds the start and end
                    // counters in columns 10 to 13. If it is missing, fpColor is null and the
                    // end-reading lines below throw into the first catch.
                    FATURAMENTO_COTADOR_FISICO_POSICAO fpColor = fatCor.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID
                        && cp.TIPO_CONTADOR_ID == 1).FirstOrDefault();

                    // This variable is reused for each counter type below: 1, then 3, 5 and 4.
                    // Each block overwrites it before use.
                    FATURAMENTO_COTADOR_FISICO_POSICAO fpColorAnterior = null;
                    if (faturamentoAnterior != null)
                        fpColorAnterior = faturamentoAnterior.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID
                            && cp.TIPO_CONTADOR_ID == 1).FirstOrDefault();

                    FATURAMENTO_COTADOR_FISICO_POSICAO fp;
                    // The printer's first recorded counter of type 1. It is the start reading used
                    // when there is no previous billing.
                    CONTADOR_FISICO contado = new WELMERA.Impressora.ContadorDAO().obterPrimeiroContador(impressora.IMPRESSORA_ID, 1);

                    try
                    {
                        // The start date is the previous billing's reading date when one exists,
                        // otherwise the date of the first physical counter.
                        ws.Cells[linha, 10].Value = fpColorAnterior == null ? contado.CONTADOR_FISICO_DATA.ToString() : fpColorAnterior.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM.ToString();

                        // The cast to int? gives both branches of the conditional the same type.
                        // It picks the previous billing's quantity when available, otherwise the
                        // first counter's quantity.
                        ws.Cells[linha, 11].Value = fpColorAnterior != null ? (int?)fpColorAnterior.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE : contado.CONTADOR_FISICO_QUANTIDADE;

                        // The end date is the reading date only if it falls before midnight after
                        // the period end. For example, a period ending on the 31st accepts a
                        // reading at 18:00 on the 31st, but a reading dated the 2nd shows the
                        // period's final date instead.
                        ws.Cells[linha, 12].Value = fpColor.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM != null && fpColor.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM < fatCor.FATURAMENTO_DATA_FINAL.AddDays(1) ? fpColor.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM.ToString() : fatCor.FATURAMENTO_DATA_FINAL.ToString();
                        ws.Cells[linha, 13].Value = fpColor.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE;
                        // The record whose paper size and print type IDs are both 1 fills the
                        // columns headed A4 Mono. If no such record exists, FirstOrDefault returns
                        // null, and the catch writes "0" into columns 16 to 18.
                        ws.Cells[linha, 16].Value = lstImpressaoEquip.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1
                            && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                        ws.Cells[linha, 17].Value = lstImpressaoEquip.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1
                            && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE;
                        // The quantity is read back from the cell so the running totals use
                        // exactly what was written. A null cell converts to 0.
                        qtdeA4Mono += Convert.ToInt32(ws.Cells[linha, 17].Value);
                        ProducaoTotal += Convert.ToInt32(ws.Cells[linha, 17].Value);
                        // Value equals quantity times unit price. For example, 1200 pages at 0.05
                        // gives 60. The record is looked up twice, once per operand.
                        ws.Cells[linha, 18].Value = lstImpressaoEquip.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1
                            && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE
                            * lstImpressaoEquip.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1
                            && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                        somaQtdeA4Mono += Convert.ToDecimal(ws.Cells[linha, 18].Value);
                        valorTotalImpressao += Convert.ToDecimal(ws.Cells[linha, 18].Value);
                    }
                    catch
                    {
                        // Columns 10 to 13 written before a failure keep their values. Only the
                        // three A4 mono columns are forced to "0" strings, and any totals already
                        // added are not rolled back.
                        ws.Cells[linha, 16].Value = "0";
                        ws.Cells[linha, 17].Value = "0";
                        ws.Cells[linha, 18].Value = "0";
                    }
                    try
                    {
                        // Counter type 3 feeds columns 19 and 20, headed color initial and final.
                        // Its start reading comes from the previous billing, or from the first
                        // type-3 physical counter.
                        fp = fatCor.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID
                        && cp.TIPO_CONTADOR_ID == 3).FirstOrDefault();
                        if (faturamentoAnterior != null)
                        {
                            fpColorAnterior = faturamentoAnterior.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID
                            && cp.TIPO_CONTADOR_ID == 3).FirstOrDefault();
                            ws.Cells[linha, 19].Value = fpColorAnterior.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE;
                        }
                        else
                        {
                            CONTADOR_FISICO contadorMonoColor = new WELMERA.Impressora.ContadorDAO().obterPrimeiroContador(impressora.IMPRESSORA_ID, 3);
                            ws.Cells[linha, 19].Value = contadorMonoColor.CONTADOR_FISICO_QUANTIDADE;
                        }
                        ws.Cells[linha, 20].Value = fp.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE;
                        // The record with paper size 1 and print type 3 fills the columns headed
                        // A4 Color.
                        ws.Cells[linha, 21].Value = lstImpressaoEquip.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1
                        && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                        ws.Cells[linha, 22].Value = lstImpressaoEquip.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1
                        && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE;
                        qtdeA4Color += Convert.ToInt32(ws.Cells[linha, 22].Value);
                        ProducaoTotal += Convert.ToInt32(ws.Cells[linha, 22].Value);
                        ws.Cells[linha, 23].Value = lstImpressaoEquip.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1
                        && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE
                        * lstImpressaoEquip.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1
                        && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                        somaQtdeA4Color += Convert.ToDecimal(ws.Cells[linha, 23].Value);
                        valorTotalImpressao += Convert.ToDecimal(ws.Cells[linha, 23].Value);
                        // The mono counters are derived as total minus color. For example, a total
                        // start of 10000 with a color start of 3000 gives a mono start of 7000.
                        // Without a color end reading, the totals are copied unchanged.
                        if (ws.Cells[linha, 20].Value != null)
                        {
                            ws.Cells[linha, 14].Value = Convert.ToInt32(ws.Cells[linha, 11].Value) - Convert.ToInt32(ws.Cells[linha, 19].Value);
                            ws.Cells[linha, 15].Value = Convert.ToInt32(ws.Cells[linha, 13].Value) - Convert.ToInt32(ws.Cells[linha, 20].Value);
                        }
                        else
                        {
                            ws.Cells[linha, 14].Value = Convert.ToInt32(ws.Cells[linha, 11].Value);
                            ws.Cells[linha, 15].Value = Convert.ToInt32(ws.Cells[linha, 13].Value);
                        }
                    }
                    catch
                    {
                        // On any failure in the color block, mono falls back to the raw total
                        // counters and the color columns are written as empty strings.
                        ws.Cells[linha, 14].Value = Convert.ToInt32(ws.Cells[linha, 11].Value);
                        ws.Cells[linha, 15].Value = Convert.ToInt32(ws.Cells[linha, 13].Value);
                        ws.Cells[linha, 19].Value = "";
                        ws.Cells[linha, 20].Value = "";
                        ws.Cells[linha, 21].Value = "";
                        ws.Cells[linha, 22].Value = "";
                        ws.Cells[linha, 23].Value = "";
                    }
                    try
                    {
                        // Counter type 5 feeds columns 29 and 30, headed A3 color. This block must
                        // run before the A3 mono block, which reads these two cells.
                        fp = fatCor.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID
                        && cp.TIPO_CONTADOR_ID == 5).FirstOrDefault();
                        // There is no fallback here for a missing previous billing. Any exception
                        // in this block leaves columns 29 to 33 as empty strings.
                        fpColorAnterior = faturamentoAnterior.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID
                            && cp.TIPO_CONTADOR_ID == 5).FirstOrDefault();
                        ws.Cells[linha, 29].Value = fpColorAnterior.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE;
                        ws.Cells[linha, 30].Value = fp.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE;
                        // The record with paper size 2 and print type 3 fills the columns headed
                        // A3 Color.
                        ws.Cells[linha, 31].Value = lstImpressaoEquip.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2
                        && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                        ws.Cells[linha, 32].Value = lstImpressaoEquip.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2
                        && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE;
                        qtdeA3Color += Convert.ToInt32(ws.Cells[linha, 32].Value);
                        ProducaoTotal += Convert.ToInt32(ws.Cells[linha, 32].Value);
                        ws.Cells[linha, 33].Value = lstImpressaoEquip.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2
                        && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE
                        * lstImpressaoEquip.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2
                        && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                        somaQtdeA3Color += Convert.ToDecimal(ws.Cells[linha, 33].Value);
                        valorTotalImpressao += Convert.ToDecimal(ws.Cells[linha, 33].Value);
                    }
                    catch
                    {
                        ws.Cells[linha, 29].Value = "";
                        ws.Cells[linha, 30].Value = "";
                        ws.Cells[linha, 31].Value = "";
                        ws.Cells[linha, 32].Value = "";
                        ws.Cells[linha, 33].Value = "";
                    }
                    try
                    {
                        // These hold the A3 color end and start readings, which are subtracted
                        // from the type-4 counters to give A3 mono. They stay 0 when no positive
                        // A3 color end reading was written.
                        int contadorAnterior = 0;
                        int contadorFinalAnterior = 0;

                        // Concatenating with an empty string turns a null cell into "" before the
                        // emptiness check. The positive check skips subtraction when the A3 color
                        // end reading is zero.
                        if (!String.IsNullOrEmpty(ws.Cells[linha, 30].Value + "") && Convert.ToInt32(ws.Cells[linha, 30].Value) > 0)
                        {
                            contadorAnterior = Convert.ToInt32(ws.Cells[linha, 30].Value);
                            contadorFinalAnterior = Convert.ToInt32(ws.Cells[linha, 29].Value);
                        }

                        // Counter type 4 feeds the A3 mono start and end columns, after the A3
                        // color readings are removed. For example, a type-4 end of 5000 with an A3
                        // color end of 1200 gives 3800.
                        fpColor = fatCor.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID
                        && cp.TIPO_CONTADOR_ID == 4).FirstOrDefault();
                        fpColorAnterior = faturamentoAnterior.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID
                            && cp.TIPO_CONTADOR_ID == 4).FirstOrDefault();
                        ws.Cells[linha, 24].Value = fpColorAnterior.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE - contadorFinalAnterior;
                        ws.Cells[linha, 25].Value = fpColor.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE - contadorAnterior;
                        // The record with paper size 2 and print type 1 fills the columns headed
                        // A3 (mono).
                        ws.Cells[linha, 26].Value = lstImpressaoEquip.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2
                        && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                        ws.Cells[linha, 27].Value = lstImpressaoEquip.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2
                        && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE;
                        qtdeA3Mono += Convert.ToInt32(ws.Cells[linha, 27].Value);
                        ProducaoTotal += Convert.ToInt32(ws.Cells[linha, 27].Value);
                        ws.Cells[linha, 28].Value = lstImpressaoEquip.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2
                        && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE
                        * lstImpressaoEquip.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2
                        && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                        somaQtdeA3Mono += Convert.ToDecimal(ws.Cells[linha, 28].Value);
                        valorTotalImpressao += Convert.ToDecimal(ws.Cells[linha, 28].Value);
                    }
                    catch
                    {
                        // Any failure in this block, including a missing type-4 position, leaves
                        // columns 24 to 28 as empty strings.
                        ws.Cells[linha, 24].Value = "";
                        ws.Cells[linha, 25].Value = "";
                        ws.Cells[linha, 26].Value = "";
                        ws.Cells[linha, 27].Value = "";
                        ws.Cells[linha, 28].Value = "";
                    }
                    // Production is the sum of the four charged quantities that succeeded for this
                    // printer. Print value is the sum of their four values.
                    ws.Cells[linha, 34].Value = ProducaoTotal;
                    ws.Cells[linha, 35].Value = valorTotalImpressao;
                    // The row total adds rent from column 9, which is 0 for repeated queues, to
                    // the print value. soma then accumulates this row total.
                    ws.Cells[linha, 36].Value = valorTotalImpressao + Convert.ToDecimal(ws.Cells[linha, 9].Value);
                    soma += Convert.ToDecimal(ws.Cells[linha, 36].Value);
                    linha++;
                }
                // The totals row is written directly under the last printer row. It has no label,
                // and columns 34 and 35 are recomputed from the category accumulators.
                ws.Cells[linha, 9].Value = somaHeader;
                ws.Cells[linha, 17].Value = qtdeA4Mono;
                ws.Cells[linha, 18].Value = somaQtdeA4Mono;
                ws.Cells[linha, 22].Value = qtdeA4Color;
                ws.Cells[linha, 23].Value = somaQtdeA4Color;
                ws.Cells[linha, 27].Value = qtdeA3Mono;
                ws.Cells[linha, 28].Value = somaQtdeA3Mono;
                ws.Cells[linha, 32].Value = qtdeA3Color;
                ws.Cells[linha, 33].Value = somaQtdeA3Color;
                ws.Cells[linha, 34].Value = qtdeA4Mono + qtdeA4Color + qtdeA3Mono + qtdeA3Color;
                ws.Cells[linha, 35].Value = somaQtdeA4Mono + somaQtdeA4Color + somaQtdeA3Mono + somaQtdeA3Color;
                ws.Cells[linha, 36].Value = soma;
                // For one exact client value, compared after upper-casing and trimming, combined
                // with contract id 6, an extra row multiplies each money total by a fixed factor.
                // A null clienteUp throws here.
                if (clienteUp.ToUpper().Trim() == "GOLDEN" && fatCor.CONTRATO_ID == 6)
                {
                    linha++;
                    // Each "Fator de reajuste" label concatenates the decimal's default string
                    // form. Each adjusted cell is the matching total times this factor.
                    decimal fatorReajuste = Convert.ToDecimal(1.2467003686);
                    ws.Cells[linha, 7].Value = "Fator de reajuste:" + fatorReajuste;
                    ws.Cells[linha, 8].Value = "Com reajuste:";
                    ws.Cells[linha, 9].Value = somaHeader * fatorReajuste;
                    ws.Cells[linha, 16].Value = "Fator de reajuste:" + fatorReajuste;
                    ws.Cells[linha, 17].Value = "Com reajuste:";
                    ws.Cells[linha, 18].Value = somaQtdeA4Mono * fatorReajuste;
                    ws.Cells[linha, 21].Value = "Fator de reajuste:" + fatorReajuste;
                    ws.Cells[linha, 22].Value = "Com reajuste:";
                    ws.Cells[linha, 23].Value = somaQtdeA4Color * fatorReajuste;
                    ws.Cells[linha, 26].Value = "Fator de reajuste:" + fatorReajuste;
                    ws.Cells[linha, 27].Value = "Com reajuste:";
                    ws.Cells[linha, 28].Value = somaQtdeA3Mono * fatorReajuste;
                    ws.Cells[linha, 31].Value = "Fator de reajuste:" + fatorReajuste;
                    ws.Cells[linha, 32].Value = "Com reajuste:";
                    ws.Cells[linha, 33].Value = somaQtdeA3Color * fatorReajuste;
                    ws.Cells[linha, 34].Value = "Fator de reajuste:" + fatorReajuste;
                    ws.Cells[linha, 35].Value = "Com reajuste:";
                    ws.Cells[linha, 36].Value = soma * fatorReajuste;
                }
                // AutoFit sizes each of the 36 used columns to its contents. It must run after all
                // values are written.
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
                ws.Column(20).AutoFit();
                ws.Column(21).AutoFit();
                ws.Column(22).AutoFit();
                ws.Column(23).AutoFit();
                ws.Column(24).AutoFit();
                ws.Column(25).AutoFit();
                ws.Column(26).AutoFit();
                ws.Column(27).AutoFit();
                ws.Column(28).AutoFit();
                ws.Column(29).AutoFit();
                ws.Column(30).AutoFit();
                ws.Column(31).AutoFit();
                ws.Column(32).AutoFit();
                ws.Column(33).AutoFit();
                ws.Column(34).AutoFit();
                ws.Column(35).AutoFit();
                ws.Column(36).AutoFit();

                // The title carries only the month number of the period end. For example, a period
                // ending in March gives "Relatorio_final_3".
                pck.Workbook.Properties.Title = "Relatorio_final_" + fatCor.FATURAMENTO_DATA_FINAL.Month;
                pck.Workbook.Properties.Author = "LORNEVIK-System";
                pck.Workbook.Properties.Subject = "Planilha demonstrativa de faturamento.";
                pck.Workbook.Properties.Company = "LorsaVio";
                pck.Workbook.Properties.HyperlinkBase = new Uri("http://www.dradanix.example/");
                pck.Workbook.Properties.SetCustomPropertyValue("Checked by", "DradaNix");
                // Save writes the finished workbook into the MemoryStream passed to the package
                // constructor. Only after this does the stream hold the file.
                pck.Save();
            }
            // The caller receives the stream with the saved workbook. Its position is not rewound
            // here, so the caller must reset it before reading.
            return ms;
        }
    }
}
