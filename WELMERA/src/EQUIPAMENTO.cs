/*
 * Data holder for one EQUIPAMENTO row: its own fields, a FABRICANTE_ID, and six navigation
 * collections. The constructor fills every one of the six collections with an empty HashSet, so
 * code that adds to or loops over them on a new instance needs no null check. FABRICANTE_ID is a
 * bare id with no FABRICANTE navigation, so reaching the FABRICANTE row goes through that number.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class EQUIPAMENTO
    {
        /// <summary>
        /// A new EQUIPAMENTO gets only these empty sets; its bool flags start false, its date
        /// DateTime.MinValue and its strings null.
        /// </summary>
        public EQUIPAMENTO()
        {
            this.EQUIPAMENTO_CONSUMIVEL_OID = new HashSet<EQUIPAMENTO_CONSUMIVEL_OID>();
            this.EQUIPAMENTO_TIPO_CONTADOR_OID = new HashSet<EQUIPAMENTO_TIPO_CONTADOR_OID>();
            this.INVENTARIO = new HashSet<INVENTARIO>();
            this.MAPEAMENTO = new HashSet<MAPEAMENTO>();
            this.RAT = new HashSet<RAT>();
            this.TIPO_EQUIPAMENTO = new HashSet<TIPO_EQUIPAMENTO>();
        }
    
        public int EQUIPAMENTO_ID { get; set; }
        /// <summary>
        /// Nullable, so unlike the plain bool flags it starts as null rather than false and can
        /// stay unset.
        /// </summary>
        public Nullable<bool> EQUIPAMENTO_A3 { get; set; }
        public bool EQUIPAMENTO_ATIVO { get; set; }
        public string EQUIPAMENTO_CAMINHO_IMG { get; set; }
        public bool EQUIPAMENTO_COLORIDO { get; set; }
        public System.DateTime EQUIPAMENTO_DATA_CADASTRO { get; set; }
        public string EQUIPAMENTO_DESCRICAO { get; set; }
        public bool EQUIPAMENTO_DUPLEX { get; set; }
        public bool EQUIPAMENTO_MULTIFUNCIONAL { get; set; }
        public int FABRICANTE_ID { get; set; }
    
        /// <summary>
        /// Virtual, so a derived proxy class such as Entity Framework builds can override them; the
        /// setters also let code replace the sets made in the constructor.
        /// </summary>
        public virtual ICollection<EQUIPAMENTO_CONSUMIVEL_OID> EQUIPAMENTO_CONSUMIVEL_OID { get; set; }
        public virtual ICollection<EQUIPAMENTO_TIPO_CONTADOR_OID> EQUIPAMENTO_TIPO_CONTADOR_OID { get; set; }
        public virtual ICollection<INVENTARIO> INVENTARIO { get; set; }
        public virtual ICollection<MAPEAMENTO> MAPEAMENTO { get; set; }
        public virtual ICollection<RAT> RAT { get; set; }
        public virtual ICollection<TIPO_EQUIPAMENTO> TIPO_EQUIPAMENTO { get; set; }
    }
}
