/*
 * Pairs a printer name with its address in two public fields. The parameterless constructor leaves
 * both fields null, so readers of _Nome or _Adress must allow for that.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

namespace BraraDor
{
    public class PRINTER_SPOOL
    {
        public String _Nome;
        public String _Adress;
        public PRINTER_SPOOL(String Nome, String Adress)
        {
            _Nome = Nome;
            _Adress = Adress;
        }
        public PRINTER_SPOOL() { }
    }
}
