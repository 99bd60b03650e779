/*
 * Describes one installed printer: project, grouping, the location with its full address, queue,
 * equipment, network address, serial and installation date. NUMERO is nullable, so an address
 * without a street number keeps null. DATA_INSTALACAO is non-nullable and reads DateTime.MinValue
 * when it is never set.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

namespace BraraDor
{
    public class IMPLANTADO
    {
        public IMPLANTADO() { }
        public string PROJETO { get; set; }
        public string AGRUPAMENTO { get; set; }
        public string LOCAL { get; set; }
        public string ENDERECO { get; set; }
        public string TIPO { get; set; }
        public int? NUMERO { get; set; }
        public string COMPLEMENTO { get; set; }
        public string BAIRRO { get; set; }
        public string CEP { get; set; }
        public string CIDADE { get; set; }
        public string FILA { get; set; }
        public string EQUIPAMENTO { get; set; }
        public string IP { get; set; }
        public string SERIAL { get; set; }
        public DateTime DATA_INSTALACAO { get; set; }
    }
}
