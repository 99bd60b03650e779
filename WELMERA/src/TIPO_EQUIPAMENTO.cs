/*
 * Equipment type within a contract: ties one CONTRATO and one EQUIPAMENTO by id, holds feature
 * flags, a contracted quantity and a registration date, and collects its rental, accessory,
 * print-price, CHAMADO and FILA rows.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class TIPO_EQUIPAMENTO
    {
        public TIPO_EQUIPAMENTO()
        {
            this.TIPO_EQUIPAMENTO_LOCACAO = new HashSet<TIPO_EQUIPAMENTO_LOCACAO>();
            this.CHAMADOes = new HashSet<CHAMADO>();
            this.FILAs = new HashSet<FILA>();
            this.TIPO_EQUIPAMENTO_ACESSORIO = new HashSet<TIPO_EQUIPAMENTO_ACESSORIO>();
            this.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO = new HashSet<TIPO_EQUIPAMENTO_VALOR_IMPRESSAO>();
        }
    
        public int TIPO_EQUIPAMENTO_ID { get; set; }
        public string TIPO_EQUIPAMENTO_NOME { get; set; }
        /// <summary>
        /// Both CONTRATO_ID and EQUIPAMENTO_ID are non-nullable ints, so every row must name a
        /// contract and an equipment.
        /// </summary>
        public int CONTRATO_ID { get; set; }
        /// <summary>
        /// The three feature flags are nullable; a null compares unequal to both true and false, so
        /// a check like == true treats it as false.
        /// </summary>
        public Nullable<bool> TIPO_EQUIPAMENTO_MONO { get; set; }
        public Nullable<bool> TIPO_EQUIPAMENTO_COLOR { get; set; }
        public Nullable<bool> TIPO_EQUIPAMENTO_DUPLEX { get; set; }
        public System.DateTime TIPO_EQUIPAMENTO_DATA_CADASTRO { get; set; }
        public int TIPO_EQUIPAMENTO_QTDE_CONTRATADA { get; set; }
        public int EQUIPAMENTO_ID { get; set; }
        /// <summary>
        /// The same nullable rule applies to the active flag.
        /// </summary>
        public Nullable<bool> TIPO_EQUIPAMENTO_ATIVO { get; set; }
    
        public virtual EQUIPAMENTO EQUIPAMENTO { get; set; }
        public virtual ICollection<TIPO_EQUIPAMENTO_LOCACAO> TIPO_EQUIPAMENTO_LOCACAO { get; set; }
        public virtual ICollection<CHAMADO> CHAMADOes { get; set; }
        public virtual CONTRATO CONTRATO { get; set; }
        public virtual ICollection<FILA> FILAs { get; set; }
        public virtual ICollection<TIPO_EQUIPAMENTO_ACESSORIO> TIPO_EQUIPAMENTO_ACESSORIO { get; set; }
        public virtual ICollection<TIPO_EQUIPAMENTO_VALOR_IMPRESSAO> TIPO_EQUIPAMENTO_VALOR_IMPRESSAO { get; set; }
    }
}
