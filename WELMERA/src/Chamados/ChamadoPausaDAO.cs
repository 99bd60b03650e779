/*
 * Reads and writes CHAMADO_PAUSA rows, the pause intervals recorded against a CHAMADO_ID, through
 * Entity Framework. Each method builds its own LORNEVIKEntities context, so no state is shared
 * between calls and each change is stored by that method's single SaveChanges. Every exception is
 * swallowed: bool methods report failure as false and query methods as null. For the single-row
 * lookups, null therefore means either no match or an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELMERA.Chamados
{
    public class ChamadoPausaDAO
    {
        public bool inserirPausa(CHAMADO_PAUSA obj)
        {
            try
            {
                LORNEVIKEntities contexto = new LORNEVIKEntities();
                contexto.CHAMADO_PAUSA.Add(obj);
                contexto.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool deletarPausa(int idPausa)
        {
            try
            {
                LORNEVIKEntities contexto = new LORNEVIKEntities();
                // With no matching id, pausa is null and the Remove call fails, so a missing pause
                // is reported as false through the catch rather than as success.
                CHAMADO_PAUSA pausa = contexto.CHAMADO_PAUSA.Where(c => c.CHAMADO_PAUSA_ID == idPausa).FirstOrDefault();
                contexto.CHAMADO_PAUSA.Remove(pausa);
                contexto.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public List<CHAMADO_PAUSA> ObterPausas(int idChamado)
        {
            try
            {
                LORNEVIKEntities contexto = new LORNEVIKEntities();
                List<CHAMADO_PAUSA> listPausas = contexto.CHAMADO_PAUSA.Where(c => c.CHAMADO_ID == idChamado).ToList();
                return listPausas;
            }
            catch
            {
                return null;
            }
        }

        public List<CHAMADO_PAUSA> ObterPausas(int idChamado, DateTime dtInicio)
        {
            try
            {
                LORNEVIKEntities contexto = new LORNEVIKEntities();
                // The comparison is strict: a pause whose CHAMADO_PAUSA_INICIO equals dtInicio is
                // left out.
                List<CHAMADO_PAUSA> listPausas = contexto.CHAMADO_PAUSA.Where(c => c.CHAMADO_ID == idChamado && c.CHAMADO_PAUSA_INICIO > dtInicio).ToList();
                return listPausas;
            }
            catch
            {
                return null;
            }
        }

        public CHAMADO_PAUSA ObterPausa(int idChamadoPausa)
        {
            try
            {
                LORNEVIKEntities contexto = new LORNEVIKEntities();
                CHAMADO_PAUSA pausa = contexto.CHAMADO_PAUSA.Where(c => c.CHAMADO_PAUSA_ID == idChamadoPausa).FirstOrDefault();
                return pausa;
            }
            catch
            {
                return null;
            }
        }

        public CHAMADO_PAUSA ObterPausaChamado(int idChamado)
        {
            try
            {
                LORNEVIKEntities contexto = new LORNEVIKEntities();
                // A pause is open while CHAMADO_PAUSA_FIM is null. There is no ordering, so if one
                // CHAMADO_ID has several open pauses, the query does not fix which one is
                // returned.
                CHAMADO_PAUSA listPausas = contexto.CHAMADO_PAUSA.Where(c => c.CHAMADO_ID == idChamado && c.CHAMADO_PAUSA_FIM == null).FirstOrDefault();
                return listPausas;
            }
            catch
            {
                return null;
            }
        }

        public List<CHAMADO_PAUSA> ObterListPausaChamado(int idChamado)
        {
            try
            {
                LORNEVIKEntities contexto = new LORNEVIKEntities();
                // Same filter as ObterPausas(int), so both return the same rows.
                List<CHAMADO_PAUSA> listPausas = contexto.CHAMADO_PAUSA.Where(c => c.CHAMADO_ID == idChamado).ToList();
                return listPausas;
            }
            catch
            {
                return null;
            }
        }

        public bool atualizarPausa(CHAMADO_PAUSA obj, int idUsuario)
        {
            try
            {
                LORNEVIKEntities contexto = new LORNEVIKEntities();
                // Only the end time, justification and pause type are copied from obj; CHAMADO_ID
                // and CHAMADO_PAUSA_INICIO keep their stored values. A missing id leaves pausa
                // null, so the next line throws and the method returns false.
                CHAMADO_PAUSA pausa = contexto.CHAMADO_PAUSA.Where(p => p.CHAMADO_PAUSA_ID == obj.CHAMADO_PAUSA_ID).FirstOrDefault();
                pausa.CHAMADO_PAUSA_FIM = obj.CHAMADO_PAUSA_FIM;
                pausa.CHAMADO_PAUSA_JUSTIFICATIVA = obj.CHAMADO_PAUSA_JUSTIFICATIVA;
                pausa.TIPO_CHAMADO_PAUSA_ID = obj.TIPO_CHAMADO_PAUSA_ID;
                contexto.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
