/*
 * Manages printer toner cartridges through TonerDAO. Installing a toner first checks whether the
 * cartridge being replaced was pulled early, then deactivates the old one and saves the new one.
 * After that it separately raises a non-genuine alert, deducts stock and sends an install alert;
 * failures in those last steps are logged or ignored and do not undo the insert. Updating by
 * serial recomputes printed pages, forecast pages, forecast end date and coverage from the given
 * level and the toner's counter readings before saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELMERA;
using WELMERA.Impressora;
using BraraDor;
using System.Diagnostics;
using VELDAFEN.Mail;
using AlertaBL = VELDAFEN.Mail.AlertaBL;
using VELDAFEN.Consumivel;

namespace VELDAFEN.Impressora
{
    public class TonerBL
    {
        /// <summary>
        /// Returns the saved toner, or null if the removal check, deactivation or insert throws.
        /// rendimento, paginas, dtInstalacao and bGenuino are stored as given, nulls included.
        /// </summary>
        public TONER InserirToner(string serial, int idImpressora, int idTipoToner, int? rendimento, int? paginas, DateTime? dtInstalacao, bool? bGenuino)
        {
            try
            {
                // This must run before desativarToner, while the outgoing toner is still active.
                // An exception here lands in the outer catch, so nothing is inserted.
                avaliarTonerRetirado(idImpressora, idTipoToner);

                desativarToner(idImpressora, idTipoToner);
                TONER _Toner = new TONER();
                _Toner.IMPRESSORA_ID = idImpressora;
                _Toner.TIPO_TONER_ID = idTipoToner;
                _Toner.TONER_ATIVO = true;
                _Toner.TONER_DATA_CADASTRO = DateTime.Now;
                _Toner.TONER_SERIAL = serial;
                _Toner.TONER_RENDIMENTO_FABRICANTE = rendimento;
                _Toner.TONER_PAGINAS_IMPRESSA = paginas;
                _Toner.TONER_DATA_INSTALACAO = dtInstalacao;
                _Toner.TONER_GENUINO = bGenuino;
                
                TONER toner = new TonerDAO().InserirToner(_Toner);

                try
                {
                    // Only an explicit false sends the alert; a null bGenuino is not equal to
                    // false and is skipped. Any error while loading the printer or sending the
                    // alert is silently ignored.
                    if (_Toner.TONER_GENUINO == false)
                    {
                        var imprToner = new ImpressoraBL().obterImpressora(idImpressora);
                        new AlertaBL().EnviarAlerta(1, imprToner.FILA.LOCAL.AGRUPAMENTO.PROJETO_ID,
                        imprToner.FILA.LOCAL_ID, imprToner.INVENTARIO.INVENTARIO_SERIAL, imprToner.IMPRESSORA_IP,
                        "Toner", DateTime.Now);
                    }

                }
                catch { }

                try
                {
                    var impr=new ImpressoraBL().obterImpressora(idImpressora);

                    // Stock is deducted at the printer's location. A failure is written to the
                    // event log with the toner's type and serial, but the insert still stands.
                    new Consumivel.EstoqueBL().AbaterEstoqueToner(impr.FILA.LOCAL_ID, idImpressora, idTipoToner);
                }
                catch(Exception Erro) { EventLog.WriteEntry("LORNEVIKConsolidador", "Erro ao abater toner do estoque: Tipo Toner " + toner.TIPO_TONER_ID + " Serial:" + toner.TONER_SERIAL+" - "+Erro.Message); }


                try
                {
                    string cor = string.Empty;
                    // Toner types 1 to 4 map to Preto, Ciano, Magenta and Amarelo. Any other type
                    // sends the alert with an empty colour.
                    if (idTipoToner == 1)
                        cor = "Preto";
                    else if (idTipoToner == 2)
                        cor = "Ciano";
                    else if (idTipoToner == 3)
                        cor = "Magenta";
                    else if (idTipoToner == 4)
                        cor = "Amarelo";

                    var impr = new ImpressoraBL().obterImpressora(idImpressora);

                    EventLog.WriteEntry("LORNEVIKConsolidador", "Enviando alerta de e-mail: " + impr.FILA.LOCAL.AGRUPAMENTO.PROJETO_ID+" - "+impr.INVENTARIO.INVENTARIO_SERIAL+" - "+impr.IMPRESSORA_IP + " - " + cor);

                    new AlertaBL().EnviarAlerta(9, impr.FILA.LOCAL.AGRUPAMENTO.PROJETO_ID,
                    impr.FILA.LOCAL_ID, impr.INVENTARIO.INVENTARIO_SERIAL, impr.IMPRESSORA_IP,
                    cor, DateTime.Now);

                }
                catch(Exception Erro) {
                    EventLog.WriteEntry("LORNEVIKConsolidador", "Erro ao inserir toner - : Serial "+serial+" - Data de instalação "+dtInstalacao.ToString()+" - Message:"+Erro.Message+" - Inner: "+Erro.InnerException+" - Stack: "+Erro.StackTrace);
                }

                return toner;
            }
            catch { return null; }
        }

        /// <summary>
        /// Busca Toner pelo Serial
        /// </summary>
        /// <param name="serial"></param>
        /// <returns></returns>
        public TONER BuscaToner(string serial, int idImpressora)
        {
            return new TonerDAO().BuscaToner(serial, idImpressora);
        }

        /// <summary>
        /// Obtem Toner pelo Id do toner
        /// </summary>
        /// <param name="idToner"></param>
        /// <returns></returns>
        public TONER ObterToner(int idToner)
        {
            return new TonerDAO().ObterToner(idToner);
        }

        /// <summary>
        /// Desativa o toner
        /// </summary>
        /// <param name="idImpressora"></param>
        /// <param name="idTipoToner"></param>
        /// <returns></returns>
        private bool desativarToner(int idImpressora, int idTipoToner)
        {
            // Busca todos os toners daquela impressora para serem desativados
           return new TonerDAO().DesativarToner(idImpressora, idTipoToner);
        }

        /// <summary>
        /// Updates the toner found by serial and printer and returns the DAO's result. It returns
        /// false when no toner is found, or when something outside the inner try blocks throws,
        /// which is logged first. porcentagem is compared against max, the top of the level scale.
        /// </summary>
        public bool AtualizaDadosTonner(string serial, int idTipoToner,int porcentagem, int idImpressora, int? rendimento, int? paginas, DateTime? dtInstalacao, bool? bGenuino, int? contadorGeral)
        {
            try
            {
               
                var _Toner = BuscaToner(serial, idImpressora);

                if (_Toner != null)
                {
                    _Toner.TONER_RENDIMENTO_FABRICANTE = rendimento;
                    _Toner.TONER_PAGINAS_IMPRESSA = paginas;

                    try
                    {
                        _Toner.TONER_DATA_INSTALACAO = dtInstalacao;
                    }
                    catch(Exception _Erro) {
                        EventLog.WriteEntry("LORNEVIKConsolidador", "Erro ao converter data - : " + dtInstalacao.ToString()+" - "+_Erro.Message);

                    }

                    /* Caso paginas seja null, calcula ela com base no menor contador daquele tipo de toner */
                    int max=100;
                    // max and min start at 100 and 0 and change only when paginas is null and the
                    // readings are used. Otherwise the forecast below treats 100 as full.
                    int min = 0;

                    // Pages printed equal contadorGeral minus the lowest printer counter among
                    // this toner's readings, e.g. 15200 − 14300 = 900. A null contadorGeral or an
                    // empty reading list throws, which is logged, and paginas stays null, so no
                    // forecast is made.
                    if (paginas == null)
                    {
                        // Atualiza a Cobertura total do equipamento 
                        try
                        {
                            var contaMin = _Toner.CONTADOR_TONER.Min(p => p.CONTADOR_TONER_CONTADOR_IMPRESSORA);
                            paginas = contadorGeral.Value - contaMin;

                            _Toner.TONER_PAGINAS_IMPRESSA = paginas;

                            max = _Toner.CONTADOR_TONER.Max(p => p.CONTADOR_TONER_QTDE);
                            min = _Toner.CONTADOR_TONER.Min(p => p.CONTADOR_TONER_QTDE);

                            // max and min become the highest and lowest level ever read, and the
                            // level is capped at that lowest reading. For example, porcentagem 75
                            // with a past reading of 70 becomes 70.
                            if (porcentagem > min)
                                porcentagem = min;
                        }
                        catch (Exception Erro)
                        {
                            EventLog.WriteEntry("LORNEVIKConsolidador", "Erro ao calcular toner " + _Toner.TONER_SERIAL + " - "+Erro.Message);

                        }
                    }

                    // Without an install date, the forecast uses the date of the toner's earliest
                    // reading; this fallback is not saved to the toner. With no readings, Min
                    // throws and the method returns false.
                    if (dtInstalacao == null)
                    {
                        // Caso a dtInstalação seja nula, insira com base na menor da leitura
                        if (_Toner.TONER_DATA_INSTALACAO == null)
                            dtInstalacao = _Toner.CONTADOR_TONER.Min(p => p.CONTADOR_TONER_DATA_LEITURA);
                        else
                            dtInstalacao = _Toner.TONER_DATA_INSTALACAO.Value;
                    }
                   
                    // Calculando a cobertura
                    if (paginas != null && paginas > 0 && dtInstalacao != null)
                    {
                        decimal porcentoPorPagina=0;
                        // At the highest level (100% by default) nothing has been used, so the
                        // forecast falls back to the rated yield and the default coverage of 5.
                        if (porcentagem < max)
                        {
                            // This is integer division, giving whole pages per level point. For
                            // example, 900 pages with the level fallen from 100 to 70 gives 900 /
                            // 30 = 30, so the forecast is 900 + 30 × 70 = 3000 pages. Fractions
                            // are dropped, so 100 / 30 gives 3.
                            porcentoPorPagina = Convert.ToInt32(paginas / (max - porcentagem));

                            _Toner.TONER_PREVISAO_PAGINAS = Convert.ToInt32(((decimal)paginas) + (porcentoPorPagina * porcentagem));

                            TimeSpan diasDeUso = DateTime.Now - dtInstalacao.Value;
                            // The end date assumes the same pace continues. For example, 30 whole
                            // days over 30 points consumed is 1 day per point, so the remaining 70
                            // points put the end 70 days from now.
                            double mediaDiaria = (double)(diasDeUso.Days) / (double)(max - porcentagem);

                            var dias = Convert.ToInt32(mediaDiaria * porcentagem);

                            _Toner.TONER_PREVISAO_TERMINO = DateTime.Now.AddDays(dias);

                            // Coverage scales the default 5 by rated yield over forecast pages.
                            // For example, rendimento 2400 against a 3000-page forecast gives 5 ×
                            // 2400 / 3000 = 4. A null rendimento makes the coverage null.
                            if (max == 100)
                            {
                                    _Toner.TONER_COBERTURA =(decimal?) (5 * rendimento) / (paginas + (porcentoPorPagina * porcentagem));
                            }
                            else
                                {
                                    #region mudar forma de calcular%

                                    /*Caso a máquina não tenha mandado os 100% até o fim, calcula a%*/

                                    int? rendOriginal = (rendimento / 100);

                                    // When the top reading was below 100, the rated yield is
                                    // scaled to it first. rendimento / 100 is integer division, so
                                    // 3050 with max 80 gives 30 × 80 = 2400. A null rendimento
                                    // converts to 0 here, which makes the coverage 0.
                                    int? novoRend = rendOriginal * max;

                                    int novoRendimento = Convert.ToInt32(novoRend);

                                    _Toner.TONER_COBERTURA = (decimal)(5 * novoRendimento) / (paginas + (porcentoPorPagina * porcentagem));

                                    #endregion
                                }
                        }
                        else
                        {
                            _Toner.TONER_PREVISAO_PAGINAS = rendimento;
                            _Toner.TONER_COBERTURA = 5;
                        }
                        
                    }

                    // Type, active flag and genuineness are overwritten on every update, so a
                    // deactivated toner found by serial becomes active again.
                    _Toner.TIPO_TONER_ID = idTipoToner;
                    _Toner.TONER_ATIVO = true;
                    _Toner.TONER_GENUINO = bGenuino;

                    return new TonerDAO().AtualizarToner(_Toner);
                }
            }
            catch (Exception ex) {
                EventLog.WriteEntry("LORNEVIKConsolidador", "Erro ao atualizar toner - : Serial " + serial + " - Data de instalação " + dtInstalacao.ToString()+" - "+ex.Message);

            }
            return false;


        }

        /// <summary>
        /// Atualiza os dados do toner, utilizar somente quando o equipamento for a laser
        /// </summary>
        /// <param name="idTonner"></param>
        /// <returns></returns>
        private bool AtualizaDadosTonner(int idTonner)
        {
            // Estimates the end date from the average daily drop in level across this toner's
            // readings, and only when those readings span more than 7 days. It returns true even
            // when no estimate is made, and false on any exception.
            try
            {
                var tonner = ObterToner(idTonner);

                var contadores = new ContadorBL().obterlistContadorToner(tonner.TONER_ID);

                //Calcula a média 
                var dataInicial = contadores.Select(f => f.CONTADOR_TONER_DATA_LEITURA).Min();
                var dataFinal = contadores.Select(f => f.CONTADOR_TONER_DATA_LEITURA).Max();

                var dif = dataFinal - dataInicial;

                if (dif.Days > 7)
                {
                    var qtdeFinal = contadores.Select(f => f.CONTADOR_TONER_QTDE).Max();
                    var qtdeInicial = contadores.Select(f => f.CONTADOR_TONER_QTDE).Min();

                    var qtdeDif = qtdeFinal - qtdeInicial;

                    // The highest minus the lowest level is divided by whole days as integers, so
                    // the average is truncated. For example, 50 over 10 days gives 5, and 50 over
                    // 12 days gives 4. A zero average makes the next division throw, which returns
                    // false.
                    decimal media = (decimal)(qtdeDif / dif.Days);


                    if (tonner.TONER_RENDIMENTO_FABRICANTE != null)
                    {
                        // Days to the end are the rated yield divided by the average, counted from
                        // the install date or else from the first reading. For example, 3000 / 5 =
                        // 600 days.
                        var dias =  Convert.ToInt32(tonner.TONER_RENDIMENTO_FABRICANTE / media);

                        if (tonner.TONER_DATA_INSTALACAO != null)
                            tonner.TONER_PREVISAO_TERMINO = tonner.TONER_DATA_INSTALACAO.Value.AddDays(dias);
                        else
                            tonner.TONER_PREVISAO_TERMINO = dataInicial.AddDays(dias);
                    }


                }
                return true;
            }
            catch { return false; }
        }

        public bool AtualizarTonerSerial(int idToner, string Serial)
        {
            // Only the serial is replaced before saving through a dedicated DAO call. An unknown
            // id gives null, which throws on the next line.
            var toner = ObterToner(idToner);
            toner.TONER_SERIAL = Serial;
            return new TonerDAO().AtualizarTonerSerial(toner);
        }

        /// <summary>
        /// Avalia se o toner for retirado antes de toda acabar, um alerta é inserido
        /// </summary>
        /// <param name="idImpressora"></param>
        /// <param name="idTipoToner">Toner retirado</param>
        private void avaliarTonerRetirado(int idImpressora, int idTipoToner)
        {
            // Uses the toner held for this printer and type and its latest reading; without
            // either, nothing happens. In at most one of two cases, an alert row is stored and
            // then mailed with alert code 3.
            var _Toner = new TonerDAO().ObterToner(idImpressora, idTipoToner);
            if (_Toner != null)
            {
                var ultimoContador = new ContadorBL().obterUltimoContadorToner(idTipoToner, idImpressora);

                if (ultimoContador != null)
                {
                    var temp = DateTime.Now - ultimoContador.CONTADOR_TONER_DATA_LEITURA;

                    // A latest reading more than 7 whole days old, or a level under 20, ends the
                    // check with no alert.
                    if (temp.Days > 7)
                        return;

                    if (ultimoContador.CONTADOR_TONER_QTDE < 20)
                        return;
                    if (_Toner.TONER_PREVISAO_TERMINO != null)
                    {
                        // First case: the forecast end is more than 7 whole days away, e.g. a
                        // reading 3 days old, level 35, forecast 10 days ahead. It records an
                        // early removal and returns, so the second case cannot also fire.
                        if ((_Toner.TONER_PREVISAO_TERMINO.Value - DateTime.Now).Days > 7)
                        {
                            ALERTA_RETIRADA_CONSUMIVEL at = new ALERTA_RETIRADA_CONSUMIVEL();

                            at.ALERTA_RETIRADA_CONSUMIVEL_DATA_ULT_BIL = ultimoContador.CONTADOR_TONER_DATA_LEITURA;
                            at.ALERTA_RETIRADA_CONSUMIVEL_DATA = DateTime.Now;
                            at.TONER_ID = _Toner.TONER_ID;
                            at.CONSUMIVEL_SERIAL = _Toner.TONER_SERIAL;
                            at.ALERTA_RETIRADA_CONSUMIVEL_QTDE = ultimoContador.CONTADOR_TONER_QTDE;
                            at.ALERTA_RETIRADA_CONSUMIVEL_OBSERVACAO = "Retirado toner antes do prazo de previsão de termino";

                            new WELMERA.Consumivel.AlertaDAO().inserirAlerta(at);

                            new AlertaBL().EnviarAlerta(3, ultimoContador.TONER.IMPRESSORA.FILA.LOCAL.AGRUPAMENTO.PROJETO_ID,
                             ultimoContador.TONER.IMPRESSORA.FILA.LOCAL_ID, ultimoContador.TONER.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL,
                             ultimoContador.TONER.IMPRESSORA.IMPRESSORA_IP, ultimoContador.TONER.TIPO_TONER.TIPO_TONER_DESCRICAO, ultimoContador.CONTADOR_TONER_DATA);

                            return;
                        }
                    }
                    // The second case is reached when there is no forecast, or the forecast end is
                    // 7 days away or less. It needs a reading under 7 whole days old and a level
                    // above 20. So a reading exactly 7 days old, or a level of exactly 20, passes
                    // the checks above yet raises nothing here.
                    if (temp.Days < 7 && ultimoContador.CONTADOR_TONER_QTDE > 20)
                    {
                        ALERTA_RETIRADA_CONSUMIVEL al = new ALERTA_RETIRADA_CONSUMIVEL();

                        al.ALERTA_RETIRADA_CONSUMIVEL_DATA_ULT_BIL = ultimoContador.CONTADOR_TONER_DATA_LEITURA;
                        al.ALERTA_RETIRADA_CONSUMIVEL_DATA = DateTime.Now;
                        al.TONER_ID = _Toner.TONER_ID;
                        al.CONSUMIVEL_SERIAL = _Toner.TONER_SERIAL;
                        al.ALERTA_RETIRADA_CONSUMIVEL_QTDE = ultimoContador.CONTADOR_TONER_QTDE;
                        al.ALERTA_RETIRADA_CONSUMIVEL_OBSERVACAO = "Toner retirado acima de 20%";

                        new WELMERA.Consumivel.AlertaDAO().inserirAlerta(al);

                        new AlertaBL().EnviarAlerta(3, ultimoContador.TONER.IMPRESSORA.FILA.LOCAL.AGRUPAMENTO.PROJETO_ID,
                                 ultimoContador.TONER.IMPRESSORA.FILA.LOCAL_ID, ultimoContador.TONER.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL,
                                 ultimoContador.TONER.IMPRESSORA.IMPRESSORA_IP, ultimoContador.TONER.TIPO_TONER.TIPO_TONER_DESCRICAO, ultimoContador.CONTADOR_TONER_DATA);

                    }
                }
            }
        }

        /// <summary>
        /// Obtem relatório de toner não originais
        /// </summary>
        /// <param name="idProjeto"></param>
        /// <param name="dtInicio"></param>
        /// <param name="dtFim"></param>
        /// <returns></returns>
        public List<NAO_ORIGINAL> ObterTonerNãoOriginal(int? idProjeto, DateTime? dtInicio, DateTime? dtFim)
        {
            return new TonerDAO().ObterTonerNãoOriginal(idProjeto, dtInicio, dtFim);
        }

        /// <summary>
        /// Obtem todos os toners de uma impressora
        /// </summary>
        /// <param name="idImpressora"></param>
        /// <returns></returns>
        public List<TONER> ObterTonerImpressora(int idImpressora)
        {
            return new TonerDAO().ObterTonerImpressora(idImpressora);
        }

        /// <summary>
        /// Obtem os toners ativos de uma impressora
        /// </summary>
        /// <param name="idImpressora"></param>
        /// <returns></returns>
        public List<TONER> ObterTonerAtivosImpressora(int idImpressora)
        {
            return new TonerDAO().ObterTonerAtivosImpressora(idImpressora);
        }

        public List<TONER> ObterTonerImpressoraAtivos(int idImpressora)
        {
            return new TonerDAO().ObterTonerImpressoraAtivos(idImpressora);
        }

        #region Repose de Toner
        /// <summary>
        /// Obtem os toners para o relatório de reposiçao de Toner
        /// </summary>
        /// <param name="idProjeto">Id do projeto selecionado</param>
        /// <param name="idAgrupamento">Id do agrupamente selecionado</param>
        /// <param name="idLocal">Id do local selecionado</param>
        /// <param name="dtInicio">Data de inicio para busca de toner instalados</param>
        /// <param name="dtFim">Data de fim para busca de toner instalados</param>
        /// <returns></returns>
        public List<REL_TONER> ObterRelToner(int? idProjeto, int? idAgrupamento, int? idLocal,DateTime? dtInicio, DateTime? dtFim, bool? soAtivos)
        {
            return new TonerDAO().ObterRelToner(idProjeto,idAgrupamento,idLocal,dtInicio,dtFim,soAtivos);
        }
        #endregion
        

    }
}
