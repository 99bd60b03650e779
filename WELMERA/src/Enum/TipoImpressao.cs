using System;

namespace WELMERA.Enum
{
    /// <summary>
    /// Print type codes matched against TIPO_IMPRESSAO_ID; 1 and 2 are mono, 3 and 4 colour.
    /// </summary>
    public enum TipoImpressao
    {
        Mono = 1,
        MonoAmpliado = 2,
        Color = 3,
        ColorAmpliado = 4
    }
}
