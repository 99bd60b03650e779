/*
 * Thin business layer over AlertaDAO, with a new DAO created on every call and no shared state. It
 * inserts an ALERTA_RETIRADA_CONSUMIVEL built from the given ids, serial and date. It reads alerts
 * back either as that entity or as TROCA_ANTECIPADA rows merged from two DAO queries.
 */
using System;
using System.Collections.Generic;
using BraraDor;
using WELMERA.Consumivel;
using WELMERA;

namespace VELDAFEN.Consumivel
{
    public class AlertaBL
    {
        public int inserirAlerta(int? idConsumivel, string serial, int? idToner, DateTime data)
        {
            ALERTA_RETIRADA_CONSUMIVEL alerta = new ALERTA_RETIRADA_CONSUMIVEL();
            alerta.CONSUMIVEL_ID = idConsumivel;
            alerta.CONSUMIVEL_SERIAL = serial;
            alerta.TONER_ID = idToner;
            alerta.ALERTA_RETIRADA_CONSUMIVEL_DATA = data;

            return new AlertaDAO().inserirAlerta(alerta);
        }

        public List<ALERTA_RETIRADA_CONSUMIVEL> obterAlertas(DateTime? dtInicio, DateTime? dtFim)
        {
            return new AlertaDAO().obterAlertas(dtInicio, dtFim);
        }

        /// <summary>
        /// idTipoConsumivel selects the queries. A value of 0 runs both, 1 runs only
        /// obterAlertasToner, and 2 runs only obterAlertasManut. Any other value returns an empty
        /// list. When both run, the toner rows come before the maintenance rows.
        /// </summary>
        public List<TROCA_ANTECIPADA> obterAlertas(string serial, int idTipoConsumivel, DateTime? dtInicio, DateTime? dtFim)
        {
            List<TROCA_ANTECIPADA> lista = new List<TROCA_ANTECIPADA>();

            if (idTipoConsumivel == 0 || idTipoConsumivel == 1)
            {
                List<TROCA_ANTECIPADA> listaToner = new AlertaDAO().obterAlertasToner(serial, dtInicio, dtFim);
                lista.AddRange(listaToner);
            }
            if (idTipoConsumivel == 0 || idTipoConsumivel == 2)
            {
                List<TROCA_ANTECIPADA> listaManut = new AlertaDAO().obterAlertasManut(serial, dtInicio, dtFim);
                lista.AddRange(listaManut);
            }

            return lista;
        }
    }
}
