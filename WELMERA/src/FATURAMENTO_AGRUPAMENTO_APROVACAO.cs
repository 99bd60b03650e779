/*
 * Links an AGRUPAMENTO and a USUARIO, both with navigations, to a FATURAMENTO_ID, adding APROVADOR
 * and REGISTRO_FUNCIONAL strings and a date; it has no id of its own and no FATURAMENTO
 * navigation.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class FATURAMENTO_AGRUPAMENTO_APROVACAO
    {
        public int AGRUPAMENTO_ID { get; set; }
        public string FATURAMENTO_AGRUPAMENTO_APROVACAO_APROVADOR { get; set; }
        public System.DateTime FATURAMENTO_AGRUPAMENTO_APROVACAO_DATA { get; set; }
        public string FATURAMENTO_AGRUPAMENTO_APROVACAO_REGISTRO_FUNCIONAL { get; set; }
        public int FATURAMENTO_ID { get; set; }
        public int USUARIO_ID { get; set; }
    
        public virtual AGRUPAMENTO AGRUPAMENTO { get; set; }
        public virtual USUARIO USUARIO { get; set; }
    }
}
