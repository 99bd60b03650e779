/*
 * Holds a call together with its last recorded action and that action's date, plus client,
 * location, queue, serial and problem text. DATA_ABERTURA and DATA_ULT_ACAO are non-nullable and
 * read DateTime.MinValue until set.
 */
namespace BraraDor
{
    using System;
    
    public class CHAMADO_SEM_ACAO
    {
        public CHAMADO_SEM_ACAO(int _CHAMADO_ID)
        {
        }
        public CHAMADO_SEM_ACAO() { }
        
        public int CHAMADO_ID { get; set; }
        public string CLIENTE { get; set; }
        public string LOCAL_NOME { get; set; }
        public string FILA_NOME { get; set; }
        public string INVENTARIO_SERIAL { get; set; }
        public DateTime DATA_ABERTURA { get; set; }
        public string CHAMADO_ULTIMA_ACAO { get; set; }
        public DateTime DATA_ULT_ACAO { get; set; }
        public string PROBLEMA { get; set; }
    }
}
