/*
 * Holds one consumable reading entirely as text. The constructor sets the id and search key, and
 * the date, quantity, serial and genuine flag are strings assigned afterwards.
 */
namespace BraraDor
{
    public class CONSUMIVEL_WEB
    {
        public CONSUMIVEL_WEB(int idConsumivel, string ChaveDeBusca)
        {
            _idConsumivel = idConsumivel;
            _ChaveDeBusca = ChaveDeBusca;
        }
        public CONSUMIVEL_WEB() {
        }

        public string _ChaveDeBusca { get; set; }
        public int _idConsumivel { get; set; }
        public string _Data { get; set; }
        public string _Qtde { get; set; }
        public string _serial { get; set; }
        public string _genuino { get; set; }
    }
}
