/*
 * Stores one counter reading of a printer for a counter type, flagged as entered by hand or not,
 * with the registration date always set.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class CONTADOR_FISICO
    {
        public int CONTADOR_FISICO_ID { get; set; }
        public Nullable<System.DateTime> CONTADOR_FISICO_DATA { get; set; }
        public System.DateTime CONTADOR_FISICO_DATA_REGISTRO { get; set; }
        public bool CONTADOR_FISICO_MANUAL { get; set; }
        public Nullable<int> CONTADOR_FISICO_QUANTIDADE { get; set; }
        public int IMPRESSORA_ID { get; set; }
        /// <summary>
        /// Ids of both TipoContadorEnum and FaturamentoConstantesBL.TipoContadores are used against
        /// this column.
        /// </summary>
        public int TIPO_CONTADOR_ID { get; set; }
        public Nullable<int> USUARIO_ID { get; set; }
    
        public virtual IMPRESSORA IMPRESSORA { get; set; }
        public virtual TIPO_CONTADOR TIPO_CONTADOR { get; set; }
        public virtual USUARIO USUARIO { get; set; }
    }
}
