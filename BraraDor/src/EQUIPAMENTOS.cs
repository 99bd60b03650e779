/*
 * Lists one piece of equipment with its location, project, queue, serial and status text, plus
 * four int levels named after the black, cyan, magenta and yellow colours.
 */
namespace BraraDor
{
    using System;
    
    public class EQUIPAMENTOS
    {
        public EQUIPAMENTOS()
        {

        }

        public string LOCAL { get; set; }
        public string PROJETO { get; set; }
        public System.DateTime DATA { get; set; }
        public string DESCRICAO { get; set; }
        public string FILA_NOME { get; set; }
        public string SERIAL { get; set; }
        public string ATIVO { get; set; }
        public int PRETO { get; set; }
        public int CIANO { get; set; }
        public int MAGENTA { get; set; }
        public  int AMARELO { get; set; }
    }
}
