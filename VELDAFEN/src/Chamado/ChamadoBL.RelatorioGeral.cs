/*
 * Builds service-ticket reports for a date range. RelChamadoDetalhado is the hub: it loads tickets
 * through ChamadoDAO, flattens each one into a CHAMADO_DETALHE with display strings, elapsed time
 * and an SLA verdict, and drops any ticket whose mapping throws. ExportarRelatorioGeral turns that
 * list into a two-sheet Excel workbook in memory, and obterlistaTotalSLA turns it into chart rows
 * of in-SLA and out-of-SLA counts. The remaining methods pass DAO results through unchanged or
 * reshape them into label/value pairs.
 */
using WELMERA;
using WELMERA.Chamados;
using BraraDor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
namespace VELDAFEN.Chamado
{
    public partial class ChamadoBL
    {
        /// <summary>
        /// Returns a stream holding an xlsx workbook for every ticket RelChamadoDetalhado yields
        /// between the two dates, with no project filter and no open/closed filter. One sheet lists
        /// one row per ticket across 20 columns (A to T); the other counts tickets per SLA_STATUS
        /// with a percentage.
        /// </summary>
        public MemoryStream ExportarRelatorioGeral(DateTime dtInicio, DateTime dtFim)
        {
            MemoryStream ms = new MemoryStream();
            // Passing null for fechados takes the obterListaChamados branch with a null status
            // filter, so open and closed tickets both come back.
            List<CHAMADO_DETALHE> chamados = RelChamadoDetalhado(null, dtInicio, dtFim, null);
            using (OfficeOpenXml.ExcelPackage p = new OfficeOpenXml.ExcelPackage(ms))
            {
                var wsChamado = p.Workbook.Worksheets.Add("1º Atendimento");
                var wsResumo = p.Workbook.Worksheets.Add("Resumo");
                
                wsChamado.Cells[1, 1].Value = "RELATÓRIO GERAL DE CHAMADOS";
                wsChamado.Cells[1, 1].Style.Font.Name = "Arial";
                wsChamado.Cells[1, 1].Style.Font.Bold = true;
                wsChamado.Cells[1, 1].Style.Font.Size = 16;

                // The title, period and header rows are each styled across A:T to match the 20
                // data columns written below; the title and period rows are merged into one cell
                // each.
                wsChamado.Cells["A1:T1"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                wsChamado.Cells["A1:T1"].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                wsChamado.Cells["A1:T1"].Merge = true;
                wsChamado.Cells["A1:T1"].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.White);
                wsChamado.Cells["A1:T1"].Style.Font.Color.SetColor(System.Drawing.Color.DarkBlue);

                wsChamado.Cells[2, 1].Value = "Periodo da medição: " + dtInicio.ToShortDateString() + " até " + dtFim.ToShortDateString();
                wsChamado.Cells["A2:T2"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                wsChamado.Cells["A2:T2"].Merge = true;
                wsChamado.Cells["A2:T2"].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.White);
                wsChamado.Cells["A2:T2"].Style.Font.Color.SetColor(System.Drawing.Color.DarkBlue);

                wsChamado.Cells["A3:T3"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                wsChamado.Cells["A3:T3"].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.DarkBlue);
                wsChamado.Cells["A3:T3"].Style.Font.Color.SetColor(System.Drawing.Color.White);

                wsChamado.Cells[3, 1].Value = "Nº Chamado";
                wsChamado.Cells[3, 2].Value = "Local";
                wsChamado.Cells[3, 3].Value = "Cidade";
                wsChamado.Cells[3, 4].Value = "Estado";
                wsChamado.Cells[3, 5].Value = "Parceiro";
                wsChamado.Cells[3, 6].Value = "Cliente";
                wsChamado.Cells[3, 7].Value = "Modelo";
                wsChamado.Cells[3, 8].Value = "Serial";
                wsChamado.Cells[3, 9].Value = "Solicitante";
                wsChamado.Cells[3, 10].Value = "Analista";
                wsChamado.Cells[3, 11].Value = "Problema";
                wsChamado.Cells[3, 12].Value = "Tipo";
                wsChamado.Cells[3, 13].Value = "Assunto";
                wsChamado.Cells[3, 14].Value = "Data de Abertura";
                wsChamado.Cells[3, 15].Value = "Data da Solução";
                wsChamado.Cells[3, 16].Value = "SLA";
                wsChamado.Cells[3, 17].Value = "Tempo chamado";
                wsChamado.Cells[3, 18].Value = "Status Chamado";
                wsChamado.Cells[3, 19].Value = "Status SLA";
                wsChamado.Cells[3, 20].Value = "Setor";

                wsResumo.Cells[1, 1].Value = "Indicador SLA";
                wsResumo.Cells[1, 1].Style.Font.Name = "Arial";
                wsResumo.Cells[1, 1].Style.Font.Bold = true;
                wsResumo.Cells[1, 1].Style.Font.Size = 16;

                // The summary sheet uses the narrower A:L span for its title and period rows.
                wsResumo.Cells["A1:L1"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                wsResumo.Cells["A1:L1"].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                wsResumo.Cells["A1:L1"].Merge = true;
                wsResumo.Cells["A1:L1"].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.White);
                wsResumo.Cells["A1:L1"].Style.Font.Color.SetColor(System.Drawing.Color.DarkBlue);

                wsResumo.Cells[2, 1].Value = "Periodo da medição: " + dtInicio.ToShortDateString() + " até " + dtFim.ToShortDateString();
                wsResumo.Cells["A2:L2"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                wsResumo.Cells["A2:L2"].Merge = true;
                wsResumo.Cells["A2:L2"].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.White);
                wsResumo.Cells["A2:L2"].Style.Font.Color.SetColor(System.Drawing.Color.DarkBlue);

                wsResumo.Cells[3, 1].Value = "Atendimento SLA";
                wsResumo.Cells["A3:B3"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                wsResumo.Cells["A3:B3"].Merge = true;
                wsResumo.Cells["A3:B3"].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.White);
                wsResumo.Cells["A3:B3"].Style.Font.Color.SetColor(System.Drawing.Color.DarkBlue);

                wsResumo.Cells[4, 1].Value = "SLA";
                wsResumo.Cells[4, 2].Value = "Qtde";
                wsResumo.Cells[4, 3].Value = "%";

                // Rows 1 to 3 hold the title, the period and the headers, so the first ticket goes
                // to row 4 because lineCount is incremented before each write.
                int lineCount = 3;
                foreach (var chamado in chamados)
                {
                    lineCount++;
                    wsChamado.Cells[lineCount, 1].Value = chamado.CHAMADO_ID;
                    wsChamado.Cells[lineCount, 2].Value = chamado.LOCAL_NOME;
                    wsChamado.Cells[lineCount, 3].Value = chamado.CIDADE;
                    wsChamado.Cells[lineCount, 4].Value = chamado.ESTADO;
                    wsChamado.Cells[lineCount, 5].Value = chamado.GRUPO_PARCEIRO;
                    wsChamado.Cells[lineCount, 6].Value = chamado.CLIENTE;
                    wsChamado.Cells[lineCount, 7].Value = chamado.EQUIPAMENTO_DESCRICAO;
                    wsChamado.Cells[lineCount, 8].Value = chamado.INVENTARIO_SERIAL;
                    wsChamado.Cells[lineCount, 9].Value = chamado.USUARIO_SOLICITANTE;
                    wsChamado.Cells[lineCount, 10].Value = chamado.ANALISTA;
                    wsChamado.Cells[lineCount, 11].Value = chamado.PROBLEMA;
                    wsChamado.Cells[lineCount, 12].Value = chamado.TIPO_CHAMADO;
                    wsChamado.Cells[lineCount, 13].Value = chamado.CHAMADO_ASSUNTO;
                    // The opening date is always present and is written as date plus short time
                    // text. The solution date is nullable, and a ticket with none gets an empty
                    // cell.
                    wsChamado.Cells[lineCount, 14].Value = chamado.DATA_ABERTURA.ToShortDateString() + " " + chamado.DATA_ABERTURA.ToShortTimeString();
                    wsChamado.Cells[lineCount, 15].Value = chamado.DATA_SOLUCAO.HasValue ? chamado.DATA_SOLUCAO.Value.ToShortDateString() + " " + chamado.DATA_SOLUCAO.Value.ToShortTimeString() : "";
                    wsChamado.Cells[lineCount, 16].Value = chamado.TEMPO_SLA;
                    wsChamado.Cells[lineCount, 18].Value = chamado.CHAMADO_STATUS;
                    // TEMPO_CHAMADO is nullable, and reading .Value on an empty one throws. In
                    // that case the catch leaves column 17 unset and blanks column 19, and the row
                    // is still written.
                    try
                    {
                        // The span is shown as whole hours plus minutes, with days folded into
                        // hours. For example, 1 day 3 h 25 m gives 1*24+3 = 27, so the cell reads
                        // "27hs 25m".
                        wsChamado.Cells[lineCount, 17].Value = (((chamado.TEMPO_CHAMADO.Value.Days * 24) + chamado.TEMPO_CHAMADO.Value.Hours)).ToString() + "hs " + chamado.TEMPO_CHAMADO.Value.Minutes + "m";
                        wsChamado.Cells[lineCount, 19].Value = chamado.SLA_STATUS;
                    }
                    catch
                    {
                        wsChamado.Cells[lineCount, 19].Value = "";
                    }
                    wsChamado.Cells[lineCount, 20].Value = chamado.FILA_NOME;

                }

                // Groups the tickets by their SLA_STATUS text into one V_GRAFICO per distinct
                // value, holding that value and how many tickets share it. Every ticket
                // RelChamadoDetalhado returns has "Dentro SLA" or "Fora SLA", so there are at most
                // two groups.
                List<V_GRAFICO> lstResumo = chamados.GroupBy(a => new { a.SLA_STATUS }, a => new { a.CHAMADO_ID }).Select(g => new V_GRAFICO { _ID = 1, _CAMPO = g.Key.SLA_STATUS, _QUANTIDADE = g.Count() }).ToList();
                // Every ticket in the list is counted, so the percentages below add up to about
                // 100. When the list is empty, lstResumo is empty and the loop never divides.
                int total = chamados.Select(a => a.CHAMADO_ID).Count();
                // Rows 1 to 4 of the summary sheet hold the title, the period, the section label
                // and the column headers, so the counts start at row 5.
                lineCount = 4;
                foreach (var itemRes in lstResumo)
                {
                    lineCount++;
                    wsResumo.Cells[lineCount, 1].Value = itemRes._CAMPO;
                    wsResumo.Cells[lineCount, 2].Value = itemRes._QUANTIDADE;
                    // The share is computed in float and written as text. For example, 3 of 8
                    // tickets gives 300 / 8 = 37.5, so the cell reads "37.5" in the current
                    // culture's format.
                    float t = (itemRes._QUANTIDADE) * 100, result = t / total;
                    wsResumo.Cells[lineCount, 3].Value = result.ToString();
                }
                // Borders and fill cover the header row plus the next three rows, columns A to D,
                // whatever the number of groups written above.
                wsResumo.Cells["A4:D7"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                wsResumo.Cells["A4:D7"].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.White);
                wsResumo.Cells["A4:D7"].Style.Border.Bottom.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                wsResumo.Cells["A4:D7"].Style.Border.Left.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                wsResumo.Cells["A4:D7"].Style.Border.Right.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;
                wsResumo.Cells["A4:D7"].Style.Border.Top.Style = OfficeOpenXml.Style.ExcelBorderStyle.Thin;

                // AutoFit runs after all values are in place, because it sizes each column from
                // the content present at the time of the call.
                wsChamado.Column(1).AutoFit();
                wsChamado.Column(2).AutoFit();
                wsChamado.Column(3).AutoFit();
                wsChamado.Column(4).AutoFit();
                wsChamado.Column(5).AutoFit();
                wsChamado.Column(6).AutoFit();
                wsChamado.Column(7).AutoFit();
                wsChamado.Column(8).AutoFit();
                wsChamado.Column(9).AutoFit();
                wsChamado.Column(10).AutoFit();
                wsChamado.Column(11).AutoFit();
                wsChamado.Column(12).AutoFit();
                wsChamado.Column(13).AutoFit();
                wsChamado.Column(14).AutoFit();
                wsChamado.Column(15).AutoFit();
                wsChamado.Column(16).AutoFit();
                wsChamado.Column(17).AutoFit();
                wsChamado.Column(18).AutoFit();
                wsChamado.Column(19).AutoFit();
                wsChamado.Column(20).AutoFit();

                wsResumo.Column(1).AutoFit();
                wsResumo.Column(2).AutoFit();
                wsResumo.Column(3).AutoFit();
                wsResumo.Column(4).AutoFit();
                wsResumo.Column(5).AutoFit();
                wsResumo.Column(6).AutoFit();
                wsResumo.Column(7).AutoFit();
                wsResumo.Column(8).AutoFit();
                wsResumo.Column(9).AutoFit();
                wsResumo.Column(10).AutoFit();

                // Seta as propriedades do Workbook (Pasta de trabalho)
                p.Workbook.Properties.Title = "Chamados";
                p.Workbook.Properties.Author = "LORNEVIK-System";
                p.Workbook.Properties.Subject = "Planilha demonstrativa do resumo de chamados.";
                p.Workbook.Properties.Company = "Sample Systems";
                p.Workbook.Properties.HyperlinkBase = new Uri("http://www.samplesystems.example/");

                // Propriedade customizada do workbook:
                p.Workbook.Properties.SetCustomPropertyValue("Checked by", "Sample Systems");
                // Save writes the finished package into ms, the stream given to the ExcelPackage
                // constructor, and that stream is the return value.
                p.Save();
                
            }
            return ms;
        }

        /// <summary>
        /// Loads tickets and maps each one to a CHAMADO_DETALHE. Any exception while mapping a
        /// ticket silently drops it, so the result can be shorter than the DAO list. Only tickets
        /// that get through every step, including the time and SLA computation, are added.
        /// </summary>
        public List<CHAMADO_DETALHE> RelChamadoDetalhado(Nullable<int> idProjeto, DateTime dtInicio, DateTime dtFim, Nullable<bool> fechados)
        {
            SLABL lstSLA = new SLABL();
            List<CHAMADO> lst;
            
            // A null fechados fetches with no status filter, true fetches through
            // obterListaChamados with true, and false switches to obterListaChamadosPendentes.
            if (fechados != null)
            {
                if (fechados == true)
                    lst = new ChamadoDAO().obterListaChamados(idProjeto, dtInicio, dtFim, true);
                else
                    lst = new ChamadoDAO().obterListaChamadosPendentes(idProjeto, dtInicio, dtFim);
            }
            else
                lst = new ChamadoDAO().obterListaChamados(idProjeto, dtInicio, dtFim, null);

            List<CHAMADO_DETALHE> lstDet = new List<CHAMADO_DETALHE>();
            foreach (var item in lst)
            {
                try
                {
                    CHAMADO_DETALHE chamado = new CHAMADO_DETALHE();
                    chamado.CHAMADO_ID = item.CHAMADO_ID;
                    // When the ticket has no LOCAL_ID, the location, city, state and queue name
                    // all come from the location of its FILA. Otherwise they come from its own
                    // LOCAL, and FILA_NOME is left as an empty string.
                    chamado.LOCAL_NOME = (item.LOCAL_ID == null ? item.FILA.LOCAL.LOCAL_NOME : item.LOCAL.LOCAL_NOME);
                    if (item.USUARIO_ATENDENTE_ID != null)
                        chamado.ANALISTA = new VELDAFEN.Seguranca.UsuarioBL().ObterUsuario(item.USUARIO_ATENDENTE_ID.Value).USUARIO_NOME;
                    chamado.CIDADE_ID = (item.LOCAL_ID == null ? item.FILA.LOCAL.CIDADE_ID : item.LOCAL.CIDADE_ID);
                    // Missing call and travel values count as 0, so the total is always the sum of
                    // two defined values.
                    chamado.CHAMADO_VALOR_UNITARIO = (item.CHAMADO_VALOR_CHAMADO == null ? 0 : item.CHAMADO_VALOR_CHAMADO);
                    chamado.CHAMADO_VALOR_DESLOCAMENTO = (item.CHAMADO_VALOR_DESLOCAMENTO == null ? 0 : item.CHAMADO_VALOR_DESLOCAMENTO);
                    chamado.CHAMADO_VALOR_TOTAL = chamado.CHAMADO_VALOR_UNITARIO + chamado.CHAMADO_VALOR_DESLOCAMENTO;
                    chamado.FILA_NOME = (item.LOCAL_ID == null ? item.FILA.FILA_NOME : "");
                    chamado.DATA_ABERTURA = item.CHAMADO_DATA_ABERTURA;
                    chamado.DATA_SOLUCAO = item.CHAMADO_DATA_SOLUCAO;
                    chamado.PROBLEMA = item.CHAMADO_DESCRICAO;
                    chamado.CHAMADO_STATUS = item.CHAMADO_STATUS.CHAMADO_STATUS_DESCRICAO;
                    // SLA_TEMPO is compared with TotalMinutes further down, so it is in minutes,
                    // and dividing by 60 turns it into the hour figure shown here.
                    chamado.TEMPO_SLA = item.SLA.SLA_TEMPO / 60 + "hs";
                    chamado.SLA_ID = item.SLA_ID.Value;
                    chamado.SOLUCAO = item.CHAMADO_SOLUCAO;
                    chamado.CHAMADO_ASSUNTO = item.CHAMADO_ASSUNTO;
                    chamado.EQUIPAMENTO_DESCRICAO = item.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO;
                    chamado.INVENTARIO_SERIAL = item.INVENTARIO.INVENTARIO_SERIAL;
                    // CLIENTE is always read through the FILA path, even when the ticket has its
                    // own LOCAL.
                    chamado.CLIENTE = item.FILA.LOCAL.AGRUPAMENTO.PROJETO.PROJETO_NOME;
                    // Tickets with no service group are labelled "Não especificado". That label
                    // also appears as a group in obterlistaTotalSLA's breakdown of out-of-SLA
                    // tickets.
                    chamado.GRUPO_PARCEIRO = item.GRUPO_ATENDIMENTO_ID == null ? "Não especificado" : item.GRUPO_ATENDIMENTO.GRUPO_ATENDIMENTO_DESCRICAO;
                    chamado.TIPO_CHAMADO = item.TIPO_CHAMADO.TIPO_CHAMADO_DESCRICAO;
                    chamado.CIDADE = (item.LOCAL_ID == null ? item.FILA.LOCAL.CIDADE.CIDADE_NOME : item.LOCAL.CIDADE.CIDADE_NOME);
                    chamado.ESTADO = (item.LOCAL_ID == null ? item.FILA.LOCAL.CIDADE.ESTADO.ESTADO_NOME : item.LOCAL.CIDADE.ESTADO.ESTADO_NOME);
                    
                    //HORAS UTEIS!
                    TimeSpan horasUteis = new TimeSpan(item.CHAMADO_SLA_CALCULADO_DIAS.Value * 8, 0, 0);
                    // Each calculated day counts as 8 working hours. For example, 3 days gives a
                    // 24-hour span, shown as "24hs". If CHAMADO_SLA_CALCULADO_DIAS is null, .Value
                    // throws here and the outer catch drops the ticket.
                    chamado.TOTAL_HORAS_UTEIS = ((int)horasUteis.TotalHours).ToString() + "hs";

                    try
                    {
                        chamado.DATA_1_ATENDIMENTO = item.CHAMADO_PRIMEIRO_ATENDIMENTO;
                        #region INDISPONIBILIDADE
                        TimeSpan tempoChamado = new TimeSpan();
                        // The day count is added as whole 24-hour days, unlike the 8-hour days
                        // used for horasUteis, and the remainder span CHAMADO_SLA_CALCULADO is
                        // added on top. For example, 2 days plus 5 h 30 m gives 2.05:30, which is
                        // 3210 minutes.
                        TimeSpan auxTotalHorasUteis = new TimeSpan(item.CHAMADO_SLA_CALCULADO_DIAS.Value, 0, 0, 0);

                        tempoChamado = (auxTotalHorasUteis + item.CHAMADO_SLA_CALCULADO.Value);
                        chamado.TEMPO_CHAMADO = tempoChamado;
                        #endregion
                        // The comparison is strict, so a ticket whose time exactly equals the SLA
                        // is "Fora SLA". Continuing the example, 3210 minutes against a
                        // 4320-minute SLA is "Dentro SLA".
                        chamado.SLA_STATUS = chamado.TEMPO_CHAMADO.Value.TotalMinutes < item.SLA.SLA_TEMPO ? "Dentro SLA" : "Fora SLA";
                        // Whole hours plus the minute component, so 2 days 5 h 30 m gives
                        // (int)53.5 = 53, shown as "53hs 30m".
                        chamado.INDISPONIBILIDADE = ((int)chamado.TEMPO_CHAMADO.Value.TotalHours).ToString() + "hs " + chamado.TEMPO_CHAMADO.Value.Minutes.ToString() + "m";
                        if (horasUteis.TotalMinutes > 0)
                        {
                            // Elapsed minutes as a percentage of the working-hour budget. For 3210
                            // minutes against 2*8*60 = 960, the ratio is 3.34375 and the value is
                            // 334.375, which Convert.ToInt32 rounds to 334.
                            var auxPorcentagem = (Convert.ToDecimal((chamado.TEMPO_CHAMADO.Value.TotalMinutes / horasUteis.TotalMinutes)) * 100);
                            chamado.PORCENTAGEM = Convert.ToInt32(auxPorcentagem);
                        }
                        else
                            chamado.PORCENTAGEM = 100;

                        // Only an explicit true gives "Sim". Both null and false give "Não".
                        chamado.EQUIPAMENTO_PARADO = item.CHAMADO_EQUIPAMENTO_PARADO == null || item.CHAMADO_EQUIPAMENTO_PARADO == false ? "Não" : "Sim";
                        lstDet.Add(chamado);
                    }
                    catch
                    {
                        ;
                    }
                }
                catch
                {
                    ;
                }
            }
            return lstDet;
        }

        /// <summary>
        /// Returns one [label, percent] pair per DAO row, where percent is that row's share of the
        /// summed quantities, kept as a decimal. For example, quantities 3 and 1 give 75 and 25. An
        /// empty DAO list gives an empty result.
        /// </summary>
        public List<object[]> obterlista1Atendimento(DateTime dtInicio, DateTime dtFim, Nullable<int> idprojeto)
        {
            List<V_GRAFICO> lst = new ChamadoDAO().obterlista1Atendimento(dtInicio, dtFim, idprojeto);
            List<object[]> lstReturn = new List<object[]>();
            var total = (decimal)lst.Sum(a => a._QUANTIDADE);
            foreach (V_GRAFICO item in lst)
            {
                decimal por = (decimal)item._QUANTIDADE;
                lstReturn.Add(new object[] { item._CAMPO, 
                    (por*100)/total});
            }
            return lstReturn;
        }

        /// <summary>
        /// Reshapes each DAO row into a [label, quantity] pair, with no totals or percentages.
        /// </summary>
        public List<object[]> obterlistaJustificativa(DateTime dtInicio, DateTime dtFim, Nullable<int> idprojeto)
        {
            List<V_GRAFICO> lst = new ChamadoDAO().obterlistaJustificativa(dtInicio, dtFim, idprojeto);
            List<object[]> lstReturn = new List<object[]>();
            foreach (V_GRAFICO item in lst)
            {
                lstReturn.Add(new object[] { item._CAMPO, 
                    item._QUANTIDADE});
            }
            return lstReturn;
        }

        /// <summary>
        /// Uses the detailed ticket list to build the two SLA chart rows and, through the ref
        /// parameter, a breakdown of out-of-SLA tickets by service group. Because fechados is a
        /// non-null bool, true fetches closed tickets and false fetches pending ones; the
        /// unfiltered branch is never taken.
        /// </summary>
        public List<object[]> obterlistaTotalSLA(DateTime dtInicio, DateTime dtFim, Nullable<int> idprojeto, ref List<V_GRAFICO> responsavel, bool fechados)
        {
            List<CHAMADO_DETALHE> lst = RelChamadoDetalhado(idprojeto, dtInicio, dtFim, fechados);
            List<object[]> lstReturn = new List<object[]>();
            
            // responsavel is reset before anything else, so the caller always gets a list back,
            // and it is empty when there are no tickets.
            responsavel = new List<V_GRAFICO>();

            decimal total = (decimal)lst.Count;
            decimal dSLA = (decimal)lst.Where(a => a.SLA_STATUS == "Dentro SLA").Count();
            decimal fSLA = (decimal)lst.Where(a => a.SLA_STATUS == "Fora SLA").Count();
            // With no tickets the result is an empty list, not two zero rows. Otherwise dSLA plus
            // fSLA equals total, because every mapped ticket carries one of the two statuses.
            if (total > 0)
            {
                lstReturn.Add(new object[] { "Dentro SLA", dSLA });
                lstReturn.Add(new object[] { "Fora SLA", fSLA });
                var fora = lst.Where(a => a.SLA_STATUS == "Fora SLA").ToList();
                // Each V_GRAFICO carries a service group name and its count of out-of-SLA tickets,
                // with _ID always 1.
                responsavel = fora.GroupBy(a => new { a.GRUPO_PARCEIRO }, a => new { a.CHAMADO_ID }).Select(g => new V_GRAFICO { _ID = 1, _CAMPO = g.Key.GRUPO_PARCEIRO, _QUANTIDADE = g.Count() }).ToList();
            }

            return lstReturn;
        }

        /// <summary>
        /// Returns the DAO's list of justification types unchanged, using a new ChamadoDAO for each
        /// call.
        /// </summary>
        public List<CHAMADO_JUSTIFICATIVA_TIPO> obterListaTipoJustificativa()
        {
            return new ChamadoDAO().obterListaTipoJustificativa();
        }

        /// <summary>
        /// Returns the DAO's CHAMADO_1_ATENDIMENTO record for the given ticket id, with nothing
        /// added here.
        /// </summary>
        public CHAMADO_1_ATENDIMENTO obterAcaoChamado(int idChamado)
        {
            return new ChamadoDAO().obterAcaoChamado(idChamado);
        }

    }
}
