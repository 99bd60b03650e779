/*
 * Stores FERIADO holiday rows and looks them up by calendar day at one of three levels: city,
 * state or country. The three level queries compare only day and month, so a holiday stored with
 * any year applies every year. Their null checks keep the levels apart: a row tied to a city is
 * never found by the state or country query. Each call uses its own context and maps exceptions to
 * false or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELMERA.Chamados
{
    public class FeriadoDAO
    {
        public bool inserirFeriado(FERIADO objFeriado)
        {
            try
            {
                LORNEVIKEntities contexto = new LORNEVIKEntities();
                contexto.FERIADOes.Add(objFeriado);
                contexto.SaveChanges();
                // The insert counts as successful only when a positive FERIADO_ID was generated
                // and written back after SaveChanges.
                if (objFeriado.FERIADO_ID > 0) return true;
                else return false;
            }
            catch
            {
                return false;
            }
        }

        public FERIADO ObterFeriado(int idFeriado)
        {
            try
            {
                LORNEVIKEntities contexto = new LORNEVIKEntities();
                FERIADO grupo = contexto.FERIADOes.Where(grp => grp.FERIADO_ID == idFeriado).FirstOrDefault();
                return grupo;
            }
            catch
            {
                return null;
            }
        }

        public List<FERIADO> ObterListaFeriados()
        {
            try
            {
                LORNEVIKEntities contexto = new LORNEVIKEntities();
                List<FERIADO> lstGrupos = contexto.FERIADOes.Select(grp => grp).ToList();
                return lstGrupos;
            }
            catch
            {
                return null;
            }
        }

        public bool ApagarFeriado(int idFeriado)
        {
            try
            {
                LORNEVIKEntities contexto = new LORNEVIKEntities();
                FERIADO grupo = contexto.FERIADOes.Where(grp => grp.FERIADO_ID == idFeriado).FirstOrDefault();
                // Holidays are hard-deleted; an id with no row returns true without saving.
                if (grupo != null)
                {
                    contexto.FERIADOes.Remove(grupo);
                    contexto.SaveChanges();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public FERIADO ObterFeriadoCidade(DateTime dtData, int idCidade)
        {
            try
            {
                LORNEVIKEntities contexto = new LORNEVIKEntities();
                // The year is ignored: a row whose FERIADO_DATA has Day 15 and Month 11 matches
                // any dtData with those two values. ESTADO_ID and PAIS_ID are not checked here.
                FERIADO grupo = contexto.FERIADOes.Where(grp => grp.FERIADO_DATA.Day == dtData.Day && grp.FERIADO_DATA.Month == dtData.Month && grp.CIDADE_ID == idCidade).FirstOrDefault();
                return grupo;
            }
            catch
            {
                return null;
            }
        }

        public FERIADO ObterFeriadoEstado(DateTime dtData, int idEstado)
        {
            try
            {
                LORNEVIKEntities contexto = new LORNEVIKEntities();
                // CIDADE_ID == null restricts the match to state-wide rows, so a city holiday in
                // the same state on the same day gives null here.
                FERIADO grupo = contexto.FERIADOes.Where(grp => grp.FERIADO_DATA.Day == dtData.Day && grp.FERIADO_DATA.Month == dtData.Month && grp.CIDADE_ID == null && grp.ESTADO_ID == idEstado).FirstOrDefault();
                return grupo;
            }
            catch
            {
                return null;
            }
        }

        public FERIADO ObterFeriadoPais(DateTime dtData, int idPais)
        {
            try
            {
                LORNEVIKEntities contexto = new LORNEVIKEntities();
                // Both CIDADE_ID and ESTADO_ID must be null, so only country-wide rows match.
                FERIADO grupo = contexto.FERIADOes.Where(grp => grp.FERIADO_DATA.Day == dtData.Day && grp.FERIADO_DATA.Month == dtData.Month && grp.CIDADE_ID == null && grp.ESTADO_ID == null && grp.PAIS_ID == idPais).FirstOrDefault();
                return grupo;
            }
            catch
            {
                return null;
            }
        }
    }
}
