using System;

namespace VELDAFEN.Local
{
    /// <summary>
    /// Audit log types stored in LOG.TIPO_LOG_ID (1 insert, 2 edit, 3 deactivation).
    /// </summary>
    public enum TipoAlteracao
    {
        Editar = 2
    }
}
