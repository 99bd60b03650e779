/*
 * Builds a one-sheet Excel billing statement for one billing record and returns it as an in-memory
 * stream. It reads the billing record for its project, contract and period, then writes three
 * stacked tables: equipment rental per equipment type, printing per print price, and consumables
 * requested in the period. A single row cursor and one running item number are shared by all three
 * tables, so each table starts just below the one before it. The workbook is saved into the stream
 * that is returned.
 */
using VELDAFEN.Consumivel;
using WELMERA;
using WELMERA.Faturamento;
using BraraDor;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Mail;

namespace VELDAFEN.Faturamento
{
    public partial class FaturamentoBL
    {
        /// <summary>
        /// Each call creates a new stream, and the caller receives it. The billing record for
        /// idFaturamento must exist, because its project, contract and dates are read without null
        /// checks.
        /// </summary>
        public MemoryStream ExportarFaturamentoMEC(int idFaturamento)
        {
            MemoryStream file = new MemoryStream();

            var fat = this.obterFaturamento(idFaturamento);

            // The package is bound to the stream, and package.Save at the end of this block writes
            // the workbook bytes into it.
            using (var package = new ExcelPackage(file))
            {
                var ws = package.Workbook.Worksheets.Add("Dados");

                // Rows 2 to 6 are title rows, each merged across columns A to E. Only the
                // project-name row is given a gray fill.
                ws.Cells["A2:E2"].Value = fat.PROJETO.PROJETO_NOME.ToString();
                ws.Cells["A2:E2"].Style.Fill.PatternType = ExcelFillStyle.Solid;
                ws.Cells["A2:E2"].Merge = true;
                ws.Cells["A2:E2"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                ws.Cells["A2:E2"].Style.Fill.BackgroundColor.SetColor(Color.LightGray);

                ws.Cells["A3:E3"].Merge = true;
                ws.Cells["A3:E3"].Value = "Numero do contrato " + fat.CONTRATO.CONTRATO_NUMERO;
                ws.Cells["A3:E3"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                ws.Cells["A4:E4"].Merge = true;
                ws.Cells["A4:E4"].Value = "Periodo da medição: " + fat.FATURAMENTO_DATA_INICIAL.ToShortDateString() + " até " + fat.FATURAMENTO_DATA_FINAL.ToShortDateString();
                ws.Cells["A4:E4"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                ws.Cells["A5:E5"].Merge = true;
                ws.Cells["A5:E5"].Value = "GRUPO 1";
                ws.Cells["A5:E5"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                ws.Cells["A6:E6"].Merge = true;
                ws.Cells["A6:E6"].Value = "VALOR DE LOCAÇÃO DOS EQUIPAMENTOS";
                ws.Cells["A6:E6"].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                // Row 7 holds the rental column headers. Every later row is addressed as countItem
                // + 7, so the first rental item lands on row 8.
                ws.Cells[7, 1].Value = "ITEM";
                ws.Cells[7, 2].Value = "ESPECIFICAÇÃO";
                ws.Cells[7, 3].Value = "QTD DE EQUIPAMENTOS";
                ws.Cells[7, 4].Value = "VALOR UNIT. (Pro Rata)";
                ws.Cells[7, 5].Value = "VALOR MENSAL TOTAL";

                // countItem moves the row cursor and is also advanced for total, title and header
                // rows. count is the item number shown in column A and is never reset, so
                // numbering continues across all three tables.
                int countItem = 0, count = 0;
                decimal sumtotal = 0;
                FaturamentoLocacaoBL flBl = new FaturamentoLocacaoBL();
                var listLocacao = flBl.ObtemListaFatLocacao(idFaturamento, null);

                // One rental row is written for each equipment type linked to this billing. For
                // example, two types put items 1 and 2 on rows 8 and 9, the Total on row 10, the
                // print title on row 11 and the print headers on row 12.
                var listOfTipos = new TipoEquipamentoLocacaoBL().obterTipoEquipamentoLocacaoFaturamento(idFaturamento);
                foreach (var item in listOfTipos)
                {
                    countItem++;
                    count++;
                    ws.Cells[countItem + 7, 1].Value = count.ToString();
                    ws.Cells[countItem + 7, 2].Value = item.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_NOME;
                    ws.Cells[countItem + 7, 3].Value = item.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_QTDE_CONTRATADA;
                    ws.Cells[countItem + 7, 4].Value = item.TIPO_EQUIPAMENTO_LOCACAO_VALOR_MENSAL;
                    // The monthly total for a type is the sum of the rental values of its queues'
                    // entries. The same sum is added to sumtotal on the next statement, so the
                    // Total row equals the sum of column E.
                    ws.Cells[countItem + 7, 5].Value = listLocacao.Where(f => f.FILA.TIPO_EQUIPAMENTO_ID == item.TIPO_EQUIPAMENTO_ID)
                                                                 .Select(f => f.FATURAMENTO_LOCACAO_VALOR)
                                                                 .Sum();
                    sumtotal = sumtotal + listLocacao.Where(f => f.FILA.TIPO_EQUIPAMENTO_ID == item.TIPO_EQUIPAMENTO_ID)
                                                                 .Select(f => f.FATURAMENTO_LOCACAO_VALOR)
                                                                 .Sum();
                }
                // Columns B to D of each Total row are set to empty strings, and only column E
                // carries the amount.
                countItem++;
                ws.Cells[countItem + 7, 1].Value = "Total";
                ws.Cells[countItem + 7, 2].Value = "";
                ws.Cells[countItem + 7, 3].Value = "";
                ws.Cells[countItem + 7, 4].Value = "";
                ws.Cells[countItem + 7, 5].Value = sumtotal;

                countItem++;
                ws.Cells[countItem + 7, 1, (countItem + 7), 5].Merge = true;
                ws.Cells[countItem + 7, 1, (countItem + 7), 5].Value = "VALOR REFERENTE A PÁGINA IMPRESSA";
                ws.Cells[countItem + 7, 1, (countItem + 7), 5].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                countItem++;
                ws.Cells[countItem + 7, 1].Value = "ITEM";
                ws.Cells[countItem + 7, 2].Value = "ESPECIFICAÇÃO";
                ws.Cells[countItem + 7, 3].Value = "QTD ESTIMADA MENSAL";
                ws.Cells[countItem + 7, 4].Value = "VALOR UNIT.";
                ws.Cells[countItem + 7, 5].Value = "VALOR MENSAL TOTAL";

                FaturamentoDAO dao = new FaturamentoDAO();
                // Print records are grouped by their print-price entry. The quantity for a price
                // entry is the sum of the counters of all records that share its ID.
                var listFaturamentoImpressao = dao.obterFaturamentoImpressao(idFaturamento);
                var listOfTipoPapagio = listFaturamentoImpressao.Select(i => i.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO).Distinct().ToList();
                
                decimal sumtotalImpressao = 0;
                foreach (var item in listOfTipoPapagio)
                {
                    countItem++;
                    count++;
                    ws.Cells[countItem + 7, 1].Value = count.ToString();
                    ws.Cells[countItem + 7, 2].Value = item.TAMANHO_PAPEL.TAMANHO_PAPEL_DESCRICAO + " " + item.TIPO_IMPRESSAO.TIPO_IMPRESSAO_DESCRICAO;
                    ws.Cells[countItem + 7, 3].Value = listFaturamentoImpressao.Where(f => f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ID == item.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ID).Select(f => f.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE).Sum();
                    // The price is stored per thousand pages, so it is divided by 1000 to get the
                    // price per page. For example, 50 per thousand gives 0.05 per page, and 2000
                    // counted pages give 0.05 × 2000 = 100 in column E.
                    var valorUnit = item.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_VALOR_MILHEIRO / 1000;
                    ws.Cells[countItem + 7, 4].Value = valorUnit;
                    ws.Cells[countItem + 7, 5].Value = valorUnit * listFaturamentoImpressao.Where(f => f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ID == item.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ID).Select(f => f.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE).Sum();
                    sumtotalImpressao = sumtotalImpressao + (valorUnit * listFaturamentoImpressao.Where(f => f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ID == item.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ID).Select(f => f.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE).Sum());
                }
                countItem++;
                ws.Cells[countItem + 7, 1].Value = "Total";
                ws.Cells[countItem + 7, 2].Value = "";
                ws.Cells[countItem + 7, 3].Value = "";
                ws.Cells[countItem + 7, 4].Value = "";
                ws.Cells[countItem + 7, 5].Value = sumtotalImpressao;

                countItem++;
                // Here the third table, for consumables, begins. Unlike the first two tables, it
                // gets no Total row after its items.
                ws.Cells[countItem + 7, 1, (countItem + 7), 5].Merge = true;
                ws.Cells[countItem + 7, 1, (countItem + 7), 5].Value = "VALOR AO PAPEL FORNECIDO";
                ws.Cells[countItem + 7, 1, (countItem + 7), 5].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                countItem++;
                ws.Cells[countItem + 7, 1].Value = "ITEM";
                ws.Cells[countItem + 7, 2].Value = "ESPECIFICAÇÃO";
                ws.Cells[countItem + 7, 3].Value = "QTD ESTIMADA MENSAL";
                ws.Cells[countItem + 7, 4].Value = "VALOR UNIT.";
                ws.Cells[countItem + 7, 5].Value = "VALOR MENSAL TOTAL";


                // A second billing lookup supplies the period dates and the project ID used to
                // select consumable requests. No request ID is passed in the last argument.
                var fatDao = new FaturamentoBL().obterFaturamento(idFaturamento);

                Consumivel.SolicitacaoBL bl = new Consumivel.SolicitacaoBL();
                var listSolicitacao = bl.ObterSolicitacaoFaturamento(fatDao.FATURAMENTO_DATA_INICIAL, fatDao.FATURAMENTO_DATA_FINAL, fatDao.PROJETO_ID, null);

                // One row is written for each distinct consumable description. Its quantity and
                // value are the sums over all requests that carry that description.
                var listOfTypes = listSolicitacao.Select(c => c.CONSUMIVEL_DESCRICAO).Distinct().ToList();

                foreach (var item in listOfTypes)
                {
                    countItem++;
                    count++;
                    ws.Cells[countItem + 7, 1].Value = count.ToString();
                    var sum = listSolicitacao.Where(i => i.CONSUMIVEL_DESCRICAO == item).Select(i => i.SOLICITACAO_CONSUMIVEL_QUANTIDADE).Sum();
                    var valor = listSolicitacao.Where(i => i.CONSUMIVEL_DESCRICAO == item).Select(i => i.SOLICITACAO_CONSUMIVEL_VALOR).Sum();
                    // The unit price is the total value divided by the total quantity. For
                    // example, a value of 300 over a quantity of 6 gives 50. When the quantity is
                    // null or the division throws, the exception is swallowed and unidade stays 0.
                    decimal unidade = 0;
                    try
                    {
                        if(sum != null)
                        {
                            unidade = Convert.ToDecimal(valor / sum);
                        }
                    }
                    catch
                    {
                    }
                    ws.Cells[countItem + 7, 2].Value = item;
                    ws.Cells[countItem + 7, 3].Value = sum;
                    // The unit price and the value are written as text, while the first two tables
                    // write numbers. Formulas or numeric formats applied to these cells will
                    // therefore treat them as strings.
                    ws.Cells[countItem + 7, 4].Value = unidade.ToString();
                    ws.Cells[countItem + 7, 5].Value = valor.ToString();
                }

                // Columns A to E are auto-fitted after all rows are written, so each width
                // accounts for every row in all three tables.
                ws.Column(1).AutoFit();
                ws.Column(2).AutoFit();
                ws.Column(3).AutoFit();
                ws.Column(4).AutoFit();
                ws.Column(5).AutoFit();

                package.Workbook.Properties.Title = "Relatorio_final_" + fat.FATURAMENTO_DATA_FINAL.Month.ToString();
                package.Workbook.Properties.Author = "LORNEVIK-System";
                package.Workbook.Properties.Subject = "Planilha demonstrativa de faturamento.";
                package.Workbook.Properties.Company = "SolbeLia";
                package.Workbook.Properties.HyperlinkBase = new Uri(@"http://www.uptechnologies.example/");
                //// Custom file properties:

                package.Workbook.Properties.SetCustomPropertyValue("Checked by", "UpTechnologies");  // Custom text field

                package.Save();
            }

            // The stream is returned to the caller, who owns it and is responsible for disposing
            // of it.
            return file;
        }
    }
}
