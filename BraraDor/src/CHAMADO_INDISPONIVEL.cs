/*
 * Describes a call for unavailability reporting, built either through the long positional
 * constructor or empty and then filled by property. The constructor copies its arguments into
 * same-named properties. TIPO_EQUIPAMENTO and TEMPO_INDISPONIVEL are never filled by it and stay
 * null and 0 until assigned.
 */
namespace BraraDor
{
    using System;

    public class CHAMADO_INDISPONIVEL
    {
        /// <summary>
        /// Argument order matters here because several neighbouring parameters share a type:
        /// LOCAL_NOME, FILA_NOME and PROBLEMA are strings, and CHAMADO_ID and CIDADE_ID are ints.
        /// Swapping two of them still compiles and silently stores the wrong values.
        /// </summary>
        public CHAMADO_INDISPONIVEL(int _CHAMADO_ID, int _CIDADE_ID, string _LOCAL_NOME, string _FILA_NOME, 
            DateTime _DATA_ABERTURA, string _PROBLEMA, Nullable<System.DateTime> _DATA_SOLUCAO, string _SOLUCAO, 
            string _INDISPONIBILIDADE, bool _EQUIPAMENTO_PARADO, int _PORCENTAGEM, string _TOTAL_HORAS, 
            int _SLA_ID, string _TIPO_CHAMADO, Nullable<System.DateTime> _DATA_1_ATENDIMENTO)
        {
            this.CHAMADO_ID = _CHAMADO_ID;
            this.CIDADE_ID = _CIDADE_ID;
            this.DATA_ABERTURA = _DATA_ABERTURA;
            this.DATA_SOLUCAO = _DATA_SOLUCAO;
            this.FILA_NOME = _FILA_NOME;
            this.INDISPONIBILIDADE = _INDISPONIBILIDADE;
            this.LOCAL_NOME = _LOCAL_NOME;
            this.PORCENTAGEM = _PORCENTAGEM;
            this.PROBLEMA = _PROBLEMA;
            // _TOTAL_HORAS is the one parameter whose name differs from its target; it lands in
            // TOTAL_HORAS_UTEIS.
            this.TOTAL_HORAS_UTEIS = _TOTAL_HORAS;
            this.SLA_ID = _SLA_ID;
            this.TIPO_CHAMADO = _TIPO_CHAMADO;
            this.DATA_1_ATENDIMENTO = _DATA_1_ATENDIMENTO;
        }

        public CHAMADO_INDISPONIVEL()
        {
        }

        public int CHAMADO_ID { get; set; }
        public int CIDADE_ID { get; set; }
        public int SLA_ID { get; set; }
        public string LOCAL_NOME { get; set; }
        public string FILA_NOME { get; set; }
        public string TIPO_EQUIPAMENTO { get; set; }
        public string TIPO_CHAMADO { get; set; }
        public DateTime DATA_ABERTURA { get; set; }
        public string PROBLEMA { get; set; }
        public DateTime? DATA_1_ATENDIMENTO { get; set; }
        public DateTime? DATA_SOLUCAO { get; set; }
        public string TOTAL_HORAS_UTEIS { get; set; }
        public string INDISPONIBILIDADE { get; set; }
        public decimal TEMPO_INDISPONIVEL { get; set; }
        public int PORCENTAGEM { get; set; }
        public string EQUIPAMENTO_PARADO { get; set; }
    }
}
