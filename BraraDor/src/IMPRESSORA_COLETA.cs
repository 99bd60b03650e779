/*
 * Defines three shapes for printer data gathered from a device. IMPRESSORA_COLETA exposes
 * properties, with separate lists of consumables, physical counters and toner plus the maker and
 * the colour, A3 and multifunction flags. IMPRESSORA_WEB and IMPRESSORA_WEB_NEW keep similar data
 * in public fields. The newer one adds A3 and multifunction flags, counter entries and an HTML
 * page string. Each constructor stores the given lists by reference, so later changes the caller
 * makes to a list show through the object. The parameterless constructors leave every list null,
 * so readers must handle null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

namespace BraraDor
{
    public class IMPRESSORA_COLETA
    {
        /// <summary>
        /// Positional callers must follow this order, which places A3 and multi before color, and
        /// the consumables list before the counter and toner lists, unlike the property order.
        /// </summary>
        public IMPRESSORA_COLETA(string _IMPRESSORA_IP, string _IMPRESSORA_SERIAL, Boolean _IMPRESSORA_A3, Boolean _IMPRESSORA_MULTI, Boolean _IMPRESSORA_COLOR, List<CONSUMIVEIS_COLETA> _consumiveis, List<CONTADOR_FISICO_COLETA> _CONTADOR_FISICO, List<TONER_COLETA> _TONER, string _fabricante)
        {
            impressora_IP = _IMPRESSORA_IP;
            impressora_serial = _IMPRESSORA_SERIAL;
            impressora_color = _IMPRESSORA_COLOR;
            impressora_A3 = _IMPRESSORA_A3;
            impressora_multi = _IMPRESSORA_MULTI;
            CONTADOR_FISICO = _CONTADOR_FISICO;
            CONSUMIVEIS = _consumiveis;
            TONER = _TONER;
            impressora_fabricante = _fabricante;
        }
        public IMPRESSORA_COLETA() { }
        public List<CONSUMIVEIS_COLETA> CONSUMIVEIS { get; set; }
        public string impressora_IP { get; set; }
        public string impressora_serial { get; set; }
        public string impressora_fabricante { get; set; }
        public Boolean impressora_color { get; set; }
        public Boolean impressora_A3 { get; set; }
        public Boolean impressora_multi { get; set; }
        public List<CONTADOR_FISICO_COLETA> CONTADOR_FISICO { get; set; }
        public List<TONER_COLETA> TONER { get; set; }
    }
    public class IMPRESSORA_WEB
    {
        public String _impressora_IP;
        public String _impressora_serial;
        public Boolean _impressora_color;
        public List<CONSUMIVEL_WEB> _consumiveis;
        /// <summary>
        /// Takes only address, serial, colour flag and consumables; there is no A3, multifunction
        /// or counter data in this shape.
        /// </summary>
        public IMPRESSORA_WEB(String IMPRESSORA_IP, String IMPRESSORA_SERIAL, Boolean IMPRESSORA_COLOR, List<CONSUMIVEL_WEB> consumiveis)
        {
            _impressora_IP = IMPRESSORA_IP;
            _impressora_serial = IMPRESSORA_SERIAL;
            _impressora_color = IMPRESSORA_COLOR;
            _consumiveis = consumiveis;
        }
        public IMPRESSORA_WEB() { }
    }
    public class IMPRESSORA_WEB_NEW
    {
        public String _impressora_IP;
        public String _impressora_serial;
        public Boolean _impressora_color;
        public Boolean _impressora_A3;
        public Boolean _impressora_multi;
        public String _impressora_pagina_html;
        public List<CONTADORES_WEB_NEW> _contadores;
        public List<CONSUMIVEL_WEB_NEW> _consumiveis;
        /// <summary>
        /// PAGINA_HTML comes sixth, after the three flags, and is stored as given beside the two
        /// lists.
        /// </summary>
        public IMPRESSORA_WEB_NEW(String IMPRESSORA_IP, String IMPRESSORA_SERIAL, Boolean IMPRESSORA_COLOR, Boolean IMPRESSORA_A3, Boolean IMPRESSORA_MULTI, String PAGINA_HTML, List<CONTADORES_WEB_NEW> contadores, List<CONSUMIVEL_WEB_NEW> consumiveis)
        {
            _impressora_IP = IMPRESSORA_IP;
            _impressora_serial = IMPRESSORA_SERIAL;
            _impressora_color = IMPRESSORA_COLOR;
            _impressora_A3 = IMPRESSORA_A3;
            _contadores = contadores;
            _impressora_pagina_html = PAGINA_HTML;
            _consumiveis = consumiveis;
            _impressora_multi = IMPRESSORA_MULTI;
        }
        public IMPRESSORA_WEB_NEW() {}
    }
}
