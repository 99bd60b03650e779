/*
 * Reads and updates USUARIO_BILHETAGEM rows, finding users by login, project, cost centre id or
 * card value. Login lookups ignore case and surrounding spaces, while the card lookup compares
 * exactly. The two update methods load the row in their own context, change one field and save.
 * When no row matches, they save nothing and still return true, so true does not prove that a row
 * was changed.
 */
using BraraDor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELMERA.BilhetagemLogica
{
    public class UsuarioBilhetagemDAO
    {        

        public USUARIO_BILHETAGEM inserirUsuarioBilhetagem(USUARIO_BILHETAGEM usuarioBil)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                db.USUARIO_BILHETAGEM.Add(usuarioBil);
                db.SaveChanges();

                // The same instance is returned after saving, or null if adding or saving threw.
                return usuarioBil;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public USUARIO_BILHETAGEM ObterUsuarioBilhetagem(string Login, int idProjeto)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // Both sides are upper-cased and trimmed, so " abc " matches "ABC"; the first
                // match within the project is returned.
                return db.USUARIO_BILHETAGEM.Where(u => u.USUARIO_BILHEATEGM_LOGIN.ToUpper().Trim() == Login.ToUpper().Trim()
                    && u.PROJETO_ID == idProjeto).FirstOrDefault();
            }
            catch
            {

                return null;
            }
        }

        public List<USUARIO_BILHETAGEM> ObterUsuarioBilhetagem(int idCentrCusto)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                return db.USUARIO_BILHETAGEM.Where(u => u.CENTRO_CUSTO_CLIENTE_ID == idCentrCusto).ToList();
            }
            catch
            {

                return null;
            }
        }


        public bool AtualizarUsuario(int? idCentroCusto, int idUsuarioBilhetagem)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();

                var usuarioBilhetagem = db.USUARIO_BILHETAGEM.Where(u => u.USUARIO_BILHETAGEM_ID == idUsuarioBilhetagem).FirstOrDefault();
                

                if (usuarioBilhetagem != null)
                {
                    // A null idCentroCusto is stored as given, which removes the cost centre link.
                    usuarioBilhetagem.CENTRO_CUSTO_CLIENTE_ID = idCentroCusto;
                }

                // This runs even when no row matched; nothing is saved then, but the method still
                // returns true.
                db.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public string obtemLoginCartao(string cartao)
        {
            try
            {

                LORNEVIKEntities db = new LORNEVIKEntities();

                // An exact comparison, with no case folding or trimming, unlike the login lookups.
                USUARIO_BILHETAGEM usuarioBilhetagem = db.USUARIO_BILHETAGEM.Where(u => u.USUARIO_BILHETAGEM_CARTAO == cartao).FirstOrDefault();

                if (usuarioBilhetagem != null)
                {
                    return usuarioBilhetagem.USUARIO_BILHEATEGM_LOGIN;
                }
                else
                {
                    // The empty login stands for both not found and, below, an error.
                    return string.Empty;
                }
            }
            catch
            {
                return string.Empty;
            }
        }

        public USUARIO_BILHETAGEM ObterUsuarioBilhetagem(string Login)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // There is no project filter, so when the same login exists in several projects
                // the first row found is returned.
                return db.USUARIO_BILHETAGEM.Where(u => u.USUARIO_BILHEATEGM_LOGIN.ToUpper().Trim() == Login.ToUpper().Trim()).FirstOrDefault();
            }
            catch { return null; }
        }


        public bool gravarCartao(string login ,string cartao)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // Matches the login across all projects, like the overload above, and only the
                // first match receives the card.
                var usuarioBilhetagem = db.USUARIO_BILHETAGEM.Where(u => u.USUARIO_BILHEATEGM_LOGIN.ToUpper().Trim() == login.ToUpper().Trim()).FirstOrDefault();
                if (usuarioBilhetagem != null)
                {
                    usuarioBilhetagem.USUARIO_BILHETAGEM_CARTAO = cartao;
                }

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
