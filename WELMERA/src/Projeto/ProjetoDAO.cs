/*
 * Creates, reads, updates and deactivates PROJETO rows and builds per-project counts, opening a
 * new LORNEVIKEntities context in each method. desativarProjeto only sets PROJETO_ATIVO to false.
 * The list queries and obterResume keep only active projects, while the id and bilhetador lookups
 * return a project whatever its state. Every method swallows exceptions and returns 0, null or
 * false instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraraDor;

namespace WELMERA.Projeto
{
    public class ProjetoDAO
    {
        public int inserirProjeto(PROJETO objProjeto)
        {
            try
            {
                LORNEVIKEntities entity = new LORNEVIKEntities();
                entity.PROJETO.Add(objProjeto);
                entity.SaveChanges();
                // The value is read after SaveChanges, so any database-generated key is already
                // set. 0 means the insert failed.
                return objProjeto.PROJETO_ID;
            }
            catch
            {
                return 0;
            }
        }

        public PROJETO obterProjeto(int idProjeto)
        {
            try
            {
                LORNEVIKEntities entity = new LORNEVIKEntities();
                PROJETO Pro = entity.PROJETO.Where(p => p.PROJETO_ID == idProjeto).FirstOrDefault();
                return Pro;
            }
            catch
            {
                return null;
            }
        }

        public PROJETO obterProjetoBilhetador(int idBilhetador)
        {
            try
            {
                LORNEVIKEntities entity = new LORNEVIKEntities();
                // The project key is cast to int? so that both join keys have the same type as
                // BILHETADOR.PROJETO_ID. A bilhetador with a null PROJETO_ID never matches.
                PROJETO Pro = entity.PROJETO.Join(entity.BILHETADORs, p => (int?)p.PROJETO_ID, b => b.PROJETO_ID,
                    (p, b) => new { p, b }).Where(b => b.b.BILHETADOR_ID == idBilhetador).Select(h => h.p).FirstOrDefault();
                return Pro;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public List<PROJETO> obterProjeto(int? idCliente, string nome)
        {
            try
            {
                LORNEVIKEntities entity = new LORNEVIKEntities();
                // A null idCliente drops the client filter, and Contains becomes a substring match
                // on the name. Example: null and "Sul" return every active project whose name
                // contains "Sul", sorted by name.
                List<PROJETO> lstPro = entity.PROJETO.Where(p => ((idCliente == null) || (p.CLIENTE_ID == idCliente)) && p.PROJETO_NOME.Contains(nome) && p.PROJETO_ATIVO==true).Distinct().OrderBy(p=>p.PROJETO_NOME).ToList();
                return lstPro;
            }
            catch
            {
                return null;
            }

        }


        public bool desativarProjeto(int idProjeto)
        {
            try
            {
                LORNEVIKEntities entity = new LORNEVIKEntities();
                PROJETO objPro = entity.PROJETO.Where(p => p.PROJETO_ID == idProjeto).FirstOrDefault();
                // If no project has this id, objPro is null, the assignment throws and the catch
                // returns false.
                objPro.PROJETO_ATIVO = false;
                entity.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool AtualizarProjeto(PROJETO objPro)
        {
            try
            {
                LORNEVIKEntities entity = new LORNEVIKEntities();
                // Only the four fields below are overwritten, so PROJETO_ATIVO keeps its stored
                // value. A missing id returns false.
                PROJETO pro = entity.PROJETO.Where(p => p.PROJETO_ID == objPro.PROJETO_ID).FirstOrDefault();
                if (pro != null)
                {
                    pro.PROJETO_CNPJ_FATURAMENTO = objPro.PROJETO_CNPJ_FATURAMENTO;
                    pro.CLIENTE_ID = objPro.CLIENTE_ID;
                    pro.PROJETO_NOME = objPro.PROJETO_NOME;
                    pro.PROJETO_APROVACAO_TIPO = objPro.PROJETO_APROVACAO_TIPO;
                    entity.SaveChanges();
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        public List<PROJETO> ObterListaProjetoUsuario(int idUsuario)
        {
            try
            {
                LORNEVIKEntities entity = new LORNEVIKEntities();
                
                // The inner join keeps projects linked to the user through USUARIO_PROJETO.
                // Distinct collapses repeats when the same link appears more than once.
                List<PROJETO> lstPJ = entity.PROJETO.Join(entity.USUARIO_PROJETO, p => p.PROJETO_ID, u => u.PROJETO_ID, (p, u) => new {p,u}).Where(h=>idUsuario== h.u.USUARIO_ID && h.p.PROJETO_ATIVO==true).Select(h=>h.p).Distinct().OrderBy(p=>p.PROJETO_NOME).ToList();
                return lstPJ;
            }
            catch
            {
                return null;
            }

        }

        public List<PROJETO> ObterListaProjetoUsuario(int? idCliente, int idUsuario)
        {
            try
            {
                LORNEVIKEntities entity = new LORNEVIKEntities();

                // This matches the single-argument overload, except that a non-null idCliente also
                // restricts results to that client.
                List<PROJETO> lstPJ = entity.PROJETO.Join(entity.USUARIO_PROJETO, p => p.PROJETO_ID, u => u.PROJETO_ID, (p, u) => new { p, u }).Where(h => idUsuario == h.u.USUARIO_ID && h.p.PROJETO_ATIVO == true && ((idCliente==null)||(h.p.CLIENTE_ID==idCliente))).Select(h => h.p).Distinct().OrderBy(p => p.PROJETO_NOME).ToList();
                return lstPJ;
            }
            catch(Exception)
            {
                return null;
            }

        }
        
        public System.Collections.IList obterResume()
        {
            try
            {
                LORNEVIKEntities entity = new LORNEVIKEntities();
                // The inner join reaches FILA through LOCAL.AGRUPAMENTO.PROJETO_ID, so only active
                // projects with at least one active fila appear. Grouping by name and id makes
                // qtde the count of active filas. Example: 3 active filas and 1 inactive give qtde
                // 3. chamados and solicitacoes are always 0.
                var lstResume = entity.PROJETO.Join(entity.FILA,
                        p => p.PROJETO_ID,
                        f => f.LOCAL.AGRUPAMENTO.PROJETO_ID,
                        (p, f) => new { p, f })
                    .Where(h=>h.p.PROJETO_ATIVO==true && h.f.FILA_ATIVO==true).GroupBy(g => new { g.p.PROJETO_NOME, g.p.PROJETO_ID },g=>g.p)
                    .Select(g => new { g.Key.PROJETO_NOME,g.Key.PROJETO_ID, qtde=g.Count(), chamados=0, solicitacoes=0 })
                    .ToList();
                // The list of anonymous objects goes out as a non-generic IList because its
                // element type cannot be named in the signature.
                return lstResume;
            }
            catch
            {
                return null;
            }
        }

    }
}
