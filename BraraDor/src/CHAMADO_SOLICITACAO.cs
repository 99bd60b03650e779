/*
 * Represents a supply request tied to a call, combining the call, the requested consumable and a
 * delivery address. The thirteen-argument constructor fills the request and call fields. The
 * address group, ENDERECO through RESPONSAVEL, can only be set through its setters, so callers
 * that build from the constructor must assign it separately.
 */
namespace BraraDor
{
    using System;
    
    public class CHAMADO_SOLICITACAO
    {
        /// <summary>
        /// Parameter order differs from both assignment order and property order, and most
        /// parameters are strings. For example, _LOCAL is the third argument but is assigned last,
        /// so match call sites by position with care.
        /// </summary>
        public CHAMADO_SOLICITACAO(string _PROJETO, int _CHAMADO_ID, string _LOCAL, string _CONSUMIVEL_DESCRICAO, string _ERP, 
            int _SOLICITACAO_ID, DateTime _DT_SOLICITACAO, string _TECNICO, string _PART_NUMBER, string _STATUS_CHAMADO, 
            string _STATUS_SOLICITACAO, string _EQUIPAMENTO_DESCRICAO, string _SERIAL_CHAMADO) 
        {
            this.PROJETO = _PROJETO;
            this.CHAMADO_ID = _CHAMADO_ID;
            this.CONSUMIVEL_DESCRICAO = _CONSUMIVEL_DESCRICAO;
            this.ERP = _ERP;
            this.SOLICITACAO_ID = _SOLICITACAO_ID;
            this.DT_SOLICITACAO = _DT_SOLICITACAO;
            this.TECNICO = _TECNICO;
            this.PART_NUMBER = _PART_NUMBER;
            this.STATUS_CHAMADO = _STATUS_CHAMADO;
            this.STATUS_SOLICITACAO = _STATUS_SOLICITACAO;
            this.EQUIPAMENTO_DESCRICAO = _EQUIPAMENTO_DESCRICAO;
            this.SERIAL_CHAMADO = _SERIAL_CHAMADO;
            this.LOCAL = _LOCAL;
        }
        public CHAMADO_SOLICITACAO() { }

        public string PROJETO { get; set; }
        public int CHAMADO_ID { get; set; }
        public string EQUIPAMENTO_DESCRICAO { get; set; }
        public string CONSUMIVEL_DESCRICAO { get; set; }
        public string ERP { get; set; }
        public int SOLICITACAO_ID { get; set; }
        public DateTime DT_SOLICITACAO { get; set; }
        public string LOCAL { get; set; }
        public string TECNICO { get; set; }
        public string PART_NUMBER { get; set; }
        public string STATUS_CHAMADO { get; set; }
        public string STATUS_SOLICITACAO { get; set; }
        public string SERIAL_CHAMADO { get; set; }
        public string ENDERECO { get; set; }
        /// <summary>
        /// NUMERO is nullable, so an unset street number reads as null, not 0.
        /// </summary>
        public int? NUMERO { get; set; }
        public string COMPLEMENTO { get; set; }
        public string BAIRRO { get; set; }
        public string CIDADE { get; set; }
        public string CEP { get; set; }
        public string RESPONSAVEL { get; set; }
    }
}
