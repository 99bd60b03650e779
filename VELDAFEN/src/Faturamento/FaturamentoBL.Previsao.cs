/*
 * Builds billing forecasts for print contracts and exposes thin wrappers over the billing
 * data-access classes. PrevisaoFaturamento loads two page-count lists for one contract from
 * FaturamentoDAO, one with type argument 1 and one with 3. It pairs them by printer, prices each
 * row and sums the results into its out parameters. PrevisaoGeral calls it once per active
 * contract visible to a user and keeps only those totals. The remaining methods pass their
 * arguments to a DAO, apart from TruncateDecimal, which cuts a decimal's string form after a given
 * number of fractional digits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraraDor;

namespace VELDAFEN.Faturamento
{
    public partial class FaturamentoBL
    {
        /// <summary>
        /// Returns one priced row per lstMono entry for the contract, or null when lstMono is null.
        /// The out parameters carry the mono-only, mono-plus-color and color totals.
        /// </summary>
        public List<RELATORIO_FATURAMENTO> PrevisaoFaturamento(
            int idContrato, out long qtdeMono, out long qtdeMonoColor,
            out long qtdeColor, out decimal? valorMono,
            out decimal? valorMonoColor, out decimal? valorColor,
            out decimal? valorPI)
        {
            WELMERA.Faturamento.FaturamentoDAO d = new WELMERA.Faturamento.FaturamentoDAO();
            WELMERA.CONTRATO c = new Contrato.ContratoBL().obterContrato(idContrato);
            // The open forecast billing record, if any, limits both DAO queries to that billing.
            WELMERA.FATURAMENTO f = d.ObtemFaturamentoPrevisao(idContrato);
            List<RELATORIO_FATURAMENTO> lstMono;
            List<RELATORIO_FATURAMENTO> lstColor;
            // Every out value is zeroed before any branch, so callers see zeros rather than
            // unassigned values when the method returns null.
            qtdeColor = 0;
            qtdeMono = 0;
            qtdeMonoColor = 0;
            valorColor = 0;
            valorMono = 0;
            valorMonoColor = 0;
            valorPI = 0;
            if (f != null)
            {
                lstMono = d.PrevisaoFaturamento(c.CONTRATO_ID, f.FATURAMENTO_ID, c.PROJETO_ID, 1);
                lstColor = d.PrevisaoFaturamento(c.CONTRATO_ID, f.FATURAMENTO_ID, c.PROJETO_ID, 3);                            
            }
            else
            {
                // With no forecast billing record, a null billing id is passed for both queries.
                lstMono = d.PrevisaoFaturamento(c.CONTRATO_ID, default(int?), c.PROJETO_ID, 1);
                lstColor = d.PrevisaoFaturamento(c.CONTRATO_ID, default(int?), c.PROJETO_ID, 3);
            }
            
            if (lstMono != null)
            {
                // A left join keeps every lstMono row; printers absent from lstColor get zero
                // color counters, price and pages. A printer with several matching lstColor rows
                // yields one row per match. The mono page count subtracts color pages, so mono
                // paginas 1000 and color paginas 300 at unit prices 0.05 and 0.30 give QtdeMono
                // 700, valorMIMono 35, valorMIColor 90 and valorTotal 125.
                var lst = (from mon in lstMono
                           join col in lstColor
                           on mon.idImpressora equals col.idImpressora into ffa
                           from t in ffa.DefaultIfEmpty()
                           select new RELATORIO_FATURAMENTO
                           {
                               Contrato = mon.Contrato,
                               Agrupamento = mon.Agrupamento,
                               ContadorFinal = mon.ContadorFinal,
                               ContadorInicial = mon.ContadorInicial,
                               Equipamento = mon.Equipamento,
                               Fila = mon.Fila,
                               idFila = mon.idFila,
                               idImpressora = mon.idImpressora,
                               valorMI = mon.valorMI,
                               TipoEquipamento = mon.TipoEquipamento,
                               valorFila = mon.valorFila,
                               Serial = mon.Serial,
                               IP = mon.IP,
                               Local = mon.Local,
                               ContadorColorFinal = (t == null ? 0 : t.ContadorFinal),
                               ContadorColorInicial = (t == null ? 0 : t.ContadorInicial),
                               valorUnitario = mon.valorUnitario,
                               valorUnitarioColor = (t == null ? 0m : t.valorUnitario),
                               QtdeMono = (t == null ? mon.paginas : mon.paginas - t.paginas),
                               QtdeColor = (t == null ? 0 : t.paginas),
                               valorMIMono = (t == null ? mon.valorUnitario * mon.paginas :
                               mon.valorUnitario * (mon.paginas - t.paginas)),
                               valorMIColor = (t == null ? 0m : t.paginas * t.valorUnitario),
                               valorTotal = (t == null ? mon.valorUnitario * mon.paginas :
                               mon.valorUnitario * (mon.paginas - t.paginas)) + (t == null ? 0m :
                               t.paginas * t.valorUnitario)
                           }).Distinct().OrderBy(p => p.QtdeMono).ToList();

                // Rows with no color pages count as mono-only printers. Rows with a positive color
                // count feed the mono-color and color totals instead.
                qtdeMono = lst.Where(m => m.QtdeColor == 0).Sum(p => p.QtdeMono);
                qtdeMonoColor = lst.Where(m => m.QtdeColor > 0).Sum(p => p.QtdeMono);
                
                qtdeColor = lst.Where(m => m.QtdeColor > 0).Sum(p => p.QtdeColor);

                valorMono = lst.Where(m => m.QtdeColor == 0).Sum(p => p.valorMIMono);
                valorMonoColor = lst.Where(m => m.QtdeColor > 0).Sum(p => p.valorMIMono);
                valorColor = lst.Where(m => m.QtdeColor > 0).Sum(p => p.valorMIColor);
                // The queue value is summed over every row, whatever its color count.
                valorPI = lst.Select(m => m).Sum(p => p.valorFila);

                return lst;
            }
            else return null;
        }

        /// <summary>
        /// Método que obtem a previsão geral de todos os contratos visíveis pelo usuário
        /// </summary>
        /// <param name="idUsuario">ID de Usuário que está solicitando o relatório</param>
        /// <returns>Lista de projetos com a previsão de faturamento</returns>
        public List<RELATORIO_PREVISAO> PrevisaoGeral(int idUsuario)
        {
            // Any exception while building the list discards the rows built so far and returns
            // null.
            try
            {
                List<RELATORIO_PREVISAO> listaRetorno = new List<RELATORIO_PREVISAO>();
                // A null first argument with the user id loads the contracts that user can see.
                List<WELMERA.CONTRATO> lstContrato = new Contrato.ContratoBL().obterContratos(default(int?), idUsuario);
                
                //percorre os contratos
                foreach (WELMERA.CONTRATO c in lstContrato)
                {
                    //apenas verifica se o contrato e o projeto estão ativos
                    if (c.CONTRATO_ATIVO && c.PROJETO.PROJETO_ATIVO)
                    {
                        // If PrevisaoFaturamento returns null, these stay zero and the contract
                        // still appears in the report with zero totals.
                        long qtdeMono = 0;
                        long qtdeMonoColor = 0;
                        long qtdeColor = 0;
                        decimal? valorMono = 0,
                        valorMonoColor = 0,
                        valorColor = 0,
                        valorPI = 0;
                        //obtem a previsão de cada contrato
                        List<RELATORIO_FATURAMENTO> lstFaturamentoAtual = PrevisaoFaturamento(c.CONTRATO_ID, out qtdeMono, out qtdeMonoColor, out qtdeColor,
                           out valorMono, out valorMonoColor, out valorColor, out valorPI);

                        RELATORIO_PREVISAO reg = new RELATORIO_PREVISAO();
                        reg.PROJETO = c.PROJETO.PROJETO_NOME;
                        reg.CONTRATO_NUMERO = c.CONTRATO_NUMERO;
                        reg.FATURAMENTO_VALOR_MONO = valorMono;
                        reg.FATURAMENTO_VALOR_MONO_COLOR = valorMonoColor;
                        reg.FATURAMENTO_VALOR_COLOR = valorColor;
                        reg.FATURAMENTO_VALOR_PI = valorPI;
                        reg.QTDE_MONO = qtdeMono;
                        reg.QTDE_MONO_COLOR = qtdeMonoColor;
                        reg.QTDE_COLOR = qtdeColor;

                        listaRetorno.Add(reg);
                    }
                }
                return listaRetorno;
            }
            catch 
            {
                return null;
            }
        }

        /// <summary>
        /// Passes the printer id to the DAO and returns its last closed print billing position.
        /// </summary>
        public WELMERA.FATURAMENTO_COTADOR_FISICO_POSICAO obterUltimoFaturamentoImpressaoFechado(int idImpressora)
        {
            WELMERA.Faturamento.FaturamentoDAO obj = new WELMERA.Faturamento.FaturamentoDAO();
            return obj.obterUltimoFaturamentoImpressaoFechado(idImpressora);
        }

        public List<WELMERA.FATURAMENTO_IMPRESSAO> obterFaturamentoImpressao(int idFaturamento)
        {
            WELMERA.Faturamento.FaturamentoDAO obj = new WELMERA.Faturamento.FaturamentoDAO();
            // The overload without a user passes null for both optional DAO filters.
            return obj.obterFaturamentoImpressao(idFaturamento, default(int?), default(int?));
        }

        public List<WELMERA.FATURAMENTO_IMPRESSAO> obterFaturamentoImpressao(int idFaturamento, int idUsuario)
        {
            WELMERA.Faturamento.FaturamentoDAO obj = new WELMERA.Faturamento.FaturamentoDAO();
            // The same lookup, with the user id as the third DAO filter.
            return obj.obterFaturamentoImpressao(idFaturamento, default(int?), idUsuario);
        }

        /// <summary>
        /// Método para obter as impressões faturadas pela área interna
        /// </summary>
        /// <returns>Lista de impressões faturadas</returns>
        public List<REL_FATURAMENTO_INTERNO> obterFaturamentoImpressaoInterno()
        {
            // A failure at any point returns null instead of a partial list.
            try
            {
                List<REL_FATURAMENTO_INTERNO> lista = new List<REL_FATURAMENTO_INTERNO>();
                WELMERA.Faturamento.FaturamentoDAO dao = new WELMERA.Faturamento.FaturamentoDAO();
                List<WELMERA.FATURAMENTO> lstfaturamentos = dao.obterListaFaturamentoUltimoMes();
                // The rows of each billing returned by obterListaFaturamentoUltimoMes are appended
                // in the order the DAO lists those billings.
                foreach (WELMERA.FATURAMENTO fat in lstfaturamentos)
                {
                    lista.AddRange(dao.obterFaturamentoImpressaoInterno(fat.FATURAMENTO_ID));
                }

                return lista;
            }
            catch
            {
                return null;
            }
        }

        public List<WELMERA.FATURAMENTO_LOCACAO> ObtemListaFatLocacao(int idFaturamento)
        {
            // Lists rental billing rows for the billing id, with a null second filter.
            return new WELMERA.Faturamento.FaturamentoLocacaoDAO().ObtemListaFatLocacao(idFaturamento, default(int?));
        }

        /// <summary>
        /// Método para obter o TruncateDecimal
        /// </summary>
        /// <param name="value">Value numero decimal</param>
        /// <param name="precision">Precision,quantidade de numeros apos a virgula que deseja que o valo retorne</param>
        /// <returns></returns>
        public decimal TruncateDecimal(decimal value, int precision)
        {
            // Cuts rather than rounds. With value 12.3456 and precision 2, the string "12.3456" is
            // copied up to "12.34" and parsed back. Any parse or conversion error returns the
            // input unchanged.
            try
            {
            // Both ToString and Convert.ToDecimal use the current culture, so the separator
            // written here is the one parsed back.
            string temp = value.ToString();
            
            char[] r = temp.ToCharArray();
            string resultado=string.Empty;
            bool parar = false;
            int k=0;
            for (int x=0;x<temp.Length;x++)
            {
                // Counting starts only after the separator has been copied, so k counts fractional
                // digits already seen.
                if (parar)
                {
                    k++;
                    // The first digit beyond the requested precision ends the copy before that
                    // digit is appended.
                    if (k > precision)
                        return Convert.ToDecimal(resultado);
                }
                if(r[x]== 46 ||r[x]== 44)// , . caracter do valor numerico
                    parar=true;
                resultado += r[x].ToString();
            }
            // Values with no separator, or with no more fractional digits than precision, are
            // returned as they are.
            return value;
            }
            catch
            {
                return value;
            }
        }

        /// <summary>
        /// Passes the project and contract ids to the DAO and returns its list of billings awaiting
        /// director approval.
        /// </summary>
        public List<WELMERA.FATURAMENTO> obterFaturamentoAprovarDir(int idProjeto, int idContrato)
        {
            return new WELMERA.Faturamento.FaturamentoDAO().obterFaturamentoAprovarDir(idProjeto, idContrato);
        }

        public bool InserirLogFaturamento(WELMERA.LOG_FATURAMENTO obj)
        {
            // Returns the DAO's success flag for inserting the billing log entry.
            return new WELMERA.Faturamento.FaturamentoDAO().inserirLogFaturamento(obj);
        }
    }
}
