using System;

namespace WELMERA.Enum
{
    /// <summary>
    /// Supply request status codes stored in SOLICITACAO_STATUS_ID; a new request is 1 (Solicitado).
    /// </summary>
    public enum EnumStatusSolicitacao
    {
        PENDENTE = 1
    }
}
