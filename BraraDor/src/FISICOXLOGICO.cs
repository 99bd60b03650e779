/*
 * Carries one row that sets a physical page count beside a logical one for a printer queue over a
 * period. The dates are held as text and the counters as int. Diferenca is a string, so the
 * difference is stored already formatted rather than as a number.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace BraraDor
{
    public class FISICOXLOGICO
    {
        public string Local { get; set; }
        public string Fila { get; set; }
        public string Tipo { get; set; }
        public string Serial { get; set; }
        public string IP { get; set; }
        public string DataInicial { get; set; }
        public string DataFim { get; set; }
        public int ContadorInicial { get; set; }
        public int ContadorFinal { get; set; }
        public int QtdeFisico { get; set; }
        public int QtdeLogico { get; set; }
        public string Diferenca { get; set; }
    }
}
