/*
 * Manages PERFIL rows and the PERFIL_OBJETO grants linking profiles to objects, each method
 * opening its own Entity Framework context. Deleting a profile only clears its PERFIL_ATIVO flag.
 * ApagarAcessoPerfil removes every grant of a profile and SalvarAcessoPerfil adds one, so together
 * they can replace a grant set, each in its own save. Profile id 1 is handled specially when
 * listing: only that id sees itself listed.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace WELMERA.Seguranca
{
    public class PerfilDAO
    {
       
        /// <summary>
        /// After SaveChanges, Entity Framework writes the generated key back into objPerfil, so its
        /// PERFIL_ID is returned. The value 0 marks failure.
        /// </summary>
        public int inserirPerfil(PERFIL objPerfil)
        {
            try
            {
                var model = new LORNEVIKEntities();
                model.PERFILs.Add(objPerfil);
                model.SaveChanges();
                return objPerfil.PERFIL_ID; 
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// Metodo que obtem um objeto da tabela perfil
        /// </summary>
        public PERFIL ObterPerfil(int idPerfil)
        {
            try
            {
                var model = new LORNEVIKEntities();

                // Null when no profile has this id.
                var per = model.PERFILs.Where(per1 => per1.PERFIL_ID == idPerfil).FirstOrDefault();

                return per;
            }
            catch
            {


                return null;
            }

        }
        public Boolean AtualizarPerfil(PERFIL objPer)
        {
           try
            {
                var model = new LORNEVIKEntities();
                var Perfil = model.PERFILs.Where(per => per.PERFIL_ID == objPer.PERFIL_ID).FirstOrDefault();
                // A missing profile still yields true, so true does not confirm that a row
                // changed. Only the name is copied.
                if (Perfil != null)
                {
                    Perfil.PERFIL_NOME = objPer.PERFIL_NOME; 
                    model.SaveChanges(); 
                }
               
                return true;
              }
              catch
               {
                    return false;
               }
        }
        public Boolean ApagarPerfil(int idPerfil)
        {
            try
            {
                var model = new LORNEVIKEntities();
                var Perfil = model.PERFILs.Where(per => per.PERFIL_ID == idPerfil).FirstOrDefault();
                if (Perfil != null)
                {
                    // Soft delete: the row and its PERFIL_OBJETO grants stay in place.
                    Perfil.PERFIL_ATIVO = false;
                    model.SaveChanges();
                }

                return true;
            }
            catch
            {
                return false;
            }
        }
        public List<PERFIL> ObterlistaPerfil(Boolean? Ativos,int idPerfil)
        {
            try
            {
                // Ativos null applies no filter on active state. Example: Ativos=true with
                // idPerfil=5 returns active profiles except id 1, while idPerfil=1 returns all
                // active profiles.
                if (idPerfil == 1)
                {

                    var model = new LORNEVIKEntities();
                    var Perfil = model.PERFILs.Where(per => (Ativos == null || per.PERFIL_ATIVO == Ativos)).ToList();
                    return Perfil;
                }
                else
                {
                    var model = new LORNEVIKEntities();
                    var Perfil = model.PERFILs.Where(per => (Ativos == null || per.PERFIL_ATIVO == Ativos) && per.PERFIL_ID != 1).ToList();
                    return Perfil;
                }
            }
            catch
            {
                return null;
            }
        }

        public Boolean ApagarAcessoPerfil(int idPerfil)
        {
            try
            {
                var model = new LORNEVIKEntities();
                var lista = model.PERFIL_OBJETO.Where(per => per.PERFIL_ID == idPerfil).ToList();

                // All removals are committed by the single SaveChanges below. With no grants,
                // nothing is saved and the method still returns true.
                foreach (var v in lista)
                {
                    model.PERFIL_OBJETO.Remove(v);
                }
                model.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public Boolean SalvarAcessoPerfil(PERFIL_OBJETO per)
        {
            try
            {
                var model = new LORNEVIKEntities();
                // Any exception while saving, for example from a database key rule, is reported as
                // false.
                model.PERFIL_OBJETO.Add(per);
                model.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public Boolean ObjetoPerfil(int idPerfil,int idObjeto)
        {
            try
            {
                var model = new LORNEVIKEntities();
                // True when at least one row links the pair. A query exception also gives false,
                // so false means either no grant or a failed query.
                var lista = model.PERFIL_OBJETO.Where(c => c.PERFIL_ID == idPerfil && c.OBJETO_ID == idObjeto).ToList();
                if(lista != null && lista.Count > 0){
                    return true;
                }
                return false;
            }
            catch{
                return false;
            }
}
    }
}
