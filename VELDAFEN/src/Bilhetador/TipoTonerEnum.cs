using System;

namespace VELDAFEN.Bilhetador
{
    /// <summary>
    /// Toner colour ids (TIPO_TONER_ID). OUTRO is 0: a colour that was not recognised, which is
    /// not read further.
    /// </summary>
    public enum TipoTonerEnum
    {
        OUTRO = 0,
        BLACK = 1,
        CYAN = 2,
        MAGENTA = 3,
        YELLOW = 4
    }
}
