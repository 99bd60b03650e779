/*
 * Business operations for contracts. Each call creates its own DAO and BL objects, and the class
 * keeps no state. Inserting creates an active contract and then links the creating user to the
 * project and contract through UsuarioBL. Deactivating walks the contract's locations, deactivates
 * every queue found for each one, and only then deactivates the contract. Updating loads the
 * stored entity, overwrites selected fields and saves it. The consumption report merges manual
 * billings with finalized automatic ones and compares each billing's counters against the volumes
 * contracted in the equipment-type print values.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using WELMERA.Contrato;
using VELDAFEN.Faturamento;
using BraraDor;
using VELDAFEN.Fila;

namespace VELDAFEN.Contrato
{
    public class ContratoBL
    {
        /// <summary>
        /// Responsável por inserir o contrato e associar o usuário ao contrato
        /// </summary>
        public Int32 inserirContrato(Int32 idProjeto, String numeroContrato, DateTime dtInicio, DateTime dtFim, Int32 idusuario, String Observacao, String codERP, Int16? qtdediasAprov)
        {
            // The new contract is always active, is stamped with the current local time and gets
            // contract type 1. AtualizarContrato never changes the active flag, the registration
            // time or the type.
            WELMERA.Contrato.ContratoDAO fd = new WELMERA.Contrato.ContratoDAO();
            WELMERA.CONTRATO c = new WELMERA.CONTRATO();

            c.CONTRATO_ATIVO = true;
            c.CONTRATO_DATA_CADASTRO = DateTime.Now;
            c.CONTRATO_FIM = dtFim;
            c.CONTRATO_INICIO = dtInicio;
            c.CONTRATO_NUMERO = numeroContrato;
            c.CONTRATO_OBSERVACAO = Observacao;
            c.CONTRATO_CODIGO_ERP = codERP;
            c.PROJETO_ID = idProjeto;
            c.TIPO_CONTRATO_ID = 1;
            c.CONTRATO_DIAS_APROVACAO_AUT = qtdediasAprov;

            //adiciona o contrato em um determinado projeto e retorna seu Id           
            Int32 idcontrato = fd.inserirContrato(c);

            // The association must run after the insert because it needs the generated contract
            // id. Any exception it raises is swallowed, so the id is returned even when the user
            // was not linked.
            try
            {
                new VELDAFEN.Seguranca.UsuarioBL().SalvarAssociacaoProjetos(idProjeto, idusuario, idcontrato);
            }
            catch
            {

            }

            return idcontrato;
        }


        /// <summary>
        /// Loads one contract by id. AtualizarContrato uses it to get the entity it modifies.
        /// </summary>
        public WELMERA.CONTRATO obterContrato(Int32 idcontrato)
        {
            WELMERA.Contrato.ContratoDAO fd = new WELMERA.Contrato.ContratoDAO();
            return fd.obterContrato(idcontrato);
        }

        /// <summary>
        /// Retirar um contrato ja com todos os seus locais e seus objetos da fila, assim não havera 
        /// nenhum obejeto fila alocado em um determinado Local
        /// </summary>
        public Boolean desativarContrato(Int32 idContrato, Nullable<DateTime> dtRetirada)
        {
            // Any exception anywhere in the cascade makes the method return false. Queues
            // deactivated before the failure are not reactivated here.
            try
            {
                // With no date given, the retirement date is the current local time, and the same
                // value is applied to every queue.
                DateTime dtR = dtRetirada.HasValue ? dtRetirada.Value : DateTime.Now;
                VELDAFEN.Fila.FilaBL fdBL = new VELDAFEN.Fila.FilaBL();
                // Only queues returned for one of the contract's locations are deactivated. A
                // contract with no locations goes straight to the contract deactivation.
                List<WELMERA.LOCAL> l = new VELDAFEN.Local.LocalBL().obterLocais(idContrato).ToList<WELMERA.LOCAL>();
                foreach (var lo in l)
                {
                    // The contract and location filters are set; every other filter is null.
                    List<WELMERA.FILA> f = new FilaBL().obterFilas(idContrato, null, null, null, null, null, lo.LOCAL_ID, null, null);
                    foreach (var fi in f)
                    {
                        fdBL.desativarFila(fi.FILA_ID, dtR);
                    }
                }

                // The contract is deactivated last, after all its queues, and the DAO's result
                // becomes the method's result.
                return new WELMERA.Contrato.ContratoDAO().desativarContrato(idContrato);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Retorna os contratos de determinado projeto ou usuario - diretoria/administração
        /// </summary>
        public List<WELMERA.CONTRATO> obterContratos(Int32? idProjeto, Int32? idUsuario)
        {
            WELMERA.Contrato.ContratoDAO fd = new WELMERA.Contrato.ContratoDAO();
            return fd.obterContratos(idProjeto, idUsuario);

        }

        /// <summary>
        /// The overload is chosen by the type of the second argument: a nullable user id selects
        /// the form above, a Boolean selects this one. Both forward their arguments unchanged to
        /// the DAO.
        /// </summary>
        public List<WELMERA.CONTRATO> obterContratos(Int32? idProjeto, Boolean todos)
        {
            WELMERA.Contrato.ContratoDAO fd = new WELMERA.Contrato.ContratoDAO();
            return fd.obterContratos(idProjeto, todos);

        }

        /// <summary>
        /// Atualiza informações de contrato
        /// </summary>
        public Boolean AtualizarContrato(Int32 idContrato, Int32 idProjeto, String numeroContrato, DateTime dtInicio, DateTime dtFim, String Observacao, String codERP, Int16? qtdeDiasAprov)
        {
            // Only the number, dates, observation, ERP code, project and auto-approval days are
            // overwritten; all other stored values are kept. Any exception while loading or saving
            // yields false.
            try
            {
                WELMERA.Contrato.ContratoDAO cd = new WELMERA.Contrato.ContratoDAO();

                WELMERA.CONTRATO c = obterContrato(idContrato);
                c.CONTRATO_FIM = dtFim;
                c.CONTRATO_INICIO = dtInicio;
                c.CONTRATO_NUMERO = numeroContrato;
                c.CONTRATO_OBSERVACAO = Observacao;
                c.CONTRATO_CODIGO_ERP = codERP;
                c.PROJETO_ID = idProjeto;
                c.CONTRATO_DIAS_APROVACAO_AUT = qtdeDiasAprov;

                return cd.AtualizarContrato(c);
            }
            catch
            {
                return false;
            }
        }

        public List<WELMERA.CONTRATO> ObterListaCliente(Int32 idUsuario)
        {
            return new ContratoDAO().ObterListaCliente(idUsuario);
        }


        /// <summary>
        /// Builds one report row per billing, not one per month or per contract.
        /// </summary>
        public List<RELCONSUMOCONTRATO> obterConsumoContrato(Int32 idProjeto, Int32? idContrato)
        {
            List<RELCONSUMOCONTRATO> l = new List<RELCONSUMOCONTRATO>();



            // The contracted volumes are summed once over all print values of the project (and of
            // the contract, when one is given), so every row carries the same totals. Color counts
            // types Color and ColorAmpliado; mono counts Mono and MonoAmpliado.
            List<WELMERA.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO> tipoimpressao = new TipoEquipamentoBL().obterTipoEquipamentoImpressao(idProjeto, idContrato);

            Int64 contratadoColor = Convert.ToInt64(tipoimpressao.Where(d => d.TIPO_IMPRESSAO_ID == (Int32)WELMERA.Enum.TipoImpressao.Color || (Int32)WELMERA.Enum.TipoImpressao.ColorAmpliado == d.TIPO_IMPRESSAO_ID).Select(d => d.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_VOLUME).Sum());
            Int64 contratadoMono = Convert.ToInt64(tipoimpressao.Where(d => d.TIPO_IMPRESSAO_ID == (Int32)WELMERA.Enum.TipoImpressao.Mono || (Int32)WELMERA.Enum.TipoImpressao.MonoAmpliado == d.TIPO_IMPRESSAO_ID).Select(d => d.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_VOLUME).Sum());

            // Manual billings are read with no status filter, and automatic ones only when
            // finalized. AddRange then appends the automatic list to the manual one, so
            // faturadoManual holds both from here on.
            List<WELMERA.FATURAMENTO> faturadoManual = new FaturamentoBL().obterListaFaturamento(idProjeto, idContrato, true, null);
            List<WELMERA.FATURAMENTO> faturadoAutomatico = new FaturamentoBL().obterListaFaturamento(idProjeto, idContrato, false, Convert.ToInt32(WELMERA.Enum.StatusFaturamento.Finalizado));

            //Juntar todos os faturamentos da lista
            faturadoManual.AddRange(faturadoAutomatico);

            foreach (var f in faturadoManual)
            {
                RELCONSUMOCONTRATO rl = new RELCONSUMOCONTRATO();
                rl.PROJETO_ID = idProjeto;
                rl.CONTRATO_ID = f.CONTRATO_ID;
                rl.CONTRATO_NUMERO = f.CONTRATO.CONTRATO_NUMERO;
                // ToShortDateString follows the current thread culture, so the format of the MES
                // text depends on it.
                rl.MES = f.FATURAMENTO_DATA_FINAL.ToShortDateString();
                rl.CONSUMO_MONO = f.FATURAMENTO_IMPRESSAO.Where(a => a.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == (Int32)WELMERA.Enum.TipoImpressao.Mono ||
                        a.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == (Int32)WELMERA.Enum.TipoImpressao.MonoAmpliado).Select(a => a.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE).Sum();
                rl.CONSUMO_COLOR = f.FATURAMENTO_IMPRESSAO.Where(a => a.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == (Int32)WELMERA.Enum.TipoImpressao.Color ||
                    a.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == (Int32)WELMERA.Enum.TipoImpressao.ColorAmpliado).Select(a => a.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE).Sum();
                rl.CONTRATADO_MONO = contratadoMono;
                rl.CONTRATADO_COLOR = contratadoColor;
                // The difference is contracted minus consumed. For example, 10000 contracted and
                // 8000 consumed give 2000, and consumption above the contract gives a negative
                // value. Convert.ToInt32 throws OverflowException if the result is outside the
                // Int32 range.
                rl.DIFERENCA_MONO = Convert.ToInt32(contratadoMono - rl.CONSUMO_MONO);
                rl.DIFERENCA_COLOR = Convert.ToInt32(contratadoColor - rl.CONSUMO_COLOR);
                l.Add(rl);
            }

            return l;
        }
    }
}
