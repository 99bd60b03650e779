/*
 * Link record joining one FILA to one USUARIO by key and by reference, and nothing here stops the
 * same pair from appearing twice.
 */
namespace WELMERA
{
    public class FILA_APROVACAO
    {
        public int FILA_APROVACAO_ID { get; set; }
        public int FILA_ID { get; set; }
        public int USUARIO_ID { get; set; }
    
        public virtual FILA FILA { get; set; }
        public virtual USUARIO USUARIO { get; set; }
    }
}
