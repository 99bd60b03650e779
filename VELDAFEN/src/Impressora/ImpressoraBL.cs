/*
 * Business logic for printer records: each method builds or changes IMPRESSORA entities and hands
 * storage and queries to a new ImpressoraDAO per call, so calls share no state. Lookups accept an
 * id, a serial cut at its first hyphen, or a text that is read as an IP or as a name depending on
 * its first character. The bilhetador methods flatten each printer, with its inventory, equipment,
 * counter OIDs and consumables, into web transfer objects. atualizarListaImpressora reads
 * serial/IP pairs from XML and sends each changed IP through atualizarImpressora, which checks the
 * address and writes a log entry before saving.
 */
using VELDAFEN.Seguranca;
using WELMERA;
using WELMERA.Consumivel;
using WELMERA.Equipamento;
using WELMERA.Impressora;
using VELDAFEN.Equipamento;
using BraraDor;
using SnmpSharpNet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Xml.Linq;

namespace VELDAFEN.Impressora
{
    public class ImpressoraBL
    {
        /// <summary>
        /// New printers are stored as active, with the registration time taken from the local clock
        /// at the moment of the call; the result is whatever the DAO insert returns.
        /// </summary>
        public int inserirImpressora(Boolean rede, int idInventario, string IP, DateTime dtInstalacao, int idFila)
        {
            IMPRESSORA i = new IMPRESSORA();
            i.IMPRESSORA_ATIVA = true;
            i.IMPRESSORA_DATA_CADASTRO = System.DateTime.Now;
            i.IMPRESSORA_DATA_INSTALACAO = dtInstalacao;
            i.IMPRESSORA_IP = IP;
            i.INVENTARIO_ID = idInventario;
            i.IMPRESSORA_REDE = rede;
            i.FILA_ID = idFila;
            return new ImpressoraDAO().inserirImpressora(i);
        }

        /// <summary>
        /// Loads the stored printer first, because the queue-name check below needs its FILA, and
        /// the save writes back the whole loaded entity with only IP, network flag and queue
        /// replaced.
        /// </summary>
        public Boolean atualizarImpressora(Boolean rede, string IP, int idFila, int idimpressora,int idUsuario)
        {

            IMPRESSORA impIP = obterImpressora(idimpressora);
            IPAddress ip;
            if (IPAddress.TryParse(IP, out ip) || IP == "USB" || IP.Trim().ToUpper() == impIP.FILA.FILA_NOME.Trim().ToUpper())
            {

                impIP.IMPRESSORA_IP = IP;
                impIP.IMPRESSORA_REDE = rede;
                impIP.FILA_ID = idFila;
                // Exceptions while writing the log are discarded, so a log failure does not stop
                // the printer update below.
                try
                {                    
                    //INSERIR LOG
                    LOG log = new LOG();
                    log.LOG_DATA = System.DateTime.Now;
                    log.LOG_DESCRICAO = "Alterado impressora";
                    log.LOG_QUERY = "IP = " + IP + " idFila = " + idFila;
                    log.LOG_ROW_ID = impIP.IMPRESSORA_ID;
                    log.TIPO_LOG_ID = 3;
                    log.USUARIO_ID = idUsuario;
                    new VELDAFEN.Seguranca.LogBL().inserirLog(log);                    
                }
                catch
                {
                }
                return new ImpressoraDAO().AtualizarImpressora(impIP);
            }
            else
                return false;
        }        
        /// <summary>
        /// Loads the full entity so that only the name changes and every other stored field is
        /// written back as it was.
        /// </summary>
        public Boolean atualizarImpressora(int idimpressora, string nome)
        {

            IMPRESSORA impIP = obterImpressora(idimpressora);            
            impIP.IMPRESSORA_NOME = nome;                                
            return new ImpressoraDAO().AtualizarImpressora(impIP);
            
        }

        public IMPRESSORA obterImpressora(int idImpressora)
        {
            return new ImpressoraDAO().obterImpressora(idImpressora);
        }

        public IMPRESSORA obterImpressora(int idFaturamento, string serial)
        {
            return new ImpressoraDAO().obterImpressora(idFaturamento, serial);
        }

        /// <summary>
        /// Keeps only the text before the first hyphen, so "ABC123-2" is looked up as "ABC123"; a
        /// serial without a hyphen is used unchanged.
        /// </summary>
        public IMPRESSORA obterImpressora(string serial)
        {
            if (serial.Contains("-"))
            {
                string[] l = serial.Split(new Char[] { '-' });
                serial = l[0];
            }
            return new ImpressoraDAO().obterImpressora(serial);
        }

        public IMPRESSORA obterImpressoraDesativada(string serial)
        {
            return new ImpressoraDAO().obterImpressoraDesativada(serial);
        }

        /// <summary>
        /// A first character that is a digit selects lookup by IP, and any other first character
        /// selects lookup by name. An empty or null text throws in Substring, and that exception,
        /// like any DAO exception, is turned into a null result.
        /// </summary>
        public IMPRESSORA obterImpressora(string IP, int idProjeto)
        {

            try
            {
                Char ch = Convert.ToChar(IP.Substring(0, 1));
                if (Char.IsDigit(ch))
                    return new ImpressoraDAO().obterImpressora(IP, idProjeto);
                else
                    return new ImpressoraDAO().obterImpressoraNome(IP, idProjeto);
            }
            catch
            {
                return null;
            }           
            
        }
        public bool desativarImpressora(int idImpressora, DateTime dtRetirada)
        {
            return new ImpressoraDAO().desativarImpressora(idImpressora, dtRetirada);
        }
        public List<IMPRESSORA> ObterImpressrasFaturamento(int idFila, DateTime dtInicio, DateTime dtFim)
        {
            return new ImpressoraDAO().obterImpressorasFaturamento(idFila, dtInicio, dtFim);
        }
        /// <summary>
        /// A printer whose mapping throws, for example through missing inventory or equipment, is
        /// left out of the result without notice. A failure in the consumables lookup keeps the
        /// printer but leaves its consumables list unset.
        /// </summary>
        public List<IMPRESSORA_WEB> ObterImpressrasBilhetador(int idBilhetador)
        {
            
            List<IMPRESSORA> lIMPRESSORA = new ImpressoraDAO().obterImpressorasBilhetador(idBilhetador);
            List<IMPRESSORA_WEB> retorno = new List<IMPRESSORA_WEB>();            
            foreach (IMPRESSORA IMPRESSORA in lIMPRESSORA)
            {
                try
                {
                    IMPRESSORA_WEB i = new IMPRESSORA_WEB
                    {
                        _impressora_IP = IMPRESSORA.IMPRESSORA_IP,
                        _impressora_serial = IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL,
                        _impressora_color = IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_COLORIDO
                    };
                    try
                    { i._consumiveis = new ConsumivelDAO().obterConsumiveis(IMPRESSORA.INVENTARIO.EQUIPAMENTO_ID); }
                    catch
                    { }

                    retorno.Add(i);

                }
                catch (Exception)
                {
                }
            }

            return retorno;

        }

        /// <summary>
        /// Same mapping as ObterImpressrasBilhetador, but with no exception handling: a missing
        /// navigation property or a DAO failure on any printer aborts the whole call.
        /// </summary>
        public List<IMPRESSORA_WEB> ObterTodasImpressrasBilhetador(int idBilhetador)
        {

            List<IMPRESSORA> lIMPRESSORA = new ImpressoraDAO().obterTodasImpressorasBilhetador(idBilhetador);
            List<IMPRESSORA_WEB> retorno = new List<IMPRESSORA_WEB>();            
            foreach (IMPRESSORA IMPRESSORA in lIMPRESSORA)
            {
                IMPRESSORA_WEB i = new IMPRESSORA_WEB
                {
                    _impressora_IP = IMPRESSORA.IMPRESSORA_IP,
                    _impressora_serial = IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL,
                    _impressora_color = IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_COLORIDO
                };
                List<CONSUMIVEL_WEB> lconsumivel = new ConsumivelDAO().obterConsumiveis(IMPRESSORA.INVENTARIO.EQUIPAMENTO_ID);
                i._consumiveis = lconsumivel;
                retorno.Add(i);

            }

            return retorno;

        }

        /// <summary>
        /// Builds the richer transfer shape: A3 flag with null read as false, counter OIDs, the
        /// status page address, and consumable OIDs with their per-equipment search text.
        /// </summary>
        public List<IMPRESSORA_WEB_NEW> ObterImpressrasBilhetadorNew(int idBilhetador)
        {

            List<IMPRESSORA> lIMPRESSORA = new ImpressoraDAO().obterImpressorasBilhetador(idBilhetador);
            List<IMPRESSORA_WEB_NEW> retorno = new List<IMPRESSORA_WEB_NEW>();
            foreach (IMPRESSORA IMPRESSORA in lIMPRESSORA)
            {
                IMPRESSORA_WEB_NEW i = new IMPRESSORA_WEB_NEW
                {
                    _impressora_IP = IMPRESSORA.IMPRESSORA_IP,
                    _impressora_serial = IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL,
                    _impressora_A3 = IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_A3 ?? false,
                    _impressora_color = IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_COLORIDO,
                    _impressora_multi = IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_MULTIFUNCIONAL
                };
                List<EQUIPAMENTO_TIPO_CONTADOR_OID> contadores = IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_TIPO_CONTADOR_OID.ToList();
                // The HTML page address comes from the first counter OID in collection order;
                // equipment with no counter OIDs gets an empty string.
                if (IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_TIPO_CONTADOR_OID.Count > 0)
                    i._impressora_pagina_html = IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_TIPO_CONTADOR_OID.ElementAt(0).EQUIPAMENTO_TIPO_CONTADOR_OID_ENDERECO_HTML;
                else
                    i._impressora_pagina_html = string.Empty;

                List<CONTADORES_WEB_NEW> lcontadores = new List<CONTADORES_WEB_NEW>();
                foreach (EQUIPAMENTO_TIPO_CONTADOR_OID item in contadores)
                {
                    // A null search type becomes 0 through default(int).
                    CONTADORES_WEB_NEW _cont = new CONTADORES_WEB_NEW()
                    {
                        _oid = item.EQUIPAMENTO_TIPO_CONTADOR_OID_ENDERECO,
                        _tipo_contador = item.TIPO_CONTADOR_ID,
                        _tipo_busca = item.EQUIPAMENTO_TIPO_CONTADOR_OID_TIPO_BUSCA ?? default(int)
                    };
                    lcontadores.Add(_cont);
                }

                i._contadores = lcontadores;

                // Consumable-to-equipment links for this equipment, used below to look up each
                // consumable's search text.
                List<CONSUMIVEL_EQUIPAMENTO> lbusca = new EquipamentoBL().ObterListaConsumivelEquipamento(IMPRESSORA.INVENTARIO.EQUIPAMENTO_ID);

                List<CONSUMIVEL_WEB_NEW> lconsumiveis = new List<CONSUMIVEL_WEB_NEW>();
                foreach (var item in IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_CONSUMIVEL_OID)
                {
                    // _toner is true whenever the consumable has any toner type id, and false when
                    // that id is null.
                    CONSUMIVEL_WEB_NEW _con = new CONSUMIVEL_WEB_NEW()
                    {
                        _oid_paginas = item.EQUIPAMENTO_CONSUMIVEL_OID_PAGINAS,
                        _oid_rendimento = item.EQUIPAMENTO_CONSUMIVEL_OID_RENDIMENTO,
                        _oid_max = item.EQUIPAMENTO_CONSUMIVEL_OID_MAX,
                        _oid_level = item.EQUIPAMENTO_CONSUMIVEL_OID_LEVEL,
                        _oid_descricao = item.EQUIPAMENTO_CONSUMIVEL_OID_DESCRICAO,
                        _oid_serial = item.EQUIPAMENTO_CONSUMIVEL_OID_SERIAL,
                        _tipo_busca = item.EQUIPAMENTO_CONSUMIVEL_OID_TIPO_BUSCA ?? default(int),
                        _html_consumivel = item.EQUIPAMENTO_CONSUMIVEL_OID_HTML,
                        _descricao = item.CONSUMIVEL.CONSUMIVEL_DESCRICAO,
                        _toner = item.CONSUMIVEL.TIPO_TONER_ID != null ? true : false,
                        _id_consumivel = item.CONSUMIVEL_ID
                    };
                    try
                    {
                        // Matches on both consumable and equipment id and takes the first match.
                        // No match, or an exception during the search, leaves _busca as an empty
                        // string.
                        var busca = lbusca.Where(c => c.CONSUMIVEL_ID == item.CONSUMIVEL_ID && c.EQUIPAMENTO_ID == item.EQUIPAMENTO_ID).FirstOrDefault();
                        if (busca != null)
                            _con._busca = busca.CONSUMIVEL_EQUIPAMENTO_BUSCA;
                        else
                            _con._busca = "";
                    }
                    catch
                    {
                        _con._busca = "";
                    }
                    lconsumiveis.Add(_con);
                }

                i._consumiveis = lconsumiveis;
                retorno.Add(i);

            }

            return retorno;

        }

        /// <summary>
        /// Here the colour flag comes from the queue's equipment type instead of the equipment
        /// record, and a null value is read as colour (true).
        /// </summary>
        public List<IMPRESSORA_WEB> ObterImpressrasBilhetadorTonner(int idBilhetador)
        {

            List<IMPRESSORA> lIMPRESSORA = new ImpressoraDAO().obterImpressorasBilhetadorTonner(idBilhetador);
            List<IMPRESSORA_WEB> retorno = new List<IMPRESSORA_WEB>();
            
            foreach (IMPRESSORA IMPRESSORA in lIMPRESSORA)
            {
                IMPRESSORA_WEB i = new IMPRESSORA_WEB
                {
                    _impressora_IP = IMPRESSORA.IMPRESSORA_IP,
                    _impressora_serial = IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL,
                    _impressora_color = IMPRESSORA.FILA.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_COLOR ?? true
                };
              retorno.Add(i);

            }

            return retorno;

        }
        /// <summary>
        /// Finds the printer by IP under the given bilhetador id and returns FilaBL.UltrapassouCota
        /// for its queue. A missing printer, a null FILA_ID or any exception all return false.
        /// </summary>
        public bool validaImpressora(int idBilhetador, string IP)
        {
            try
            {   
                //Obter Impressora
                ImpressoraDAO impDAO = new ImpressoraDAO();
                IMPRESSORA impressora = impDAO.obterImpressora(IP, idBilhetador);
                //Obter Agrupamento
                VELDAFEN.Fila.FilaBL filaBL = new VELDAFEN.Fila.FilaBL();
                return filaBL.UltrapassouCota(impressora.FILA_ID.Value);
            }
            catch
            {
                return false;
            }
    
        }

        public List<RELATORIO_CONSUMO> obterImpressorasConsumo(int idProjeto, int? idContrato)
        {
            return new ImpressoraDAO().obterImpressorasConsumo(idProjeto, idContrato);
        }

        public List<IMPRESSORA> obterListaImpressoras(int idProjeto, int? idAgrupamento, int? idLocal, DateTime inicio, DateTime fim)
        {
            return new ImpressoraDAO().obterListaImpressoras(idProjeto, idAgrupamento, idLocal, inicio, fim);
        }

        public List<IMPRESSORA> obterListaImpressoras(string Serial)
        {
            return new ImpressoraDAO().obterListaImpressoras(Serial);
        }

        /// <summary>
        /// Each Impressora element needs Serial and IP child elements; an element that lacks them
        /// or fails in any other way is skipped alone. The method returns true even if every
        /// element was skipped, and false only if enumerating the document itself throws.
        /// </summary>
        public Boolean atualizarListaImpressora(XDocument doc)
        {

            try
            {
                XDocument xml = doc;
                var impressoras = from c in xml.Descendants("Impressora") select c;
                foreach (var impressora in impressoras)
                {
                    try
                    {
                        string serial = impressora.Element("Serial").Value;
                        string IP = impressora.Element("IP").Value;
                        //Verificar se e a mesma impressora
                        IMPRESSORA impressoraObj = obterImpressora(serial);
                        if (impressoraObj != null)
                        {
                            // Updates only when the stored IP and the XML IP differ after
                            // trimming. The update passes 1 as the user id for the log, and its
                            // return value is not checked, so an IP rejected by
                            // atualizarImpressora's check is left unsaved without notice.
                            if (impressoraObj.IMPRESSORA_IP.Trim() != IP.Trim())
                            {
                                impressoraObj.IMPRESSORA_IP = IP;
                                atualizarImpressora(impressoraObj.IMPRESSORA_REDE,IP,impressoraObj.FILA_ID.Value,impressoraObj.IMPRESSORA_ID,1);
                            }
                        }

                    }
                    catch
                    {
                    }

                }
                return true;
            }
            catch
            {
                return false;
            }


        }

    }
    
}
