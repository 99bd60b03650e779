/*
 * Plain row with an integer key, two login strings and a PROJETO_ID, without navigations or logic.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class DELEGACAO
    {
        public int DELEGACAO_ID { get; set; }
        public string DELEGACAO_LOGIN_CRIADOR { get; set; }
        public string DELEGACAO_LOGIN_DELEGADO { get; set; }
        public int PROJETO_ID { get; set; }
    }
}
