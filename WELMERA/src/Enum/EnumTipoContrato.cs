/*
 * Contract type values, numbered 1 to 3 with explicit integers.
 */
using System;

namespace WELMERA.Enum
{
    public enum EnumTipoContrato
    {
        PIMI = 1,
        FranquiaProjeto = 2,
        FranquiaTipo = 3,
    }
}
