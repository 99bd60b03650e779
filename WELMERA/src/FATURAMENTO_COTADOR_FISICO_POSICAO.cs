/*
 * Holds an int QTDE for one FATURAMENTO, IMPRESSORA and TIPO_CONTADOR, with navigations to all
 * three and no id of its own. DATA_CADASTRO always has a value, while DATA_BILHETAGEM is nullable
 * and may stay unset.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class FATURAMENTO_COTADOR_FISICO_POSICAO
    {
        public Nullable<System.DateTime> FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_BILHETAGEM { get; set; }
        public System.DateTime FATURAMENTO_COTADOR_FISICO_POSICAO_DATA_CADASTRO { get; set; }
        public int FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE { get; set; }
        public int FATURAMENTO_ID { get; set; }
        public int IMPRESSORA_ID { get; set; }
        public int TIPO_CONTADOR_ID { get; set; }
    
        public virtual FATURAMENTO FATURAMENTO { get; set; }
        public virtual IMPRESSORA IMPRESSORA { get; set; }
        public virtual TIPO_CONTADOR TIPO_CONTADOR { get; set; }
    }
}
