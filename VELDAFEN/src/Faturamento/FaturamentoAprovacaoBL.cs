/*
 * Builds the per-queue billing approval rows a user sees, records queue-level and group-level
 * approvals, and exports approval rows to Excel sheets. The listing methods load raw rows through
 * FaturamentoAprovacaoDAO and then fill in start and end dates from counter readings, replace
 * color page counts, and derive separate mono and color initial and final counters from a combined
 * final counter. AprovarFaturamento checks FilaJaAprovada before it inserts a queue approval, and
 * sends mail only after a successful insert once TodasFilasAprovadas holds for the queue's group.
 * The class keeps no fields: every method creates its own DAO and BL objects, so calls do not
 * depend on one another or on their order. The export methods build their rows by calling the list
 * methods of this class.
 */
using WELMERA.Faturamento;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Configuration;
using BraraDor;

namespace VELDAFEN.Faturamento {
    /// <summary>
    /// Has no state; each public method works only from its arguments, the "Cliente" app setting
    /// where read, and the data-access objects it creates.
    /// </summary>
    public class FaturamentoAprovacaoBL
    {
        /// <summary>
        /// Returns the rows idUsuario may approve for one billing, with dates and counter splits
        /// filled in and duplicate rows merged. bAprovado ends false if any loaded row has no
        /// DataAprovacao. For an unknown idFaturamento both branches skip loading, the grouping
        /// runs over an empty list, and the result is an empty list with bAprovado still true.
        /// </summary>
        public List<FATURAMENTO_APROVACAO> ObterListaParaAprovar(Int32 idUsuario, Int32 idFaturamento, ref bool bAprovado)
        {
            // Starts true so that only a row without an approval date can turn it false.
            bAprovado = true;
            FaturamentoAprovacaoDAO FaturamentoApr = new FaturamentoAprovacaoDAO();
            FaturamentoDAO faturamentoDAO = new FaturamentoDAO();
            WELMERA.FATURAMENTO faturamento = new FaturamentoDAO().obterFaturamento(idFaturamento);
            // The previous billing of the same project and contract is looked up only when this
            // billing exists; it is the preferred source of start dates below.
            WELMERA.FATURAMENTO faturamentoAnterior = faturamento == null ? null : new FaturamentoDAO().ObtemFaturamentoAnterior(faturamento.PROJETO_ID, Convert.ToInt32(faturamento.CONTRATO_ID), faturamento.FATURAMENTO_ID);
            List<FATURAMENTO_APROVACAO> lstFaturamento = new List<FATURAMENTO_APROVACAO>();
            List<FATURAMENTO_APROVACAO> listFinal;
            // Only a found billing whose PROJETO_ID differs from 9 takes this branch; project 9
            // uses the SELLEZO query and the counter-reading date lookups in the else branch.
            if (faturamento != null && faturamento.PROJETO_ID != 9)
            {
                if (faturamento != null)
                {
                    // Loads the raw rows restricted to this user and billing.
                    lstFaturamento = FaturamentoApr.ObterListaParaAprovar(idUsuario, faturamento.FATURAMENTO_ID);

                    //Obter data inicio e fim and check if all hasn't been Approved
                    foreach (FATURAMENTO_APROVACAO f in lstFaturamento)
                    {
                        //Obter Data inicio
                        if (faturamentoAnterior == null)
                            f.DataIni = FaturamentoApr.ObterDataContador(f.ContadorInicial, f.idImpressora);
                        else
                        {
                            // With a previous billing, the start date is the counter position date
                            // recorded for this printer in that billing. If that lookup throws for
                            // any reason, the catch falls back to the date of the reading that
                            // matches ContadorInicial.
                            try
                            {
                                f.DataIni = faturamentoDAO.obterContadorPosicao(faturamentoAnterior.FATURAMENTO_ID, f.idImpressora, 1).FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM;
                            }
                            catch
                            {
                                f.DataIni = FaturamentoApr.ObterDataContador(f.ContadorInicial, f.idImpressora);
                            }
                        }

                        //Obter data fim
                        f.DataFim = faturamentoDAO.obterContadorPosicao(faturamento.FATURAMENTO_ID, f.idImpressora, 1).FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM;

                        // Retries the ContadorInicial reading when both lookups above left no
                        // start date. The end date, taken just before from this billing's own
                        // counter position, has no try block, so an exception there leaves the
                        // method.
                        if (!f.DataIni.HasValue)
                            f.DataIni = FaturamentoApr.ObterDataContador(f.ContadorInicial, f.idImpressora);

                        //Check if all has been Approved
                        if (!f.DataAprovacao.HasValue)
                            bAprovado = false;

                        // When a color final counter exists, ContadorFinal is treated as the
                        // combined mono and color total. Example: ContadorFinal 10000,
                        // ContadorFinalColor 3000, QtdeColor 200, QtdeMono 500 give
                        // ContadorFinalMono 7000, ContadorInicialColor 2800 and
                        // ContadorInicialMono 6500.
                        if (f.ContadorFinalColor != null)
                        {
                            //Ajuste caso a impressora use cotador final tbm para asulbranco
                            f.ContadorFinalMono = f.ContadorFinal - (long)f.ContadorFinalColor;
                            // Initial counters are derived backwards from the final counters and
                            // the period quantities, not read from stored readings.
                            f.ContadorInicialColor = f.ContadorFinalColor - f.QtdeColor;
                            f.ContadorInicialMono = (long)f.ContadorFinalMono - f.QtdeMono;
                        }
                        else
                        {
                            // With no color counter the whole total counts as mono and
                            // ContadorInicialColor keeps its loaded value. Example: ContadorFinal
                            // 10000 and QtdeMono 500 give ContadorInicialMono 9500.
                            f.ContadorFinalMono = f.ContadorFinal;
                            f.ContadorInicialMono = (long)f.ContadorFinalMono - f.QtdeMono;
                        }
                    }
                }
            }
            else
            {
                if (faturamento != null)
                {
                    // Project 9 rows come from the SELLEZO query. Unlike the branch above, its
                    // dates always come from counter readings and never from a previous billing.
                    lstFaturamento = FaturamentoApr.ObterListaParaAprovarSELLEZO(idUsuario, faturamento.FATURAMENTO_ID);

                    //Obter data inicio e fim and check if all hasn't been Approved
                    foreach (FATURAMENTO_APROVACAO f in lstFaturamento)
                    {
                        f.DataIni = FaturamentoApr.ObterDataContador(f.ContadorInicial, f.idImpressora);
                        // The end-date lookup receives the billing's final date plus one day as
                        // its limit argument; a final date at midnight becomes midnight of the
                        // following day.
                        f.DataFim = FaturamentoApr.ObterDataContadorFinal(f.ContadorFinal, f.idImpressora, faturamento.FATURAMENTO_DATA_FINAL.AddDays(1));
                        // The loaded color count is replaced by the count for this billing and
                        // printer. When that count is not null, mono becomes the total page delta
                        // minus color. Example: counters 5000 to 6200 give 1200 pages, and 300
                        // color pages leave QtdeMono 900. A null color count keeps the loaded
                        // QtdeMono.
                        f.QtdeColor = FaturamentoApr.ObterContadorColorido(idFaturamento, f.idImpressora);
                        if (f.QtdeColor != null) f.QtdeMono = f.ContadorFinal - f.ContadorInicial - (long)f.QtdeColor;
                        //Check if all has been Approved
                        if (!f.DataAprovacao.HasValue)
                            bAprovado = false;

                        // Here the split also requires color equipment. There is no else branch,
                        // so rows without a color counter keep the mono counters they were loaded
                        // with.
                        if (f.EquipamentoColorido && f.ContadorFinalColor != null)
                        {
                            //Ajuste caso a impressora use cotador final tbm para asulbranco
                            f.ContadorFinalMono = f.ContadorFinal - (long)f.ContadorFinalColor;
                            f.ContadorInicialColor = f.ContadorFinalColor - f.QtdeColor;
                            f.ContadorInicialMono = (long)f.ContadorFinalMono - f.QtdeMono;
                        }
                    }
                }
                }
            // Collapses rows that match on every listed field and sums their mono and color pages.
            // Two rows for the same queue and counters with 100 and 40 mono pages become one row
            // with 140. idImpressora, EquipamentoColorido and the price fields are not part of the
            // key, so they are taken from the first row of each group.
            listFinal = (from a in lstFaturamento
                         group a
                         by new
                         {
                             // DataIni, DataFim and the counters derived in the loops are part of
                             // the key, so rows for the same queue that got different dates or
                             // splits stay separate.
                             a.TipoLocal,
                             a.idFila,
                             a.LocalNome,
                             a.FilaNome,
                             a.CentroCusto,
                             a.Serial,
                             a.IP,
                             a.DataIni,
                             a.ContadorInicial,
                             a.DataFim,
                             a.Tamanho,
                             a.ContadorFinal,
                             a.Aprovador,
                             a.ContadorFinalColor,
                             a.ContadorFinalMono,
                             a.ContadorInicialColor,
                             a.ContadorInicialMono,
                             a.Registro,
                             a.DataAprovacao,
                         } into g
                         select new BraraDor.FATURAMENTO_APROVACAO()
                         {
                             // Sum over the nullable QtdeColor skips null entries, and a group
                             // whose color counts are all null gets 0 rather than null.
                             TipoLocal = g.Key.TipoLocal,
                             LocalNome = g.Key.LocalNome,
                             FilaNome = g.Key.FilaNome,
                             CentroCusto = g.Key.CentroCusto,
                             Serial = g.Key.Serial,
                             IP = g.Key.IP,
                             DataIni = g.Key.DataIni,
                             ContadorInicial = g.Key.ContadorInicial,
                             idFila = g.Key.idFila,
                             DataFim = g.Key.DataFim,
                             Tamanho = g.Key.Tamanho,
                             ContadorFinal = g.Key.ContadorFinal,
                             Aprovador = g.Key.Aprovador,
                             ContadorFinalColor = g.Key.ContadorFinalColor,
                             ContadorFinalMono = g.Key.ContadorFinalMono,
                             ContadorInicialColor = g.Key.ContadorInicialColor,
                             ContadorInicialMono = g.Key.ContadorInicialMono,
                             Registro = g.Key.Registro,
                             DataAprovacao = g.Key.DataAprovacao,
                             QtdeMono = g.Sum(p => p.QtdeMono),
                             QtdeColor = g.Sum(p => p.QtdeColor),
                             idImpressora = g.First().idImpressora,
                             EquipamentoColorido = g.First().EquipamentoColorido,
                             TipoEquipamento = g.First().TipoEquipamento,
                             TipoImpressao = g.First().TipoImpressao,
                             PrecoFixo = g.First().PrecoFixo,
                             PrecoFixoFinal = g.First().PrecoFixoFinal,
                             PrecoUniMono = g.First().PrecoUniMono,
                             PrecoUniColor = g.First().PrecoUniColor,
                         }
                                                     ).ToList();

            // The returned objects are new instances built by the grouping, not the rows loaded
            // from the DAO, and there can be fewer of them than loaded rows.
            return listFinal;
        }

        /// <summary>
        /// Delegates directly to the DAO for the users to be emailed about approving this billing.
        /// </summary>
        public List<WELMERA.USUARIO> ObterListaUsuariosParaAprovarEmail(Int32 idFaturamento)
        {
            FaturamentoAprovacaoDAO FaturamentoApr = new FaturamentoAprovacaoDAO();

            return FaturamentoApr.obterListUsuariosEmailAprovacao(idFaturamento);

        }

        /// <summary>
        /// Returns the rows for the first billing that obterFaturamentoAprovar yields for
        /// idProjeto, filtered by the user's default local. The result is an empty list when that
        /// method yields no billing. These rows are not grouped and no approval flag is computed.
        /// </summary>
        public List<BraraDor.FATURAMENTO_APROVACAO> ObterListaParaAprovarDiretorSMEDefault(Int32 idUsuario, Int32 idFaturamento, Int32 idProjeto)
        {
            FaturamentoAprovacaoDAO FaturamentoApr = new FaturamentoAprovacaoDAO();
            // FirstOrDefault gives null when the project has no billing awaiting approval, and
            // that null skips every step below.
            WELMERA.FATURAMENTO faturamento = new FaturamentoDAO().obterFaturamentoAprovar(idProjeto).FirstOrDefault();
            List<BraraDor.FATURAMENTO_APROVACAO> lstFaturamento = new List<BraraDor.FATURAMENTO_APROVACAO>();

            if (faturamento != null)
            {
                WELMERA.LOCAL local = FaturamentoApr.ObterLocalDefault(idUsuario);

                // The user's default local narrows the query to that local's queues.
                lstFaturamento = FaturamentoApr.ObterListaParaAprovarDiretorSMEDefault(idUsuario, faturamento.FATURAMENTO_ID, local.LOCAL_ID);

                //Obter data inicio e fim and check if all hasn't been Approved
                foreach (BraraDor.FATURAMENTO_APROVACAO f in lstFaturamento)
                {
                    f.DataIni = FaturamentoApr.ObterDataContador(f.ContadorInicial, f.idImpressora);
                    // End-date lookup with the billing's final date plus one day as its limit, as
                    // in the project 9 branch above.
                    f.DataFim = FaturamentoApr.ObterDataContadorFinal(f.ContadorFinal, f.idImpressora, faturamento.FATURAMENTO_DATA_FINAL.AddDays(1));
                    f.QtdeColor = FaturamentoApr.ObterContadorColorido(idFaturamento, f.idImpressora);
                    // A positive color count selects the combined-counter split, and zero or null
                    // makes the whole total mono. Example: ContadorFinal 8000, ContadorFinalColor
                    // 2000, QtdeColor 150, QtdeMono 400 give ContadorFinalMono 6000,
                    // ContadorInicialColor 1850 and ContadorInicialMono 5600.
                    if (f.QtdeColor > 0 && f.QtdeColor != null)
                    {
                        f.ContadorFinalMono = f.ContadorFinal - (long)f.ContadorFinalColor;
                        f.ContadorInicialColor = f.ContadorFinalColor - f.QtdeColor;
                        f.ContadorInicialMono = (long)f.ContadorFinalMono - f.QtdeMono;
                    }
                    else
                    {
                        // Example: ContadorFinal 8000 and QtdeMono 400 give ContadorFinalMono 8000
                        // and ContadorInicialMono 7600.
                        f.ContadorFinalMono = f.ContadorFinal;
                        f.ContadorInicialMono = (long)f.ContadorFinalMono - f.QtdeMono;
                    }
                }
            }

            return lstFaturamento;
        }

        /// <summary>
        /// Follows the Default variant step for step; the only difference is the DAO query it calls
        /// to load the rows.
        /// </summary>
        public List<BraraDor.FATURAMENTO_APROVACAO> ObterListaParaAprovarDiretorSME(Int32 idUsuario, Int32 idFaturamento, Int32 idProjeto)
        {
            FaturamentoAprovacaoDAO FaturamentoApr = new FaturamentoAprovacaoDAO();
            WELMERA.FATURAMENTO faturamento = new FaturamentoDAO().obterFaturamentoAprovar(idProjeto).FirstOrDefault();
            List<BraraDor.FATURAMENTO_APROVACAO> lstFaturamento = new List<BraraDor.FATURAMENTO_APROVACAO>();

            if (faturamento != null)
            {
                WELMERA.LOCAL local = FaturamentoApr.ObterLocalDefault(idUsuario);

                // Loads rows through the non-default director query, still narrowed by the user's
                // default local.
                lstFaturamento = FaturamentoApr.ObterListaParaAprovarDiretorSME(idUsuario, faturamento.FATURAMENTO_ID, local.LOCAL_ID);

                //Obter data inicio e fim and check if all hasn't been Approved
                foreach (BraraDor.FATURAMENTO_APROVACAO f in lstFaturamento)
                {
                    f.DataIni = FaturamentoApr.ObterDataContador(f.ContadorInicial, f.idImpressora);
                    f.DataFim = FaturamentoApr.ObterDataContadorFinal(f.ContadorFinal, f.idImpressora, faturamento.FATURAMENTO_DATA_FINAL.AddDays(1));
                    f.QtdeColor = FaturamentoApr.ObterContadorColorido(idFaturamento, f.idImpressora);
                    if (f.QtdeColor > 0 && f.QtdeColor != null)
                    {
                        f.ContadorFinalMono = f.ContadorFinal - (long)f.ContadorFinalColor;
                        f.ContadorInicialColor = f.ContadorFinalColor - f.QtdeColor;
                        f.ContadorInicialMono = (long)f.ContadorFinalMono - f.QtdeMono;
                    }
                    else
                    {
                        f.ContadorFinalMono = f.ContadorFinal;
                        f.ContadorInicialMono = (long)f.ContadorFinalMono - f.QtdeMono;
                    }
                }
            }

            return lstFaturamento;
        }

        /// <summary>
        /// Returns the approved rows of one group in the project's final-report billing, plus five
        /// page totals through out parameters. When no such billing exists, all five totals are 0
        /// and the list is empty.
        /// </summary>
        public List<BraraDor.FATURAMENTO_APROVACAO> ObterListaAprovados(int idAgrupamento, int idProjeto, out int qtdeMono, out int qtdeMonoColor, out int qtdeColor, out int qtdeA3Mono, out int qtdeA3Color)
        {
            qtdeMono = 0;
            qtdeMonoColor = 0;
            qtdeColor = 0;
            qtdeA3Mono = 0;
            qtdeA3Color = 0;
            FaturamentoAprovacaoDAO FaturamentoApr = new FaturamentoAprovacaoDAO();
            WELMERA.FATURAMENTO faturamento = new FaturamentoDAO().obterFaturamentoRelatorioFinal(idProjeto);
            List<BraraDor.FATURAMENTO_APROVACAO> lstFaturamento = new List<BraraDor.FATURAMENTO_APROVACAO>();

            if (faturamento != null)
            {
                // Rows are loaded for the group and the report billing's id; the row dates and
                // color counts are filled in by the loop that follows.
                lstFaturamento = FaturamentoApr.ObterListaAprovados(idAgrupamento, faturamento.FATURAMENTO_ID);

                qtdeMono = Convert.ToInt32(lstFaturamento.Select(c => c.QtdeMono).Sum());

                long qtdeColorT = 0;
                long qtdeConvMono = 0;
                foreach (BraraDor.FATURAMENTO_APROVACAO f in lstFaturamento)
                {
                    f.DataIni = FaturamentoApr.ObterDataContador(f.ContadorInicial, f.idImpressora);
                    // Both dates here come from ObterDataContador, so the end date has no
                    // final-date-plus-one-day limit, unlike the approval lists.
                    f.DataFim = FaturamentoApr.ObterDataContador(f.ContadorFinal, f.idImpressora);
                    // Replaces each row's color count with the count stored for the report billing
                    // and printer.
                    f.QtdeColor = FaturamentoApr.ObterContadorColorido(faturamento.FATURAMENTO_ID, f.idImpressora);
                    if (f.QtdeColor != null) qtdeColorT += (long)f.QtdeColor;
                    if (f.EquipamentoColorido) qtdeConvMono += f.QtdeMono;

                    //se for outsourcing todas PB vão ser colorida
                    if (f.idFila == 13611 || f.idFila == 15484)
                    {
                        // For the two listed queue ids, all mono pages are moved to color and the
                        // previous color count is discarded. Example: QtdeMono 300 and QtdeColor
                        // 20 become QtdeColor 300 and QtdeMono 0.
                        f.QtdeColor = f.QtdeMono;
                        f.QtdeMono = 0;
                        qtdeMono -= Convert.ToInt32(f.QtdeColor);
                    }
                }

                // The reported mono total counts only rows on non-color equipment with idTamanho
                // 1. Queues moved to color above now carry QtdeMono 0, so they add nothing.
                // Example: two such rows with 500 and 250 pages give 750.
                qtdeMono = Convert.ToInt32((from f in lstFaturamento
                                            where f.EquipamentoColorido == false && f.idTamanho == 1
                                            select f.QtdeMono).Sum());

                // Mono pages printed on color equipment with idTamanho 1. The two listed queues
                // are also excluded by id here.
                qtdeMonoColor = Convert.ToInt32((from f in lstFaturamento
                                                 where f.EquipamentoColorido == true && f.idTamanho == 1 &&
                                                 f.idFila != 13611 && f.idFila != 15484
                                                 select f.QtdeMono).Sum());

                // The color and A3 totals come from obterImpressaoTipoAgrupamento, not from the
                // rows above. qtdeColor passes the argument pair 1 and 3, qtdeA3Mono passes 2 and
                // 1, and qtdeA3Color passes 2 and 3. Each result is summed and converted to int.
                qtdeColor = Convert.ToInt32(new FaturamentoBL().obterImpressaoTipoAgrupamento(faturamento.FATURAMENTO_ID, idAgrupamento, 1, 3).Sum(f => f.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE));
                qtdeA3Mono = Convert.ToInt32(new FaturamentoBL().obterImpressaoTipoAgrupamento(faturamento.FATURAMENTO_ID, idAgrupamento, 2, 1).Sum(f => f.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE));
                qtdeA3Color = Convert.ToInt32(new FaturamentoBL().obterImpressaoTipoAgrupamento(faturamento.FATURAMENTO_ID, idAgrupamento, 2, 3).Sum(f => f.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE));
            }

            return lstFaturamento;
        }

        /// <summary>
        /// Collects report rows for every billing that obterFaturamentoAprovar returns for
        /// idProjeto. semAprovacao is handed to the DAO unchanged, and null entries in that list
        /// are skipped.
        /// </summary>
        public List<FATURAMENTO_APROVACAO> ObterListaParaAprovarRelatorio(int idFaturamento, Int32 idProjeto, bool semAprovacao)
        {
            FaturamentoAprovacaoDAO FaturamentoApr = new FaturamentoAprovacaoDAO();
            List<WELMERA.FATURAMENTO> lstFaturamentos = new FaturamentoDAO().obterFaturamentoAprovar(idProjeto);
            List<FATURAMENTO_APROVACAO> lstFaturamento = new List<FATURAMENTO_APROVACAO>();

            foreach (WELMERA.FATURAMENTO faturamento in lstFaturamentos)
            {
                if (faturamento != null)
                {
                    // Project 6 uses the plain report query, which also accepts the previous
                    // billing's id. Every other project uses the SELLEZO report query.
                    if(faturamento.PROJETO_ID == 6)
                    {
                        WELMERA.FATURAMENTO faturamentoAnterior = new FaturamentoDAO().ObtemFaturamentoAnterior(faturamento.PROJETO_ID, Convert.ToInt32(faturamento.CONTRATO_ID), faturamento.FATURAMENTO_ID);
                        List<WELMERA.CONTADOR_FISICO> ltsDataContador = new List<WELMERA.CONTADOR_FISICO>();
                        
                        // When there is a previous billing of the same project and contract, its
                        // id is passed as the second argument; otherwise null is passed.
                        if (faturamentoAnterior != null)
                            lstFaturamento = FaturamentoApr.ObterListaParaAprovarRelatorio(faturamento.FATURAMENTO_ID, faturamentoAnterior.FATURAMENTO_ID, semAprovacao);
                        else
                        {
                            lstFaturamento = FaturamentoApr.ObterListaParaAprovarRelatorio(faturamento.FATURAMENTO_ID, null, semAprovacao);
                            ltsDataContador = FaturamentoApr.ObterDataContador(faturamento.PROJETO_ID);
                        }
                    }
                    else
                    {
                        WELMERA.FATURAMENTO faturamentoAnterior = new FaturamentoDAO().ObtemFaturamentoAnterior(faturamento.PROJETO_ID, Convert.ToInt32(faturamento.CONTRATO_ID), faturamento.FATURAMENTO_ID);
                        List<WELMERA.CONTADOR_FISICO> ltsDataContador = new List<WELMERA.CONTADOR_FISICO>();

                        // Rows of each billing are appended, and null is always passed in place of
                        // a previous billing.
                        lstFaturamento.AddRange(FaturamentoApr.ObterListaParaAprovarRelatorioSELLEZO(faturamento.FATURAMENTO_ID, null, semAprovacao));
                        ltsDataContador = FaturamentoApr.ObterDataContador(faturamento.PROJETO_ID);
                    }
                }
            }
            return lstFaturamento;
        }

        /// <summary>
        /// Single-billing form of the report: the billing is found by id and semAprovacao is always
        /// false. An unknown id returns an empty list.
        /// </summary>
        public List<FATURAMENTO_APROVACAO> ObterListaParaAprovarRelatorio(int idFaturamento)
        {
            FaturamentoAprovacaoDAO FaturamentoApr = new FaturamentoAprovacaoDAO();
            WELMERA.FATURAMENTO faturamento = new FaturamentoDAO().obterFaturamento(idFaturamento);
            List<FATURAMENTO_APROVACAO> lstFaturamento = new List<FATURAMENTO_APROVACAO>();

            if (faturamento != null)
            {
                // Same project 6 versus other-project split as the multi-billing overload above.
                if (faturamento.PROJETO_ID == 6)
                {
                    WELMERA.FATURAMENTO faturamentoAnterior = new FaturamentoDAO().ObtemFaturamentoAnterior(faturamento.PROJETO_ID, Convert.ToInt32(faturamento.CONTRATO_ID), faturamento.FATURAMENTO_ID);
                    List<WELMERA.CONTADOR_FISICO> ltsDataContador = new List<WELMERA.CONTADOR_FISICO>();

                    if (faturamentoAnterior != null)
                        lstFaturamento = FaturamentoApr.ObterListaParaAprovarRelatorio(faturamento.FATURAMENTO_ID, faturamentoAnterior.FATURAMENTO_ID, false);
                    else
                    {
                        // With no previous billing, null is passed as the second argument.
                        lstFaturamento = FaturamentoApr.ObterListaParaAprovarRelatorio(faturamento.FATURAMENTO_ID, null, false);
                        ltsDataContador = FaturamentoApr.ObterDataContador(faturamento.PROJETO_ID);
                    }
                }
                else
                {
                    WELMERA.FATURAMENTO faturamentoAnterior = new FaturamentoDAO().ObtemFaturamentoAnterior(faturamento.PROJETO_ID, Convert.ToInt32(faturamento.CONTRATO_ID), faturamento.FATURAMENTO_ID);
                    List<WELMERA.CONTADOR_FISICO> ltsDataContador = new List<WELMERA.CONTADOR_FISICO>();

                    // For projects other than 6 the SELLEZO report query is used, again with null
                    // in place of a previous billing.
                    lstFaturamento.AddRange(FaturamentoApr.ObterListaParaAprovarRelatorioSELLEZO(faturamento.FATURAMENTO_ID, null, false));
                    ltsDataContador = FaturamentoApr.ObterDataContador(faturamento.PROJETO_ID);
                }
            }

            return lstFaturamento;
        }

        /// <summary>
        /// Delegates to the DAO; the group id may be null, as the Int32? parameter type allows.
        /// </summary>
        public bool TodasFilasAprovadas(Int32? idAgrupamento, Int32 idFaturamento)
        {
            FaturamentoAprovacaoDAO FaturamentoApr = new FaturamentoAprovacaoDAO();

            return FaturamentoApr.TodasFilasAprovadas(idAgrupamento, idFaturamento);
        }

        /// <summary>
        /// Records one queue's approval in a billing. Returns true when the queue was already
        /// approved or the insert succeeded. Returns false when the insert reports failure or
        /// anything in the try block throws, for example a missing "Cliente" setting, where
        /// ToString on the null value throws, or a null in the fila.LOCAL.AGRUPAMENTO chain.
        /// </summary>
        public bool AprovarFaturamento(Int32 idFaturamento, Int32 idFila, String aprovador, Int32 idUsuario, String RegistroFuncional)
        {
            try
            {
                FaturamentoAprovacaoDAO FaturamentoApr = new FaturamentoAprovacaoDAO();
                // The queue is loaded with its local, group, equipment type, contract and project,
                // which the checks below navigate.
                WELMERA.FILA fila = new VELDAFEN.Fila.FilaBL().obterFila(idFila);
                String Cliente = ConfigurationManager.AppSettings["Cliente"].ToString();

                // With client GOLDEN, a project id other than 6, 28, 12 and 24, and an approval
                // type other than 1, the whole billing is approved through FaturamentoBL. This
                // happens before the already-approved check, so it runs on repeat calls too.
                if (fila.LOCAL.AGRUPAMENTO.PROJETO_ID != 6 && fila.LOCAL.AGRUPAMENTO.PROJETO_ID != 28 && fila.LOCAL.AGRUPAMENTO.PROJETO_ID != 12 && fila.LOCAL.AGRUPAMENTO.PROJETO_ID != 24 && Cliente == "GOLDEN" && fila.TIPO_EQUIPAMENTO.CONTRATO.PROJETO.PROJETO_APROVACAO_TIPO != 1)
                    new FaturamentoBL().AprovarFaturamento(idFaturamento, idUsuario);

                //Check if already Approved
                if (!FaturamentoApr.FilaJaAprovada(idFila, idFaturamento))
                {
                    // A new queue approval record stamped with the server's local time from
                    // DateTime.Now.
                    WELMERA.FATURAMENTO_FILA_APROVACAO faturamentoApr = new WELMERA.FATURAMENTO_FILA_APROVACAO();
                    faturamentoApr.FATURAMENTO_ID = idFaturamento;
                    faturamentoApr.FATURAMENTO_FILA_APROVACAO_DATA = DateTime.Now;
                    faturamentoApr.FATURAMENTO_FILA_APROVACAO_APROVADOR = aprovador;
                    faturamentoApr.FILA_ID = idFila;
                    faturamentoApr.FATURAMENTO_FILA_APROVACAO_REGISTRO_FUNCIONAL = RegistroFuncional;
                    faturamentoApr.USUARIO_ID = idUsuario;

                    // A separate DAO instance performs the insert; its boolean result decides both
                    // the mail step and the return value.
                    if (new FaturamentoAprovacaoDAO().AprovarFaturamento(faturamentoApr, idUsuario))
                    {
                        //Send mail
                        try
                        {
                            // Mail goes out only for client GOLDEN and project 6, and only once
                            // every queue of this queue's group is approved. Any mail exception is
                            // swallowed, so a stored approval still returns true.
                            if (Cliente == "GOLDEN" && fila.LOCAL.AGRUPAMENTO.PROJETO_ID == 6 && FaturamentoApr.TodasFilasAprovadas(fila.LOCAL.AGRUPAMENTO_ID, idFaturamento))
                                new VELDAFEN.Mail.MailBL().EnviaMailTic(fila.LOCAL.AGRUPAMENTO_ID, idFaturamento);
                        }
                        catch
                        { }

                        return true;
                    }
                    else
                        return false;

                }
                else
                    return true;
            }
            catch (Exception)
            {
                // Every exception in the method becomes false; the exception itself is dropped.
                return false;
            }
        }

        /// <summary>
        /// Writes the project 6 report rows for idFaturamento into a new xlsx workbook held in a
        /// MemoryStream, which is returned to the caller. Columns A to L hold the fields listed in
        /// the header row.
        /// </summary>
        public System.IO.MemoryStream ExportarRelAprovacoes(Int32 idFaturamento)
        {
            System.IO.MemoryStream bkResult = new System.IO.MemoryStream();
            // The second argument fixes the project to 6, and semAprovacao is false.
            List<FATURAMENTO_APROVACAO> lstFaturamento = ObterListaParaAprovarRelatorio(idFaturamento, 6, false);

            using (OfficeOpenXml.ExcelPackage package = new OfficeOpenXml.ExcelPackage(bkResult))
            {
                //Add Worksheet.
                OfficeOpenXml.ExcelWorksheet workSheet = package.Workbook.Worksheets.Add("Relatorio");

                // Row 1 is the title; it is merged below across A1:L1 to span the twelve header
                // columns.
                workSheet.Cells["A1"].Value = "Relatorio de aprovação";
                workSheet.Cells["A1"].Style.Font.Name = "Arial";
                workSheet.Cells["A1"].Style.Font.Bold = true;
                workSheet.Cells["A1"].Style.Font.Size = 14;

                workSheet.Cells["A1:L1"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                workSheet.Cells["A1:L1"].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                workSheet.Cells["A1:L1"].Merge = true;
                workSheet.Cells["A1:L1"].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightGray);
                workSheet.Cells["A1:L1"].Style.Font.Color.SetColor(System.Drawing.Color.Blue);

                //Cabecalho
                workSheet.Cells["A2"].Value = "Localidade";
                workSheet.Cells["B2"].Value = "Fila";
                workSheet.Cells["C2"].Value = "Serial";
                workSheet.Cells["D2"].Value = "IP";
                workSheet.Cells["E2"].Value = "Data Inicio";
                workSheet.Cells["F2"].Value = "Contador Inicial";
                workSheet.Cells["G2"].Value = "Data Fim";
                workSheet.Cells["H2"].Value = "Contador Final";
                workSheet.Cells["I2"].Value = "Qtde Mono";
                workSheet.Cells["J2"].Value = "Qtde Color";
                workSheet.Cells["K2"].Value = "Aprovador";
                workSheet.Cells["L2"].Value = "Data Aprovação";

                // The counter starts at the header row, so the first data row is row 3.
                int count = 2;

                foreach (FATURAMENTO_APROVACAO fa in lstFaturamento)
                {
                    //loop all data in the list
                    count++;

                    workSheet.Cells["A" + count].Value = fa.LocalNome;
                    workSheet.Cells["B" + count].Value = fa.FilaNome;
                    workSheet.Cells["C" + count].Value = fa.Serial;
                    workSheet.Cells["D" + count].Value = fa.IP;
                    // Dates are written as text via ToString, and a missing date becomes an empty
                    // cell. Counters and quantities are also written as strings, so Excel stores
                    // them as text rather than numbers.
                    workSheet.Cells["E" + count].Value = fa.DataIni.HasValue ? fa.DataIni.Value.ToString() : "";
                    workSheet.Cells["F" + count].Value = fa.ContadorInicial.ToString();
                    workSheet.Cells["G" + count].Value = fa.DataFim.HasValue ? fa.DataFim.Value.ToString() : "";
                    workSheet.Cells["H" + count].Value = fa.ContadorFinal.ToString();
                    workSheet.Cells["I" + count].Value = fa.QtdeMono.ToString();
                    // On a null color count, Nullable ToString returns an empty string, so the
                    // cell stays empty.
                    workSheet.Cells["J" + count].Value = fa.QtdeColor.ToString();
                    // A row with no approver gets an empty cell.
                    workSheet.Cells["K" + count].Value = fa.Aprovador != null ? fa.Aprovador.ToString() : "";
                    // The approval date is written as text; an unapproved row gets an empty cell.
                    workSheet.Cells["L" + count].Value = fa.DataAprovacao.HasValue ? fa.DataAprovacao.Value.ToString() : "";
                }

                // set some core property values
                package.Workbook.Properties.Title = "Planilha com o faturamento calculado.";
                package.Workbook.Properties.Author = "LORNEVIK";
                package.Workbook.Properties.Subject = "Planilha demonstrativa de faturamento.";
                package.Workbook.Properties.Company = "DradaNix";
                package.Workbook.Properties.HyperlinkBase = new Uri(@"http://www.cyvoto.net.br");

                // set some custom property values
                package.Workbook.Properties.SetCustomPropertyValue("Checked by", "CyvoTo");
                // save the workbook to the stream
                package.Save();
            }

            // The package has already saved the workbook into bkResult before disposal.
            return bkResult;
        }

        /// <summary>
        /// Returns the groups the user must approve for this billing, but only when every one of
        /// them has all its queues approved. A single group with a pending queue makes the result
        /// null, not an empty list, and an empty group list is returned as is.
        /// </summary>
        public List<WELMERA.AGRUPAMENTO> ObterAgrupamentoParaAprovar(Int32 idUsuario, Int32 idFaturamento)
        {
            FaturamentoAprovacaoDAO FaturamentoApr = new FaturamentoAprovacaoDAO();
            List<WELMERA.AGRUPAMENTO> lstAgrupamento = new List<WELMERA.AGRUPAMENTO>();
            lstAgrupamento = FaturamentoApr.ObterAgrupamentoParaAprovar(idUsuario, idFaturamento);

            foreach (WELMERA.AGRUPAMENTO ag in lstAgrupamento)
            {
                // Stops at the first group with an unapproved queue.
                if (!FaturamentoApr.TodasFilasAprovadas(ag.AGRUPAMENTO_ID, idFaturamento))
                    return null;
            }

            return lstAgrupamento;
        }

        /// <summary>
        /// Inserts a group approval stamped with DateTime.Now and returns the DAO's result. Unlike
        /// AprovarFaturamento, this method does not check for an existing approval.
        /// </summary>
        public bool inserirFaturamentoAgrupamentoAprovar(int idAgrupamento, int idUsuario, int idFaturamento, string Aprovador, string RF)
        {
            FaturamentoAprovacaoDAO FaturamentoApr = new FaturamentoAprovacaoDAO();
            WELMERA.FATURAMENTO_AGRUPAMENTO_APROVACAO fagrup = new WELMERA.FATURAMENTO_AGRUPAMENTO_APROVACAO();
            fagrup.AGRUPAMENTO_ID = idAgrupamento;
            fagrup.FATURAMENTO_AGRUPAMENTO_APROVACAO_DATA = DateTime.Now;
            fagrup.USUARIO_ID = idUsuario;
            fagrup.FATURAMENTO_ID = idFaturamento;
            fagrup.FATURAMENTO_AGRUPAMENTO_APROVACAO_APROVADOR = Aprovador;
            fagrup.FATURAMENTO_AGRUPAMENTO_APROVACAO_REGISTRO_FUNCIONAL = RF;

            return FaturamentoApr.AprovarAgrupamento(fagrup, idUsuario);
        }

        /// <summary>
        /// Delegates to the DAO to read the group approval of a billing.
        /// </summary>
        public WELMERA.FATURAMENTO_AGRUPAMENTO_APROVACAO obterAprovacaoAgrupamento(int idFaturamento, int idAgrupamento)
        {
            FaturamentoAprovacaoDAO FaturamentoApr = new FaturamentoAprovacaoDAO();

            return FaturamentoApr.obterAprovacaoAgrupamento(idFaturamento, idAgrupamento);
        }

        /// <summary>
        /// Returns true only when the project has a billing in approval, the serial has a rental
        /// entry in that billing, and no queue approval exists for that serial in it. Every other
        /// case returns false.
        /// </summary>
        public Boolean VerificaSePendenteAprovacao(String serial, Int32 idProjeto)
        {
            FaturamentoAprovacaoDAO FaturamentoApr = new FaturamentoAprovacaoDAO();
            WELMERA.FATURAMENTO faturamento = FaturamentoApr.ObterFaturamentoAprovacao(idProjeto);

            if (faturamento != null)
            {
                // No rental entry means the serial is not part of this billing, so nothing is
                // pending.
                WELMERA.FATURAMENTO_LOCACAO fatLocacao = new WELMERA.Faturamento.FaturamentoLocacaoDAO().ObterFaturamentoLocacao(serial, faturamento.FATURAMENTO_ID);
                if (fatLocacao == null)
                    return false;
                else
                {
                    // A queue approval already recorded for the serial means nothing is pending.
                    WELMERA.FATURAMENTO_FILA_APROVACAO fatFila = FaturamentoApr.ObterFaturamentoFilaAprovacao(serial, faturamento.FATURAMENTO_ID);
                    if (fatFila == null)
                        return true;
                    else
                        return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Gathers the rows the user may approve across every billing awaiting that user, appending
        /// them per billing without grouping or counter splits. bAprovado ends false if any row
        /// lacks an approval date; with no billings the result is an empty list and bAprovado stays
        /// true.
        /// </summary>
        public List<BraraDor.FATURAMENTO_APROVACAO> ObterListaParaAprovarUsuario(Int32 idUsuario, ref bool bAprovado)
        {
            bAprovado = true;
            FaturamentoAprovacaoDAO FaturamentoApr = new FaturamentoAprovacaoDAO();
            // A missing "Cliente" setting throws here because ToString is called on null, and
            // nothing in this method catches it.
            String Cliente = ConfigurationManager.AppSettings["Cliente"].ToString();
            List<WELMERA.FATURAMENTO> lsFaturamentos = FaturamentoApr.ObterFaturamentoAprovacaoUsuario(idUsuario);
            List<BraraDor.FATURAMENTO_APROVACAO> lstFaturamento = new List<BraraDor.FATURAMENTO_APROVACAO>();
            List<BraraDor.FATURAMENTO_APROVACAO> lstFaturamentoTemp = new List<BraraDor.FATURAMENTO_APROVACAO>();

            foreach(WELMERA.FATURAMENTO faturamento in lsFaturamentos)
            {
                // Rows for one billing, restricted to this user.
                lstFaturamentoTemp = FaturamentoApr.ObterListaParaAprovar(idUsuario, faturamento.FATURAMENTO_ID);
            
                //Obter data inicio e fim and check if all hasn't been Approved
                foreach (BraraDor.FATURAMENTO_APROVACAO f in lstFaturamentoTemp)
                {
                    // Client DOC shows the billing's own period as each row's dates. Other clients
                    // take the dates from counter readings, with the end limited by the final date
                    // plus one day.
                    if (Cliente == "DOC")
                    {
                        f.DataIni = faturamento.FATURAMENTO_DATA_INICIAL;
                        f.DataFim = faturamento.FATURAMENTO_DATA_FINAL;
                    }
                    else
                    {
                        f.DataIni = FaturamentoApr.ObterDataContador(f.ContadorInicial, f.idImpressora);
                        f.DataFim = FaturamentoApr.ObterDataContadorFinal(f.ContadorFinal, f.idImpressora, faturamento.FATURAMENTO_DATA_FINAL.AddDays(1));
                    }

                    // The color count is always replaced by the stored count for this billing and
                    // printer; the mono quantity is left as loaded.
                    f.QtdeColor = FaturamentoApr.ObterContadorColorido(faturamento.FATURAMENTO_ID, f.idImpressora);
                    if (!f.DataAprovacao.HasValue)
                        bAprovado = false;
                }
                // Rows of later billings follow those of earlier ones in the result.
                lstFaturamento.AddRange(lstFaturamentoTemp);
            }
            return lstFaturamento;
        }


        /// <summary>
        /// Builds a price sheet from the grouped approval rows of one billing. Several price fields
        /// on the rows are recomputed and overwritten before the rows are written to columns A to
        /// O.
        /// </summary>
        public System.IO.MemoryStream ExportarRelAprovacoesJallazaCP(int idUsuario, Int32 idFaturamento, bool tudo)
        {
            System.IO.MemoryStream bkResult = new System.IO.MemoryStream();
            // Fixed factor applied to the unit price below.
            decimal multiDolar = Convert.ToDecimal(1.2467003686);

            // tudo is passed by ref, so the call resets it and then sets it from the rows'
            // approval dates.
            List<FATURAMENTO_APROVACAO> lstFaturamento = new FaturamentoAprovacaoBL().ObterListaParaAprovar(idUsuario, idFaturamento, ref tudo);

            foreach(FATURAMENTO_APROVACAO f in lstFaturamento)
            {
                // A zero mono unit price falls back to the color unit price.
                if(f.PrecoUniMono == 0)
                {
                    f.PrecoUniMono = f.PrecoUniColor;
                }

                // Example: unit price 0.10 gives PrecoTotalMono 0.10 × 1.2467003686 =
                // 0.12467003686.
                f.PrecoTotalMono = f.PrecoUniMono * multiDolar;

                // QtdeMono becomes the combined page count; a null color count leaves it
                // unchanged. Example: 900 mono and 100 color give 1000.
                if (f.QtdeColor != null)
                    f.QtdeMono = f.QtdeMono + (long)f.QtdeColor;

                // PrecoUniColor is overwritten with the variable total, the factored unit price
                // times the pages: 0.12467003686 × 1000 = 124.67003686. PrecoTotalColor adds the
                // fixed final price, so with 50 it becomes 174.67003686.
                f.PrecoUniColor = f.PrecoTotalMono * f.QtdeMono;
                f.PrecoTotalColor = f.PrecoUniColor + f.PrecoFixoFinal;
            }

            using (OfficeOpenXml.ExcelPackage package = new OfficeOpenXml.ExcelPackage(bkResult))
            {
                //Add Worksheet.
                OfficeOpenXml.ExcelWorksheet workSheet = package.Workbook.Worksheets.Add("Relatorio");

                workSheet.Cells["A1"].Value = "Relatorio de aprovação";
                workSheet.Cells["A1"].Style.Font.Name = "Arial";
                workSheet.Cells["A1"].Style.Font.Bold = true;
                workSheet.Cells["A1"].Style.Font.Size = 14;

                // The title is merged across A1:O1 to span the fifteen header columns.
                workSheet.Cells["A1:O1"].Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                workSheet.Cells["A1:O1"].Style.HorizontalAlignment = OfficeOpenXml.Style.ExcelHorizontalAlignment.Center;
                workSheet.Cells["A1:O1"].Merge = true;
                workSheet.Cells["A1:O1"].Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.LightGray);
                workSheet.Cells["A1:O1"].Style.Font.Color.SetColor(System.Drawing.Color.Blue);

                //Cabecalho
                workSheet.Cells["A2"].Value = "Preço";
                workSheet.Cells["B2"].Value = "Serial";
                workSheet.Cells["C2"].Value = "Fila";
                workSheet.Cells["D2"].Value = "Centro Custo";
                workSheet.Cells["E2"].Value = "Preço Contratado";
                workSheet.Cells["F2"].Value = "Preço Atual";
                workSheet.Cells["G2"].Value = "Preço medido";
                workSheet.Cells["H2"].Value = "Tipo impressão";
                workSheet.Cells["I2"].Value = "Preço variável medido";
                workSheet.Cells["J2"].Value = "Preço variável cento";
                workSheet.Cells["K2"].Value = "Preço variável cento Fator";
                workSheet.Cells["L2"].Value = "Total mensal Fixo + variavel";
                workSheet.Cells["M2"].Value = "Inicial";
                workSheet.Cells["N2"].Value = "Final";
                workSheet.Cells["O2"].Value = "Produção no periodo";

                // Data rows start at row 3, below the title and header rows.
                int count = 2;

                foreach (FATURAMENTO_APROVACAO fa in lstFaturamento)
                {
                    //loop all data in the list
                    count++;

                    // Unlike ExportarRelAprovacoes, values are written with their own types, so
                    // numbers and prices stay numeric in Excel.
                    workSheet.Cells["A" + count].Value = fa.TipoEquipamento;
                    workSheet.Cells["B" + count].Value = fa.Serial;
                    workSheet.Cells["C" + count].Value = fa.FilaNome;
                    workSheet.Cells["D" + count].Value = fa.CentroCusto;
                    workSheet.Cells["E" + count].Value = fa.PrecoFixo;
                    workSheet.Cells["F" + count].Value = fa.PrecoFixoFinal;
                    workSheet.Cells["G" + count].Value = fa.PrecoFixo;
                    workSheet.Cells["H" + count].Value = fa.TipoImpressao;
                    workSheet.Cells["I" + count].Value = fa.PrecoUniColor;
                    workSheet.Cells["J" + count].Value = fa.PrecoUniMono;
                    workSheet.Cells["K" + count].Value = fa.PrecoTotalMono;
                    workSheet.Cells["L" + count].Value = fa.PrecoTotalColor;
                    workSheet.Cells["M" + count].Value = fa.ContadorInicial;
                    workSheet.Cells["N" + count].Value = fa.ContadorFinal;
                    // The production column shows QtdeMono, which already includes the color pages
                    // added above.
                    workSheet.Cells["O" + count].Value = fa.QtdeMono;
                }

                // set some core property values
                package.Workbook.Properties.Title = "Planilha de Aprovação";
                package.Workbook.Properties.Author = "LORNEVIK";
                package.Workbook.Properties.Subject = "Planilha demonstrativa de faturamento.";
                package.Workbook.Properties.Company = "CyvoTo";
                package.Workbook.Properties.HyperlinkBase = new Uri(@"http://www.cyvoto.net.br");

                // set some custom property values
                package.Workbook.Properties.SetCustomPropertyValue("Checked by", "CyvoTo");
                // save the workbook to the stream
                package.Save();
            }

            return bkResult;
        }

        /// <summary>
        /// Delegates directly to the DAO for the group approval rows of a billing.
        /// </summary>
        public List<BraraDor.FATURAMENTO_APROVACAO> ObterListaAprovacaoAgru (int idFaturamento)
        {
            FaturamentoAprovacaoDAO FaturamentoApr = new FaturamentoAprovacaoDAO();

            return FaturamentoApr.ObterListaAprovacaoAgru(idFaturamento);
        }
    }
}
