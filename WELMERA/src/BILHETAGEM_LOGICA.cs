/*
 * Records one BILHETAGEM_LOGICA entry. It holds the required ids of USUARIO_BILHETAGEM,
 * TAMANHO_PAPEL, TIPO_IMPRESSAO, IMPRESSORA and APLICATIVO, plus document name, date, page counts,
 * quality, optional project and cost-center ids, cost, origin IP, machine name and two optional
 * counters. Each id has a matching virtual reference, and because these are independent
 * auto-properties, callers must keep each pair consistent.
 */
namespace WELMERA
{
    using System;
    
    public class BILHETAGEM_LOGICA
    {
        /// <summary>
        /// The id is a long, wider than the int ids of the rows it references.
        /// </summary>
        public long BILHETAGEM_LOGICA_ID { get; set; }
        public int USUARIO_BILHETAGEM_ID { get; set; }
        public int TAMANHO_PAPEL_ID { get; set; }
        public int TIPO_IMPRESSAO_ID { get; set; }
        public int IMPRESSORA_ID { get; set; }
        public int APLICATIVO_ID { get; set; }
        public string BILHETAGEM_LOGICA_DOCUMENTO { get; set; }
        public System.DateTime BILHETAGEM_LOGICA_DATA { get; set; }
        /// <summary>
        /// The document page count is a required short (at most 32767), while the printed page
        /// count is nullable, so the printed count can be missing when this one is set.
        /// </summary>
        public short BILHETAGEM_LOGICA_PAGINAS_DOCUMENTO { get; set; }
        public string BILHETAGEM_LOGICA_QUALIDADE { get; set; }
        public Nullable<short> BILHETAGEM_LOGICA_PAGINAS_IMPRESSA { get; set; }
        public Nullable<int> PROJETO_ID { get; set; }
        public Nullable<int> CENTRO_CUSTO_CLIENTE_ID { get; set; }
        /// <summary>
        /// Cost is a nullable decimal, so an unknown cost (null) differs from a zero cost.
        /// </summary>
        public Nullable<decimal> BILHETAGEM_LOGICA_CUSTO { get; set; }
        public string BILHETAGEM_LOGICA_IP_ORIGEM { get; set; }
        public string BILHETAGEM_LOGICA_MACHINE_NAME { get; set; }
        public Nullable<int> BILHETAGEM_LOGICA_CONTADOR { get; set; }
        public Nullable<int> BILHETAGEM_LOGICA_CONTADOR_COPIA { get; set; }
    
        public virtual APLICATIVO APLICATIVO { get; set; }
        public virtual CENTRO_CUSTO_CLIENTE CENTRO_CUSTO_CLIENTE { get; set; }
        public virtual IMPRESSORA IMPRESSORA { get; set; }
        public virtual PROJETO PROJETO { get; set; }
        public virtual TAMANHO_PAPEL TAMANHO_PAPEL { get; set; }
        public virtual TIPO_IMPRESSAO TIPO_IMPRESSAO { get; set; }
        public virtual USUARIO_BILHETAGEM USUARIO_BILHETAGEM { get; set; }
    }
}
