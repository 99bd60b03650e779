/*
 * Mirrors the scalar fields of BILHETAGEM_LOGICA, including the BILHETAGEM_LOGICA_ID name. It
 * drops the two CONTADOR counters and every reference, so it holds only raw ids.
 */
namespace WELMERA
{
    using System;
    
    public class BILHETAGEM_LOGICA_HISTORICO
    {
        /// <summary>
        /// Uses the same property name as BILHETAGEM_LOGICA, but nothing here ties the two values
        /// together.
        /// </summary>
        public long BILHETAGEM_LOGICA_ID { get; set; }
        public int USUARIO_BILHETAGEM_ID { get; set; }
        public int TAMANHO_PAPEL_ID { get; set; }
        public int TIPO_IMPRESSAO_ID { get; set; }
        public int IMPRESSORA_ID { get; set; }
        public int APLICATIVO_ID { get; set; }
        public string BILHETAGEM_LOGICA_DOCUMENTO { get; set; }
        public System.DateTime BILHETAGEM_LOGICA_DATA { get; set; }
        public short BILHETAGEM_LOGICA_PAGINAS_DOCUMENTO { get; set; }
        public string BILHETAGEM_LOGICA_QUALIDADE { get; set; }
        public Nullable<short> BILHETAGEM_LOGICA_PAGINAS_IMPRESSA { get; set; }
        public Nullable<int> PROJETO_ID { get; set; }
        public Nullable<int> CENTRO_CUSTO_CLIENTE_ID { get; set; }
        public Nullable<decimal> BILHETAGEM_LOGICA_CUSTO { get; set; }
        public string BILHETAGEM_LOGICA_IP_ORIGEM { get; set; }
        public string BILHETAGEM_LOGICA_MACHINE_NAME { get; set; }
    }
}
