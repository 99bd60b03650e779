/*
 * Works out how many pages a login, an application or a client cost centre may still print this
 * month, and whether a pending job would take a login past its quota. It also stores the quota
 * configuration and per-queue quota rows behind those checks. Each data call goes through a
 * freshly created CotaDAO, and most methods catch exceptions and turn them into false or null, so
 * callers see failures only as those values. The login checks find the project from the billing id
 * through ProjetoBL, fetch that login's quota row, then ask BilhetagemLogicaBL for consumption
 * from the first of this month to the first of next. Several checks overwrite small text log files
 * on each call, and a failed write never changes their result.
 */
using VELDAFEN.Mail;
using VELDAFEN.Projeto;
using WELMERA;
using WELMERA.BilhetagemLogica;
using BraraDor;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace VELDAFEN.BilhetagemLogica
{
    /// <summary>
    /// Quota rules per project, per print queue, per user login, per application and per cost
    /// centre. Monthly windows always run from the first day of the current month to the first day
    /// of the next.
    /// </summary>
    public class CotaBL
    {
        /// <summary>
        /// Builds a new configuration row for the project from the default amount and the two
        /// flags, and returns the DAO's answer. Any exception, including one thrown inside the DAO,
        /// becomes false.
        /// </summary>
        public Boolean inserirCotaConfiguracao(int idProjeto, int qtdePadrao, Boolean Acumulativo, Boolean UsuarioFila)
        {
            try
            {
                COTA_CONFIGURACAO cota = new COTA_CONFIGURACAO();

                cota.COTA_CONFIGURACAO_ACUMULATIVO = Acumulativo;
                cota.COTA_CONFIGURACAO_QTDE_PADRAO = qtdePadrao;
                cota.COTA_CONFIGURACAO_USUARIO_FILA = UsuarioFila;
                cota.PROJETO_ID = idProjeto;

                CotaDAO dao = new CotaDAO();
                return dao.inserirCotaConfiguracao(cota);
            }
            catch { return false; }
        }

        /// <summary>
        /// If the id is unknown, obterCotaConfiguracao returns null, the assignment throws, and the
        /// catch turns that into false.
        /// </summary>
        public Boolean atualizarCotaConfiguracao(int idProjeto, int qtdePadrao, Boolean Acumulativo, Boolean UsuarioFila, int idCotaConfiguracao, int idUsuario)
        {
            try
            {
                // obterCotaConfiguracao also returns null when its own DAO call throws, so a
                // failed lookup ends in the same catch and gives false.
                COTA_CONFIGURACAO cota = this.obterCotaConfiguracao(idCotaConfiguracao);

                cota.COTA_CONFIGURACAO_ACUMULATIVO = Acumulativo;
                cota.COTA_CONFIGURACAO_QTDE_PADRAO = qtdePadrao;
                cota.COTA_CONFIGURACAO_USUARIO_FILA = UsuarioFila;
                cota.PROJETO_ID = idProjeto;

                CotaDAO dao = new CotaDAO();
                // idUsuario is passed only to the DAO update and is never written onto the row.
                return dao.atualizarCotaConfiguracao(cota, idUsuario);
            }
            catch { return false; }
        }

        /// <summary>
        /// A null idProjeto is passed to the DAO as given. Null comes back on any exception, so
        /// callers must tell it apart from an empty list.
        /// </summary>
        public List<COTA_CONFIGURACAO> obterListCotaConfiguracao(int? idProjeto)
        {
            try
            {
                CotaDAO dao = new CotaDAO();
                return dao.obterListCotaConfiguracao(idProjeto);
            }
            catch { return null; }
        }

        /// <summary>
        /// Null here means either an exception or whatever the DAO gives for an unknown id.
        /// atualizarCotaConfiguracao treats both cases as failure through its catch.
        /// </summary>
        public COTA_CONFIGURACAO obterCotaConfiguracao(int idCotaConfiguracao)
        {
            try
            {
                CotaDAO dao = new CotaDAO();
                return dao.obterCotaConfiguracao(idCotaConfiguracao);
            }
            catch { return null; }
        }

        /// <summary>
        /// Links queue idFila to configuration idCotaConfiguracao with the two amounts. acumulado
        /// is stored as given, null included. The caught exception is not inspected, and every
        /// failure gives false.
        /// </summary>
        public Boolean inserirCotaFila(int idCotaConfiguracao, int qtde, int qtdeColor, int? acumulado, int idFila)
        {
            try
            {
                COTA_FILA cota = new COTA_FILA();
                cota.COTA_CONFIGURACAO_ID = idCotaConfiguracao;
                cota.COTA_FILA_ACUMULADO = acumulado;
                cota.COTA_FILA_QTDE = qtde;
                cota.COTA_FILA_QTDE_COLOR = qtdeColor;
                cota.FILA_ID = idFila;

                CotaDAO dao = new CotaDAO();

                return dao.inserirCotaFila(cota);
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// There is no try block here, so a DAO exception reaches the caller instead of becoming
        /// false. The argument is a queue id, not a quota-row id.
        /// </summary>
        public Boolean apagarCotaFila(int idFila)
        {
            CotaDAO dao = new CotaDAO();

            return dao.apagarCotaFila(idFila);
        }

        /// <summary>
        /// An unknown idCotaFila ends the same way, in false, through the null row and the catch.
        /// </summary>
        public Boolean atualizarCotaFila(int idCotaConfiguracao, int qtde, int qtdeColor, int? acumulado, int idFila, int idCotaFila)
        {
            try
            {
                // obterCotaFila returns null both for a missing row and for a DAO exception, and
                // either way the first assignment below throws.
                COTA_FILA cota = this.obterCotaFila(idCotaFila);

                cota.COTA_CONFIGURACAO_ID = idCotaConfiguracao;
                cota.COTA_FILA_ACUMULADO = acumulado;
                cota.COTA_FILA_QTDE = qtde;
                cota.COTA_FILA_QTDE_COLOR = qtdeColor;
                cota.FILA_ID = idFila;

                CotaDAO dao = new CotaDAO();

                return dao.atualizarCotaFila(cota);
            }
            catch { return false; }
        }

        /// <summary>
        /// A null idCotaConfiguracao is passed through to the DAO unchanged.
        /// </summary>
        public List<COTA_FILA> obterListCotaFila(int? idCotaConfiguracao)
        {
            try
            {
                CotaDAO dao = new CotaDAO();

                return dao.obterListCotaFila(idCotaConfiguracao);
            }
            catch { return null; }
        }

        public COTA_FILA obterCotaFila(int idCotaFila)
        {
            try
            {
                CotaDAO dao = new CotaDAO();

                return dao.obterCotaFila(idCotaFila);
            }
            catch { return null; }
        }

        /// <summary>
        /// This lookup takes a queue id, while obterCotaFila above takes the quota-row id. A
        /// missing row or an exception both give null.
        /// </summary>
        public COTA_FILA obterCotaFilaPorId(int idFila)
        {
            try
            {
                CotaDAO dao = new CotaDAO();

                return dao.obterCotaFilaPorId(idFila);
            }
            catch { return null; }
        }

        /// <summary>
        /// Returns true when the month's consumption has reached the quota (quota &lt;=
        /// consumption). Any failure, a missing project or a user with no quota gives false, so
        /// printing is not blocked.
        /// </summary>
        public bool UltrapassouCotaUser(int idBilhetador, string user)
        {
            // Each step that succeeds adds to this text. The file is written only once a quota row
            // is found, so a missing project or quota leaves the previous file as it was.
            String Log = "idBilhetador=" + idBilhetador + " : User =" + user;

            Boolean result = false;
            try
            {
                ProjetoBL projetoBL = new ProjetoBL();

                PROJETO projeto = projetoBL.obterProjetoBilhetador(idBilhetador);
                // A null project skips straight to the false result, and nothing is logged.
                if (projeto != null)
                {

                    Log += "\nProjeto obtido: " + projeto.PROJETO_NOME;

                    CotaDAO dao = new CotaDAO();
                    // The quota is matched by project id and login text together, so a login only
                    // ever counts against the quota of the billing id's project.
                    USUARIO_BILHETAGEM_COTA cota = dao.ObterCotaUsuario(projeto.PROJETO_ID, user);

                    if (cota != null)
                    {

                        Log += "\nTem Cota: " + cota.USUARIO_BILHETAGEM_COTA_QTDE.ToString();

                        int consumo = 0;
                        // The date is built as day/month/year text, so parsing depends on the
                        // process culture reading the first field as the day.
                        DateTime dtInicio = Convert.ToDateTime("01/" + DateTime.Now.Month + "/" + DateTime.Now.Year + " 00:00:00");
                        // AddMonths moves across year ends: a window starting 01/12 ends at 01/01
                        // of the following year.
                        DateTime dtFim = dtInicio.AddMonths(1);

                        BilhetagemLogicaBL blBL = new BilhetagemLogicaBL();
                        // This overload returns a single count, and it is compared only against
                        // USUARIO_BILHETAGEM_COTA_QTDE. The colour quota field is not read in this
                        // check.
                        consumo = blBL.ConsumoBilhetagemLogicaLogin(projeto.PROJETO_ID, user, dtInicio, dtFim);

                        Log += "\nCota qtde impressa: " + consumo.ToString();
                        String[] textLog = { "LOG Cota BL: ", Log };
                        // The log file is overwritten on every call and keeps only the last check.
                        try { File.WriteAllLines("C:\\Dradanix\\LogCotaUser1.txt", textLog); }
                        catch { }

                        // Equality counts as exceeded: with quota 100 and 100 printed, the result
                        // is true.
                        result = cota.USUARIO_BILHETAGEM_COTA_QTDE > consumo ? false : true;
                    }
                }

            }
            catch { }

            return result;
        }

        /// <summary>
        /// Wraps the out-parameter overload. Returns null only if the wrapper itself throws.
        /// Otherwise the counts are whatever that overload set, zeros included.
        /// </summary>
        public COTA_USER ObterCotaUsuarioQtde(int idBilhetador, string User)
        {
            try
            {
                int qtdePaginasMono;
                int qtdePaginasColor;

                // The bool is only logged and then dropped. So no project, no quota row and an
                // error all come back as a COTA_USER holding 0 and 0, which is the same as a quota
                // used up exactly.
                Boolean resultado = new CotaBL().ObterCotaUsuarioQtde(idBilhetador, User, out qtdePaginasMono, out qtdePaginasColor);

                String[] textLog = { "obterCota: ", "idBilhetador:" + idBilhetador.ToString() + " - User: " + User, "Resultado: " + resultado.ToString() + " Mono:" + qtdePaginasMono.ToString() + " Color: " + qtdePaginasColor.ToString() };
                // This file is overwritten on every call, so it holds only the last lookup. A
                // write error is ignored.
                try { File.WriteAllLines("C:\\Dradanix\\LogCotaUser.txt", textLog); }
                catch { }

                COTA_USER cotaUser = new COTA_USER();
                cotaUser.qtdeMono = qtdePaginasMono;
                cotaUser.qtdeColor = qtdePaginasColor;

                return cotaUser;
            }
            catch (Exception ex)
            {
                // The overload catches its own exceptions, so this branch covers failures in the
                // log text and the object building above.
                EventLog.WriteEntry("LORNEVIKCota", "Não foi possivel obter cota do usuario: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Returns the pages left this month. Example: a mono quota of 100 with 30 printed gives
        /// 70. Results can be negative once the quota is exceeded.
        /// </summary>
        public bool ObterCotaUsuarioQtde(int idBilhetador, string User, out int qtdePaginasMono, out int qtdePaginasColor)
        {

            String Log = "idBilhetador=" + idBilhetador + " : User =" + User;

            try
            {
                ProjetoBL projetoBL = new ProjetoBL();

                PROJETO projeto = projetoBL.obterProjetoBilhetador(idBilhetador);
                if (projeto != null)
                {

                    Log += "\nProjeto obtido: " + projeto.PROJETO_NOME;

                    CotaDAO dao = new CotaDAO();
                    USUARIO_BILHETAGEM_COTA cota = dao.ObterCotaUsuario(projeto.PROJETO_ID, User);
                    if (cota != null)
                    {
                        Log += "\nTem Cota: " + cota.USUARIO_BILHETAGEM_COTA_QTDE;

                        int consumo = 0;
                        // The window is rebuilt on every call from the current clock, so a call
                        // made after midnight on the first already uses the new month.
                        DateTime dtInicio = Convert.ToDateTime("01/" + DateTime.Now.Month + "/" + DateTime.Now.Year + " 00:00:00");
                        DateTime dtFim = dtInicio.AddMonths(1);

                        BilhetagemLogicaBL blBL = new BilhetagemLogicaBL();
                        int qtdePaginasMonoImpressa;
                        int qtdePaginasColorImpressa;
                        // This overload splits the month's consumption into mono and colour page
                        // counts. Its return value is used only in the log.
                        consumo = blBL.ConsumoBilhetagemLogicaLogin(projeto.PROJETO_ID, User, dtInicio, dtFim, out qtdePaginasMonoImpressa, out qtdePaginasColorImpressa);
                        Log += "\nCota qtde impressa: " + consumo.ToString();

                        String[] textLog = { "LOG Cota BL: ", Log };
                        try { File.WriteAllLines("C:\\Dradanix\\LogCotaUser1.txt", textLog); }
                        catch { }

                        // Only mono pages printed are subtracted from the mono quota. Colour pages
                        // are taken from the colour quota below.
                        qtdePaginasMono = cota.USUARIO_BILHETAGEM_COTA_QTDE - qtdePaginasMonoImpressa;

                        // With no colour quota the colour allowance is 0, unlike applications and
                        // cost centres, which report 1000 when unset.
                        if (cota.USUARIO_BILHETAGEM_COTA_QTDE_COLOR.HasValue)
                            qtdePaginasColor = cota.USUARIO_BILHETAGEM_COTA_QTDE_COLOR.Value - qtdePaginasColorImpressa;
                        else
                            qtdePaginasColor = 0;

                        return true;
                    }
                    else
                    {
                        //semCota
                        qtdePaginasMono = 0;
                        qtdePaginasColor = 0;
                        // Having no quota row still returns true, with 0 and 0. The bool therefore
                        // tells only whether the project was found and the lookup ran, not whether
                        // the user may print.
                        return true;
                    }
                }
                else
                {
                    //semProjeto
                    qtdePaginasMono = 0;
                    qtdePaginasColor = 0;
                    // The catch below also returns false with zeros, so a missing project and an
                    // error look the same to the caller.
                    return false;
                }
            }
            catch
            {
                //erro encontrado
                qtdePaginasMono = 0;
                qtdePaginasColor = 0;
                return false;
            }
        }

        /// <summary>
        /// Checks whether printing the given pages would push the user past the mono quota. Colour
        /// pages count against that same single quota. A null colour count is treated as 0.
        /// </summary>
        public bool UltrapassouCotaUser(int idBilhetador, string user, int qtdePaginasMono, int? qtdePaginasColor)
        {
            String Log = "idBilhetador=" + idBilhetador + " : User =" + user;

            if (!qtdePaginasColor.HasValue)
                qtdePaginasColor = 0;

            try
            {
                ProjetoBL projetoBL = new ProjetoBL();

                PROJETO projeto = projetoBL.obterProjetoBilhetador(idBilhetador);
                if (projeto != null)
                {

                    Log += "\nProjeto obtido: " + projeto.PROJETO_NOME;

                    CotaDAO dao = new CotaDAO();
                    USUARIO_BILHETAGEM_COTA cota = dao.ObterCotaUsuario(projeto.PROJETO_ID, user);
                    if (cota != null)
                    {
                        Log += "\nTem Cota: " + cota.USUARIO_BILHETAGEM_COTA_QTDE.ToString();

                        int consumo = 0;
                        DateTime dtInicio = Convert.ToDateTime("01/" + DateTime.Now.Month + "/" + DateTime.Now.Year + " 00:00:00");
                        DateTime dtFim = dtInicio.AddMonths(1);

                        BilhetagemLogicaBL blBL = new BilhetagemLogicaBL();
                        consumo = blBL.ConsumoBilhetagemLogicaLogin(projeto.PROJETO_ID, user, dtInicio, dtFim);

                        // The logged sum is the same total that the quota test uses next:
                        // consumption plus pending colour plus pending mono pages.
                        Log += "\nCota qtde impressa: " + consumo.ToString() + " - (impresso + qtdePaginas) = " + ((consumo + qtdePaginasColor) + qtdePaginasMono);

                        // Strictly less-than: quota 100, 90 printed and 10 pending gives 100,
                        // which is allowed; 11 pending is refused.
                        if (cota.USUARIO_BILHETAGEM_COTA_QTDE < ((consumo + qtdePaginasColor) + qtdePaginasMono))
                        {
                            try
                            {
                                AlertaBL alertaBL = new AlertaBL();
                                // Alert type 10 selects the recipients. Each address gets its own
                                // mail. A mail failure is swallowed so the over-quota result still
                                // returns true.
                                List<ALERTA> listaAlerta = alertaBL.obterListAlerta(10, projeto.PROJETO_ID);

                                foreach (ALERTA alerta in listaAlerta)
                                {
                                    MailBL mail = new MailBL();
                                    // Each alert row gets its own mail naming the login. If one
                                    // send throws, the loop ends in the catch and the remaining
                                    // addresses are skipped. Every refused check sends again, so
                                    // repeated attempts produce repeated mails.
                                    mail.sendEmailAlertaCota(user, "", alerta.ALERTA_EMAIL);
                                }
                            }
                            catch { }

                            Log += "\nRetornou: true";
                            String[] textLog = { "LOG Cota BL: ", Log };
                            try { File.WriteAllLines("C:\\Dradanix\\LogCotaUser2.txt", textLog); }
                            catch { }


                            return true;
                        }
                        else
                        {
                            Log += "\nRetornou: false";
                            String[] textLog = { "LOG Cota BL: ", Log };
                            // Unlike the other writes, this one has no try of its own. If it
                            // throws, the outer catch returns false, which is the result here
                            // anyway.
                            File.WriteAllLines("C:\\Dradanix\\LogCotaUser2.txt", textLog);

                            return false;
                        }
                    }
                    else
                    {
                        //usuario sem cota no projeto
                        return false;
                    }
                }
                else
                {
                    //projeto nao encontrado
                    return false;
                }

            }
            catch
            {
                //Ocorreu um erro, não limitar cota.
                return false;
            }
        }

        /// <summary>
        /// This method and the four after it have no try block, so DAO exceptions reach the caller.
        /// This lookup is by quota-row id, while the checks above use the DAO's project-and-login
        /// lookup.
        /// </summary>
        public USUARIO_BILHETAGEM_COTA ObterCotaUsuario(int idCota)
        {
            CotaDAO cotaDAO = new CotaDAO();

            return cotaDAO.ObterCotaUsuario(idCota);
        }

        public List<USUARIO_BILHETAGEM_COTA> ObterListaCotaUsuario(int idProjeto)
        {
            CotaDAO cotaDAO = new CotaDAO();

            return cotaDAO.ObterListaCotaUsuario(idProjeto);
        }

        /// <summary>
        /// qtdeColor may be null. The checks above read that as no colour quota and report 0 colour
        /// pages left for the login.
        /// </summary>
        public Boolean inserirCotaUsuario(int idProjeto, String login, int qtde, int? qtdeColor)
        {
            USUARIO_BILHETAGEM_COTA cota = new USUARIO_BILHETAGEM_COTA();

            cota.USUARIO_BILHETAGEM_COTA_LOGIN = login;
            cota.USUARIO_BILHETAGEM_COTA_QTDE = qtde;
            cota.USUARIO_BILHETAGEM_COTA_QTDE_COLOR = qtdeColor;
            cota.PROJETO_ID = idProjeto;

            CotaDAO cotaDAO = new CotaDAO();

            return cotaDAO.inserirCotaUsuario(cota);
        }

        /// <summary>
        /// Throws if the id does not exist, since the returned row is used without a null check.
        /// </summary>
        public Boolean atualizarCotaUsuario(int idcota, int qtde, int qtdeColor)
        {
            // qtdeColor is a plain int here, so an update always stores a number. This method
            // cannot set the colour quota back to null.
            USUARIO_BILHETAGEM_COTA cota = ObterCotaUsuario(idcota);
            cota.USUARIO_BILHETAGEM_COTA_QTDE = qtde;
            cota.USUARIO_BILHETAGEM_COTA_QTDE_COLOR = qtdeColor;

            CotaDAO cotaDAO = new CotaDAO();

            return cotaDAO.atualizarCotaUsuario(cota);
        }

        public Boolean apagarCotaUsuario(int idcota)
        {
            CotaDAO cotaDAO = new CotaDAO();

            return cotaDAO.apagarCotaUsuario(idcota);
        }

        /// <summary>
        /// Pages left this month for an application. When the application or a colour quota is
        /// missing, 1000 is reported in its place. Example: quota 500 with 120 printed gives 380.
        /// </summary>
        public COTA_USER ObterCotaAplicativoQtde(int idAplicativo)
        {
            try
            {
                int qtdePaginasMono;
                int qtdePaginasColor;

                AplicativoBL aplicativoBL = new AplicativoBL();
                APLICATIVO aplicativo = aplicativoBL.obterAplicativo(idAplicativo);

                if (aplicativo != null)
                {
                    int consumo = 0;
                    DateTime dtInicio = Convert.ToDateTime("01/" + DateTime.Now.Month + "/" + DateTime.Now.Year + " 00:00:00");
                    DateTime dtFim = dtInicio.AddMonths(1);

                    BilhetagemLogicaBL blBL = new BilhetagemLogicaBL();
                    int qtdePaginasMonoImpressa;
                    int qtdePaginasColorImpressa;
                    // The argument order differs from the login calls: the out counts come before
                    // the date window.
                    consumo = blBL.ConsumoBilhetagemLogicaAplicativo(idAplicativo, out qtdePaginasMonoImpressa, out qtdePaginasColorImpressa, dtInicio, dtFim);

                    // Mono and colour are handled on their own. Example: a mono quota of 200 with
                    // 50 printed and no colour quota gives 150 mono and 1000 colour.
                    if (aplicativo.APLICATIVO_COTA_MONO != null)
                        qtdePaginasMono = (int)aplicativo.APLICATIVO_COTA_MONO - qtdePaginasMonoImpressa;
                    else
                        qtdePaginasMono = 1000;

                    if (aplicativo.APLICATIVO_COTA_COLOR != null)
                        qtdePaginasColor = (int)aplicativo.APLICATIVO_COTA_COLOR - qtdePaginasColorImpressa;
                    else
                        qtdePaginasColor = 1000;
                }
                else
                {
                    // An unknown application reports 1000 for both counts, the same as one with
                    // neither quota set, so callers cannot tell the two apart from the result.
                    qtdePaginasMono = 1000;
                    qtdePaginasColor = 1000;
                }

                COTA_USER cotaUser = new COTA_USER();
                cotaUser.qtdeMono = qtdePaginasMono;
                cotaUser.qtdeColor = qtdePaginasColor;

                return cotaUser;
            }
            catch (Exception ex)
            {
                // This is the only path that returns null. Callers otherwise always get a
                // COTA_USER, possibly holding negative counts.
                EventLog.WriteEntry("LORNEVIKCota", "Não foi possivel obter cota do aplicativo: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Same computation for a client cost centre, using its own mono and colour quotas. A
        /// missing centre or quota reports 1000.
        /// </summary>
        public COTA_USER ObterCotaCentroCusto(int idCentroCusto)
        {
            try
            {
                int qtdePaginasMono;
                int qtdePaginasColor;

                CentroCustoClienteBL ccBL = new CentroCustoClienteBL();
                CENTRO_CUSTO_CLIENTE cC = ccBL.obterCentroCustoCliente(idCentroCusto);

                if (cC != null)
                {
                    int consumo = 0;
                    DateTime dtInicio = Convert.ToDateTime("01/" + DateTime.Now.Month + "/" + DateTime.Now.Year + " 00:00:00");
                    DateTime dtFim = dtInicio.AddMonths(1);

                    BilhetagemLogicaBL blBL = new BilhetagemLogicaBL();
                    int qtdePaginasMonoImpressa;
                    int qtdePaginasColorImpressa;
                    // The argument order is the same as in the application call, with the out
                    // counts before the dates.
                    consumo = blBL.ConsumoBilhetagemLogicaCentroCusto(idCentroCusto, out qtdePaginasMonoImpressa, out qtdePaginasColorImpressa, dtInicio, dtFim);

                    // Example: a mono quota of 300 with 310 printed gives -10, since the result is
                    // not clamped at zero.
                    if (cC.CENTRO_CUSTO_CLIENTE_COTA_MONO != null)
                        qtdePaginasMono = (int)cC.CENTRO_CUSTO_CLIENTE_COTA_MONO - qtdePaginasMonoImpressa;
                    else
                        qtdePaginasMono = 1000;

                    if (cC.CENTRO_CUSTO_CLIENTE_COTA_COLOR != null)
                        qtdePaginasColor = (int)cC.CENTRO_CUSTO_CLIENTE_COTA_COLOR - qtdePaginasColorImpressa;
                    else
                        qtdePaginasColor = 1000;
                }
                else
                {
                    // An unknown cost centre reports 1000 for both counts, just like one with
                    // neither quota set.
                    qtdePaginasMono = 1000;
                    qtdePaginasColor = 1000;
                }

                COTA_USER cotaUser = new COTA_USER();
                cotaUser.qtdeMono = qtdePaginasMono;
                cotaUser.qtdeColor = qtdePaginasColor;

                return cotaUser;
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("LORNEVIKCota", "Não foi possivel obter cota do aplicativo: " + ex.Message);
                return null;
            }
        }
    }
}
