/*
 * Names the twelve call status values; explicit numbers 1 to 12 fix each member's integer, so
 * reordering members changes nothing.
 */
using BraraDor;
using System;

namespace WELMERA.Enum
{
    public enum EnumStatusChamado
    {
        AguardandoAtendimento = 1,
        EmAtendimento = 2,
        AguardandoPeca = 3,
        AguardandoConfirmacao = 4,
        Reaberto = 5,
        Finalizado = 6,
        Tecnicoacaminho = 7,
        Cancelado = 8,
        Agendado = 9,
        visitaimprodutiva = 10,
        pecaenviada = 11,
        Empausa = 12
    }
}
