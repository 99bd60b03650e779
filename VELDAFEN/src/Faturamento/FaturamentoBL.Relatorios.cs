/*
 * Builds billing report rows for printers: the final report for a billing, the detailed report for
 * a billing and user, and the detailed history of one printer. The first two look up the previous
 * billing of the same project and contract. When it exists, each printer's starting counter date
 * and color count come from the counter positions stored with it; otherwise they come from counter
 * readings or defaults. Rows come from FaturamentoDAO and are changed in place before being
 * returned, so the order the query returns them in matters for the detailed report.
 */
using WELMERA;
using WELMERA.Faturamento;
using WELMERA.Impressora;
using BraraDor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VELDAFEN.Faturamento
{
    public partial class FaturamentoBL
    {
        #region [ Relatorio ]

        /// <summary>
        /// Returns the final report rows for one billing, optionally filtered by location, with
        /// queue totals and starting counters filled in from the previous billing.
        /// </summary>
        public List<RELATORIO_FATURAMENTO> ObtemRelatorioFaturamentoFinal(int idFaturamento, int? idLocal)
        {
            FATURAMENTO objFaturamento, faturamentoAnterior;
            List<RELATORIO_FATURAMENTO> relatorioFaturamento;
            // Starts empty so that, without a previous billing, the lookups below find nothing and
            // each row gets default values.
            List<FATURAMENTO_COTADOR_FISICO_POSICAO> faturamentoContador = new List<FATURAMENTO_COTADOR_FISICO_POSICAO>();
            objFaturamento = obterFaturamento(idFaturamento);
            faturamentoAnterior = new FaturamentoDAO().ObtemFaturamentoAnterior(objFaturamento.PROJETO_ID, Convert.ToInt32(objFaturamento.CONTRATO_ID), idFaturamento);
            relatorioFaturamento = new FaturamentoDAO().ObtemRelatorioFaturamentoFinal(idFaturamento, idLocal);

            if (faturamentoAnterior != null)
                faturamentoContador = new FaturamentoDAO().obterFaturamentoContadorPosicao(faturamentoAnterior.FATURAMENTO_ID);

            foreach (RELATORIO_FATURAMENTO item in relatorioFaturamento)
            {
                // Sums valorTotal over every row of the same queue, this row included, by scanning
                // the whole list once for each row.
                decimal valorTotalFila = relatorioFaturamento.Where(i => i.idFila == item.idFila).Select(i => i.valorTotal).Sum();

                // The row's own equipment and other values are added on top of the queue sum: with
                // queue 7 rows at 100 and 50 and this row at 30 plus 5, ValorTotalFila becomes 35
                // + 150 = 185. If either value is null, the sum and ValorTotalFila are null.
                decimal? valorUnitario = item.ValorEquipamento + item.valorOutros;

                decimal? valorTotal = valorUnitario;

                item.ValorTotalFila = valorTotal + valorTotalFila;

                if (relatorioFaturamento.Count > 0)
                {
                    // Counter type 1 gives the starting date from the previous billing's position
                    // for this printer. With no match, FirstOrDefault yields DateTime.MinValue,
                    // which replaces whatever the query loaded.
                    item.dtContadorInicial = faturamentoContador.Where(i => i.IMPRESSORA_ID == item.idImpressora && i.TIPO_CONTADOR_ID == 1).Select(i => i.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM.Value).FirstOrDefault();
                    // Counter type 3 is the color count; a missing position gives the default of
                    // the quantity's type.
                    var quantidade = faturamentoContador.Where(i => i.IMPRESSORA_ID == item.idImpressora && i.TIPO_CONTADOR_ID == 3).Select(i => i.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE).FirstOrDefault();
                    item.ContadorColorInicial = quantidade;
                }
            }

            return relatorioFaturamento;
        }

        /// <summary>
        /// Returns the detailed report rows for one billing and user, marking equipment swaps and
        /// setting each row's starting date, starting color count and, for contract 56, the period
        /// dates.
        /// </summary>
        public List<RELATORIO_FATURAMENTO> ObtemRelatorioFaturamentoDetalhado(int idFaturamento, int? idUsuario)
        {
            List<RELATORIO_FATURAMENTO> relatorioFaturamentoDetalhado;

            // Holds the previous row's queue. Rows are expected to arrive grouped by queue, since
            // only a change from the previous row starts a new queue; a first row with queue 0 is
            // also treated as a repeat.
            int idFila = 0;
            relatorioFaturamentoDetalhado = new FaturamentoDAO().ObtemRelatorioFaturamentoDetalhado(idFaturamento, idUsuario);

            CONTADOR_FISICO objContagemFinal = new CONTADOR_FISICO(), objContagemPosicao = new CONTADOR_FISICO();
            ContadorDAO objDaoContador = new ContadorDAO();
            FATURAMENTO objFaturamento = new FaturamentoDAO().obterFaturamento(idFaturamento);
            FATURAMENTO faturamentoAnterior = new FaturamentoDAO().ObtemFaturamentoAnterior(objFaturamento.PROJETO_ID, Convert.ToInt32(objFaturamento.CONTRATO_ID), idFaturamento);

            foreach (RELATORIO_FATURAMENTO item in relatorioFaturamentoDetalhado)
            {
                // A row repeating the previous queue is shown as an equipment swap, with its
                // values and days zeroed and its labels cleared, so only the first row of each
                // queue carries the queue's values.
                if (idFila == item.idFila)
                {
                    item.ValorEquipamento = null;
                    item.DiasLocacao = 0;

                    item.ValorEquipamento = new decimal();
                    item.valorFila = new decimal();

                    item.Fila = "";
                    item.Equipamento = "Troca equipamento";
                    item.TipoEquipamento = "";
                    item.Local = "";
                }
                else
                {
                    idFila = item.idFila;
                }

                // Any exception while reading counters is caught and ignored; that row keeps the
                // fields set so far and the loop goes on to the next row.
                try
                {
                    #region Obtem Contador para preenchimento de periodo / berco

                    if (faturamentoAnterior == null)
                    {
                        // With no previous billing, the starting date comes from the type 1
                        // counter reading that matches this printer and its starting count.
                        objContagemFinal = objDaoContador.obterContador(item.idImpressora, item.ContadorInicial, 1);
                        // Contract 56 always uses the billing period's start date, whatever
                        // counter was found. Without a counter the date loaded by the query stays.
                        if (objFaturamento.CONTRATO_ID == 56)
                            item.dtContadorInicial = Convert.ToDateTime(objFaturamento.FATURAMENTO_DATA_INICIAL);
                        else if (objContagemFinal != null)
                            item.dtContadorInicial = Convert.ToDateTime(objContagemFinal.CONTADOR_FISICO_DATA);

                        // The starting color count is the printer's first type 3 reading, or 0
                        // when it has none.
                        var objContagemFinalPb = objDaoContador.obterPrimeiroContador(item.idImpressora, 3);
                        if (objContagemFinalPb != null)
                            item.ContadorColorInicial = Convert.ToInt32(objContagemFinalPb.CONTADOR_FISICO_QUANTIDADE);
                        else
                            item.ContadorColorInicial = 0;
                    }
                    else
                    {
                        // With a previous billing, its stored type 1 position for this printer
                        // gives the starting date. When no position was stored, the counter
                        // reading matching the starting count is used, as in the branch without a
                        // previous billing.
                        FATURAMENTO_COTADOR_FISICO_POSICAO objContador = new FaturamentoDAO().obterContadorPosicao(faturamentoAnterior.FATURAMENTO_ID, item.idImpressora, 1);
                        if (objContador != null)
                        {
                            if (objFaturamento.CONTRATO_ID == 56)
                                item.dtContadorInicial = Convert.ToDateTime(objFaturamento.FATURAMENTO_DATA_INICIAL);
                            else
                                item.dtContadorInicial = Convert.ToDateTime(objContador.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM);
                        }
                        else
                        {
                            objContagemFinal = objDaoContador.obterContador(item.idImpressora, item.ContadorInicial, 1);
                            if (objFaturamento.CONTRATO_ID == 56)
                                item.dtContadorInicial = Convert.ToDateTime(objFaturamento.FATURAMENTO_DATA_INICIAL);
                            else if (objContagemFinal != null)
                                item.dtContadorInicial = Convert.ToDateTime(objContagemFinal.CONTADOR_FISICO_DATA);

                        }

                        // The color count follows the same order: first the previous billing's
                        // type 3 position, then the printer's first type 3 reading, then 0.
                        FATURAMENTO_COTADOR_FISICO_POSICAO objContadorPb = new FaturamentoDAO().obterContadorPosicao(faturamentoAnterior.FATURAMENTO_ID, item.idImpressora, 3);
                        if (objContadorPb != null)
                        {
                            item.ContadorColorInicial = Convert.ToInt64(objContadorPb.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE);
                        }
                        else
                        {
                            var objContagemFinalPb = objDaoContador.obterPrimeiroContador(item.idImpressora, 3);
                            if (objContagemFinalPb != null)
                                item.ContadorColorInicial = Convert.ToInt32(objContagemFinalPb.CONTADOR_FISICO_QUANTIDADE);
                            else
                                item.ContadorColorInicial = 0;
                        }

                        // Color counts are taken out of the initial and final counters only when
                        // an initial color count exists, so those two fields then hold the counts
                        // left after color. For example, 10000 and 12000 with color 4000 and 4500
                        // become 6000 and 7500. With no final color count, no color was printed:
                        // the final one is the initial.
                        if (item.ContadorColorInicial > 0)
                        {
                            item.ContadorInicial = item.ContadorInicial - item.ContadorColorInicial.Value;
                            item.ContadorFinal = item.ContadorFinal - (item.ContadorColorFinal ?? item.ContadorColorInicial).Value;
                        }
                    }

                    // For contract 56 the end date is the billing period's end, whichever branch
                    // ran above.
                    if (objFaturamento.CONTRATO_ID == 56)
                        item.dtContadorFinal = Convert.ToDateTime(objFaturamento.FATURAMENTO_DATA_FINAL);
                    #endregion
                }
                catch
                {

                }
            }
            return relatorioFaturamentoDetalhado;
        }

        /// <summary>
        /// Returns every detailed report row of one printer, sorted by starting counter date;
        /// OrderBy is stable, so ties keep the query's order.
        /// </summary>
        public List<RELATORIO_FATURAMENTO> ObtemRelatorioFaturamentoDetalhadoImp(int idImpressora)
        {
            List<RELATORIO_FATURAMENTO> relatorioFaturamentoDetalhado;

            relatorioFaturamentoDetalhado = new FaturamentoDAO().ObtemRelatorioFaturamentoDetalhadoImp(idImpressora);

            List<RELATORIO_FATURAMENTO> relatorioFaturamentoOrdenado = relatorioFaturamentoDetalhado.OrderBy(p => p.dtContadorInicial).ToList();

            return relatorioFaturamentoOrdenado;
        }

        #endregion
    }
}
