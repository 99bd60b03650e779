/*
 * Builds a per-printer billing report for one billing run, optionally narrowed to one location.
 * Each row holds the printer's queue, location and equipment details. It also holds start and end
 * counter readings for A4 mono, A4 color, A3 color and A3 mono, the pages and amounts billed for
 * each, and the queue rental. Start readings come from the previous billing of the same project
 * and contract, or else from the printer's first recorded counter. Each counter group runs in its
 * own try block whose empty catch swallows any failure, so a missing reading or price only leaves
 * that group's later fields unset. Queue rental goes to the first printer of each run of printers
 * sharing a queue, tracked in idFila across iterations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELMERA;
using WELMERA.Faturamento;
using BraraDor;
using WELMERA.Impressora;

namespace VELDAFEN.Faturamento
{
    public partial class FaturamentoBL
    {
        /// <summary>
        /// Returns one RELATORIO_FATURAMENTO per printer, in the order the DAO returns them; no
        /// printers gives an empty list. The billing must have a contract, because
        /// CONTRATO_ID.Value is read outside any try block.
        /// </summary>
        public List<RELATORIO_FATURAMENTO> RelFaturamentoLocal(string idClienteUp, int idFaturamento, int? idLocal)
        {
            List<RELATORIO_FATURAMENTO> RelFaturamento = new List<RELATORIO_FATURAMENTO>();
            FATURAMENTO faturamento = this.obterFaturamento(idFaturamento);
            int idProjetoFaturamento = faturamento.PROJETO_ID;

            // The previous billing supplies each counter group's start reading. When it is null,
            // every group falls back to the printer's first recorded counter from ContadorDAO.
            FATURAMENTO faturamentoAnterior = this.ObtemFaturamentoAnterior(idProjetoFaturamento, faturamento.CONTRATO_ID.Value, faturamento.FATURAMENTO_ID);

            FaturamentoDAO faturamentoDAO = new FaturamentoDAO();
            // Scratch holder for the else branch at the end of the loop. It is overwritten for
            // each printer and never adds up across rows.
            decimal valorTotalMI = 0;


            // Both lists are loaded once for the whole billing and location. Each printer's print
            // records are then picked out in memory by IMPRESSORA_ID.
            List<FATURAMENTO_IMPRESSAO> faturamentoImpressao = faturamentoDAO.obterFaturamentoImpressao(idFaturamento, idLocal);
            List<IMPRESSORA> impressoraFaturamento = faturamentoDAO.obterImpressoraFaturamento(idFaturamento, idLocal);
            // Queue of the last printer whose row took the queue rental. It starts at 0, so the
            // first printer with a non-null queue other than 0 starts a new run.
            int idFila = 0;

            foreach (IMPRESSORA impressora in impressoraFaturamento)
            {
                RELATORIO_FATURAMENTO relFaturamento = new RELATORIO_FATURAMENTO();
                // This list may be empty. The FirstOrDefault lookups below then give null and
                // throw inside their try blocks, but the ElementAt(0) calls in the queue rental
                // steps are outside any try and would end the whole report.
                List<FATURAMENTO_IMPRESSAO> faturamentoImpressaoPorImpressora = faturamentoImpressao.Where(i => i.IMPRESSORA_ID == impressora.IMPRESSORA_ID).ToList();

                relFaturamento.Agrupamento = impressora.FILA.LOCAL.AGRUPAMENTO.AGRUPAMENTO_DESCRICAO;
                relFaturamento.Local = impressora.FILA.LOCAL.LOCAL_NOME;
                relFaturamento.Fila = impressora.FILA.FILA_NOME;
                // A queue without a cost center gets a single space instead of a name.
                relFaturamento.CentroCusto = impressora.FILA.CENTRO_CUSTO_CLIENTE_ID != null ? impressora.FILA.CENTRO_CUSTO_CLIENTE.CENTRO_CUSTO_CLIENTE_NOME : " ";
                relFaturamento.TipoEquipamento = impressora.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_NOME;
                relFaturamento.Equipamento = impressora.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO;
                relFaturamento.Serial = impressora.INVENTARIO.INVENTARIO_SERIAL;

                // Rental values go only to the first printer of a run of consecutive printers on
                // the same queue. idFila changes only at the end of the loop, so a queue seen
                // again after a different queue starts a new run and gets the rental again.
                if (idFila != impressora.FILA_ID && impressora.FILA_ID != null)
                {
                    // Rental days and the queue value come from the rental entry of the printer's
                    // first print record; the days are cast to int.
                    relFaturamento.DiasLocacao = (int)faturamentoImpressaoPorImpressora.ElementAt(0).FATURAMENTO_LOCACAO.FATURAMENTO_LOCACAO_DIAS;
                    // Only the equipment type's first rental entry is used for the monthly value.
                    relFaturamento.ValorEquipamento = impressora.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_LOCACAO.ElementAt(0).TIPO_EQUIPAMENTO_LOCACAO_VALOR_MENSAL;
                    relFaturamento.valorFila = faturamentoImpressaoPorImpressora.ElementAt(0).FATURAMENTO_LOCACAO.FATURAMENTO_LOCACAO_VALOR;
                }

                // Current billing's A4 mono position for this printer, or null when none was
                // recorded. When it is null, the try block below throws before ContadorFinal is
                // set.
                FATURAMENTO_COTADOR_FISICO_POSICAO contadorFinal = faturamento.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == (int)FaturamentoConstantesBL.TipoContadores.Monocromatico).FirstOrDefault();
                FATURAMENTO_COTADOR_FISICO_POSICAO contadorInicial = null;
                if (faturamentoAnterior != null)
                    contadorInicial = faturamentoAnterior.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == (int)FaturamentoConstantesBL.TipoContadores.Monocromatico).FirstOrDefault();

                // The printer's first mono counter is fetched for every printer, even when the
                // previous billing has a reading. It is used only as a fallback inside the try
                // below.
                CONTADOR_FISICO contadorImpressoraInicial = new ContadorDAO().obterPrimeiroContador(impressora.IMPRESSORA_ID,(int)FaturamentoConstantesBL.TipoContadores.Monocromatico);

                // Any exception here is swallowed, such as from a null reading or a missing A4
                // mono price record. Fields set before the failing line keep their values, and the
                // rest stay unset.
                try
                {
                    // PayPerPrint contracts report the billing period's own dates; other contracts
                    // report the dates of the actual counter readings.
                    if (faturamento.CONTRATO_ID == (int)FaturamentoConstantesBL.ContratosAdesao.PayPerPrint)
                        relFaturamento.dtContadorInicial = faturamento.FATURAMENTO_DATA_INICIAL;
                    else
                        relFaturamento.dtContadorInicial = (contadorInicial != null) ? contadorInicial.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM.Value : contadorImpressoraInicial.CONTADOR_FISICO_DATA.Value;

                    // The start reading comes from the previous billing's position, or else from
                    // the printer's first counter.
                    relFaturamento.ContadorInicial = (contadorInicial != null) ? Convert.ToInt64(contadorInicial.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE) : Convert.ToInt64(contadorImpressoraInicial.CONTADOR_FISICO_QUANTIDADE);

                    // For other contracts, the reading's date is kept only when it falls before
                    // the day after the billing's final date. A reading taken during the final day
                    // is kept, while one from the next day, or a null date, is replaced by the
                    // final date.
                    if (faturamento.CONTRATO_ID == (int)FaturamentoConstantesBL.ContratosAdesao.PayPerPrint)
                        relFaturamento.dtContadorFinal = faturamento.FATURAMENTO_DATA_FINAL;
                    else
                        relFaturamento.dtContadorFinal = (contadorFinal.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM != null && contadorFinal.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM < faturamento.FATURAMENTO_DATA_FINAL.AddDays(1)) ? contadorFinal.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM : faturamento.FATURAMENTO_DATA_FINAL;
                    // Throws when there is no final mono position or its quantity is null, leaving
                    // the unit price, quantity and amount below unset.
                    relFaturamento.ContadorFinal = (long)contadorFinal.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE;
                    // These three lines look up the same record, the first A4 mono print entry for
                    // this printer. When there is none, FirstOrDefault returns null and the member
                    // access throws.
                    relFaturamento.valorUnitario = faturamentoImpressaoPorImpressora.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == (int)FaturamentoConstantesBL.TamanhoPapel.A4 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == (int)FaturamentoConstantesBL.TipoImpressao.Monocromatico).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                    relFaturamento.QtdeMono = faturamentoImpressaoPorImpressora.Where(fi=> fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == (int)FaturamentoConstantesBL.TamanhoPapel.A4 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == (int)FaturamentoConstantesBL.TipoImpressao.Monocromatico).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE;
                    // The amount is quantity times unit price; for example, 1200 pages at 0.05
                    // gives 60.
                    relFaturamento.valorMIMono = faturamentoImpressaoPorImpressora.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == (int)FaturamentoConstantesBL.TamanhoPapel.A4 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == (int)FaturamentoConstantesBL.TipoImpressao.Monocromatico).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * faturamentoImpressaoPorImpressora.Where(fi=> fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == (int)FaturamentoConstantesBL.TamanhoPapel.A4 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == (int)FaturamentoConstantesBL.TipoImpressao.Monocromatico).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                }
                catch { }

                // A4 color group. contadorFinal and contadorInicial are reassigned in each group,
                // so nothing carries over from the mono readings.
                try
                {
                    contadorFinal = (from cp in faturamento.FATURAMENTO_COTADOR_FISICO_POSICAO where cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == (int)FaturamentoConstantesBL.TipoContadores.Color select cp).FirstOrDefault();

                    if (faturamentoAnterior != null)
                    {
                        contadorInicial = (from cp in faturamentoAnterior.FATURAMENTO_COTADOR_FISICO_POSICAO where cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == (int)FaturamentoConstantesBL.TipoContadores.Color select cp).FirstOrDefault();
                        if (contadorInicial != null)
                            relFaturamento.ContadorColorInicial = (long)contadorInicial.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE;
                        else
                        {
                            CONTADOR_FISICO contadorimpressoraColorInicial = new ContadorDAO().obterPrimeiroContador(impressora.IMPRESSORA_ID, (int)FaturamentoConstantesBL.TipoContadores.Color);
                            // A first counter with no quantity leaves the color start reading
                            // null; the mono group would instead fail on the same case.
                            relFaturamento.ContadorColorInicial = contadorimpressoraColorInicial.CONTADOR_FISICO_QUANTIDADE != null ? (long)contadorimpressoraColorInicial.CONTADOR_FISICO_QUANTIDADE : (long?)null;
                        }
                    }
                    else
                    {
                        CONTADOR_FISICO contadorimpressoraColorInicial = new ContadorDAO().obterPrimeiroContador(impressora.IMPRESSORA_ID, (int)FaturamentoConstantesBL.TipoContadores.Color);
                        relFaturamento.ContadorColorInicial = contadorimpressoraColorInicial.CONTADOR_FISICO_QUANTIDADE != null ? (long)contadorimpressoraColorInicial.CONTADOR_FISICO_QUANTIDADE : (long?)null;
                    }

                    // When this billing has no color position, the final reading is set equal to
                    // the start, so the range is zero instead of the block failing.
                    if (contadorFinal == null)
                        relFaturamento.ContadorColorFinal = relFaturamento.ContadorColorInicial;
                    else
                        relFaturamento.ContadorColorFinal = (long)contadorFinal.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE;
                    // Uses the first A4 color print entry. A printer without one throws here,
                    // leaving the color price, quantity and amount unset while the readings above
                    // are kept.
                    relFaturamento.valorUnitarioColor = faturamentoImpressaoPorImpressora.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == (int)FaturamentoConstantesBL.TamanhoPapel.A4 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == (int)FaturamentoConstantesBL.TipoImpressao.Color).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                    relFaturamento.QtdeColor = faturamentoImpressaoPorImpressora.Where(fi=> fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == (int)FaturamentoConstantesBL.TamanhoPapel.A4 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == (int)FaturamentoConstantesBL.TipoImpressao.Color).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE;
                    relFaturamento.valorMIColor = faturamentoImpressaoPorImpressora.Where(fi=> fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == (int)FaturamentoConstantesBL.TamanhoPapel.A4 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == (int)FaturamentoConstantesBL.TipoImpressao.Color).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * faturamentoImpressaoPorImpressora.Where(fi=> fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == (int)FaturamentoConstantesBL.TamanhoPapel.A4 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == (int)FaturamentoConstantesBL.TipoImpressao.Color).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                }
                catch { }

                // A3 color group. Unlike the color group, it has no fallback for a missing final
                // position.
                try
                {
                    contadorFinal = (from cp in faturamento.FATURAMENTO_COTADOR_FISICO_POSICAO where cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == (int)FaturamentoConstantesBL.TipoContadores.ColorA3 select cp).FirstOrDefault();

                    if (faturamentoAnterior != null)
                    {
                        contadorInicial = (from cp in faturamentoAnterior.FATURAMENTO_COTADOR_FISICO_POSICAO where cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == (int)FaturamentoConstantesBL.TipoContadores.ColorA3 select cp).FirstOrDefault();
                        if (contadorInicial != null)
                            relFaturamento.ContadorColorA3Inicial = (long)contadorInicial.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE;
                        else
                        {
                            CONTADOR_FISICO contadorimpressoraColorA3Inicial = new ContadorDAO().obterPrimeiroContador(impressora.IMPRESSORA_ID, (int)FaturamentoConstantesBL.TipoContadores.ColorA3);
                            // Convert.ToInt64 turns a null first-counter quantity into 0, whereas
                            // the color group keeps null.
                            relFaturamento.ContadorColorA3Inicial = Convert.ToInt64(contadorimpressoraColorA3Inicial.CONTADOR_FISICO_QUANTIDADE);
                        }
                    }
                    else
                    {
                        CONTADOR_FISICO contadorimpressoraColorA3Inicial = new ContadorDAO().obterPrimeiroContador(impressora.IMPRESSORA_ID, (int)FaturamentoConstantesBL.TipoContadores.ColorA3);
                        relFaturamento.ContadorColorA3Inicial =  Convert.ToInt64(contadorimpressoraColorA3Inicial.CONTADOR_FISICO_QUANTIDADE);
                    }
                    // Throws when there is no final A3 color position or its quantity is null, so
                    // the A3 color prices stay unset.
                    relFaturamento.ContadorColorA3Final = (long)contadorFinal.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE;
                    // The A3 color lookups filter on paper size A3 with color prints; the amount
                    // is quantity times unit price.
                    relFaturamento.valorUnitarioColorA3 = faturamentoImpressaoPorImpressora.Where(fi=> fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == (int)FaturamentoConstantesBL.TamanhoPapel.A3 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == (int)FaturamentoConstantesBL.TipoImpressao.Color).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                    relFaturamento.QtdeColorA3 = faturamentoImpressaoPorImpressora.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == (int)FaturamentoConstantesBL.TamanhoPapel.A3 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == (int)FaturamentoConstantesBL.TipoImpressao.Color).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE;
                    relFaturamento.valorMIColorA3 = faturamentoImpressaoPorImpressora.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == (int)FaturamentoConstantesBL.TamanhoPapel.A3 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == (int)FaturamentoConstantesBL.TipoImpressao.Color).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * faturamentoImpressaoPorImpressora.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == (int)FaturamentoConstantesBL.TamanhoPapel.A3 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == (int)FaturamentoConstantesBL.TipoImpressao.Color).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                }
                catch { }

                // A3 mono group, which must run after the A3 color group because it subtracts the
                // color A3 readings already stored on the row from the A3 mono counter.
                try
                {
                    int valorContadorColorA3Final = 0;
                    int valorContadorColorA3Inicial = 0;

                    // Color A3 values are subtracted only when a final color A3 reading was set;
                    // otherwise both stay 0. A start reading that is still null converts to 0. A
                    // value beyond the int range makes Convert.ToInt32 throw, and the catch then
                    // leaves all A3 mono fields unset.
                    if (relFaturamento.ContadorColorA3Final != null)
                    {
                        valorContadorColorA3Final = Convert.ToInt32(relFaturamento.ContadorColorA3Final);
                        valorContadorColorA3Inicial = Convert.ToInt32(relFaturamento.ContadorColorA3Inicial);
                    }

                    contadorFinal = (from cp in faturamento.FATURAMENTO_COTADOR_FISICO_POSICAO where cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == (int)FaturamentoConstantesBL.TipoContadores.MonocromaticoA3 select cp).FirstOrDefault();

                    if (faturamentoAnterior != null)
                    {
                        contadorInicial = (from cp in faturamentoAnterior.FATURAMENTO_COTADOR_FISICO_POSICAO where cp.IMPRESSORA_ID == impressora.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == (int)FaturamentoConstantesBL.TipoContadores.MonocromaticoA3 select cp).FirstOrDefault();
                        // For example, an A3 mono position of 500 with a color A3 start of 300
                        // gives an A3 mono start of 200.
                        if (contadorInicial != null)
                            relFaturamento.ContadorA3Inicial = (long)(contadorInicial.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE - valorContadorColorA3Inicial);
                        else
                        {
                            CONTADOR_FISICO contadorimpressoraColorA3Inicial = new ContadorDAO().obterPrimeiroContador(impressora.IMPRESSORA_ID, (int)FaturamentoConstantesBL.TipoContadores.MonocromaticoA3);
                            relFaturamento.ContadorA3Inicial = contadorimpressoraColorA3Inicial.CONTADOR_FISICO_QUANTIDADE != null ? (long)(contadorimpressoraColorA3Inicial.CONTADOR_FISICO_QUANTIDADE - valorContadorColorA3Inicial) : (long?)null;
                        }
                    }
                    else
                    {
                        CONTADOR_FISICO contadorimpressoraColorA3Inicial = new ContadorDAO().obterPrimeiroContador(impressora.IMPRESSORA_ID, (int)FaturamentoConstantesBL.TipoContadores.MonocromaticoA3);
                        relFaturamento.ContadorA3Inicial = contadorimpressoraColorA3Inicial.CONTADOR_FISICO_QUANTIDADE != null ? (long)(contadorimpressoraColorA3Inicial.CONTADOR_FISICO_QUANTIDADE - valorContadorColorA3Inicial) : (long?)null;
                    }
                    // The final reading is reduced the same way. A missing final position throws
                    // here and leaves the A3 mono prices unset.
                    relFaturamento.ContadorA3Final = (long)(contadorFinal.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE - valorContadorColorA3Final);
                    // Unit price, quantity and amount come from the first A3 mono print entry,
                    // with the amount being quantity times unit price.
                    relFaturamento.valorUnitarioA3 = faturamentoImpressaoPorImpressora.Where(fi=> fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == (int)FaturamentoConstantesBL.TamanhoPapel.A3 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == (int)FaturamentoConstantesBL.TipoImpressao.Monocromatico).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO ;
                    relFaturamento.QtdeMonoA3 = faturamentoImpressaoPorImpressora.Where(fi=> fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == (int)FaturamentoConstantesBL.TamanhoPapel.A3 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == (int)FaturamentoConstantesBL.TipoImpressao.Monocromatico).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE;
                    relFaturamento.valorMIMonoA3 = faturamentoImpressaoPorImpressora.Where(fi=> fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == (int)FaturamentoConstantesBL.TamanhoPapel.A3 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == (int)FaturamentoConstantesBL.TipoImpressao.Monocromatico).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * faturamentoImpressaoPorImpressora.Where(fi=> fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == (int)FaturamentoConstantesBL.TamanhoPapel.A3 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == (int)FaturamentoConstantesBL.TipoImpressao.Monocromatico).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                }
                catch { }

                // Same test as at the top of the loop, since idFila has not changed in between.
                // The row that got the rental values therefore also gets the rental added into its
                // total.
                if (idFila != impressora.FILA_ID && impressora.FILA_ID != null)
                {
                    // Each amount falls back to 0 on its own, so a null amount leaves a partial
                    // sum. For example, 10 + 5 + null +
                    // 2 gives 17.
                    relFaturamento.valorMI = (relFaturamento.valorMIMono ?? 0) + (relFaturamento.valorMIColor ?? 0) + (relFaturamento.valorMIMonoA3 ?? 0) + (relFaturamento.valorMIColorA3 ?? 0);
                    // The queue total adds the first print record's rental to the summed amounts;
                    // for example, amounts of 17 and a rental of 100 give 117.
                    relFaturamento.ValorTotalFila = relFaturamento.valorMI + faturamentoImpressaoPorImpressora.ElementAt(0).FATURAMENTO_LOCACAO.FATURAMENTO_LOCACAO_VALOR;

                    // The queue is recorded only after both checks, so later consecutive printers
                    // on it take the else branch.
                    idFila = (int)impressora.FILA_ID;
                }
                else
                {
                    // Later printers of the same queue carry their own amounts, without the
                    // queue's rental, which the first printer's total already holds.
                    valorTotalMI = (relFaturamento.valorMIMono ?? 0) + (relFaturamento.valorMIColor ?? 0) + (relFaturamento.valorMIMonoA3 ?? 0) + (relFaturamento.valorMIColorA3 ?? 0);
                    // Printers without a queue also land here, so they never carry rental values.
                    relFaturamento.valorMI = valorTotalMI;
                    relFaturamento.ValorTotalFila = valorTotalMI;
                }

                // Every printer yields a row, even when all four groups failed and only the
                // descriptive fields are filled.
                RelFaturamento.Add(relFaturamento);              
            }
            return RelFaturamento;
        }
    }
}
