/*
 * Records pauses on a ticket and measures the SLA time they cover; ChamadoBL subtracts that time
 * from a ticket's SLA time. A pause is opened with the current time and no end, closed by
 * FinalizarPausa or edited by atualizarPausa, and each change is saved through ChamadoPausaDAO.
 * The obterminutospausa overloads load the ticket with its SLA and clamp each pause to the SLA
 * shift hours. They then sum the time SLABL.calculaSLA gives for each pause. When a pause of type
 * 1 exists, the second overload returns a single span instead. Measurement errors give a zero
 * TimeSpan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELMERA.Chamados;
using WELMERA;
using VELDAFEN.Util;

namespace VELDAFEN.Chamado
{
    public class ChamadoPausaBL
    {
        /// <summary>
        /// Opens a pause that starts now with no end time; an exception returns false.
        /// </summary>
        public bool inserirPausa(int idChamado, string motivo, int idTipoPausa)
        {
            try
            {
                ChamadoPausaDAO objDAO = new ChamadoPausaDAO();
                CHAMADO_PAUSA ca = new CHAMADO_PAUSA();
                ca.CHAMADO_ID = idChamado;
                ca.CHAMADO_PAUSA_INICIO = DateTime.Now;
                ca.CHAMADO_PAUSA_JUSTIFICATIVA = motivo;
                ca.TIPO_CHAMADO_PAUSA_ID = idTipoPausa;

                return objDAO.inserirPausa(ca);
            }
            catch
            {
                return false;
            }

        }


        public CHAMADO_PAUSA ObterPausa(int idChamadoPausa)
        {
            ChamadoPausaDAO objDAO = new ChamadoPausaDAO();
            return objDAO.ObterPausa(idChamadoPausa);
        }
        
        public CHAMADO_PAUSA ObterPausaChamado(int idChamado)
        {
            ChamadoPausaDAO objDAO = new ChamadoPausaDAO();
            return objDAO.ObterPausaChamado(idChamado);
        }

        public List<CHAMADO_PAUSA> ObterListPausaChamado(int idChamado)
        {
            ChamadoPausaDAO objDAO = new ChamadoPausaDAO();
            return objDAO.ObterListPausaChamado(idChamado);
        }

        /// <summary>
        /// Type 1 always clears the end time, whatever fim holds, so such a pause stays open; other
        /// types use fim as given. This method has no try, so if ObterPausa returns null the
        /// assignment throws to the caller.
        /// </summary>
        public bool atualizarPausa(int idChamadoPausa, DateTime? fim, string justificativa, int idTipoPausa, int idUsuario)
        {
            CHAMADO_PAUSA ca = ObterPausa(idChamadoPausa);
            if(idTipoPausa == 1)
                ca.CHAMADO_PAUSA_FIM = null;
            else
                ca.CHAMADO_PAUSA_FIM = fim;
            ca.CHAMADO_PAUSA_JUSTIFICATIVA = justificativa;
            ca.TIPO_CHAMADO_PAUSA_ID = idTipoPausa;
            
            ChamadoPausaDAO objDAO = new ChamadoPausaDAO();
            return objDAO.atualizarPausa(ca, idUsuario);

        }



        /// <summary>
        /// Closes the pause that ObterPausaChamado returns for the ticket by setting its end to
        /// fim. A null result or any other exception returns false.
        /// </summary>
        public bool FinalizarPausa(int idChamado, DateTime? fim, int idUsuario)
        {
            try
            {
                CHAMADO_PAUSA ca = ObterPausaChamado(idChamado);
                ca.CHAMADO_PAUSA_FIM = fim;

                ChamadoPausaDAO objDAO = new ChamadoPausaDAO();
                return objDAO.atualizarPausa(ca, idUsuario);
            }
            catch{
                return false;
            }
        }

        /// <summary>
        /// Sums the SLA time of each pause of the ticket after clamping it to the SLA shift. Only
        /// the hour is compared. With a shift of 08 to 18, a pause from 06:30 to 19:10 becomes
        /// 08:00:00 to 18:59:00. A pause ending at 18:40 keeps its end, because 18 is not greater
        /// than 18. Any exception, such as a missing shift time, SLA or city, returns zero.
        /// </summary>
        public TimeSpan obterminutospausa(int idchamado)
        {
            try
            {
                TimeSpan minutos = new TimeSpan();
                WELMERA.CHAMADO chamado = new ChamadoBL().obterChamado(idchamado);
                List<CHAMADO_PAUSA> listPausa = new ChamadoPausaDAO().ObterPausas(idchamado);
                foreach (CHAMADO_PAUSA pausa in listPausa)
                {
                    if (pausa.CHAMADO_PAUSA_INICIO.Hour < chamado.SLA.SLA_HORARIO_INICIO_TURNO.Value.Hours)
                    {
                        // The new start is built as day/month/year text and parsed with the
                        // current culture. It keeps the pause's date and moves the time to the
                        // shift's start hour.
                        pausa.CHAMADO_PAUSA_INICIO = Convert.ToDateTime(pausa.CHAMADO_PAUSA_INICIO.Day + "/"
                        + pausa.CHAMADO_PAUSA_INICIO.Month + "/" + pausa.CHAMADO_PAUSA_INICIO.Year + " " +
                        chamado.SLA.SLA_HORARIO_INICIO_TURNO.Value.Hours.ToString().PadLeft(2,'0') + ":00:00");
                    }

                    if (pausa.CHAMADO_PAUSA_FIM != null)
                    {
                        if (pausa.CHAMADO_PAUSA_FIM.Value.Hour > chamado.SLA.SLA_HORARIO_FIM_TURNO.Value.Hours)
                        {
                            // Same rebuild for the end, set to minute 59 of the shift's final
                            // hour. Pauses with no end keep their null end and are not clamped.
                            pausa.CHAMADO_PAUSA_FIM = Convert.ToDateTime(pausa.CHAMADO_PAUSA_FIM.Value.Day + "/"
                                + pausa.CHAMADO_PAUSA_FIM.Value.Month + "/"
                                + pausa.CHAMADO_PAUSA_FIM.Value.Year + " " +
                                chamado.SLA.SLA_HORARIO_FIM_TURNO.Value.Hours.ToString().PadLeft(2, '0') + ":59:00");
                        }
                    }

                    // The end, possibly null, is passed to calculaSLA as it stands.
                    TimeSpan t = new SLABL().calculaSLA(pausa.CHAMADO_PAUSA_INICIO, pausa.CHAMADO_PAUSA_FIM, chamado.SLA_ID,
                                                        chamado.FILA.LOCAL.CIDADE_ID);
                    minutos += t;
                }
                return minutos;
            }
            catch
            {
                return new TimeSpan();
            }
        }

        /// <summary>
        /// Works like the single-argument overload unless the ticket has a pause of type 1. In that
        /// case it returns one span instead of a sum: the SLA time from the later of
        /// CHAMADO_DATA_SLA_CALCULADO and that pause's start, up to the solution date, or up to now
        /// if the ticket is unsolved. All other pauses are then ignored.
        /// </summary>
        public TimeSpan obterminutospausa(int idchamado, DateTime dtInicio)
        {
            try
            {
                TimeSpan minutos = new TimeSpan();
                WELMERA.CHAMADO chamado = new ChamadoBL().obterChamado(idchamado);
                List<CHAMADO_PAUSA> listPausa = new ChamadoPausaDAO().ObterPausas(idchamado);
                if (listPausa.Count > 0)
                {
                    //caso tenha Equipamento em estoque, verificar quanto tempo o equipamento esta exposto do cliente
                    CHAMADO_PAUSA pausa = listPausa.Where(a => a.TIPO_CHAMADO_PAUSA_ID == 1).
                                           FirstOrDefault();
                    if (pausa != null)
                    {
                        // With a calculated date of 10:00 and a pause starting at 09:00, counting
                        // starts at 10:00. A null CHAMADO_DATA_SLA_CALCULADO makes this comparison
                        // false, so the pause start is used.
                        if (chamado.CHAMADO_DATA_SLA_CALCULADO > pausa.CHAMADO_PAUSA_INICIO)
                        {
                            if (chamado.CHAMADO_DATA_SOLUCAO != null)
                            {
                                TimeSpan t = new SLABL().calculaSLA(chamado.CHAMADO_DATA_SLA_CALCULADO.Value,(DateTime)chamado.CHAMADO_DATA_SOLUCAO,
                               chamado.SLA_ID, chamado.FILA.LOCAL.CIDADE_ID);
                                return t;
                            }
                            else
                            {
                                TimeSpan t = new SLABL().calculaSLA(chamado.CHAMADO_DATA_SLA_CALCULADO.Value, DateTime.Now,
                               chamado.SLA_ID, chamado.FILA.LOCAL.CIDADE_ID);
                                return t;
                            }
                        }
                        else
                        {
                            if (chamado.CHAMADO_DATA_SOLUCAO != null)
                            {
                                TimeSpan t = new SLABL().calculaSLA(pausa.CHAMADO_PAUSA_INICIO, (DateTime)chamado.CHAMADO_DATA_SOLUCAO,
                               chamado.SLA_ID, chamado.FILA.LOCAL.CIDADE_ID);
                                return t;
                            }
                            else
                            {
                                TimeSpan t = new SLABL().calculaSLA(pausa.CHAMADO_PAUSA_INICIO, DateTime.Now,
                               chamado.SLA_ID, chamado.FILA.LOCAL.CIDADE_ID);
                                return t;
                            }
                        }
                    }
                }

                // Reached when there are no pauses or none of type 1. It repeats the clamping and
                // summing of the other overload.
                foreach (CHAMADO_PAUSA pausa in listPausa)
                {
                    if (pausa.CHAMADO_PAUSA_INICIO.Hour < chamado.SLA.SLA_HORARIO_INICIO_TURNO.Value.Hours)
                    {
                        pausa.CHAMADO_PAUSA_INICIO = Convert.ToDateTime(pausa.CHAMADO_PAUSA_INICIO.Day + "/"
                        + pausa.CHAMADO_PAUSA_INICIO.Month + "/" + pausa.CHAMADO_PAUSA_INICIO.Year + " " +
                        chamado.SLA.SLA_HORARIO_INICIO_TURNO.Value.Hours.ToString().PadLeft(2, '0') + ":00:00");
                    }

                    if (pausa.CHAMADO_PAUSA_FIM != null)
                    {
                        if (pausa.CHAMADO_PAUSA_FIM.Value.Hour > chamado.SLA.SLA_HORARIO_FIM_TURNO.Value.Hours)
                        {
                            pausa.CHAMADO_PAUSA_FIM = Convert.ToDateTime(pausa.CHAMADO_PAUSA_FIM.Value.Day + "/"
                                + pausa.CHAMADO_PAUSA_FIM.Value.Month + "/"
                                + pausa.CHAMADO_PAUSA_FIM.Value.Year + " " +
                                chamado.SLA.SLA_HORARIO_FIM_TURNO.Value.Hours.ToString().PadLeft(2, '0') + ":59:00");
                        }
                    }

                    TimeSpan t = new SLABL().calculaSLA(pausa.CHAMADO_PAUSA_INICIO, pausa.CHAMADO_PAUSA_FIM, chamado.SLA_ID,
                                                        chamado.FILA.LOCAL.CIDADE_ID);
                    minutos += t;
                }
                return minutos;
            }
            catch
            {
                return new TimeSpan();
            }
        }
    }
}
