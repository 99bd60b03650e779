/*
 * Holds one queue's quota under a quota configuration. It has separate mono and colour allowances
 * and the pages printed this month.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class COTA_FILA
    {
        public int COTA_FILA_ID { get; set; }
        public int COTA_CONFIGURACAO_ID { get; set; }
        /// <summary>
        /// This is the only nullable quantity here, so code reading it must handle null.
        /// </summary>
        public Nullable<int> COTA_FILA_ACUMULADO { get; set; }
        public int COTA_FILA_QTDE { get; set; }
        public int COTA_FILA_QTDE_COLOR { get; set; }
        public int COTA_FILA_QTDE_IMPRESSO_MES { get; set; }
        public int FILA_ID { get; set; }
    
        public virtual COTA_CONFIGURACAO COTA_CONFIGURACAO { get; set; }
        public virtual FILA FILA { get; set; }
    }
}
