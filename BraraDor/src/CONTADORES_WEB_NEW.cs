/*
 * Pairs a counter type with the OID to read. _tipo_busca is not set by the constructor and
 * defaults to 0.
 */
namespace BraraDor
{
    public class CONTADORES_WEB_NEW
    {
        public int _tipo_contador;
        public int _tipo_busca;
        public string _oid;

        public CONTADORES_WEB_NEW(int tipo_contador, string oid)
        {
            _tipo_contador = tipo_contador;
            _oid = oid;
        }
        public CONTADORES_WEB_NEW() { }
    }
}
