/*
 * Lists one consumable tied to a printer queue: project, queue id and name, printer serial and
 * address, equipment, consumable name, type, serial and start date. FILA_ID and
 * CONSUMIVEL_DATA_INICIAL are nullable, so rows lacking them keep null rather than 0 or
 * DateTime.MinValue.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

namespace BraraDor
{
    public class NAO_ORIGINAL
    {
        public NAO_ORIGINAL() { }
        public string PROJETO { get; set; }
        public int? FILA_ID { get; set; }
        public string FILA_NOME { get; set; }
        public string SERIAL_IMPRESSORA { get; set; }
        public string IP { get; set; }
        public string CONSUMIVEL { get; set; }
        public string EQUIPAMENTO { get; set; }
        public string TIPO_CONSUMIVEL { get; set; }
        public string CONSUMIVEL_SERIAL { get; set; }
        public DateTime? CONSUMIVEL_DATA_INICIAL { get; set; }
    }
}
