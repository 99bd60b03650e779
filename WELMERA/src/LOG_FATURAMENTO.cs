/*
 * Data record of a text entry for one FATURAMENTO, with one required key and a nullable FILA_ID
 * that lets an entry exist without a FILA.
 */
namespace WELMERA
{
    using System;
    
    public class LOG_FATURAMENTO
    {
        public int LOG_FATURAMENTO_ID { get; set; }
        public int FATURAMENTO_ID { get; set; }
        public Nullable<int> FILA_ID { get; set; }
        public string LOG_TEXTO { get; set; }
    
        public virtual FATURAMENTO FATURAMENTO { get; set; }
        public virtual FILA FILA { get; set; }
    }
}
