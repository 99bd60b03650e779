/*
 * Acts as the business layer for projects. Most methods create a fresh ProjetoDAO per call and
 * forward to it. inserirProjeto also links the new project to the creating user. ObterResumo
 * builds a per-project dashboard for one user by combining consumable requests from the current
 * month, billing forecasts for each contract, queue counts and ticket counts by status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VELDAFEN.Seguranca;
using WELMERA;
using BraraDor;
using VELDAFEN.Fila;
using WELMERA.Projeto;
using VELDAFEN.Chamado;
using VELDAFEN.Faturamento;
using VELDAFEN.Contrato;

namespace VELDAFEN.Projeto
{
    public class ProjetoBL
    {
        /// <summary>
        /// Creates an active project stamped with the current time. The user link has to come after
        /// the DAO insert because it needs the id that the insert returns.
        /// </summary>
        public int inserirProjeto(string nome, string CNPJ, int idCliente, int TipoAprovacao, int idUsuario)
        {
            PROJETO projeto = new PROJETO();
            projeto.PROJETO_ATIVO = true;
            projeto.PROJETO_CNPJ_FATURAMENTO = CNPJ;
            projeto.PROJETO_DATA_CADASTRO = DateTime.Now;
            projeto.CLIENTE_ID = idCliente;
            projeto.PROJETO_NOME = nome;
            projeto.PROJETO_APROVACAO_TIPO = TipoAprovacao;
            int idProjeto = new ProjetoDAO().inserirProjeto(projeto);

            UsuarioBL usuarioBL = new UsuarioBL();
            usuarioBL.SalvarAssociacaoProjetos(idProjeto, idUsuario);
            
            return idProjeto;

        }

        public List<PROJETO> obterProjeto(Nullable<int> idCliente, string nome)
        {
            return new ProjetoDAO().obterProjeto(idCliente, nome);

        }

        public PROJETO obterProjeto(int idProjeto)
        {
            return new ProjetoDAO().obterProjeto(idProjeto);
        }

        public PROJETO obterProjetoBilhetador(int idBilhetador)
        {
            return new ProjetoDAO().obterProjetoBilhetador(idBilhetador);
        }

        public bool desativarProjeto(int idProjeto)
        {
            return new ProjetoDAO().desativarProjeto(idProjeto);

        }

        /// <summary>
        /// Loads the stored entity first, so fields not set here, such as the creation date, keep
        /// their saved values. PROJETO_ATIVO is forced to true, so updating a deactivated project
        /// also reactivates it.
        /// </summary>
        public bool AtualizarProjeto(int idProjeto, string nome, string CNPJ, int idCliente, int tipoAprovacao)
        {
            PROJETO projeto = obterProjeto(idProjeto);
            projeto.PROJETO_ATIVO = true;
            projeto.PROJETO_CNPJ_FATURAMENTO = CNPJ;
            projeto.CLIENTE_ID = idCliente;
            projeto.PROJETO_NOME = nome;
            projeto.PROJETO_APROVACAO_TIPO = tipoAprovacao;
            return new ProjetoDAO().AtualizarProjeto(projeto);
        }

        public List<PROJETO> ObterListaProjetoUsuario(int idUsuario)
        {
            return new ProjetoDAO().ObterListaProjetoUsuario(idUsuario);
        }

        public List<PROJETO> ObterListaProjetoUsuario(Nullable<int> idCliente, int idUsuario)
        {
            return new ProjetoDAO().ObterListaProjetoUsuario(idCliente, idUsuario);
        }

        public System.Collections.IList obterResume()
        {
            return new ProjetoDAO().obterResume();
        }

        /// <summary>
        /// Produces one PROJETO_RESUMO per project visible to the user, in the order
        /// ObterListaProjetoUsuario returns them. Each project triggers its own set of queries
        /// against requests, contracts, queues and tickets.
        /// </summary>
        public List<PROJETO_RESUMO> ObterResumo(int idUsuario)
        {
            List<PROJETO_RESUMO> RetorNo = new List<PROJETO_RESUMO>();
            List<PROJETO> Projetos = ObterListaProjetoUsuario(idUsuario);

             
            foreach (PROJETO projeto in Projetos)
            {
                PROJETO_RESUMO projetoRetorno = new PROJETO_RESUMO();
                projetoRetorno.PROJETO_ID = projeto.PROJETO_ID;
                projetoRetorno.PROJETO_NOME = projeto.PROJETO_NOME;



                // Builds the first day of the current month at midnight by parsing a string, so
                // the result depends on the current culture reading the leading "01" as the day.
                // The request window runs from then to now.
                DateTime inicio = Convert.ToDateTime("01/" + (DateTime.Now.Month) + "/" + DateTime.Now.Year + " 00:00:00");
                List<SOLICITACAO_RELATORIO> Solicitacoes = new Consumivel.SolicitacaoBL().ObterSolicitacaoSuprimentos(inicio, DateTime.Now, string.Empty, string.Empty, null, projetoRetorno.PROJETO_ID, null, null, string.Empty, null, null, string.Empty, null);

                // Requests are split by TIPO_CONSUMIVEL_ID; a request with any type other than 1,
                // 2 or 3 is counted in none of the three fields.
                projetoRetorno.SOLICITACOES_TONER = Solicitacoes.Where(s => s.TIPO_CONSUMIVEL_ID == 1).Count();
                projetoRetorno.SOLICITACOES_PAPEL = Solicitacoes.Where(s => s.TIPO_CONSUMIVEL_ID == 2).Count();
                projetoRetorno.SOLICITACOES_MANUTENCAO = Solicitacoes.Where(s => s.TIPO_CONSUMIVEL_ID == 3).Count();
                List<CONTRATO> contratos = new ContratoBL().obterContratos(projeto.PROJETO_ID, null);
                long paginasPB, paginasPBNaFranquia, paginasCor;
                long totalPaginasPB, totalPaginasPBNaFranquia, totalPaginasCor;
                decimal? valorBruto, valordesconto, valorcor, valorCorNaFranquia;
                List<RELATORIO_FATURAMENTO> faturamentos = new List<RELATORIO_FATURAMENTO>();
                totalPaginasPB = 0;
                totalPaginasPBNaFranquia = 0;
                totalPaginasCor = 0;
                // The nullable accumulators start at zero rather than null, so a project with no
                // contracts still gets a FATURAMENTO_VALOR of 0. Nullable addition propagates
                // null: if any contract returns a null value, that total stays null for every
                // later contract (0 + null = null).
                decimal @decimal = new decimal();
                decimal? valorFranquia = @decimal;
                @decimal = new decimal();
                decimal? valorFranquiaExcedente = @decimal;
                @decimal = new decimal();
                decimal? valorFranquiaCor = @decimal;
                @decimal = new decimal();
                decimal? valorFranquiaCorNaFranquia = @decimal;
                foreach (CONTRATO contrato in contratos)
                {


                    // Each contract's forecast reports its page counts and amounts through out
                    // parameters, and the loop adds those into the project totals.
                    faturamentos = new FaturamentoBL().PrevisaoFaturamento(contrato.CONTRATO_ID, out paginasPB, out paginasPBNaFranquia, out paginasCor, out valorBruto, out valordesconto, out valorcor, out valorCorNaFranquia);

                    totalPaginasCor += paginasCor;
                    totalPaginasPB += paginasPB;
                    totalPaginasPBNaFranquia += paginasPBNaFranquia;
                    valorFranquiaCor = valorFranquiaCor + valorcor;
                    valorFranquia = valorFranquia + valorBruto;
                    valorFranquiaExcedente = valorFranquiaExcedente + valordesconto;
                    valorFranquiaCorNaFranquia = valorFranquiaCorNaFranquia + valorCorNaFranquia;

                }
                // Example: 100 PB pages, 40 PB pages inside the franchise and 10 colour pages give
                // PAGINAS_IMPRESSAS = 150.
                projetoRetorno.PAGINAS_IMPRESSAS = totalPaginasCor + totalPaginasPB + totalPaginasPBNaFranquia;
                projetoRetorno.FATURAMENTO_VALOR = valorFranquiaCor + valorFranquia + valorFranquiaExcedente + valorFranquiaCorNaFranquia;
                // Formats the combined amount as currency with two decimals using the current
                // culture.
                projetoRetorno.FATURAMENTO_VALOR_OPCIONAL = projetoRetorno.FATURAMENTO_VALOR.Value.ToString("C2");
                // The equipment count comes from the project's queues, filtered with the
                // requesting user's id.
                List<FILA> filas = new FilaBL().obterFilas(null, null, null, projetoRetorno.PROJETO_ID, null, null, null, null, idUsuario);

                projetoRetorno.QTDE_EQUIPAMENTO = filas.Count;
                // The cutoff passed is two days before now.
                List<FILA> filasOffline = new FilaBL().ObterFilasSemBilhetagem(2, projetoRetorno.PROJETO_ID, DateTime.Now.AddDays(-2));
                // An exception thrown in this block is discarded. Ticket counts that were not yet
                // set keep their default values, and the summary is still added to the result.
                try
                {
                    projetoRetorno.QTDE_OFFLINE = filasOffline.Count;



                    // The "awaiting attendance" figure is the sum of tickets in status 1 and
                    // status 9. The list is then reused for status 3, which gives the "awaiting
                    // part" count.
                    List<CHAMADO> chamados = new ChamadoBL().obterListaChamadosStatus(projetoRetorno.PROJETO_ID, 1);
                    List<CHAMADO> chamadosAguardandoCliente = new ChamadoBL().obterListaChamadosStatus(projetoRetorno.PROJETO_ID, 9);
                    int qtdeChamadosTotal = chamados.Count + chamadosAguardandoCliente.Count;

                    projetoRetorno.CHAMADOS_AGUARDANDO_ATENDIMENTO = qtdeChamadosTotal;

                    chamados = new ChamadoBL().obterListaChamadosStatus(projetoRetorno.PROJETO_ID, 3);
                    projetoRetorno.CHAMADOS_AGUARDANDO_PECA = chamados.Count;

                }
                catch
                {

                }
                RetorNo.Add(projetoRetorno);
            }

             

            return RetorNo;
        }
    }
}
