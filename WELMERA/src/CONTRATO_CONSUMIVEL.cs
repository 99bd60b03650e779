/*
 * Joins a contract to a supply by their two ids only.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class CONTRATO_CONSUMIVEL
    {
        public int CONSUMIVEL_ID { get; set; }
        public int CONTRATO_ID { get; set; }
    }
}
