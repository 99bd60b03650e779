/*
 * Data record of one dated entry under a FINANCIAMENTO, with an integer
 * FINANCIAMENTO_HISTORICO_MES, a date and an observation text.
 */
namespace WELMERA
{
    using System;
    
    public class FINANCIAMENTO_HISTORICO
    {
        public int FINANCIAMENTO_HISTORICO_ID { get; set; }
        public int FINANCIAMENTO_ID { get; set; }
        /// <summary>
        /// Plain int with no range check here.
        /// </summary>
        public int FINANCIAMENTO_HISTORICO_MES { get; set; }
        public System.DateTime FINANCIAMENTO_HISTORICO_DATA { get; set; }
        public string FINANCIAMENTO_HISTORICO_OBSERVACAO { get; set; }
    
        public virtual FINANCIAMENTO FINANCIAMENTO { get; set; }
    }
}
