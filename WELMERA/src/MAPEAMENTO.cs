/*
 * Data record linking a LOCAL, a CONTRATO and an EQUIPAMENTO with a quantity and three optional
 * dates, and owning a RATs set created empty by the constructor.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class MAPEAMENTO
    {
        public MAPEAMENTO()
        {
            RATs = new HashSet<RAT>();
        }
    
        public int MAPEAMENTO_ID { get; set; }
        public int LOCAL_ID { get; set; }
        public int CONTRATO_ID { get; set; }
        public int EQUIPAMENTO_ID { get; set; }
        /// <summary>
        /// Plain int with no range check, so zero or negative quantities are accepted by the class.
        /// </summary>
        public int MAPEAMENTO_QUANTIDADE { get; set; }
        public Nullable<System.DateTime> MAPEAMENTO_DATA_ENTREGA { get; set; }
        public Nullable<System.DateTime> MAPEAMENTO_DATA_INSTALACAO { get; set; }
        public Nullable<System.DateTime> MAPEAMENTO_DATA_CADASTRO { get; set; }
        /// <summary>
        /// Nullable, so null is a third state besides true and false. Like the three dates above,
        /// it may be left unset.
        /// </summary>
        public Nullable<bool> MAPEAMENTO_ATIVO { get; set; }
    
        public virtual CONTRATO CONTRATO { get; set; }
        public virtual EQUIPAMENTO EQUIPAMENTO { get; set; }
        public virtual LOCAL LOCAL { get; set; }
        public virtual ICollection<RAT> RATs { get; set; }
    }
}
