/*
 * Manages SLA rows through LORNEVIKEntities: insert, lookup by ID or by project, priority group
 * and call type, deactivation, active lists per project or for system and project call types, and
 * field-by-field updates. Every method opens its own context and maps any exception to false or
 * null. Deactivation only clears SLA_ATIVO, and the list methods keep only rows where it is true,
 * so deactivated SLAs drop out of lists while the ID and combination lookups still return them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;


namespace WELMERA.Chamados
{
    public class SLADAO
    {

        public bool inserirSLA(SLA objSLA, int idUsuario)
        {
            try
            {
                LORNEVIKEntities dbContext = new LORNEVIKEntities();
                SLA slaO = dbContext.SLAs.Add(objSLA);             
                dbContext.SaveChanges();
                // True means SaveChanges did not throw; the generated SLA_ID is not checked.
                return true;
            }
            catch
            {
                return false;
            }
        }




        public SLA obterSLA(int idSLA)
        {
            try
            {
                LORNEVIKEntities dbContext = new LORNEVIKEntities();
                SLA objSLA = dbContext.SLAs.Where(c => c.SLA_ID == idSLA).FirstOrDefault();
                return objSLA;
            }
            catch
            {
                return null;
            }
        }

        public SLA obterSLA(int idProjeto, int? idPrioridade, int idTipoChamado)
        {
            try
            {
                LORNEVIKEntities dbContext = new LORNEVIKEntities();
                // A null idPrioridade disables the priority filter, so (5, null, 2) matches any
                // SLA of project 5 with call type 2. FirstOrDefault with no ordering leaves the
                // choice among several matches to the database, and inactive rows are not
                // excluded.
                SLA objSLA = dbContext.SLAs.Where(c => c.PROJETO_ID == idProjeto && (idPrioridade == null ||  c.GRUPO_PRIORIDADE_ID == idPrioridade) && c.TIPO_CHAMADO_ID == idTipoChamado).FirstOrDefault();
                return objSLA;
            }
            catch
            {
                return null;
            }
        }

        public bool desativarSLA(int idSLA, int idUsuario)
        {
            try
            {
                LORNEVIKEntities dbContext = new LORNEVIKEntities();
                SLA objSLA = dbContext.SLAs.Where(c => c.SLA_ID == idSLA).FirstOrDefault();
                if (objSLA != null)
                {
                    objSLA.SLA_ATIVO = false;
                    
                }
                // SaveChanges runs even when no row matched, so an unknown idSLA still returns
                // true.
                dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }


        public List<SLA> obterListaSLA(int idProjeto)
        {
            try
            {
                LORNEVIKEntities dbContext = new LORNEVIKEntities();
                List<SLA> lstSla = dbContext.SLAs.Where(c => c.PROJETO_ID == idProjeto && c.SLA_ATIVO == true).ToList();
                return lstSla;
            }
            catch
            {
                return null;
            }
        }

        public List<SLA> obterListaSLASistema()
        {
            try
            {
                LORNEVIKEntities dbContext = new LORNEVIKEntities();
                // The description is upper-cased and trimmed before comparing, so ' Sistema '
                // matches 'SISTEMA'.
                List<SLA> lstSla = dbContext.SLAs.Where(c => (c.TIPO_CHAMADO.TIPO_CHAMADO_DESCRICAO.ToUpper().Trim() == "PROJETO" || c.TIPO_CHAMADO.TIPO_CHAMADO_DESCRICAO.ToUpper().Trim() == "SISTEMA") && c.SLA_ATIVO == true).ToList();
                return lstSla;
            }
            catch
            {
                return null;
            }
        }

        public bool AtualizarSLA(SLA objSla)
        {
            try
            {
                LORNEVIKEntities dbContext = new LORNEVIKEntities();
                SLA objSlaUpdate = dbContext.SLAs.Where(grp => grp.SLA_ID == objSla.SLA_ID).FirstOrDefault();
                if (objSlaUpdate != null)
                {
                    // Ten fields are copied; SLA_ID and SLA_ATIVO keep their stored values, so an
                    // update never reactivates a deactivated SLA, and a missing row still returns
                    // true.
                    objSlaUpdate.GRUPO_PRIORIDADE_ID = objSla.GRUPO_PRIORIDADE_ID;
                    objSlaUpdate.PROJETO_ID = objSla.PROJETO_ID;
                    objSlaUpdate.SLA_DESCRICAO = objSla.SLA_DESCRICAO;
                    objSlaUpdate.SLA_HORARIO_FIM_TURNO = objSla.SLA_HORARIO_FIM_TURNO;
                    objSlaUpdate.SLA_HORARIO_INICIO_TURNO = objSla.SLA_HORARIO_INICIO_TURNO;
                    objSlaUpdate.SLA_MULTA = objSla.SLA_MULTA;
                    objSlaUpdate.SLA_PARADA_ALMOCO = objSla.SLA_PARADA_ALMOCO;
                    objSlaUpdate.SLA_TEMPO = objSla.SLA_TEMPO;
                    objSlaUpdate.TIPO_CHAMADO_ID = objSla.TIPO_CHAMADO_ID;
                    objSlaUpdate.SLA_TEMPO_1_ATENDIMENTO = objSla.SLA_TEMPO_1_ATENDIMENTO;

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
