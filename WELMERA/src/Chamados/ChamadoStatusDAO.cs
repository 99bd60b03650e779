/*
 * Manages the CHAMADO_STATUS lookup table with create, read, update and hard delete, and also
 * lists the CHAMADO_1_ATENDIMENTO_ACAO rows. Each call opens its own LORNEVIKEntities context and
 * turns any exception into false or null.
 */
using System.Collections.Generic;
using System.Linq;

namespace WELMERA.Chamados
{
    public class ChamadoStatusDAO
    {
        public bool inserirChamadoStatus(CHAMADO_STATUS objStatus)
        {
            try
            {
                LORNEVIKEntities contexto = new LORNEVIKEntities();
                contexto.CHAMADO_STATUS.Add(objStatus);
                contexto.SaveChanges();
                // After SaveChanges, Entity Framework writes any store-generated key back into
                // objStatus, so a positive CHAMADO_STATUS_ID is taken as proof that the row was
                // stored.
                if (objStatus.CHAMADO_STATUS_ID > 0) return true;
                else return false;
            }
            catch
            {
                return false;
            }
        }

        public CHAMADO_STATUS ObterChamadoStatus(int idStatus)
        {
            try
            {
                LORNEVIKEntities contexto = new LORNEVIKEntities();
                CHAMADO_STATUS grupo = contexto.CHAMADO_STATUS.Where(grp => grp.CHAMADO_STATUS_ID == idStatus).FirstOrDefault();
                return grupo;
            }
            catch
            {
                return null;
            }
        }

        public List<CHAMADO_STATUS> ObterListaChamadoStatus()
        {
            try
            {
                LORNEVIKEntities contexto = new LORNEVIKEntities();
                List<CHAMADO_STATUS> lstGrupos = contexto.CHAMADO_STATUS.Select(grp => grp).ToList();
                return lstGrupos;
            }
            catch
            {
                return null;
            }
        }

        public List<CHAMADO_STATUS> ObterListaChamadoStatusAtivo()
        {
            try
            {
                LORNEVIKEntities contexto = new LORNEVIKEntities();
                // Ids 4, 6 and 8 are left out of the list; every other status is returned,
                // including any added later.
                List<CHAMADO_STATUS> lstGrupos = contexto.CHAMADO_STATUS.Where(grp => grp.CHAMADO_STATUS_ID != 4 && grp.CHAMADO_STATUS_ID != 6 && grp.CHAMADO_STATUS_ID != 8).ToList();
                return lstGrupos;
            }
            catch
            {
                return null;
            }
        }

        public bool AtualizarChamadoStatus(CHAMADO_STATUS objGrp)
        {
            try
            {
                LORNEVIKEntities contexto = new LORNEVIKEntities();
                CHAMADO_STATUS statu = contexto.CHAMADO_STATUS.Where(grp => grp.CHAMADO_STATUS_ID == objGrp.CHAMADO_STATUS_ID).FirstOrDefault();
                // An unknown id is not an error: nothing is saved and true is still returned. Only
                // the description is copied from objGrp.
                if (statu != null)
                {
                    statu.CHAMADO_STATUS_DESCRICAO = objGrp.CHAMADO_STATUS_DESCRICAO;
                    contexto.SaveChanges();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool ApagarChamadoStatus(int idChamadoStatus)
        {
            try
            {
                LORNEVIKEntities contexto = new LORNEVIKEntities();
                CHAMADO_STATUS statu = contexto.CHAMADO_STATUS.Where(grp => grp.CHAMADO_STATUS_ID == idChamadoStatus).FirstOrDefault();
                // Unlike GrupoAtendimentoDAO, which only clears the active flag, this removes the
                // row itself. A missing id still returns true, and any exception from SaveChanges
                // returns false.
                if (statu != null)
                {
                    contexto.CHAMADO_STATUS.Remove(statu);
                    contexto.SaveChanges();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public List<CHAMADO_1_ATENDIMENTO_ACAO> ObterListaAcoes()
        {
            try
            {
                LORNEVIKEntities contexto = new LORNEVIKEntities();
                // Select(grp => grp) is an identity projection, so this returns every action row,
                // unfiltered and in no fixed order.
                List<CHAMADO_1_ATENDIMENTO_ACAO> lstAcoes = contexto.CHAMADO_1_ATENDIMENTO_ACAO.Select(grp => grp).ToList();
                return lstAcoes;
            }
            catch
            {
                return null;
            }
        }
    }
}
