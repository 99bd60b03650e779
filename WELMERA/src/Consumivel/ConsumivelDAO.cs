/*
 * Data access for supplies (CONSUMIVEL) and their links to equipment, contracts, printer counters
 * and purchase requests. Each public method creates its own LORNEVIKEntities context, builds a
 * LINQ query or change, runs it, and returns entities or projections such as CONSUMIVEL_WEB,
 * CONSUMIVEL_RENDIMENTO, CONSUMIVEL_CHAMADO and CONSUMIVEL_RELATORIO. The class keeps no fields,
 * so calls share no state and need no order. Any exception is caught and turned into null, 0 or
 * false, so callers must check the returned value instead of expecting an error.
 */
using BraraDor;
using System.Collections.Generic;
using System.Linq;

namespace WELMERA.Consumivel
{
    public class ConsumivelDAO
    {
        /// <summary>
        /// Returns one entry per supply–equipment link that has a non-null search key. A null
        /// idEquipamento drops the equipment test, so a supply linked to three equipments then
        /// yields three entries, one per key.
        /// </summary>
        public List<CONSUMIVEL_WEB> obterConsumiveis(int? idEquipamento)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                var sql = from c in db.CONSUMIVELs
                          join ce in db.CONSUMIVEL_EQUIPAMENTO on c.CONSUMIVEL_ID equals ce.CONSUMIVEL_ID
                          where (idEquipamento == null || ce.EQUIPAMENTO_ID == idEquipamento) &&
                                ce.CONSUMIVEL_EQUIPAMENTO_BUSCA != null
                          select new CONSUMIVEL_WEB
                          {
                              _idConsumivel = c.CONSUMIVEL_ID,
                              _ChaveDeBusca = ce.CONSUMIVEL_EQUIPAMENTO_BUSCA
                          };

                // The query runs only here, at ToList, so database errors are raised inside the
                // try and end up as a null return.
                var retorno = sql.ToList();

                return retorno;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Looks a supply up by its key; null comes back both when no row matches and when the
        /// query throws, so the two cases cannot be told apart.
        /// </summary>
        public CONSUMIVEL obterConsumivel(int idConsumivel)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                CONSUMIVEL sql = (from c in db.CONSUMIVELs
                                  where c.CONSUMIVEL_ID == idConsumivel
                                  select c).FirstOrDefault();

                return sql;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Gives the first supply linked to the equipment whose TIPO_TONER_ID matches; with several
        /// matches and no ordering, which one is returned is not fixed.
        /// </summary>
        public CONSUMIVEL obterConsumivel(int idEquipamento, int idTipoToner)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();

                CONSUMIVEL obj = (from c in db.CONSUMIVELs
                                  join ce in db.CONSUMIVEL_EQUIPAMENTO on c.CONSUMIVEL_ID equals ce.CONSUMIVEL_ID
                                  where ce.EQUIPAMENTO_ID == idEquipamento &&
                                        c.TIPO_TONER_ID == idTipoToner
                                  select c).FirstOrDefault();

                return obj;

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The supply is added to a fresh context and saved, and CONSUMIVEL_ID is read from the
        /// same object after SaveChanges; a return of 0 comes from the catch when the add or save
        /// throws.
        /// </summary>
        public int inserirConsumivel(CONSUMIVEL objConsumivel, int idUsuario)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();

                db.CONSUMIVELs.Add(objConsumivel);
                db.SaveChanges();

                return objConsumivel.CONSUMIVEL_ID;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Builds yield-report rows for every active consumable counter. Each filter that is null
        /// is skipped, and each given one is tested through the printer's queue chain; for example
        /// idcliente 5 with all others null keeps the counters whose printer's queue's location's
        /// grouping's project has CLIENTE_ID 5.
        /// </summary>
        public List<CONSUMIVEL_RENDIMENTO> RelatorioRendimentoNovoConsumivel(int? idcliente, int? idProjeto, int? idAgrupamento, int? idContrato, int? idLocal, int? idImpressora)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // The join to INVENTARIO through the printer's INVENTARIO_ID supplies the printer
                // serial and the equipment model that the counter row itself does not carry.
                var sql = from t in db.CONTADOR_CONSUMIVEL 
                          join it in db.INVENTARIO on t.IMPRESSORA.INVENTARIO_ID equals it.INVENTARIO_ID
                          where t.CONTADOR_CONSUMIVEL_ATIVO == true &&
                                (idcliente == null || t.IMPRESSORA.FILA.LOCAL.AGRUPAMENTO.PROJETO.CLIENTE_ID == idcliente) &&
                                (idProjeto == null || t.IMPRESSORA.FILA.LOCAL.AGRUPAMENTO.PROJETO_ID == idProjeto) &&
                                (idAgrupamento == null || t.IMPRESSORA.FILA.LOCAL.AGRUPAMENTO_ID == idAgrupamento) &&
                                (idContrato == null || t.IMPRESSORA.FILA.TIPO_EQUIPAMENTO.CONTRATO_ID == idContrato) &&
                                (idLocal == null || t.IMPRESSORA.FILA.LOCAL_ID == idLocal) &&
                                (idImpressora == null || t.IMPRESSORA_ID == idImpressora) 
                          select new CONSUMIVEL_RENDIMENTO
                                 {
                                    _LOCAL_CODIGO = t.IMPRESSORA.FILA.LOCAL.LOCAL_CODIGO,
                                    _LOCAL_NOME = t.IMPRESSORA.FILA.LOCAL.LOCAL_NOME,
                                    _LOCAL_ENDERECO ="Endereço: "+ t.IMPRESSORA.FILA.LOCAL.LOCAL_ENDERECO+"\nBairro: "+t.IMPRESSORA.FILA.LOCAL.LOCAL_BAIRRO,
                                    _IMPRESSORA_ID = t.IMPRESSORA.IMPRESSORA_ID,
                                    _TIPO_TONER = t.CONSUMIVEL.CONSUMIVEL_DESCRICAO,
                                    _TIPO_TONER_ID = 0,
                                    _IMPRESSORA_SERIAL = it.INVENTARIO_SERIAL,
                                    _IMPRESSORA_IP = t.IMPRESSORA.IMPRESSORA_IP,
                                    _TONER_SERIAL = t.CONTADOR_CONSUMIVEL_SERIAL,
                                    _EQUIPAMENTO_ID= it.EQUIPAMENTO.EQUIPAMENTO_ID,
                                    _EQUIPAMENTO = it.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO,
                                    _TONER_ID   = t.CONTADOR_CONSUMIVEL_ID,
                                    _CONTADOR_INICIAL = t.CONTADOR_CONSUMIVEL_CONTADOR_IMPRESSORA_INICIAL,
                                    _DATA_INICIAL = t.CONTADOR_CONSUMIVEL_DATA_INICIAL,
                                    _QTDE_CONSUMIVEL_INICIAL = t.CONTADOR_CONSUMIVEL_QTDE_INICIAL,
                                    _CONTADOR_FINAL = t.CONTADOR_CONSUMIVEL_CONTADOR_IMPRESSORA_ATUAL,
                                    _DATA_FINAL = t.CONTADOR_CONSUMIVEL_DATA_ATUAL,
                                    _QTDE_CONSUMIVEL_FINAL = t.CONTADOR_CONSUMIVEL_QTDE_ATUAL,
                                    _DATA_APROXIMADA = t.CONTADOR_CONSUMIVEL_PREVISAO_TERMINO,
                                    _RENDIMENTO_FABRICANTE = t.CONSUMIVEL.CONSUMIVEL_RENDIMENTO,
                                    _RENDIMENTO_ATUAL = null,
                                    _RENDIMENTO = null,
                                    _COBERTURA = null,
                                    _RENDIMENTO_STATUS = t.CONSUMIVEL.CONSUMIVEL_DESCRICAO
                                 };

                // Sorting by _DATA_FINAL is applied to the query before ToList, so the database
                // returns the most recent readings first.
                return sql.OrderByDescending(p => p._DATA_FINAL).ToList();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Lists every supply type with no filter; null on failure.
        /// </summary>
        public List<TIPO_CONSUMIVEL> obterTipoConsumivel()
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                var sql = (from c in db.TIPO_CONSUMIVEL
                           select c).ToList();

                return sql;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike the overload with an int? parameter, this one returns whole CONSUMIVEL entities
        /// for all supplies, with no link to equipment required.
        /// </summary>
        public List<CONSUMIVEL> obterConsumiveis()
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                var sql = (from c in db.CONSUMIVELs
                           select c).ToList();

                return sql;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Supplies linked to the equipment, narrowed to one TIPO_CONSUMIVEL_ID only when
        /// idTipoConsumivel is not null.
        /// </summary>
        public List<CONSUMIVEL> obterConsumiveisEquipamento(int idEquipamento, int? idTipoConsumivel)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                var sql = from c in db.CONSUMIVELs
                          join ce in db.CONSUMIVEL_EQUIPAMENTO on c.CONSUMIVEL_ID equals ce.CONSUMIVEL_ID
                          where ce.EQUIPAMENTO_ID == idEquipamento &&
                                (idTipoConsumivel == null || c.TIPO_CONSUMIVEL_ID == idTipoConsumivel)
                          select c;

                return sql.ToList();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Keeps only supplies of TIPO_CONSUMIVEL_ID 3 linked to the equipment, the same type
        /// obterListaConsumiveisLocal picks when ItemManutencao is true, and projects four columns
        /// into CONSUMIVEL_CHAMADO.
        /// </summary>
        public List<CONSUMIVEL_CHAMADO> obterConsumiveisEquipamentoChamado(int idEquipamento)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                var sql = from c in db.CONSUMIVELs
                          join ce in db.CONSUMIVEL_EQUIPAMENTO on c.CONSUMIVEL_ID equals ce.CONSUMIVEL_ID
                          where ce.EQUIPAMENTO_ID == idEquipamento &&
                                c.TIPO_CONSUMIVEL_ID == 3
                          select new CONSUMIVEL_CHAMADO
                                 {
                                     CONSUMIVEL_DESCRICAO = c.CONSUMIVEL_DESCRICAO,
                                     CONSUMIVEL_ID  = c.CONSUMIVEL_ID,
                                     CONSUMIVEL_PART_NUMBER = c.CONSUMIVEL_PART_NUMBER,
                                     CONSUMIVEL_RENDIMENTO = c.CONSUMIVEL_RENDIMENTO
                                 };
                
                return sql.ToList();
            }
            catch
            {
                return null;
            }
        }
        
        /// <summary>
        /// Overwrites six columns of the supply in one save; null for rendimento, valor, ERP,
        /// descricao or partnumber stores null. Returns false both when no supply has the id and
        /// when the lookup or save throws.
        /// </summary>
        public bool AtualizarConsumivel(int idConsumivel, string descricao, int idTipo, string partnumber, 
            int? rendimento, string ERP, int idUsuario, decimal? valor)
        {
            try
            {

                LORNEVIKEntities db = new LORNEVIKEntities();

                CONSUMIVEL objConsumivel = (from c in db.CONSUMIVELs
                                            where c.CONSUMIVEL_ID == idConsumivel
                                            select c).FirstOrDefault();

                if (objConsumivel != null)
                {
                    objConsumivel.CONSUMIVEL_CODIGO_ERP = ERP;
                    objConsumivel.CONSUMIVEL_DESCRICAO = descricao;
                    objConsumivel.CONSUMIVEL_PART_NUMBER = partnumber;
                    objConsumivel.CONSUMIVEL_RENDIMENTO = rendimento;
                    objConsumivel.CONSUMIVEL_VALOR = valor;
                    objConsumivel.TIPO_CONSUMIVEL_ID = idTipo;

                    // The entity was loaded by this same context, so its changed properties are
                    // tracked and written by this call.
                    db.SaveChanges();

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
        /// Supplies of the device for a purchase request, with the last request of each for this
        /// inventory item. Paper items (CONTRATO_PAPEL) are listed only when the contract has paper.
        /// </summary>
        public List<CONSUMIVEL_RELATORIO> ObterConsumiveisEquipamentoCompras(int idEquipamento, int idInventario, bool papel)
        {
            // With papel false only non-paper supplies linked to the equipment are listed; with
            // papel true every supply flagged CONTRATO_PAPEL is added as well, whether or not it
            // is linked to the equipment.
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                var sql = from c in db.CONSUMIVELs
                          where (c.CONTRATO_PAPEL != true && db.CONSUMIVEL_EQUIPAMENTO.Any(ce => ce.CONSUMIVEL_ID == c.CONSUMIVEL_ID && ce.EQUIPAMENTO_ID == idEquipamento))
                                || (papel && c.CONTRATO_PAPEL == true)
                          select new CONSUMIVEL_RELATORIO
                          {
                              CONSUMIVEL_ID = c.CONSUMIVEL_ID,
                              CONSUMIVEL_DESCRICAO = c.CONSUMIVEL_DESCRICAO,
                              TIPO_CONSUMIVEL_ID = c.TIPO_CONSUMIVEL_ID,
                              CONSUMIVEL_PARTNUMBER = c.CONSUMIVEL_PART_NUMBER,
                              CONSUMIVEL_RENDIMENTO = c.CONSUMIVEL_RENDIMENTO,
                              TIPO_TONER_ID = c.TIPO_TONER_ID,
                              DATA_ULTIMO_PEDIDO = db.SOLICITACAO_CONSUMIVEL.Where(s => s.CONSUMIVEL_ID == c.CONSUMIVEL_ID && s.INVENTARIO_ID == idInventario)
                                                                           .Max(s => (System.DateTime?)s.SOLICITACAO_CONSUMIVEL_DATA_SOLICITACAO),
                              PROTOCOLO_ID = db.SOLICITACAO_CONSUMIVEL.Where(s => s.CONSUMIVEL_ID == c.CONSUMIVEL_ID && s.INVENTARIO_ID == idInventario)
                                                                     .Max(s => (int?)s.SOLICITACAO_CONSUMIVEL_ID)
                          };

                // Ordering by description happens in the database before the list is built.
                return sql.OrderBy(p => p.CONSUMIVEL_DESCRICAO).ToList();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Supplies linked to the contracts of the project.
        /// </summary>
        public List<CONSUMIVEL> obterConsumiveisProjeto(int idProjeto)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // Distinct is needed because a supply tied to several contracts of the project
                // would otherwise appear once per contract link.
                var sql = (from c in db.CONSUMIVELs
                           join cc in db.CONTRATO_CONSUMIVEL on c.CONSUMIVEL_ID equals cc.CONSUMIVEL_ID
                           join ct in db.CONTRATO on cc.CONTRATO_ID equals ct.CONTRATO_ID
                           where ct.PROJETO_ID == idProjeto
                           select c).Distinct();

                return sql.ToList();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Supplies of the devices in the active queues of the location. ItemManutencao picks the
        /// maintenance parts (type 3); otherwise every other type.
        /// </summary>
        public List<CONSUMIVEL> obterListaConsumiveisLocal(int idLocal, bool ItemManutencao)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // Walks from the location's active queues to their printers, then to each
                // printer's inventory equipment and the supplies linked to it; Distinct collapses
                // a supply shared by several printers into one entry.
                var sql = (from f in db.FILA
                           join i in db.IMPRESSORAs on f.IMPRESSORA_ID equals i.IMPRESSORA_ID
                           join ce in db.CONSUMIVEL_EQUIPAMENTO on i.INVENTARIO.EQUIPAMENTO_ID equals ce.EQUIPAMENTO_ID
                           join c in db.CONSUMIVELs on ce.CONSUMIVEL_ID equals c.CONSUMIVEL_ID
                           where f.LOCAL_ID == idLocal && f.FILA_ATIVO == true
                                 && ((ItemManutencao && c.TIPO_CONSUMIVEL_ID == 3) || (!ItemManutencao && c.TIPO_CONSUMIVEL_ID != 3))
                           select c).Distinct();

                return sql.ToList();
            }
            catch
            {
                return null;
            }
        }
    }
}
