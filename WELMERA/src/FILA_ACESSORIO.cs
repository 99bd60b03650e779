/*
 * Data record placing one ACESSORIO on one FILA over a span of dates, with an optional
 * TIPO_EQUIPAMENTO_ACESSORIO link.
 */
namespace WELMERA
{
    using System;
    
    public class FILA_ACESSORIO
    {
        public int FILA_ACESSORIO_ID { get; set; }
        public int FILA_ID { get; set; }
        public int ACESSORIO_ID { get; set; }
        public Nullable<int> TIPO_EQUIPAMENTO_ACESSORIO_ID { get; set; }
        public System.DateTime FILA_ACESSORIO_DATA_INSTALACAO { get; set; }
        /// <summary>
        /// Null while unset. The installation and registration dates are required DateTime values
        /// and read DateTime.MinValue if never assigned.
        /// </summary>
        public Nullable<System.DateTime> FILA_ACESSORIO_DATA_RETIRADA { get; set; }
        public System.DateTime FILA_ACESSORIO_DATA_REGISTRO { get; set; }
    
        public virtual ACESSORIO ACESSORIO { get; set; }
        public virtual FILA FILA { get; set; }
        public virtual TIPO_EQUIPAMENTO_ACESSORIO TIPO_EQUIPAMENTO_ACESSORIO { get; set; }
    }
}
