/*
 * Links a supply to an equipment item by plain id columns plus a search text, with no navigation
 * properties.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class CONSUMIVEL_EQUIPAMENTO
    {
        public string CONSUMIVEL_EQUIPAMENTO_BUSCA { get; set; }
        public int CONSUMIVEL_ID { get; set; }
        public int EQUIPAMENTO_ID { get; set; }
    }
}
