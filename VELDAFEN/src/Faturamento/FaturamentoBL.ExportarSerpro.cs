/*
 * Builds an Excel workbook in memory for one billing record, with one row per printer on a "Dados"
 * sheet, and returns it as a stream. It loads the billing and the one before it for the same
 * project and contract. Each printer row pairs the earlier counter position (or the printer's
 * first physical counter when no earlier one exists) with the current one. It also copies the
 * stored print quantities and unit prices, and adds the rental value to reach a row total. The
 * workbook is saved into the stream only after every row and column width is set.
 */
using WELMERA.Faturamento;
using System;
using System.IO;
using System.Linq;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System.Drawing;
using WELMERA.Impressora;
using WELMERA;

namespace VELDAFEN.Faturamento
{
    public partial class FaturamentoBL
    {

        #region Impressão

        /// <summary>
        /// Callers own the returned stream, and the workbook is written into it by Save at the end
        /// of the package block.
        /// </summary>
        public MemoryStream ExportarFaturamentoSerpro(int idFaturamento)
        {
            MemoryStream memoryStream = new MemoryStream();
            // Every later cell reads navigation properties of this record (PROJETO, CONTRATO,
            // counter positions), so those must be reachable when the export runs.
            FATURAMENTO faturamentoparaexportar = this.obterFaturamento(idFaturamento);

            int idprojeto = faturamentoparaexportar.PROJETO_ID;
            // CONTRATO_ID is nullable, and .Value throws InvalidOperationException when it is
            // null, so a billing without a contract cannot be exported.
            int idcontrato = faturamentoparaexportar.CONTRATO_ID.Value;

            // May return null, for example for the first billing of a contract; the counter blocks
            // below then fall back to the printer's first physical counter.
            FATURAMENTO faturamentoanterior = this.ObtemFaturamentoAnterior(idprojeto, idcontrato, faturamentoparaexportar.FATURAMENTO_ID);

            //totalizadores
            var totalImpressoes = 0;
            // Unlike totalImpressoes and valortotalImpressao, which are reset per printer, these
            // accumulate across all printers.
            var totalp4 = 0;
            var totalp3 = 0;
            var totalLc = 0;
            var valortotalImpressao = (decimal)0.0;
            var valortotalp4 = (decimal)0.0;
            var valortotalp3 = (decimal)0.0;
            var totalgeral = 0;
            // Running sum of column 35 over every printer row.
            var somavalorTotal = (decimal)0;

            // The package is bound to memoryStream here, so excelPackage.Save() at the end writes
            // the workbook bytes into that same stream.
            using (ExcelPackage excelPackage = new ExcelPackage(memoryStream))
            {
                ExcelWorksheet aba = excelPackage.Workbook.Worksheets.Add("Dados");

                //Criando arquivo Excell com os Campos


                aba.Cells[1, 1].Value = faturamentoparaexportar.PROJETO.PROJETO_NOME;
                aba.Cells[1, 1].Style.Font.Name = "Verdana";
                aba.Cells[1, 1].Style.Font.Size = 18;
                // The title cell is merged across all 35 data columns so it spans the full table
                // width.
                aba.Cells[1, 1, 1, 35].Style.Fill.PatternType = ExcelFillStyle.Solid;
                aba.Cells[1, 1, 1, 35].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                aba.Cells[1, 1, 1, 35].Merge = true;
                aba.Cells[1, 1, 1, 35].Style.Fill.BackgroundColor.SetColor(Color.LightGray);
                aba.Cells[1, 1, 1, 35].Style.Font.Color.SetColor(Color.Black);

                // The contract and period lines are merged only across columns 1 to 6.
                aba.Cells[2, 1].Value = "Numero do contrato " + faturamentoparaexportar.CONTRATO.CONTRATO_NUMERO;
                aba.Cells[2, 1].Style.Font.Name = "Verdana";
                aba.Cells[2, 1, 2, 6].Style.Fill.PatternType = ExcelFillStyle.Solid;
                aba.Cells[2, 1, 2, 6].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                aba.Cells[2, 1, 2, 6].Merge = true;
                aba.Cells[2, 1, 2, 6].Style.Fill.BackgroundColor.SetColor(Color.White);
                aba.Cells[2, 1, 2, 6].Style.Font.Color.SetColor(Color.Black);

                // ToShortDateString follows the current thread culture, so the date format depends
                // on the server locale.
                aba.Cells[3, 1].Value = "Periodo da medição " + faturamentoparaexportar.FATURAMENTO_DATA_INICIAL.ToShortDateString() + " a " + faturamentoparaexportar.FATURAMENTO_DATA_FINAL.ToShortDateString();
                aba.Cells[3, 1].Style.Font.Name = "Verdana";
                aba.Cells[3, 1, 3, 6].Style.Fill.PatternType = ExcelFillStyle.Solid;
                aba.Cells[3, 1, 3, 6].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                aba.Cells[3, 1, 3, 6].Merge = true;
                aba.Cells[3, 1, 3, 6].Style.Fill.BackgroundColor.SetColor(Color.White);
                aba.Cells[3, 1, 3, 6].Style.Font.Color.SetColor(Color.Black);

                //escreve o titulo das colunas
                aba.Cells[4, 2].Value = "Agrupamento";
                // Column 1 gets no header, because the loop writes a sequence number there.
                aba.Cells[4, 3].Value = "Local";
                aba.Cells[4, 4].Value = "Fila";
                aba.Cells[4, 5].Value = "Tipo";
                aba.Cells[4, 6].Value = "Equipamento";
                aba.Cells[4, 7].Value = "Serial";
                aba.Cells[4, 8].Value = "Dias";
                aba.Cells[4, 9].Value = "Valor Mensal";
                aba.Cells[4, 10].Value = "Valor Aluguel";
                aba.Cells[4, 11].Value = "Data Inicio";
                aba.Cells[4, 12].Value = "Contador Inicial";
                aba.Cells[4, 13].Value = "Data Fim";
                aba.Cells[4, 14].Value = "Contador Final";
                aba.Cells[4, 15].Value = "Valor unit. A4 Mono";
                aba.Cells[4, 16].Value = "qtde A4 Mono";
                aba.Cells[4, 17].Value = "Valor A4 Mono";
                aba.Cells[4, 18].Value = "Contador Color Inicial";
                aba.Cells[4, 19].Value = "Contador Color Final";
                aba.Cells[4, 20].Value = "Valor unit. A4 Color";
                aba.Cells[4, 21].Value = "qtde A4 Color";
                aba.Cells[4, 22].Value = "Valor A4 Color";
                aba.Cells[4, 23].Value = "Contador A3 Mono Inicial";
                aba.Cells[4, 24].Value = "Contador A3 Mono Final";
                aba.Cells[4, 25].Value = "Valor unit. A3";
                aba.Cells[4, 26].Value = "qtde A3";
                aba.Cells[4, 27].Value = "Valor A3";
                aba.Cells[4, 28].Value = "Contador A3 Color Inicial";
                aba.Cells[4, 29].Value = "Contador A3 Color Final";
                aba.Cells[4, 30].Value = "Valor unit. A3 Color";
                aba.Cells[4, 31].Value = "qtde A3 Color";
                aba.Cells[4, 32].Value = "Valor A3 Color";
                aba.Cells[4, 33].Value = "soma Produção";
                aba.Cells[4, 34].Value = "Valor impressões";
                aba.Cells[4, 35].Value = "Valor total (Impressão + Locação)";



                //fim Criação arquivo excell

                var faturamentoDao = new FaturamentoDAO();
                // Holds all billing-print lines for this billing; each printer's lines are
                // filtered from it in memory instead of being queried again.
                var listagemdados = faturamentoDao.obterFaturamentoImpressao(idFaturamento, null, null);

                // Each printer here yields one sheet row, in the order this call returns them.
                var impressorasCAOP = new FaturamentoDAO().obterImpressoraFaturamento(idFaturamento, null, null);


                // Rows 1 to 4 hold title, contract, period and headers, so data starts at row 5.
                var linhaAtual = 5;


                foreach (IMPRESSORA impr in impressorasCAOP)
                {
                    // These two are per-row subtotals, written to columns 33 and 34 before moving
                    // on.
                    totalImpressoes = 0;
                    valortotalImpressao = 0;

                    // Sequence number derived from the row: row 5 shows 4, row 6 shows 5.
                    aba.Cells[linhaAtual, 1].Value = (linhaAtual - 1);
                    // Materialized once so the repeated Where/FirstOrDefault calls below run over
                    // this printer's lines only.
                    var linha = listagemdados.Where(i => i.IMPRESSORA_ID == impr.IMPRESSORA_ID).ToList();

                    aba.Cells[linhaAtual, 2].Value = impr.FILA.LOCAL.AGRUPAMENTO.AGRUPAMENTO_DESCRICAO;
                    aba.Cells[linhaAtual, 3].Value = impr.FILA.LOCAL.LOCAL_NOME;
                    aba.Cells[linhaAtual, 4].Value = impr.FILA.FILA_NOME;
                    // Only the exact text "Tipo 1" is shown as Policromática; any other type name,
                    // including a different case, is shown as Monocromática.
                    if ((impr.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_NOME) == "Tipo 1")
                        aba.Cells[linhaAtual, 5].Value = "Policromática";
                    else
                        aba.Cells[linhaAtual, 5].Value = "Monocromática";
                    aba.Cells[linhaAtual, 6].Value = impr.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO;
                    aba.Cells[linhaAtual, 7].Value = impr.INVENTARIO.INVENTARIO_SERIAL;
                    // ElementAt(0) needs at least one billing-print line for this printer; with
                    // none it throws outside any try and ends the whole export.
                    aba.Cells[linhaAtual, 8].Value = linha.ElementAt(0).FATURAMENTO_LOCACAO.FATURAMENTO_LOCACAO_DIAS;
                    aba.Cells[linhaAtual, 9].Value = impr.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_LOCACAO.ElementAt(0).TIPO_EQUIPAMENTO_LOCACAO_VALOR_MENSAL;
                    aba.Cells[linhaAtual, 10].Value = linha.ElementAt(0).FATURAMENTO_LOCACAO.FATURAMENTO_LOCACAO_VALOR;

                    // Counter type 1 positions feed columns 11 to 17; the current billing's
                    // position gives the end date and counter.
                    var contadorFisicoPosicaoSelecionado = faturamentoparaexportar.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == impr.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == 1).FirstOrDefault();
                    FATURAMENTO_COTADOR_FISICO_POSICAO contadorFisicoPosicaoAnterior = null;
                    if (faturamentoanterior != null)
                        contadorFisicoPosicaoAnterior = faturamentoanterior.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == impr.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == 1).FirstOrDefault();

                    // Queried for every printer even when the earlier position exists, since the
                    // choice between them is made per cell below.
                    var contadorFisicoPrimeiro = new ContadorDAO().obterPrimeiroContador(impr.IMPRESSORA_ID, 1);

                    // If any lookup in this block throws, the catch discards the exception; cells
                    // already written stay, later ones in columns 11 to 17 stay empty, and totals
                    // added before the throw are kept.
                    try
                    {
                        // The start date and counter come from the previous billing's position
                        // when one exists, otherwise from the printer's first physical counter.
                        aba.Cells[linhaAtual, 11].Value = contadorFisicoPosicaoAnterior != null ? contadorFisicoPosicaoAnterior.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM.ToString() : contadorFisicoPrimeiro.CONTADOR_FISICO_DATA.ToString();
                        aba.Cells[linhaAtual, 12].Value = contadorFisicoPosicaoAnterior != null ? contadorFisicoPosicaoAnterior.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE : contadorFisicoPrimeiro.CONTADOR_FISICO_QUANTIDADE;
                        aba.Cells[linhaAtual, 13].Value = contadorFisicoPosicaoSelecionado.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM.ToString();
                        aba.Cells[linhaAtual, 14].Value = contadorFisicoPosicaoSelecionado.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE;
                        // The line with paper size id 1 and print type id 1 feeds columns 15 to
                        // 17, whose headers read A4 Mono.
                        aba.Cells[linhaAtual, 15].Value = linha.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                        aba.Cells[linhaAtual, 16].Value = Convert.ToInt32(linha.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE);

                        // Value equals stored quantity times unit price, for example 1000 × 0.05 =
                        // 50.00.
                        aba.Cells[linhaAtual, 17].Value = Convert.ToDecimal(linha.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * linha.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO);

                        // The same mono quantity is added to the row subtotal and to the file-wide
                        // total; both value sums use the same product as column 17.
                        totalImpressoes += Convert.ToInt32(linha.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE);
                        totalp4 += Convert.ToInt32(linha.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE);
                        valortotalImpressao += Convert.ToDecimal(linha.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * linha.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO);
                        valortotalp4 += Convert.ToDecimal(linha.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * linha.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO);
                    }
                    catch { }


                    // Counter type 3 and print type id 3 feed columns 18 to 22, whose headers read
                    // A4 Color.
                    try
                    {
                        contadorFisicoPosicaoSelecionado = faturamentoparaexportar.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == impr.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == 3).FirstOrDefault();
                        if (faturamentoanterior != null)
                        {
                            contadorFisicoPosicaoAnterior = faturamentoanterior.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == impr.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == 3).FirstOrDefault();
                            // If a previous billing exists but has no type 3 position for this
                            // printer, this throws and the catch blanks columns 20 to 22, leaving
                            // 18 and 19 empty.
                            aba.Cells[linhaAtual, 18].Value = contadorFisicoPosicaoAnterior.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE;
                        }
                        else
                        {
                            // Without a previous billing, the initial color counter is the
                            // printer's first type 3 physical counter.
                            var contadorFisicoPosicao = new ContadorDAO().obterPrimeiroContador(impr.IMPRESSORA_ID, 3);
                            aba.Cells[linhaAtual, 18].Value = contadorFisicoPosicao.CONTADOR_FISICO_QUANTIDADE;
                        }

                        aba.Cells[linhaAtual, 19].Value = linha.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_FINAL;
                        aba.Cells[linhaAtual, 20].Value = linha.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                        // Quantity is derived from the sheet cells themselves: final 1500 minus
                        // initial 1200 writes 300.
                        aba.Cells[linhaAtual, 21].Value = Convert.ToInt32(aba.Cells[linhaAtual, 19].Value) - Convert.ToInt32(aba.Cells[linhaAtual, 18].Value);
                        // This value multiplies the stored quantity of the billing line, not the
                        // difference written in column 21.
                        aba.Cells[linhaAtual, 22].Value = Convert.ToDecimal(linha.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * linha.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO);

                        totalImpressoes += Convert.ToInt32(aba.Cells[linhaAtual, 21].Value);
                        totalp3 += Convert.ToInt32(aba.Cells[linhaAtual, 21].Value);

                        valortotalImpressao += Convert.ToDecimal(linha.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * linha.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO);
                        valortotalp3 += Convert.ToDecimal(linha.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * linha.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO);
                    }
                    catch
                    {
                        // Columns 18 and 19 keep whatever was written before the failure.
                        aba.Cells[linhaAtual, 20].Value = "";
                        aba.Cells[linhaAtual, 21].Value = "";
                        aba.Cells[linhaAtual, 22].Value = "";
                    }




                    // The row's print count and value include only the parts whose block ran far
                    // enough to add them.
                    aba.Cells[linhaAtual, 33].Value = totalImpressoes;
                    aba.Cells[linhaAtual, 34].Value = valortotalImpressao;

                    // Row total adds the rental value to the print value: 50.00 printing plus
                    // 300.00 rental gives 350.00.
                    aba.Cells[linhaAtual, 35].Value = valortotalImpressao + linha.ElementAt(0).FATURAMENTO_LOCACAO.FATURAMENTO_LOCACAO_VALOR;
                    // Read back from the cell so the running sum matches exactly what the sheet
                    // shows.
                    somavalorTotal += Convert.ToDecimal(aba.Cells[linhaAtual, 35].Value);

                    linhaAtual++;
                }



                // formata a largura de todas as colunas
                aba.Column(1).AutoFit();
                // Widths are fitted after all rows are written, so they cover data as well as
                // headers.
                aba.Column(2).AutoFit();
                aba.Column(3).AutoFit();
                aba.Column(4).AutoFit();
                aba.Column(5).AutoFit();
                aba.Column(6).AutoFit();
                aba.Column(7).AutoFit();
                aba.Column(8).AutoFit();
                aba.Column(9).AutoFit();
                aba.Column(10).AutoFit();
                aba.Column(11).AutoFit();
                aba.Column(12).AutoFit();
                aba.Column(13).AutoFit();
                aba.Column(14).AutoFit();
                aba.Column(15).AutoFit();
                aba.Column(16).AutoFit();
                aba.Column(17).AutoFit();
                aba.Column(18).AutoFit();
                aba.Column(19).AutoFit();
                aba.Column(20).AutoFit();
                aba.Column(21).AutoFit();
                aba.Column(22).AutoFit();
                aba.Column(23).AutoFit();
                aba.Column(24).AutoFit();
                aba.Column(25).AutoFit();
                aba.Column(26).AutoFit();
                aba.Column(27).AutoFit();
                aba.Column(28).AutoFit();
                aba.Column(29).AutoFit();
                aba.Column(30).AutoFit();
                aba.Column(31).AutoFit();
                aba.Column(32).AutoFit();
                aba.Column(33).AutoFit();
                aba.Column(34).AutoFit();
                aba.Column(35).AutoFit();




                // set some document properties
                excelPackage.Workbook.Properties.Title = "Relatorio_final_" + faturamentoparaexportar.FATURAMENTO_DATA_FINAL.Month.ToString();
                // The title carries only the month number of the final date; a period ending in
                // March gives "Relatorio_final_3".
                excelPackage.Workbook.Properties.Author = "LORNEVIK-System";
                excelPackage.Workbook.Properties.Subject = "Planilha demonstrativa de faturamento.";
                excelPackage.Workbook.Properties.Company = "LorsaVio";
                excelPackage.Workbook.Properties.HyperlinkBase = new Uri("http://www.dradanix.example/");
                excelPackage.Workbook.Properties.SetCustomPropertyValue("Checked by", "DradaNix");
                // Must run before the package is disposed, or the stream stays without the
                // workbook content.
                excelPackage.Save();
            }
            // The stream's read position is left as Save leaves it; callers that read it may need
            // to seek to the start first.
            return memoryStream;
        }
        #endregion
    }
}
