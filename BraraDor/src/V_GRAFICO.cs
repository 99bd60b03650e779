/*
 * Holds one data point: an id, a _CAMPO string and an integer quantity, plus an optional decimal
 * _VALOR that the constructor leaves null.
 */
namespace BraraDor
{
    public class V_GRAFICO
    {
        public V_GRAFICO(int ID, string CAMPO, int QUANTIDADE)
        {
            _CAMPO = CAMPO;
            _QUANTIDADE = QUANTIDADE;
            _ID = ID;
        }
        public V_GRAFICO()
        {
        }

        public int _ID { get; set; }
        public string _CAMPO { get; set; }
        public int _QUANTIDADE { get; set; }
        public decimal? _VALOR { get; set; }
    }
}
