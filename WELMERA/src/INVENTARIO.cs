/*
 * Data record for an INVENTARIO item tied to one EQUIPAMENTO and optionally to a FINANCIAMENTO. It
 * owns CHAMADOes, IMPRESSORAs, MANUTENCAOs and SOLICITACAO_CONSUMIVEL sets that start empty.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class INVENTARIO
    {
        public INVENTARIO()
        {
            CHAMADOes = new HashSet<CHAMADO>();
            IMPRESSORAs = new HashSet<IMPRESSORA>();
            MANUTENCAOs = new HashSet<MANUTENCAO>();
            this.SOLICITACAO_CONSUMIVEL = new HashSet<SOLICITACAO_CONSUMIVEL>();
        }
    
        public int INVENTARIO_ID { get; set; }
        /// <summary>
        /// INVENTARIO_SERIAL, INVENTARIO_NOTA_FISCAL and INVENTARIO_NUMERO_PATRIMONIO are strings,
        /// so leading zeros and letters are kept exactly as given.
        /// </summary>
        public string INVENTARIO_SERIAL { get; set; }
        public string INVENTARIO_NOTA_FISCAL { get; set; }
        public int EQUIPAMENTO_ID { get; set; }
        public System.DateTime INVENTARIO_DATA_CADASTRO { get; set; }
        public bool INVENTARIO_EM_USO { get; set; }
        /// <summary>
        /// INVENTARIO_EM_USO is a required bool, while INVENTARIO_ATIVO is nullable, so this flag
        /// has a third, unset state that the other lacks.
        /// </summary>
        public Nullable<bool> INVENTARIO_ATIVO { get; set; }
        public string INVENTARIO_NUMERO_PATRIMONIO { get; set; }
        /// <summary>
        /// Nullable key mirrored by FINANCIAMENTO.INVENTARIOs, and setting one side does not update
        /// the other.
        /// </summary>
        public Nullable<int> FINANCIAMENTO_ID { get; set; }
    
        public virtual ICollection<CHAMADO> CHAMADOes { get; set; }
        public virtual EQUIPAMENTO EQUIPAMENTO { get; set; }
        public virtual FINANCIAMENTO FINANCIAMENTO { get; set; }
        public virtual ICollection<IMPRESSORA> IMPRESSORAs { get; set; }
        public virtual ICollection<MANUTENCAO> MANUTENCAOs { get; set; }
        public virtual ICollection<SOLICITACAO_CONSUMIVEL> SOLICITACAO_CONSUMIVEL { get; set; }
    }
}
