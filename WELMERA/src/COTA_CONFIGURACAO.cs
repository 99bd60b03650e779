/*
 * Holds a project's print-quota settings: a default quantity, plus flags for accumulating quota
 * and for quotas by user and queue.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class COTA_CONFIGURACAO
    {
        public int COTA_CONFIGURACAO_ID { get; set; }
        public bool COTA_CONFIGURACAO_ACUMULATIVO { get; set; }
        public int COTA_CONFIGURACAO_QTDE_PADRAO { get; set; }
        public bool COTA_CONFIGURACAO_USUARIO_FILA { get; set; }
        public int PROJETO_ID { get; set; }
    
        public virtual PROJETO PROJETO { get; set; }
    }
}
