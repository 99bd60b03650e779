/*
 * Builds a semicolon-separated text export of one billing record: a header row, then one row per
 * printer loaded for the billing and the optional local id. Each row takes location, queue and
 * equipment cells from the printer's navigation properties, and rental cells from the billing's
 * print line items for that printer. Counter cells come from counter type 1 positions in the
 * current and the previous billing of the same project and contract, falling back to the printer's
 * first physical counter. The counter block and the two price blocks are wrapped in try/catch, so
 * missing data in those blocks yields blank cells instead of ending the export.
 */
using WELMERA;
using WELMERA.Faturamento;
using WELMERA.Impressora;
using System.Collections.Generic;
using System.Linq;

namespace VELDAFEN.Faturamento
{
    public partial class FaturamentoBL 
    {
        #region Exportar Faturamento DOC

        /// <summary>
        /// Returns the whole export as one string: a header line ending in ";\n", then one line per
        /// printer ending in "\n".
        /// </summary>
        public string ExportarFaturamentoDOC(string idClienteUp,int idFaturamento, int? idLocal)
        {
            FATURAMENTO faturamento = this.obterFaturamento(idFaturamento);
            int projetoId = faturamento.PROJETO_ID;
            // The billing must have a contract id, since .Value throws when it is null; the
            // previous billing may be null and is checked later.
            FATURAMENTO faturamentoAnterior = this.ObtemFaturamentoAnterior(projetoId, faturamento.CONTRATO_ID.Value, faturamento.FATURAMENTO_ID);

            // Nineteen column names each end with ";", and the closing ";\n" adds one more empty
            // header cell.
            string result = "Agrapamento;";
            result += "Local;";
            result += "Fila;";
            result += "Centro de custo;";
            result += "Equipamento;";
            result += "Serial;";
            result += "Dias;";
            result += "Valor Mensal;";
            result += "Valor Aluguel;";
            result += "Data Inicio;";
            result += "Contador Inicial;";
            result += "Data Fim;";
            result += "Contador Final;";
            result += "Valor unit. A4 Mono;";
            result += "qtde A4 Mono;";
            result += "Valor A4 Mono;";
            result += "Valor unit. A4 Color;";
            result += "qtde A4 Color;";
            result += "Valor A4 Color;";
            result += ";\n";

            FaturamentoDAO faturamentoDAO = new FaturamentoDAO();
            List<FATURAMENTO_IMPRESSAO> impressaoFaturamento = faturamentoDAO.obterFaturamentoImpressao(idFaturamento, idLocal, null);
            List<IMPRESSORA> impressoras = new FaturamentoDAO().obterImpressoraFaturamento(idFaturamento, idLocal, null);
            // Holds the queue id of the last row that received rental cells; it starts at 0.
            int idf = 0;

            foreach (var i in impressoras)
            {
                // Narrows the billing's line items to the current printer; the rental and price
                // cells read only this list.
                List<FATURAMENTO_IMPRESSAO> faturamentoImpressao = impressaoFaturamento.Where(x => x.IMPRESSORA_ID == i.IMPRESSORA_ID).ToList();
                result += i.FILA.LOCAL.AGRUPAMENTO.AGRUPAMENTO_DESCRICAO + ";";
                result += i.FILA.LOCAL.LOCAL_NOME + ";";
                result += i.FILA.FILA_NOME + ";";
                // A queue with no cost center gets an empty cell.
                result += (i.FILA.CENTRO_CUSTO_CLIENTE_ID != null ? i.FILA.CENTRO_CUSTO_CLIENTE.CENTRO_CUSTO_CLIENTE_NOME : "");
                result += ";";
                result += i.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO + ";";
                result += i.INVENTARIO.INVENTARIO_SERIAL + ";";
                // Only the last queue seen is remembered, so the order of the printer list
                // matters: for queues 7, 7, 9, 7 the first, third and fourth rows get rental cells
                // and the second gets the machine-swap text; a printer with no queue always takes
                // the else branch.
                if(idf != i.FILA_ID && i.FILA_ID != null)
                {
                    // This sits outside any try, so a printer with no line items makes
                    // ElementAt(0) throw out of the whole method.
                    result += faturamentoImpressao.ElementAt(0).FATURAMENTO_LOCACAO.FATURAMENTO_LOCACAO_DIAS + ";";
                    result += i.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_LOCACAO.ElementAt(0).TIPO_EQUIPAMENTO_LOCACAO_VALOR_MENSAL + ";";
                    result += faturamentoImpressao.ElementAt(0).FATURAMENTO_LOCACAO.FATURAMENTO_LOCACAO_VALOR + ";";
                    idf = i.FILA_ID.Value;
                }
                else
                {

                    // Fills the three rental columns (days, monthly value, rental value) with one
                    // text cell and two blank ones.
                    result += "Troca de maquina; ; ;";
                }
                FATURAMENTO_COTADOR_FISICO_POSICAO cotadorFinal = faturamento.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == i.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == 1).FirstOrDefault();
                FATURAMENTO_COTADOR_FISICO_POSICAO cotadorInicial = null;
                if (faturamentoAnterior != null)
                    cotadorInicial = faturamentoAnterior.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cp => cp.IMPRESSORA_ID == i.IMPRESSORA_ID && cp.TIPO_CONTADOR_ID == 1).FirstOrDefault();
                // Used only when no initial position exists in the previous billing, for both the
                // start date and the initial quantity.
                CONTADOR_FISICO CONTADOR_FISICOBD = new ContadorDAO().obterPrimeiroContador(i.IMPRESSORA_ID, 1);

                // On an exception in the counter block, whatever it appended is dropped and the
                // catch writes one empty cell per column, so later cells stay aligned.
                int inicioBloco = result.Length;
                try
                {
                    // When the contract id is 56, the billing period dates replace counter dates
                    // in both date columns.
                    if (faturamento.CONTRATO_ID == 56)
                    {
                        result += faturamento.FATURAMENTO_DATA_INICIAL;
                    }
                    else
                    {
                        result += (cotadorInicial == null ? CONTADOR_FISICOBD.CONTADOR_FISICO_DATA : cotadorInicial.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM);
                    }
                    result += ";";
                    result += (cotadorInicial != null ? cotadorInicial.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE : CONTADOR_FISICOBD.CONTADOR_FISICO_QUANTIDADE);
                    result += ";";
                    if (faturamento.CONTRATO_ID == 56)
                    {
                        result += faturamento.FATURAMENTO_DATA_FINAL + ";";
                    }
                    else
                    {
                        // The reading date is kept only if it is earlier than the start of the day
                        // after the final date; with a final date of the 31st at 00:00, a reading
                        // on the 31st at 15:00 is kept, while one on the 1st is replaced by the
                        // final date.
                        if (cotadorFinal.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM != null && cotadorFinal.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM < faturamento.FATURAMENTO_DATA_FINAL.AddDays(1))
                            result += cotadorFinal.FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM + ";";
                        else
                            result += faturamento.FATURAMENTO_DATA_FINAL + ";";
                    }
                    // A missing final position throws here, also for contract 56, and the catch
                    // rewrites the whole block.
                    result += cotadorFinal.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE + ";";
                }
                catch
                {
                    result = result.Substring(0, inicioBloco) + "; ; ; ;";
                }
                try
                {
                    // Mono A4 values are the line item with paper size 1 and print type 1; when
                    // none exists, FirstOrDefault returns null, this first line throws before
                    // appending, and the catch writes three blank cells.
                    result += faturamentoImpressao.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                    result += ";";
                    result += faturamentoImpressao.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE;
                    result += ";";
                    // The total is quantity times unit price, for example 1200 × 0.05 = 60.
                    result += faturamentoImpressao.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * faturamentoImpressao.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                    result += ";";
                }
                catch
                {
                    result += "; ; ;";
                }
                try
                {
                    // The color block repeats the mono logic with print type 3.
                    result += faturamentoImpressao.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                    result += ";";
                    result += faturamentoImpressao.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE;
                    result += ";";
                    result += faturamentoImpressao.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_CONTADOR_QTDE * faturamentoImpressao.Where(fi => fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1 && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault().FATURAMENTO_IMPRESSAO_VALOR_UNITARIO;
                    result += ";";
                }
                catch
                {
                    result += "; ; ; ";
                }
                // Ends the printer's row; the next printer starts a new line.
                result += "\n";
            }
            return result;
        }

        #endregion
    }
}
