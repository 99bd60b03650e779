/*
 * Holds one row of a printing ranking: a description with its colour, mono and total page counts
 * and an optional cost. Location, cost centre, period, queue, serial and address can also be set
 * on the row.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;


namespace BraraDor
{
    public class RANKING_IMPRESSAO
    {
        /// <summary>
        /// Sets only the description, page counts and cost; the other string fields stay null.
        /// PAG_TOTAL is stored as given and not computed from the other two counts, so a caller
        /// passing 10 colour and 20 mono pages must pass 30 itself.
        /// </summary>
        public RANKING_IMPRESSAO(string descricao, int pagColoridas, int pagMono, int TotalPaginas, decimal? Custo)
        {
            DESCRICAO = descricao;
            PAG_COLORIDAS = pagColoridas;
            PAG_MONO = pagMono;
            PAG_TOTAL = TotalPaginas;
            CUSTO = Custo;
        }
        public RANKING_IMPRESSAO() { }
        public string LOCAL { get; set; }
        public String CENTRO_CUSTO { get; set; }
        public string PERIODO { get; set; }
        public string DESCRICAO { get; set; }
        public string FILA_NOME { get; set; }
        public string SERIAL { get; set; }
        public string IP { get; set; }
        public int PAG_COLORIDAS { get; set; }
        public int PAG_MONO { get; set; }
        public int PAG_TOTAL { get; set; }
        public decimal? CUSTO { get; set; }
    }
}
