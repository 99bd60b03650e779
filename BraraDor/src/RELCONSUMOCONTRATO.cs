/*
 * Sets, for one project, contract and month, the pages consumed beside the pages contracted,
 * separately for mono and colour, with a difference for each. CONTRATO_ID is nullable, so a row
 * can exist without a contract id.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

namespace BraraDor
{
    public class RELCONSUMOCONTRATO
    {
        /// <summary>
        /// DIFERENCA_MONO and DIFERENCA_COLOR are passed in as int and are not derived from the
        /// long consumed and contracted values. A caller with CONSUMO_MONO 1200 and CONTRATADO_MONO
        /// 1000 supplies the difference itself, 200 or -200 depending on its order of subtraction.
        /// A difference beyond int range cannot be stored here.
        /// </summary>
        public RELCONSUMOCONTRATO(int _PROJETO_ID, int? _CONTRATO_ID, string _CONTRATO_NUMERO, string _MES, long _CONSUMO_MONO, long _CONTRATADO_MONO , long _CONSUMO_COLOR, long _CONTRATADO_COLOR, int _DIFERENCA_MONO, int _DIFERENCA_COLOR)
        {
            this.PROJETO_ID = _PROJETO_ID;
            this.CONTRATO_ID = _CONTRATO_ID;
            this.CONTRATO_NUMERO = _CONTRATO_NUMERO;
            this.MES = _MES;
            this.CONSUMO_MONO = _CONSUMO_MONO;
            this.CONTRATADO_MONO = _CONTRATADO_MONO;
            this.CONSUMO_COLOR = _CONSUMO_COLOR;
            this.CONTRATADO_COLOR = _CONTRATADO_COLOR;
            this.DIFERENCA_MONO = _DIFERENCA_MONO;
            this.DIFERENCA_COLOR = _DIFERENCA_COLOR;
        }
        /// <summary>
        /// Leaves the numbers at 0, CONTRATO_ID null and the strings null.
        /// </summary>
        public RELCONSUMOCONTRATO() { }
        public int PROJETO_ID { get; set; }
        public int? CONTRATO_ID { get; set; }
        public string CONTRATO_NUMERO { get; set; }
        public string MES { get; set; }
        public long CONSUMO_MONO { get; set; }
        public long CONTRATADO_MONO { get; set; }
        public long CONSUMO_COLOR { get; set; }
        public long CONTRATADO_COLOR { get; set; }
        public int DIFERENCA_MONO { get; set; }
        public int DIFERENCA_COLOR { get; set; }
    }
}
