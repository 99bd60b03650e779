/*
 * Reads and writes printer toner records through a LORNEVIKEntities database context, and builds
 * two report lists as BraraDor types. Every method creates its own context, runs one query or
 * update, and keeps no state between calls, so the methods can be called in any order. Any
 * exception is caught: lookups and reports then return null, and updates return false, so callers
 * cannot tell a failure from a missing row. Report filters treat a null argument as "no filter".
 * DesativarToner and the two-argument ObterToner both work on the active toners of one printer and
 * toner type.
 */
using BraraDor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace WELMERA.Impressora
{
    public class TonerDAO
    {
        /// <summary>
        /// Insere um toner na impressora escolhida
        /// </summary>
        /// <param name="objTon">Objeto Toner</param>
        /// <returns>Retorna o toner cadastrado caso tenha sido cadastrado corretamente, caso contrário retorna nulo</returns>
        public TONER InserirToner(TONER objTon)
        {
            try
            {
                // The context exists only for this call, so the returned object belongs to a
                // context that the class does not keep.
                LORNEVIKEntities objEntity = new LORNEVIKEntities();

                objEntity.TONERs.Add(objTon);
                // The row is written here, so an error during saving ends in the catch and gives
                // null rather than the object.
                objEntity.SaveChanges();
                return objTon;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Busca um toner pelo serial do toner e pelo id da impressora na qual ele foi instalado
        /// </summary>
        /// <param name="serial">Serial do toner</param>
        /// <param name="idImpressora">Id da impressora no banco LORNEVIK</param>
        /// <returns>Retorna o Toner caso ele tenha sido encontrado, caso não tenha sido nulo é retornado</returns>
        public TONER BuscaToner(string serial, int idImpressora)
        {
            try
            {
                LORNEVIKEntities objEntity = new LORNEVIKEntities();

                // Serial and printer must both match. FirstOrDefault gives null when nothing
                // matches, so null means either "not found" or "query failed".
                TONER objToner = objEntity.TONERs.Where(p => p.TONER_SERIAL == serial && p.IMPRESSORA_ID == idImpressora).FirstOrDefault();

                return objToner;

            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// Obter um Toner
        /// </summary>
        /// <param name="idTonner">Id do Toner</param>
        /// <returns>Retorna o objeto toner</returns>
        public TONER ObterToner(int idTonner)
        {
            try
            {
                LORNEVIKEntities objEntityTonner = new LORNEVIKEntities();

                // Matches on TONER_ID alone. A missing id gives null, just as a failed query does.
                TONER objToner = objEntityTonner.TONERs.Where(p => p.TONER_ID == idTonner).FirstOrDefault();

                return objToner;
            }
            catch
            {
                return null;
            }

        }


        /// <summary>
        /// Obter o toner de uma impressora
        /// </summary>
        /// <param name="idImpressora">Id da impressora</param>
        /// <returns>Retorna uma lista toner</returns>
        public List<TONER> ObterTonerImpressora(int idImpressora)
        {
            try
            {
                LORNEVIKEntities objEntity = new LORNEVIKEntities();

                // Includes inactive toners. Ordering comes before Take, so the 15 kept are the
                // newest by installation date. For example, a printer with 20 toners returns its
                // 15 most recently installed.
                List<TONER> listToner = objEntity.TONERs.Where(p => p.IMPRESSORA_ID == idImpressora).OrderByDescending(p => p.TONER_DATA_INSTALACAO).Take(15).ToList();
                return listToner;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Obtém toners ativos de uma impressora em ordem decrescente pela data de instalação
        /// </summary>
        /// <param name="idImpressora">Identificador da Impressora</param>
        /// <returns>Retorna uma lista de toners caso consiga realizar a consulta, caso contrário retornará nulo</returns>
        public List<TONER> ObterTonerAtivosImpressora(int idImpressora)
        {
            try
            {
                LORNEVIKEntities objEntity = new LORNEVIKEntities();

                // Same filter as ObterTonerImpressoraAtivos, but sorted newest first by
                // installation date and with no limit on the count.
                List<TONER> listToner = objEntity.TONERs.Where(p => (p.IMPRESSORA_ID == idImpressora) && (p.TONER_ATIVO == true)).OrderByDescending(p=>p.TONER_DATA_INSTALACAO).ToList();
                return listToner;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the active toners of one printer in whatever order the database gives, unlike
        /// ObterTonerAtivosImpressora, which sorts by installation date.
        /// </summary>
        public List<TONER> ObterTonerImpressoraAtivos(int idImpressora)
        {
            try
            {
                LORNEVIKEntities objEntity = new LORNEVIKEntities();

                List<TONER> listToner = objEntity.TONERs.Where(p => p.IMPRESSORA_ID == idImpressora && p.TONER_ATIVO == true).ToList();

                return listToner;

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Desativa uma  lista toner
        /// </summary>
        /// <param name="idImpressora">Id da impressora</param>
        /// <param name="idTipoToner">Id do Tipo de tonner</param>
        /// <returns>False - Não Alterou, True - Alterou</returns>
        public bool DesativarToner(int idImpressora, int idTipoToner)
        {
            try
            {
                LORNEVIKEntities objEntity = new LORNEVIKEntities();

                // Selects every active toner of this type on this printer. Usually this is one
                // row, but all matches are switched off.
                List<TONER> listTonner = objEntity.TONERs.Where(t => t.TONER_ATIVO == true && t.IMPRESSORA_ID == idImpressora && t.TIPO_TONER_ID == idTipoToner).ToList();

                if (listTonner == null)
                {
                    return false;//Não alterou nenhum registro
                }
                else
                {
                    // If nothing matches, the loop does not run and the method still returns true.
                    foreach (var ton in listTonner)
                    {
                        ton.TONER_ATIVO = false;
                        // Saving inside the loop writes each deactivation separately. If a later
                        // save throws, the earlier rows stay inactive in the database and the
                        // method returns false.
                        objEntity.SaveChanges();
                    }
                    return true;
                }
            }
            catch
            {
                return false; //Não conseguio alterar o registro.
            }
        }

        /// <summary>
        /// Atualizar as informações do toner
        /// </summary>
        /// <param name="objTon">Objeto Toner</param>
        /// <returns>False - Não deu certo o update. True - Atualizou com sucesso</returns>
        public bool AtualizarToner(TONER objTon)
        {
            try
            {
                LORNEVIKEntities objEntity = new LORNEVIKEntities();

                // The stored row is reloaded by TONER_ID, and the values are copied onto it. The
                // passed-in object is never attached to this context.
                TONER objToner = objEntity.TONERs
                                    .Where(t => t.TONER_ID == objTon.TONER_ID)
                                    .FirstOrDefault();

                if (objToner == null)
                {
                    return false; // Toner não encontrado
                }
                else
                {
                    // Only the fields listed below are copied. TONER_SERIAL, IMPRESSORA_ID and
                    // TONER_DATA_CADASTRO keep their stored values, and the serial has its own
                    // method, AtualizarTonerSerial.
                    objToner.TONER_COBERTURA = objTon.TONER_COBERTURA;
                    objToner.TONER_DATA_INSTALACAO = objTon.TONER_DATA_INSTALACAO;
                    objToner.TIPO_TONER_ID = objTon.TIPO_TONER_ID;
                    objToner.TONER_PAGINAS_IMPRESSA = objTon.TONER_PAGINAS_IMPRESSA;
                    objToner.TONER_PREVISAO_PAGINAS = objTon.TONER_PREVISAO_PAGINAS;
                    objToner.TONER_PREVISAO_TERMINO = objTon.TONER_PREVISAO_TERMINO;
                    objToner.TONER_RENDIMENTO_FABRICANTE = objTon.TONER_RENDIMENTO_FABRICANTE;
                    objToner.TONER_ATIVO = objTon.TONER_ATIVO;
                    objToner.TONER_GENUINO = objTon.TONER_GENUINO;                    
                    objEntity.SaveChanges();
                    return true;

                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Atualiza o serial do toner
        /// </summary>
        public bool AtualizarTonerSerial(TONER objTon)
        {
            try
            {
                LORNEVIKEntities objEntity = new LORNEVIKEntities();

                var objToner = objEntity.TONERs
                                    .Where(t => t.TONER_ID == objTon.TONER_ID)
                                    .FirstOrDefault();

                if (objToner == null)
                {
                    return false; // Toner não encontrado
                }
                else
                {
                    // Only the serial changes. All other columns of the stored row stay as they
                    // are.
                    objToner.TONER_SERIAL = objTon.TONER_SERIAL;
                    objEntity.SaveChanges();
                    return true;

                }
            }
            catch
            {
                return false;
            }
        }



        /// <summary>
        /// Obtém um toner pelo ID da impressora e pelo Id do tipo do toner
        /// </summary>
        /// <param name="idImpressora">Id da impressora</param>
        /// <param name="idTipoToner">Id do Tipo Toner</param>
        /// <returns>Objeto Toner</returns>
        public TONER ObterToner(int idImpressora, int idTipoToner)
        {
            try
            {
                LORNEVIKEntities objEntityTonner = new LORNEVIKEntities();

                // Returns the active toner of the given type on the printer. If several are
                // active, it returns the first one the database gives. After DesativarToner is
                // called with the same printer and type, this returns null until an active toner
                // is inserted again.
                var objTonner = objEntityTonner.TONERs.Where(p => p.IMPRESSORA_ID == idImpressora && 
                                                                p.TIPO_TONER_ID == idTipoToner
                                                                && p.TONER_ATIVO == true).FirstOrDefault();

                return objTonner;
            }
            catch
            {
                return null;
            }

        }

        /// <summary>
        /// Obtém os toners não originais para o relatório
        /// </summary>
        /// <param name="idProjeto">Id do projeto a ser filtrado</param>
        /// <param name="dtInicio">Data de início para filtragem dos dados</param>
        /// <param name="dtFim">Data final para filtragem dos dados</param>
        public List<BraraDor.NAO_ORIGINAL> ObterTonerNãoOriginal(int? idProjeto, DateTime? dtInicio, DateTime? dtFim)
        {
            try
            {
                LORNEVIKEntities objEntity = new LORNEVIKEntities();

                // Each "argument == null ||" clause turns that filter off when the argument is
                // null. Both date bounds are exclusive and compare the registration date, not the
                // installation date. For example, with dtInicio at 1 March 00:00, a toner
                // registered exactly at that moment is left out. Only active, non-genuine toners
                // are returned.
                var listToner = objEntity.TONERs.Where(p => p.TONER_ATIVO == true && 
                                    (idProjeto == null || p.IMPRESSORA.FILA.LOCAL.AGRUPAMENTO.PROJETO_ID == idProjeto) &&
                                    (dtInicio == null || p.TONER_DATA_CADASTRO > dtInicio) &&
                                    (dtFim == null || p.TONER_DATA_CADASTRO < dtFim) && 
                                    p.TONER_GENUINO == false)
                                    .Select(p => new BraraDor.NAO_ORIGINAL
                                    {
                                        PROJETO = p.IMPRESSORA.FILA.LOCAL.AGRUPAMENTO.PROJETO.PROJETO_NOME,
                                        FILA_ID = p.IMPRESSORA.FILA_ID,
                                        FILA_NOME = p.IMPRESSORA.FILA.FILA_NOME,
                                        SERIAL_IMPRESSORA = p.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL,
                                        TIPO_CONSUMIVEL = "Toner",
                                        IP = p.IMPRESSORA.IMPRESSORA_IP,
                                        EQUIPAMENTO = p.IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO,
                                        CONSUMIVEL_SERIAL = p.TONER_SERIAL,
                                        CONSUMIVEL_DATA_INICIAL = p.TONER_DATA_INSTALACAO,
                                        CONSUMIVEL = p.TIPO_TONER.TIPO_TONER_DESCRICAO
                                    }).ToList();
                return listToner;

            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// Obtém os registros que serão exibidos no relatório de impressão
        /// </summary>
        /// <param name="idProjeto">Identificador do projeto selecionado</param>
        /// <param name="idAgrupamento">Identificador do centro de custo selecionado</param>
        /// <param name="idLocal">Identificador do local selecionado</param>
        /// <param name="dtInicio">Data de início do filtro</param>        
        /// <param name="dtFim">Data de final do filtro</param>                
        /// <returns>Lista com os registros a serem exibidos no relatório</returns>
        public List<BraraDor.REL_TONER> ObterRelToner(int? idProjeto, int? idAgrupamento, int? idLocal, DateTime? dtInicio, DateTime? dtFim, Boolean? soAtivos)
        {
            try
            {
                LORNEVIKEntities entities = new LORNEVIKEntities();

                // The inner join with CONTADOR_TONER drops toners that have no counter reading,
                // and it yields one row per reading before grouping. soAtivos set to null includes
                // both active and inactive toners, while true or false keeps only that state.
                List<BraraDor.REL_TONER> lstRelToner = (from  p in entities.TONERs
                                                          join ct in entities.CONTADOR_TONER on p.TONER_ID equals ct.TONER_ID
                                                          where (idProjeto == null || p.IMPRESSORA.FILA.LOCAL.AGRUPAMENTO.PROJETO_ID == idProjeto) &&
                                                              (idAgrupamento == null || p.IMPRESSORA.FILA.LOCAL.AGRUPAMENTO_ID == idAgrupamento) &&
                                                              (idLocal == null || p.IMPRESSORA.FILA.LOCAL_ID == idLocal) &&
                                                              (dtInicio == null || p.TONER_DATA_CADASTRO > dtInicio) &&
                                                              (dtFim == null || p.TONER_DATA_CADASTRO < dtFim) &&
                                                              (soAtivos == null || p.TONER_ATIVO == soAtivos)
                                                          select new
                                                          {
                                                              // Flattens the navigation properties and reading
                                                              // columns into one anonymous row, so the grouping
                                                              // key and the aggregates below can refer to them
                                                              // directly.
                                                              p.TONER_SERIAL,
                                                              p.TONER_COBERTURA,
                                                              p.IMPRESSORA.FILA.FILA_NOME,
                                                              p.IMPRESSORA.FILA.LOCAL.AGRUPAMENTO.PROJETO.PROJETO_NOME,
                                                              p.IMPRESSORA.FILA.LOCAL.AGRUPAMENTO.AGRUPAMENTO_DESCRICAO,
                                                              p.IMPRESSORA.FILA.LOCAL.LOCAL_NOME,
                                                              p.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL,
                                                              p.TONER_DATA_CADASTRO,
                                                              p.TIPO_TONER.TIPO_TONER_DESCRICAO,
                                                              p.IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO,
                                                              ct.CONTADOR_TONER_QTDE,
                                                              ct.CONTADOR_TONER_CONTADOR_IMPRESSORA,
                                                              ct.CONTADOR_TONER_DATA_LEITURA
                                                          } into tmp
                                                          group tmp by new
                                                          {
	                                                          // The key holds no TONER_ID, so readings are grouped
	                                                          // by these descriptive values. Each group gathers
	                                                          // every counter reading that shares them, which
	                                                          // normally means all readings of one toner.
	                                                          tmp.TONER_SERIAL,
	                                                          tmp.TONER_COBERTURA,
	                                                          tmp.FILA_NOME,
	                                                          tmp.PROJETO_NOME,
	                                                          tmp.AGRUPAMENTO_DESCRICAO,
	                                                          tmp.LOCAL_NOME,
	                                                          tmp.INVENTARIO_SERIAL,
	                                                          tmp.TONER_DATA_CADASTRO,
	                                                          tmp.TIPO_TONER_DESCRICAO,
	                                                          tmp.EQUIPAMENTO_DESCRICAO,
                                                          } into g
                                                          select new BraraDor.REL_TONER
                                                          {
                                                              // DATA_INSTALACAO is filled from
                                                              // TONER_DATA_CADASTRO. INICIO and FINAL are the
                                                              // smallest and largest CONTADOR_TONER_QTDE in the
                                                              // group, and DATA_ULT_LEITURA is the latest reading
                                                              // date. PAGINAS is the spread of the printer
                                                              // counter: readings of 10000, 10800 and 11500 give
                                                              // 11500 - 10000 = 1500. A group with a single
                                                              // reading therefore gives 0 pages.
                                                              PROJETO_NOME = g.Key.PROJETO_NOME,
                                                              AGRUPAMENTO_NOME = g.Key.AGRUPAMENTO_DESCRICAO,
                                                              LOCAL_NOME = g.Key.LOCAL_NOME,
                                                              FILA_NOME = g.Key.FILA_NOME,
                                                              IMPRESSORA_SERIAL = g.Key.INVENTARIO_SERIAL,
                                                              DATA_INSTALACAO = g.Key.TONER_DATA_CADASTRO,
                                                              TIPO_TONER = g.Key.TIPO_TONER_DESCRICAO,
                                                              TONER_SERIAL = g.Key.TONER_SERIAL,
                                                              EQUIPAMENTO = g.Key.EQUIPAMENTO_DESCRICAO,
                                                              INICIO = g.Min(p => p.CONTADOR_TONER_QTDE),
                                                              DATA_ULT_LEITURA = g.Max(p => p.CONTADOR_TONER_DATA_LEITURA),
                                                              FINAL = g.Max(p => p.CONTADOR_TONER_QTDE),
                                                              PAGINAS = g.Max(p => p.CONTADOR_TONER_CONTADOR_IMPRESSORA.Value) - g.Min(p => p.CONTADOR_TONER_CONTADOR_IMPRESSORA.Value),
                                                              COBERTURA = g.Key.TONER_COBERTURA
                                                          }).ToList();
                return lstRelToner;
            }
            catch (Exception)
            {
                // Any failure in the query or the join returns null, not an empty list, so callers
                // must check for null before binding the report.
                return null;
            }
        }
    }
}
