/*
 * Holds one internal billing row for an inventory serial: billing date, general counter, value,
 * optional franchise value and client name. The positional constructor sets all six properties.
 * The parameterless one leaves FATURAMENTO_DATA at DateTime.MinValue and VALOR_FRANQUIA null.
 */
using System;


namespace BraraDor
{
    public class REL_FATURAMENTO_INTERNO
    {
        public REL_FATURAMENTO_INTERNO(string _INVENTARIO_SERIAL, DateTime _FATURAMENTO_DATA, long _CONTADOR_GERAL, decimal _VALOR, decimal? _VALOR_FRANQUIA, string _CLIENTE)
        {
            INVENTARIO_SERIAL = _INVENTARIO_SERIAL;
            FATURAMENTO_DATA = _FATURAMENTO_DATA;
            CONTADOR_GERAL = _CONTADOR_GERAL;
            VALOR = _VALOR;
            VALOR_FRANQUIA = _VALOR_FRANQUIA;
            CLIENTE = _CLIENTE;
        }

        public REL_FATURAMENTO_INTERNO()
        {
        }
        public string INVENTARIO_SERIAL { get; set; }
        public long CONTADOR_GERAL { get; set; }
        public DateTime FATURAMENTO_DATA { get; set; }
        public decimal VALOR { get; set; }
        public decimal? VALOR_FRANQUIA { get; set; }
        public string CLIENTE { get; set; }
    }
}
