/*
 * Data record of a dated observation under one INVENTARIO, and SOLICITACAO_SUPRIMENTO_ID is held
 * here only as a nullable number with no reference property.
 */
namespace WELMERA
{
    using System;
    
    public class MANUTENCAO
    {
        public int MANUTENCAO_ID { get; set; }
        public int INVENTARIO_ID { get; set; }
        public Nullable<int> SOLICITACAO_SUPRIMENTO_ID { get; set; }
        public System.DateTime MANUTENCAO_DATA { get; set; }
        public string MANUTENCAO_OBSERVACAO { get; set; }
    
        public virtual INVENTARIO INVENTARIO { get; set; }
    }
}
