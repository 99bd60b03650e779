/*
 * Stores and reads BILHETADOR rows, and records which server last delivered data and when. Each
 * method opens its own context and reports failure as false or null instead of throwing.
 */
using BraraDor;
using System;
using System.Linq;

namespace WELMERA.Bilhetador
{
    public class BilhetadorDAO
    {
        public bool inserirBilhetador(BILHETADOR bil, int idUsuario)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                db.BILHETADORs.Add(bil);
                db.SaveChanges();

                return true;
            }
            catch
            {
                return false;
            }
        }

        public BILHETADOR obterBilhetador(int idProjeto)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // If a project has several rows, the first one found is returned, with no ordering
                // applied.
                return db.BILHETADORs.Where(b => b.PROJETO_ID == idProjeto).FirstOrDefault();
            }

            catch
            {                
                return null;
            }

        }

        public BILHETADOR obterBilhetadorIdBilhetador(int idBilhetador)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                return db.BILHETADORs.Where(b => b.BILHETADOR_ID == idBilhetador).FirstOrDefault();
            }

            catch
            {                
                return null;
            }
        }

        public bool atualizaDadosBilhetador(int idBilhetador, string Servidor, DateTime DataHora)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // An unknown id makes bilhetador null; the assignment below throws and false is
                // returned.
                var bilhetador = db.BILHETADORs.Where(b => b.BILHETADOR_ID == idBilhetador).FirstOrDefault();
                bilhetador.BILHETADOR_SERVIDOR = Servidor;
                // DataHora is stored exactly as the caller passes it.
                bilhetador.BILHETADOR_SERVIDOR_ULT_RECEBIMENTO = DataHora;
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
