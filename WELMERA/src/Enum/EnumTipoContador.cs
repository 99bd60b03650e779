using System;

namespace WELMERA.Enum
{
    /// <summary>
    /// Counter type codes matched against TIPO_CONTADOR_ID.
    /// </summary>
    public enum EnumTipoContador
    {
        CONTADOR_GERAL = 1
    }
}
