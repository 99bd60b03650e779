/*
 * Describes an APLICATIVO by name and extension, with optional mono and color quotas. It keeps the
 * BILHETAGEM_LOGICA and BILHETAGEM_LOGICA_SEM_IMPRESSORA records linked to it.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class APLICATIVO
    {
        public APLICATIVO()
        {
            // Both sets start empty, never null, on a newly constructed object.
            this.BILHETAGEM_LOGICA = new HashSet<BILHETAGEM_LOGICA>();
            this.BILHETAGEM_LOGICA_SEM_IMPRESSORA = new HashSet<BILHETAGEM_LOGICA_SEM_IMPRESSORA>();
        }
    
        public int APLICATIVO_ID { get; set; }
        public string APLICATIVO_NOME { get; set; }
        public string APLICATIVO_EXTENSAO { get; set; }
        /// <summary>
        /// Both quotas are nullable ints, so null (no value) is distinct from 0 and each must be
        /// checked separately.
        /// </summary>
        public Nullable<int> APLICATIVO_COTA_MONO { get; set; }
        public Nullable<int> APLICATIVO_COTA_COLOR { get; set; }
    
        public virtual ICollection<BILHETAGEM_LOGICA> BILHETAGEM_LOGICA { get; set; }
        public virtual ICollection<BILHETAGEM_LOGICA_SEM_IMPRESSORA> BILHETAGEM_LOGICA_SEM_IMPRESSORA { get; set; }
    }
}
