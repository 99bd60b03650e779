/*
 * Billing status values numbered 1 to 7, with each integer fixed explicitly.
 */
using System;

namespace WELMERA.Enum
{
    public enum StatusFaturamento
    {
        AguardandoCalculo = 1,
        Calculando = 2,
        Calculado = 3,
        AguardandoLiberacao = 4,
        Liberado = 5,
        Finalizado = 6,
        AtualizaCota = 7
    }
}
