/*
 * Order status values, numbered 1 to 5 with explicit integers.
 */
using System;

namespace WELMERA.Enum
{
    public enum EnumStatusPedido
    {
        Solicitado = 1,
        Aguardando = 2,
        Encaminhado = 3,
        Entregue = 4,
        Cancelado = 5
    }
}
