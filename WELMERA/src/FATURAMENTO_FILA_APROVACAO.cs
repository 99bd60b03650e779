/*
 * Links a FILA, a FATURAMENTO_ID and a USUARIO_ID with APROVADOR and REGISTRO_FUNCIONAL strings
 * and a date; only FILA has a navigation, and there is no id of its own.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class FATURAMENTO_FILA_APROVACAO
    {
        public string FATURAMENTO_FILA_APROVACAO_APROVADOR { get; set; }
        public System.DateTime FATURAMENTO_FILA_APROVACAO_DATA { get; set; }
        public string FATURAMENTO_FILA_APROVACAO_REGISTRO_FUNCIONAL { get; set; }
        public int FATURAMENTO_ID { get; set; }
        public int FILA_ID { get; set; }
        public int USUARIO_ID { get; set; }
    
        public virtual FILA FILA { get; set; }
    }
}
