/*
 * Builds an Excel workbook with EPPlus for one billing and returns it in a MemoryStream: a
 * "Resumo" sheet plus one sheet for each agrupamento of the billing's project.
 * ExportarFaturamentoAgrupamento loads four billings: the billing itself and its previous billing,
 * plus the billing that obterUltimoFaturamento returns for the project and a code picked from the
 * contract id, together with that billing's previous billing. On each group sheet it writes one
 * row per printer from the billing itself, then one row per printer from the counter billing. Each
 * row prices A4 and A3 pages, mono and color, from the FATURAMENTO_IMPRESSAO rows, and each sheet
 * ends with a totals row that is also copied to the summary. Running totals and the last fila id
 * are method locals shared across rows, loops and groups.
 */
using WELMERA;
using WELMERA.Faturamento;
using WELMERA.Impressora;
using BraraDor;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace VELDAFEN.Faturamento
{
    /// <summary>
    /// Classe (Camada de BL) de faturamento
    /// </summary>
    public partial class FaturamentoBL
    {
        /// <summary>
        /// Método responsável por exportar a fatura agrupada
        /// </summary>
        /// <param name="idFaturamento">Id do faturamento</param>
        /// <returns>Retorna o arquivo em memória</returns>
        public MemoryStream ExportarFaturamentoAgrupamento(int idFaturamento)
        {
            // The package saves into this stream, and the method returns this same instance.
            MemoryStream stream = new MemoryStream();
            FATURAMENTO fatura = obterFaturamento(idFaturamento);
            int idProjeto = fatura.PROJETO_ID;
            // fatura.CONTRATO_ID must have a value, because .Value throws
            // InvalidOperationException on null. faturaAnterior may come back null. The type-1
            // counter block checks for that, but the A3 blocks use it unchecked inside their try,
            // so with no previous billing they end in their catch.
            FATURAMENTO faturaAnterior = ObtemFaturamentoAnterior(idProjeto, fatura.CONTRATO_ID.Value, fatura.FATURAMENTO_ID);
            int tipoContador = 0;
            // Picks the code passed to obterUltimoFaturamento: contract id 2 gives 3, and any
            // other id gives 2. A null CONTRATO_ID would fall to 2, but the previous call already
            // needs it to have a value.
            if (fatura.CONTRATO_ID == 2)
                tipoContador = 3;
            else
                tipoContador = 2;

            // faturaContadores must be non-null and carry a CONTRATO_ID, since both are
            // dereferenced in the next two lines. Its printers form the second block of rows on
            // every group sheet.
            FATURAMENTO faturaContadores = obterUltimoFaturamento(fatura.PROJETO_ID, tipoContador);
            int idProjeto2 = faturaContadores.PROJETO_ID;
            FATURAMENTO faturaContadoresAnterior = ObtemFaturamentoAnterior(idProjeto2, faturaContadores.CONTRATO_ID.Value, faturaContadores.FATURAMENTO_ID);
            // These four page counts feed the group totals row and the summary. They are reset at
            // the top of each group.
            int totalMonoAgrupamento = 0;
            int totalAgrupamentoColor = 0;
            int totalAgrupamentoMono3 = 0;
            int totalAgrupamentoColor3 = 0;
            // These money totals are reset only after a group's totals row and summary row have
            // read them. Because they also start at zero, each group still sees only its own
            // amounts.
            decimal valorFinalAgrupamentoMono = 0;
            decimal valorFinalAgrupamentoColor = 0;
            decimal valorFinalAgrupamentoLocacao = 0;
            decimal valorFinalAgrupamentoMono3 = 0;
            decimal valorFinalAgrupamentoColor3 = 0;
            // Per-row sum of page quantities, written under "soma Produção". somarImpressao is the
            // matching per-row sum of money.
            int valorImpressao = 0;
            decimal somarImpressao = 0;
            // Holds the fila id of the last printer written. A printer whose FILA_ID equals it
            // gets 0 rent. It is never reset, so it carries across both printer loops and from one
            // group to the next.
            int filaId = 0;

            using (ExcelPackage package = new ExcelPackage(stream))
            {
                // The summary sheet gets one row per group, starting at row 6 and tracked by cont.
                var relatorioFinal = package.Workbook.Worksheets.Add("Resumo");
                // Requires fatura.PROJETO and fatura.CONTRATO to be loaded, since both are
                // dereferenced here and again on every group sheet.
                relatorioFinal.Cells["A2:H2"].Value = fatura.PROJETO.PROJETO_NOME.ToString();
                relatorioFinal.Cells["A2:H2"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                relatorioFinal.Cells["A2:H2"].Merge = true;
                relatorioFinal.Cells["A2:H2"].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                relatorioFinal.Cells["A2:H2"].Style.Fill.BackgroundColor.SetColor(Color.LightGray);

                relatorioFinal.Cells["A3:H3"].Merge = true;
                relatorioFinal.Cells["A3:H3"].Value = "Numero do contrato " + fatura.CONTRATO.CONTRATO_NUMERO;
                relatorioFinal.Cells["A3:H3"].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;

                relatorioFinal.Cells["A4:H4"].Merge = true;
                relatorioFinal.Cells["A4:H4"].Value = "Periodo da medição: " + fatura.FATURAMENTO_DATA_INICIAL.ToShortDateString() + " até " + fatura.FATURAMENTO_DATA_FINAL.ToShortDateString();
                relatorioFinal.Cells["A4:H4"].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;

                // Header row 5 fills columns 1 to 7 only, although the title rows above are merged
                // across A to H.
                relatorioFinal.Cells[5, 1].Value = "Instituto";
                relatorioFinal.Cells[5, 2].Value = "Paginas Mono";
                relatorioFinal.Cells[5, 3].Value = "Valor Mono";
                relatorioFinal.Cells[5, 4].Value = "Paginas Color";
                relatorioFinal.Cells[5, 5].Value = "Valor Color";
                relatorioFinal.Cells[5, 6].Value = "Total Paginas";
                relatorioFinal.Cells[5, 7].Value = "Valor Total";
                int cont = 6;

                // Each group listed here yields one worksheet. With an empty list, the workbook
                // holds only the summary headers.
                List<AGRUPAMENTO> agrupamentos = new VELDAFEN.Agrupamento.AgrupamentoBL().obterAgrupamentos(fatura.PROJETO_ID, string.Empty);

                foreach (AGRUPAMENTO grupo in agrupamentos)
                {
                    // Resets the page counts so that each group sheet and summary row counts only
                    // that group's pages.
                    totalMonoAgrupamento = 0;
                    totalAgrupamentoColor = 0;
                    totalAgrupamentoMono3 = 0;
                    totalAgrupamentoColor3 = 0;
                    
                    // The sheet is named after the group description. EPPlus throws if a sheet
                    // with that name already exists, so two groups with the same description, or
                    // one named "Resumo", stop the export.
                    var planilha = package.Workbook.Worksheets.Add(grupo.AGRUPAMENTO_DESCRICAO);

                    planilha.Cells["A2:AH2"].Value = fatura.PROJETO.PROJETO_NOME.ToString();
                    planilha.Cells["A2:AH2"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                    planilha.Cells["A2:AH2"].Merge = true;
                    planilha.Cells["A2:AH2"].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                    planilha.Cells["A2:AH2"].Style.Fill.BackgroundColor.SetColor(Color.LightGray);

                    planilha.Cells["A3:D3"].Merge = true;
                    planilha.Cells["A3:D3"].Value = "Numero do contrato " + fatura.CONTRATO.CONTRATO_NUMERO;
                    planilha.Cells["A3:D3"].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;

                    planilha.Cells["A4:D4"].Merge = true;
                    planilha.Cells["A4:D4"].Value = "Periodo da medição: " + fatura.FATURAMENTO_DATA_INICIAL.ToShortDateString() + " até " + fatura.FATURAMENTO_DATA_FINAL.ToShortDateString();
                    planilha.Cells["A4:D4"].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;

                    // Column 1 has no header; it receives each row's running number.
                    planilha.Cells[5, 2].Value = "Local";
                    planilha.Cells[5, 3].Value = "Fila";
                    planilha.Cells[5, 4].Value = "Equipamento";
                    planilha.Cells[5, 5].Value = "Serial";
                    planilha.Cells[5, 6].Value = "Dias";
                    planilha.Cells[5, 7].Value = "Valor Mensal";
                    planilha.Cells[5, 8].Value = "Valor Aluguel";
                    planilha.Cells[5, 9].Value = "Data Inicio";
                    planilha.Cells[5, 10].Value = "Contador Inicial";
                    planilha.Cells[5, 11].Value = "Data Fim";
                    planilha.Cells[5, 12].Value = "Contador Final";
                    planilha.Cells[5, 13].Value = "Contador Mono Inicial";
                    planilha.Cells[5, 14].Value = "Contador Mono Final";
                    planilha.Cells[5, 15].Value = "Valor unit. A4 Mono";
                    planilha.Cells[5, 16].Value = "qtde A4 Mono";
                    planilha.Cells[5, 17].Value = "Valor A4 Mono";
                    planilha.Cells[5, 18].Value = "Contador Color Inicial";
                    planilha.Cells[5, 19].Value = "Contador Color Final";
                    planilha.Cells[5, 20].Value = "Valor unit. A4 Color";
                    planilha.Cells[5, 21].Value = "qtde A4 Color";
                    planilha.Cells[5, 22].Value = "Valor A4 Color";
                    planilha.Cells[5, 23].Value = "Contador A3 Mono Inicial";
                    planilha.Cells[5, 24].Value = "Contador A3 Mono Final";
                    planilha.Cells[5, 25].Value = "Valor unit. A3";
                    planilha.Cells[5, 26].Value = "qtde A3";
                    planilha.Cells[5, 27].Value = "Valor A3";
                    planilha.Cells[5, 28].Value = "Contador A3 Color Inicial";
                    planilha.Cells[5, 29].Value = "Contador A3 Color Final";
                    planilha.Cells[5, 30].Value = "Valor unit. A3 Color";
                    planilha.Cells[5, 31].Value = "qtde A3 Color";
                    planilha.Cells[5, 32].Value = "Valor A3 Color";
                    planilha.Cells[5, 33].Value = "soma Produção";
                    planilha.Cells[5, 34].Value = "Valor impressões";
                    planilha.Cells[5, 35].Value = "Valor total (Impressão + Locação)";

                    // Both lists come from the current billing and this group. Each printer's rows
                    // are picked out of faturamentoImpressao by IMPRESSORA_ID.
                    List<FATURAMENTO_IMPRESSAO> faturamentoImpressao = new FaturamentoDAO().obterFaturamentoImpressaoAgrupamento(idFaturamento, grupo.AGRUPAMENTO_ID);
                    List<IMPRESSORA> impressoras = new FaturamentoDAO().obterImpressoraFaturamentoAgrupamento(idFaturamento, grupo.AGRUPAMENTO_ID);
                    // Data starts at row 6. linha keeps counting through both printer loops and
                    // ends on the row used for the group totals.
                    int linha = 6;
                    
                    foreach (IMPRESSORA impressora in impressoras)
                    {
                        // Per-row sums start over for each printer, unlike the group totals.
                        valorImpressao = 0;
                        somarImpressao = 0;
                        // Running number 1, 2, 3 and so on. Because linha is not reset between
                        // loops, the numbering continues into the second block of rows.
                        planilha.Cells[linha, 1].Value = (linha - 5);
                        List<FATURAMENTO_IMPRESSAO> contadoresEquipamento = faturamentoImpressao.Where(i => i.IMPRESSORA_ID == impressora.IMPRESSORA_ID).ToList();
                        planilha.Cells[linha, 2].Value = impressora.FILA.LOCAL.LOCAL_NOME;
                        planilha.Cells[linha, 3].Value = impressora.FILA.FILA_NOME;
                        planilha.Cells[linha, 4].Value = impressora.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO;
                        planilha.Cells[linha, 5].Value = impressora.INVENTARIO.INVENTARIO_SERIAL;
                        // ElementAt(0) is outside any try. A printer with no impressao rows throws
                        // ArgumentOutOfRangeException and fails the whole export. The first row's
                        // FATURAMENTO_LOCACAO supplies both the days and the rent.
                        planilha.Cells[linha, 6].Value = contadoresEquipamento.ElementAt(0).FATURAMENTO_LOCACAO.FATURAMENTO_LOCACAO_DIAS;
                        // Needs at least one TIPO_EQUIPAMENTO_LOCACAO on the equipment type of the
                        // printer's fila, or ElementAt(0) throws here too.
                        planilha.Cells[linha, 7].Value = impressora.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_LOCACAO.ElementAt(0).TIPO_EQUIPAMENTO_LOCACAO_VALOR_MENSAL;
                        // Rent is charged once for each run of consecutive printers in the same
                        // fila. For example, fila ids 7, 7, 9 give rent, 0, rent. A null FILA_ID
                        // never equals filaId, so such a printer always gets rent.
                        if(impressora.FILA_ID != filaId)
                            planilha.Cells[linha, 8].Value = contadoresEquipamento.ElementAt(0).FATURAMENTO_LOCACAO.FATURAMENTO_LOCACAO_VALOR;
                        else
                            planilha.Cells[linha, 8].Value = 0;

                        // A null FILA_ID leaves filaId unchanged, so the next printer is still
                        // compared with the last non-null fila.
                        if(impressora.FILA_ID != null)
                            filaId = impressora.FILA_ID.Value;
                        
                        // Type-1 counter position of this printer in the current billing. If it is
                        // null, reading its date further down throws into the catch.
                        FATURAMENTO_COTADOR_FISICO_POSICAO cotadorFisicoTemporario = fatura.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == 1).FirstOrDefault();
                        FATURAMENTO_COTADOR_FISICO_POSICAO contadorAnteriorFisico = null;

                        // A missing previous billing leaves contadorAnteriorFisico null, which
                        // switches the start point to the printer's first counter.
                        if(faturaAnterior != null)
                            contadorAnteriorFisico = faturaAnterior.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == 1).FirstOrDefault();

                        // Fallback start point used when no previous type-1 position exists. It is
                        // fetched for every printer, whether or not it is needed.
                        CONTADOR_FISICO contadorInicioLocacaoFisico = new ContadorDAO().obterPrimeiroContador(impressora.IMPRESSORA_ID, 1);

                        // On any failure in this block, the catch resets only columns 15 to 17 to
                        // "0". Columns 9 to 12 keep whatever was written before the failure. The
                        // page and money totals stay unchanged, because they are added only after
                        // the lookups have succeeded.
                        try
                        {
                            // Start date and start counter come from the previous billing's
                            // position, or from the first counter when there is none. If both are
                            // null, this throws and the row keeps empty start cells.
                            planilha.Cells[linha, 9].Value = contadorAnteriorFisico == null ? contadorInicioLocacaoFisico.CONTADOR_FISICO_DATA.ToString() : contadorAnteriorFisico.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM.ToString();
                            planilha.Cells[linha, 10].Value = contadorAnteriorFisico == null ? contadorInicioLocacaoFisico.CONTADOR_FISICO_QUANTIDADE : contadorAnteriorFisico.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE;
                            
                            // The reading date is kept only if it falls before the day after the
                            // period end. For an end of 31/03 00:00, AddDays(1) gives 01/04 00:00:
                            // a reading at 31/03 18:00 is shown, while one at 02/04 is replaced by
                            // the period end date.
                            if (cotadorFisicoTemporario.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM < fatura.FATURAMENTO_DATA_FINAL.AddDays(1))
                                planilha.Cells[linha, 11].Value = cotadorFisicoTemporario.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM.ToString();
                            else
                                planilha.Cells[linha, 11].Value = fatura.FATURAMENTO_DATA_FINAL.ToString();
                            
                            // Column 12 holds the final total counter, which the next block splits
                            // into mono and color.
                            planilha.Cells[linha, 12].Value = cotadorFisicoTemporario.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE;
                            // The row with paper id 1 and print type 1 is the one shown under the
                            // "A4 Mono" headers. If the printer has no such row, FirstOrDefault
                            // returns null and the property access throws into the catch.
                            planilha.Cells[linha, 15].Value = contadoresEquipamento.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                            planilha.Cells[linha, 16].Value = contadoresEquipamento.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE;
                            // The totals read the value back from the cell, so they add exactly
                            // what the sheet shows.
                            totalMonoAgrupamento += Convert.ToInt32(planilha.Cells[linha, 16].Value);
                            valorImpressao += Convert.ToInt32(planilha.Cells[linha, 16].Value);
                            // Amount = quantity × unit price. For example, 1200 pages at 0.05 give
                            // 60.00, which is then added to both the group total and this row's
                            // money sum.
                            planilha.Cells[linha, 17].Value = contadoresEquipamento.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * contadoresEquipamento.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                            valorFinalAgrupamentoMono += Convert.ToDecimal(planilha.Cells[linha, 17].Value);
                            somarImpressao += Convert.ToDecimal(planilha.Cells[linha, 17].Value);
                        }
                        catch
                        {
                            // These are strings, so the totals row later adds nothing for them. A
                            // printer with no A4 mono price still shows zeros instead of blanks.
                            planilha.Cells[linha, 15].Value = "0";
                            planilha.Cells[linha, 16].Value = "0";
                            planilha.Cells[linha, 17].Value = "0";
                        }

                        // Second block: A4 color prices, and the derivation of the mono counters
                        // from the total counters.
                        try
                        {
                            // Columns 18 and 19 take the initial and final counters of the
                            // printer's first impressao row, not of a row filtered by paper size
                            // or print type.
                            planilha.Cells[linha, 18].Value = contadoresEquipamento.ElementAt(0).FATURAMENTO_IMPRESSAO_CONTADOR_INICIAL;
                            planilha.Cells[linha, 19].Value = contadoresEquipamento.ElementAt(0).FATURAMENTO_IMPRESSAO_CONTADOR_FINAL;
                            // The row with paper id 1 and print type 3 is the one shown under the
                            // "A4 Color" headers. A missing row throws, skipping the mono counter
                            // split below.
                            planilha.Cells[linha, 20].Value = contadoresEquipamento.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                            planilha.Cells[linha, 21].Value = contadoresEquipamento.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE;
                            totalAgrupamentoColor += Convert.ToInt32(planilha.Cells[linha, 21].Value);
                            valorImpressao += Convert.ToInt32(planilha.Cells[linha, 21].Value);
                            planilha.Cells[linha, 22].Value = contadoresEquipamento.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * contadoresEquipamento.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                            valorFinalAgrupamentoColor += Convert.ToDecimal(planilha.Cells[linha, 22].Value);
                            somarImpressao += Convert.ToDecimal(planilha.Cells[linha, 22].Value);

                            // Mono counters are the total counters minus the color counters. For
                            // example, a total start of 10000 and a color start of 2500 give a
                            // mono start of 7500. With no color final counter, the total counters
                            // are shown as they are.
                            if (planilha.Cells[linha, 19].Value != null)
                            {
                                planilha.Cells[linha, 13].Value = Convert.ToInt32(planilha.Cells[linha, 10].Value) - Convert.ToInt32(planilha.Cells[linha, 18].Value);
                                planilha.Cells[linha, 14].Value = Convert.ToInt32(planilha.Cells[linha, 12].Value) - Convert.ToInt32(planilha.Cells[linha, 19].Value);
                            }
                            else
                            {
                                planilha.Cells[linha, 13].Value = Convert.ToInt32(planilha.Cells[linha, 10].Value);
                                planilha.Cells[linha, 14].Value = Convert.ToInt32(planilha.Cells[linha, 12].Value);
                            }
                        }
                        catch
                        {
                            // If anything above fails, the mono counters fall back to the total
                            // counters and the color columns are blanked. Convert.ToInt32 turns a
                            // never-written null cell into 0.
                            planilha.Cells[linha, 13].Value = Convert.ToInt32(planilha.Cells[linha, 10].Value);
                            planilha.Cells[linha, 14].Value = Convert.ToInt32(planilha.Cells[linha, 12].Value);
                            planilha.Cells[linha, 18].Value = "";
                            planilha.Cells[linha, 19].Value = "";
                            planilha.Cells[linha, 20].Value = "";
                            planilha.Cells[linha, 21].Value = "";
                            planilha.Cells[linha, 22].Value = "";
                        }

                        // Third block: A3 color, taken from the counter-type-5 positions of the
                        // current and previous billings. If either position or the price row is
                        // missing, columns 28 to 32 end up as empty strings.
                        try
                        {
                            cotadorFisicoTemporario = fatura.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == 5).FirstOrDefault();
                            contadorAnteriorFisico = faturaAnterior.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == 5).FirstOrDefault();
                            // The previous billing's reading is the start counter and the current
                            // one is the final counter. They are shown for reference only; the
                            // quantity comes from the impressao row.
                            planilha.Cells[linha, 28].Value = contadorAnteriorFisico.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE;
                            planilha.Cells[linha, 29].Value = cotadorFisicoTemporario.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE;
                            // The row with paper id 2 and print type 3 is the one shown under the
                            // "A3 Color" headers.
                            planilha.Cells[linha, 30].Value = contadoresEquipamento.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                            planilha.Cells[linha, 31].Value = contadoresEquipamento.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE;
                            totalAgrupamentoColor3 += Convert.ToInt32(planilha.Cells[linha, 31].Value);
                            valorImpressao += Convert.ToInt32(planilha.Cells[linha, 31].Value);
                            planilha.Cells[linha, 32].Value = contadoresEquipamento.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * contadoresEquipamento.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                            valorFinalAgrupamentoColor3 += Convert.ToDecimal(planilha.Cells[linha, 32].Value);
                            somarImpressao += Convert.ToDecimal(planilha.Cells[linha, 32].Value);
                        }
                        catch
                        {
                            planilha.Cells[linha, 28].Value = "";
                            planilha.Cells[linha, 29].Value = "";
                            planilha.Cells[linha, 30].Value = "";
                            planilha.Cells[linha, 31].Value = "";
                            planilha.Cells[linha, 32].Value = "";
                        }
                        // Fourth block: A3 mono. When the A3 color final counter is a positive
                        // number, the A3 color counters from columns 28 and 29 are subtracted from
                        // the counter-type-4 positions.
                        try
                        {
                            int qtdContador = 0;
                            int contadorAnterior = 0;

                            // An empty string left by the previous catch, or a zero, skips the
                            // subtraction, so the type-4 counters are shown unchanged.
                            if (!string.IsNullOrEmpty((planilha.Cells[linha, 29].Value).ToString()) && Convert.ToInt32(planilha.Cells[linha, 29].Value) > 0)
                            {
                                qtdContador = Convert.ToInt32(planilha.Cells[linha, 29].Value);
                                contadorAnterior = Convert.ToInt32(planilha.Cells[linha, 28].Value);
                            }
                            cotadorFisicoTemporario = fatura.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == 4).FirstOrDefault();
                            contadorAnteriorFisico = faturaAnterior.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == 4).FirstOrDefault();
                            // For example, a type-4 previous reading of 5000 and an A3 color
                            // previous reading of 1200 give 3800. Current readings of 5600 and
                            // 1400 give 4200.
                            planilha.Cells[linha, 23].Value = contadorAnteriorFisico.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE - contadorAnterior;
                            planilha.Cells[linha, 24].Value = cotadorFisicoTemporario.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE - qtdContador;
                            // The row with paper id 2 and print type 1 is the one shown under the
                            // "A3" mono headers.
                            planilha.Cells[linha, 25].Value = contadoresEquipamento.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                            planilha.Cells[linha, 26].Value = contadoresEquipamento.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE;
                            totalAgrupamentoMono3 += Convert.ToInt32(planilha.Cells[linha, 26].Value);
                            valorImpressao += Convert.ToInt32(planilha.Cells[linha, 26].Value);
                            planilha.Cells[linha, 27].Value = contadoresEquipamento.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * contadoresEquipamento.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                            valorFinalAgrupamentoMono3 += Convert.ToDecimal(planilha.Cells[linha, 27].Value);
                            somarImpressao += Convert.ToDecimal(planilha.Cells[linha, 27].Value);
                        }
                        catch
                        {
                            // A missing position, price row or previous billing blanks all five A3
                            // mono columns for this printer.
                            planilha.Cells[linha, 23].Value = "";
                            planilha.Cells[linha, 24].Value = "";
                            planilha.Cells[linha, 25].Value = "";
                            planilha.Cells[linha, 26].Value = "";
                            planilha.Cells[linha, 27].Value = "";
                        }

                        // Row totals: the pages of all four kinds, their money, and that money
                        // plus the rent in column 8, which is 0 for a repeated fila.
                        planilha.Cells[linha, 33].Value = valorImpressao;
                        planilha.Cells[linha, 34].Value = somarImpressao;
                        planilha.Cells[linha, 35].Value = somarImpressao + Convert.ToDecimal(planilha.Cells[linha, 8].Value);
                        // Adds each row's full amount, rent included, to the group total written
                        // in column 35.
                        valorFinalAgrupamentoLocacao += Convert.ToDecimal(planilha.Cells[linha, 35].Value);
                        linha++;
                    }

                    // Second block of rows on the same sheet: this group's printers in
                    // faturaContadores, written after the current billing's printers and numbered
                    // on from them.
                    faturamentoImpressao = new FaturamentoDAO().obterFaturamentoImpressaoAgrupamento(faturaContadores.FATURAMENTO_ID, grupo.AGRUPAMENTO_ID);
                    impressoras = new FaturamentoDAO().obterImpressoraFaturamentoAgrupamento(faturaContadores.FATURAMENTO_ID, grupo.AGRUPAMENTO_ID);
                    
                    // This loop differs from the first one in a few places. Type-1 counters and
                    // prices come from faturaContadores and its previous billing. The date cut-off
                    // and the A3 counters still come from fatura and faturaAnterior.
                    foreach (IMPRESSORA impressora in impressoras)
                    {
                        valorImpressao = 0;
                        somarImpressao = 0;
                        planilha.Cells[linha, 1].Value = (linha - 5);
                        List<FATURAMENTO_IMPRESSAO> contadoresEquipamento = faturamentoImpressao.Where(i => i.IMPRESSORA_ID == impressora.IMPRESSORA_ID).ToList();
                        planilha.Cells[linha, 2].Value = impressora.FILA.LOCAL.LOCAL_NOME;
                        planilha.Cells[linha, 3].Value = impressora.FILA.FILA_NOME;
                        planilha.Cells[linha, 4].Value = impressora.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO;
                        planilha.Cells[linha, 5].Value = impressora.INVENTARIO.INVENTARIO_SERIAL;
                        planilha.Cells[linha, 6].Value = contadoresEquipamento.ElementAt(0).FATURAMENTO_LOCACAO.FATURAMENTO_LOCACAO_DIAS;
                        planilha.Cells[linha, 7].Value = impressora.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_LOCACAO.ElementAt(0).TIPO_EQUIPAMENTO_LOCACAO_VALOR_MENSAL;
                        // filaId carries over from the first loop. If the last printer above
                        // shares a fila with the first printer here, that printer gets 0 rent.
                        if (impressora.FILA_ID != filaId)
                            planilha.Cells[linha, 8].Value = contadoresEquipamento.ElementAt(0).FATURAMENTO_LOCACAO.FATURAMENTO_LOCACAO_VALOR;
                        else
                            planilha.Cells[linha, 8].Value = 0;

                        if(impressora.FILA_ID != null)
                            filaId = impressora.FILA_ID.Value;
                        
                        // The final type-1 counter is read from faturaContadores instead of the
                        // current billing.
                        FATURAMENTO_COTADOR_FISICO_POSICAO contadorFinalLocacaoFisico = faturaContadores.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == 1).FirstOrDefault();
                        FATURAMENTO_COTADOR_FISICO_POSICAO contadorAnteriorLocacaoFisico = null;

                        // A null faturaContadoresAnterior makes the start point fall back to the
                        // printer's first counter, as in the first loop.
                        if(faturaContadoresAnterior != null)
                            contadorAnteriorLocacaoFisico = faturaContadoresAnterior.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == 1).FirstOrDefault();

                        CONTADOR_FISICO contadorInicioLocacaoFisico = new ContadorDAO().obterPrimeiroContador(impressora.IMPRESSORA_ID, 1);

                        try
                        {
                            planilha.Cells[linha, 9].Value =  contadorAnteriorLocacaoFisico == null ? contadorInicioLocacaoFisico.CONTADOR_FISICO_DATA.ToString() : contadorAnteriorLocacaoFisico.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM.ToString();
                            planilha.Cells[linha, 10].Value =  contadorAnteriorLocacaoFisico == null ? contadorInicioLocacaoFisico.CONTADOR_FISICO_QUANTIDADE : contadorAnteriorLocacaoFisico.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE;

                            // The cut-off is still the current billing's period end, not the
                            // period end of faturaContadores.
                            if (contadorFinalLocacaoFisico.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM < fatura.FATURAMENTO_DATA_FINAL.AddDays(1))
                                planilha.Cells[linha, 11].Value = contadorFinalLocacaoFisico.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM.ToString();
                            else
                                planilha.Cells[linha, 11].Value = fatura.FATURAMENTO_DATA_FINAL.ToString();

                            planilha.Cells[linha, 12].Value = contadorFinalLocacaoFisico.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE;
                            planilha.Cells[linha, 15].Value = contadoresEquipamento.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                            planilha.Cells[linha, 16].Value = contadoresEquipamento.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE;
                            totalMonoAgrupamento += Convert.ToInt32(planilha.Cells[linha, 16].Value);
                            valorImpressao += Convert.ToInt32(planilha.Cells[linha, 16].Value);
                            planilha.Cells[linha, 17].Value = contadoresEquipamento.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * contadoresEquipamento.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                            valorFinalAgrupamentoMono += Convert.ToDecimal(planilha.Cells[linha, 17].Value);
                            somarImpressao += Convert.ToDecimal(planilha.Cells[linha, 17].Value);
                        }
                        catch
                        {
                            planilha.Cells[linha, 15].Value = "0";
                            planilha.Cells[linha, 16].Value = "0";
                            planilha.Cells[linha, 17].Value = "0";
                        }

                        try
                        {
                            planilha.Cells[linha, 18].Value = contadoresEquipamento.ElementAt(0).FATURAMENTO_IMPRESSAO_CONTADOR_INICIAL;
                            planilha.Cells[linha, 19].Value = contadoresEquipamento.ElementAt(0).FATURAMENTO_IMPRESSAO_CONTADOR_FINAL;
                            planilha.Cells[linha, 20].Value = contadoresEquipamento.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                            planilha.Cells[linha, 21].Value = contadoresEquipamento.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE;
                            totalAgrupamentoColor += Convert.ToInt32(planilha.Cells[linha, 21].Value);
                            valorImpressao += Convert.ToInt32(planilha.Cells[linha, 21].Value);
                            planilha.Cells[linha, 22].Value = contadoresEquipamento.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * contadoresEquipamento.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                            valorFinalAgrupamentoColor += Convert.ToDecimal(planilha.Cells[linha, 22].Value);
                            somarImpressao += Convert.ToDecimal(planilha.Cells[linha, 22].Value);

                            if (planilha.Cells[linha, 19].Value != null)
                            {
                                planilha.Cells[linha, 13].Value = Convert.ToInt32(planilha.Cells[linha, 10].Value) - Convert.ToInt32(planilha.Cells[linha, 18].Value);
                                planilha.Cells[linha, 14].Value = Convert.ToInt32(planilha.Cells[linha, 12].Value) - Convert.ToInt32(planilha.Cells[linha, 19].Value);
                            }
                            else
                            {
                                planilha.Cells[linha, 13].Value = Convert.ToInt32(planilha.Cells[linha, 10].Value);
                                planilha.Cells[linha, 14].Value = Convert.ToInt32(planilha.Cells[linha, 12].Value);
                            }
                        }
                        catch
                        {
                            planilha.Cells[linha, 13].Value = Convert.ToInt32(planilha.Cells[linha, 10].Value);
                            planilha.Cells[linha, 14].Value = Convert.ToInt32(planilha.Cells[linha, 12].Value);
                            planilha.Cells[linha, 18].Value = "";
                            planilha.Cells[linha, 19].Value = "";
                            planilha.Cells[linha, 20].Value = "";
                            planilha.Cells[linha, 21].Value = "";
                            planilha.Cells[linha, 22].Value = "";
                        }

                        try
                        {
                            // The A3 color counters still come from fatura and faturaAnterior,
                            // while the A3 color price and quantity come from faturaContadores'
                            // rows.
                            contadorFinalLocacaoFisico = fatura.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == 5).FirstOrDefault();
                            contadorAnteriorLocacaoFisico = faturaAnterior.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == 5).FirstOrDefault();
                            planilha.Cells[linha, 28].Value = contadorAnteriorLocacaoFisico.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE;
                            planilha.Cells[linha, 29].Value = contadorFinalLocacaoFisico.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE;
                            planilha.Cells[linha, 30].Value = contadoresEquipamento.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                            planilha.Cells[linha, 31].Value = contadoresEquipamento.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE;
                            totalAgrupamentoColor3 += Convert.ToInt32(planilha.Cells[linha, 31].Value);
                            valorImpressao += Convert.ToInt32(planilha.Cells[linha, 31].Value);
                            planilha.Cells[linha, 32].Value = contadoresEquipamento.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * contadoresEquipamento.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                            valorFinalAgrupamentoColor3 += Convert.ToDecimal(planilha.Cells[linha, 32].Value);
                            somarImpressao += Convert.ToDecimal(planilha.Cells[linha, 32].Value);
                        }
                        catch
                        {
                            planilha.Cells[linha, 28].Value = "";
                            planilha.Cells[linha, 29].Value = "";
                            planilha.Cells[linha, 30].Value = "";
                            planilha.Cells[linha, 31].Value = "";
                            planilha.Cells[linha, 32].Value = "";
                        }
                        try
                        {
                            int qtdContador = 0;
                            int contadorAnterior = 0;
                            
                            // Same rule as in the first loop: the A3 color counters are subtracted
                            // only when column 29 holds a positive number.
                            if (!string.IsNullOrEmpty((planilha.Cells[linha, 29].Value).ToString()) && Convert.ToInt32(planilha.Cells[linha, 29].Value) > 0)
                            {
                                qtdContador = Convert.ToInt32(planilha.Cells[linha, 29].Value);
                                contadorAnterior = Convert.ToInt32(planilha.Cells[linha, 28].Value);
                            }
                            // The type-4 counters also come from the current and previous
                            // billings, not from faturaContadores.
                            contadorFinalLocacaoFisico = fatura.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == 4).FirstOrDefault();
                            contadorAnteriorLocacaoFisico = faturaAnterior.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == 4).FirstOrDefault();
                            planilha.Cells[linha, 23].Value = contadorAnteriorLocacaoFisico.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE - contadorAnterior;
                            planilha.Cells[linha, 24].Value = contadorFinalLocacaoFisico.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE - qtdContador;
                            planilha.Cells[linha, 25].Value = contadoresEquipamento.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                            planilha.Cells[linha, 26].Value = contadoresEquipamento.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE;
                            totalAgrupamentoMono3 += Convert.ToInt32(planilha.Cells[linha, 26].Value);
                            valorImpressao += Convert.ToInt32(planilha.Cells[linha, 26].Value);
                            planilha.Cells[linha, 27].Value = contadoresEquipamento.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * contadoresEquipamento.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                            valorFinalAgrupamentoMono3 += Convert.ToDecimal(planilha.Cells[linha, 27].Value);
                            somarImpressao += Convert.ToDecimal(planilha.Cells[linha, 27].Value);
                        }
                        catch
                        {
                            planilha.Cells[linha, 23].Value = "";
                            planilha.Cells[linha, 24].Value = "";
                            planilha.Cells[linha, 25].Value = "";
                            planilha.Cells[linha, 26].Value = "";
                            planilha.Cells[linha, 27].Value = "";
                        }

                        // Row totals for this printer, built the same way as in the first loop.
                        planilha.Cells[linha, 33].Value = valorImpressao;
                        planilha.Cells[linha, 34].Value = somarImpressao;
                        planilha.Cells[linha, 35].Value = somarImpressao + Convert.ToDecimal(planilha.Cells[linha, 8].Value);
                        valorFinalAgrupamentoLocacao += Convert.ToDecimal(planilha.Cells[linha, 35].Value);
                        linha++;
                    }

                    // The totals row sits directly under the last printer and has no label. Its
                    // figures cover the rows of both loops.
                    planilha.Cells[linha, 16].Value = totalMonoAgrupamento;
                    planilha.Cells[linha, 17].Value = valorFinalAgrupamentoMono;
                    planilha.Cells[linha, 21].Value = totalAgrupamentoColor;
                    planilha.Cells[linha, 22].Value = valorFinalAgrupamentoColor;
                    planilha.Cells[linha, 26].Value = totalAgrupamentoMono3;
                    planilha.Cells[linha, 27].Value = valorFinalAgrupamentoMono3;
                    planilha.Cells[linha, 31].Value = totalAgrupamentoColor3;
                    planilha.Cells[linha, 32].Value = valorFinalAgrupamentoColor3;
                    // Total pages of all four kinds. For example, 1200 + 300 + 40 + 10 gives 1550.
                    planilha.Cells[linha, 33].Value = totalMonoAgrupamento + totalAgrupamentoColor + totalAgrupamentoMono3 + totalAgrupamentoColor3;
                    planilha.Cells[linha, 34].Value = valorFinalAgrupamentoMono + valorFinalAgrupamentoColor + valorFinalAgrupamentoMono3 + valorFinalAgrupamentoColor3;
                    // This is the only total that includes rent, since it sums column 35 of every
                    // row.
                    planilha.Cells[linha, 35].Value = valorFinalAgrupamentoLocacao;

                    // The summary row holds only the A4 mono and color figures. A3 totals and rent
                    // appear only on the group sheet.
                    relatorioFinal.Cells[cont, 1].Value = grupo.AGRUPAMENTO_DESCRICAO;
                    relatorioFinal.Cells[cont, 2].Value = totalMonoAgrupamento;
                    relatorioFinal.Cells[cont, 3].Value = valorFinalAgrupamentoMono;
                    relatorioFinal.Cells[cont, 4].Value = totalAgrupamentoColor;
                    relatorioFinal.Cells[cont, 5].Value = valorFinalAgrupamentoColor;
                    // Summary totals add A4 mono and A4 color only. For example, 1200 pages and
                    // 300 pages give 1500.
                    relatorioFinal.Cells[cont, 6].Value = totalMonoAgrupamento + totalAgrupamentoColor;
                    relatorioFinal.Cells[cont, 7].Value = valorFinalAgrupamentoMono + valorFinalAgrupamentoColor;
                    cont++;
                    // The money totals are reset here, after both the totals row and the summary
                    // row have read them. The page counts are reset at the top of the next group.
                    valorFinalAgrupamentoMono = 0;
                    valorFinalAgrupamentoColor = 0;
                    valorFinalAgrupamentoMono3 = 0;
                    valorFinalAgrupamentoColor3 = 0;
                    valorFinalAgrupamentoLocacao = 0;
                    // Fits all 35 columns, including the unlabelled running-number column, to
                    // their content.
                    planilha.Column(1).AutoFit();
                    planilha.Column(2).AutoFit();
                    planilha.Column(3).AutoFit();
                    planilha.Column(4).AutoFit();
                    planilha.Column(5).AutoFit();
                    planilha.Column(6).AutoFit();
                    planilha.Column(7).AutoFit();
                    planilha.Column(8).AutoFit();
                    planilha.Column(9).AutoFit();
                    planilha.Column(10).AutoFit();
                    planilha.Column(11).AutoFit();
                    planilha.Column(12).AutoFit();
                    planilha.Column(13).AutoFit();
                    planilha.Column(14).AutoFit();
                    planilha.Column(15).AutoFit();
                    planilha.Column(16).AutoFit();
                    planilha.Column(17).AutoFit();
                    planilha.Column(18).AutoFit();
                    planilha.Column(19).AutoFit();
                    planilha.Column(20).AutoFit();
                    planilha.Column(21).AutoFit();
                    planilha.Column(22).AutoFit();
                    planilha.Column(23).AutoFit();
                    planilha.Column(24).AutoFit();
                    planilha.Column(25).AutoFit();
                    planilha.Column(26).AutoFit();
                    planilha.Column(27).AutoFit();
                    planilha.Column(28).AutoFit();
                    planilha.Column(29).AutoFit();
                    planilha.Column(30).AutoFit();
                    planilha.Column(31).AutoFit();
                    planilha.Column(32).AutoFit();
                    planilha.Column(33).AutoFit();
                    planilha.Column(34).AutoFit();
                    planilha.Column(35).AutoFit();
                }

                // Fits the summary columns. Column 8 holds only the merged title cells.
                relatorioFinal.Column(1).AutoFit();
                relatorioFinal.Column(2).AutoFit();
                relatorioFinal.Column(3).AutoFit();
                relatorioFinal.Column(4).AutoFit();
                relatorioFinal.Column(5).AutoFit();
                relatorioFinal.Column(6).AutoFit();
                relatorioFinal.Column(7).AutoFit();
                relatorioFinal.Column(8).AutoFit();
                
                package.Workbook.Properties.Title = "Relatorio_final_" + fatura.FATURAMENTO_DATA_FINAL.Month;
                package.Workbook.Properties.Author = "LORNEVIK-System";
                package.Workbook.Properties.Subject = "Planilha demonstrativa de faturamento.";
                package.Workbook.Properties.Company = "LorsaVio";
                package.Workbook.Properties.HyperlinkBase = new Uri("http://www.uptechnologies.example/");
                package.Workbook.Properties.SetCustomPropertyValue("Checked by", "UpTecnologies");
                package.Save();
            }
            // Returns the stream into which the package was saved.
            return stream;
        }
    }
}
