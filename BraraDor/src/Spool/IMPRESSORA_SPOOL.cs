/*
 * Holds one printer spool entry: model, name, serial, IP and address, plus a Campo and Valor pair.
 * All of these are strings set through properties.
 */
using System;

namespace BraraDor.Spool
{
    public partial class IMPRESSORA_SPOOL
    {
        public String Modelo { get; set; }
        public String Nome { get; set; }
        public String Serial { get; set; }
        public String IP { get; set; }
        public String Endereco { get; set; }
        public String Campo { get; set; }
        public String Valor { get; set; }

        public IMPRESSORA_SPOOL()
        {
        }
    }
}
