/*
 * Holiday records and working-hour counts for SLA use. A holiday belongs to a city, a state or a
 * country, and both EFeriado overloads check in that order, finding the city's state and country
 * through EstadoBL. QtdeHorasUteis calls the database-backed EFeriado for each day and counts
 * shift hours on working weekdays between two dates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELMERA.Chamados;
using WELMERA;
using VELDAFEN.Local;

namespace VELDAFEN.Chamado
{
    public class FeriadoBL
    {
        public bool inserirFeriado(string descricao, DateTime dtFeriado, int? idPais, int? idEstado, int? idCidade)
        {
            FERIADO objST = new FERIADO();
            objST.FERIADO_DESCRICAO = descricao;
            objST.FERIADO_DATA = dtFeriado;
            objST.PAIS_ID = idPais;
            objST.ESTADO_ID = idEstado;
            objST.CIDADE_ID = idCidade;
            
            return new FeriadoDAO().inserirFeriado(objST);
        }

        public FERIADO ObterFeriado(int idFeriado)
        {
            return new FeriadoDAO().ObterFeriado(idFeriado);
        }

        public List<FERIADO> ObterListaFeriados()
        {
            return new FeriadoDAO().ObterListaFeriados();
        }

        public bool ApagarFeriado(int idFeriado)
        {
            return new FeriadoDAO().ApagarFeriado(idFeriado);
        }

        /// <summary>
        /// Checks for a city holiday, then a state holiday for the city's state, then a country
        /// holiday for that state's country, and stops at the first one found. Any exception, such
        /// as no state being found for the city, returns false.
        /// </summary>
        public bool EFeriado(DateTime dtData, int idCidade)
        {
            try
            {
                FeriadoDAO dao = new FeriadoDAO();
                FERIADO ferio = dao.ObterFeriadoCidade(dtData, idCidade);
                if (ferio != null)
                    return true;
                ESTADO est = new EstadoBL().ObterEstadoCidade(idCidade);
                ferio = dao.ObterFeriadoEstado(dtData, est.ESTADO_ID);
                if (ferio != null)
                    return true;
                ferio = dao.ObterFeriadoPais(dtData, est.PAIS_ID);
                if (ferio != null)
                    return true;
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Same city, state and country order, but checked against a preloaded list. It matches on
        /// day and month only, so a holiday stored with any year counts in every year. The state is
        /// still fetched through EstadoBL whenever the city check finds nothing.
        /// </summary>
        public bool EFeriado(DateTime dtData, int idCidade, List<FERIADO> lstFeriado)
        {
            try
            {
                /*
                ****************
                Primeiro, verificar os feriados municipais! Caso seja feriado municipal, retorna verdadeiro
                Segundo, verificar o estado do feriado! Caso seja estadual, retorna verdadeiro
                Terceiro, verificar o pais do feriado. Caso seja ferido federal retorna verdadeiro
                Por ultimo, caso nenhum caso esteja certo retorna falso
                ****************
                */
                //Municipal
                FERIADO f =lstFeriado.Where(a => a.CIDADE_ID == idCidade && a.FERIADO_DATA.Day == dtData.Day &&
                        a.FERIADO_DATA.Month == dtData.Month).
                    FirstOrDefault();
            if(f != null)return true;
                //Estadual
            ESTADO est = new EstadoBL().ObterEstadoCidade(idCidade);
            f = lstFeriado.Where(a => a.ESTADO_ID == est.ESTADO_ID && a.FERIADO_DATA.Day == dtData.Day &&
                    a.FERIADO_DATA.Month == dtData.Month).
                    FirstOrDefault();
            if (f != null)return true;
            //federal
            f = lstFeriado.Where(a => a.PAIS_ID == est.PAIS_ID && a.FERIADO_DATA.Day == dtData.Day &&
                    a.FERIADO_DATA.Month == dtData.Month).
                    FirstOrDefault();
            if (f != null) return true;

            return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Adds the SLA shift length in whole hours for each Monday-to-Friday date from dtInicio to
        /// dtFim that is not a holiday. Minutes are dropped, so a shift from 08:30 to 18:00 counts
        /// as 10 hours. With a 10-hour shift, Monday to Friday with a Wednesday holiday gives 40.
        /// The loop keeps dtInicio's time of day, so with Monday 10:00 to Friday 09:00, Friday is
        /// not counted.
        /// </summary>
        public int QtdeHorasUteis(DateTime dtInicio, DateTime dtFim, int idSLA, int idCidade)
        {
            SLA objSLA = new SLABL().obterSLA(idSLA);

            int qtde = 0;
            int qtdehora = objSLA.SLA_HORARIO_FIM_TURNO.Value.Hours - objSLA.SLA_HORARIO_INICIO_TURNO.Value.Hours;

            for (DateTime dt = dtInicio; dt <= dtFim; dt = dt.AddDays(1.00))
            {
                if (dt.DayOfWeek != DayOfWeek.Saturday && dt.DayOfWeek != DayOfWeek.Sunday)
                {
                    if (!EFeriado(dt, idCidade))
                    {
                        qtde += qtdehora;
                    }
                }
            }

            return qtde;
        }
    }
}
