/*
 * Stores and reads accessory types (TIPO_EQUIPAMENTO_ACESSORIO) and lists the ones fitted to a
 * queue during a period by joining through FILA_ACESSORIO. Each method uses a fresh
 * LORNEVIKEntities context and signals failure by returning false or null instead of throwing.
 */
using BraraDor;
using System;
using System.Linq;

namespace WELMERA.Faturamento
{
    public class TipoEquipamentoAcessorioDAO
    {

        public bool inserirAcessorio(TIPO_EQUIPAMENTO_ACESSORIO objTPAcessorio)
        {
            try
            {
                LORNEVIKEntities lornevik = new LORNEVIKEntities();

                lornevik.TIPO_EQUIPAMENTO_ACESSORIO.Add(objTPAcessorio);
                lornevik.SaveChanges();

                return true;
            }
            catch
            {
                return false;
            }
        }

        public TIPO_EQUIPAMENTO_ACESSORIO obterTipoEquipamentoAcessorio(int idTPAcessorio)
        {
            try
            {
                LORNEVIKEntities lornevik = new LORNEVIKEntities();

                // An unknown id also yields null, so a missing accessory and a failed query look
                // the same to the caller.
                TIPO_EQUIPAMENTO_ACESSORIO Acessorio = lornevik.TIPO_EQUIPAMENTO_ACESSORIO.Where(p => p.TIPO_EQUIPAMENTO_ACESSORIO_ID == idTPAcessorio).FirstOrDefault();
                 return Acessorio;
            }
            catch
            {
                return null;
            }
        }

        public System.Collections.Generic.List<TIPO_EQUIPAMENTO_ACESSORIO> obterTipoEquipamentoAcessorioFila (int idFila, DateTime dtInicio, DateTime dtFim)
        {
            try
            {
                LORNEVIKEntities lornevik = new LORNEVIKEntities();

                // Because && binds tighter than ||, an accessory of the queue matches if it was
                // removed on or after dtInicio, or if it has no removal date and was installed
                // before dtFim. With a window from T1 to T2, an accessory removed before T1 is
                // left out, and one still fitted that was installed after T2 is also left out.
                System.Collections.Generic.List<TIPO_EQUIPAMENTO_ACESSORIO> lista = (from p in lornevik.TIPO_EQUIPAMENTO_ACESSORIO
                                                                                      join fa in lornevik.FILA_ACESSORIO
                                                                                      on p.TIPO_EQUIPAMENTO_ACESSORIO_ID equals fa.TIPO_EQUIPAMENTO_ACESSORIO_ID
                                                                                      where fa.FILA_ID == idFila && (dtInicio <= fa.FILA_ACESSORIO_DATA_RETIRADA || fa.FILA_ACESSORIO_DATA_RETIRADA == null && fa.FILA_ACESSORIO_DATA_INSTALACAO < dtFim)
                                                                                      select p).ToList();


                return lista;
            }
            catch
            {
                return null;
            }
        }



    }
}
