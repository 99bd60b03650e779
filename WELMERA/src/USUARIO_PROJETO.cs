/*
 * Plain row tying user, project, contract and optional AGRUPAMENTO ids, with no reference
 * properties.
 */
namespace WELMERA
{
    using System;
    
    public class USUARIO_PROJETO
    {
        public int USUARIO_ID { get; set; }
        public int PROJETO_ID { get; set; }
        public int CONTRATO_ID { get; set; }
        public Nullable<int> AGRUPAMENTO_ID { get; set; }
    }
}
