/*
 * Persists LOG entities and runs the P_MANUT routine, each call on its own new LORNEVIKEntities
 * instance, with any exception caught and dropped so neither public method ever reports failure to
 * its caller.
 */
using System;

namespace WELMERA.Seguranca
{
    public class LogDAO
    {
        public LogDAO()
        {
        }
        public void inserirLog(LOG Log)
        {
            try
            {
                LORNEVIKEntities _oLORNEVIKEntities = new LORNEVIKEntities();

                _oLORNEVIKEntities.LOGs.Add(Log);
                // Add only stages the row in the context; SaveChanges is what writes it.
                _oLORNEVIKEntities.SaveChanges();
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Manutenção em log
        /// </summary>
        public void Manutencao()
        {
            try
            {
                LORNEVIKEntities _oLORNEVIKEntities = new LORNEVIKEntities();

                _oLORNEVIKEntities.P_MANUT();
            }
            catch
            {
            }
        }

    }
}
