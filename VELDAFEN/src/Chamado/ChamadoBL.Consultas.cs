/*
 * Holds the query half of the ticket business class. Two report methods take ticket rows from the
 * data layer and fill in each row's SLA figures: elapsed time, minutes over target split at a cap,
 * text durations, open or finished status and, for the cost report, a prorated rental cost. The
 * rest are thin lookups that forward to a data-access object, mostly unchanged. Each report
 * processes rows in a try with an empty catch, so a row that throws keeps only the fields set
 * before the failure and the loop goes on. Both reports overwrite erro with a count string once
 * the data layer returns a list.
 */
using WELMERA.Chamados;
using System;
using System.Collections.Generic;
using System.Linq;
using BraraDor;

namespace VELDAFEN.Chamado
{
    public partial class ChamadoBL
    {
        /// <summary>
        /// Builds the filtered ticket report. The user's projects, service groups and a
        /// client-visibility flag are worked out first, so the data layer only returns rows this
        /// user may see. tempoTotal adds up TEMPO_CHAMADO over every row with an SLA whose
        /// processing reaches the accumulation step without throwing.
        /// </summary>
        public List<REL_CHAMADOS> obterListaChamadosview(int? idProjeto, int? idAgrupamento, int? idLocal, int? idTipoChamado, int? idGrupoAtendimento, DateTime? dtinicio, DateTime? fim, string serial, List<int> idstatus, int? idChamado, int? idAtendente, DateTime? fechadosIni, DateTime? fechadosFim, out TimeSpan tempoTotal, int idUsuario, string Cliente, int idPerfil, bool calcua1atendimento, out String erro)
        {
            erro = string.Empty;
            var SLABL = new SLABL();
            tempoTotal = new TimeSpan();

            var lstProjetos = new List<int>();
            // Collects the project ids linked to the user; the data layer uses this list to limit
            // which tickets come back.
            var lstProj = new Seguranca.UsuarioBL().ObterProjetosUsuario(idUsuario);
            foreach (var p in lstProj)
                lstProjetos.Add(p.PROJETO_ID);

            // Visibility stays true except for two clients. For GOLDEN only profiles 1, 5, 14 and
            // 18 keep it, and for LOW only 1 and 2; for example GOLDEN with profile 3 gives false.
            bool permVisualizaCliente = true;
            if (Cliente == "GOLDEN" && (idPerfil != 1 && idPerfil != 5 && idPerfil != 18 && idPerfil != 14))
                permVisualizaCliente = false;
            if (Cliente == "LOW" && (idPerfil != 1 && idPerfil != 2))
                permVisualizaCliente = false;

            var GruposAtendimentoUsuario = new List<int>();
            var lstGrup = new GrupoAtendimentoBL().ObterListaGrupoAtendimento(idUsuario, idPerfil);
            foreach (var g in lstGrup)
                GruposAtendimentoUsuario.Add(g.GRUPO_ATENDIMENTO_ID);

            // If the data layer returns null, the method returns null and erro holds whatever the
            // data layer wrote.
            List<REL_CHAMADOS> lst2 = DAO.obterListaChamadosView(idProjeto, idAgrupamento, idLocal, idTipoChamado, idGrupoAtendimento, dtinicio, fim, serial, idstatus, idAtendente, idChamado, fechadosIni, fechadosFim, idUsuario, lstProjetos, permVisualizaCliente, idPerfil, GruposAtendimentoUsuario, out erro);
            if (lst2 == null)
                return null;
            else
            {
                // On success, any text the data layer put into erro is replaced by the row count.
                erro = "Qtde de chamados: " + lst2.Count + " - ";

                foreach (var item in lst2)
                {
                    try
                    {
                        // Reset first so rows without an SLA_ID always report 0.
                        item.STATUS_SLA = 0;
                        if (item.SLA_ID.HasValue)
                        {
                            var qtdedias = item.CHAMADO_SLA_CALCULADO_DIAS;
                            // If CHAMADO_SLA_CALCULADO_DIAS is null, .Value throws and the empty
                            // catch skips the rest of this row.
                            var t4 = new TimeSpan(qtdedias.Value, 0, 0, 0);

                            item.TEMPO_CHAMADO = t4 + item.CHAMADO_SLA_CALCULADO.Value;
                            // Days are folded into hours, so 1 day 3:25 is shown as "27hs 25m".
                            var hora = (item.TEMPO_CHAMADO.Value.Days * 24) + item.TEMPO_CHAMADO.Value.Hours;
                            item.TEMPO_CHAMADO_REL = hora + "hs " + item.TEMPO_CHAMADO.Value.Minutes + "m";
                            //Ajuste SLA 1 atendimento
                            if (calcua1atendimento)
                            {
                                if (item.CHAMADO_DATA_1_ATENDIMENTO.HasValue)
                                {
                                    // Time to first response in minutes, measured with the SLA's
                                    // rules for the row's city; it is compared with
                                    // TEMPO_SLA_1_ATEND, which is also in minutes.
                                    var t3 = SLABL.calculaSLA1Atendimento(item.CHAMADO_DATA_CHAMADO, item.CHAMADO_DATA_1_ATENDIMENTO.Value, item.SLA_ID.Value, item.CIDADE_ID.Value);
                                    item.SLA_1_ATENDIMENTO = Convert.ToInt32(t3.TotalMinutes);
                                    if (item.SLA_1_ATENDIMENTO < item.TEMPO_SLA_1_ATEND)
                                    {
                                        item.HORAS_UTRAPASSADAS = 0;
                                        item.ACIMA_16_HORAS = 0;
                                    }
                                    else
                                    {
                                        item.HORAS_UTRAPASSADAS = item.SLA_1_ATENDIMENTO.Value - item.TEMPO_SLA_1_ATEND.Value;
                                        // The overrun is capped at 960 minutes (16 hours) and the
                                        // rest goes to ACIMA_16_HORAS. For example, 1200 taken
                                        // against a 120 target is 1080 over, stored as 960 plus
                                        // 120.
                                        if (item.HORAS_UTRAPASSADAS > 960)
                                        {
                                            item.ACIMA_16_HORAS = item.HORAS_UTRAPASSADAS - 960;
                                            item.HORAS_UTRAPASSADAS = 960;
                                        }
                                        else
                                            item.ACIMA_16_HORAS = 0;
                                    }
                                }
                            }
                            //Fim Ajuste SLA 1 atendimento

                            if (item.CHAMADO_DATA_SOLUCAO.HasValue)
                            {
                                // Total SLA minutes are days times 1440 plus the minutes of the
                                // time part, so 2 days and 01:30 give 2970.
                                item.SLA_ATENDIDO = (item.CHAMADO_SLA_CALCULADO_DIAS * 1440) + Convert.ToInt32(item.CHAMADO_SLA_CALCULADO.Value.TotalMinutes);
                                // For SME the first-response minutes are taken off, which leaves
                                // only the time after the first response. When the first-response
                                // step above did not run, this uses whatever SLA_1_ATENDIMENTO
                                // already held.
                                if (item.PROJETO == "SME")
                                    item.SLA_ATENDIDO = item.SLA_ATENDIDO - item.SLA_1_ATENDIMENTO;

                                if (item.SLA_ATENDIDO < item.TEMPO_SLA.Value)
                                {
                                    item.HORAS_UTRAPASSADAS_2 = 0;
                                    item.ACIMA_24_HORAS = 0;
                                }
                                else
                                {
                                    item.HORAS_UTRAPASSADAS_2 = item.SLA_ATENDIDO - item.TEMPO_SLA.Value;
                                    // Same split as the first-response overrun, with a 1440-minute
                                    // (24-hour) cap feeding ACIMA_24_HORAS.
                                    if (item.HORAS_UTRAPASSADAS_2 > 1440)
                                    {
                                        item.ACIMA_24_HORAS = item.HORAS_UTRAPASSADAS_2 - 1440;
                                        item.HORAS_UTRAPASSADAS_2 = 1440;
                                    }
                                    else
                                        item.ACIMA_24_HORAS = 0;
                                }
                            }
                            // TEMPO_SLA is in minutes; the row is flagged 1 when the whole elapsed
                            // time is over it.
                            if (item.TEMPO_CHAMADO.Value.TotalMinutes > item.TEMPO_SLA.Value)
                                item.STATUS_SLA = 1;

                            // Status ids 6 and 4 are the only ones labelled finished; every other
                            // id counts as open.
                            if (item.CHAMADO_STATUS_ID == 6 || item.CHAMADO_STATUS_ID == 4)
                                item.CHAMADO_SOLUCAO = "FINALIZADO";
                            else
                                item.CHAMADO_SOLUCAO = "ABERTO";

                            tempoTotal += item.TEMPO_CHAMADO.Value;

                            // Integer division drops leftover SLA minutes. With a 150-minute SLA,
                            // t1 is 2h, so an elapsed 3:10 shows "1hs 10m". A time under the SLA
                            // makes t2 negative, and its parts print with minus signs.
                            var t1 = new TimeSpan(item.TEMPO_SLA.Value / 60, 0, 0);
                            var t2 = item.TEMPO_CHAMADO.Value - t1;
                            int dias = (t2.Days * 24) + t2.Hours;
                            item.TEMPO_CHAMADO_SLA = dias + "hs " + t2.Minutes + "m";

                            // For LS and LOW clients the hours text set above is replaced by
                            // SLA_TEMPO in minutes, so 135 becomes "2hs 15m".
                            if (Cliente == "LS" || Cliente == "LOW")
                            {
                                if (item.SLA_TEMPO.HasValue)
                                    item.TEMPO_CHAMADO_REL = (item.SLA_TEMPO.Value / 60) + "hs " + item.SLA_TEMPO.Value % 60 + "m";
                                else
                                    item.TEMPO_CHAMADO_REL = "0hs 0m";
                            }
                        }
                    }
                    catch { }
                }
                return lst2;
            }
        }
        /// <summary>
        /// Cost report for one project over a date window. It calls the data layer as user 1 with
        /// profile 1, full visibility and no service-group filter, and returns null when the data
        /// layer does.
        /// </summary>
        public List<REL_CHAMADOS> obterListaChamadosSLACusto(int idProjeto, DateTime dtinicio, DateTime dtfim, out String erro)
        {
            var lstProjetos = new List<int>();
            lstProjetos.Add(idProjeto);
            var gruposAtendimentoUsuario = new List<int>();

            List<REL_CHAMADOS> lst2 = DAO.obterListaChamados(idProjeto, null, null, null, null, dtinicio, dtfim, null, null, null, null, null, null, 1, lstProjetos, true, 1, gruposAtendimentoUsuario, out erro);
            if (lst2 == null)
                return null;
            else
            {
                erro = "Qtde de chamados: " + lst2.Count + " - ";
                var SLABL = new SLABL();
                foreach (var item in lst2)
                {
                    try
                    {
                        // Clamps each row's opening and solution dates to the window. This changes
                        // the returned objects, and rows with no solution are treated as still
                        // open at dtfim.
                        if (item.CHAMADO_DATA_CHAMADO < dtinicio)
                            item.CHAMADO_DATA_CHAMADO = dtinicio;
                        if (!item.CHAMADO_DATA_SOLUCAO.HasValue || item.CHAMADO_DATA_SOLUCAO > dtfim)
                            item.CHAMADO_DATA_SOLUCAO = dtfim;

                        // One pause lookup per row. Convert.ToInt32 rounds the hours instead of
                        // cutting them, so 1:45 of pause shows as "2hs 45m".
                        var qtdePausa2 = new ChamadoPausaBL().obterminutospausa(item.CHAMADO_ID);
                        int horaq2 = Convert.ToInt32(qtdePausa2.TotalHours);
                        item.TEMPO_CHAMADO_PAUSA = horaq2 + "hs " + qtdePausa2.Minutes + "m";

                        item.STATUS_SLA = 0;
                        if (item.SLA_ID.HasValue)
                        {
                            var qtdedias = item.CHAMADO_SLA_CALCULADO_DIAS;
                            var t4 = new TimeSpan(qtdedias.Value, 0, 0, 0);

                            item.TEMPO_CHAMADO = t4 + item.CHAMADO_SLA_CALCULADO.Value;
                            var hora = (item.TEMPO_CHAMADO.Value.Days * 24) + item.TEMPO_CHAMADO.Value.Hours;
                            item.TEMPO_CHAMADO_REL = hora + "hs " + item.TEMPO_CHAMADO.Value.Minutes + "m";
                           
                            if (item.CHAMADO_DATA_SOLUCAO.HasValue)
                            {
                                item.SLA_ATENDIDO = (item.CHAMADO_SLA_CALCULADO_DIAS * 1440) + Convert.ToInt32(item.CHAMADO_SLA_CALCULADO.Value.TotalMinutes);
                                // SLA_1_ATENDIMENTO is not computed in this method, so SME rows
                                // use the value that came from the data layer.
                                if (item.PROJETO == "SME")
                                    item.SLA_ATENDIDO = item.SLA_ATENDIDO - item.SLA_1_ATENDIMENTO;

                                if (item.SLA_ATENDIDO < item.TEMPO_SLA.Value)
                                {
                                    item.HORAS_UTRAPASSADAS_2 = 0;
                                    item.ACIMA_24_HORAS = 0;
                                }
                                else
                                {
                                    item.HORAS_UTRAPASSADAS_2 = item.SLA_ATENDIDO - item.TEMPO_SLA.Value;
                                    if (item.HORAS_UTRAPASSADAS_2 > 1440)
                                    {
                                        item.ACIMA_24_HORAS = item.HORAS_UTRAPASSADAS_2 - 1440;
                                        item.HORAS_UTRAPASSADAS_2 = 1440;
                                    }
                                    else
                                        item.ACIMA_24_HORAS = 0;
                                }
                            }
                            if (item.TEMPO_CHAMADO.Value.TotalMinutes > item.TEMPO_SLA.Value)
                                item.STATUS_SLA = 1;

                            if (item.CHAMADO_STATUS_ID == 6 || item.CHAMADO_STATUS_ID == 4)
                                item.CHAMADO_SOLUCAO = "FINALIZADO";
                            else
                                item.CHAMADO_SOLUCAO = "ABERTO";

                            var t1 = new TimeSpan(item.TEMPO_SLA.Value / 60, 0, 0);
                            var t2 = item.TEMPO_CHAMADO.Value - t1;
                            int dias = (t2.Days * 24) + t2.Hours;
                            item.TEMPO_CHAMADO_SLA = dias + "hs " + t2.Minutes + "m";

                            // Cost is worked out only for rows that went past their SLA.
                            if (item.HORAS_UTRAPASSADAS_2 > 0)
                            {
                                // The business hours counted are for the whole report window, not
                                // for the single ticket, using the row's SLA and city.
                                var result = new FeriadoBL().QtdeHorasUteis(dtinicio, dtfim, item.SLA_ID.Value, item.CIDADE_ID.Value);

                                // The cost is the active monthly rental value scaled by minutes
                                // over SLA divided by the window's business minutes. For example,
                                // 5h30 over (330), 200 business hours (12000) and a value of 1200
                                // give 33. With no active rental entry the value is null and so is
                                // the cost. A zero hour count makes the decimal division throw,
                                // and the row is skipped.
                                int minuteFeriado = result * 60;
                                int minuteChamado = dias * 60 + t2.Minutes;
                                // Loads the full ticket to reach its queue's equipment type and
                                // rental prices, which the report row does not carry.
                                var chamado = obterChamado(item.CHAMADO_ID);
                                decimal? valorChamado = chamado.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_LOCACAO.Where(v => v.TIPO_EQUIPAMENTO_LOCACAO_ATIVO == true).Select(v => v.TIPO_EQUIPAMENTO_LOCACAO_VALOR_MENSAL).FirstOrDefault();
                                item.CHAMADO_CUSTO_CALCULADO = (decimal?)(minuteChamado * valorChamado) / (decimal?)minuteFeriado;
                            }


                            // Unlike the filtered report, this reformat from SLA_TEMPO runs for
                            // every client.
                            if (item.SLA_TEMPO.HasValue)
                                item.TEMPO_CHAMADO_REL = (item.SLA_TEMPO.Value / 60) + "hs " + item.SLA_TEMPO.Value % 60 + "m";
                            else
                                item.TEMPO_CHAMADO_REL = "0hs 0m";

                            // Total hours are rounded, not cut, while the minutes are the
                            // TimeSpan's minute part, so 2:40 shows "3hs 40m".
                            var hr = Convert.ToInt32(item.TEMPO_CHAMADO.Value.TotalHours);
                            var min = item.TEMPO_CHAMADO.Value.Minutes;
                            item.TEMPO_CHAMADO_TOTAL = hr + "hs " + min + "m";

                        }
                    }
                    catch { }
                }
                return lst2;
            }
        }

        /// <summary>
        /// Returns the data layer's last-history list for tickets without action, unchanged.
        /// </summary>
        public List<CHAMADO_SEM_ACAO> obterListaChamadosSemAcao()
        {
            List<CHAMADO_SEM_ACAO> lst2 = new WELMERA.Chamados.ChamadoDAO().obterListaUltimoHistorico();
            return lst2;
        }

        /// <summary>
        /// Profiles 1 and 5 search every queue, because null is passed for the queue; other
        /// profiles are limited to idFila. Results are sorted newest first and cut to top rows, and
        /// any exception gives null instead of a list.
        /// </summary>
        public List<WELMERA.CHAMADO> obterListaChamados(string Serial, int top, int idPerfil, int? idFila)
        {
            try
            {
                List<WELMERA.CHAMADO> lstPesquisa = null;
                if (idPerfil == 1 || idPerfil == 5)
                    lstPesquisa = new WELMERA.Chamados.ChamadoDAO().obterListaChamados(Serial, null);
                else
                    lstPesquisa = new WELMERA.Chamados.ChamadoDAO().obterListaChamados(Serial, idFila);

                var r = (from c in lstPesquisa
                         select c).OrderByDescending(p => p.CHAMADO_DATA_CHAMADO).Take(top).ToList();
                return r;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Calls the data layer for one queue's tickets in the given period; the next few methods
        /// are one-line forwards in the same way.
        /// </summary>
        public List<WELMERA.CHAMADO> obterListaChamados(int idfila, DateTime dtInicio, DateTime dtfim)
        {
            return new WELMERA.Chamados.ChamadoDAO().obterListaChamados(idfila, dtInicio, dtfim);
        }
        public List<WELMERA.CHAMADO> obterListaChamadosPendentes(int? idAtendente)
        {
            return new WELMERA.Chamados.ChamadoDAO().obterListaChamadosPendentes(idAtendente);
        }
        public List<WELMERA.CHAMADO> obterListaChamadosStatus(int? idProjeto, int idStatus)
        {
            return new WELMERA.Chamados.ChamadoDAO().obterListaChamadosStatus(idProjeto, idStatus);
        }

        /// <summary>
        /// This overload with only a project id returns equipment-ticket rows instead of tickets.
        /// </summary>
        public List<BraraDor.CHAMADO_EQUIPAMENTO> obterListaChamadosStatus(int idProjeto)
        {
            return new WELMERA.Chamados.ChamadoDAO().obterListaChamadosStatus(idProjeto);
        }
        public List<WELMERA.CHAMADO> obterListaChamadosPendentesEmAtendimento(int idAtendente)
        {
            return new WELMERA.Chamados.ChamadoDAO().obterListaChamadosPendentesEmAtendimento(idAtendente);
        }
        public List<WELMERA.TIPO_CHAMADO> obterListaTipoChamados()
        {
            return DAO.obterListaTipoChamados();
        }

        /// <summary>
        /// Also used by the cost report to reach the ticket's queue, equipment type and rental
        /// prices.
        /// </summary>
        public WELMERA.CHAMADO obterChamado(int idChamado)
        {
            return DAO.obterChamado(idChamado);
        }

        /// <summary>
        /// Rows with no solution date get one seven days after opening, at midnight. The change is
        /// made only to the returned objects.
        /// </summary>
        public List<BraraDor.REL_CHAMADOS> ObterEquipamentosParados()
        {
            List<BraraDor.REL_CHAMADOS> lst2 = new WELMERA.Chamados.ChamadoDAO().ObterEquipamentosParados();
            foreach (var item in lst2)
            {
                if (!item.CHAMADO_DATA_SOLUCAO.HasValue)
                    item.CHAMADO_DATA_SOLUCAO = item.CHAMADO_DATA_CHAMADO.AddDays(7).Date;
            }
            return lst2;
        }
        /// <summary>
        /// Overloads look a ticket up by a string key, or by ticket type together with a serial.
        /// </summary>
        public WELMERA.CHAMADO obterChamado(String strChave)
        {
            return DAO.obterChamado(strChave);
        }
        public WELMERA.CHAMADO obterChamado(int idTipochamado, string serial)
        {
            return DAO.obterChamado(idTipochamado, serial);
        }

    }
}
