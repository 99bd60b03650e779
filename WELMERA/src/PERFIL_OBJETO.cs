/*
 * Joins one PERFIL to one OBJETO and carries an integer FUNCIONALIDADE value for that pair.
 */
namespace WELMERA
{
    public partial class PERFIL_OBJETO
    {
        public int PERFIL_ID { get; set; }
        public int OBJETO_ID { get; set; }
        public int FUNCIONALIDADE { get; set; }
    
        public virtual OBJETO OBJETO { get; set; }
        public virtual PERFIL PERFIL { get; set; }
    }
}
