/*
 * Manages FATURAMENTO_LOCACAO rows, each of which ties a billing run to a print queue with a
 * rental value. Each method builds its own LORNEVIKEntities context, runs one query or save, and
 * returns without shared state. Several queries reach the queue's printer, location group,
 * approvers or cost center through navigation properties. On an exception the insert and the total
 * return 0, the lookups and lists return null, and jahouveFatFila returns true.
 */
using BraraDor;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;

namespace WELMERA.Faturamento
{
    public class FaturamentoLocacaoDAO
    {
        public int inserirFaturamentoLocacao(FATURAMENTO_LOCACAO objFatLocacao)
        {
            try
            {
                LORNEVIKEntities lornevik = new LORNEVIKEntities();

                lornevik.FATURAMENTO_LOCACAO.Add(objFatLocacao);
                lornevik.SaveChanges();

                // The key is read back from the saved object, so 0 is only ever the failure value.
                return objFatLocacao.FATURAMENTO_LOCACAO_ID;
            }
            catch
            {
                return 0;
            }
        }

        public bool jahouveFatFila(int idFila)
        {
            try
            {
                LORNEVIKEntities lornevik = new LORNEVIKEntities();
                // The queue counts as already billed only through runs whose FATURAMENTO_ATIVO is
                // true, so rows left from inactive runs do not block it. If the query throws, the
                // catch reports true, the same as when a row is found.
                List<FATURAMENTO_LOCACAO> lista = lornevik.FATURAMENTO_LOCACAO.Where(fat => fat.FILA_ID == idFila && fat.FATURAMENTO.FATURAMENTO_ATIVO == true).ToList();
                if (lista.Count() == 0)
                {
                    return false;
                }
                return true;
            }
            catch { return true; }
        }


        public decimal valorTotaLocacao(int idFaturamento)
        {
            try
            {
                LORNEVIKEntities lornevik = new LORNEVIKEntities();
                // This adds only the stored rental value of each row in the run. Print totals come
                // separately from the impression lines.
                decimal valor = lornevik.FATURAMENTO_LOCACAO.Where(fat => fat.FATURAMENTO_ID == idFaturamento).Sum(p => p.FATURAMENTO_LOCACAO_VALOR);
                return valor;
            }
            catch
            {
                return 0;
            }
        }

        public FATURAMENTO_LOCACAO ObterFaturamentoLocacao(int idFaturamentoLocacao)
        {
            try
            {
                LORNEVIKEntities lornevik = new LORNEVIKEntities();
                // FirstOrDefault returns null when no row has this id, which callers cannot tell
                // apart from a failed query.
                return lornevik.FATURAMENTO_LOCACAO.Where(fatloc => fatloc.FATURAMENTO_LOCACAO_ID == idFaturamentoLocacao).FirstOrDefault();

            }
            catch
            {
                return null;
            }
        }

        public FATURAMENTO_LOCACAO ObterFaturamentoLocacao(string serial, int idFaturamento)
        {
            try
            {
                LORNEVIKEntities lornevik = new LORNEVIKEntities();
                // The queue is found by its printer's inventory serial, as in
                // FaturamentoAprovacaoDAO.ObterFaturamentoFilaAprovacao.
                return lornevik.FATURAMENTO_LOCACAO.Where(fatloc => fatloc.FILA.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL == serial && fatloc.FATURAMENTO_ID == idFaturamento).FirstOrDefault();
            }
            catch
            {
                return null;
            }
        }

        public List<FILA> ObtemFilaSemAprovador(int idFaturamento)
        {
            try
            {
                LORNEVIKEntities lornevik = new LORNEVIKEntities();
                // Queues billed in the run with no user linked in FILA_APROVACAO.
                List<FILA> lista = lornevik.FATURAMENTO_LOCACAO.Where(fatLoc => fatLoc.FATURAMENTO_ID == idFaturamento && !fatLoc.FILA.FILA_APROVACAO.Any()).Select(fatLoc => fatLoc.FILA).Distinct().ToList();
                return lista;
            }
            catch
            {
                return null;
            }
        }

        public List<FATURAMENTO_LOCACAO> ObtemListaFatLocacao(int idFaturamento, int? idAgrupamento)
        {
            try
            {
                LORNEVIKEntities lornevik = new LORNEVIKEntities();
                // As with the print lines, a null group returns every rental row of the run. Here
                // the group is read from the queue's own location.
                List<FATURAMENTO_LOCACAO> lista = lornevik.FATURAMENTO_LOCACAO.Where(fatLoc => fatLoc.FATURAMENTO_ID == idFaturamento && (idAgrupamento == null || fatLoc.FILA.LOCAL.AGRUPAMENTO_ID == idAgrupamento)).ToList();
                return lista;
            }
            catch
            {
                return null;
            }
        }

        public List<CENTRO_CUSTO_CLIENTE> ObtemCCfaturado(int idFaturamento)
        {
            try
            {
                LORNEVIKEntities lornevik = new LORNEVIKEntities();
                // No Distinct is applied, so a cost center appears once per rental row of a queue
                // that points to it. Three billed queues in one cost center give three equal
                // entries.
                List<CENTRO_CUSTO_CLIENTE> lista = (from fatLoc in lornevik.FATURAMENTO_LOCACAO
                                                     join cc in lornevik.CENTRO_CUSTO_CLIENTE on fatLoc.FILA.CENTRO_CUSTO_CLIENTE_ID equals cc.CENTRO_CUSTO_CLIENTE_ID
                                                     where fatLoc.FATURAMENTO_ID == idFaturamento
                                                     select cc).ToList();
                return lista;
            }
            catch { return null; }
        }



    }
}
