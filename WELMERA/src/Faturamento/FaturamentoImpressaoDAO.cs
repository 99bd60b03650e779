/*
 * Reads and writes FATURAMENTO_IMPRESSAO rows, the per-printer counter lines of a billing run, and
 * updates one row of FATURAMENTO_COTADOR_FISICO_POSICAO. Each method creates its own
 * LORNEVIKEntities context, runs a single query or save, and returns, so calls share no state and
 * need no order. Every exception is swallowed. The insert and the total return 0, the lists return
 * null, and the updates return false, so callers must read those values as failure and not as an
 * empty result.
 */
using BraraDor;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;


namespace WELMERA.Faturamento
{
    public class FaturamentoImpressaoDAO
    {
        /// <summary>
        /// The caller's own object is attached and saved, so it comes back holding the key the
        /// database assigned.
        /// </summary>
        public int inserirFaturamentoImpressao(FATURAMENTO_IMPRESSAO objFatImpressao)
        {
            try
            {
                LORNEVIKEntities lornevik = new LORNEVIKEntities();

                lornevik.FATURAMENTO_IMPRESSAO.Add(objFatImpressao);
                lornevik.SaveChanges();

                // Returns the FATURAMENTO_IMPRESSAO_ID read from the saved entity, so callers
                // get the id of the new record; 0 means the save threw.
                return (int)objFatImpressao.FATURAMENTO_IMPRESSAO_ID;
            }
            catch
            {
                return 0;
            }
        }

        public decimal valorTotaImpressoes(int idFaturamento)
        {
            try
            {
                LORNEVIKEntities lornevik = new LORNEVIKEntities();
                // The total is the sum of unit value times counter quantity over all lines of the
                // run. For example, lines of 0.05 × 1000 and 0.10 × 200 give 70, and a line with a
                // negative quantity lowers the total.
                decimal valor = lornevik.FATURAMENTO_IMPRESSAO.Where(fat => fat.FATURAMENTO_ID == idFaturamento).Select(fat => new { valor = fat.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO * fat.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE }).Sum(p => p.valor);
                return valor;
            }
            catch {
                // A run with no lines ends with 0 here or from the sum itself, so a run with no
                // lines reads the same as a failed query.
                return 0;
            }
        }

        public List<FATURAMENTO_IMPRESSAO> listaFaturamentoNegativo(int idFaturamento)
        {
            try
            {
                LORNEVIKEntities lornevik = new LORNEVIKEntities();
                // Only lines whose counter quantity is below zero are returned. A quantity of zero
                // is not included.
                List<FATURAMENTO_IMPRESSAO> lista = lornevik.FATURAMENTO_IMPRESSAO.Where(fatimp => fatimp.FATURAMENTO_ID == idFaturamento && fatimp.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE < 0).ToList();
                return lista;
            }
            catch { return null; }
        }

        public List<FATURAMENTO_IMPRESSAO> listaFaturamentoImpressora(int idFaturamento, int idImpressora)
        {
            try
            {
                LORNEVIKEntities lornevik = new LORNEVIKEntities();
                List<FATURAMENTO_IMPRESSAO> lista = lornevik.FATURAMENTO_IMPRESSAO.Where(fatimp => fatimp.FATURAMENTO_ID == idFaturamento && fatimp.IMPRESSORA_ID == idImpressora).ToList();
                return lista;
            }
            catch { return null; }
        }

        public List<FATURAMENTO_IMPRESSAO> listaFaturamentoImpressoraAgrupamento(int idFaturamento, int? idAgrupamento)
        {
            try
            {
                LORNEVIKEntities lornevik = new LORNEVIKEntities();
                // A null idAgrupamento turns off the group filter and returns every line of the
                // run. Otherwise the group is reached through the printer, its queue and that
                // queue's location.
                List<FATURAMENTO_IMPRESSAO> lista = lornevik.FATURAMENTO_IMPRESSAO.Where(fatimp => fatimp.FATURAMENTO_ID == idFaturamento && (idAgrupamento == null || fatimp.IMPRESSORA.FILA.LOCAL.AGRUPAMENTO_ID == idAgrupamento)).ToList();
                return lista;
            }
            catch { return null; }
        }


        public List<FATURAMENTO_IMPRESSAO> obterImpressaoTipoAgrupamento(int idFaturamento, int idAgrupamento, int idTamanhoPapel, int idTipo)
        {
            try
            {
                LORNEVIKEntities lornevik = new LORNEVIKEntities();
                // A line is returned only when all four conditions hold. The paper size and print
                // type come from the line's TIPO_EQUIPAMENTO_VALOR_IMPRESSAO, not from the
                // printer.
                List<FATURAMENTO_IMPRESSAO> lista = lornevik.FATURAMENTO_IMPRESSAO.Where(fatimp => fatimp.FATURAMENTO_ID == idFaturamento && fatimp.IMPRESSORA.FILA.LOCAL.AGRUPAMENTO_ID == idAgrupamento && fatimp.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == idTamanhoPapel && fatimp.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == idTipo).ToList();
                return lista;
            }
            catch { return null; }
        }


        public System.Collections.IList ObtemImpressoesCobradas(int idFaturamentoLoc)
        {
            try
            {
                LORNEVIKEntities lornevik = new LORNEVIKEntities();
                // The print rows charged under one rental row of a run.
                List<FATURAMENTO_IMPRESSAO> lista = lornevik.FATURAMENTO_IMPRESSAO.Where(fatimp => fatimp.FATURAMENTO_LOCACAO_ID == idFaturamentoLoc).ToList();
                return lista;
            }
            catch { return null; }
        }

        public List<INVENTARIO> obterInventarioFaturamento(int idFaturamento)
        {
            try
            {
                LORNEVIKEntities lornevik = new LORNEVIKEntities();
                // Distinct keeps one entry per inventory item, even when a printer has many lines
                // in the run.
                List<INVENTARIO> result = lornevik.FATURAMENTO_IMPRESSAO.Where(fatimp => fatimp.FATURAMENTO_ID == idFaturamento).Select(fatimp => fatimp.IMPRESSORA.INVENTARIO).Distinct().ToList();
                return result;
            }
            catch { return null; }
        }

        public bool AtualizaFaturamentoImpressao(FATURAMENTO_IMPRESSAO obj)
        {
            try
            {
                LORNEVIKEntities lornevik = new LORNEVIKEntities();
                // The row is reloaded by id in this context and only the quantity and final
                // counter are copied, so other fields changed on obj are not saved. A missing id
                // leaves p null, and the resulting exception makes the method return false.
                FATURAMENTO_IMPRESSAO p = lornevik.FATURAMENTO_IMPRESSAO.Where(fatimp => fatimp.FATURAMENTO_IMPRESSAO_ID == obj.FATURAMENTO_IMPRESSAO_ID).FirstOrDefault();
                p.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE = obj.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE;
                p.FATURAMENTO_IMPRESSAO_CONTADOR_FINAL = obj.FATURAMENTO_IMPRESSAO_CONTADOR_FINAL;
                lornevik.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool AtualizaFaturamentoPosicaoImpressora(int idFaturamento, int idImpressora, int qtde, int tipoContador, DateTime dt)
        {
            try
            {
                LORNEVIKEntities lornevik = new LORNEVIKEntities();
                // The first row matching run, printer and counter type is updated. If none exists,
                // the null dereference is caught and false is returned.
                FATURAMENTO_COTADOR_FISICO_POSICAO p = lornevik.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(fatimp => fatimp.FATURAMENTO_ID == idFaturamento && fatimp.IMPRESSORA_ID == idImpressora && fatimp.TIPO_CONTADOR_ID == tipoContador).FirstOrDefault();
                p.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE = qtde;
                p.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM = dt;
                lornevik.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
