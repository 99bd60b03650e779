/*
 * Builds downtime reports for tickets in a project and period, as lists and as an Excel workbook.
 * Each report loads the period's tickets and clips each ticket's open-to-solution span to the
 * period. It then asks SLABL.calculaSLA for the time counted in that span. That time is compared
 * with the available time: 8 hours per business day from QtdeDiasUteis, which skips weekends and
 * city holidays. Per-site figures come from a second pass that sums the per-ticket results by site
 * name, so the per-ticket pass must run first. The export writes the figures it computes back into
 * the list items, and its per-site sheet then reads them.
 */
using WELMERA;
using WELMERA.Chamados;
using BraraDor;
using SnmpSharpNet;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace VELDAFEN.Chamado
{
    public partial class ChamadoBL
    {
        /// <summary>
        /// Returns one row per ticket with its counted downtime and that downtime as a whole
        /// percentage of the period's business hours. A ticket whose data throws anywhere in the
        /// try block (for example a null SLA_ID, or a missing queue or site) is left out of the
        /// result rather than stopping the report.
        /// </summary>
        public List<CHAMADO_INDISPONIVEL> RelIndisponibilidade(int? idProjeto, DateTime dtInicio, DateTime dtFim)
        {
            SLABL slabl = new SLABL();
            List<CHAMADO> listaChamados = new ChamadoDAO().obterListaChamados(idProjeto, dtInicio, dtFim, false);

            List<CHAMADO_INDISPONIVEL> listaDeIndisponibilidade = new List<CHAMADO_INDISPONIVEL>();
            foreach (CHAMADO cham in listaChamados)
            {
                try
                {
                    CHAMADO_INDISPONIVEL chamInd = new CHAMADO_INDISPONIVEL();
                    chamInd.CHAMADO_ID = cham.CHAMADO_ID;
                    // When the ticket has no LOCAL_ID, its site and city come from its queue's
                    // site. In that case the queue name is kept, and it is blank when the ticket
                    // is tied directly to a site.
                    chamInd.LOCAL_NOME = (cham.LOCAL_ID == null) ? cham.FILA.LOCAL.LOCAL_NOME : cham.LOCAL.LOCAL_NOME;
                    chamInd.CIDADE_ID = (cham.LOCAL_ID == null) ? cham.FILA.LOCAL.CIDADE_ID : cham.LOCAL.CIDADE_ID;
                    chamInd.FILA_NOME = (cham.LOCAL_ID == null) ? cham.FILA.FILA_NOME : "";
                    chamInd.DATA_ABERTURA = cham.CHAMADO_DATA_ABERTURA;
                    chamInd.DATA_SOLUCAO = cham.CHAMADO_DATA_SOLUCAO;
                    chamInd.PROBLEMA = cham.CHAMADO_DESCRICAO;
                    // Reading .Value on a null SLA_ID throws InvalidOperationException, which the
                    // empty catch turns into a skipped ticket.
                    chamInd.SLA_ID = cham.SLA_ID.Value;
                    chamInd.TIPO_EQUIPAMENTO = cham.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_NOME;
                    chamInd.TIPO_CHAMADO = cham.TIPO_CHAMADO.TIPO_CHAMADO_DESCRICAO;

                    // Business days are counted again for each ticket, using the ticket's city, so
                    // holidays of that city lower the available hours.
                    int diaUteis = QtdeDiasUteis(chamInd.CIDADE_ID, dtInicio, dtFim);
                    TimeSpan totalDeHoras = new TimeSpan(diaUteis * 8, 0, 0);
                    chamInd.TOTAL_HORAS_UTEIS = ((int)totalDeHoras.TotalHours).ToString() + "hs";

                    // Clamps the start to the period. For example, a ticket opened three days
                    // before dtInicio is counted from dtInicio.
                    DateTime inicio = (cham.CHAMADO_DATA_ABERTURA < dtInicio) ? dtInicio : cham.CHAMADO_DATA_ABERTURA;
                    // Uses the solution date kept within the period. When the ticket is still
                    // open, downtime runs to the end of the period.
                    DateTime fim = (cham.CHAMADO_DATA_SOLUCAO != null && cham.CHAMADO_DATA_SOLUCAO > dtInicio) ? cham.CHAMADO_DATA_SOLUCAO.Value : (cham.CHAMADO_DATA_SOLUCAO != null ? dtInicio : dtFim);
                    // Caps the end at dtFim, so a solution after the period does not add time
                    // beyond it.
                    if (fim > dtFim) fim = dtFim;

                    chamInd.DATA_1_ATENDIMENTO = cham.CHAMADO_PRIMEIRO_ATENDIMENTO;
                    TimeSpan t = slabl.calculaSLA(inicio, fim, cham.SLA_ID.Value, chamInd.CIDADE_ID);

                    // Whole hours are truncated and the minutes component is added, so 6.75 hours
                    // shows as "6hs 45m".
                    chamInd.INDISPONIBILIDADE = ((int)t.TotalHours).ToString() + "hs " + t.Minutes.ToString() + "m";


                    // Downtime minutes over available minutes, times 100. With 5 business days,
                    // the available time is 40h (2400 min), so 360 min of downtime gives 15. With
                    // zero business days, the guard yields 0 instead of dividing.
                    decimal calculo = (totalDeHoras.TotalMinutes > 0) ? Convert.ToDecimal(t.TotalMinutes / totalDeHoras.TotalMinutes) * 100 : 0;
                    // Convert.ToInt32 on a decimal rounds to the nearest integer, with ties going
                    // to the even value, so 12.5 becomes 12.
                    chamInd.PORCENTAGEM = Convert.ToInt32(calculo);

                    chamInd.EQUIPAMENTO_PARADO = (cham.CHAMADO_EQUIPAMENTO_PARADO != null && cham.CHAMADO_EQUIPAMENTO_PARADO.Value) ? "Sim" : "Não";

                    listaDeIndisponibilidade.Add(chamInd);
                }
                catch
                {

                }
            }

            return listaDeIndisponibilidade;
        }

        /// <summary>
        /// Works in two passes. The first builds per-ticket rows whose PORCENTAGEM field carries
        /// downtime minutes. The second builds one row per site of the project, sums those minutes
        /// for tickets with the same site name, and expresses the sum as a percentage of business
        /// hours multiplied by the site's queue count.
        /// </summary>
        public List<CHAMADO_INDISPONIVEL> RelIndisponibilidadeLocal(int? idProjeto, DateTime dtInicio, DateTime dtFim)
        {
            SLABL slabl = new SLABL();
            List<CHAMADO> listaChamados = new ChamadoDAO().obterListaChamados(idProjeto, dtInicio, dtFim, false);
            List<CHAMADO_INDISPONIVEL> listaDeIndisponibilidade = new List<CHAMADO_INDISPONIVEL>();

            foreach (CHAMADO cham in listaChamados)
            {
                try
                {
                    CHAMADO_INDISPONIVEL chamInd = new CHAMADO_INDISPONIVEL();
                    chamInd.CHAMADO_ID = cham.CHAMADO_ID;
                    chamInd.LOCAL_NOME = (cham.LOCAL_ID == null) ? cham.FILA.LOCAL.LOCAL_NOME : cham.LOCAL.LOCAL_NOME;
                    chamInd.CIDADE_ID = (cham.LOCAL_ID == null) ? cham.FILA.LOCAL.CIDADE_ID : cham.LOCAL.CIDADE_ID;
                    chamInd.FILA_NOME = (cham.LOCAL_ID == null) ? cham.FILA.FILA_NOME : "";
                    chamInd.DATA_ABERTURA = cham.CHAMADO_DATA_ABERTURA;
                    chamInd.DATA_SOLUCAO = cham.CHAMADO_DATA_SOLUCAO;
                    chamInd.PROBLEMA = cham.CHAMADO_DESCRICAO;

                    int diaUteis = QtdeDiasUteis(chamInd.CIDADE_ID, dtInicio, dtFim);
                    TimeSpan totalDeHoras = new TimeSpan(diaUteis * 8, 0, 0);
                    chamInd.TOTAL_HORAS_UTEIS = ((int)totalDeHoras.TotalHours).ToString() + "hs";

                    DateTime inicio = (cham.CHAMADO_DATA_ABERTURA < dtInicio) ? dtInicio : cham.CHAMADO_DATA_ABERTURA;
                    // A solution date after dtInicio ends the span. Otherwise, including when the
                    // ticket has no solution, the span runs to dtFim and is then capped below.
                    DateTime fim = (cham.CHAMADO_DATA_SOLUCAO != null && cham.CHAMADO_DATA_SOLUCAO > dtInicio) ? cham.CHAMADO_DATA_SOLUCAO.Value : dtFim;
                    if (inicio < dtInicio) inicio = dtInicio;
                    if (fim > dtFim) fim = dtFim;

                    TimeSpan t = slabl.calculaSLA(inicio, fim, cham.SLA_ID.Value, chamInd.CIDADE_ID);

                    chamInd.INDISPONIBILIDADE = "";


                    // Here PORCENTAGEM holds whole downtime minutes, not a percentage. The
                    // per-site loop below sums this field as minutes.
                    chamInd.PORCENTAGEM = Convert.ToInt32(t.TotalMinutes);

                    chamInd.EQUIPAMENTO_PARADO = (cham.CHAMADO_EQUIPAMENTO_PARADO != null && cham.CHAMADO_EQUIPAMENTO_PARADO.Value) ? "Sim" : "Não";

                    listaDeIndisponibilidade.Add(chamInd);
                }
                catch
                {

                }
            }

            // pega a lista de localidades
            VELDAFEN.Local.LocalBL localbl = new VELDAFEN.Local.LocalBL();
            // Every site of the project gets a row, including sites with no tickets, which end
            // with 0 minutes.
            List<LOCAL> listaLocalidades = localbl.obterLocais(null, idProjeto, null, null, null, "", "").ToList();

            List<CHAMADO_INDISPONIVEL> listaLocalInd = new List<CHAMADO_INDISPONIVEL>();

            //seleciona as localidades
            foreach (LOCAL local in listaLocalidades)
            {
                CHAMADO_INDISPONIVEL chamInd = new CHAMADO_INDISPONIVEL();

                chamInd.LOCAL_NOME = local.LOCAL_NOME;

                chamInd.CHAMADO_ID = 1;
                chamInd.CIDADE_ID = local.CIDADE_ID;
                chamInd.DATA_ABERTURA = DateTime.Now;
                chamInd.DATA_SOLUCAO = null;
                chamInd.EQUIPAMENTO_PARADO = "";
                // In these per-site rows, FILA_NOME carries the site's address and city name, and
                // CHAMADO_ID ends up holding the number of queues at the site.
                chamInd.FILA_NOME = local.LOCAL_ENDERECO + ", " + local.LOCAL_NUMERO + " - " + local.CIDADE.CIDADE_NOME;
                chamInd.CHAMADO_ID = local.FILAs.Count;

                // quantidade de horas uteis
                int diaUteis = QtdeDiasUteis(chamInd.CIDADE_ID, dtInicio, dtFim);
                // Available hours scale with the number of queues. For example, 5 business days
                // and 3 queues give 120 hours. A site with no queues gets 0 and takes the else
                // branch below.
                TimeSpan totalDeHoras = new TimeSpan((diaUteis * 8) * local.FILAs.Count, 0, 0);
                chamInd.TOTAL_HORAS_UTEIS = ((int)totalDeHoras.TotalHours).ToString() + "hs";

                // pega a soma dos chamados sobrepondo os finais de semana
                int minutos = listaDeIndisponibilidade.Where(ch => ch.LOCAL_NOME == local.LOCAL_NOME).Sum(p => p.PORCENTAGEM);
                // A TimeSpan built from minutes carries whole hours over, so 135 minutes shows as
                // "2hs 15m".
                TimeSpan totalmin = new TimeSpan(0, minutos, 0);
                chamInd.INDISPONIBILIDADE = ((int)totalmin.TotalHours).ToString() + "hs " + totalmin.Minutes.ToString() + "m";

                if (totalDeHoras.TotalHours > 0)
                {
                    // Minutes × 100 over available minutes, rounded to 2 places before the integer
                    // conversion. For example, 1200 minutes against 80 hours (4800 min) gives 25.
                    decimal resultado = Math.Round((((decimal)minutos * 100)) / ((decimal)totalDeHoras.TotalHours * 60), 2);

                    // conclusão
                    chamInd.PORCENTAGEM = Convert.ToInt32(resultado);
                }
                else
                {
                    chamInd.PORCENTAGEM = 0;
                }

                listaLocalInd.Add(chamInd);

            }

            return listaLocalInd;
        }

        /// <summary>
        /// Counts the days from dtInicio up to but not including dtFim, stepping one day at a time,
        /// that fall on Monday to Friday and are not holidays for the city. The time of day
        /// matters. From Monday 00:00 to Friday 00:00 gives 4, but to Friday 10:00 gives 5, because
        /// Friday 00:00 is still before dtFim. When dtInicio is not before dtFim, the result is 0.
        /// </summary>
        private int QtdeDiasUteis(int idCidade, DateTime dtInicio, DateTime dtFim)
        {
            int qtde = 0;
            FeriadoBL fbl = new FeriadoBL();
            while (dtInicio < dtFim)
            {
                if (dtInicio.DayOfWeek != DayOfWeek.Saturday && dtInicio.DayOfWeek != DayOfWeek.Sunday)
                {
                    // A weekday is counted only when FeriadoBL.EFeriado returns false for that
                    // date and city.
                    if (!fbl.EFeriado(dtInicio, idCidade)) {
                        qtde++;
                    }
                }

                dtInicio = dtInicio.AddDays(1); // Move to the next day 
            }

            return qtde;
        }

        /// <summary>
        /// Writes an Excel package into a MemoryStream and returns it. The "Detalhes do chamado"
        /// sheet lists each ticket from RelIndisponibilidade. The "Indisponibilidade" sheet gives
        /// each project site an availability value per equipment type. The ticket loop must run
        /// before the site loop, because the ticket loop stores each ticket's minutes in
        /// TEMPO_INDISPONIVEL, which the site loop sums.
        /// </summary>
        public MemoryStream ExportarRelatorioindiponibilidade(int idProjeto, DateTime dtInicio, DateTime dtFim)
        {
            MemoryStream memoryStream = new MemoryStream();

            List<CHAMADO_INDISPONIVEL> listaCham = RelIndisponibilidade(idProjeto, dtInicio, dtFim);

            VELDAFEN.Local.LocalBL locbl = new VELDAFEN.Local.LocalBL();
            List<LOCAL> localidades = locbl.obterLocais(null, idProjeto, null, null, null, "", "").ToList();

            using (OfficeOpenXml.ExcelPackage excelPackage = new OfficeOpenXml.ExcelPackage(memoryStream))
            {
                var workSheet = excelPackage.Workbook.Worksheets.Add("Detalhes do chamado");
                var worksheetIndisp = excelPackage.Workbook.Worksheets.Add("Indisponibilidade");

                // Row 1 is a merged title band and row 2 is a merged period line. Both span A to
                // K, matching the 11 headers of row 3.
                workSheet.Cells[1, 1].Value = "Relatório dos chamados";
                workSheet.Cells[1, 1].Style.Font.Name = "Arial";
                workSheet.Cells[1, 1].Style.Font.Bold = true;
                workSheet.Cells[1, 1].Style.Font.Size = 14;
                workSheet.Cells["A1:K1"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                workSheet.Cells["A1:K1"].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                workSheet.Cells["A1:K1"].Merge = true;
                workSheet.Cells["A1:K1"].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightGray);
                workSheet.Cells["A1:K1"].Style.Font.Color.SetColor(System.Drawing.Color.Blue);

                workSheet.Cells[2, 1].Value = "Periodo da medição: " + dtInicio.ToShortDateString() + " até " + dtFim.ToShortDateString();
                workSheet.Cells["A2:K2"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                workSheet.Cells["A2:K2"].Merge = true;
                workSheet.Cells["A2:K2"].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.White);
                workSheet.Cells["A2:K2"].Style.Font.Color.SetColor(System.Drawing.Color.Black);

                workSheet.Cells[3, 1].Value = "Nº Chamado";
                workSheet.Cells[3, 2].Value = "Local";
                workSheet.Cells[3, 3].Value = "Fila";
                workSheet.Cells[3, 4].Value = "Modelo";
                workSheet.Cells[3, 5].Value = "Tipo Chamado";
                workSheet.Cells[3, 6].Value = "Data Abertura";
                workSheet.Cells[3, 7].Value = "Problema";
                workSheet.Cells[3, 8].Value = "Data 1 atendimento";
                workSheet.Cells[3, 9].Value = "Data Solução";
                workSheet.Cells[3, 10].Value = "Tempo";
                workSheet.Cells[3, 11].Value = "Equipamento Parado";

                worksheetIndisp.Cells[1, 1].Value = "Relatório de indisponibilidade por Localidade";
                worksheetIndisp.Cells[1, 1].Style.Font.Name = "Arial";
                worksheetIndisp.Cells[1, 1].Style.Font.Bold = true;
                worksheetIndisp.Cells[1, 1].Style.Font.Size = 14;
                worksheetIndisp.Cells["A1:E1"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                worksheetIndisp.Cells["A1:E1"].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                worksheetIndisp.Cells["A1:E1"].Merge = true;
                worksheetIndisp.Cells["A1:E1"].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightGray);
                worksheetIndisp.Cells["A1:E1"].Style.Font.Color.SetColor(System.Drawing.Color.Blue);

                worksheetIndisp.Cells[2, 1].Value = "Periodo da medição: " + dtInicio.ToShortDateString() + " até " + dtFim.ToShortDateString();
                worksheetIndisp.Cells["A2:E2"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                worksheetIndisp.Cells["A2:E2"].Merge = true;
                worksheetIndisp.Cells["A2:E2"].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.White);
                worksheetIndisp.Cells["A2:E2"].Style.Font.Color.SetColor(System.Drawing.Color.Black);

                worksheetIndisp.Cells[3, 1].Value = "Local";
                worksheetIndisp.Cells[3, 2].Value = "Tipo 1";
                worksheetIndisp.Cells[3, 3].Value = "Tipo 2";
                worksheetIndisp.Cells[3, 4].Value = "Tipo 3";

                // Starting at 3 makes the first ticket land on row 4, under the headers.
                int row = 3;
                foreach (var chamnd in listaCham)
                {
                    row++;
                    workSheet.Cells[row, 1].Value = chamnd.CHAMADO_ID;
                    workSheet.Cells[row, 2].Value = chamnd.LOCAL_NOME;
                    workSheet.Cells[row, 3].Value = chamnd.FILA_NOME;
                    workSheet.Cells[row, 4].Value = chamnd.TIPO_EQUIPAMENTO;
                    workSheet.Cells[row, 5].Value = chamnd.TIPO_CHAMADO;
                    // ToShortDateString and ToShortTimeString follow the current culture, so the
                    // text depends on the server's regional settings.
                    workSheet.Cells[row, 6].Value = chamnd.DATA_ABERTURA.ToShortDateString() + " " + chamnd.DATA_ABERTURA.ToShortTimeString();
                    workSheet.Cells[row, 7].Value = chamnd.PROBLEMA;

                    // A missing first-response or solution date leaves the cell as an empty
                    // string.
                    if (chamnd.DATA_1_ATENDIMENTO != null)
                        workSheet.Cells[row, 8].Value = chamnd.DATA_1_ATENDIMENTO.Value.ToShortDateString() + " " + chamnd.DATA_1_ATENDIMENTO.Value.ToShortTimeString();
                    else
                        workSheet.Cells[row, 8].Value = "";

                    if (chamnd.DATA_SOLUCAO != null)
                        workSheet.Cells[row, 9].Value = chamnd.DATA_SOLUCAO.Value.ToShortDateString() + " " + chamnd.DATA_SOLUCAO.Value.ToShortTimeString();
                    else
                        workSheet.Cells[row, 9].Value = "";

                    try
                    {
                        SLABL slabl = new SLABL();
                        // The open-to-solution span is clipped to the period. A ticket that is
                        // still open runs to the period end.
                        DateTime inicioPer = (chamnd.DATA_ABERTURA < dtInicio) ? dtInicio : chamnd.DATA_ABERTURA;
                        // A solution before the clipped start collapses the span to zero length
                        // instead of going backwards. For example, a ticket opened and solved
                        // before dtInicio gives inicioPer = fimPer = dtInicio.
                        DateTime fimPer = (chamnd.DATA_SOLUCAO == null || chamnd.DATA_SOLUCAO > dtFim) ? dtFim : (chamnd.DATA_SOLUCAO < inicioPer ? inicioPer : chamnd.DATA_SOLUCAO.Value);
                        TimeSpan t = slabl.calculaSLA(inicioPer, fimPer, chamnd.SLA_ID, chamnd.CIDADE_ID);

                        workSheet.Cells[row, 10].Value = ((int)t.TotalHours).ToString() + "hs " + t.Minutes.ToString() + "m";
                        // Both fields are overwritten on the shared list item, and
                        // TEMPO_INDISPONIVEL is the minutes value read by the site loop below.
                        chamnd.TOTAL_HORAS_UTEIS = t.TotalMinutes.ToString();
                        chamnd.TEMPO_INDISPONIVEL = Convert.ToDecimal(t.TotalMinutes);
                    }
                    catch
                    {
                        // When the SLA calculation throws, the cell shows 0 and TEMPO_INDISPONIVEL
                        // is not assigned here.
                        workSheet.Cells[row, 10].Value = 0;
                    }

                    workSheet.Cells[row, 11].Value = chamnd.EQUIPAMENTO_PARADO;
                }

                // Resets the row counter because the second sheet also starts its data under row
                // 3.
                row = 3;
                foreach (var l in localidades)
                {

                    // Business hours for the site's city, 8 per business day, before scaling by
                    // queue count.
                    int horas_dias_uteis = (QtdeDiasUteis(l.CIDADE_ID, dtInicio, dtFim) * 8);
                    row++;
                    worksheetIndisp.Cells[row, 1].Value = l.LOCAL_NOME;

                    try
                    {

                        // Only tickets flagged as stopped equipment count, matched by site name
                        // and the literal type name "Tipo 1". A site with no such tickets reports
                        // 100.
                        var itensLoc1 = listaCham.Where(e => e.LOCAL_NOME == l.LOCAL_NOME && e.EQUIPAMENTO_PARADO  == "Sim" &&  e.TIPO_EQUIPAMENTO == "Tipo 1" ).ToList();
                        decimal local1 = itensLoc1.Select(t => t.TEMPO_INDISPONIVEL).Sum();
                        decimal local1div = (decimal)(l.FILAs.Count * horas_dias_uteis);
                        // Stopped minutes as a percentage of the available minutes. With no
                        // available hours, dividing throws DivideByZeroException, and the catch
                        // writes 100.
                        decimal div1 = Math.Round(((local1 * 100) / (local1div * 60)), 4);
                        
                        // The cell shows availability, meaning 100 minus the downtime percentage.
                        // For example, 1 queue over 20 business days gives 160h (9600 min), so 480
                        // stopped minutes give 5 and the cell shows 95.
                        worksheetIndisp.Cells[row, 2].Value = 100 - div1;
                    }
                    catch
                    {
                        worksheetIndisp.Cells[row, 2].Value = 100;
                    }


                    try
                    {

                        // Same calculation as the column before, for tickets whose equipment type
                        // name is "Tipo 2".
                        var itensLoc2 = listaCham.Where(e => e.LOCAL_NOME == l.LOCAL_NOME && e.EQUIPAMENTO_PARADO == "Sim" && e.TIPO_EQUIPAMENTO == "Tipo 2").ToList();
                        decimal local2 = itensLoc2.Select(t => t.TEMPO_INDISPONIVEL).Sum();
                        decimal local2div = (decimal)(l.FILAs.Count * horas_dias_uteis);
                        decimal div2 = Math.Round(((local2 * 100) / (local2div * 60)), 4);

                        worksheetIndisp.Cells[row, 3].Value = 100 - div2;
                    }
                    catch
                    {
                        worksheetIndisp.Cells[row, 3].Value = 100;
                    }


                    try
                    {

                        // Same calculation, for tickets whose equipment type name is "Tipo 3".
                        var itensLoc3 = listaCham.Where(e => e.LOCAL_NOME == l.LOCAL_NOME && e.EQUIPAMENTO_PARADO == "Sim" && e.TIPO_EQUIPAMENTO == "Tipo 3").ToList();
                        decimal local3 = itensLoc3.Select(t => t.TEMPO_INDISPONIVEL).Sum();
                        decimal local3div = (decimal)(l.FILAs.Count * horas_dias_uteis);
                        decimal div3 = Math.Round(((local3 * 100) / (local3div * 60)), 4);

                        worksheetIndisp.Cells[row, 4].Value = 100 - div3;
                    }
                    catch
                    {
                        worksheetIndisp.Cells[row, 4].Value = 100;
                    }
                }




                // Columns are sized to their content after all rows are written. Column 5 then
                // gets a fixed width of 50.
                workSheet.Column(1).AutoFit();
                workSheet.Column(2).AutoFit();
                workSheet.Column(3).AutoFit();
                workSheet.Column(4).AutoFit();
                workSheet.Column(5).AutoFit();
                workSheet.Column(5).Width = 50;
                workSheet.Column(7).AutoFit();
                workSheet.Column(8).AutoFit();
                workSheet.Column(9).AutoFit();

                worksheetIndisp.Column(1).AutoFit();
                worksheetIndisp.Column(2).AutoFit();
                worksheetIndisp.Column(3).AutoFit();
                worksheetIndisp.Column(4).AutoFit();
                worksheetIndisp.Column(5).AutoFit();

                // Sets document metadata stored in the file's properties. It has no effect on the
                // cell contents.
                excelPackage.Workbook.Properties.Title = "Resumo dos chamados.";
                excelPackage.Workbook.Properties.Author = "LORNEVIK-System";
                excelPackage.Workbook.Properties.Subject = "Planilha demonstrativa do resumo de chamados.";
                excelPackage.Workbook.Properties.Company = "Fornecedora Exemplo";

                // Set custom properties    
                excelPackage.Workbook.Properties.HyperlinkBase = new Uri("http://www.fornecedora.example/");
                excelPackage.Workbook.Properties.SetCustomPropertyValue("Checked by", "Fornecedora Exemplo");
                // Save writes the package into memoryStream. This must happen inside the using
                // block, before the package is disposed.
                excelPackage.Save();

            }

            MemoryStream response = memoryStream;
            return response;

        }

        /// <summary>
        /// Delegates directly to ChamadoDAO with the same period and optional technician id, and
        /// returns its list unchanged.
        /// </summary>
        public List<ATENDIMENTO_TECNICO> obterAtendimentoTecnico(DateTime dtInicio, DateTime dtFim, int? idTecnico)
        {
            ChamadoDAO chamadoDAO = new ChamadoDAO();

            List<ATENDIMENTO_TECNICO> atendimentos = chamadoDAO.obterAtendimentoTecnico(dtInicio, dtFim, idTecnico);

            return atendimentos;
        }

    }
}
