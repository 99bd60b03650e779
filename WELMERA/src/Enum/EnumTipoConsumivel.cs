/*
 * Consumable type values, numbered 1 to 3 with explicit integers.
 */
using System;

namespace WELMERA.Enum
{
    public enum EnumTipoConsumivel
    {
        Toner = 1,
        Papel = 2,
        Manutencao = 3,
    }
}
