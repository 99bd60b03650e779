using System;
using System.Collections.Generic;
using WELMERA.Chamados;
using WELMERA;

namespace VELDAFEN.Chamado
{
    /// <summary>
    /// Business rules for service-level records: stores targets in minutes and measures elapsed
    /// working time between opening and solution, or opening and now.
    /// </summary>
    public class SLABL
    {
        WELMERA.Chamados.SLADAO objDAO = new WELMERA.Chamados.SLADAO();
        /// <summary>
        /// Both targets are stored as total minutes; 2 hours and 30 minutes become 150. New records
        /// are always saved active. Any exception ends as false, so callers cannot tell a
        /// validation failure from a data failure.
        /// </summary>
        public bool inserirSLA(int idProjeto, int? idGrupoPrioridade, int idTipoChamado, string descricao, int horas, int minutos, int? Atend1Horas, int? Atend1Minutos,
                                    TimeSpan inicio1turno, TimeSpan fim1turno, bool bParadaAlmoco, int idUsuario)
        {
            try
            {
                SLA objSLA = new SLA();
                objSLA.PROJETO_ID = idProjeto;
                objSLA.GRUPO_PRIORIDADE_ID = idGrupoPrioridade;
                objSLA.TIPO_CHAMADO_ID = idTipoChamado;
                objSLA.SLA_DESCRICAO = descricao;
                objSLA.SLA_HORARIO_INICIO_TURNO = inicio1turno;
                objSLA.SLA_HORARIO_FIM_TURNO = fim1turno;
                objSLA.SLA_ATIVO = true;
                objSLA.SLA_PARADA_ALMOCO = bParadaAlmoco;

                int totalMin = (horas * 60 + minutos);
                objSLA.SLA_TEMPO = totalMin;

                // Starts at 0, so with both first-response values null the stored target is 0
                // minutes, not null. Hours 1 and minutes null give 60.
                int? totalMin1Atendimento = 0;
                if (Atend1Horas != null)
                    totalMin1Atendimento = Atend1Horas.Value * 60;
                if (Atend1Minutos != null)
                    totalMin1Atendimento += Atend1Minutos;

                objSLA.SLA_TEMPO = totalMin;
                objSLA.SLA_TEMPO_1_ATENDIMENTO = totalMin1Atendimento;
                return objDAO.inserirSLA(objSLA, idUsuario);
            }
            catch
            {
                return false;
            }
        }
        public SLA obterSLA(int idSLA)
        {
            return objDAO.obterSLA(idSLA);
        }
        public SLA obterSLA(int idProjeto, int? idPrioridade, int idTipoChamado)
        {
            return objDAO.obterSLA(idProjeto, idPrioridade, idTipoChamado);
        }
        public bool desativarSLA(int idSLA, int idUsuario)
        {
            return objDAO.desativarSLA(idSLA, idUsuario);
        }
        public List<SLA> obterListaSLA(int idProjeto)
        {
            return objDAO.obterListaSLA(idProjeto);
        }
        public List<SLA> obterListaSLASistema()
        {
            return objDAO.obterListaSLASistema();
        }

        /// <summary>
        /// Loads the existing record by idSLA and overwrites its fields, leaving SLA_ATIVO as
        /// stored. A missing record throws on the first assignment and the method returns false.
        /// </summary>
        public bool AtualizarSLA(int idProjeto, int? idGrupoPrioridade, int idTipoChamado, string descricao, int horas,
            int minutos, int? Atend1Horas, int? Atend1Minutos, TimeSpan inicio1turno, TimeSpan fim1turno, bool bParadaAlmoco, int idSLA, int idUsuario)
        {
            try
            {
                SLA objSLA = obterSLA(idSLA);
                objSLA.PROJETO_ID = idProjeto;
                objSLA.GRUPO_PRIORIDADE_ID = idGrupoPrioridade;
                objSLA.TIPO_CHAMADO_ID = idTipoChamado;
                objSLA.SLA_DESCRICAO = descricao;
                objSLA.SLA_HORARIO_INICIO_TURNO = inicio1turno;
                objSLA.SLA_HORARIO_FIM_TURNO = fim1turno;
                objSLA.SLA_PARADA_ALMOCO = bParadaAlmoco;

                int totalMin = (horas * 60 + minutos);
                objSLA.SLA_TEMPO = totalMin;

                // Same folding as on insert: null hours and minutes give 0, and 0 hours with 45
                // minutes give 45.
                int? totalMin1Atendimento = 0;
                if (Atend1Horas != null)
                    totalMin1Atendimento = Atend1Horas.Value * 60;
                if (Atend1Minutos != null)
                    totalMin1Atendimento += Atend1Minutos;

                objSLA.SLA_TEMPO_1_ATENDIMENTO = totalMin1Atendimento;
                return objDAO.AtualizarSLA(objSLA);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the working time a ticket has used. Weekends and holidays for idCidade are
        /// skipped, and one hour is taken off for lunch when SLA_PARADA_ALMOCO is set. Shift limits
        /// are compared by whole hours only, so a shift ending at 18:30 counts as ending at 18:00.
        /// Without a solution date the clock reads DateTime.Now. A null idSLA leaves objSLA null,
        /// and the first read of its shift fields throws.
        /// </summary>
        public TimeSpan calculaSLA(DateTime dtAberturaChamado, DateTime? dtSolucaoChamado, int? idSLA, int idCidade)
        {
            FeriadoBL objFeriadoBLL = new FeriadoBL();
            WELMERA.SLA objSLA = null;
            if (idSLA != null)
                objSLA = obterSLA(idSLA.Value);

            List<WELMERA.FERIADO> lTodosOsFeriados;
            // The holiday list is loaded once and passed to every EFeriado call, so the day-by-day
            // loop makes no further list lookups.
            lTodosOsFeriados = objFeriadoBLL.ObterListaFeriados();
            TimeSpan tsTempoSLA = new TimeSpan();
            if (dtSolucaoChamado == null)
            {
                // Open ticket opened today: only the part of today that has run is counted.
                if (DateTime.Now.Date == dtAberturaChamado.Date)
                {
                    if (DateTime.Now.DayOfWeek != DayOfWeek.Saturday && DateTime.Now.DayOfWeek != DayOfWeek.Sunday && !(objFeriadoBLL.EFeriado(DateTime.Now, idCidade, lTodosOsFeriados)))
                    {
                        // After the shift ends the count stops at its end hour. Opened at 09:00
                        // with an 18:00 end and the lunch flag set, this gives 9h - 1h = 8h.
                        if (DateTime.Now.Hour > objSLA.SLA_HORARIO_FIM_TURNO.Value.Hours)
                        {
                            DateTime dtFimExpediente = DateTime.Now.Date.AddHours(objSLA.SLA_HORARIO_FIM_TURNO.Value.Hours);
                            // A ticket opened after the shift end counts nothing today.
                            if (dtAberturaChamado.Hour < objSLA.SLA_HORARIO_FIM_TURNO.Value.Hours)
                                tsTempoSLA = dtFimExpediente - dtAberturaChamado;
                            if (dtAberturaChamado.Hour < 13)
                            {
                                if (objSLA.SLA_PARADA_ALMOCO == true)
                                    tsTempoSLA -= new TimeSpan(1, 0, 0);
                            }
                        }
                        else if (DateTime.Now.Hour > 13 && DateTime.Now.Hour < objSLA.SLA_HORARIO_FIM_TURNO.Value.Hours)
                        {
                            tsTempoSLA = DateTime.Now - dtAberturaChamado;
                            //caso tenha parado de contar durante o intervalo 12-13.
                            if (dtAberturaChamado.Hour < 12)
                            {
                                if (objSLA.SLA_PARADA_ALMOCO == true)
                                    tsTempoSLA -= new TimeSpan(1, 0, 0);
                            }

                        }
                        else if (dtAberturaChamado.Hour > 12 && dtAberturaChamado.Hour < 13 && DateTime.Now.Hour > 13)
                        {
                            //começou a contar dentro do intervalo de 12-13 e ele já passou de 13 horas também
                            DateTime dtInicio = DateTime.Now.Date.AddHours(13);
                            tsTempoSLA = DateTime.Now - dtInicio;
                        }
                        else
                        {
                            tsTempoSLA = DateTime.Now - dtAberturaChamado;
                        }
                    }
                    else
                    {
                        // A ticket opened on a weekend or holiday and still open that same day
                        // counts zero.
                        tsTempoSLA = new TimeSpan(0, 0, 0);  //Caso comece a contar em sábado domingo ou feriado, termina a contagem
                    }
                }
                else
                {
                    // Open ticket from an earlier day: the time from opening to that day's shift
                    // end is counted, then each later working day up to today is added.
                    DateTime dtInicioCalculo = dtAberturaChamado.Date;
                    if (dtAberturaChamado.Hour < objSLA.SLA_HORARIO_FIM_TURNO.Value.Hours)
                        tsTempoSLA = (dtInicioCalculo.AddHours(objSLA.SLA_HORARIO_FIM_TURNO.Value.Hours) - dtAberturaChamado);

                    // The lunch hour comes off whenever the opening hour is before 13, even if the
                    // opening was after the shift end and no time was counted.
                    if (dtAberturaChamado.Hour < 13)
                    {
                        if (objSLA.SLA_PARADA_ALMOCO == true)
                            tsTempoSLA -= new TimeSpan(1, 0, 0);
                    }

                    // Advances one calendar day per pass. Weekend and holiday days add nothing.
                    while (dtInicioCalculo.Date < DateTime.Now.Date)
                    {
                        dtInicioCalculo = dtInicioCalculo.AddDays(1);
                        if (dtInicioCalculo.DayOfWeek != DayOfWeek.Sunday && dtInicioCalculo.DayOfWeek != DayOfWeek.Saturday && !(objFeriadoBLL.EFeriado(dtInicioCalculo, idCidade, lTodosOsFeriados)))
                        {
                            // Whole days before today add the full shift, less one hour when the
                            // lunch flag is set. A 08:00-18:00 shift adds 9h.
                            if (dtInicioCalculo.Date < DateTime.Now.Date)
                            {
                                if (objSLA == null)
                                {
                                    TimeSpan tsTurno;
                                    try
                                    {
                                        if (objSLA.SLA_HORARIO_FIM_TURNO.Value == objSLA.SLA_HORARIO_INICIO_TURNO.Value)
                                            tsTurno = new TimeSpan(24, 0, 0);
                                        else
                                            tsTurno = objSLA.SLA_HORARIO_FIM_TURNO.Value - objSLA.SLA_HORARIO_INICIO_TURNO.Value;
                                    }
                                    catch
                                    {
                                        tsTurno = new TimeSpan(8, 0, 0);
                                    }
                                    tsTempoSLA += tsTurno;
                                }
                                else
                                {
                                    TimeSpan tsTurno = objSLA.SLA_HORARIO_FIM_TURNO.Value - objSLA.SLA_HORARIO_INICIO_TURNO.Value;

                                    if (objSLA.SLA_PARADA_ALMOCO == true)
                                        tsTurno -= new TimeSpan(1, 0, 0);

                                    tsTempoSLA += tsTurno;
                                }

                            }
                            else
                            {
                                // Today adds the time from the shift start hour to now, or the
                                // whole shift once past its end hour.
                                DateTime dtInicio = DateTime.Now.Date.AddHours(objSLA.SLA_HORARIO_INICIO_TURNO.Value.Hours);

                                //caso o expediente tenha sido entre 12-13 e a contagem passou dessa hora, considera descontar a hora de almoço
                                if (DateTime.Now.Hour > 13 && objSLA.SLA_PARADA_ALMOCO == true)
                                {
                                    if (DateTime.Now.Hour > objSLA.SLA_HORARIO_FIM_TURNO.Value.Hours)
                                    {
                                        TimeSpan tsTurno;
                                        // Equal start and end times are read as a 24-hour shift,
                                        // not a zero-length one.
                                        if (objSLA.SLA_HORARIO_FIM_TURNO.Value == objSLA.SLA_HORARIO_INICIO_TURNO.Value)
                                            tsTurno = new TimeSpan(24, 0, 0);
                                        else
                                            tsTurno = objSLA.SLA_HORARIO_FIM_TURNO.Value - objSLA.SLA_HORARIO_INICIO_TURNO.Value;
                                        tsTurno -= new TimeSpan(1, 0, 0);
                                        tsTempoSLA += tsTurno;
                                    }
                                    else
                                    {
                                        TimeSpan tsTurno;
                                        if (objSLA.SLA_HORARIO_FIM_TURNO.Value == objSLA.SLA_HORARIO_INICIO_TURNO.Value)
                                            tsTurno = new TimeSpan(24, 0, 0);
                                        else
                                            tsTurno = DateTime.Now.AddHours(-1) - dtInicio;
                                        tsTempoSLA += tsTurno;
                                    }
                                }
                                else
                                {
                                    if (DateTime.Now.Hour > objSLA.SLA_HORARIO_FIM_TURNO.Value.Hours)
                                    {
                                        TimeSpan tsTurno;
                                        if (objSLA.SLA_HORARIO_FIM_TURNO.Value == objSLA.SLA_HORARIO_INICIO_TURNO.Value)
                                            tsTurno = new TimeSpan(24, 0, 0);
                                        else
                                            tsTurno = objSLA.SLA_HORARIO_FIM_TURNO.Value - objSLA.SLA_HORARIO_INICIO_TURNO.Value;
                                        tsTempoSLA += tsTurno;
                                    }
                                    else
                                    {
                                        TimeSpan tsTurno = DateTime.Now - dtInicio;
                                        tsTempoSLA += tsTurno;
                                    }

                                }
                                // Today is the last day to count, so the loop ends here.
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // Solved ticket: the same rules apply, with the solution time as the end point.
                if (dtSolucaoChamado.Value.Date == dtAberturaChamado.Date)
                {
                    if (dtSolucaoChamado.Value.DayOfWeek != DayOfWeek.Saturday && dtSolucaoChamado.Value.DayOfWeek != DayOfWeek.Sunday && !(objFeriadoBLL.EFeriado(dtSolucaoChamado.Value, idCidade, lTodosOsFeriados)))
                    {
                        // Same-day solution after the shift end is capped at the end hour. Before
                        // the end hour the raw difference counts, with no lunch hour taken off.
                        if (dtSolucaoChamado.Value.Hour > objSLA.SLA_HORARIO_FIM_TURNO.Value.Hours)
                        {
                            DateTime dtFimExpediente = dtSolucaoChamado.Value.Date.AddHours(objSLA.SLA_HORARIO_FIM_TURNO.Value.Hours);
                            tsTempoSLA = dtFimExpediente - dtAberturaChamado;
                            if (objSLA.SLA_PARADA_ALMOCO == true)
                            {
                                //caso começou a contar antes do horario de almoço parado
                                if (dtAberturaChamado.Hour < 13)
                                    tsTempoSLA -= new TimeSpan(1, 0, 0);
                            }
                        }
                        else
                            tsTempoSLA = dtSolucaoChamado.Value - dtAberturaChamado;
                    }
                    else
                    {
                        tsTempoSLA = new TimeSpan(0, 0, 0);  //Caso comece a contar em sábado domingo ou feriado, termina a contagem
                    }
                }
                else
                {
                    // Multi-day solved ticket: the first day runs from opening to the shift end
                    // hour, and the last day from the shift start hour to the solution time.
                    DateTime dtInicioCalculo = dtAberturaChamado.Date;
                    tsTempoSLA = (dtInicioCalculo.AddHours(objSLA.SLA_HORARIO_FIM_TURNO.Value.Hours) - dtAberturaChamado);

                    if (dtAberturaChamado.Hour < 13)
                    {
                        if (objSLA.SLA_PARADA_ALMOCO == true)
                            tsTempoSLA -= new TimeSpan(1, 0, 0);
                    }


                    DateTime dtFinal = DateTime.Now;
                    if (dtSolucaoChamado != null)
                        dtFinal = dtSolucaoChamado.Value;

                    while (dtInicioCalculo.Date < dtFinal.Date)
                    {
                        dtInicioCalculo = dtInicioCalculo.AddDays(1);
                        if (dtInicioCalculo.DayOfWeek != DayOfWeek.Sunday && dtInicioCalculo.DayOfWeek != DayOfWeek.Saturday && !(objFeriadoBLL.EFeriado(dtInicioCalculo, idCidade, lTodosOsFeriados)))
                        {
                            // Full days add the whole shift, less the lunch hour when the flag is set.
                            if (dtInicioCalculo.Date < dtSolucaoChamado.Value.Date)
                            {
                                TimeSpan tsTurno;
                                if (objSLA.SLA_HORARIO_FIM_TURNO.Value == objSLA.SLA_HORARIO_INICIO_TURNO.Value)
                                    tsTurno = new TimeSpan(24, 0, 0);
                                else
                                    tsTurno = objSLA.SLA_HORARIO_FIM_TURNO.Value - objSLA.SLA_HORARIO_INICIO_TURNO.Value;
                                if (objSLA.SLA_PARADA_ALMOCO == true)
                                    tsTurno -= new TimeSpan(1, 0, 0);
                                tsTempoSLA += tsTurno;
                            }
                            else
                            {
                                DateTime dtInicio = dtSolucaoChamado.Value.Date.AddHours(objSLA.SLA_HORARIO_INICIO_TURNO.Value.Hours);
                                TimeSpan tsTurno = (TimeSpan)(dtSolucaoChamado.Value - dtInicio);

                                tsTempoSLA += tsTurno;
                                break;
                            }
                        }
                    }

                }
            }
            return tsTempoSLA;
        }
        /// <summary>
        /// Measures elapsed time against the first-response target with the same rules as
        /// calculaSLA. It returns zero when the SLA has no first-response target stored.
        /// </summary>
        public TimeSpan calculaSLA1Atendimento(DateTime dtAberturaChamado, DateTime? dtSolucaoChamado, int? idSLA, int idCidade)
        {
            FeriadoBL objFeriadoBLL = new FeriadoBL();
            WELMERA.SLA objSLA = null;
            if (idSLA != null)
                objSLA = obterSLA(idSLA.Value);

            List<WELMERA.FERIADO> lTodosOsFeriados;
            lTodosOsFeriados = objFeriadoBLL.ObterListaFeriados();

            // Records saved through inserirSLA or AtualizarSLA always hold a number here (0 when
            // unset), so the zero return applies only to rows stored with null.
            if (objSLA.SLA_TEMPO_1_ATENDIMENTO != null)
            {
                TimeSpan tsTempoSLA = new TimeSpan();

                if (dtSolucaoChamado == null)
                {
                    if (DateTime.Now.Date == dtAberturaChamado.Date)
                    {
                        if (DateTime.Now.DayOfWeek != DayOfWeek.Saturday && DateTime.Now.DayOfWeek != DayOfWeek.Sunday && !(objFeriadoBLL.EFeriado(DateTime.Now, idCidade, lTodosOsFeriados)))
                        {
                            if (DateTime.Now.Hour > objSLA.SLA_HORARIO_FIM_TURNO.Value.Hours)
                            {
                                DateTime dtFimExpediente = DateTime.Now.Date.AddHours(objSLA.SLA_HORARIO_FIM_TURNO.Value.Hours);
                                // A ticket opened after the shift end counts nothing today.
                                if (dtAberturaChamado.Hour < objSLA.SLA_HORARIO_FIM_TURNO.Value.Hours)
                                    tsTempoSLA = dtFimExpediente - dtAberturaChamado;
                                if (dtAberturaChamado.Hour < 13)
                                {
                                    if (objSLA.SLA_PARADA_ALMOCO == true)
                                        tsTempoSLA -= new TimeSpan(1, 0, 0);
                                }
                            }
                            else if (DateTime.Now.Hour > 13 && DateTime.Now.Hour < objSLA.SLA_HORARIO_FIM_TURNO.Value.Hours)
                            {
                                tsTempoSLA = DateTime.Now - dtAberturaChamado;
                                //caso tenha parado de contar durante o intervalo 12-13.
                                if (dtAberturaChamado.Hour < 12)
                                {
                                    if (objSLA.SLA_PARADA_ALMOCO == true)
                                        tsTempoSLA -= new TimeSpan(1, 0, 0);
                                }

                            }
                            else if (dtAberturaChamado.Hour > 12 && dtAberturaChamado.Hour < 13 && DateTime.Now.Hour > 13)
                            {
                                //começou a contar dentro do intervalo de 12-13 e ele já passou de 13 horas também
                                DateTime dtInicio = DateTime.Now.Date.AddHours(13);
                                tsTempoSLA = DateTime.Now - dtInicio;
                            }
                            else
                            {
                                tsTempoSLA = DateTime.Now - dtAberturaChamado;
                            }
                        }
                        else
                        {
                            tsTempoSLA = new TimeSpan(0, 0, 0);  //Caso comece a contar em sábado domingo ou feriado, termina a contagem
                        }
                    }
                    else
                    {
                        DateTime dtInicioCalculo = dtAberturaChamado.Date;
                        if (dtAberturaChamado.Hour < objSLA.SLA_HORARIO_FIM_TURNO.Value.Hours)
                            tsTempoSLA = (dtInicioCalculo.AddHours(objSLA.SLA_HORARIO_FIM_TURNO.Value.Hours) - dtAberturaChamado);

                        if (dtAberturaChamado.Hour < 13)
                        {
                            if (objSLA.SLA_PARADA_ALMOCO == true)
                                tsTempoSLA -= new TimeSpan(1, 0, 0);
                        }

                        while (dtInicioCalculo.Date < DateTime.Now.Date)
                        {
                            dtInicioCalculo = dtInicioCalculo.AddDays(1);
                            if (dtInicioCalculo.DayOfWeek != DayOfWeek.Sunday && dtInicioCalculo.DayOfWeek != DayOfWeek.Saturday && !(objFeriadoBLL.EFeriado(dtInicioCalculo, idCidade, lTodosOsFeriados)))
                            {

                                if (dtInicioCalculo.Date < DateTime.Now.Date)
                                {
                                    if (objSLA == null)
                                    {
                                        TimeSpan tsTurno;
                                        try
                                        {
                                            tsTurno = objSLA.SLA_HORARIO_FIM_TURNO.Value - objSLA.SLA_HORARIO_INICIO_TURNO.Value;
                                        }
                                        catch
                                        {
                                            tsTurno = new TimeSpan(8, 0, 0);
                                        }
                                        tsTempoSLA += tsTurno;
                                    }
                                    else
                                    {
                                        TimeSpan tsTurno = objSLA.SLA_HORARIO_FIM_TURNO.Value - objSLA.SLA_HORARIO_INICIO_TURNO.Value;

                                        if (objSLA.SLA_PARADA_ALMOCO == true)
                                            tsTurno -= new TimeSpan(1, 0, 0);
                                        tsTempoSLA += tsTurno;
                                    }

                                }
                                else
                                {
                                    DateTime dtInicio = DateTime.Now.Date.AddHours(objSLA.SLA_HORARIO_INICIO_TURNO.Value.Hours);

                                    //caso o expediente tenha sido entre 12-13 e a contagem passou dessa hora, considera descontar a hora de almoço
                                    if (DateTime.Now.Hour > 13 && objSLA.SLA_PARADA_ALMOCO == true)
                                    {
                                        if (DateTime.Now.Hour > objSLA.SLA_HORARIO_FIM_TURNO.Value.Hours)
                                        {
                                            TimeSpan tsTurno = objSLA.SLA_HORARIO_FIM_TURNO.Value - objSLA.SLA_HORARIO_INICIO_TURNO.Value;
                                            tsTurno -= new TimeSpan(1, 0, 0);
                                            tsTempoSLA += tsTurno;
                                        }
                                        else
                                        {
                                            TimeSpan tsTurno = DateTime.Now.AddHours(-1) - dtInicio;
                                            tsTempoSLA += tsTurno;
                                        }
                                    }
                                    else
                                    {
                                        if (DateTime.Now.Hour > objSLA.SLA_HORARIO_FIM_TURNO.Value.Hours)
                                        {
                                            TimeSpan tsTurno = objSLA.SLA_HORARIO_FIM_TURNO.Value - objSLA.SLA_HORARIO_INICIO_TURNO.Value;
                                            tsTempoSLA += tsTurno;
                                        }
                                        else
                                        {
                                            TimeSpan tsTurno = (TimeSpan)(DateTime.Now - dtInicio);
                                            tsTempoSLA += tsTurno;
                                        }

                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (dtSolucaoChamado.Value.Date == dtAberturaChamado.Date)
                    {
                        if (dtSolucaoChamado.Value.DayOfWeek != DayOfWeek.Saturday && dtSolucaoChamado.Value.DayOfWeek != DayOfWeek.Sunday && !(objFeriadoBLL.EFeriado(dtSolucaoChamado.Value, idCidade, lTodosOsFeriados)))
                        {
                            if (dtSolucaoChamado.Value.Hour > objSLA.SLA_HORARIO_FIM_TURNO.Value.Hours)
                            {
                                DateTime dtFimExpediente = dtSolucaoChamado.Value.Date.AddHours(objSLA.SLA_HORARIO_FIM_TURNO.Value.Hours);
                                tsTempoSLA = dtFimExpediente - dtAberturaChamado;
                                if (objSLA.SLA_PARADA_ALMOCO == true)
                                {
                                    //caso começou a contar antes do horario de almoço parado
                                    if (dtAberturaChamado.Hour < 13)
                                        tsTempoSLA -= new TimeSpan(1, 0, 0);
                                }
                            }
                            else
                                tsTempoSLA = dtSolucaoChamado.Value - dtAberturaChamado;
                        }
                        else
                        {
                            tsTempoSLA = new TimeSpan(0, 0, 0);  //Caso comece a contar em sábado domingo ou feriado, termina a contagem
                        }
                    }
                    else
                    {
                        DateTime dtInicioCalculo = dtAberturaChamado.Date;
                        tsTempoSLA = (dtInicioCalculo.AddHours(objSLA.SLA_HORARIO_FIM_TURNO.Value.Hours) - dtAberturaChamado);

                        if (dtAberturaChamado.Hour < 13)
                        {
                            if (objSLA.SLA_PARADA_ALMOCO == true)
                                tsTempoSLA -= new TimeSpan(1, 0, 0);
                        }

                        DateTime dtFinal = DateTime.Now;
                        if (dtSolucaoChamado != null)
                            dtFinal = dtSolucaoChamado.Value;

                        while (dtInicioCalculo.Date < dtFinal.Date)
                        {
                            dtInicioCalculo = dtInicioCalculo.AddDays(1);
                            if (dtInicioCalculo.DayOfWeek != DayOfWeek.Sunday && dtInicioCalculo.DayOfWeek != DayOfWeek.Saturday && !(objFeriadoBLL.EFeriado(dtInicioCalculo, idCidade, lTodosOsFeriados)))
                            {
                                // In this branch full days before the solution date add the shift
                                // length; if the shift fields are missing, the catch falls back to
                                // 8h.
                                if (dtInicioCalculo.Date < dtSolucaoChamado.Value.Date)
                                {
                                    TimeSpan tsTurno;
                                    try
                                    {
                                        tsTurno = objSLA.SLA_HORARIO_FIM_TURNO.Value - objSLA.SLA_HORARIO_INICIO_TURNO.Value;
                                    }
                                    catch
                                    {
                                        tsTurno = new TimeSpan(8, 0, 0);
                                    }
                                    tsTempoSLA += tsTurno;
                                }
                                else
                                {
                                    DateTime dtInicio = dtSolucaoChamado.Value.Date.AddHours(objSLA.SLA_HORARIO_INICIO_TURNO.Value.Hours);
                                    TimeSpan tsTurno = (TimeSpan)(dtSolucaoChamado.Value - dtInicio);

                                    tsTempoSLA += tsTurno;
                                    break;
                                }
                            }
                        }
                    }
                }
                return tsTempoSLA;
            }
            else
            {
                return new TimeSpan(0);
            }

        }
    }
}
