/*
 * Maps only its key column; it carries no reading data.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class CONTADOR_TONER_HISTORICO
    {
        public int CONTADOR_TONER_HISTORICO_ID { get; set; }
    }
}
