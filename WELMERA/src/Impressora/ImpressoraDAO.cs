/*
 * Reads and writes printer rows through the Entity Framework context LORNEVIKEntities. Each method
 * opens its own new context, runs one LINQ query and, for writes, calls SaveChanges on that same
 * context. Lookups find a printer by id, by inventory serial, by IP or name within a project, or
 * through billing and queue joins. List methods filter by meter, queue, project and an
 * installation period. Every method catches all exceptions and signals failure only through its
 * return value (0, null or false), the same value it uses for "not found".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using BraraDor;

namespace WELMERA.Impressora
{
    /// <summary>
    /// Has no fields. The context is local to each call, so editing a returned entity saves
    /// nothing; changes must go through AtualizarImpressora, AtualizarImpressoraGrid or
    /// desativarImpressora.
    /// </summary>
    public class ImpressoraDAO
    {
        /// <summary>
        /// Returns the key read back from objImpressora after SaveChanges, which fills a
        /// store-generated key; any failure returns 0, so callers treat 0 as "not inserted".
        /// </summary>
        public int inserirImpressora(IMPRESSORA objImpressora)
        {
            try
            {
                var ctx = new LORNEVIKEntities();
                ctx.IMPRESSORAs.Add(objImpressora);
                ctx.SaveChanges();

                return objImpressora.IMPRESSORA_ID;
            }
            catch
            {
                return 0;
            }
        }

        public IMPRESSORA obterImpressora(int idImpressora)
        {
            try
            {
                var ctx = new LORNEVIKEntities();
                // FirstOrDefault yields null when no row has this id, so null means either not
                // found or failed.
                var vsRetorno = ctx.IMPRESSORAs.Where(p => p.IMPRESSORA_ID == idImpressora).FirstOrDefault();
                return vsRetorno;
            }
            catch (Exception ex)
            {
                // This is the only method in the class that logs; the entry carries the id, the
                // message and the inner exception text.
                System.Diagnostics.EventLog.WriteEntry("LORNEVIK", "Erro ao obter impressora: " + idImpressora + " - Message: " + ex.Message + " - Inner: " + ex.InnerException);
                return null;
            }
        }

        /// <summary>
        /// Matches only active printers, ignoring case and surrounding spaces on both sides, so "
        /// ab12 " matches "AB12". With several active rows for one serial, no ordering decides
        /// which is returned.
        /// </summary>
        public IMPRESSORA obterImpressora(string serial)
        {
            try
            {
                var ctx = new LORNEVIKEntities();
                var vsRetorno = ctx.IMPRESSORAs.Where(p => p.INVENTARIO.INVENTARIO_SERIAL.ToUpper().Trim() == serial.ToUpper().Trim() && p.IMPRESSORA_ATIVA == true).FirstOrDefault();
                return vsRetorno;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Links printer and billing through FATURAMENTO_IMPRESSAO. The active flag is not checked,
        /// so a removed printer can match. When several rows match, the one with the highest
        /// IMPRESSORA_ID is returned.
        /// </summary>
        public IMPRESSORA obterImpressora(int idFaturamento, string serial)
        {
            try
            {
                var ctx = new LORNEVIKEntities();
                var vsRetorno = ctx.IMPRESSORAs.Join(ctx.FATURAMENTO_IMPRESSAO, p => p.IMPRESSORA_ID, fi => fi.IMPRESSORA_ID,
                    (p, fi) => new {
                        p = p,
                        fi = fi
                    })
                    .Where(h => h.p.INVENTARIO.INVENTARIO_SERIAL.ToUpper().Trim() == serial.ToUpper().Trim() && h.fi.FATURAMENTO_ID == idFaturamento)
                    .Select(h => h.p).OrderByDescending(p => p.IMPRESSORA_ID).FirstOrDefault();
                return vsRetorno;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Among inactive rows for the serial, the highest id wins: with inactive ids 7 and 12, it
        /// returns 12.
        /// </summary>
        public IMPRESSORA obterImpressoraDesativada(string serial)
        {
            try
            {
                var ctx = new LORNEVIKEntities();
                var vsRetorno = ctx.IMPRESSORAs.Where(p => p.INVENTARIO.INVENTARIO_SERIAL.ToUpper().Trim() == serial.ToUpper().Trim() && p.IMPRESSORA_ATIVA == false).OrderByDescending(p => p.IMPRESSORA_ID).FirstOrDefault();
                return vsRetorno;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Limits the search to the project reached through queue, location and grouping, and to
        /// active printers; only surrounding spaces are ignored in the IP.
        /// </summary>
        public IMPRESSORA obterImpressora(string IP, int idProjeto)
        {
            try
            {
                var ctx = new LORNEVIKEntities();
                var vsRetorno = ctx.IMPRESSORAs.Where(p => p.IMPRESSORA_IP.Trim() == IP.Trim() && p.FILA.LOCAL.AGRUPAMENTO.PROJETO_ID == idProjeto && p.IMPRESSORA_ATIVA == true).FirstOrDefault();
                return vsRetorno;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Same rule as the IP lookup, comparing the trimmed name instead.
        /// </summary>
        public IMPRESSORA obterImpressoraNome(string Nome, int idProjeto)
        {
            try
            {
                var ctx = new LORNEVIKEntities();
                var vsRetorno = ctx.IMPRESSORAs.Where(p => p.IMPRESSORA_NOME.Trim() == Nome.Trim() && p.FILA.LOCAL.AGRUPAMENTO.PROJETO_ID == idProjeto && p.IMPRESSORA_ATIVA == true).FirstOrDefault();
                return vsRetorno;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Copies only IP, network flag, queue and name onto the stored row; every other field of
        /// obj is ignored. Returns false when no row has obj's id.
        /// </summary>
        public bool AtualizarImpressora(IMPRESSORA obj)
        {
            try
            {
                var ctx = new LORNEVIKEntities();
                var vsRetorno = ctx.IMPRESSORAs.Where(p => p.IMPRESSORA_ID == obj.IMPRESSORA_ID).FirstOrDefault();
                if (vsRetorno != null)
                {
                    vsRetorno.IMPRESSORA_IP = obj.IMPRESSORA_IP;
                    vsRetorno.IMPRESSORA_REDE = obj.IMPRESSORA_REDE;
                    vsRetorno.FILA_ID = obj.FILA_ID;
                    vsRetorno.IMPRESSORA_NOME = obj.IMPRESSORA_NOME;
                    ctx.SaveChanges();
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The row is kept, only marked inactive with its removal date. An unknown id leaves
        /// impressora null, the assignment throws, and the catch turns it into false.
        /// </summary>
        public bool desativarImpressora(int idImpressora, DateTime dtRetirada)
        {
            try
            {
                LORNEVIKEntities ctx = new LORNEVIKEntities();
                IMPRESSORA impressora = ctx.IMPRESSORAs.Where(p => p.IMPRESSORA_ID == idImpressora).FirstOrDefault();
                impressora.IMPRESSORA_ATIVA = false;
                impressora.IMPRESSORA_DATA_RETIRADA = dtRetirada;
                ctx.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public List<IMPRESSORA> obterImpressorasFaturamento(int idFila, DateTime dtInicio, DateTime dtFim)
        {
            try
            {
                var ctx = new LORNEVIKEntities();

                // Keeps printers whose installed span overlaps the period: installed before dtFim
                // and either never removed or removed after dtInicio. For a period from 12 to 20,
                // a printer installed at 10 and removed at 15 is kept, one removed at 11 is not.
                // Both bounds are strict, so one removed exactly at dtInicio is dropped.
                var vsRetorno = ctx.IMPRESSORAs.Where(p => p.FILA_ID == idFila && p.IMPRESSORA_DATA_INSTALACAO < dtFim && (p.IMPRESSORA_DATA_RETIRADA == null || p.IMPRESSORA_DATA_RETIRADA > dtInicio)).ToList();

                return vsRetorno;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Queue rows hold a printer id, so the join finds the printer attached to queue idFila and
        /// overwrites its IP. Only the first match is changed; false when the queue has no printer.
        /// </summary>
        public bool AtualizarImpressoraGrid(int idFila, string IP)
        {
            try
            {
                var ctx = new LORNEVIKEntities();

                var vsRetorno = ctx.IMPRESSORAs.Join(ctx.FILA, p => p.IMPRESSORA_ID, f => f.IMPRESSORA_ID,
                    (p, f) => new {
                        p = p,
                        f = f
                    })
                    .Where(h => h.f.FILA_ID == idFila).Select(h => h.p).FirstOrDefault();
                if (vsRetorno != null)
                {
                    vsRetorno.IMPRESSORA_IP = IP;
                    ctx.SaveChanges();
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns every printer ever registered under the serial, active or not, in no set order;
        /// an empty list means none, null means failure.
        /// </summary>
        public List<IMPRESSORA> obterListaImpressoras(string serial)
        {
            try
            {
                var ctx = new LORNEVIKEntities();

                var vsRetorno = ctx.IMPRESSORAs.Where(p => p.INVENTARIO.INVENTARIO_SERIAL.ToUpper().Trim() == serial.ToUpper().Trim()).ToList();
                
                return vsRetorno;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns an empty list when the meter has no matching printers and null only on failure,
        /// so callers must check both.
        /// </summary>
        public List<IMPRESSORA> obterImpressorasBilhetador(int idBilhetador)
        {
            try
            {
                var ctx = new LORNEVIKEntities();
                // Active network printers whose queue's location is read by this meter.
                var vsRetorno = ctx.IMPRESSORAs.Where(p => p.FILA.LOCAL.BILHETADOR_ID == idBilhetador
                    && p.IMPRESSORA_ATIVA == true && p.IMPRESSORA_REDE == true && p.FILA.FILA_ATIVO == true).ToList();
                return vsRetorno;
            }
            catch
            {
                return null;
            }
        }

        public List<IMPRESSORA> obterTodasImpressorasBilhetador(int idBilhetador)
        {
            try
            {
                var ctx = new LORNEVIKEntities();
                // Every active printer of the meter's locations, network or not.
                var vsRetorno = ctx.IMPRESSORAs.Where(p => p.FILA.LOCAL.BILHETADOR_ID == idBilhetador
                    && p.IMPRESSORA_ATIVA == true).ToList();
                return vsRetorno;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The Any is a correlated subquery on the equipment of the printer's inventory item,
        /// evaluated by the database within the same query.
        /// </summary>
        public List<IMPRESSORA> obterImpressorasBilhetadorTonner(int idBilhetador)
        {
            try
            {
                var ctx = new LORNEVIKEntities();
                // The meter's active network printers whose device has a supply with a search key,
                // so that its toner can be read.
                var vsRetorno = ctx.IMPRESSORAs.Where(p => p.FILA.LOCAL.BILHETADOR_ID == idBilhetador
                    && p.IMPRESSORA_ATIVA == true && p.IMPRESSORA_REDE == true && p.FILA.FILA_ATIVO == true
                    && ctx.CONSUMIVEL_EQUIPAMENTO.Any(ce => ce.EQUIPAMENTO_ID == p.INVENTARIO.EQUIPAMENTO_ID && ce.CONSUMIVEL_EQUIPAMENTO_BUSCA != null)).ToList();
                return vsRetorno;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// A null idContrato drops the contract filter. Otherwise the contract is taken from the
        /// queue's equipment type, not from the printer. Rows are sorted by location name.
        /// </summary>
        public List<RELATORIO_CONSUMO> obterImpressorasConsumo(int idProjeto, int? idContrato)
        {
            try
            {
                var ctx = new LORNEVIKEntities();
                // Active printers of the project (and contract), one row each; the monthly
                // columns are filled by the caller.
                var vsRetorno = ctx.IMPRESSORAs.Where(p => p.IMPRESSORA_ATIVA == true
                    && p.FILA.LOCAL.AGRUPAMENTO.PROJETO_ID == idProjeto
                    && (idContrato == null || p.FILA.TIPO_EQUIPAMENTO.CONTRATO_ID == idContrato))
                    .Select(p => new RELATORIO_CONSUMO
                    {
                        IMPRESSORA_ID = p.IMPRESSORA_ID,
                        PROJETO_NOME = p.FILA.LOCAL.AGRUPAMENTO.PROJETO.PROJETO_NOME,
                        LOCAL_NOME = p.FILA.LOCAL.LOCAL_NOME,
                        FILA_NOME = p.FILA.FILA_NOME,
                        EQUIPAMENTO_DESCRICAO = p.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO,
                        IP = p.IMPRESSORA_IP,
                        SERIAL = p.INVENTARIO.INVENTARIO_SERIAL,
                        DATA_INSTALACAO = p.IMPRESSORA_DATA_INSTALACAO
                    }).OrderBy(p => p.LOCAL_NOME).ToList();
                return vsRetorno;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// A null idAgrupamento or idLocal skips that filter. The active flag is not checked here,
        /// so printers removed later in or after the period are still listed.
        /// </summary>
        public List<IMPRESSORA> obterListaImpressoras(int idProjeto, int? idAgrupamento, int? idLocal, DateTime inicio, DateTime fim)
        {
            try
            {
                var ctx = new LORNEVIKEntities();
                // Printers of the project's queues that were installed during some part of the
                // period, with the same rule as obterImpressorasFaturamento.
                var vsRetorno = ctx.IMPRESSORAs.Where(p => p.FILA.LOCAL.AGRUPAMENTO.PROJETO_ID == idProjeto
                    && (idAgrupamento == null || p.FILA.LOCAL.AGRUPAMENTO_ID == idAgrupamento)
                    && (idLocal == null || p.FILA.LOCAL_ID == idLocal)
                    && p.IMPRESSORA_DATA_INSTALACAO < fim
                    && (p.IMPRESSORA_DATA_RETIRADA == null || p.IMPRESSORA_DATA_RETIRADA > inicio)).ToList();
                return vsRetorno;
            }
            catch
            {
                return null;
            }
        }
    }
}
