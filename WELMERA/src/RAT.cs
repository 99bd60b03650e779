/*
 * Maps a RAT row tying one EQUIPAMENTO to one LOCAL, with an optional MAPEAMENTO, and records IP,
 * gateway and subnet strings, a serial, patrimony number, technician fields, dates and flags.
 */
namespace WELMERA
{
    using System;
    
    public partial class RAT
    {
        public int RAT_ID { get; set; }
        /// <summary>
        /// MAPEAMENTO_ID is the only nullable key here; LOCAL_ID and EQUIPAMENTO_ID are required
        /// ints.
        /// </summary>
        public Nullable<int> MAPEAMENTO_ID { get; set; }
        public int LOCAL_ID { get; set; }
        public int EQUIPAMENTO_ID { get; set; }
        public string RAT_IP { get; set; }
        public string RAT_SERIAL { get; set; }
        public string RAT_NOME_FILA { get; set; }
        public string RAT_NUMERO_PATRIMONIO { get; set; }
        public string RAT_OBSERVACAO { get; set; }
        public System.DateTime RAT_DATA_CADASTRO { get; set; }
        public string RAT_NOME_TECNICO { get; set; }
        public string RAT_MATRICULA_TECNICO { get; set; }
        public bool RAT_ATIVO { get; set; }
        public string RAT_GATWAY { get; set; }
        public string RAT_SUBNET { get; set; }
        /// <summary>
        /// RAT_CONTADOR_INICIAL and RAT_ATIVADO_FILA may be null, while RAT_DATA_INSTALACAO always
        /// holds a value.
        /// </summary>
        public Nullable<int> RAT_CONTADOR_INICIAL { get; set; }
        public System.DateTime RAT_DATA_INSTALACAO { get; set; }
        public Nullable<bool> RAT_ATIVADO_FILA { get; set; }
    
        public virtual EQUIPAMENTO EQUIPAMENTO { get; set; }
        public virtual LOCAL LOCAL { get; set; }
        public virtual MAPEAMENTO MAPEAMENTO { get; set; }
    }
}
