/*
 * Stores a URL and a file name for a CHAMADO by id, with an optional date.
 */
namespace WELMERA
{
    using System;
    
    public class CHAMADO_ANEXO
    {
        public int CHAMADO_ANEXO_ID { get; set; }
        /// <summary>
        /// Only the id is kept: there is no CHAMADO reference, and CHAMADO has no CHAMADO_ANEXO
        /// collection.
        /// </summary>
        public int CHAMADO_ID { get; set; }
        public string CHAMADO_ANEXO_URL { get; set; }
        public string CHAMADO_ANEXO_FILE_NAME { get; set; }
        public Nullable<System.DateTime> CHAMADO_ANEXO_DATA { get; set; }
    }
}
