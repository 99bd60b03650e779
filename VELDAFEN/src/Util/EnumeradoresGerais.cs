using System;

namespace VELDAFEN.Util
{
    public class EnumeradoresGerais
    {
        /// <summary>
        /// Brand codes as SNMPBL.ObterFabricante returns them.
        /// </summary>
        public enum Fabricante
        {
            OkiData = 9
        }
    }
}
