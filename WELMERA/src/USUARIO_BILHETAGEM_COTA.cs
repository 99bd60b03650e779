/*
 * Quota per login within one PROJETO, with a required quantity and an optional color quantity.
 */
namespace WELMERA
{
    using System;
    
    public class USUARIO_BILHETAGEM_COTA
    {
        public int USUARIO_BILHETAGEM_COTA_ID { get; set; }
        public int PROJETO_ID { get; set; }
        public string USUARIO_BILHETAGEM_COTA_LOGIN { get; set; }
        public int USUARIO_BILHETAGEM_COTA_QTDE { get; set; }
        /// <summary>
        /// Nullable, so null means no color figure has been set.
        /// </summary>
        public Nullable<int> USUARIO_BILHETAGEM_COTA_QTDE_COLOR { get; set; }
    
        public virtual PROJETO PROJETO { get; set; }
    }
}
