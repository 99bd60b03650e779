/*
 * Reads and writes printer meter readings (CONTADOR_FISICO), toner readings, consumable records
 * and offline markers through the LORNEVIKEntities model. Most meter lookups pick readings for one
 * printer and counter type around a billing timestamp: the latest at or before it, the earliest at
 * or after it, one within five minutes of it, or all of them across a date range. ExcluirContador
 * checks whether a billing position holds the same printer, counter type and quantity before
 * deleting. When that billing is still open, it passes the billing id back through ref parameters
 * so the billing can be recalculated. Consumable updates also recompute an expected end date from
 * the pages printed since the consumable's initial reading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraraDor;
using System.Data.Entity;

namespace WELMERA.Impressora
{
    /// <summary>
    /// Data access for printer page counters, toner and consumable readings and offline printers.
    /// Every method opens its own LORNEVIKEntities context, so entities returned here are not tracked
    /// by any context another call uses, and every failure is turned into a sentinel value (0, null
    /// or false) instead of an exception.
    /// </summary>
    public class ContadorDAO
    {
        /// <summary>
        /// Returns the generated id after saving, or 0 on any failure. The failure text goes to the
        /// Windows event log under the "LORNEVIKConsolidador" source, which must already exist or the
        /// logging call itself throws.
        /// </summary>
        public int inserirContador(CONTADOR_FISICO objContador)
        {
            try
            {
                LORNEVIKEntities Model = new LORNEVIKEntities();

                Model.CONTADOR_FISICO.Add(objContador);
                Model.SaveChanges();
                
                // After SaveChanges the store-generated key is written back into the same entity,
                // so the id is read from the argument itself.
                return objContador.CONTADOR_FISICO_ID;
            }
            catch(Exception ex)
            {
                System.Diagnostics.EventLog.WriteEntry("LORNEVIKConsolidador", "Erro ao inserir contador no banco de dados - Message:" + ex.Message + " - Inner:" + ex.InnerException);
                return 0;
            }
        }

        /// <summary>
        /// Latest reading for this printer and counter type taken at or before dtBilhetagem. A null
        /// dtInicio or manual drops that filter. Otherwise dtInicio is an inclusive lower bound,
        /// and manual keeps only manual (true) or automatic (false) readings. Example: readings at
        /// 08:00, 09:00 and 11:00 with dtBilhetagem at 10:00 return the 09:00 one. With dtInicio at
        /// 09:30 they return null. Null also comes back when nothing matches.
        /// </summary>
        public CONTADOR_FISICO obterUltimoContador(int idImpressora, DateTime dtBilhetagem, int idTipoContador, DateTime? dtInicio, bool? manual)
        {
            try
            {
                LORNEVIKEntities Model = new LORNEVIKEntities();

                CONTADOR_FISICO ContadorFisico = Model.CONTADOR_FISICO
                                                      .Where(p => p.IMPRESSORA_ID == idImpressora
                                                        && p.CONTADOR_FISICO_DATA <= dtBilhetagem
                                                        && (dtInicio == null || p.CONTADOR_FISICO_DATA >= dtInicio)
                                                        && p.TIPO_CONTADOR_ID == idTipoContador
                                                        && (manual == null || p.CONTADOR_FISICO_MANUAL == manual))
                                                        .OrderByDescending(m => m.CONTADOR_FISICO_DATA)
                                                        .FirstOrDefault();

                return ContadorFisico;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Mirror of obterUltimoContador that returns the earliest reading at or after
        /// dtBilhetagem. Because dtBilhetagem is already an inclusive lower bound, dtInicio only
        /// narrows the result when it is later than dtBilhetagem. No manual/automatic filter is
        /// applied here.
        /// </summary>
        public CONTADOR_FISICO obterProximoContador(int idImpressora, DateTime dtBilhetagem, int idTipoContador, DateTime? dtInicio)
        {
            try
            {
                LORNEVIKEntities Model = new LORNEVIKEntities();

                CONTADOR_FISICO ContadorFisico = Model.CONTADOR_FISICO
                                                      .Where(p => p.IMPRESSORA_ID == idImpressora
                                                        && p.CONTADOR_FISICO_DATA >= dtBilhetagem
                                                        && (dtInicio == null || p.CONTADOR_FISICO_DATA >= dtInicio)
                                                        && p.TIPO_CONTADOR_ID == idTipoContador)
                                                        .OrderBy(m => m.CONTADOR_FISICO_DATA)
                                                        .FirstOrDefault();

                return ContadorFisico;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Oldest reading ever stored for the printer and counter type, with no date bound; null
        /// when the printer has none of that type.
        /// </summary>
        public CONTADOR_FISICO obterPrimeiroContador(int idImpressora, int idTipoContador)
        {
            try
            {
                LORNEVIKEntities Model = new LORNEVIKEntities();

                CONTADOR_FISICO ContadorFisico = Model.CONTADOR_FISICO
                                                      .Where(p => p.IMPRESSORA_ID == idImpressora
                                                        && p.TIPO_CONTADOR_ID == idTipoContador)
                                                        .OrderBy(m => m.CONTADOR_FISICO_DATA)
                                                        .FirstOrDefault();

                return ContadorFisico;
            }
            catch(Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike inserirContador, the generated id is not returned and a failure is not logged;
        /// the caller only sees false.
        /// </summary>
        public bool inserirContadorTonner(CONTADOR_TONER tonner)
        {
            try
            {
                LORNEVIKEntities Model = new LORNEVIKEntities();

                Model.CONTADOR_TONER.Add(tonner);
                Model.SaveChanges();

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Most recent reading for one toner, ordered by CONTADOR_TONER_DATA_LEITURA; null when the
        /// toner has no readings.
        /// </summary>
        public CONTADOR_TONER obterUltimoContadorToner(int idToner)
        {
            try
            {
                LORNEVIKEntities Model = new LORNEVIKEntities();

                CONTADOR_TONER Tonner = Model.CONTADOR_TONER
                                             .Where(p => p.TONER_ID == idToner)
                                             .OrderByDescending(m => m.CONTADOR_TONER_DATA_LEITURA)
                                             .FirstOrDefault();

                return Tonner;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Finds readings through the navigation chain instead of by toner id: toner type plus the
        /// serial of the inventory item linked to the toner's printer. Readings from every toner of
        /// that type on that printer compete, and the most recent one wins. The serial must match
        /// exactly.
        /// </summary>
        public CONTADOR_TONER obterUltimoContadorToner(int idTipoToner, string Serial)
        {
            try
            {
                LORNEVIKEntities Model = new LORNEVIKEntities();

                CONTADOR_TONER Tonner = Model.CONTADOR_TONER
                                             .Where(p => p.TONER.TIPO_TONER_ID == idTipoToner && p.TONER.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL == Serial)
                                             .OrderByDescending(m => m.CONTADOR_TONER_DATA_LEITURA)
                                             .FirstOrDefault();

                return Tonner;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Same selection as the serial overload, but the printer is matched by IMPRESSORA_ID
        /// directly on the toner instead of through its inventory serial.
        /// </summary>
        public CONTADOR_TONER obterUltimoContadorToner(int idTipoToner,int idImpressora)
        {
            try
            {
                LORNEVIKEntities Model = new LORNEVIKEntities();

                CONTADOR_TONER Tonner = Model.CONTADOR_TONER
                                             .Where(p => p.TONER.TIPO_TONER_ID == idTipoToner && p.TONER.IMPRESSORA_ID == idImpressora)
                                             .OrderByDescending(m => m.CONTADOR_TONER_DATA_LEITURA)
                                             .FirstOrDefault();

                return Tonner;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Oldest reading for the toner; together with obterUltimoContadorToner it brackets the
        /// toner's reading history.
        /// </summary>
        public CONTADOR_TONER obterPrimeiroContadorToner(int idToner)
        {
            try
            {
                LORNEVIKEntities Model = new LORNEVIKEntities();

                CONTADOR_TONER Tonner = Model.CONTADOR_TONER
                                             .Where(p => p.TONER_ID == idToner)
                                             .OrderBy(m => m.CONTADOR_TONER_DATA_LEITURA)
                                             .FirstOrDefault();

                return Tonner;
            }
            catch
            {
                return null;
            }
        }
        
        /// <summary>
        /// Matches an exact quantity value rather than a date. There is no ordering, so if several
        /// readings of the same type carry the same quantity, the query does not decide which one
        /// comes back.
        /// </summary>
        public CONTADOR_FISICO obterContador(int idImpressora, long qtde, int idTipoContador)
        {
            try
            {
                LORNEVIKEntities Model = new LORNEVIKEntities();

                CONTADOR_FISICO ContadorFisico = Model.CONTADOR_FISICO
                                                      .Where(p => p.IMPRESSORA_ID == idImpressora
                                                        && p.CONTADOR_FISICO_QUANTIDADE == qtde
                                                        && p.TIPO_CONTADOR_ID == idTipoContador)
                                                      .FirstOrDefault();

                return ContadorFisico;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Looks for a reading taken close to the billing time rather than strictly before or after
        /// it.
        /// </summary>
        public CONTADOR_FISICO obterContador(int idImpressora, DateTime dtBilhetagem, int idTipoContador)
        {
            try
            {
                // Example: a billing time of 10:00 accepts readings after 09:55 and before 10:05.
                // Both ends are exclusive, so a reading exactly at 09:55 is left out. Among
                // several readings in the window, the latest is returned.
                DateTime dtInicio = dtBilhetagem.AddMinutes(-5);
                DateTime dtFim = dtBilhetagem.AddMinutes(5);

                LORNEVIKEntities Model = new LORNEVIKEntities();

                CONTADOR_FISICO ContadorFisico = Model.CONTADOR_FISICO
                                                      .Where(p => p.IMPRESSORA_ID == idImpressora
                                                        && p.CONTADOR_FISICO_DATA > dtInicio
                                                        && p.CONTADOR_FISICO_DATA < dtFim
                                                        && p.TIPO_CONTADOR_ID == idTipoContador)
                                                      .OrderByDescending(m => m.CONTADOR_FISICO_DATA)
                                                      .FirstOrDefault();

                return ContadorFisico;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// All readings of one type for the printer in a date range, newest first. dtInicio is
        /// exclusive, so a reading stamped exactly at dtInicio is left out.
        /// </summary>
        public List<CONTADOR_FISICO> obterContador(int idImpressora, DateTime dtInicio, DateTime dtFim, int idTipoContador)
        {
            try
            {
                // Moving the upper bound one day past dtFim makes the end day inclusive when dtFim
                // is a midnight value: a reading at 18:00 on that day is still before the bound. A
                // dtFim that already carries a time reaches 24 hours past that time.
                DateTime dtFimn = dtFim.AddDays(1);

                LORNEVIKEntities Model = new LORNEVIKEntities();

                List<CONTADOR_FISICO> ContadorFisico = Model.CONTADOR_FISICO
                                                      .Where(p => p.IMPRESSORA_ID == idImpressora
                                                        && p.CONTADOR_FISICO_DATA > dtInicio
                                                        && p.CONTADOR_FISICO_DATA < dtFimn
                                                        && p.TIPO_CONTADOR_ID == idTipoContador)
                                                      .OrderByDescending(m => m.CONTADOR_FISICO_DATA)
                                                      .ToList();

                return ContadorFisico;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The counter type is fixed to id 1 here rather than passed in; the list runs oldest
        /// first.
        /// </summary>
        public List<CONTADOR_FISICO> obterContadoresImpressora(int idImpressora)
        {
            try
            {
                LORNEVIKEntities Model = new LORNEVIKEntities();

                List<CONTADOR_FISICO> Contador = Model.CONTADOR_FISICO
                                                      .Where(p => p.IMPRESSORA_ID == idImpressora
                                                        && p.TIPO_CONTADOR_ID == 1)
                                                      .OrderBy(m => m.CONTADOR_FISICO_DATA)
                                                      .ToList();

                return Contador;
            }
            catch(Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Manual readings whose quantity is strictly above qtde, in no set order. With qtde 500, a
        /// manual reading of 500 is not returned but 501 is.
        /// </summary>
        public List<CONTADOR_FISICO> obterContadoresImpressoraManuais(int idImpressora, int idTipoContador, int qtde)
        {
            try
            {
                LORNEVIKEntities Model = new LORNEVIKEntities();

                List<CONTADOR_FISICO> Contador = Model.CONTADOR_FISICO.Where(p => p.IMPRESSORA_ID == idImpressora
                                                    && p.TIPO_CONTADOR_ID == idTipoContador
                                                    && p.CONTADOR_FISICO_QUANTIDADE > qtde
                                                    && p.CONTADOR_FISICO_MANUAL == true).ToList();

                return Contador;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// True when at least one automatic reading of this type exceeds qtde. A database error
        /// also yields false, so callers cannot tell "none larger" from "lookup failed".
        /// </summary>
        public bool verificaContadorAutomaticoMaior(int idImpressora, int idTipoContador, int qtde)
        {
            try
            {
                LORNEVIKEntities Model = new LORNEVIKEntities();

                // The matching rows are loaded in full and only then counted.
                List<CONTADOR_FISICO> Contador = Model.CONTADOR_FISICO
                                                      .Where(p => p.IMPRESSORA_ID == idImpressora
                                                        && p.TIPO_CONTADOR_ID == idTipoContador
                                                        && p.CONTADOR_FISICO_QUANTIDADE > qtde
                                                        && p.CONTADOR_FISICO_MANUAL == false)
                                                      .ToList();

                if (Contador.Count > 0)
                    return true;
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Automatic counterpart of obterContadoresImpressoraManuais, with the same strict
        /// comparison and no ordering.
        /// </summary>
        public List<CONTADOR_FISICO> obterContadoresImpressoraAutomaticoMaiores(int idImpressora, int idTipoContador, int qtde)
        {
            try
            {
                LORNEVIKEntities Model = new LORNEVIKEntities();

                List<CONTADOR_FISICO> Contador = Model.CONTADOR_FISICO.Where(p => p.IMPRESSORA_ID == idImpressora
                                                    && p.TIPO_CONTADOR_ID == idTipoContador
                                                    && p.CONTADOR_FISICO_QUANTIDADE > qtde
                                                    && p.CONTADOR_FISICO_MANUAL == false).ToList();

                return Contador;
            }
            catch
            {
                return null;
            }
        }
        
        /// <summary>
        /// Deletes a meter reading unless a billing position records the same printer, counter type
        /// and quantity. Returns true only when no such position exists and the row was removed. If
        /// the position belongs to an unfinished billing, the reading is still deleted and the
        /// billing, printer and counter-type ids go to the ref parameters. False then comes back
        /// with a recalculation message. If the billing is finished, nothing is removed and false
        /// comes back with a refusal message.
        /// </summary>
        public bool ExcluirContador(int idContador, ref int idFaturamento, ref int idImpressora, ref int tipocontador, ref string mensagem)
        {

            try
            {
                // Resetting here means mensagem is empty and idFaturamento is 0 on every path that
                // does not set them. idImpressora and tipocontador keep their input values unless
                // the unfinished-billing branch runs.
                mensagem = "";
                idFaturamento = 0;
                LORNEVIKEntities Model = new LORNEVIKEntities();

                // If no reading has this id, CF is null. Reading its fields while building the
                // next query then throws, and the outer catch returns false with mensagem still
                // empty.
                CONTADOR_FISICO CF = Model.CONTADOR_FISICO.Where(p => p.CONTADOR_FISICO_ID == idContador).FirstOrDefault();

                // The link between a reading and a billing is by value, not by key. Example: a
                // position for printer 7, type 1, quantity 15000 blocks any type 1 reading of
                // printer 7 whose quantity is 15000.
                FATURAMENTO_COTADOR_FISICO_POSICAO FCF = Model.FATURAMENTO_COTADOR_FISICO_POSICAO.Where(cf => cf.IMPRESSORA_ID == CF.IMPRESSORA_ID &&
                                                                                                            cf.TIPO_CONTADOR_ID == CF.TIPO_CONTADOR_ID &&
                                                                                                            cf.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE == CF.CONTADOR_FISICO_QUANTIDADE)
                                                                                        .FirstOrDefault();

                if (FCF != null)
                {
                    // The billing row is reached through the FATURAMENTO navigation property of
                    // the position.
                    if (!FCF.FATURAMENTO.FATURAMENTO_FINALIZADO)
                    {
                        idFaturamento = FCF.FATURAMENTO_ID;
                        idImpressora = FCF.IMPRESSORA_ID;
                        tipocontador = FCF.TIPO_CONTADOR_ID;
                        // The removal is saved before returning false, so false here does not mean
                        // the row still exists. This is the only path that sets idFaturamento,
                        // which callers can check to tell it apart.
                        Model.CONTADOR_FISICO.Remove(CF);
                        Model.SaveChanges();
                        mensagem = "Esse contador foi utilizado no ultimo faturamento e o mesmo precisará ser recalculado!";
                        return false;
                    }
                    else
                    {
                        mensagem = "Esse contador foi utilizado em um faturamento e não pode ser apagado!";
                        return false;
                    }        
                }
                else
                {
                    Model.CONTADOR_FISICO.Remove(CF);
                    Model.SaveChanges();
                }
                

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Removes the reading without consulting billing positions. A missing id leaves CF null,
        /// Remove throws on it, and the method returns false.
        /// </summary>
        public bool ExcluirContadorSemValidacao(int idContador)
        {

            try
            {
                LORNEVIKEntities Model = new LORNEVIKEntities();

                CONTADOR_FISICO CF = Model.CONTADOR_FISICO.Where(p => p.CONTADOR_FISICO_ID == idContador).FirstOrDefault();

                Model.CONTADOR_FISICO.Remove(CF);
                Model.SaveChanges();

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Most recent active consumable record for the consumable and printer whose stored serial
        /// contains Serial as a substring. A partial serial can therefore match a longer stored
        /// one.
        /// </summary>
        public CONTADOR_CONSUMIVEL ObterContadorConsumivel(int idConsumivel, int idImpressora, string Serial)
        {
            try
            {
                LORNEVIKEntities Model = new LORNEVIKEntities();

                CONTADOR_CONSUMIVEL objContCons = Model.CONTADOR_CONSUMIVEL
                                                       .Where(p => p.CONSUMIVEL_ID == idConsumivel
                                                                && p.IMPRESSORA_ID == idImpressora
                                                                && p.CONTADOR_CONSUMIVEL_ATIVO == true
                                                                && p.CONTADOR_CONSUMIVEL_SERIAL.Contains(Serial))
                                                       .OrderByDescending(p => p.CONTADOR_CONSUMIVEL_DATA_INICIAL)
                                                       .FirstOrDefault();

                return objContCons;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Active, non-genuine consumable records projected into NAO_ORIGINAL rows. Each null
        /// parameter drops its filter. Both date bounds on CONTADOR_CONSUMIVEL_DATA_INICIAL are
        /// exclusive. The project filter walks printer, queue, location and grouping to PROJETO_ID.
        /// </summary>
        public List<NAO_ORIGINAL> ObterConsumivelNãoOriginal(int? idProjeto, DateTime? dtInicio, DateTime? dtFim)
        {
            try
            {
                LORNEVIKEntities Model = new LORNEVIKEntities();

                // TIPO_CONSUMIVEL is the fixed text "Manutenção" on every row, whatever the
                // consumable is.
                List<NAO_ORIGINAL> objContCons = Model.CONTADOR_CONSUMIVEL
                                                       .Where(p => p.CONTADOR_CONSUMIVEL_ATIVO == true
                                                                && ((idProjeto == null) || p.IMPRESSORA.FILA.LOCAL.AGRUPAMENTO.PROJETO_ID == idProjeto)
                                                                && (dtInicio == null || p.CONTADOR_CONSUMIVEL_DATA_INICIAL > dtInicio)
                                                                && (dtFim == null || p.CONTADOR_CONSUMIVEL_DATA_INICIAL < dtFim)
                                                                && p.CONTADOR_CONSUMIVEL_GENUINO == false)
                                                       .Select(p => new NAO_ORIGINAL 
                                                       { 
                                                           PROJETO = p.IMPRESSORA.FILA.LOCAL.AGRUPAMENTO.PROJETO.PROJETO_NOME,
                                                           FILA_ID = p.IMPRESSORA.FILA_ID,
                                                           FILA_NOME = p.IMPRESSORA.FILA.FILA_NOME,
                                                           SERIAL_IMPRESSORA = p.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL,
                                                           TIPO_CONSUMIVEL = "Manutenção",
                                                           IP = p.IMPRESSORA.IMPRESSORA_IP,
                                                           EQUIPAMENTO = p.IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO,
                                                           CONSUMIVEL_SERIAL = p.CONTADOR_CONSUMIVEL_SERIAL,
                                                           CONSUMIVEL_DATA_INICIAL = p.CONTADOR_CONSUMIVEL_DATA_INICIAL,
                                                           CONSUMIVEL = p.CONSUMIVEL.CONSUMIVEL_DESCRICAO
                                                       })
                                                       .ToList();

                return objContCons;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Only success or failure is reported; any store-generated key is written back onto
        /// objContCons after a successful save.
        /// </summary>
        public bool inserirContadorConsumivel(CONTADOR_CONSUMIVEL objContCons)
        {
            try
            {
                LORNEVIKEntities Model = new LORNEVIKEntities();

                Model.CONTADOR_CONSUMIVEL.Add(objContCons);
                Model.SaveChanges();

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Copies the current printer counter, current date, current level and genuine flag from
        /// objContCons onto the stored record with the same id. The expected end date is recomputed
        /// only when the printer counter changed. Failures in that estimate are swallowed and keep
        /// the previous forecast. A missing record makes the outer catch return false.
        /// </summary>
        public bool AtualizaContadorConsumivel(CONTADOR_CONSUMIVEL objContCons)
        {
            try
            {
                LORNEVIKEntities Model = new LORNEVIKEntities();

                CONTADOR_CONSUMIVEL Consumivel = Model.CONTADOR_CONSUMIVEL.Where(p => p.CONTADOR_CONSUMIVEL_ID == objContCons.CONTADOR_CONSUMIVEL_ID).FirstOrDefault();
                
                ///Atualiza a previsão de utilização baseado no ultimo consumo atual
                if (Consumivel.CONTADOR_CONSUMIVEL_CONTADOR_IMPRESSORA_ATUAL != objContCons.CONTADOR_CONSUMIVEL_CONTADOR_IMPRESSORA_ATUAL)
                {
                    try
                    {
                        int qtde_atual = Convert.ToInt32(objContCons.CONTADOR_CONSUMIVEL_QTDE_ATUAL);
                        int qtde_inicial;

                        // A stored initial level of "OK", in any case and with surrounding spaces
                        // ignored, is taken as 100. Any other text must parse as an integer, or
                        // the estimate is skipped.
                        if (Consumivel.CONTADOR_CONSUMIVEL_QTDE_INICIAL.ToUpper().Trim() == "OK")
                            qtde_inicial = 100;
                        else
                            qtde_inicial = Convert.ToInt32(Consumivel.CONTADOR_CONSUMIVEL_QTDE_INICIAL); 

                        // Percentage points consumed so far; for example, initial 100 and current
                        // 60 give 40. A value of zero makes the later division throw, and the
                        // inner catch skips the forecast.
                        int percentual = qtde_inicial - qtde_atual;

                        // Pages printed since the consumable's initial reading, taken from the
                        // printer counter difference; for example, 12000 now minus 10000 at start
                        // gives 2000.
                        long contador = Convert.ToInt64(objContCons.CONTADOR_CONSUMIVEL_CONTADOR_IMPRESSORA_ATUAL - Consumivel.CONTADOR_CONSUMIVEL_CONTADOR_IMPRESSORA_INICIAL);


                        // Needs CONTADOR_CONSUMIVEL_DATA_INICIAL; a null value throws here and the
                        // forecast is skipped.
                        TimeSpan tempodeuso = DateTime.Now - Consumivel.CONTADOR_CONSUMIVEL_DATA_INICIAL.Value;

                        // Pages per percentage point. Both operands are integers, so the division
                        // truncates before the result becomes decimal: 2000 / 40 gives 50, and
                        // 2000 / 30 gives 66.
                        decimal cubagem = contador / percentual;
                        // Pages per day over whole elapsed days; with 20 days, 2000 / 20 gives
                        // 100. Less than one full day makes Days 0, the division throws, and the
                        // forecast is skipped.
                        int cubagemdiaria = Convert.ToInt32(contador / tempodeuso.Days);

                        // Pages left at the current level; in the example, 60 × 50 gives 3000.
                        int cubagemrestante = Convert.ToInt32((decimal)qtde_atual * cubagem);
                        // Days left, 3000 / 100 = 30, so the end date is set 30 days from now. A
                        // daily rate of 0 throws here and skips the forecast.
                        int diasrestante = cubagemrestante / cubagemdiaria;

                        Consumivel.CONTADOR_CONSUMIVEL_PREVISAO_TERMINO = DateTime.Now.AddDays(diasrestante);
                    }
                    catch
                    {
                    }
                }

                // These copies run whether or not the forecast was recomputed. SaveChanges then
                // persists them together with any new end date.
                Consumivel.CONTADOR_CONSUMIVEL_CONTADOR_IMPRESSORA_ATUAL = objContCons.CONTADOR_CONSUMIVEL_CONTADOR_IMPRESSORA_ATUAL;
                Consumivel.CONTADOR_CONSUMIVEL_DATA_ATUAL = objContCons.CONTADOR_CONSUMIVEL_DATA_ATUAL;
                Consumivel.CONTADOR_CONSUMIVEL_QTDE_ATUAL = objContCons.CONTADOR_CONSUMIVEL_QTDE_ATUAL;
                Consumivel.CONTADOR_CONSUMIVEL_GENUINO = objContCons.CONTADOR_CONSUMIVEL_GENUINO;
                
                Model.SaveChanges();

                return true;
            }
            catch
            {
                return false;
            }
        }
        
        /// <summary>
        /// Soft delete: the record stays, but CONTADOR_CONSUMIVEL_ATIVO becomes false, which hides
        /// it from ObterContadorConsumivel and ObterConsumivelNãoOriginal. An unknown id throws on
        /// the assignment and the method returns false.
        /// </summary>
        public bool DesativaContadorConsumivel(int idContadorConsumivel)
        {
            try
            {
                LORNEVIKEntities Model = new LORNEVIKEntities();

                CONTADOR_CONSUMIVEL objContCons = Model.CONTADOR_CONSUMIVEL.Where(p => p.CONTADOR_CONSUMIVEL_ID == idContadorConsumivel).FirstOrDefault();
                objContCons.CONTADOR_CONSUMIVEL_ATIVO = false;
                Model.SaveChanges();

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Full reading history of a toner, oldest first. The list is empty when the toner has no
        /// readings and null only on error.
        /// </summary>
        public List<CONTADOR_TONER> obterListaContadorToner(int idToner)
        {
            try
            {
                LORNEVIKEntities Model = new LORNEVIKEntities();

                List<CONTADOR_TONER> Tonner = Model.CONTADOR_TONER
                                             .Where(p => p.TONER_ID == idToner)
                                             .OrderBy(m => m.CONTADOR_TONER_DATA_LEITURA)
                                             .ToList();

                return Tonner;
            }
            catch
            {
                return null;
            }
        } 

        /// <summary>
        /// Returns the first offline marker found for the printer; null means no marker or an
        /// error.
        /// </summary>
        public IMPRESSORA_OFFLINE ObterImpressoraOffLine(int idImpressora)
        {
            try
            {
                LORNEVIKEntities Model = new LORNEVIKEntities();

                IMPRESSORA_OFFLINE Imp = Model.IMPRESSORA_OFFLINE.Where(p => p.IMPRESSORA_ID == idImpressora).FirstOrDefault();
                
                return Imp;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Adds an offline marker without checking for an existing one. ObterImpressoraOffLine and
        /// ApagaOffLine each act only on the first row found for a printer.
        /// </summary>
        public bool inserirOffLine(IMPRESSORA_OFFLINE objContador)
        {
            try
            {
                LORNEVIKEntities Model = new LORNEVIKEntities();

                Model.IMPRESSORA_OFFLINE.Add(objContador);
                Model.SaveChanges();

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// True means the call finished without error, whether or not a row existed to delete. Only
        /// the first matching row is removed.
        /// </summary>
        public bool ApagaOffLine(int idimpressora)
        {
            try
            {
                LORNEVIKEntities Model = new LORNEVIKEntities();

                IMPRESSORA_OFFLINE Imp = Model.IMPRESSORA_OFFLINE.Where(p => p.IMPRESSORA_ID == idimpressora).FirstOrDefault();
                if (Imp != null)
                {
                    Model.IMPRESSORA_OFFLINE.Remove(Imp);
                    Model.SaveChanges();
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns every offline marker when idProjeto is null. Otherwise it returns only markers
        /// whose printer reaches that project through its queue, location and grouping.
        /// </summary>
        public List<IMPRESSORA_OFFLINE> ObterImpressorasOffLine(int? idProjeto)
        {
            try
            {
                LORNEVIKEntities Model = new LORNEVIKEntities();

                List<IMPRESSORA_OFFLINE> Imp = Model.IMPRESSORA_OFFLINE.Where(p => idProjeto == null || p.IMPRESSORA.FILA.LOCAL.AGRUPAMENTO.PROJETO_ID == idProjeto)
                                                                       .ToList();

                return Imp;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Highest recorded quantity per counter type among readings strictly before dtBilhete, as
        /// V_GRAFICO rows labelled "Tipo", largest first. A null quantity counts as 0 inside the
        /// maximum, so a type with only null readings still appears with 0. Example: type 1
        /// readings of 900 and 1200 and a type 2 reading of 300 yield (1, 1200) then (2, 300).
        /// </summary>
        public List<V_GRAFICO> obterUltimosContadoresImpressora(int idImpressora, DateTime dtBilhete)
        {
            try
            {
                LORNEVIKEntities Model = new LORNEVIKEntities();
                // Taking Max per group gives the highest value, not the value of the latest
                // reading; the two agree only while a meter never goes down.
                List<V_GRAFICO> graficos = Model.CONTADOR_FISICO.Where(p => p.IMPRESSORA_ID == idImpressora && p.CONTADOR_FISICO_DATA < dtBilhete)
                                                  .GroupBy(p => new { p.TIPO_CONTADOR_ID }, p => new { p.CONTADOR_FISICO_QUANTIDADE })
                                                  .Select(p => new V_GRAFICO
                                                  {
                                                      _ID = (int)p.Key.TIPO_CONTADOR_ID,
                                                      _CAMPO = "Tipo",
                                                      _QUANTIDADE = p.Max(m => m.CONTADOR_FISICO_QUANTIDADE == null ? 0 : m.CONTADOR_FISICO_QUANTIDADE.Value)
                                                  })
                                                  .OrderByDescending(p => p._QUANTIDADE)
                                                  .ToList();

                return graficos;
            }
            catch
            {
                return null;
            }
        }

    }
}
