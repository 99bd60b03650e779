/*
 * Membership row joining one USUARIO to one GRUPO_ATENDIMENTO, with its own id and both reference
 * properties.
 */
namespace WELMERA
{
    public class USUARIO_GRUPO
    {
        public int USUARIO_GRUPO_ID { get; set; }
        public int USUARIO_ID { get; set; }
        public int GRUPO_ATENDIMENTO_ID { get; set; }
    
        public virtual GRUPO_ATENDIMENTO GRUPO_ATENDIMENTO { get; set; }
        public virtual USUARIO USUARIO { get; set; }
    }
}
