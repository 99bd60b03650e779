/*
 * Data record of an extra decimal amount on one FATURAMENTO, with a text field, a creation date
 * and an active flag.
 */
namespace WELMERA
{
    using System;
    
    public class FATURAMENTO_OUTROS_VALOES
    {
        public int FATURAMENTO_OUTROS_VALOES_ID { get; set; }
        public int FATURAMENTO_ID { get; set; }
        public decimal FATURAMENTO_OUTROS_VALOES_VALOR { get; set; }
        public string FATURAMENTO_OUTROS_VALOES_JUSTIFICATIVA { get; set; }
        public System.DateTime FATURAMENTO_OUTROS_VALOES_DATA_CADASTRO { get; set; }
        /// <summary>
        /// A plain bool, so a new instance reads false until it is set.
        /// </summary>
        public bool FATURAMENTO_OUTROS_VALOES_ATIVO { get; set; }
    
        public virtual FATURAMENTO FATURAMENTO { get; set; }
    }
}
