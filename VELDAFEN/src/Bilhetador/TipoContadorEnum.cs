using System;

namespace VELDAFEN.Bilhetador
{
    /// <summary>
    /// Counter type ids of the collected readings (TIPO_CONTADOR_ID): 1 is the general print
    /// counter, 2 the duplex counter and 7 the sheet total the duplex count is derived from.
    /// </summary>
    public enum TipoContadorEnum
    {
        IMPRESSAO = 1,
        IMPRESSAO_DUPLEX = 2,
        TOTAL_FB = 7
    }
}
