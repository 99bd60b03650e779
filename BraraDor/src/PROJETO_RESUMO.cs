/*
 * Summarises one project: the billed value, the counts of toner, paper and maintenance requests,
 * printed pages, equipment and offline totals, and the calls waiting for service or parts. Every
 * numeric measure besides PROJETO_ID is nullable, so a missing figure stays null rather than 0.
 * FATURAMENTO_VALOR_OPCIONAL holds text alongside the decimal FATURAMENTO_VALOR.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

namespace BraraDor
{
    public class PROJETO_RESUMO
    {
        public PROJETO_RESUMO() { }
        public int PROJETO_ID { get; set; }
        public string PROJETO_NOME { get; set; }
        public string FATURAMENTO_VALOR_OPCIONAL { get; set; }
        public decimal? FATURAMENTO_VALOR { get; set; }
        public int? SOLICITACOES_TONER { get; set; }
        public int? SOLICITACOES_PAPEL { get; set; }
        public int? SOLICITACOES_MANUTENCAO { get; set; }
        public long? PAGINAS_IMPRESSAS { get; set; }
        public int? QTDE_EQUIPAMENTO { get; set; }
        public int? QTDE_OFFLINE { get; set; }
        public int? CHAMADOS_AGUARDANDO_ATENDIMENTO { get; set; }
        public int? CHAMADOS_AGUARDANDO_PECA { get; set; }
    }
}
