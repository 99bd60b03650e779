/*
 * Monthly rental entry for one TIPO_EQUIPAMENTO, with a registration date and an active flag.
 */
namespace WELMERA
{
    using System;
    
    public class TIPO_EQUIPAMENTO_LOCACAO
    {
        public int TIPO_EQUIPAMENTO_LOCACAO_ID { get; set; }
        public int TIPO_EQUIPAMENTO_ID { get; set; }
        /// <summary>
        /// Nullable, so an entry may exist without a monthly value; null and 0 are distinct states.
        /// </summary>
        public Nullable<decimal> TIPO_EQUIPAMENTO_LOCACAO_VALOR_MENSAL { get; set; }
        public System.DateTime TIPO_EQUIPAMENTO_LOCACAO_DATA_CADASTRO { get; set; }
        public bool TIPO_EQUIPAMENTO_LOCACAO_ATIVO { get; set; }
    
        public virtual TIPO_EQUIPAMENTO TIPO_EQUIPAMENTO { get; set; }
    }
}
