/*
 * Business operations on tickets: cost reports, SLA time refresh, justifications and technician
 * assignment, with persistence done through ChamadoDAO. AtualizarSLAChamados selects tickets
 * either by filters limited to the user's projects or by a single id. For each ticket it gets the
 * SLA time from SLABL, subtracts the paused time from ChamadoPausaBL.obterminutospausa and stores
 * the result. Most methods create a new ChamadoDAO for each call, while AtualizarSLAChamados and
 * desativarAtendente use the shared DAO field.
 */
using System;
using System.Collections.Generic;
using WELMERA.Chamados;
using System.Data.SqlClient;
using VELDAFEN.Seguranca;
using BraraDor;
using WELMERA;
using VELDAFEN.Util;
using VELDAFEN.Local;

namespace VELDAFEN.Chamado
{
    public partial class ChamadoBL
    {
        /// <summary>
        /// Shared by the methods of this partial class that use the field instead of creating their
        /// own ChamadoDAO.
        /// </summary>
        private ChamadoDAO DAO = new ChamadoDAO();

        /// <summary>
        /// Keeps at most one justification per ticket, as found by obterJustificativaChamado: it
        /// creates one when none exists and otherwise overwrites the type and text of the existing
        /// one. The date is reset to now on both paths, and any exception, including one from the
        /// lookup, returns false.
        /// </summary>
        public bool InserirJustificativa(int idChamado, int idTipoJustificativa, string Descricao)
        {
            try
            {
                CHAMADO_JUSTIFICATIVA cj = new ChamadoDAO().obterJustificativaChamado(idChamado);
                if (cj == null)
                {
                    cj = new CHAMADO_JUSTIFICATIVA();
                    cj.CHAMADO_ID = idChamado;
                    cj.CHAMADO_JUSTIFICATIVA_DATA = DateTime.Now;
                    cj.CHAMADO_JUSTIFICATIVA_DESCRICAO = Descricao;
                    cj.CHAMADO_JUSTIFICATIVA_TIPO_ID = idTipoJustificativa;

                    return new ChamadoDAO().InserirJustificativa(cj);
                }
                else
                {
                    cj.CHAMADO_JUSTIFICATIVA_DATA = DateTime.Now;
                    cj.CHAMADO_JUSTIFICATIVA_DESCRICAO = Descricao;
                    cj.CHAMADO_JUSTIFICATIVA_TIPO_ID = idTipoJustificativa;

                    return new ChamadoDAO().atualizaJustificativa(cj);
                }
            }
            catch
            {
                return false;
            }
        }
        
        /// <summary>
        /// idprojeto is passed on to the DAO, so the result is filtered by project when one is
        /// given.
        /// </summary>
        public List<V_GRAFICO> obterlistaCustos(DateTime dtInicio, DateTime dtFim, int? idprojeto)
        {
            List<V_GRAFICO> resultado = new ChamadoDAO().obterlistaCustos(dtInicio,dtFim,idprojeto);

            return resultado;
        }

        public List<V_GRAFICO> obterlistaCustosPorGrupo(DateTime dtInicio, DateTime dtFim, int? idprojeto)
        {
            return new ChamadoDAO().obterlistaCustosPorGrupo(dtInicio, dtFim, idprojeto);
        }

        public List<RANKING_IMPRESSAO> RelCustoParceiro(DateTime dtInicio, DateTime dtFim, int? idprojeto)
        {
            return new ChamadoDAO().RelCustoParceiro(dtInicio, dtFim, idprojeto);
        }

        /// <summary>
        /// Recalculates and stores the SLA time of each selected ticket. When idChamado is given,
        /// only that ticket is processed and the other filters are ignored. Tickets without SLA_ID
        /// get STATUS_SLA 0 and nothing else. The stored time is the SLA time from opening to
        /// solution minus the paused SLA time, so 6h with 1h30 paused stores 4h30. Returns true
        /// once the outer try ends, even after an exception; errors show only in mens.
        /// </summary>
        public bool AtualizarSLAChamados(int? idProjeto,int? idAgrupamento,int? idLocal,int? idTipoChamado,
                                            int? idGrupoAtendimento, DateTime? dtinicio,DateTime? fim, 
                                            string serial, List<int> idstatus, int? idChamado,int? idAtendente,DateTime? fechadosIni,
                                            DateTime? fechadosFim, out TimeSpan tempoTotal, int idUsuario, int idPerfil, 
                                            out string mens)
        {
            mens = string.Empty;
            SLABL objSLA = new SLABL();
            tempoTotal = new TimeSpan();
            // The filtered query is limited to the ids of the projects returned for idUsuario.
            List<PROJETO> _perProj = new UsuarioBL().ObterProjetosUsuario(idUsuario);

            List<int> _projeto = new List<int>();
            //Aki pegamos o projeto que o usuario pode visualizar
            foreach (PROJETO pp in _perProj)
                _projeto.Add(pp.PROJETO_ID);

            List<int> ordenacao = new List<int>();
            mens += "\nIniciando a pesquisa!\n";
                        
            try
            {
                List<REL_CHAMADOS> chamado = new List<REL_CHAMADOS>();
                if (idChamado == null)
                {
                    // mens is an out argument here, so the text written before this call is
                    // replaced by whatever the DAO writes, and the count line is appended to that.
                    chamado = DAO.obterListaChamados(idProjeto, idAgrupamento, idLocal, idTipoChamado, idGrupoAtendimento,
                                                    dtinicio, fim, "", idstatus, idAtendente, null, fechadosIni, fechadosFim,
                                                 idUsuario, _projeto, true, 1, ordenacao, out mens);
                }
                else
                    chamado = DAO.obterListaChamados(idChamado.Value);

                 
                mens += "Qtde chamados: " + chamado.Count.ToString();

                if (chamado == null)
                    return false;

                int i = 0;
                foreach (REL_CHAMADOS r in chamado)
                {
                    try
                    {
                        r.STATUS_SLA = 0;
                        if (r.SLA_ID != null)
                        {
                                try
                                {
                                    // CIDADE_ID.Value throws when the ticket has no city. The
                                    // catch below then records the ticket id and message in mens
                                    // and moves on to the next ticket.
                                    TimeSpan tSLA = objSLA.calculaSLA(r.CHAMADO_DATA_CHAMADO, r.CHAMADO_DATA_SOLUCAO, r.SLA_ID.Value,
                                                                                 r.CIDADE_ID.Value);   
                                        var minutos = new ChamadoPausaBL().obterminutospausa(r.CHAMADO_ID);
                                        // Both durations come from SLABL rules. If
                                        // obterminutospausa fails internally it returns zero, and
                                        // the full SLA time is stored.
                                        r.TEMPO_CHAMADO = tSLA - minutos;

                                    if (DAO.atualizaTempo(r.CHAMADO_ID, DateTime.Now, r.TEMPO_CHAMADO))
                                        i++;
                                }
                                catch(Exception ex)
                                {
                                    mens += "\nErro: " + r.CHAMADO_ID + " - " + ex.Message + "\n";
                                }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                // Replaces everything already collected in mens, including per-ticket errors.
                mens = "Erro aqui= " + ex.Message;
            }

            return true;

        }

        /// <summary>
        /// Runs RetirarAtendente first and then GrupoAtendimentoBL.ApagarTecnico. An exception in
        /// either step returns false, and this method does not revert the first step.
        /// </summary>
        public bool desativarAtendente(int idUsuario)
        {
            try
            {
                DAO.RetirarAtendente(idUsuario);
                new GrupoAtendimentoBL().ApagarTecnico(idUsuario);
                return true;
            }
            catch{
                return false;
            }

        }

        /// <summary>
        /// The history entry is written before the technician, so it is kept even if
        /// AtualizarTecnicoChamado returns false. ObterUsuario runs outside the try, so its
        /// exceptions reach the caller. If it returns null, reading USUARIO_NOME throws and false
        /// is returned.
        /// </summary>
        public bool AtualizarAtendenteTecnico(int idChamado, int idTecnico, int idUsuarioAlteracao, out string msgerro)
        {
            msgerro = string.Empty;
            USUARIO user = new VELDAFEN.Seguranca.UsuarioBL().ObterUsuario(idTecnico);
            
            ChamadoDAO novoDAO = new ChamadoDAO();
            try
            {
                string historico = "Chamado atribuido para o técnico " + user.USUARIO_NOME;

                inserirChamadoHistorico(historico, "Alteração técnico", idUsuarioAlteracao, idChamado, false);

                return novoDAO.AtualizarTecnicoChamado(idChamado, idTecnico);
            }
            catch
            {
                return false;
            }
        }

    }
}
