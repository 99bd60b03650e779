/*
 * Links a TIPO_EQUIPAMENTO to an ACESSORIO with a monthly value, a registration date and an active
 * flag, and collects the FILA_ACESSORIO rows that use the pairing.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class TIPO_EQUIPAMENTO_ACESSORIO
    {
        public TIPO_EQUIPAMENTO_ACESSORIO()
        {
            this.FILA_ACESSORIO = new HashSet<FILA_ACESSORIO>();
        }
    
        public int TIPO_EQUIPAMENTO_ACESSORIO_ID { get; set; }
        public int TIPO_EQUIPAMENTO_ID { get; set; }
        public int ACESSORIO_ID { get; set; }
        /// <summary>
        /// Unlike the rental value in TIPO_EQUIPAMENTO_LOCACAO, this decimal is not nullable and
        /// defaults to 0.
        /// </summary>
        public decimal TIPO_EQUIPAMENTO_ACESSORIO_VALOR_MENSAL { get; set; }
        public System.DateTime TIPO_EQUIPAMENTO_ACESSORIO_DATA_CADASTRO { get; set; }
        public bool TIPO_EQUIPAMENTO_ACESSORIO_ATIVO { get; set; }
    
        public virtual ACESSORIO ACESSORIO { get; set; }
        public virtual ICollection<FILA_ACESSORIO> FILA_ACESSORIO { get; set; }
        public virtual TIPO_EQUIPAMENTO TIPO_EQUIPAMENTO { get; set; }
    }
}
