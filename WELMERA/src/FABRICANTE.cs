/*
 * Plain row of id, ATIVO flag, DATA_CADASTRO and DESCRICAO, with no navigation to the EQUIPAMENTO
 * rows that carry its id.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class FABRICANTE
    {
        public int FABRICANTE_ID { get; set; }
        public bool FABRICANTE_ATIVO { get; set; }
        public System.DateTime FABRICANTE_DATA_CADASTRO { get; set; }
        public string FABRICANTE_DESCRICAO { get; set; }
    }
}
