/*
 * Data record of a dated FERIADO entry that may point to a PAIS, an ESTADO and a CIDADE. Each of
 * the three keys is nullable and independent of the others.
 */
namespace WELMERA
{
    using System;
    
    public class FERIADO
    {
        public int FERIADO_ID { get; set; }
        public string FERIADO_DESCRICAO { get; set; }
        public System.DateTime FERIADO_DATA { get; set; }
        public Nullable<int> PAIS_ID { get; set; }
        public Nullable<int> ESTADO_ID { get; set; }
        public Nullable<int> CIDADE_ID { get; set; }
    
        public virtual CIDADE CIDADE { get; set; }
        public virtual ESTADO ESTADO { get; set; }
        /// <summary>
        /// The reference for PAIS_ID is named PAI, not PAIS.
        /// </summary>
        public virtual PAIS PAI { get; set; }
    }
}
