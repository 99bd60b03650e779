/*
 * Holds one logical billing report row: queue, equipment, print type, paper size, inventory
 * serial, user login, cost centre, pages, date, document, quality and cost, plus an origin IP and
 * machine name. The positional constructor copies its fourteen arguments straight into properties.
 * The parameterless one leaves them all at defaults.
 */
using System;


namespace BraraDor
{
    public class REL_LOGICO
    {
        public REL_LOGICO(string _FILA_NOME, string _EQUIPAMENTO_DESCRICAO, string _TIPO_IMPRESSAO_DESCRICAO, string _TAMANHO_PAPEL_DESCRICAO, string _INVENTARIO_SERIAL, string _USUARIO_BILHEATEGM_LOGIN, string _CENTRO_CUSTO_CLIENTE_NOME, int _BILHETAGEM_LOGICA_PAGINAS_IMPRESSA, DateTime? _BILHETAGEM_LOGICA_DATA, string _BILHETAGEM_LOGICA_DOCUMENTO, string _BILHETAGEM_LOGICA_QUALIDADE, decimal? _BILHETAGEM_LOGICA_CUSTO, string _IP_ORIGEM, string _MACHINE_NAME)
        {
            FILA_NOME = _FILA_NOME;
            EQUIPAMENTO_DESCRICAO = _EQUIPAMENTO_DESCRICAO;
            TIPO_IMPRESSAO_DESCRICAO = _TIPO_IMPRESSAO_DESCRICAO;
            TAMANHO_PAPEL_DESCRICAO = _TAMANHO_PAPEL_DESCRICAO;
            INVENTARIO_SERIAL = _INVENTARIO_SERIAL;
            USUARIO_BILHEATEGM_LOGIN = _USUARIO_BILHEATEGM_LOGIN;
            CENTRO_CUSTO_CLIENTE_NOME = _CENTRO_CUSTO_CLIENTE_NOME;
            BILHETAGEM_LOGICA_PAGINAS_IMPRESSA = _BILHETAGEM_LOGICA_PAGINAS_IMPRESSA;
            BILHETAGEM_LOGICA_DATA = _BILHETAGEM_LOGICA_DATA;
            BILHETAGEM_LOGICA_DOCUMENTO = _BILHETAGEM_LOGICA_DOCUMENTO;
            BILHETAGEM_LOGICA_QUALIDADE = _BILHETAGEM_LOGICA_QUALIDADE;
            BILHETAGEM_LOGICA_CUSTO = _BILHETAGEM_LOGICA_CUSTO;
            // _IP_ORIGEM and _MACHINE_NAME are stored in the BILHETAGEM_LOGICA_ prefixed
            // properties, not in IP_IMPRESSORA or NOME_MAQUINA. Neither constructor sets those
            // two.
            BILHETAGEM_LOGICA_IP_ORIGEM = _IP_ORIGEM;
            BILHETAGEM_LOGICA_MACHINE_NAME = _MACHINE_NAME;
        }

        public REL_LOGICO()
        {
        }

        public string FILA_NOME { get; set; }
        /// <summary>
        /// The positional constructor does not set IMPRESSORA_ID, IP_IMPRESSORA, NOME_MAQUINA or
        /// APLICATIVO. They stay 0 or null until assigned.
        /// </summary>
        public int IMPRESSORA_ID { get; set; }
        public string EQUIPAMENTO_DESCRICAO { get; set; }
        public string TIPO_IMPRESSAO_DESCRICAO { get; set; }
        public string TAMANHO_PAPEL_DESCRICAO { get; set; }
        public string INVENTARIO_SERIAL { get; set; }
        public string IP_IMPRESSORA { get; set; }
        public string NOME_MAQUINA { get; set; }
        public string USUARIO_BILHEATEGM_LOGIN { get; set; }
        public string CENTRO_CUSTO_CLIENTE_NOME { get; set; }
        public int BILHETAGEM_LOGICA_PAGINAS_IMPRESSA { get; set; }
        public DateTime? BILHETAGEM_LOGICA_DATA { get; set; }
        public string BILHETAGEM_LOGICA_DOCUMENTO { get; set; }
        public string BILHETAGEM_LOGICA_QUALIDADE { get; set; }
        /// <summary>
        /// The cost stays nullable through the constructor, so a row with no cost keeps null and
        /// stays distinct from a cost of zero.
        /// </summary>
        public decimal? BILHETAGEM_LOGICA_CUSTO { get; set; }
        public string BILHETAGEM_LOGICA_IP_ORIGEM { get; set; }
        public string BILHETAGEM_LOGICA_MACHINE_NAME { get; set; }
        public string APLICATIVO { get; set; }
    }
}
