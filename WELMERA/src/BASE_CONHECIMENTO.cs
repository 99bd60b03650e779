/*
 * Holds a problem text and a solution text, optionally keyed by TIPO_CHAMADO_ID.
 */
namespace WELMERA
{
    using System;
    
    public class BASE_CONHECIMENTO
    {
        public int BASE_CONHECIMENTO_ID { get; set; }
        /// <summary>
        /// Only the raw id is stored, with no TIPO_CHAMADO reference.
        /// </summary>
        public Nullable<int> TIPO_CHAMADO_ID { get; set; }
        public string BASE_CONHECIMENTO_PROBLEMA { get; set; }
        public string BASE_CONHECIMENTO_SOLUCAO { get; set; }
    }
}
