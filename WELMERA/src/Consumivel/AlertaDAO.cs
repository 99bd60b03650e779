/*
 * Reads and writes early-removal alerts for printer consumables through an Entity Framework
 * context. Each method builds its own LORNEVIKEntities, so no tracked state is shared between
 * calls. Every exception is swallowed and turned into a sentinel: 0 for the insert and null for
 * the queries. Callers must therefore tell null apart from an empty list. The two TROCA_ANTECIPADA
 * queries flatten alerts into one report row shape: toner alerts come from one query and other
 * consumable alerts from the other.
 */
namespace WELMERA.Consumivel
{
    using BraraDor;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class AlertaDAO
    {
        /// <summary>
        /// Returns ALERTA_RETIRADA_CONSUMIVEL_ID read after SaveChanges, so a key assigned by the
        /// store on insert is what comes back. 0 means adding or saving threw, and the bare catch
        /// hides why.
        /// </summary>
        public int inserirAlerta(ALERTA_RETIRADA_CONSUMIVEL objAlerta)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                ent.ALERTA_RETIRADA_CONSUMIVEL.Add(objAlerta);
                ent.SaveChanges();
                return objAlerta.ALERTA_RETIRADA_CONSUMIVEL_ID;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Both date bounds are optional and exclusive. A null bound is skipped, and an alert dated
        /// exactly at dtInicio or dtFim is left out. With both null, every alert is returned.
        /// </summary>
        public List<ALERTA_RETIRADA_CONSUMIVEL> obterAlertas(DateTime? dtInicio, DateTime? dtFim)
        {
			try
			{
                LORNEVIKEntities ent = new LORNEVIKEntities();
                List<ALERTA_RETIRADA_CONSUMIVEL> lstAlertas = (from c in ent.ALERTA_RETIRADA_CONSUMIVEL
                                                               where (dtInicio == null || c.ALERTA_RETIRADA_CONSUMIVEL_DATA > dtInicio.Value)
                                                                       && (dtFim == null || c.ALERTA_RETIRADA_CONSUMIVEL_DATA < dtFim.Value)
															   select c).ToList();
				return lstAlertas;
			}
			catch
			{
				return null;
			}
		}

        public List<TROCA_ANTECIPADA> obterAlertasToner(string serial, DateTime? dtInicio, DateTime? dtFim)
        {
			try
			{
                LORNEVIKEntities ent = new LORNEVIKEntities();
                // Only toner alerts (TONER_ID > 0) are kept, so TONER_ID.Value in the projection
                // always reads a non-null value. The join to FILA by printer id yields one row per
                // queue of that printer, and no Distinct is applied: a printer with two queues
                // reports each alert twice. The serial filter is a substring match on the
                // inventory serial.
                List<TROCA_ANTECIPADA> lstAlertas = (from c in ent.ALERTA_RETIRADA_CONSUMIVEL
                                                     join f in ent.FILA on c.TONER.IMPRESSORA.IMPRESSORA_ID equals f.IMPRESSORA_ID
                                                     where c.TONER_ID > 0
                                                        && (dtInicio == null || c.ALERTA_RETIRADA_CONSUMIVEL_DATA > dtInicio.Value)
                                                        && (dtFim == null || c.ALERTA_RETIRADA_CONSUMIVEL_DATA < dtFim.Value)
                                                        && c.TONER.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL.Contains(serial)
                                                     select new TROCA_ANTECIPADA
                                                     {
                                                         FILA_NOME = f.FILA_NOME,
                                                         INVENTARIO_SERIAL = c.TONER.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL,
                                                         TIPO_CONSUMIVEL = "Toner",
                                                         EQUIPAMENTO_DESCRICAO = c.TONER.IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO,
                                                         CONSUMIVEL_SERIAL = c.TONER.TONER_SERIAL,
                                                         CONSUMIVEL_ID = c.TONER_ID.Value,
                                                         ALERTA_RETIRADA_CONSUMIVEL_QTDE = c.ALERTA_RETIRADA_CONSUMIVEL_QTDE,
                                                         ALERTA_RETIRADA_CONSUMIVEL_DATA_ULT_BIL = c.ALERTA_RETIRADA_CONSUMIVEL_DATA_ULT_BIL,
                                                         ALERTA_RETIRADA_CONSUMIVEL_DATA = c.ALERTA_RETIRADA_CONSUMIVEL_DATA,
                                                     }).ToList();
                return lstAlertas;
			}
			catch
			{
				return null;
			}
        }

        /// <summary>
        /// Only consumable (maintenance) alerts: CONSUMIVEL_ID &gt; 0. The printer is found through
        /// the consumable counter with the same consumable and serial; the serial filter is a
        /// substring, as in obterAlertasToner.
        /// </summary>
        public List<TROCA_ANTECIPADA> obterAlertasManut(string serial, DateTime? dtInicio, DateTime? dtFim)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                List<TROCA_ANTECIPADA> lstAlertas = (from c in ent.ALERTA_RETIRADA_CONSUMIVEL
                                                     join cc in ent.CONTADOR_CONSUMIVEL on new { Id = c.CONSUMIVEL_ID, Serial = c.CONSUMIVEL_SERIAL } equals new { Id = (int?)cc.CONSUMIVEL_ID, Serial = cc.CONTADOR_CONSUMIVEL_SERIAL }
                                                     join f in ent.FILA on cc.IMPRESSORA_ID equals f.IMPRESSORA_ID
                                                     where c.CONSUMIVEL_ID > 0
                                                        && (dtInicio == null || c.ALERTA_RETIRADA_CONSUMIVEL_DATA > dtInicio.Value)
                                                        && (dtFim == null || c.ALERTA_RETIRADA_CONSUMIVEL_DATA < dtFim.Value)
                                                        && cc.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL.Contains(serial)
                                                     select new TROCA_ANTECIPADA
                                                     {
                                                         FILA_NOME = f.FILA_NOME,
                                                         INVENTARIO_SERIAL = cc.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL,
                                                         TIPO_CONSUMIVEL = c.CONSUMIVEL.TIPO_CONSUMIVEL.TIPO_CONSUMIVEL_DESCRICAO,
                                                         EQUIPAMENTO_DESCRICAO = cc.IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO,
                                                         CONSUMIVEL_SERIAL = c.CONSUMIVEL_SERIAL,
                                                         CONSUMIVEL_ID = c.CONSUMIVEL_ID.Value,
                                                         ALERTA_RETIRADA_CONSUMIVEL_QTDE = c.ALERTA_RETIRADA_CONSUMIVEL_QTDE,
                                                         ALERTA_RETIRADA_CONSUMIVEL_DATA_ULT_BIL = c.ALERTA_RETIRADA_CONSUMIVEL_DATA_ULT_BIL,
                                                         ALERTA_RETIRADA_CONSUMIVEL_DATA = c.ALERTA_RETIRADA_CONSUMIVEL_DATA,
                                                     }).Distinct().ToList();
                return lstAlertas;
            }
            catch
            {
                return null;
            }
        }
    }
}
