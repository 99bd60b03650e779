/*
 * Holds one consumable reading. The constructor sets the consumable id and search key, and the
 * quantity, date, serial and nullable genuine flag are filled in later; _Qtde is kept as text.
 */
namespace BraraDor
{
    using System;

    public class CONSUMIVEIS_COLETA
    {
        public CONSUMIVEIS_COLETA(int idConsumivel, string ChaveDeBusca)
        {
            _idConsumivel = idConsumivel;
            _ChaveDeBusca = ChaveDeBusca;
        }
        public CONSUMIVEIS_COLETA() {
        }

        public int _idConsumivel { get; set; }
        public string _ChaveDeBusca { get; set; }
        public string _Qtde { get; set; }
        public Nullable<System.DateTime> _Data { get; set; }
        public string _serial { get; set; }
        public Nullable<bool> _genuino { get; set; }
    }
}
