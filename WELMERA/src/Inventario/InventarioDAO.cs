/*
 * Reads and writes INVENTARIO rows through a LORNEVIKEntities context that each method creates for
 * itself, so calls share no state. Inserts add the object as given. Updates and deactivation
 * reload the row by INVENTARIO_ID, and the context's change tracking saves the assigned fields at
 * SaveChanges. Deactivation only clears a flag: the serial lookup and the equipment list skip
 * inactive rows, while the ID lookup still returns them. Every method catches any exception and
 * reports it as false or null.
 */
using System.Collections.Generic;
using System.Linq;
using BraraDor;
using System;

namespace WELMERA.Inventario
{
    public class InventarioDAO
    {
        public bool inserirInventario(INVENTARIO objInventario)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();

                // SaveChanges writes the row; any failure from it, such as a constraint violation,
                // ends in the catch and returns false.
                DB.INVENTARIO.Add(objInventario);
                DB.SaveChanges();

                return true;
            }
            catch
            {
                return false;
            }
        }

        public INVENTARIO obterInventario(int idInventario)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();

                // Finds the row whatever its INVENTARIO_ATIVO value; null means either no such ID
                // or a caught error.
                INVENTARIO objInventario = (from p in DB.INVENTARIO
                                      where p.INVENTARIO_ID == idInventario
                                      select p).FirstOrDefault();

                return objInventario;
            }
            catch
            {
                return null;
            }
        }

        public INVENTARIO obterInventario(string serial)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();

                // Only active rows match; if several active rows share the serial, FirstOrDefault
                // returns one of them with no ordering applied.
                INVENTARIO objInventario = (from p in DB.INVENTARIO
                                            where p.INVENTARIO_SERIAL == serial
                                            && (p.INVENTARIO_ATIVO == true)
                                            select p).FirstOrDefault();

                return objInventario;
            }
            catch
            {
                return null;
            }
        }

        public bool AtualizarInventario(INVENTARIO objInventario)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();

                INVENTARIO inventario = (from p in DB.INVENTARIO
                                         where p.INVENTARIO_ID == objInventario.INVENTARIO_ID
                                         select p).FirstOrDefault();

                // An unknown ID returns false without saving anything.
                if (inventario != null)
                {
                    // Besides copying INVENTARIO_NOTA_FISCAL and INVENTARIO_SERIAL from the
                    // argument, the update reactivates the row, marks it not in use and resets
                    // INVENTARIO_DATA_CADASTRO to the current local time; other fields of the
                    // argument are ignored.
                    inventario.INVENTARIO_ATIVO = true;
                    inventario.INVENTARIO_DATA_CADASTRO = DateTime.Now;
                    inventario.INVENTARIO_EM_USO = false;
                    inventario.INVENTARIO_NOTA_FISCAL = objInventario.INVENTARIO_NOTA_FISCAL;
                    inventario.INVENTARIO_SERIAL = objInventario.INVENTARIO_SERIAL;

                    DB.SaveChanges();
                    return true;
                }
                else
                    return false;
            }
            catch
            {
                return false;
            }

        }


        public bool desativarInventario(int idInventario)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();
                INVENTARIO inventario = (from p in DB.INVENTARIO
                                   where p.INVENTARIO_ID == idInventario
                                   select p).FirstOrDefault();

                // If no row has this ID, inventario is null, this assignment throws and the catch
                // returns false.
                inventario.INVENTARIO_ATIVO = false;

                DB.SaveChanges();

                return true;
            }
            catch
            {
                return false;
            }
        }

        public List<INVENTARIO> ObterListaEquipamentos(int? idFabricante, int? idEquipamento,
                                                   bool? bEmUso)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();

                // Each null filter is skipped, so all-null arguments list every active item; e.g.
                // (null, 5, false) returns the active items of equipment 5 that are not in use,
                // sorted by serial. The manufacturer filter goes through the EQUIPAMENTO
                // navigation.
                List<INVENTARIO> objLista = (from p in DB.INVENTARIO
                                              where (idFabricante == null || p.EQUIPAMENTO.FABRICANTE_ID == idFabricante)
                                              && (idEquipamento == null || p.EQUIPAMENTO_ID == idEquipamento)
                                              && (bEmUso == null || bEmUso == p.INVENTARIO_EM_USO)
                                              && (p.INVENTARIO_ATIVO == true)
                                              orderby p.INVENTARIO_SERIAL
                                              select p).ToList();
                return objLista;
            }
            catch
            {
                return null;
            }
        }
    }
}
