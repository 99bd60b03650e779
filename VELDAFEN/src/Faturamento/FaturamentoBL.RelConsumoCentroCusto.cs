/*
 * Builds a per-cost-center consumption report for one billing. It loads that billing's print
 * records, finds a second billing by the first record's start date and merges its print records
 * into the same list. It then walks the cost centers billed under the given id, producing one row
 * per run of equal names. Each row carries a total counter quantity, print value (quantity times
 * unit price) and rental value split into five equipment-type groups, and a grouping description.
 * Every filter reaches the cost center and equipment type through the rental's queue.
 */
using WELMERA;
using WELMERA.Faturamento;
using BraraDor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VELDAFEN.Faturamento
{
    public partial class FaturamentoBL
    {
        /// <summary>
        /// Returns one row per cost center, in the order the cost centers are returned, with every
        /// sum taken over the merged record list built below.
        /// </summary>
        public List<REL_CONSUMO_CENTROCUSTO> obterRelConsumoCentroCusto(Int32 idFaturamento){
            
            // com esses 2 todos os dados iniciais são obtidos
            List<FATURAMENTO_IMPRESSAO> faturamentoImpressoes = obterFaturamentoImpressao(idFaturamento);
            // Needs at least one record from the first call, since ElementAt(0) throws on an empty
            // list; the second billing is fetched by that record's start date and the constant 2.
            FATURAMENTO faturamento = new FaturamentoDAO().obterFaturamento(faturamentoImpressoes.ElementAt(0).FATURAMENTO.FATURAMENTO_DATA_INICIAL, 2);

            // The added records go after the requested billing's own, so ElementAt(0) below still
            // reads the requested billing, while every later sum covers both billings.
            faturamentoImpressoes.AddRange(faturamento.FATURAMENTO_IMPRESSAO);

            List<REL_CONSUMO_CENTROCUSTO> r = new List<REL_CONSUMO_CENTROCUSTO>();
            List<CENTRO_CUSTO_CLIENTE> ccs = new FaturamentoLocacaoDAO().ObtemCCfaturado(idFaturamento);

            // Distinct drops rentals that compare equal, so a rental referenced by several print
            // records adds its rental value only once in the rental sums.
            List<FATURAMENTO_LOCACAO> locacoes = faturamentoImpressoes.Select(fl => fl.FATURAMENTO_LOCACAO).Distinct().ToList();
            // Holds the last name that produced a row, so consecutive cost centers with the same
            // name collapse into one.
            string cc_anterior = "";
            // Dates use the current culture's short format, e.g. "01/03/2020 - 31/03/2020".
            string periodo = faturamentoImpressoes.ElementAt(0).FATURAMENTO.FATURAMENTO_DATA_INICIAL.ToShortDateString() + " - " + faturamentoImpressoes.ElementAt(0).FATURAMENTO.FATURAMENTO_DATA_FINAL.ToShortDateString();
            foreach (CENTRO_CUSTO_CLIENTE cc in ccs)
            {
                REL_CONSUMO_CENTROCUSTO rel = new REL_CONSUMO_CENTROCUSTO();
                rel.CENTRO_CUSTO_CLIENTE_ID = cc.CENTRO_CUSTO_CLIENTE_ID;
                rel.CENTRO_CUSTO_CLIENTE_NOME = cc.CENTRO_CUSTO_CLIENTE_NOME;
                rel.PERIODO = periodo;

                // Compares names, not ids, and only against the previous cost center: names A, A,
                // B give two rows, while A, B, A give three; a merged row keeps the first one's
                // id.
                if (rel.CENTRO_CUSTO_CLIENTE_NOME != cc_anterior)
                {
                    cc_anterior = rel.CENTRO_CUSTO_CLIENTE_NOME;
                    // Sums counter quantities over every equipment type, including types in none
                    // of the five groups below (for example 1 or 17); two records of 100 and 50
                    // give 150. This line sits outside any try.
                    rel.QTDE_IMPRESSORA = Convert.ToInt32(faturamentoImpressoes.Where(fi => fi.FATURAMENTO_LOCACAO.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID).Select(fi => fi.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE).Sum());
                    // Each sum is fully evaluated before it is assigned, so an exception leaves
                    // that field at its prior value and moves on to the next group; a failure in
                    // the rental sum keeps the print sum already set.
                    try
                    {
                        // The condition reduces to type 5, 6 or 12; a record of 1000 copies at
                        // 0.05 adds 50.
                        rel.VALOR_IMPRESSAO_1 = faturamentoImpressoes.Where(fi => fi.FATURAMENTO_LOCACAO.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID
                                                                        && (!(fi.FATURAMENTO_LOCACAO.FILA.TIPO_EQUIPAMENTO_ID != 12 && fi.FATURAMENTO_LOCACAO.FILA.TIPO_EQUIPAMENTO_ID != 5)
                                                                        || (fi.FATURAMENTO_LOCACAO.FILA.TIPO_EQUIPAMENTO_ID == 6))).Select(fi => fi.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * fi.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO).Sum();
                        // Same type filter as the print sum, over the distinct rentals.
                        rel.VALOR_LOCACAO_1 = locacoes.Where(fi => fi.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID
                                                                       && (!(fi.FILA.TIPO_EQUIPAMENTO_ID != 12 && fi.FILA.TIPO_EQUIPAMENTO_ID != 5)
                                                                       || (fi.FILA.TIPO_EQUIPAMENTO_ID == 6))).Select(fi => (decimal)(fi.FATURAMENTO_LOCACAO_VALOR)).Sum();
                    }
                    catch (Exception ex)
                    {
                        string mensagem = ex.Message;
                    }

                    try
                    {
                        // Group 2 reduces to types 3, 4, 13 or 16, for both print and rental sums.
                        rel.VALOR_IMPRESSAO_2 = faturamentoImpressoes.Where(fi => fi.FATURAMENTO_LOCACAO.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID
                                                                        && (!(fi.FATURAMENTO_LOCACAO.FILA.TIPO_EQUIPAMENTO_ID != 13 && fi.FATURAMENTO_LOCACAO.FILA.TIPO_EQUIPAMENTO_ID != 3 && fi.FATURAMENTO_LOCACAO.FILA.TIPO_EQUIPAMENTO_ID != 4)
                                                                        || (fi.FATURAMENTO_LOCACAO.FILA.TIPO_EQUIPAMENTO_ID == 16))).Select(fi => fi.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * fi.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO).Sum();
                        rel.VALOR_LOCACAO_2 = locacoes.Where(fi => fi.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID
                                                                       && (!(fi.FILA.TIPO_EQUIPAMENTO_ID != 13 && fi.FILA.TIPO_EQUIPAMENTO_ID != 3 && fi.FILA.TIPO_EQUIPAMENTO_ID != 4)
                                                                       || (fi.FILA.TIPO_EQUIPAMENTO_ID == 16))).Select(fi => (decimal)(fi.FATURAMENTO_LOCACAO_VALOR)).Sum();
                    }
                    catch (Exception ex)
                    {
                        string mensagem = ex.Message;
                    }
                    try
                    {
                        // Group 3 reduces to types 2, 7, 14 or 18.
                        rel.VALOR_IMPRESSAO_3 = faturamentoImpressoes.Where(fi => fi.FATURAMENTO_LOCACAO.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID
                                                                        && (!(fi.FATURAMENTO_LOCACAO.FILA.TIPO_EQUIPAMENTO_ID != 14 && fi.FATURAMENTO_LOCACAO.FILA.TIPO_EQUIPAMENTO_ID != 2 && fi.FATURAMENTO_LOCACAO.FILA.TIPO_EQUIPAMENTO_ID != 7)
                                                                        || (fi.FATURAMENTO_LOCACAO.FILA.TIPO_EQUIPAMENTO_ID == 18))).Select(fi => fi.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * fi.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO).Sum();
                        rel.VALOR_LOCACAO_3 = locacoes.Where(fi => fi.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID
                                                                       && (!(fi.FILA.TIPO_EQUIPAMENTO_ID != 14 && fi.FILA.TIPO_EQUIPAMENTO_ID != 2 && fi.FILA.TIPO_EQUIPAMENTO_ID != 7)
                                                                       || (fi.FILA.TIPO_EQUIPAMENTO_ID == 18))).Select(fi => (decimal)(fi.FATURAMENTO_LOCACAO_VALOR)).Sum();
                    }
                    catch (Exception ex)
                    {
                        string mensagem = ex.Message;
                    }
                    try
                    {
                        // Group 4 is type 15 alone.
                        rel.VALOR_IMPRESSAO_4 = faturamentoImpressoes.Where(fi => fi.FATURAMENTO_LOCACAO.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID
                                                                        && fi.FATURAMENTO_LOCACAO.FILA.TIPO_EQUIPAMENTO_ID == 15).Select(fi => fi.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * fi.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO).Sum();
                        rel.VALOR_LOCACAO_4 = locacoes.Where(fi => fi.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID
                                                                        && fi.FILA.TIPO_EQUIPAMENTO_ID == 15).Select(fi => (decimal)(fi.FATURAMENTO_LOCACAO_VALOR)).Sum();
                    }
                    catch (Exception ex)
                    {
                        string mensagem = ex.Message;
                    }

                    try
                    {
                        // Group 5 reduces to types 8, 9, 10, 11 or 19.
                        rel.VALOR_IMPRESSAO_5 = faturamentoImpressoes.Where(fi => fi.FATURAMENTO_LOCACAO.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID
                                                                        && (!(fi.FATURAMENTO_LOCACAO.FILA.TIPO_EQUIPAMENTO_ID != 19 && fi.FATURAMENTO_LOCACAO.FILA.TIPO_EQUIPAMENTO_ID != 8 
                                                                        && fi.FATURAMENTO_LOCACAO.FILA.TIPO_EQUIPAMENTO_ID != 9 && fi.FATURAMENTO_LOCACAO.FILA.TIPO_EQUIPAMENTO_ID != 10)
                                                                        || (fi.FATURAMENTO_LOCACAO.FILA.TIPO_EQUIPAMENTO_ID == 11))).Select(fi => fi.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * fi.FATURAMENTO_IMPRESSAO_VALOR_UNITARIO).Sum();
                        rel.VALOR_LOCACAO_5 = locacoes.Where(fi => fi.FILA.CENTRO_CUSTO_CLIENTE_ID == cc.CENTRO_CUSTO_CLIENTE_ID
                                                                       && (!(fi.FILA.TIPO_EQUIPAMENTO_ID != 19 && fi.FILA.TIPO_EQUIPAMENTO_ID != 8
                                                                        && fi.FILA.TIPO_EQUIPAMENTO_ID != 9 && fi.FILA.TIPO_EQUIPAMENTO_ID != 10)
                                                                       || (fi.FILA.TIPO_EQUIPAMENTO_ID == 11))).Select(fi => (decimal)(fi.FATURAMENTO_LOCACAO_VALOR)).Sum();
                    }
                    catch (Exception ex)
                    {
                        string mensagem = ex.Message;
                    }

                    try
                    {
                        // cc_anterior equals this row's name here. A cost center with no queues
                        // makes ElementAt(0) throw, and the empty catch leaves the description
                        // unset.
                        if (cc_anterior != "Sem centro de custo")
                            rel.AGRUPAMENTO_DESCRICAO = cc.FILAs.Select(f => f).ElementAt(0).LOCAL.AGRUPAMENTO.AGRUPAMENTO_DESCRICAO;
                        else rel.AGRUPAMENTO_DESCRICAO = "";
                    }
                    catch
                    {
                    }
                    // Rows are added only inside the name check, so a repeated name adds nothing.
                    r.Add(rel);
                } 
            }

            // Distinct removes rows that compare equal under the report type's equality, keeping
            // the first of each in order.
            List<REL_CONSUMO_CENTROCUSTO> list = r.Distinct().ToList();
            return list;
        }
    }
}
