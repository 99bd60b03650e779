/*
 * Inserts, updates and looks up FILA_PC records, and bulk-inserts their FILA_PC_HARD and
 * FILA_PC_SOFT detail rows. Each method opens its own LORNEVIKEntities context, so nothing is
 * shared between calls. A FILA_PC can be found by fila id, by FILA_PC_PLACA_MAE alone, or by
 * bilhetador plus FILA_PC_PLACA_MAE and FILA_PC_MAC. limparFilaPC deletes the detail rows of one
 * FILA_PC_ID inside a single transaction. No method lets an exception escape: reads return null,
 * writes return null or false, and the clear method returns nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraraDor;

namespace WELMERA.PC
{
    public class PCDAO
    {
        public FILA_PC InserirPC(FILA_PC objPC)
        {
            try
            {
                LORNEVIKEntities entity = new LORNEVIKEntities();
                entity.FILA_PC.Add(objPC);
                entity.SaveChanges();
                // The same instance is returned after SaveChanges, so any database-generated key
                // is already set on it. Null means the insert failed.
                return objPC;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public bool AtualizarPC(FILA_PC objPC)
        {
            try
            {
                LORNEVIKEntities entity = new LORNEVIKEntities();
                // Only the eight fields below are overwritten. FILA_ID and every other column keep
                // their stored values.
                FILA_PC pc = entity.FILA_PC.Where(t => t.FILA_PC_ID == objPC.FILA_PC_ID).FirstOrDefault();
                if (pc != null)
                {

                    pc.FILA_PC_CHIP = objPC.FILA_PC_CHIP;
                    pc.FILA_PC_DATA_ULT = objPC.FILA_PC_DATA_ULT;
                    pc.FILA_PC_FABRICANTE = objPC.FILA_PC_FABRICANTE;
                    pc.FILA_PC_HD = objPC.FILA_PC_HD;
                    pc.FILA_PC_MAC = objPC.FILA_PC_MAC;
                    pc.FILA_PC_MEMORIA = objPC.FILA_PC_MEMORIA;
                    pc.FILA_PC_PLACA_MAE = objPC.FILA_PC_PLACA_MAE;
                    pc.FILA_PC_PROCESSADOR = objPC.FILA_PC_PROCESSADOR;
                    entity.SaveChanges();
                    return true;
                }
                // No row has that FILA_PC_ID, so nothing is saved.
                return false;
            }
            catch
            {
                return false;
            }
        }

        public bool InserirPCHard(List<FILA_PC_HARD> objPC)
        {
            try
            {
                LORNEVIKEntities entity = new LORNEVIKEntities();
                // AddRange followed by one SaveChanges writes the whole list together. If any row
                // fails, none of the list is saved and false is returned.
                entity.FILA_PC_HARD.AddRange(objPC);
                entity.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool InserirPCSoft(List<FILA_PC_SOFT> objPC)
        {
            try
            {
                LORNEVIKEntities entity = new LORNEVIKEntities();
                entity.FILA_PC_SOFT.AddRange(objPC);
                entity.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        //Pesquisa
        public FILA_PC ObterPC(int idFila)
        {
            try
            {
                LORNEVIKEntities entity = new LORNEVIKEntities();
                // This filters on FILA_ID, not FILA_PC_ID, and returns the first match if a fila
                // has several rows.
                FILA_PC fil = entity.FILA_PC.Where(p => p.FILA_ID == idFila).FirstOrDefault();
                return fil;
            }
            catch
            {
                return null;
            }
        }

        public FILA_PC ObterPC(string Serial)
        {
            try
            {
                LORNEVIKEntities entity = new LORNEVIKEntities();
                // This is an exact comparison with no trimming, unlike the three-argument
                // overload, so padding in the stored value prevents a match.
                FILA_PC fil = entity.FILA_PC.Where(p => p.FILA_PC_PLACA_MAE == Serial).FirstOrDefault();
                return fil;
            }
            catch
            {
                return null;
            }
        }
        public FILA_PC ObterPC(int idBilhetador, string Placa_mae, string MAC)
        {
            try
            {
                LORNEVIKEntities entity = new LORNEVIKEntities();
                // The query reaches BILHETADOR_ID through FILA and LOCAL, and trims both sides of
                // the two string comparisons. Example: 5, " ABC " and "X1" match a row whose
                // FILA_PC_PLACA_MAE is "ABC" and FILA_PC_MAC is "X1", provided its fila's local
                // has BILHETADOR_ID 5.
                FILA_PC fil = entity.FILA_PC.Where(p => p.FILA.LOCAL.BILHETADOR_ID == idBilhetador && p.FILA_PC_PLACA_MAE.Trim() == Placa_mae.Trim() && p.FILA_PC_MAC.Trim() == MAC.Trim()).FirstOrDefault();
                return fil;
            }
            catch
            {
                return null;
            }
        }
        #region Validação de informação
        public bool inserirListaHard(List<FILA_PC_HARD> lstHard)
        {
            try
            {
                LORNEVIKEntities entity = new LORNEVIKEntities();
                // Same batch insert as InserirPCHard.
                entity.FILA_PC_HARD.AddRange(lstHard);
                entity.SaveChanges();
                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }

        public bool inserirListaSoft(List<FILA_PC_SOFT> lstSoft)
        {
            try
            {
                LORNEVIKEntities entity = new LORNEVIKEntities();
                // Same batch insert as InserirPCSoft.
                entity.FILA_PC_SOFT.AddRange(lstSoft);
                entity.SaveChanges();
                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }
        #endregion
        public void limparFilaPC(int idFilaPC)
        {
            try
            {
                LORNEVIKEntities entity = new LORNEVIKEntities();
                // Hardware rows are deleted and saved first, then software rows, in one transaction.
                // If the software step then fails, the hardware deletion is rolled back.
                using (var tx = entity.Database.BeginTransaction())
                {
                // The hardware deletion is saved before the software rows are queried. An empty
                // list at either step removes nothing.
                List<FILA_PC_HARD> lstHard = entity.FILA_PC_HARD.Where(p => p.FILA_PC_ID == idFilaPC).ToList();
                 entity.FILA_PC_HARD.RemoveRange(lstHard);
                 entity.SaveChanges();

                 List<FILA_PC_SOFT> lstSoft = entity.FILA_PC_SOFT.Where(p => p.FILA_PC_ID == idFilaPC).ToList();
                 entity.FILA_PC_SOFT.RemoveRange(lstSoft);
                 entity.SaveChanges();
                 // Without this Commit, disposing the transaction rolls both deletions back. Any
                 // exception ends in the empty catch, so the caller gets no indication either way.
                 tx.Commit();
                }
            }
            catch (Exception)
            {
            }
        }

    }
}
