/*
 * Holds a call as shown on the web side, together with the location it belongs to and the
 * equipment involved. Everything is set through properties after the empty constructor.
 * LOCAL_NUMERO and CHAMADO_ITERACAO read null when unset, while the bool flags default to false
 * and the ids to 0.
 */
using System;

namespace BraraDor
{
    public class CHAMADO_WEB
    {
        public CHAMADO_WEB() { }

        public string LOCAL_NOME { get; set; }
        public string LOCAL_ENDERECO { get; set; }
        public int? LOCAL_NUMERO { get; set; }
        public string LOCAL_COMPLEMENTO { get; set; }
        public string LOCAL_BAIRRO { get; set; }
        public string LOCAL_CIDADE { get; set; }
        public int LOCAL_ID { get; set; }
        public string LOCAL_RESPONSAVEL { get; set; }
        public string PROJETO { get; set; }
        public string LOCAL_TELEFONE { get; set; }
        public string LOCAL_REFERENCIA { get; set; }
        public string EQUIPAMENTO { get; set; }
        public int EQUIPAMENTO_ID { get; set; }
        public int CHAMADO_ID { get; set; }
        public int? CHAMADO_ITERACAO { get; set; }
        public string CHAMADO_DESCRICAO { get; set; }
        public DateTime CHAMADO_DATA_ABERTURA { get; set; }
        public int STATUS_CHAMADO_ID { get; set; }
        public string STATUS_CHAMADO { get; set; }
        public string SOLICITANTE { get; set; }
        /// <summary>
        /// EQUIPAMENTO_GARANTIA and EQUIPAMENTO_SEM_COMUNICACAO are independent flags; setting one
        /// does not affect the other.
        /// </summary>
        public bool EQUIPAMENTO_GARANTIA { get; set; }
        public bool EQUIPAMENTO_SEM_COMUNICACAO { get; set; }
        public string IMPRESSORA_SERIAL { get; set; }
    }
}
