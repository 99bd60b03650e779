/*
 * Describes how to read one consumable from a device: a description, a search key, an HTML source
 * and OIDs for maximum, level, pages, rendimento, serial and description. The constructor fills
 * only the first group of these. _oid_rendimento, _oid_serial, _oid_descricao, _tipo_busca and
 * _id_consumivel stay null or 0 unless set directly.
 */
namespace BraraDor
{
    public class CONSUMIVEL_WEB_NEW
    {
        public string _descricao;
        public string _busca;
        public string _html_consumivel;
        public string _oid_max;
        public string _oid_level;
        public string _oid_paginas;
        public string _oid_rendimento;               
        public string _oid_serial;               
        public string _oid_descricao;
        public bool _toner;
        public int _tipo_busca;
        public int _id_consumivel;

        public CONSUMIVEL_WEB_NEW(string descricao, string html_consumivel, string oid_max, 
            string oid_level, string oid_paginas, string busca, bool toner)
        {
            this._html_consumivel = html_consumivel;
            this._descricao = descricao;
            this._oid_max = oid_max;
            this._oid_level = oid_level;
            this._oid_paginas = oid_paginas;
            this._busca = busca;
            this._toner = toner;
        }
        public CONSUMIVEL_WEB_NEW() { }
    }
}
