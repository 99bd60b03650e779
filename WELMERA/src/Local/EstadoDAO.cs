/*
 * Looks up ESTADO rows, either the states of one country or the state a given city belongs to,
 * each call on its own context and with errors returned as null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using System.Linq.Expressions;
using BraraDor;

namespace WELMERA.Local
{
    public class EstadoDAO
    {
        public List<ESTADO> ObterEstado(int? idPais)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();

                // A null idPais lists the states of every country.
                List<ESTADO> objLista = (from estado in DB.ESTADO
                                         where idPais == null || estado.PAIS_ID == idPais
                                         select estado).ToList();

                return objLista;
            }
            catch
            {
                return null;
            }
        }

        public ESTADO ObterEstadoCidade(int idCidade)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();

                // Joins through CIDADE.ESTADO_ID; an unknown city yields null, the same as a
                // caught error.
                ESTADO objEst = (from estado in DB.ESTADO
                               join cid in DB.CIDADE
                               on estado.ESTADO_ID equals cid.ESTADO_ID
                               where cid.CIDADE_ID == idCidade
                               select estado).FirstOrDefault();

                return objEst;
            }

            catch
            {
                return null;
            }
        }

    }
}
