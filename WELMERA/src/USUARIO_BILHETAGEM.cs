/*
 * BILHETAGEM user record keyed by id, with login, name, client code, default FILA text and card
 * value, belonging to one PROJETO and optionally one CENTRO_CUSTO_CLIENTE, and collecting its
 * BILHETAGEM_LOGICA rows with and without printer.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class USUARIO_BILHETAGEM
    {
        public USUARIO_BILHETAGEM()
        {
            this.BILHETAGEM_LOGICA = new HashSet<BILHETAGEM_LOGICA>();
            this.BILHETAGEM_LOGICA_SEM_IMPRESSORA = new HashSet<BILHETAGEM_LOGICA_SEM_IMPRESSORA>();
        }
    
        public int USUARIO_BILHETAGEM_ID { get; set; }
        public string USUARIO_BILHEATEGM_LOGIN { get; set; }
        public string USUARIO_BILHETAGEM_NOME { get; set; }
        public string USUARIO_BILHETAGEM_CODIGO_CLIENTE { get; set; }
        /// <summary>
        /// CENTRO_CUSTO_CLIENTE_ID is nullable but PROJETO_ID is not, so every row needs a project
        /// while the CENTRO_CUSTO_CLIENTE link may be absent.
        /// </summary>
        public Nullable<int> CENTRO_CUSTO_CLIENTE_ID { get; set; }
        public int PROJETO_ID { get; set; }
        public string USUARIO_BILHETAGEM_FILA_PADRAO { get; set; }
        public string USUARIO_BILHETAGEM_CARTAO { get; set; }
    
        public virtual ICollection<BILHETAGEM_LOGICA> BILHETAGEM_LOGICA { get; set; }
        public virtual ICollection<BILHETAGEM_LOGICA_SEM_IMPRESSORA> BILHETAGEM_LOGICA_SEM_IMPRESSORA { get; set; }
        public virtual CENTRO_CUSTO_CLIENTE CENTRO_CUSTO_CLIENTE { get; set; }
        public virtual PROJETO PROJETO { get; set; }
    }
}
