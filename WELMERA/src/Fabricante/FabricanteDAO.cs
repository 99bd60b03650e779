namespace WELMERA.Fabricante
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Manufacturers are added, looked up, updated and switched off, and are never deleted.
    /// </summary>
    public class FabricanteDAO
    {
        /// <summary>
        /// Método que insere um fabricante na base
        /// </summary>
        /// <param name="objFabricante"></param>
        /// <returns>Int</returns>
        public int inserirFabricante(FABRICANTE objFabricante)
        {
            try
            {
                // After SaveChanges, Entity Framework fills in the database-generated
                // FABRICANTE_ID on the same object, which is why it is returned.
                LORNEVIKEntities db = new LORNEVIKEntities();
                db.FABRICANTE.Add(objFabricante);
                db.SaveChanges();
                return objFabricante.FABRICANTE_ID;
            }
            catch
            {
                // A zero result means the insert failed. Callers need to treat 0 as "no id".
                return 0;
            }
        }

        /// <summary>
        /// Método que retorna um fabricante de acordo com o ID
        /// </summary>
        /// <param name="idFabricante"></param>
        /// <returns>FABRICANTE</returns>
        public FABRICANTE obterFabricante(int idFabricante)
        {
            try
            {
                
                LORNEVIKEntities db = new LORNEVIKEntities();
                // Returns null both when no manufacturer has this id and when the query fails.
                FABRICANTE result = db.FABRICANTE.Where(p => p.FABRICANTE_ID == idFabricante).FirstOrDefault();
                return result;

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Método que retornar uma lista de fabricantes de acordo com o status de ativo e no nome do fabricante
        /// </summary>
        /// <param name="nome">Nome do fabricante</param>
        /// <returns>List(FABRICANTE)</returns>
        public List<FABRICANTE> obterFabricantesAtivos(string nome)
        {
            try
            {
                
                LORNEVIKEntities db = new LORNEVIKEntities();
                // Contains becomes a LIKE '%nome%' match in SQL, so an empty name matches every
                // active manufacturer. The results are sorted by description.
                List<FABRICANTE> result = db.FABRICANTE.Where(p => p.FABRICANTE_ATIVO == true && p.FABRICANTE_DESCRICAO.Contains(nome)).OrderBy(p => p.FABRICANTE_DESCRICAO).ToList();
                return result;

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Método que desativa o fabricante, ou seja muda seu status de ativo para false
        /// </summary>
        /// <param name="idFabricante"></param>
        /// <returns>Boolean</returns>
        public bool desativarFabricante(int idFabricante)
        {
            try
            {
                
                LORNEVIKEntities db = new LORNEVIKEntities();
                // A missing id leaves objFab null. Setting the flag then throws and the method
                // returns false.
                FABRICANTE objFab = db.FABRICANTE.Where(p => p.FABRICANTE_ID == idFabricante).FirstOrDefault();
                objFab.FABRICANTE_ATIVO = false;
                db.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Método que atualiza um fabricante
        /// </summary>
        /// <param name="objFabricante"></param>
        /// <returns>Boolean</returns>
        public bool atualizarFabricante(FABRICANTE objFabricante)
        {
            try
            {
                
                LORNEVIKEntities db = new LORNEVIKEntities();
                // The current row is reloaded and only its description is copied from the
                // argument. Every other field of objFabricante is ignored, including the active
                // flag.
                FABRICANTE objFab = db.FABRICANTE.Where(p => p.FABRICANTE_ID == objFabricante.FABRICANTE_ID).FirstOrDefault();
                objFab.FABRICANTE_DESCRICAO = objFabricante.FABRICANTE_DESCRICAO;
                db.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
