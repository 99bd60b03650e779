/*
 * Reads and writes client stock rows (ESTOQUE_CLIENTE) through Entity Framework: inserting a row,
 * listing rows by location or project, fetching one row by id, by consumable and location, or by
 * printer and toner type, and updating a quantity. Each call builds its own context, runs one
 * query or save, and shares nothing with the other calls. Any exception is swallowed and turned
 * into a sentinel: 0, null or false. So obterEstoqueLocal returns an empty list when nothing
 * matches but null when the query fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Data;
using System.Data.Entity;

namespace WELMERA.Consumivel
{
    /// <summary>
    /// Each method opens its own LORNEVIKEntities context and never disposes it, so entities returned
    /// are tied to that context and lazy navigation may still query through it.
    /// </summary>
    public class EstoqueDAO
    {
        public int inserirEstoque(ESTOQUE_CLIENTE objEstoque)
        {
            try
            {
                LORNEVIKEntities bd = new LORNEVIKEntities();
                bd.ESTOQUE_CLIENTE.Add(objEstoque);
                bd.SaveChanges();

                // The key is read from the entity after SaveChanges. A result of 0 means the
                // insert threw.
                return objEstoque.ESTOQUE_CLIENTE_ID;
            }
            catch { return 0; }
        }

        public List<ESTOQUE_CLIENTE> obterEstoqueLocal(int idLocal)
        {
            try
            {
                LORNEVIKEntities bd = new LORNEVIKEntities();

                List<ESTOQUE_CLIENTE> objEstoque = bd.ESTOQUE_CLIENTE.Where(e => e.LOCAL_ID == idLocal).ToList();
                return objEstoque;
            }
            catch { return null; }
        }

        public List<ESTOQUE_CLIENTE> obterEstoqueProjeto(int idProjeto, int? idConsumivel)
        {
            try
            {
                LORNEVIKEntities bd = new LORNEVIKEntities();

                // The project is reached through the row's LOCAL and then its AGRUPAMENTO. A null
                // idConsumivel makes the second test true for every row, so all of the project's
                // stock comes back. With 5, only rows with CONSUMIVEL_ID 5 come back.
                List<ESTOQUE_CLIENTE> objEstoque = bd.ESTOQUE_CLIENTE.Where(e => e.LOCAL.AGRUPAMENTO.PROJETO_ID == idProjeto && (idConsumivel == null || e.CONSUMIVEL_ID == idConsumivel)).ToList();
                return objEstoque;
            }
            catch { return null; }
        }

        public bool atualizarEstoque(ESTOQUE_CLIENTE objEstoque, int idUsuario)
        {
            try
            {
                LORNEVIKEntities bd = new LORNEVIKEntities();

                ESTOQUE_CLIENTE objEstoqueAux = bd.ESTOQUE_CLIENTE.Where(c => c.ESTOQUE_CLIENTE_ID == objEstoque.ESTOQUE_CLIENTE_ID).FirstOrDefault();

                // If no row has that id, objEstoqueAux is null and this line throws, so the method
                // returns false. Only the quantity and the timestamp are copied from the argument.
                objEstoqueAux.ESTOQUE_CLIENTE_QTDE = objEstoque.ESTOQUE_CLIENTE_QTDE;
                objEstoqueAux.ESTOQUE_CLIENTE_ULT_ATUALIZACAO = DateTime.Now;
                bd.SaveChanges();
                return true;
            }
            catch { return false; }
        }


        public ESTOQUE_CLIENTE obterEstoqueConsumivel(int idEstoque)
        {
            try
            {
                LORNEVIKEntities bd = new LORNEVIKEntities();

                // This returns null both when no row has the id and when the query fails.
                ESTOQUE_CLIENTE objEstoque = bd.ESTOQUE_CLIENTE.Where(e => e.ESTOQUE_CLIENTE_ID == idEstoque).FirstOrDefault();
                return objEstoque;
            }
            catch { return null; }
        }

        public ESTOQUE_CLIENTE obterEstoqueConsumivel(int idConsumivel, int idLocal)
        {
            try
            {
                LORNEVIKEntities bd = new LORNEVIKEntities();

                // If several rows share the consumable and the location, only one of them is
                // returned.
                ESTOQUE_CLIENTE objEstoque = bd.ESTOQUE_CLIENTE.Where(e => e.CONSUMIVEL_ID == idConsumivel && e.LOCAL_ID == idLocal).FirstOrDefault();
                return objEstoque;
            }
            catch { return null; }
        }

        public ESTOQUE_CLIENTE obterEstoqueConsumivel(int idLocal, int idImpressora, int idTipoToner)
        {
            try
            {
                LORNEVIKEntities bd = new LORNEVIKEntities();

                // The stock of the location for the printer's supply of this toner type.
                ESTOQUE_CLIENTE objEstoque = (from e in bd.ESTOQUE_CLIENTE
                                              join ce in bd.CONSUMIVEL_EQUIPAMENTO on e.CONSUMIVEL_ID equals ce.CONSUMIVEL_ID
                                              join i in bd.IMPRESSORAs on ce.EQUIPAMENTO_ID equals i.INVENTARIO.EQUIPAMENTO_ID
                                              where e.LOCAL_ID == idLocal && i.IMPRESSORA_ID == idImpressora
                                                    && e.CONSUMIVEL.TIPO_TONER_ID == idTipoToner
                                              select e).FirstOrDefault();
                // The query has no OrderBy. When several of the equipment's consumables match, the
                // database decides which row FirstOrDefault yields.
                return objEstoque;
            }
            catch { return null; }
        }
    }
}
