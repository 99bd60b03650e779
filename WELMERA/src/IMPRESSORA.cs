/*
 * Data record for an IMPRESSORA with address, date and status fields, tied to one INVENTARIO and
 * optionally to one FILA, and owning nine child collections that the constructor creates empty. It
 * links to FILA in two ways, a single FILA reference keyed by FILA_ID and a FILAs set, while FILA
 * holds its own IMPRESSORA_ID and IMPRESSORAs. Changing one side updates none of the others.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class IMPRESSORA
    {
        /// <summary>
        /// The empty sets allow children to be added without null checks. FATURAMENTO_IMPRESSAO and
        /// IMPRESSORA_OFFLINE do not override Equals, so their sets treat two distinct objects with
        /// the same id as different items.
        /// </summary>
        public IMPRESSORA()
        {
            this.BILHETAGEM_LOGICA = new HashSet<BILHETAGEM_LOGICA>();
            this.CONTADOR_CONSUMIVEL = new HashSet<CONTADOR_CONSUMIVEL>();
            this.FATURAMENTO_COTADOR_FISICO_POSICAO = new HashSet<FATURAMENTO_COTADOR_FISICO_POSICAO>();
            this.FATURAMENTO_IMPRESSAO = new HashSet<FATURAMENTO_IMPRESSAO>();
            FILAs = new HashSet<FILA>();
            this.CONTADOR_FISICO_HISTORICO = new HashSet<CONTADOR_FISICO_HISTORICO>();
            this.IMPRESSORA_OFFLINE = new HashSet<IMPRESSORA_OFFLINE>();
            TONERs = new HashSet<TONER>();
            this.CONTADOR_FISICO = new HashSet<CONTADOR_FISICO>();
        }
    
        public int IMPRESSORA_ID { get; set; }
        /// <summary>
        /// Kept as a string, so no address format is checked here.
        /// </summary>
        public string IMPRESSORA_IP { get; set; }
        public bool IMPRESSORA_REDE { get; set; }
        public System.DateTime IMPRESSORA_DATA_INSTALACAO { get; set; }
        /// <summary>
        /// Null until a retirada date is set, and no ordering against IMPRESSORA_DATA_INSTALACAO is
        /// enforced.
        /// </summary>
        public Nullable<System.DateTime> IMPRESSORA_DATA_RETIRADA { get; set; }
        public System.DateTime IMPRESSORA_DATA_CADASTRO { get; set; }
        public bool IMPRESSORA_ATIVA { get; set; }
        /// <summary>
        /// Nullable, so an IMPRESSORA can exist with no FILA, while INVENTARIO_ID below is required
        /// and reads 0 until set.
        /// </summary>
        public Nullable<int> FILA_ID { get; set; }
        public int INVENTARIO_ID { get; set; }
        public string IMPRESSORA_NOME { get; set; }
    
        public virtual ICollection<BILHETAGEM_LOGICA> BILHETAGEM_LOGICA { get; set; }
        public virtual ICollection<CONTADOR_CONSUMIVEL> CONTADOR_CONSUMIVEL { get; set; }
        public virtual ICollection<FATURAMENTO_COTADOR_FISICO_POSICAO> FATURAMENTO_COTADOR_FISICO_POSICAO { get; set; }
        public virtual ICollection<FATURAMENTO_IMPRESSAO> FATURAMENTO_IMPRESSAO { get; set; }
        /// <summary>
        /// The FILAs set and the FILA reference below are independent links, and neither is derived
        /// from FILA_ID.
        /// </summary>
        public virtual ICollection<FILA> FILAs { get; set; }
        public virtual FILA FILA { get; set; }
        public virtual ICollection<CONTADOR_FISICO_HISTORICO> CONTADOR_FISICO_HISTORICO { get; set; }
        public virtual INVENTARIO INVENTARIO { get; set; }
        public virtual ICollection<IMPRESSORA_OFFLINE> IMPRESSORA_OFFLINE { get; set; }
        public virtual ICollection<TONER> TONERs { get; set; }
        public virtual ICollection<CONTADOR_FISICO> CONTADOR_FISICO { get; set; }
    }
}
