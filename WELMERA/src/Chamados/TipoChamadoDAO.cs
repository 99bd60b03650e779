/*
 * Manages TIPO_CHAMADO rows through LORNEVIKEntities: insert returning the new ID, lookup by ID or
 * by description, deletion, full or filtered listing, and updates of description and parent type.
 * Every method opens its own context and turns any exception into 0, null or false. Unlike SLA
 * deactivation, deletion removes the row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace WELMERA.Chamados
{
    public class TipoChamadoDAO
    {
        public int inserirTipoChamado(TIPO_CHAMADO objTipoChamado, int idUsuario)
        {
            try
            {
                LORNEVIKEntities dbContext = new LORNEVIKEntities();
                TIPO_CHAMADO tipoSalvo = dbContext.TIPO_CHAMADO.Add(objTipoChamado);
                dbContext.SaveChanges();

                // The key is read from the tracked entity after SaveChanges, once the generated
                // value has been filled in; the 0 from the catch signals that nothing was
                // inserted.
                return tipoSalvo.TIPO_CHAMADO_ID;
            }
            catch
            {
                return 0;
            }
        }

        public TIPO_CHAMADO obterTipoChamado(int idTipoChamado)
        {
            try
            {
                LORNEVIKEntities dbContext = new LORNEVIKEntities();
                TIPO_CHAMADO tipo = dbContext.TIPO_CHAMADO.Where(c => c.TIPO_CHAMADO_ID == idTipoChamado).FirstOrDefault();

                return tipo;
            }
            catch
            {
                return null;
            }
        }

        public TIPO_CHAMADO obterTipoChamado(string TipoChamadoDesc)
        {
            try
            {
                LORNEVIKEntities dbContext = new LORNEVIKEntities();
                // Both sides are trimmed and upper-cased, so ' projeto ' finds 'Projeto'; if
                // descriptions repeat, the first match is returned.
                TIPO_CHAMADO tipo = dbContext.TIPO_CHAMADO.Where(c => c.TIPO_CHAMADO_DESCRICAO.Trim().ToUpper() == TipoChamadoDesc.Trim().ToUpper()).FirstOrDefault();

                return tipo;
            }
            catch
            {
                return null;
            }
            
        }

        public bool ApagarTipoChamado(int idTipoChamado, int idUsuario)
        {
            try
            {
                LORNEVIKEntities dbCOntext = new LORNEVIKEntities();
                TIPO_CHAMADO objTipoChamado = dbCOntext.TIPO_CHAMADO.Where(c => c.TIPO_CHAMADO_ID == idTipoChamado).FirstOrDefault();
                // An unknown idTipoChamado gives null here, Remove rejects it with an exception,
                // and the catch returns false; unlike SLA updates, a missing row is reported.
                dbCOntext.TIPO_CHAMADO.Remove(objTipoChamado);
                dbCOntext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public List<TIPO_CHAMADO> obterListaTipoChamados()
        {
            try
            {
                LORNEVIKEntities dbContext = new LORNEVIKEntities();
                List<TIPO_CHAMADO> lstTipos = dbContext.TIPO_CHAMADO.Select(c => c).ToList();
                return lstTipos;
            }
            catch
            {
                return null;
            }
        }

        public List<TIPO_CHAMADO> obterListaTipoChamadosSemInstalacao()
        {
            try
            {
                LORNEVIKEntities dbContext = new LORNEVIKEntities();
                // Unlike the description lookup above, no Trim or ToUpper is applied here, so
                // whether case or spacing variants of the name are excluded depends on how the
                // database compares strings.
                List<TIPO_CHAMADO> lstTipos = dbContext.TIPO_CHAMADO.Where(c=>c.TIPO_CHAMADO_DESCRICAO != "Instalação").ToList();
                return lstTipos;
            }
            catch
            {
                return null;
            }
        }

        public bool AtualizarTipoChamado(TIPO_CHAMADO objGrp)
        {
            try
            {
                LORNEVIKEntities dbContext = new LORNEVIKEntities();
                TIPO_CHAMADO grupoEditar = dbContext.TIPO_CHAMADO.Where(grp => grp.TIPO_CHAMADO_ID == objGrp.TIPO_CHAMADO_ID).FirstOrDefault();
                if (grupoEditar != null)
                {
                    // Only the description and parent type ID are copied; a missing row is skipped
                    // and still returns true.
                    grupoEditar.TIPO_CHAMADO_DESCRICAO = objGrp.TIPO_CHAMADO_DESCRICAO;
                    grupoEditar.TIPO_CHAMADO_PAI_ID = objGrp.TIPO_CHAMADO_PAI_ID;
                    dbContext.SaveChanges();
                }

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
