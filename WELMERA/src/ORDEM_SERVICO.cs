/*
 * Maps an ORDEM_SERVICO row tied to exactly one CONTRATO: a number, five dates and an active flag.
 */
namespace WELMERA
{
    using System;
    
    public partial class ORDEM_SERVICO
    {
        public int ORDEM_SERVICO_ID { get; set; }
        public int CONTRATO_ID { get; set; }
        public string ORDEM_SERVICO_NUMERO { get; set; }
        /// <summary>
        /// All five dates are non-nullable DateTime, so one left unset on a new instance defaults
        /// to DateTime.MinValue rather than null.
        /// </summary>
        public System.DateTime ORDEM_SERVICO_DATA_ASSINATURA { get; set; }
        public System.DateTime ORDEM_SERVICO_DATA_INICIO_VIGENCIA { get; set; }
        public System.DateTime ORDEM_SERVICO_DATA_TERMINO_VIGENCIA { get; set; }
        public System.DateTime ORDEM_SERVICO_DATA_EMISSAO { get; set; }
        public System.DateTime ORDEM_SERVICO_DATA_CADASTRO { get; set; }
        public bool ORDEM_SERVICO_ATIVO { get; set; }
    
        public virtual CONTRATO CONTRATO { get; set; }
    }
}
