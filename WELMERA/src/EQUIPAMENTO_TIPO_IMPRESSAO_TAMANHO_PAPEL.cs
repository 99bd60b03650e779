/*
 * Only three ids, EQUIPAMENTO_ID, TAMANHO_PAPEL_ID and TIPO_IMPRESSAO_ID, without navigations or
 * logic.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL
    {
        public int EQUIPAMENTO_ID { get; set; }
        public int TAMANHO_PAPEL_ID { get; set; }
        public int TIPO_IMPRESSAO_ID { get; set; }
    }
}
