/*
 * Business rules for printer page counters, toner levels and consumables, sitting between screens,
 * importers and ContadorDAO. Readings arrive in several ways: a single checked reading, manual
 * sets typed for a queue or a serial, a collector XML document, a USB XML file, and JSON text
 * split on braces. Each way stores CONTADOR_FISICO rows tagged with a counter type id. A reading
 * may not fall below the last stored one. Automatic readings, once stored, delete larger manual
 * ones through ExcluirContador, which also recalculates linked billing. Offline marks, toner
 * replacement, alerts and report rows come from the same data.
 */
using VELDAFEN.Bilhetador;
using VELDAFEN.Consumivel;
using VELDAFEN.Faturamento;
using VELDAFEN.Mail;
using AlertaBL = VELDAFEN.Mail.AlertaBL;
using VELDAFEN.Seguranca;
using WELMERA;
using WELMERA.Consumivel;
using WELMERA.Impressora;
using BraraDor;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;

namespace VELDAFEN.Impressora
{
    /// <summary>
    /// Holds no fields. Every method builds its own ContadorDAO or other BL objects, so calls do
    /// not depend on each other or on any order.
    /// </summary>
    public class ContadorBL
    {
        #region Contador Fisico
        /// <summary>
        /// Stores one reading after checking that it is not below the latest reading of the same
        /// printer and counter type, up to the end of its day. It returns what
        /// ContadorDAO.inserirContador returns. Callers treat a value above 0 as success, and
        /// ImportarJSON passes it on as the row id to delete. 0 means the reading was refused or
        /// failed, with the reason in Result. tipoErro is set to 0 and left there.
        /// </summary>
        public int inserirContador(CONTADOR_FISICO objContador, bool validado, out int tipoErro, out string Result, int? idUsuario)
        {
            tipoErro = 0;
            try
            {
                Result = String.Empty;

                // Moves the reading to the last minute of its day: 14:30 becomes 23:59 of the same
                // day, and 00:00 does too. A null CONTADOR_FISICO_DATA throws on .Value and ends
                // in the catch below with the generic message.
                var dataLimite = (objContador.CONTADOR_FISICO_DATA.Value.Date.AddDays(1)).AddMinutes(-1);

                // The comparison base is looked up with the same end-of-day limit that the new
                // reading will be stored under, so readings already saved later that day take
                // part.
                var ultimoContador = obterUltimoContador(Convert.ToInt32(objContador.IMPRESSORA_ID), dataLimite, Convert.ToInt32(objContador.TIPO_CONTADOR_ID));

                if (ultimoContador != null)
                {
                    // Only a drop is refused; equal values pass. With 1500 stored, 1500 is
                    // accepted and 1499 is refused. When no earlier reading exists, there is no
                    // check at all.
                    if (ultimoContador.CONTADOR_FISICO_QUANTIDADE > objContador.CONTADOR_FISICO_QUANTIDADE)
                    {
                        Result = "Contador inferior a um já cadastrado!";
                        return 0;
                    }
                }

                // The caller's date is replaced only after the check passes, so the stored row
                // always carries 23:59 of the reading day and the given user id.
                objContador.CONTADOR_FISICO_DATA = dataLimite;
                objContador.USUARIO_ID = idUsuario;
                return new ContadorDAO().inserirContador(objContador);
            }
            catch
            {
                // Every exception, from the lookup or from the DAO insert, gives the same message
                // and 0, so callers cannot tell a database error from bad input.
                Result = "Não foi possivel inserir contador!";
                return 0;
            }

        }

        /// <summary>
        /// Thin wrapper. The DAO's last argument is always null here, and dtInicio is optional.
        /// </summary>
        public CONTADOR_FISICO obterUltimoContador(int idImpressora, DateTime dtBilhetagem, int idTipoContador, DateTime? dtInicio = null)
        {
            return new ContadorDAO().obterUltimoContador(idImpressora, dtBilhetagem, idTipoContador, dtInicio, null);
        }

        public CONTADOR_FISICO obterProximoContador(int idImpressora, DateTime dtBilhetagem, int idTipoContador, DateTime? dtInicio = null)
        {
            return new ContadorDAO().obterProximoContador(idImpressora, dtBilhetagem, idTipoContador, dtInicio);
        }

        /// <summary>
        /// Manual entry of a whole set of readings for the printer behind a queue. General is
        /// required; duplex is optional and silently skipped when it does not parse; color and A3
        /// are only recorded when the equipment supports them and a value was typed. Each insert
        /// overwrites idErro and adds its message to result, so a rejected reading makes the
        /// whole entry return false.
        /// </summary>
        public bool inserirContador(int idFila, DateTime dtBilhetagem, string ContadorGeral, string ContadorDuplex, string ContadorColor, string ContadorA3, bool validado, int idUsuario, out int idErro, out string result)
        {
            idErro = 0;
            try
            {
                result = String.Empty;
                string resultado;

                //Buscar fila
                var objFila = new VELDAFEN.Fila.FilaBL().obterFila(idFila);

                //Contador Geral
                int Geral;
                try
                {
                    // Convert.ToInt32 turns a null string into 0 and throws for empty or
                    // non-numeric text. Only the latter reaches this message, and nothing has been
                    // stored yet at this point.
                    Geral = Convert.ToInt32(ContadorGeral);
                }
                catch
                {
                    result = "Contador Geral invalido!";
                    return false;
                }
                //Contador Duplex
                int Duplex;
                try
                {
                    // Duplex is inserted before the general reading. Any parse or insert exception
                    // is swallowed by the empty catch, so duplex is dropped without affecting the
                    // other readings.
                    Duplex = Convert.ToInt32(ContadorDuplex);
                    CONTADOR_FISICO objContadorDuplex = new CONTADOR_FISICO();
                    objContadorDuplex.CONTADOR_FISICO_DATA = dtBilhetagem;
                    objContadorDuplex.CONTADOR_FISICO_MANUAL = true;
                    objContadorDuplex.CONTADOR_FISICO_QUANTIDADE = Duplex;
                    objContadorDuplex.IMPRESSORA_ID = objFila.IMPRESSORA_ID;
                    objContadorDuplex.TIPO_CONTADOR_ID = 2; // Duplex
                    // resultado is empty when the insert succeeds and holds the refusal text
                    // otherwise. result therefore collects only failures, joined without any
                    // separator.
                    inserirContador(objContadorDuplex, validado, out idErro, out resultado, idUsuario);
                    result += resultado;
                }
                catch {/* Não faz nada duplex é opicional. */ }

                CONTADOR_FISICO objContadorGeral = new CONTADOR_FISICO();
                objContadorGeral.CONTADOR_FISICO_DATA = dtBilhetagem;
                objContadorGeral.CONTADOR_FISICO_MANUAL = true;
                objContadorGeral.CONTADOR_FISICO_QUANTIDADE = Geral;
                objContadorGeral.IMPRESSORA_ID = objFila.IMPRESSORA_ID;
                objContadorGeral.TIPO_CONTADOR_ID = 1; //Contador Geral
                // The return value is ignored; whether this reading was stored is only visible
                // through the message it adds to result.
                inserirContador(objContadorGeral, validado, out idErro, out resultado, idUsuario);
                result += resultado;

                //Contador color
                int Color;
                // Created outside the color branch so that the log below can read its quantity.
                // The quantity stays null when no color reading was taken, and the log then shows
                // an empty color value.
                CONTADOR_FISICO objContadorColor = new CONTADOR_FISICO();
                // The color flag is a plain bool on the queue's equipment type. The A3 flag
                // further down is nullable and compared with true, so a null A3 flag counts as no
                // A3.
                if (objFila.TIPO_EQUIPAMENTO.EQUIPAMENTO.EQUIPAMENTO_COLORIDO && !String.IsNullOrEmpty(ContadorColor))
                {
                    try
                    {
                        Color = Convert.ToInt32(ContadorColor);
                    }
                    catch
                    {
                        // This replaces result instead of appending to it. The duplex and general
                        // readings inserted above stay stored even though the call returns false.
                        result = "Contador color invalido!";
                        return false;
                    }

                    objContadorColor.CONTADOR_FISICO_DATA = dtBilhetagem;
                    objContadorColor.CONTADOR_FISICO_MANUAL = true;
                    objContadorColor.CONTADOR_FISICO_QUANTIDADE = Color;
                    objContadorColor.IMPRESSORA_ID = objFila.IMPRESSORA_ID;
                    objContadorColor.TIPO_CONTADOR_ID = 3; //Contador Colorido
                    inserirContador(objContadorColor, validado, out idErro, out resultado, idUsuario);
                    result += resultado;
                }

                //Contador A3
                int A3;
                // Equipment with no A3 flag set takes no A3 reading.
                if (objFila.TIPO_EQUIPAMENTO.EQUIPAMENTO.EQUIPAMENTO_A3 == true && !String.IsNullOrEmpty(ContadorA3))
                {
                    try
                    {
                        A3 = Convert.ToInt32(ContadorA3);
                    }
                    catch
                    {
                        // As with color, readings inserted earlier in this call remain stored when
                        // the A3 text fails to parse.
                        result = "Contador A3 invalido!";
                        return false;
                    }
                    CONTADOR_FISICO objContadorA3 = new CONTADOR_FISICO();
                    objContadorA3.CONTADOR_FISICO_DATA = dtBilhetagem;
                    objContadorA3.CONTADOR_FISICO_MANUAL = true;
                    objContadorA3.CONTADOR_FISICO_QUANTIDADE = A3;
                    objContadorA3.IMPRESSORA_ID = objFila.IMPRESSORA_ID;
                    objContadorA3.TIPO_CONTADOR_ID = 4; //Contador Geral A3
                    inserirContador(objContadorA3, validado, out idErro, out resultado, idUsuario);
                    result += resultado;
                }

                //gravar log
                if (objContadorGeral.CONTADOR_FISICO_MANUAL)
                {
                    try
                    {
                        LOG objLog = new LOG();
                        objLog.USUARIO_ID = idUsuario;
                        objLog.LOG_DATA = DateTime.Now;
                        objLog.LOG_DESCRICAO = "Inserido Bilhete maunal!";
                        // Only the general and color values go into the log; duplex and A3 values
                        // are not recorded. Any log failure is swallowed, so it never changes the
                        // outcome.
                        objLog.LOG_QUERY = "Geral: " + objContadorGeral.CONTADOR_FISICO_QUANTIDADE + " Color: " + (objContadorColor.CONTADOR_FISICO_QUANTIDADE.HasValue ? objContadorColor.CONTADOR_FISICO_QUANTIDADE.ToString() : "");
                        new VELDAFEN.Seguranca.LogBL().inserirLog(objLog);
                    }
                    catch { }
                }
                // Success is judged by result being empty: every insert adds its rejection message.
                if (String.IsNullOrEmpty(result))
                    return true;
                return false;
            }
            catch (Exception ex)
            {
                // Reached for exceptions outside the inner try blocks, such as a null navigation
                // property on the queue. Readings already inserted by then stay stored.
                result = "Não foi possivel inserir bilhetagem manual!/n" + ex.Message;
                return false;
            }
        }
        

        /// <summary>
        /// Manual entry of a general reading, and optionally a color reading, for a printer found
        /// by serial. Both readings are dated one day before now, and the single-reading insert
        /// then moves them to 23:59 of that day. Color is tried only after the general reading was
        /// accepted. The call returns true only when the general reading and any color reading were
        /// both stored.
        /// </summary>
        public bool inserirContador(string serial, DateTime dtBilhetagem, string ContadorGeral, string ContadorColor, bool Autorizado, out int TipoErro, out string result, int? idPerfil, int? idUsuario)
        {
            TipoErro = 0;
            try
            {
                result = String.Empty;

                //Buscar fila
                var objImpressora = new ImpressoraBL().obterImpressora(serial);

                //Contador Geral
                int Geral;
                try
                {
                    // Parsed here only to validate the text; the stored quantity below converts
                    // the same string again.
                    Geral = Convert.ToInt32(ContadorGeral);
                }
                catch
                {
                    result = "Contador Geral invalido!";
                    return false;
                }
                CONTADOR_FISICO objContadorGeral = new CONTADOR_FISICO();
                // Example: called at 10:00, the reading is dated 10:00 of the previous day and
                // stored as 23:59 of that day. CONTADOR_FISICO_DATA_REGISTRO keeps the real entry
                // time.
                objContadorGeral.CONTADOR_FISICO_DATA = DateTime.Now.AddDays(-1); ;
                objContadorGeral.CONTADOR_FISICO_DATA_REGISTRO = DateTime.Now;
                objContadorGeral.CONTADOR_FISICO_MANUAL = true;
                objContadorGeral.CONTADOR_FISICO_QUANTIDADE = Convert.ToInt32(ContadorGeral);
                objContadorGeral.IMPRESSORA_ID = objImpressora.IMPRESSORA_ID;
                objContadorGeral.TIPO_CONTADOR_ID = 1; //Contador Geral
                // Profiles 3 and 4 always pass Autorizado down as false. Other profiles, and a
                // null profile, keep the caller's value.
                if ((idPerfil == 3 || idPerfil == 4) && Autorizado)
                    Autorizado = false;    
                // A refused general reading returns false with the refusal text in result, and
                // color is not tried.
                if (inserirContador(objContadorGeral, Autorizado, out TipoErro, out result, idUsuario) > 0)
                {
                    if (!String.IsNullOrEmpty(ContadorColor)) //Contador Color
                    {
                        //Contador color
                        int Color;
                        try
                        {
                            Color = Convert.ToInt32(ContadorColor);
                        }
                        catch
                        {
                            // The general reading is already stored when the color text fails to
                            // parse.
                            result = "Contador Color invalido!";
                            return false;
                        }
                        CONTADOR_FISICO objContadorColor = new CONTADOR_FISICO();
                        objContadorColor.CONTADOR_FISICO_DATA = DateTime.Now.AddDays(-1);
                        objContadorColor.CONTADOR_FISICO_DATA_REGISTRO = DateTime.Now;
                        objContadorColor.CONTADOR_FISICO_MANUAL = true;
                        objContadorColor.CONTADOR_FISICO_QUANTIDADE = Convert.ToInt32(ContadorColor);
                        objContadorColor.IMPRESSORA_ID = objImpressora.IMPRESSORA_ID;
                        objContadorColor.TIPO_CONTADOR_ID = 3; //Contador Colorido

                        // result now holds the color insert's message and no longer the general
                        // one's.
                        if (inserirContador(objContadorColor, Autorizado, out TipoErro, out result, idUsuario) > 0)
                            return true;
                        return false;
                    }
                }
                else
                    return false;


                // Reached when the general reading was stored and no color text was given.
                return true;
            }
            catch (Exception ex)
            {
                result = ex.Message;
                return false;
            }
        }

        public CONTADOR_FISICO obterPrimeiroContador(int idImpressora, int idTipoContador)
        {
            return new ContadorDAO().obterPrimeiroContador(idImpressora, idTipoContador);
        }

        public CONTADOR_TONER obterUltimoContadorToner(int idTipoToner, string Serial)
        {
            return new ContadorDAO().obterUltimoContadorToner(idTipoToner, Serial);
        }

        public CONTADOR_TONER obterUltimoContadorToner(int idTipoToner, int idImpressora)
        {
            return new ContadorDAO().obterUltimoContadorToner(idTipoToner, idImpressora);
        }

        public List<CONTADOR_TONER> obterlistContadorToner(int idToner)
        {
            return new ContadorDAO().obterListaContadorToner(idToner);
        }

        /// <summary>
        /// Imports a collector XML document. For each Impressora element whose Serial matches a
        /// known printer, it stores counter readings, toner levels and consumable states, then
        /// clears the printer's offline mark. Afterwards each Header updates the collector with its
        /// server name and file date. Each reading, toner and consumable has its own try/catch that
        /// writes to the event log, so one bad entry does not stop the rest. It returns false only
        /// when an exception escapes them, for example a printer element without Serial or IP;
        /// printers handled before that stay saved.
        /// </summary>
        public bool importaDadosArquivo(XDocument doc)
        {
            try
            {
                // The collector id comes from the first known printer whose queue location has
                // one. It stays 0 when none does and is still passed to atualizaDadosBilhetador
                // below.
                int idBilhetador = 0;
                string cliente = "";
                // When the setting is absent the value is null, which the log line below shows
                // as empty.
                try { cliente = ConfigurationManager.AppSettings["Cliente"]; }
                catch { }

                ContadorDAO dao = new ContadorDAO();
                XDocument xd = doc;
                var resultadoImpressora = from c in xd.Descendants("Impressora")
                                          select c;

                foreach (XElement node in resultadoImpressora)
                {
                    string Serial = node.Element("Serial").Value;
                    string IP = node.Element("IP").Value;


                    IMPRESSORA impressora = new ImpressoraBL().obterImpressora(Serial);
                    // Reset for each printer. It receives the printer's general (type 1) reading
                    // from the file, and the toner and consumable records below store it. It stays
                    // 0 when the file has no general reading for the printer, and holds the last
                    // one when there are several.
                    int posicao = 0;
                    if (impressora != null)
                    {
                        try
                        {
                            // Only the first printer that yields an id sets it. Errors while
                            // walking the queue and location chain are ignored.
                            if (idBilhetador == 0)
                                idBilhetador = impressora.FILA.LOCAL.BILHETADOR_ID.HasValue ? impressora.FILA.LOCAL.BILHETADOR_ID.Value : 0;
                        }
                        catch { }

                        var resultadoContadores = from c in node.Descendants("Contador")
                                                  select c;

                        EventLog.WriteEntry("LORNEVIKConsolidador", "Incluindo contadores: " + resultadoContadores.Count().ToString());
                        foreach (XElement node2 in resultadoContadores)
                        {
                            try
                            {
                                // Each Contador element needs TipoContadorID, Posicao and
                                // DataLeitura. A missing or non-numeric value throws, and that
                                // element is logged as contador 1 and not stored.
                                int TipoContadorID = Convert.ToInt32(node2.Element("TipoContadorID").Value);
                                int Posicao = Convert.ToInt32(node2.Element("Posicao").Value);

                                // For a general reading, the paper stock is updated first when the
                                // queue's contract flags paper. This happens whether or not the
                                // reading is stored below.
                                if (TipoContadorID == 1)
                                {
                                    EventLog.WriteEntry("LORNEVIKConsolidador", "Entrou contador geral!");
                                    posicao = Posicao;
                                    try
                                    {
                                        if (impressora.FILA.TIPO_EQUIPAMENTO.CONTRATO.CONTRATO_PAPEL.HasValue && impressora.FILA.TIPO_EQUIPAMENTO.CONTRATO.CONTRATO_PAPEL.Value)
                                        {
                                            new EstoqueBL().AtualizaPapelBilhetagem(impressora.IMPRESSORA_ID, posicao, TipoContadorID);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        EventLog.WriteEntry("LORNEVIKConsolidador", "Erro para achar a fila! " + ex.Message);
                                    }
                                }

                                // A general reading is stored unless
                                // verificaContadorAutomaticoMaior reports a larger automatic
                                // reading of the same type. After a successful insert, larger
                                // manual readings are deleted through ExcluirContador, which also
                                // recalculates billing.
                                if (TipoContadorID == 1)
                                {
                                    DateTime dtColeta = Convert.ToDateTime(node2.Element("DataLeitura").Value);
                                    CONTADOR_FISICO objContador = new CONTADOR_FISICO();
                                    objContador.CONTADOR_FISICO_DATA = dtColeta;
                                    objContador.CONTADOR_FISICO_MANUAL = false;
                                    objContador.CONTADOR_FISICO_QUANTIDADE = Posicao;
                                    objContador.IMPRESSORA_ID = impressora.IMPRESSORA_ID;
                                    objContador.TIPO_CONTADOR_ID = TipoContadorID;
                                    objContador.CONTADOR_FISICO_DATA_REGISTRO = DateTime.Now;
                                    EventLog.WriteEntry("LORNEVIKConsolidador", "Valida diferente cliente " + cliente + " e contador" + Posicao.ToString());

                                    if (!verificaContadorAutomaticoMaior(impressora.IMPRESSORA_ID, TipoContadorID, Posicao))
                                    {
                                        EventLog.WriteEntry("LORNEVIKConsolidador", "Inserindo contador!");
                                        if (dao.inserirContador(objContador) > 0)
                                        {
                                            VerificaSeTemBilhetagemManualMaior(impressora.IMPRESSORA_ID, TipoContadorID, Posicao);
                                        }
                                    }
                                }
                                else if (impressora.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_COLORIDO && TipoContadorID == 3)
                                {
                                    // Unlike the general reading, the other types must also pass
                                    // VerificaSeTemBilhetagemAutomaticaMaior before insertion. A
                                    // type 3 reading on equipment not flagged as color does not
                                    // match this branch and is handled by the final else.
                                    EventLog.WriteEntry("LORNEVIKConsolidador", "Entrou contador colorido!");
                                    DateTime dtColeta = Convert.ToDateTime(node2.Element("DataLeitura").Value);
                                    CONTADOR_FISICO objContador = new CONTADOR_FISICO();
                                    objContador.CONTADOR_FISICO_DATA = dtColeta;
                                    objContador.CONTADOR_FISICO_MANUAL = false;
                                    objContador.CONTADOR_FISICO_QUANTIDADE = Posicao;
                                    objContador.IMPRESSORA_ID = impressora.IMPRESSORA_ID;
                                    objContador.TIPO_CONTADOR_ID = TipoContadorID;
                                    objContador.CONTADOR_FISICO_DATA_REGISTRO = DateTime.Now;

                                    if (!verificaContadorAutomaticoMaior(impressora.IMPRESSORA_ID, TipoContadorID, Posicao))
                                    {
                                        EventLog.WriteEntry("LORNEVIKConsolidador", "Verificado posição! " + Posicao.ToString());
                                        if (!VerificaSeTemBilhetagemAutomaticaMaior(impressora.IMPRESSORA_ID, TipoContadorID, Posicao))
                                        {
                                            EventLog.WriteEntry("LORNEVIKConsolidador", "Vai inserir contador colorido!");
                                            if (dao.inserirContador(objContador) > 0)
                                                VerificaSeTemBilhetagemManualMaior(impressora.IMPRESSORA_ID, TipoContadorID, Posicao);
                                        }
                                    }
                                }
                                else if (TipoContadorID == 4)
                                {
                                    // The A3 flag is read with .Value, so a null flag throws and
                                    // the element is logged. Equipment flagged as not A3 drops the
                                    // reading without any log entry.
                                    if (impressora.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_A3.Value == true)
                                    {
                                        DateTime dtColeta = Convert.ToDateTime(node2.Element("DataLeitura").Value);
                                        CONTADOR_FISICO objContador = new CONTADOR_FISICO();
                                        objContador.CONTADOR_FISICO_DATA = dtColeta;
                                        objContador.CONTADOR_FISICO_MANUAL = false;
                                        objContador.CONTADOR_FISICO_QUANTIDADE = Posicao;
                                        objContador.IMPRESSORA_ID = impressora.IMPRESSORA_ID;
                                        objContador.TIPO_CONTADOR_ID = TipoContadorID;
                                        objContador.CONTADOR_FISICO_DATA_REGISTRO = DateTime.Now;

                                        if (!verificaContadorAutomaticoMaior(impressora.IMPRESSORA_ID, TipoContadorID, Posicao))
                                        {
                                            if (!VerificaSeTemBilhetagemAutomaticaMaior(impressora.IMPRESSORA_ID, TipoContadorID, Posicao))
                                            {
                                                if (dao.inserirContador(objContador) > 0)
                                                    VerificaSeTemBilhetagemManualMaior(impressora.IMPRESSORA_ID, TipoContadorID, Posicao);
                                            }
                                        }
                                    }
                                }
                                else if (TipoContadorID == 5)
                                {
                                    // Type 5 readings are kept only for equipment flagged both A3
                                    // and color; any other equipment drops them without a log
                                    // entry.
                                    if (impressora.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_A3.Value == true && impressora.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_COLORIDO)
                                    {
                                        DateTime dtColeta = Convert.ToDateTime(node2.Element("DataLeitura").Value);
                                        CONTADOR_FISICO objContador = new CONTADOR_FISICO();
                                        objContador.CONTADOR_FISICO_DATA = dtColeta;
                                        objContador.CONTADOR_FISICO_MANUAL = false;
                                        objContador.CONTADOR_FISICO_QUANTIDADE = Posicao;
                                        objContador.IMPRESSORA_ID = impressora.IMPRESSORA_ID;
                                        objContador.TIPO_CONTADOR_ID = TipoContadorID;
                                        objContador.CONTADOR_FISICO_DATA_REGISTRO = DateTime.Now;

                                        if (!verificaContadorAutomaticoMaior(impressora.IMPRESSORA_ID, TipoContadorID, Posicao))
                                        {
                                            if (!VerificaSeTemBilhetagemAutomaticaMaior(impressora.IMPRESSORA_ID, TipoContadorID, Posicao))
                                            {
                                                if ( dao.inserirContador(objContador) > 0)
                                                    VerificaSeTemBilhetagemManualMaior(impressora.IMPRESSORA_ID, TipoContadorID, Posicao);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Any other type id, and a type 3 reading on equipment not
                                    // flagged as color, is stored with the same two checks and no
                                    // equipment condition.
                                    EventLog.WriteEntry("LORNEVIKConsolidador", "Entrou contador Aleatório " + TipoContadorID.ToString() + "!");
                                    DateTime dtColeta = Convert.ToDateTime(node2.Element("DataLeitura").Value);
                                    CONTADOR_FISICO objContador = new CONTADOR_FISICO();
                                    objContador.CONTADOR_FISICO_DATA = dtColeta;
                                    objContador.CONTADOR_FISICO_MANUAL = false;
                                    objContador.CONTADOR_FISICO_QUANTIDADE = Posicao;
                                    objContador.IMPRESSORA_ID = impressora.IMPRESSORA_ID;
                                    objContador.TIPO_CONTADOR_ID = TipoContadorID;
                                    objContador.CONTADOR_FISICO_DATA_REGISTRO = DateTime.Now;

                                    if (!verificaContadorAutomaticoMaior(impressora.IMPRESSORA_ID, TipoContadorID, Posicao)) 
                                    {
                                        if (!VerificaSeTemBilhetagemAutomaticaMaior(impressora.IMPRESSORA_ID, TipoContadorID, Posicao))
                                        {
                                            EventLog.WriteEntry("LORNEVIKConsolidador", "Vai inserir contador aleatório!");
                                            if (dao.inserirContador(objContador) > 0)
                                                VerificaSeTemBilhetagemManualMaior(impressora.IMPRESSORA_ID, TipoContadorID, Posicao);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                EventLog.WriteEntry("LORNEVIKConsolidador", "Erro ao gravar contador 1 - Message: " + ex.Message + " - Inner:" + ex.InnerException);
                            }
                        }

                        // Toner elements are read after all counters of the same printer, so
                        // posicao already holds the general reading from this file.
                        var resultadoToners = from c in node.Descendants("Toner") select c;

                        foreach (XElement node3 in resultadoToners)
                        {
                            try
                            {
                                // CorID, TonerSerial, Status, DataLeitura and DataInstalacao are
                                // required. A missing element throws on .Value, and that toner is
                                // skipped and logged as contador 2.
                                int CorID = Convert.ToInt32(node3.Element("CorID").Value);
                                string TonerSerial = node3.Element("TonerSerial").Value;
                                int Status = Convert.ToInt32(node3.Element("Status").Value);
                                DateTime dtColeta = Convert.ToDateTime(node3.Element("DataLeitura").Value);

                                string rendimento;
                                string paginas;
                                string genuino;
                                string dataInstantacao;

                                // Optional fields: a missing element throws on .Value and falls
                                // back to an empty string, which leaves the converted value null
                                // below. A missing Genuino counts as genuine.
                                try { rendimento = node3.Element("Rendimento").Value; }
                                catch { rendimento = string.Empty; }

                                try { paginas = node3.Element("Paginas").Value; }
                                catch { paginas = string.Empty; }

                                try { genuino = node3.Element("Genuino").Value; }
                                catch { genuino = "true"; }

                                dataInstantacao = node3.Element("DataInstalacao").Value;

                                int? rendimentoInt = null;
                                int? paginasInt = null;
                                DateTime? dataInstantacaoDt = null;
                                bool? genuinoBool = null;

                                if (!string.IsNullOrEmpty(rendimento))
                                    rendimentoInt = Convert.ToInt32(rendimento);

                                if (!string.IsNullOrEmpty(paginas))
                                    paginasInt = Convert.ToInt32(paginas);

                                // An installation date that fails to convert is logged and left
                                // null; the toner is still processed.
                                try
                                {
                                    if (!string.IsNullOrEmpty(dataInstantacao))
                                        dataInstantacaoDt = Convert.ToDateTime(dataInstantacao);
                                }
                                catch (Exception ex)
                                {
                                    EventLog.WriteEntry("LORNEVIKConsolidador", "Erro ao converter data: Data-" + dataInstantacao + " \n" + ex.Message);
                                }
                                // Genuino text that does not parse as a boolean throws, and the
                                // whole toner is skipped.
                                if (!string.IsNullOrEmpty(genuino))
                                    genuinoBool = Convert.ToBoolean(genuino);

                                TonerBL bl = new TonerBL();
                                // This lookup uses the reported serial. It is redone below with a
                                // built serial when the reported one is blank.
                                TONER objToner = bl.BuscaToner(TonerSerial, impressora.IMPRESSORA_ID);

                                // A toner that reports its own serial is inserted the first time
                                // it is seen and updated on later imports.
                                if (!string.IsNullOrEmpty(TonerSerial.Trim()))
                                {
                                    if (objToner == null)
                                        objToner = bl.InserirToner(TonerSerial, impressora.IMPRESSORA_ID, CorID, rendimentoInt, paginasInt, dataInstantacaoDt, genuinoBool);
                                    else
                                        bl.AtualizaDadosTonner(TonerSerial, CorID, Status, impressora.IMPRESSORA_ID, rendimentoInt, paginasInt, dataInstantacaoDt, genuinoBool, posicao);
                                }
                                else
                                {
                                    // Without a serial, one is built from the inventory serial and
                                    // the color id. Each color slot of a printer therefore maps to
                                    // one toner record at a time.
                                    TonerSerial = impressora.INVENTARIO.INVENTARIO_SERIAL + "_" + CorID.ToString();
                                    objToner = bl.BuscaToner(TonerSerial, impressora.IMPRESSORA_ID);

                                    if (objToner != null)
                                    {
                                        // The newest reading is the one with the highest
                                        // CONTADOR_TONER_ID. Max throws on a toner with no
                                        // readings, and that toner is then skipped and logged.
                                        int idMax = objToner.CONTADOR_TONER.Max(p => p.CONTADOR_TONER_ID);
                                        var consTonerMax = objToner.CONTADOR_TONER.Where(c => c.CONTADOR_TONER_ID == idMax).OrderBy(p => p.CONTADOR_TONER_QTDE).FirstOrDefault();

                                        // A rise of more than 20 in the level means a new
                                        // cartridge. With a last value of 10 and Status 35, 10 <
                                        // 15 holds: the old record is renamed with the inventory
                                        // serial and today's date, and a new one takes the built
                                        // serial. With a last value of 20 and Status 35, the toner
                                        // is only updated.
                                        if (consTonerMax.CONTADOR_TONER_QTDE < Status - 20)
                                        {
                                            bl.AtualizarTonerSerial(objToner.TONER_ID, impressora.INVENTARIO.INVENTARIO_SERIAL + "_" + DateTime.Now.ToShortDateString());
                                            objToner = bl.InserirToner(TonerSerial, impressora.IMPRESSORA_ID, CorID, rendimentoInt, paginasInt, dataInstantacaoDt, genuinoBool);
                                        }
                                        else
                                            bl.AtualizaDadosTonner(TonerSerial, CorID, Status, impressora.IMPRESSORA_ID, rendimentoInt, paginasInt, dataInstantacaoDt, genuinoBool, posicao);
                                    }
                                    else
                                        objToner = bl.InserirToner(TonerSerial, impressora.IMPRESSORA_ID, CorID, rendimentoInt, paginasInt, dataInstantacaoDt, genuinoBool);
                                }

                                // One CONTADOR_TONER row is added for each Toner element,
                                // whichever path ran above. The printer counter is attached only
                                // when a general reading was seen for this printer.
                                CONTADOR_TONER objContadorToner = new CONTADOR_TONER();
                                objContadorToner.CONTADOR_TONER_DATA_LEITURA = dtColeta;
                                objContadorToner.CONTADOR_TONER_QTDE = Status;
                                objContadorToner.TONER_ID = objToner.TONER_ID;
                                objContadorToner.CONTADOR_TONER_DATA = DateTime.Now;
                                if (posicao > 0)
                                    objContadorToner.CONTADOR_TONER_CONTADOR_IMPRESSORA = posicao;

                                dao.inserirContadorTonner(objContadorToner);

                                #region Alerta de Toner

                                MailBL mail = new MailBL();

                                try
                                {
                                    // Status 14 or below sends a low-toner mail and 15 does not.
                                    // Mail errors are ignored, so the stored reading is kept
                                    // either way.
                                    if (Status < 15)
                                    {
                                        //Enviando alerta de email!
                                        mail.sendMailAlertaToner(impressora.FILA.LOCAL.AGRUPAMENTO.PROJETO_ID,impressora.INVENTARIO.INVENTARIO_SERIAL, TonerSerial, bl.ObterToner(objToner.TONER_ID).TIPO_TONER.TIPO_TONER_DESCRICAO, impressora.FILA.LOCAL.AGRUPAMENTO.PROJETO.PROJETO_NOME, Status.ToString());
                                    }
                                }
                                catch { }

                                #endregion
                            }
                            catch (Exception ex)
                            {
                                EventLog.WriteEntry("LORNEVIKConsolidador", "Erro ao gravar contador 2 - Message: " + ex.Message + " - Inner:" + ex.InnerException);
                            }
                        }

                        var resultadoConsumivel = from c in node.Descendants("Consumivel") select c;

                        foreach (XElement node4 in resultadoConsumivel)
                        {
                            try
                            {
                                Nullable<bool> original = null;

                                // CONSUMIVEL_ID, CONSUMIVEL_SERIAL, CONSUMIVEL_QTDE,
                                // CONSUMIVEL_DATA and CONSUMIVEL_GENUINO are all required. The
                                // quantity is kept as text and never converted here.
                                int ConsumivelId = Convert.ToInt32(node4.Element("CONSUMIVEL_ID").Value);
                                string SerialConsumivel = node4.Element("CONSUMIVEL_SERIAL").Value;
                                string Qtde = node4.Element("CONSUMIVEL_QTDE").Value;
                                DateTime dtBilhete = Convert.ToDateTime(node4.Element("CONSUMIVEL_DATA").Value);
                                string Original = node4.Element("CONSUMIVEL_GENUINO").Value;

                                // An empty genuine flag leaves it null. A null flag neither raises
                                // the non-genuine alert nor counts as genuine.
                                if (!string.IsNullOrEmpty(Original))
                                    original = Convert.ToBoolean(Original);

                                    // A consumable record is keyed by consumable id, printer and
                                    // serial, so a new serial in the same slot starts a new
                                    // record.
                                    CONTADOR_CONSUMIVEL objContador = new ContadorDAO().ObterContadorConsumivel(ConsumivelId, impressora.IMPRESSORA_ID, SerialConsumivel);

                                    if (objContador == null)
                                    {
                                        // Before a new record is written, the previous record for
                                        // this consumable and printer is checked for early removal
                                        // and deactivated.
                                        VerificaConsumivelRetirado(impressora.IMPRESSORA_ID, ConsumivelId);

                                        objContador = new CONTADOR_CONSUMIVEL();
                                        objContador.CONSUMIVEL_ID = ConsumivelId;
                                        objContador.IMPRESSORA_ID = impressora.IMPRESSORA_ID;
                                        // Initial and current values start equal, and later
                                        // imports move only the current ones. Usage can then be
                                        // read as the difference between the two.
                                        objContador.CONTADOR_CONSUMIVEL_CONTADOR_IMPRESSORA_ATUAL = posicao;
                                        objContador.CONTADOR_CONSUMIVEL_CONTADOR_IMPRESSORA_INICIAL = posicao;
                                        objContador.CONTADOR_CONSUMIVEL_DATA_ATUAL = dtBilhete;
                                        objContador.CONTADOR_CONSUMIVEL_DATA_INICIAL = dtBilhete;
                                        objContador.CONTADOR_CONSUMIVEL_QTDE_ATUAL = Qtde;
                                        objContador.CONTADOR_CONSUMIVEL_QTDE_INICIAL = Qtde;
                                        objContador.CONTADOR_CONSUMIVEL_SERIAL = SerialConsumivel;
                                        objContador.CONTADOR_CONSUMIVEL_ATIVO = true;
                                        objContador.CONTADOR_CONSUMIVEL_GENUINO = original;
                                        new ContadorDAO().inserirContadorConsumivel(objContador);

                                        // A non-genuine part triggers an alert only when first
                                        // registered, not on later updates of the same part.
                                        if (objContador.CONTADOR_CONSUMIVEL_GENUINO == false)
                                            new AlertaBL().EnviarAlerta((int)WELMERA.Enum.EnumTipoAlerta.Consumiveis_nao_originais, impressora.FILA.LOCAL.AGRUPAMENTO.PROJETO_ID, impressora.FILA.LOCAL_ID, impressora.INVENTARIO.INVENTARIO_SERIAL, impressora.IMPRESSORA_IP, new ConsumivelBL().obterConsumivel(ConsumivelId).CONSUMIVEL_DESCRICAO, objContador.CONTADOR_CONSUMIVEL_DATA_ATUAL);
                                    }
                                    else
                                    {
                                        // Only the current fields change, and the initial values
                                        // keep the first report. The genuine flag follows the
                                        // latest report.
                                        objContador.CONTADOR_CONSUMIVEL_CONTADOR_IMPRESSORA_ATUAL = posicao;
                                        objContador.CONTADOR_CONSUMIVEL_DATA_ATUAL = dtBilhete;
                                        objContador.CONTADOR_CONSUMIVEL_QTDE_ATUAL = Qtde;
                                        objContador.CONTADOR_CONSUMIVEL_GENUINO = original;
                                        new ContadorDAO().AtualizaContadorConsumivel(objContador);
                                    }
                            }
                            catch (Exception ex)
                            {
                                EventLog.WriteEntry("LORNEVIKConsolidador", "Erro ao gravar contador 3 - Message: " + ex.Message + " - Inner:" + ex.InnerException);
                            }
                        }
                        // Every known printer in the file loses its offline mark here, even when
                        // all of its entries failed.
                        dao.ApagaOffLine(impressora.IMPRESSORA_ID);
                    }
                }

                //Gravar nome do servidor e a data do arquivo xml
                try
                {
                    // Header elements are handled after all printers so that idBilhetador is
                    // already known. Errors here are ignored and do not affect the result.
                    var resultadoHeader = from h in xd.Descendants("Header") select h;

                    foreach (XElement node in resultadoHeader)
                    {
                        string serverName = node.Element("NomeServidor").Value;
                        DateTime dtArquivo = Convert.ToDateTime(node.Element("DataArquivo").Value);
                        new BilhetadorBL().atualizaDadosBilhetador(idBilhetador, serverName, dtArquivo);
                    }
                }
                catch { }


                return true;
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("LORNEVIKConsolidador", "Erro: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Imports a USB XML file of Bilhete elements, each holding one general reading that is
        /// stored as automatic under the USB user when that login exists. Unlike the collector
        /// import, nothing checks for larger automatic readings before inserting. For color
        /// equipment a color reading is estimated from earlier data, and each Header's server name
        /// is written to the printer. Errors in single entries are discarded, so the method returns
        /// true unless setup fails.
        /// </summary>
        public bool importaDadosArquivoUSB(XDocument doc)
        {
            try
            {
                ContadorDAO dao = new ContadorDAO();
                XDocument xd = doc;
                var resultadoImpressora = from c in xd.Descendants("Bilhete")
                                          select c;

                int? idUsuario = null;
                /*
                 * Obtendo o id do usuario do USB para gravar os contadores
                */
                try
                {
                    // The user id lets the color estimate below leave out readings this import
                    // created. If the login does not exist, the id stays null, and the != test
                    // then leaves out readings that have no user.
                    USUARIO objUsuario = new UsuarioBL().ObterUsuarioLogin("USB");
                    if (objUsuario != null)
                        idUsuario = objUsuario.USUARIO_ID;
                }
                catch { }
                foreach (XElement node in resultadoImpressora)
                {
                    try
                    {
                        string Serial = node.Element("Serial").Value;
                        string Modelo = node.Element("Modelo").Value;
                        IMPRESSORA impressora = new ImpressoraBL().obterImpressora(Serial);

                        // Parsed before the printer check, so a non-numeric Contador skips the
                        // entry even when the serial is unknown.
                        int Contador = Convert.ToInt32(node.Element("Contador").Value);

                        if (impressora != null)
                        {
                            DateTime dtBilhete = Convert.ToDateTime(node.Element("Data").Value);

                            // A zero or negative reading stores nothing and skips the paper
                            // update, but the color estimate below still runs with that value.
                            if (Contador > 0)
                            {
                                CONTADOR_FISICO objContador = new CONTADOR_FISICO();
                                objContador.CONTADOR_FISICO_DATA = dtBilhete;
                                objContador.CONTADOR_FISICO_MANUAL = false;
                                objContador.CONTADOR_FISICO_QUANTIDADE = Contador;
                                objContador.IMPRESSORA_ID = impressora.IMPRESSORA_ID;
                                objContador.TIPO_CONTADOR_ID = 1;
                                objContador.CONTADOR_FISICO_DATA_REGISTRO = DateTime.Now;
                                objContador.USUARIO_ID = idUsuario;
                                if (dao.inserirContador(objContador) > 0)
                                {
                                    // As in the collector import, a successful insert removes
                                    // manual readings larger than this one.
                                    VerificaSeTemBilhetagemManualMaior(impressora.IMPRESSORA_ID, 1, Contador);
                                }
                                if (impressora.FILA.TIPO_EQUIPAMENTO.CONTRATO.CONTRATO_PAPEL.HasValue && impressora.FILA.TIPO_EQUIPAMENTO.CONTRATO.CONTRATO_PAPEL.Value)
                                {
                                    new EstoqueBL().AtualizaPapelBilhetagem(impressora.IMPRESSORA_ID, Contador, 1);
                                }
                            }


                            if (impressora.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_COLORIDO)
                            {
                                /*
                                 * Estimar o valor do contador Color
                                 */
                                try
                                {
                                    //Obter Contatdores
                                    List<CONTADOR_FISICO> geral = dao.obterContador(impressora.IMPRESSORA_ID, impressora.IMPRESSORA_DATA_INSTALACAO, DateTime.Now, 1);
                                    List<CONTADOR_FISICO> color = dao.obterContador(impressora.IMPRESSORA_ID, impressora.IMPRESSORA_DATA_INSTALACAO, DateTime.Now, 3);

                                    // Both lists run from installation to now and leave out this
                                    // import's user. cult and cpenult are the two newest color
                                    // readings, and gult and gpenult are the two newest general
                                    // readings not after cult. If any of them is absent, the code
                                    // throws on access and the catch stores no estimate.
                                    CONTADOR_FISICO cult = color.Where(a => a.USUARIO_ID != idUsuario).OrderByDescending(p => p.CONTADOR_FISICO_DATA).FirstOrDefault();
                                    CONTADOR_FISICO cpenult = color.Where(a => a.USUARIO_ID != idUsuario && a.CONTADOR_FISICO_DATA < cult.CONTADOR_FISICO_DATA).OrderByDescending(p => p.CONTADOR_FISICO_DATA).FirstOrDefault();

                                    CONTADOR_FISICO gult = geral.Where(a => a.USUARIO_ID != idUsuario && a.CONTADOR_FISICO_DATA <= cult.CONTADOR_FISICO_DATA).OrderByDescending(p => p.CONTADOR_FISICO_DATA).FirstOrDefault();
                                    CONTADOR_FISICO gpenult = geral.Where(a => a.USUARIO_ID != idUsuario && a.CONTADOR_FISICO_DATA < gult.CONTADOR_FISICO_DATA).OrderByDescending(p => p.CONTADOR_FISICO_DATA).FirstOrDefault();

                                    //Calcular Taxa de crescimento
                                    decimal xintervalos = gult.CONTADOR_FISICO_QUANTIDADE.Value - gpenult.CONTADOR_FISICO_QUANTIDADE.Value;
                                    decimal yintervalos = cult.CONTADOR_FISICO_QUANTIDADE.Value - cpenult.CONTADOR_FISICO_QUANTIDADE.Value;
                                    // taxa is color pages per general page between the two pairs.
                                    // When both general readings are equal, the decimal division
                                    // throws and no estimate is stored.
                                    decimal taxa = yintervalos / xintervalos;

                                    //Estimar contadores color para todos os contadores de Geral coletados a partir do ultimo contador geral

                                    int xIntervalo = Convert.ToInt32(Contador) - gult.CONTADOR_FISICO_QUANTIDADE.Value;

                                    // Example: general 1000 then 2000 and color 300 then 700 give
                                    // taxa 0.4. A USB reading of 2500 is 500 past gult, which adds
                                    // 200 to 700 for an estimate of 900. Convert.ToInt32 rounds
                                    // the decimal to the nearest integer, with ties going to the
                                    // even number.
                                    int yIntervalo = Convert.ToInt32((decimal)xIntervalo * taxa);

                                    yIntervalo += cult.CONTADOR_FISICO_QUANTIDADE.Value;

                                    CONTADOR_FISICO objContador2 = new CONTADOR_FISICO();
                                    objContador2.CONTADOR_FISICO_DATA = dtBilhete;
                                    objContador2.CONTADOR_FISICO_MANUAL = false;
                                    objContador2.CONTADOR_FISICO_QUANTIDADE = yIntervalo;
                                    objContador2.IMPRESSORA_ID = impressora.IMPRESSORA_ID;
                                    objContador2.TIPO_CONTADOR_ID = 3;
                                    objContador2.CONTADOR_FISICO_DATA_REGISTRO = DateTime.Now;
                                    objContador2.USUARIO_ID = idUsuario;
                                    // The estimate is inserted directly, without the checks used
                                    // elsewhere and without removing larger manual readings.
                                    dao.inserirContador(objContador2);
                                }
                                catch { }
                            }
                            try
                            {
                                //Gravar nome do servidor e a data do arquivo xml
                                {
                                    // Every Header's server name is written to this printer, and
                                    // this repeats for each Bilhete entry in the file.
                                    var resultadoHeader = (from h in xd.Descendants("Header") select h).ToList();

                                    foreach (XElement node2 in resultadoHeader)
                                    {
                                        string serverName = node2.Element("NomeServidor").Value;
                                        new ImpressoraBL().atualizarImpressora(impressora.IMPRESSORA_ID, serverName);
                                    }
                                }
                            }
                            catch { }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The message is kept in a local and dropped, so a failing entry leaves no
                        // trace and the loop goes on.
                        String a = ex.Message;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("LORNEVIKConsolidador", "Erro: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Marks each printer in a collector document as offline. A printer without an offline
        /// record gets one dated now and an offline alert. A printer already marked is left as it
        /// is, so the alert fires once until importaDadosArquivo clears the mark with ApagaOffLine.
        /// Any exception silently ends the whole loop, so the printers after a failing one are not
        /// marked.
        /// </summary>
        public void AtualizaImpressoraOffLine(XDocument doc)
        {
            try
            {
                ContadorDAO dao = new ContadorDAO();
                XDocument xd = doc;
                var resultadoImpressora = from c in xd.Descendants("Impressora")
                                          select c;

                foreach (XElement node in resultadoImpressora)
                {
                    string Serial = node.Element("Serial").Value;
                    string IP = node.Element("IP").Value;

                    IMPRESSORA impressora = new ImpressoraBL().obterImpressora(Serial);

                    #region IMPRESSORA_OFFLINE

                    // A null result means the printer is not marked yet. Only in that case is a
                    // record inserted and the alert sent.
                    IMPRESSORA_OFFLINE objOFFLine = dao.ObterImpressoraOffLine(impressora.IMPRESSORA_ID);

                    if (objOFFLine == null)
                    {
                        objOFFLine = new IMPRESSORA_OFFLINE();
                        objOFFLine.IMPRESSORA_ID = impressora.IMPRESSORA_ID;
                        objOFFLine.IMPRESSORA_OFFLINE_DATA = DateTime.Now;
                        dao.inserirOffLine(objOFFLine);

                        //Alertar Offline
                        new AlertaBL().EnviarAlerta((int)WELMERA.Enum.EnumTipoAlerta.Impressora_OffLine, impressora.FILA.LOCAL.AGRUPAMENTO.PROJETO_ID, impressora.FILA.LOCAL_ID, impressora.INVENTARIO.INVENTARIO_SERIAL, impressora.IMPRESSORA_IP);
                    }

                    #endregion
                }
            }
            catch { }
        }
        #endregion

        /// <summary>
        /// Builds one report row for each reading the DAO lists for a printer. Each row also looks
        /// up the color (3), type 6, A3 (4) and A3 color (5) readings with the row's date, which
        /// costs four more queries per row. Each lookup that finds nothing leaves its column unset
        /// or at 0.
        /// </summary>
        public List<BraraDor.REL_STATUS_PRINTER> obterContadoresImpressora(int idImpressora)
        {
            long contadorGeral = 0;
            List<BraraDor.REL_STATUS_PRINTER> lstReport = new List<BraraDor.REL_STATUS_PRINTER>();
            List<CONTADOR_FISICO> lstContadoresImpressora = new ContadorDAO().obterContadoresImpressora(idImpressora);

            foreach (var contador in lstContadoresImpressora)
            {
                BraraDor.REL_STATUS_PRINTER objReport = new BraraDor.REL_STATUS_PRINTER();

                objReport._idImpressora = Convert.ToInt32(contador.IMPRESSORA_ID);
                objReport._idContadorFisico = contador.CONTADOR_FISICO_ID;
                objReport._IP = contador.IMPRESSORA.IMPRESSORA_IP;
                objReport._DataBilhetagem = Convert.ToDateTime(contador.CONTADOR_FISICO_DATA);
                objReport._Manual = contador.CONTADOR_FISICO_MANUAL == true ? "Sim" : "Não";
                objReport._Serial = contador.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL;
                objReport._total = Convert.ToInt64(contador.CONTADOR_FISICO_QUANTIDADE);
                // Readings with a user show that user's login; readings without one are labelled
                // Automático.
                objReport._Usuario = contador.USUARIO_ID.HasValue ? contador.USUARIO.USUARIO_LOGIN : "Automático";

                var c = new ContadorDAO().obterContador(Convert.ToInt32(contador.IMPRESSORA_ID), Convert.ToDateTime(contador.CONTADOR_FISICO_DATA), 3);

                // Without a color reading, the whole total counts as mono only when the equipment
                // type is explicitly marked as not color. A null or true flag gives 0 for both
                // mono and color.
                if (c == null)
                { 
                    objReport._Cor = 0L;
                    if (contador.IMPRESSORA.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_COLOR.HasValue && contador.IMPRESSORA.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_COLOR == false)
                        objReport._Mono = Convert.ToInt64(contador.CONTADOR_FISICO_QUANTIDADE);
                    else
                        objReport._Mono = 0L;
                }
                else
                {
                    objReport._Cor = Convert.ToInt64(c.CONTADOR_FISICO_QUANTIDADE);
                    // Mono is total minus color: a total of 5000 with 1200 color gives 3800.
                    objReport._Mono = Convert.ToInt64(contador.CONTADOR_FISICO_QUANTIDADE) - Convert.ToInt64(c.CONTADOR_FISICO_QUANTIDADE);
                    objReport._idContadorColor = c.CONTADOR_FISICO_ID;
                }

                // Type 6 readings fill the _Digitalizacao column; .Value throws if the row has no
                // quantity.
                var d = new ContadorDAO().obterContador(Convert.ToInt32(contador.IMPRESSORA_ID), Convert.ToDateTime(contador.CONTADOR_FISICO_DATA), 6);

                if (d != null)
                    objReport._Digitalizacao = d.CONTADOR_FISICO_QUANTIDADE.Value;

                var a3 = new ContadorDAO().obterContador(Convert.ToInt32(contador.IMPRESSORA_ID), Convert.ToDateTime(contador.CONTADOR_FISICO_DATA), 4);

                if (a3 != null)
                    objReport._A3 = a3.CONTADOR_FISICO_QUANTIDADE.Value;

                var a3Cor = new ContadorDAO().obterContador(Convert.ToInt32(contador.IMPRESSORA_ID), Convert.ToDateTime(contador.CONTADOR_FISICO_DATA), 5);

                if (a3Cor != null)
                    objReport._A3Cor = a3Cor.CONTADOR_FISICO_QUANTIDADE.Value;

                // A3 mono follows the same rule: 800 A3 with 300 A3 color gives 500. Without an A3
                // color value, the whole A3 count is mono. An A3 count of 0 leaves A3 mono unset.
                if (objReport._A3 != 0)
                {
                    if(objReport._A3Cor != 0)
                        objReport._A3Mono = objReport._A3 - objReport._A3Cor;
                    else
                        objReport._A3Mono = objReport._A3;
                }

                lstReport.Add(objReport);
            }

            return lstReport;
        }

        /// <summary>
        /// Deletes a reading through the DAO, which reports by ref the billing, printer and counter
        /// type linked to it. When a billing id comes back, that billing is recalculated from the
        /// latest remaining readings of types 1, 3, 4 and 5. The result is then true only if the
        /// recalculation succeeds. Without a billing id, the DAO's own result and message are
        /// returned.
        /// </summary>
        public bool ExcluirContador(int idContador, ref string Mensagem)
        {
            bool ret = false;
            int idFaturamento = 0, idImpressora = 0, idTipoContador = 0;
            Mensagem = "";
            ret = new ContadorDAO().ExcluirContador(idContador, ref idFaturamento, ref idImpressora, ref idTipoContador, ref Mensagem);

            // A billing id of 0 means the reading belonged to no billing, so nothing needs
            // recalculating.
            if (idFaturamento > 0)
            {
                FATURAMENTO objFaturamento = new FaturamentoBL().obterFaturamento(idFaturamento);
                try
                {
                    /*
                     * Ajustar o faturamento.
                    */
                    Nullable<int> color = null;
                    Nullable<int> a3 = null;
                    Nullable<int> colorA3 = null;
                    // Readings are taken with the day after the billing's end date as the limit.
                    // The general reading is required: if none remains, .Value throws and the
                    // catch says the billing must be recalculated. The color and A3 values may be
                    // null.
                    CONTADOR_FISICO objGeralAt = obterUltimoContador(idImpressora, objFaturamento.FATURAMENTO_DATA_FINAL.AddDays(+1), 1);
                    CONTADOR_FISICO objColor = obterUltimoContador(idImpressora, objFaturamento.FATURAMENTO_DATA_FINAL.AddDays(+1), 3);
                    if (objColor != null)
                        color = objColor.CONTADOR_FISICO_QUANTIDADE;

                    CONTADOR_FISICO objA3 = obterUltimoContador(idImpressora, objFaturamento.FATURAMENTO_DATA_FINAL.AddDays(+1), 4);
                    if (objA3 != null)
                        a3 = objA3.CONTADOR_FISICO_QUANTIDADE;

                    CONTADOR_FISICO objA3Color = obterUltimoContador(idImpressora, objFaturamento.FATURAMENTO_DATA_FINAL.AddDays(+1), 5);
                    if (objA3Color != null)
                        colorA3 = objA3Color.CONTADOR_FISICO_QUANTIDADE;
                    string erro = "";
                    if (new VELDAFEN.Faturamento.FaturamentoBL().AjustarFaturamentoImpressora(idFaturamento, idImpressora, objGeralAt.CONTADOR_FISICO_QUANTIDADE.Value, color, a3, colorA3, ref erro))
                    {
                        Mensagem = "";
                        return true;
                    }

                    Mensagem = "O contador foi apagado mas o faturamento precisará ser recalculado!";
                    return false;
                }
                catch (Exception)
                {
                    Mensagem = "O contador foi apagado mas o faturamento precisará ser recalculado!";
                    return false;
                }
            }
            return ret;
        }

        /// <summary>
        /// Runs just before a new consumable record is created. It looks up the current record for
        /// this consumable and printer, passing an empty serial, and deactivates it. If that
        /// record's expected end date is more than 15 days away, the removal counts as early: an
        /// ALERTA_RETIRADA_CONSUMIVEL row is saved and an alert is sent.
        /// </summary>
        private void VerificaConsumivelRetirado(int idImpressora, int idConsumivel)
        {
            try
            {
                ContadorDAO dao = new ContadorDAO();
                CONTADOR_CONSUMIVEL objcontador = dao.ObterContadorConsumivel(idConsumivel, idImpressora, string.Empty);

                if (objcontador != null)
                {
                    //Verificar se contador tem mais de 15 dias de vida
                    if (objcontador.CONTADOR_CONSUMIVEL_PREVISAO_TERMINO > DateTime.Now.AddDays(15))
                    {
                        // Example: an expected end 20 days from now counts as early, while one 10
                        // days away only leads to deactivation. A null expected end date makes the
                        // comparison false.
                        ALERTA_RETIRADA_CONSUMIVEL objAlert = new ALERTA_RETIRADA_CONSUMIVEL();
                        objAlert.ALERTA_RETIRADA_CONSUMIVEL_DATA = DateTime.Now;
                        objAlert.CONSUMIVEL_ID = idConsumivel;
                        objAlert.CONSUMIVEL_SERIAL = objcontador.CONTADOR_CONSUMIVEL_SERIAL;
                        // The stored quantity text must be numeric. Otherwise the exception is
                        // swallowed here and the record is not deactivated either.
                        objAlert.ALERTA_RETIRADA_CONSUMIVEL_QTDE = Convert.ToInt32(objcontador.CONTADOR_CONSUMIVEL_QTDE_ATUAL);
                        objAlert.ALERTA_RETIRADA_CONSUMIVEL_DATA_ULT_BIL = objcontador.CONTADOR_CONSUMIVEL_DATA_ATUAL;
                        objAlert.ALERTA_RETIRADA_CONSUMIVEL_OBSERVACAO = "Retirado Consumivel antes do prazo de previsão de termino";
                        new AlertaDAO().inserirAlerta(objAlert);

                        //Enviar Alerta por Email
                        new AlertaBL().EnviarAlerta((int)WELMERA.Enum.EnumTipoAlerta.Retirada_antecipada, objcontador.IMPRESSORA.FILA.LOCAL.AGRUPAMENTO.PROJETO_ID, objcontador.IMPRESSORA.FILA.LOCAL_ID, objcontador.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL, objcontador.IMPRESSORA.IMPRESSORA_IP, objcontador.CONSUMIVEL.CONSUMIVEL_DESCRICAO, objcontador.CONTADOR_CONSUMIVEL_DATA_ATUAL);
                    }

                    //Desativar Contador
                    dao.DesativaContadorConsumivel(objcontador.CONTADOR_CONSUMIVEL_ID);
                }
            }
            catch { }
        }

        public List<IMPRESSORA_OFFLINE> ObterImpressorasOffLine(int? idProjeto)
        {
            ContadorDAO dao = new ContadorDAO();
            return dao.ObterImpressorasOffLine(idProjeto);
        }

        /* Relatorio */
        /// <summary>
        /// Método responsável por obter consumiveis não genuinos para o relatório.
        /// </summary>
        /// <param name="idProjeto">Identificador do contrato</param>
        /// <param name="dtInicio">Data de Início do Ciclo</param>
        /// <param name="dtFim">Data final do Ciclo</param>
        /// <returns>Lista de consumiveis não genuinos</returns>
        public List<NAO_ORIGINAL> ObterConsumivelNãoOriginal(int? idProjeto, DateTime? dtInicio, DateTime? dtFim)
        {
            ContadorDAO dao = new ContadorDAO();
            return dao.ObterConsumivelNãoOriginal(idProjeto, dtInicio, dtFim);
        }

        /*
         * Caso seja Bilhetagem automatica verificar se há alguma manual com literal maior que
         * o contador recebido por parametro. Caso haja excluir todas as bilhetagens manuais
         * com contadores maiores.
         */
        private void VerificaSeTemBilhetagemManualMaior(int idImpressora, int idTipoContador, int qtde)
        {
            ContadorDAO dao = new ContadorDAO();
            String Mensagem = "";
            var consulta = dao.obterContadoresImpressoraManuais(idImpressora, idTipoContador, qtde);

            foreach (CONTADOR_FISICO contador in consulta)
            {
                // Each deletion goes through ExcluirContador, so billing linked to a removed
                // manual reading is recalculated. The messages are overwritten and ignored.
                ExcluirContador(contador.CONTADOR_FISICO_ID, ref Mensagem);
            }
        }

        /*
         * Verificar se a contagem recebida é automatica e se já há alguma maior que ela cadastrada.
         * Caso tenha: retornar verdadeiro. Se não: falso.
         */
        private bool verificaContadorAutomaticoMaior(int idImpressora, int idTipoContador, int qtde)
        {
            ContadorDAO dao = new ContadorDAO();
            // DAO errors are not caught here. In the collector import they reach the per-counter
            // catch, and the reading is not stored.
            return dao.verificaContadorAutomaticoMaior(idImpressora, idTipoContador, qtde);
        }

        /*
         * Caso seja Bilhetagem manual verificar se já há alguma automatica com literal maior que
         * o contador recebido por parametro. Caso haja retornar true.
         */
        private bool VerificaSeTemBilhetagemAutomaticaMaior(int idImpressora, int idTipoContador, int qtde)
        {
            try
            {
                ContadorDAO dao = new ContadorDAO();
                var consulta = dao.obterContadoresImpressoraAutomaticoMaiores(idImpressora, idTipoContador, qtde);
                if (consulta.Count > 0)
                    return true;
                return false;
            }
            catch
            {
                // An error counts as no larger reading, so the caller goes on to insert.
                return false;
            }
        }

        /// <summary>
        /// Reads the text file at URL and, for each printer object it finds, imports a general
        /// reading and a color reading when one is present. Readings are dated dtBilhete and stored
        /// as manual under the arquivo user. The text is not parsed as JSON: it is split on braces,
        /// and values are cut from fixed 35-character windows after each key. Returns how many
        /// printers had a general reading stored, and lsterro lists serials with no known printer.
        /// If the file cannot be read, it returns 0.
        /// </summary>
        public int ImportarJSON(out List<string> lsterro, string URL, DateTime dtBilhete)
        {
            int contador = 0;
            lsterro = new List<string>();
            try
            {
                //Pegar o usuario
                USUARIO objUsuario = new UsuarioBL().ObterUsuarioLogin("arquivo");

                int? idUsuario = null;
                if (objUsuario != null)
                    idUsuario = objUsuario.USUARIO_ID;

                string txt = System.IO.File.ReadAllText(URL);
                // Each chunk is the text after an opening brace, and chunks without serial_number
                // are ignored.
                string[] printers = txt.Split('{');

                foreach (var impressoraJson in printers)
                {
                    if (impressoraJson.Contains("serial_number"))
                    {
                        try
                        {
                            //Variaveis em cada iteração!
                            int c_color = 0;
                            int c_mono = 0;
                            int c_geral = 0;

                            // Example: a chunk holding serial_number": "ABC123", ... gives a
                            // window starting at the key. Removing the key prefix leaves ABC123",
                            // ... and obterValorJSON keeps ABC123. Fewer than 35 characters after
                            // the key makes Substring throw, and the printer is skipped.
                            string temp = impressoraJson.Substring(impressoraJson.IndexOf("serial"), 35);
                            string serial = temp.Replace("serial_number\": \"", "");
                            serial = obterValorJSON(serial);

                            IMPRESSORA objImpressora = new ImpressoraBL().obterImpressora(serial);
                            if (objImpressora == null)
                            {
                                // Unknown serials are listed, and the catch below ends this
                                // printer's processing when objImpressora is used.
                                lsterro.Add(serial);
                            }

                            temp = impressoraJson.Substring(impressoraJson.IndexOf("mono_counter"), 35);
                            string contadorMono = temp.Replace("mono_counter\": \"", "");
                            contadorMono = temp.Replace("mono_counter\":", "");
                            // Only the digits in the window after the key are kept, in order:
                            // mono_counter": 12345, gives 12345. With no digits, the empty string
                            // fails to convert and the printer is skipped.
                            contadorMono = obterContadorJSON(contadorMono);

                            c_mono = Convert.ToInt32(contadorMono);

                            if (impressoraJson.Contains("color_counter"))
                            {
                                int idError = 0;
                                string erro = "";
                                try
                                {
                                    temp = impressoraJson.Substring(impressoraJson.IndexOf("color_counter"), 35);
                                    string contadorColor = temp.Replace("color_counter\": \"", "");
                                    contadorColor = temp.Replace("color_counter\":\"", "");
                                    contadorColor = obterContadorJSON(contadorColor);

                                    c_color = Convert.ToInt32(contadorColor);

                                    //gravar contador color

                                    CONTADOR_FISICO objColor = new CONTADOR_FISICO();
                                    objColor.CONTADOR_FISICO_DATA = dtBilhete;
                                    objColor.CONTADOR_FISICO_DATA_REGISTRO = DateTime.Now;
                                    objColor.CONTADOR_FISICO_MANUAL = true;
                                    objColor.CONTADOR_FISICO_QUANTIDADE = c_color;
                                    objColor.IMPRESSORA_ID = objImpressora.IMPRESSORA_ID;
                                    objColor.TIPO_CONTADOR_ID = 3; // Contador Colorido

                                    // validado is passed as true, but the insert still refuses
                                    // values below the last stored reading.
                                    int retorno = inserirContador(objColor, validado: true, tipoErro: out idError, Result: out erro, idUsuario: idUsuario);

                                    if (retorno > 0)
                                    {
                                        // The general reading is derived, not read from the file:
                                        // mono 8000 and color 2000 give 10000.
                                        c_geral = c_mono + c_color;

                                        CONTADOR_FISICO objgeral = new CONTADOR_FISICO();
                                        objgeral.CONTADOR_FISICO_DATA = dtBilhete;
                                        objgeral.CONTADOR_FISICO_DATA_REGISTRO = DateTime.Now;
                                        objgeral.CONTADOR_FISICO_MANUAL = true;
                                        objgeral.CONTADOR_FISICO_QUANTIDADE = c_geral;
                                        objgeral.IMPRESSORA_ID = objImpressora.IMPRESSORA_ID;
                                        objgeral.TIPO_CONTADOR_ID = 1; //Contador Geral

                                        idError = 0;
                                        erro = "";
                                        if (inserirContador(objgeral, validado: true, tipoErro: out idError, Result: out erro, idUsuario: idUsuario) > 0)
                                            contador++;
                                        else
                                        { //como nao gravou por ser menor que o atualmente gravado, excluir o de cor
                                            // The color row is deleted by the id the insert
                                            // returned, so for a color printer either both
                                            // readings are stored or neither is.
                                            new ContadorDAO().ExcluirContadorSemValidacao(retorno);
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }
                            else
                            {
                                // Without a color key, c_color stays 0, so the general reading is
                                // the mono value alone.
                                c_geral = c_mono + c_color;

                                CONTADOR_FISICO objgeral = new CONTADOR_FISICO();
                                objgeral.CONTADOR_FISICO_DATA = dtBilhete;
                                objgeral.CONTADOR_FISICO_DATA_REGISTRO = DateTime.Now;
                                objgeral.CONTADOR_FISICO_MANUAL = true;
                                objgeral.CONTADOR_FISICO_QUANTIDADE = c_geral;
                                objgeral.IMPRESSORA_ID = objImpressora.IMPRESSORA_ID;
                                objgeral.TIPO_CONTADOR_ID = 1; //Contador Geral

                                int idError = 0;
                                string erro = "";
                                if (inserirContador(objgeral, validado: true, tipoErro: out idError, Result: out erro, idUsuario: idUsuario) > 0)
                                    contador++;

                            }
                        }
                        catch (Exception ex)
                        {
                            string erro = ex.Message;
                        }
                    }
                }
            }
            catch { }

            return contador;
        }

        /// <summary>
        /// Returns the characters before the first double quote, the whole text when there is none,
        /// and an empty string when the text starts with one.
        /// </summary>
        private string obterValorJSON(string texto)
        {
            string impressora = "";

            foreach (char item in texto)
            {
                if (item == '"')
                {
                    break;
                }
                else
                {
                    impressora += item;
                }
            }

            return impressora;
        }

        /// <summary>
        /// Keeps every digit in the text and drops everything else, wherever it appears: a1b-2
        /// gives 12, so a minus sign is lost.
        /// </summary>
        private string obterContadorJSON(string texto)
        {
            string contador = "";
            foreach (char item in texto)
            {
                if (Char.IsDigit(item))
                    contador += item;
            }

            return contador;
        }

        /// <summary>
        /// Checks new readings against the latest stored ones for a printer. A type with no stored
        /// reading counts as 0. Color may not exceed its total, and the mono part (total minus
        /// color) may not shrink. The A3 rules run only when ContadorA3Color is given. Returns
        /// false with a message in Erro on the first rule that fails.
        /// </summary>
        public bool ValidaContadores(int idImpressora, int ContadorGeral, int? colorA4, int? ContadorA3, int? ContadorA3Color, DateTime dtBilhete, out string Erro)
        {
            try
            {
                Erro = String.Empty;

                // Each entry pairs a counter type id (_ID) with its quantity. FirstOrDefault on
                // the projected ints yields 0 for a type that is absent.
                List<BraraDor.V_GRAFICO> lstContadores = new ContadorDAO().obterUltimosContadoresImpressora(idImpressora, dtBilhete);

                    if (ContadorA3Color != null)
                    {
                        int ultContadorGeral = lstContadores.Where(a => a._ID == 1).Select(a => a._QUANTIDADE).FirstOrDefault();
                        int ultContadorColor = lstContadores.Where(a => a._ID == 3).Select(a => a._QUANTIDADE).FirstOrDefault();
                        int ultContadorA3 = lstContadores.Where(a => a._ID == 4).Select(a => a._QUANTIDADE).FirstOrDefault();
                        int ultContadorA3Color = lstContadores.Where(a => a._ID == 5).Select(a => a._QUANTIDADE).FirstOrDefault();

                        // Comparisons on nullable ints are false when either side is null, so a
                        // null ContadorA3 passes both A3 checks.
                        if (ContadorA3Color > ContadorA3)
                        {
                            Erro = "Contador A3 color não pode ser maior que o contador A3 geral!";
                            return false;
                        }
                        // Example: a last A3 of 500 with A3 color 200 leaves 300 mono. A new 550
                        // with 260 leaves 290, which is lower, so the entry is refused.
                        if (ultContadorA3 - ultContadorA3Color > ContadorA3 - ContadorA3Color)
                        {
                            Erro = "Contadores A3 estão registrando faturamentos negativos!";
                            return false;
                        }

                        if (ContadorGeral < colorA4)
                        {
                            Erro = "Contador color não pode ser maior que o contador geral!";
                            return false;
                        }
                        // The same rule applies to A4: a last general of 1000 with 300 color gives
                        // 700 mono, so a new 1100 with 450 color gives 650 and is refused. A null
                        // colorA4 makes both A4 comparisons false, so they pass.
                        if (ultContadorGeral - ultContadorColor > ContadorGeral - colorA4)
                        {
                            Erro = "Contadores A4 estão registrando faturamentos negativos!";
                            return false;
                        }
                    }
                    else
                    {
                        int ultContadorGeral = lstContadores.Where(a => a._ID == 1).Select(a => a._QUANTIDADE).FirstOrDefault();
                        int ultContadorColor = lstContadores.Where(a => a._ID == 3).Select(a => a._QUANTIDADE).FirstOrDefault();

                        // Without A3 color only the A4 rules apply, and the refusal text does not
                        // name A4.
                        if (ContadorGeral < colorA4)
                        {
                            Erro = "Contador color não pode ser maior que o contador geral!";
                            return false;
                        }
                        if (ultContadorGeral - ultContadorColor > ContadorGeral - colorA4)
                        {
                            Erro = "Contadores estão registrando faturamentos negativos!";
                            return false;
                        }
                    }
                
                return true;
            }
            catch
            {
                // Any exception, such as one from the DAO, is reported as a failure to check and
                // returns false.
                Erro = "Não foi possivel verificar os contadores!";
                return false;
            }
        }
    }
}
