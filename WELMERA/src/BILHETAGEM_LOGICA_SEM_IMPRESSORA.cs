/*
 * Has the same scalar fields as BILHETAGEM_LOGICA_HISTORICO under its own long id. It keeps
 * references to PROJETO, TAMANHO_PAPEL, TIPO_IMPRESSAO, APLICATIVO, CENTRO_CUSTO_CLIENTE and
 * USUARIO_BILHETAGEM, but has no IMPRESSORA reference.
 */
namespace WELMERA
{
    using System;
    
    public class BILHETAGEM_LOGICA_SEM_IMPRESSORA
    {
        public long BILHETAGEM_LOGICA_SEM_IMPRESSORA_ID { get; set; }
        public int USUARIO_BILHETAGEM_ID { get; set; }
        public int TAMANHO_PAPEL_ID { get; set; }
        public int TIPO_IMPRESSAO_ID { get; set; }
        /// <summary>
        /// This id is a string, not the int used in BILHETAGEM_LOGICA, and has no IMPRESSORA
        /// reference, so the value is stored as given and this class ties it to no IMPRESSORA row.
        /// </summary>
        public string IMPRESSORA_ID { get; set; }
        public int APLICATIVO_ID { get; set; }
        public string BILHETAGEM_LOGICA_DOCUMENTO { get; set; }
        public System.DateTime BILHETAGEM_LOGICA_DATA { get; set; }
        public short BILHETAGEM_LOGICA_PAGINAS_DOCUMENTO { get; set; }
        public string BILHETAGEM_LOGICA_QUALIDADE { get; set; }
        public Nullable<short> BILHETAGEM_LOGICA_PAGINAS_IMPRESSA { get; set; }
        /// <summary>
        /// PROJETO_ID and CENTRO_CUSTO_CLIENTE_ID are nullable, so either can be unset.
        /// </summary>
        public Nullable<int> PROJETO_ID { get; set; }
        public Nullable<int> CENTRO_CUSTO_CLIENTE_ID { get; set; }
        public Nullable<decimal> BILHETAGEM_LOGICA_CUSTO { get; set; }
        public string BILHETAGEM_LOGICA_IP_ORIGEM { get; set; }
        public string BILHETAGEM_LOGICA_MACHINE_NAME { get; set; }
    
        public virtual PROJETO PROJETO { get; set; }
        public virtual TAMANHO_PAPEL TAMANHO_PAPEL { get; set; }
        public virtual TIPO_IMPRESSAO TIPO_IMPRESSAO { get; set; }
        public virtual APLICATIVO APLICATIVO { get; set; }
        public virtual CENTRO_CUSTO_CLIENTE CENTRO_CUSTO_CLIENTE { get; set; }
        public virtual USUARIO_BILHETAGEM USUARIO_BILHETAGEM { get; set; }
    }
}
