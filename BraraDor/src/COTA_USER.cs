/*
 * Holds a mono and a colour page quota; the constructor takes mono first, then colour.
 */
namespace BraraDor
{
    public class COTA_USER
    {
        public COTA_USER(int _qtdeMono, int _qtdeColor)
        {
            this.qtdeColor = _qtdeColor;
            this.qtdeMono = _qtdeMono;
        }
        public COTA_USER() { }

        public int qtdeColor { get; set; }
        public int qtdeMono { get; set; }
    }
}
