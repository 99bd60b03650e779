/*
 * Reads and writes OBJETO rows and reads MODULO rows through Entity Framework. Write methods
 * return true once SaveChanges succeeds and false on any exception. Read methods return null on
 * any exception, so a null list means the query failed, while an empty list means it ran and found
 * nothing. Two of the object queries and the second module query filter by profile through the
 * PERFIL_OBJETO link table.
 */
#region

using System.Collections.Generic;
using System.Linq;

#endregion

namespace WELMERA.Seguranca
{
    /// <summary>
    /// Each method creates its own LORNEVIKEntities context, so every call works on a fresh
    /// connection and saves independently of any other call.
    /// </summary>
    public class ObjetoDAO
    {
        /// <summary>
        /// Adds obj as a new row. Any exception from SaveChanges, such as a constraint failure, is
        /// caught and reported only as false.
        /// </summary>
        public bool inserirObjeto(OBJETO obj)
        {
            try
            {
                var modelo = new LORNEVIKEntities();
                modelo.OBJETOes.Add(obj);
                modelo.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool atualizaObjeto(OBJETO obj)
        {
            try
            {
                var modelo = new LORNEVIKEntities();
                // If no row has this id, objaltera is null and the next assignment throws, which
                // the catch turns into false. Only module, name and URL are copied; other columns
                // keep their stored values.
                var objaltera = modelo.OBJETOes.Where(o => o.OBJETO_ID == obj.OBJETO_ID).FirstOrDefault();
                objaltera.MODULO_ID = obj.MODULO_ID;
                objaltera.OBJETO_NOME = obj.OBJETO_NOME;
                objaltera.OBJETO_URL = obj.OBJETO_URL;
                modelo.SaveChanges();

                return true;
            }
            catch
            {
                return false;
            }
        }

        public List<OBJETO> obterListaObjeto()
        {
            try
            {
                var modelo = new LORNEVIKEntities();
                // The identity Select loads the entire table.
                var lista = modelo.OBJETOes.Select(o => o).ToList();
                return lista;
            }
            catch
            {
                return null;
            }
        }

        public List<OBJETO> obterListaObjeto(int idModulo, int idPerfil)
        {
            try
            {
                var modelo = new LORNEVIKEntities();
                // Inner join on OBJETO_ID, then keep pairs in module idModulo granted to idPerfil.
                // An object appears once per matching PERFIL_OBJETO row.
                var lista = modelo.OBJETOes.Join(modelo.PERFIL_OBJETO, o => o.OBJETO_ID, po => po.OBJETO_ID,
                                                 (o, po) => new {o, po}).Where(
                                                     c => c.o.MODULO_ID == idModulo && c.po.PERFIL_ID == idPerfil).Select(
                                                         c => c.o).ToList();
                return lista;
            }
            catch
            {
                return null;
            }
        }

        public OBJETO obterObjeto(int idObjeto)
        {
            try
            {
                var modelo = new LORNEVIKEntities();
                // Returns null both when no row matches and when the query throws.
                var obj = modelo.OBJETOes.Where(o => o.OBJETO_ID == idObjeto).FirstOrDefault();
                return obj;
            }
            catch
            {
                return null;
            }
        }

        public List<MODULO> obterListaModulo()
        {
            try
            {
                var modelo = new LORNEVIKEntities();
                var lista = modelo.MODULOes.Select(o => o).ToList();
                return lista;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Modules holding at least one object the profile is granted through PERFIL_OBJETO, in menu
        /// order; a null profile returns every module.
        /// </summary>
        public List<MODULO> obterListaModulo(int? idPerfil)
        {
            try
            {
                var modelo = new LORNEVIKEntities();
                // The null test is part of the query expression. A given profile becomes an
                // existence check against PERFIL_OBJETO for each module.
                var lista = modelo.MODULOes.Where(m => idPerfil == null
                                                       || modelo.PERFIL_OBJETO.Any(po => po.PERFIL_ID == idPerfil && po.OBJETO.MODULO_ID == m.MODULO_ID))
                                           .OrderBy(m => m.MODULO_ORDEM_MENU).ToList();
                return lista;
            }
            catch
            {
                return null;
            }
        }
    }
}
