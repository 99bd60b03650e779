/*
 * Create, read, update and delete access for ALERTA rows, plus the TIPO_ALERTA lookup list, each
 * method using a fresh LORNEVIKEntities context. Failures never reach the caller as exceptions:
 * writes report false and reads report null. No log rows are written here, even where an idUsuario
 * is passed in.
 */
using BraraDor;
using System.Collections.Generic;
using System.Linq;

namespace WELMERA.Alerta
{
    public class AlertaDAO
    {
        public bool inserirAlerta(ALERTA obj)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                db.ALERTAs.Add(obj);
                db.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Email, type and project are copied; other fields of the passed alert are ignored. An
        /// unknown id throws and yields false.
        /// </summary>
        public bool atualizarAlerta(ALERTA objAlerta, int idUsuario)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                var alerta = db.ALERTAs.Where(c => c.ALERTA_ID == objAlerta.ALERTA_ID).FirstOrDefault();
                alerta.ALERTA_EMAIL = objAlerta.ALERTA_EMAIL;
                alerta.TIPO_ALERTA_ID = objAlerta.TIPO_ALERTA_ID;
                alerta.PROJETO_ID = objAlerta.PROJETO_ID;
                db.SaveChanges();
                return true;
            }
            catch
            {

                return false;
            }
        }
        public bool deletarAlerta(int idAlerta, int idUsuario)
        {
            try
            {
                
                LORNEVIKEntities db = new LORNEVIKEntities();
                // An unknown id gives null here, Remove then throws, and the method returns false.
                var alerta = db.ALERTAs.Where(c => c.ALERTA_ID == idAlerta).FirstOrDefault();
                db.ALERTAs.Remove(alerta);
                db.SaveChanges();
                return true;
            }
            catch
            {

                return false;
            }
        }
        public ALERTA obterlerta(int idAlerta)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // Null for an unknown id or on error.
                var alerta = db.ALERTAs.Where(c => c.ALERTA_ID == idAlerta).FirstOrDefault();
                return alerta;
            }
            catch
            {

                return null;
            }
        }
        public List<ALERTA> obterListAlerta(int? idTipoAlerta, int? idProjeto)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // A null filter matches every value. With a project given, alerts without a
                // project are included as well: idProjeto 5 returns the alerts of project 5 plus
                // those whose PROJETO_ID is null.
                var alerta = (from c in db.ALERTAs
                              where (idTipoAlerta == null || c.TIPO_ALERTA_ID == idTipoAlerta) && (idProjeto == null || idProjeto == c.PROJETO_ID || c.PROJETO_ID == null)
                              select c
                            ).ToList();
                return alerta;
            }
            catch
            {

                return null;
            }
        }

        public List<TIPO_ALERTA> obterListTipoAlerta()
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                var aleta = (from c in db.TIPO_ALERTA
                             select c).ToList();
                return aleta;
            }
            catch
            {

                return null;
            }
        }
    }
}
