/*
 * Maps a SUPRIMENTO row with description, part number and SAP code strings, an active flag, a
 * registration date, several optional ints and an optional decimal SUPRIMENTO_PRECO_MAX.
 */
namespace WELMERA
{
    using System;
    
    public partial class SUPRIMENTO
    {
        public int SUPRIMENTO_ID { get; set; }
        /// <summary>
        /// These ids have no navigation property in this class, so related rows must be looked up
        /// by id explicitly.
        /// </summary>
        public Nullable<int> TIPO_SUPRIMENTO_ID { get; set; }
        public Nullable<int> TAMANHO_PAPEL_ID { get; set; }
        public Nullable<int> SUPRIMENTO_BILHETAGEM_ID { get; set; }
        public Nullable<int> SUPRIMENTO_RENDIMENTO_TONER { get; set; }
        public string SUPRIMENTO_DESCRICAO { get; set; }
        public string SUPRIMENTO_PART_NUMBER { get; set; }
        public Nullable<int> SUPRIMENTO_QTDE_RESMA_CAIXA { get; set; }
        public bool SUPRIMENTO_ATIVO { get; set; }
        public System.DateTime SUPRIMENTO_DATA_CADASTRO { get; set; }
        public Nullable<decimal> SUPRIMENTO_PRECO_MAX { get; set; }
        public string SUPRIMENTO_CODIGO_SAP { get; set; }
    }
}
