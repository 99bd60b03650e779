/*
 * Keeps per-site stock counts of consumables, one ESTOQUE_CLIENTE row per consumable and site, and
 * changes them as toner is used, paper is printed and stock is added. Every read and write goes
 * through a new EstoqueDAO instance; the class itself holds no state. Updates always re-read the
 * row by id, set only the quantity and save it. Toner and paper write-downs use printer,
 * consumable and counter data from other business classes. The report projects when each stock
 * runs out from printer page counters.
 */
using VELDAFEN.Consumivel;
using WELMERA;
using WELMERA.Consumivel;
using BraraDor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VELDAFEN.Consumivel
{
    public class EstoqueBL
    {
        /// <summary>
        /// Creates a row stamped with the current time and returns the id from
        /// EstoqueDAO.inserirEstoque. idUsuario is not stored.
        /// </summary>
        public int inserirEstoque(int idLocal, int idConsumivel, int qtde, int idUsuario)
        {
            ESTOQUE_CLIENTE estoqueNew = new ESTOQUE_CLIENTE();

            estoqueNew.ESTOQUE_CLIENTE_QTDE = qtde;
            estoqueNew.CONSUMIVEL_ID = idConsumivel;
            estoqueNew.LOCAL_ID = idLocal;
            estoqueNew.ESTOQUE_CLIENTE_ULT_ATUALIZACAO = System.DateTime.Now;

            return new EstoqueDAO().inserirEstoque(estoqueNew);
        }

        public List<ESTOQUE_CLIENTE> obterEstoqueLocal(int idLocal)
        {
            return new EstoqueDAO().obterEstoqueLocal(idLocal);
        }

        /// <summary>
        /// Fetches the row by id, overwrites only its quantity and saves it with idUsuario. The new
        /// quantity replaces the old one; callers add or subtract beforehand.
        /// </summary>
        public bool atualizarEstoque(int idEstoque, int qtde, int idUsuario)
        {
            ESTOQUE_CLIENTE estoqueNew = obterEstoqueConsumivel(idEstoque);

            estoqueNew.ESTOQUE_CLIENTE_QTDE = qtde;

            return new EstoqueDAO().atualizarEstoque(estoqueNew, idUsuario);
        }

        public ESTOQUE_CLIENTE obterEstoqueConsumivel(int idEstoque)
        {
            return new EstoqueDAO().obterEstoqueConsumivel(idEstoque);
        }

        public ESTOQUE_CLIENTE obterEstoqueConsumivel(int idConsumivel, int idLocal)
        {
            return new EstoqueDAO().obterEstoqueConsumivel(idConsumivel, idLocal);
        }

        /// <summary>
        /// Looks up a row by site, printer and toner type rather than by consumable id.
        /// </summary>
        public ESTOQUE_CLIENTE obterEstoqueConsumivel(int idLocal, int idImpressora, int idTipoToner)
        {
            return new EstoqueDAO().obterEstoqueConsumivel(idLocal, idImpressora, idTipoToner);
        }

        /// <summary>
        /// Returns the site's stock rows, first creating zero-quantity rows for any consumable of
        /// the site that has none.
        /// </summary>
        public List<ESTOQUE_CLIENTE> obterEstoqueLocalItens(int idLocal, int idUsuario)
        {
            List<CONSUMIVEL> consumivelLocal = new ConsumivelBL().obterListaConsumiveisLocal(idLocal, false);
            List<ESTOQUE_CLIENTE> retorno = new List<ESTOQUE_CLIENTE>();
            List<ESTOQUE_CLIENTE> estoqueLocal = obterEstoqueLocal(idLocal);

            // The count of distinct consumable IDs is compared, and every consumable of the site
            // must have a stock row. If both hold, the stored list is returned as it is.
            int cntConsumivelLocal = consumivelLocal.Select(c => c.CONSUMIVEL_ID).Distinct().Count();
            int cntEstoqueLocal = estoqueLocal.Select(e => e.CONSUMIVEL_ID).Distinct().Count();

            if (cntConsumivelLocal == cntEstoqueLocal && consumivelLocal.All(c => estoqueLocal.Any(e => e.CONSUMIVEL_ID == c.CONSUMIVEL_ID)))
            {
                retorno = estoqueLocal;
            }
            else
            {
                // Each missing consumable is inserted on its own. A failed insert is swallowed so
                // the rest still get their rows.
                foreach (CONSUMIVEL item in consumivelLocal)
                {
                    try
                    {
                        ESTOQUE_CLIENTE estoqueEqp = estoqueLocal.Where(es => es.CONSUMIVEL_ID == item.CONSUMIVEL_ID).FirstOrDefault();

                        if (estoqueEqp == null)
                            this.inserirEstoque(idLocal, item.CONSUMIVEL_ID, 0, idUsuario);
                    }
                    catch
                    { }
                }

                // The list is reloaded so that rows inserted above are included.
                retorno = obterEstoqueLocal(idLocal);
            }

            return retorno;
        }

        /// <summary>
        /// Subtracts pages printed since the last counter from the stock of consumable 118 at the
        /// printer's site. Any exception, such as no earlier counter or no stock row, returns
        /// false.
        /// </summary>
        public bool AtualizaPapelBilhetagem(int idImpressora, int contador, int idTipoContador)
        {
            try
            {
                int EstoquePapel;
                // Reads the most recent counter of this type up to now, whose printer queue gives
                // the site.
                CONTADOR_FISICO contadorAnterior = new Impressora.ContadorBL().obterUltimoContador(idImpressora, System.DateTime.Now, idTipoContador);
                ESTOQUE_CLIENTE estoquePapel = this.obterEstoqueConsumivel(118, contadorAnterior.IMPRESSORA.FILA.LOCAL_ID);
                EstoquePapel = estoquePapel.ESTOQUE_CLIENTE_QTDE;

                if (idTipoContador == 1)
                {
                    // Pages printed is the new counter minus the previous one. Example: stock
                    // 10000, previous 4500, new 5000 gives 10000 - 500 = 9500.
                    EstoquePapel = estoquePapel.ESTOQUE_CLIENTE_QTDE - (contador - contadorAnterior.CONTADOR_FISICO_QUANTIDADE.Value);
                    return atualizarEstoque(estoquePapel.ESTOQUE_CLIENTE_ID, EstoquePapel, 5);
                }

                // Other counter types change nothing and still report success.
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Takes one toner off the site's stock and returns false on any exception.
        /// </summary>
        public bool AbaterEstoqueToner(int idLocal, int idImpressora, int idTipoToner)
        {
            try
            {
                IMPRESSORA impressora = new Impressora.ImpressoraBL().obterImpressora(idImpressora);
                // The consumable is found from the printer's equipment and the toner type.
                CONSUMIVEL consumivel = new ConsumivelBL().obterConsumivel(impressora.INVENTARIO.EQUIPAMENTO_ID, idTipoToner);
                ESTOQUE_CLIENTE estoque = obterEstoqueConsumivel(consumivel.CONSUMIVEL_ID, idLocal);

                if (estoque != null)
                {
                    // Stock may go below zero, as nothing stops at 0.
                    int qtde = estoque.ESTOQUE_CLIENTE_QTDE - 1;
                    atualizarEstoque(estoque.ESTOQUE_CLIENTE_ID, qtde, 1);
                    //Envio de alerta de fim de toner
                    if (estoque.ESTOQUE_CLIENTE_QTDE <= 1)
                    {
                        try
                        {
                            // An alert is sent when the stock row read shows 1 or less. If sending
                            // fails, the error is ignored, so the write-down still returns true.
                            new VELDAFEN.Mail.AlertaBL().EnviarAlerta(13, impressora.FILA.LOCAL.AGRUPAMENTO.PROJETO_ID, idLocal, String.Empty, String.Empty, consumivel.CONSUMIVEL_DESCRICAO);
                        }
                        catch
                        { }
                    }
                    return true;
                }
                else
                {
                    estoque = new ESTOQUE_CLIENTE();
                    estoque.LOCAL_ID = idLocal;
                    estoque.ESTOQUE_CLIENTE_QTDE = -1;
                    estoque.ESTOQUE_CLIENTE_ULT_ATUALIZACAO = System.DateTime.Now;
                    estoque.CONSUMIVEL_ID = consumivel.CONSUMIVEL_ID;

                    // With no row yet, one is inserted at -1, so the used toner is recorded as a
                    // shortfall. Success depends only on a positive returned id.
                    int id = inserirEstoque(idLocal, consumivel.CONSUMIVEL_ID, -1, 1);
                    if (id > 0)
                        return true;

                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Adds qtdeAdicionada to the site's stock of a consumable, creating the row if it is
        /// missing. When Papel is true the amount is multiplied by 5000, so 2 adds 10000.
        /// </summary>
        public bool AdicionarEstoque(int idLocal, int idConsumivel, int qtdeAdicionada, bool Papel, int idUsuario)
        {
            try
            {
                int qtde;
                ESTOQUE_CLIENTE estoque = this.obterEstoqueConsumivel(idConsumivel, idLocal);
                if (estoque != null)
                {
                    if (Papel)
                        qtde = estoque.ESTOQUE_CLIENTE_QTDE + (qtdeAdicionada * 5000);
                    else
                        qtde = estoque.ESTOQUE_CLIENTE_QTDE + qtdeAdicionada;
                    return atualizarEstoque(estoque.ESTOQUE_CLIENTE_ID, qtde, idUsuario);
                }
                else
                {
                    // The new row starts at the amount added, using the same Papel scaling.
                    int id = inserirEstoque(idLocal, idConsumivel, Papel ? qtdeAdicionada * 5000 : qtdeAdicionada, idUsuario);
                    if (id > 0)
                        return true;

                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Builds a report row per stock row of the project, optionally for one consumable. When
        /// counters allow, it adds a date at which the stock is projected to run out. A row that
        /// throws is left out.
        /// </summary>
        public List<REL_ESTOQUE_CLIENTE> RelEstoqueCliente(int idProjeto, int? idConsumivel)
        {
            List<ESTOQUE_CLIENTE> estoqueConsumiveis = new EstoqueDAO().obterEstoqueProjeto(idProjeto, idConsumivel);

            List<REL_ESTOQUE_CLIENTE> retorno = new List<REL_ESTOQUE_CLIENTE>();
            VELDAFEN.Impressora.ContadorBL clsContadorBLL = new Impressora.ContadorBL();

            foreach (ESTOQUE_CLIENTE item in estoqueConsumiveis)
            {
                try
                {
                    REL_ESTOQUE_CLIENTE reg = new REL_ESTOQUE_CLIENTE();
                    reg.CONSUMIVEL_ID = item.CONSUMIVEL_ID;
                    reg.CONSUMIVEL_NOME = item.CONSUMIVEL.CONSUMIVEL_DESCRICAO;
                    reg.LOCAL_ID = item.LOCAL_ID;
                    reg.LOCAL_NOME = item.LOCAL.LOCAL_NOME;
                    reg.QTDE = item.ESTOQUE_CLIENTE_QTDE;
                    reg.DATA_MEDICAO = item.ESTOQUE_CLIENTE_ULT_ATUALIZACAO;
                    int dif = 0;
                    int qtdeDias = 0;
                    int qtdeFilas = 0;
                    // Sums, over the site's queues, the days between each printer's first and
                    // latest counter of type 1 and the pages printed between them.
                    foreach (FILA filaLocal in item.LOCAL.FILAs)
                    {
                        // Queues are counted before their counters are read, so a queue whose read
                        // fails still adds to the divisor.
                        qtdeFilas++;
                        try
                        {
                            CONTADOR_FISICO contadorMenorTotal = clsContadorBLL.obterPrimeiroContador(filaLocal.IMPRESSORA_ID, 1);
                            CONTADOR_FISICO contadorMaiorTotal = clsContadorBLL.obterUltimoContador(filaLocal.IMPRESSORA_ID, System.DateTime.Now, 1);
                            qtdeDias += Convert.ToInt32((contadorMaiorTotal.CONTADOR_FISICO_DATA.Value - contadorMenorTotal.CONTADOR_FISICO_DATA.Value).TotalDays);//soma a quantidade de dias medido
                            dif += contadorMaiorTotal.CONTADOR_FISICO_QUANTIDADE.Value - contadorMenorTotal.CONTADOR_FISICO_QUANTIDADE.Value; //soma a quantidade de impressoes medido
                        }
                        catch
                        { }
                    }

                    if (qtdeDias > 0) 
                    {
                        // Days are averaged per queue but pages stay summed. Example: 30 and 10
                        // days over two queues give 20 days; 4000 pages then give 200 pages a day.
                        qtdeDias = qtdeDias / qtdeFilas;
                        int totalDiaUso = qtdeDias > 0 ? dif / qtdeDias : 0;

                        if (totalDiaUso > 0)
                        {
                            // Days left is stock divided by daily use, so 5000 at 200 a day gives
                            // 25 days after the last stock update. With no measured days or usage,
                            // DATA_PREVISAO is not set.
                            int qtdeDiasAcabarConsumivel = Convert.ToInt32(reg.QTDE / totalDiaUso);

                            reg.DATA_PREVISAO = (item.ESTOQUE_CLIENTE_ULT_ATUALIZACAO).AddDays(qtdeDiasAcabarConsumivel);
                        }
                    }
                    retorno.Add(reg);
                }
                catch
                { }
            }
            return retorno;
        }

    }

}
