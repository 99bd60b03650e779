/*
 * Business layer for groupings (AGRUPAMENTO records) that delegates every read and write to a new
 * AgrupamentoDAO created inside each method, so no state is shared between calls. Insertion builds
 * a fresh active record stamped with the current time and bound to a project. Updating is
 * read-modify-write: the stored record is loaded through obterAgrupamento, two fields are
 * overwritten, and the same object is handed back to the DAO. The user id is never used here and
 * is only passed through to the DAO.
 */
using WELMERA;
using WELMERA.Agrupamento;
using System;
using System.Collections.Generic;

namespace VELDAFEN.Agrupamento
{
    public class AgrupamentoBL
    {
        public int inserirAgrupamento(int idProjeto, string Descricao, int idUsuario)
        {
            //Variáveis
            AGRUPAMENTO objAgrupamento = new AGRUPAMENTO();

            //BL
            //Variáveis
            objAgrupamento.AGRUPAMENTO_ATIVO = true;
            // DateTime.Now is local machine time, not UTC.
            objAgrupamento.AGRUPAMENTO_DATA_CADASTRO = DateTime.Now;
            objAgrupamento.AGRUPAMENTO_DESCRICAO = Descricao;
            objAgrupamento.PROJETO_ID = idProjeto;

            //DAO
            AgrupamentoDAO dao = new AgrupamentoDAO();


            // Returns the int produced by the DAO unchanged; its meaning (new id or row count) is
            // decided there.
            return dao.inserirAgrupamento(objAgrupamento, idUsuario);

        }

        public bool desativarAgrupamento(int idAgrupamento, int idUsuario)
        {
            AgrupamentoDAO dao = new AgrupamentoDAO();


            return dao.desativarAgrupamento(idAgrupamento, idUsuario);

        }

        public AGRUPAMENTO obterAgrupamento(int idAgrupamento)
        {
            AgrupamentoDAO dao = new AgrupamentoDAO();

            return dao.obterAgrupamento(idAgrupamento);
        }

        public List<AGRUPAMENTO> obterAgrupamentoERP(string CodERP)
        {
            AgrupamentoDAO dao = new AgrupamentoDAO();


            List<AGRUPAMENTO> lstAgrupamentos = dao.obterAgrupamentoERP(CodERP);

            return lstAgrupamentos;
        }


        public List<AGRUPAMENTO> obterAgrupamentosUsuario(int idUsuario)
        {
            AgrupamentoDAO dao = new AgrupamentoDAO();


            List<AGRUPAMENTO> lstAgrupamentos = dao.obterAgrupamentosUsuario(idUsuario);

            return lstAgrupamentos;
        }

        public List<AGRUPAMENTO> obterAgrupamentos(int idProjeto, string nome)
        {
            AgrupamentoDAO dao = new AgrupamentoDAO();


            List<AGRUPAMENTO> lstAgrupamentos = dao.obterAgrupamentos(idProjeto, nome);

            return lstAgrupamentos;
        }


        public List<AGRUPAMENTO> obterAgrupamentosjaaprovados(int idProjeto, int idFaturamento)
        {
            AgrupamentoDAO dao = new AgrupamentoDAO();


            List<AGRUPAMENTO> lstAgrupamentos = dao.obterAgrupamentosjaAprovadas(idProjeto, idFaturamento);

            return lstAgrupamentos;
        }

        public bool AtualizarAgrupamento(int idAgrupamento, int idProjeto, string nome, int idUsuario)
        {
            AgrupamentoDAO dao = new AgrupamentoDAO();

            // The grouping must exist: the returned object is dereferenced on the next line with
            // no null check.
            AGRUPAMENTO objVelho = obterAgrupamento(idAgrupamento);
            objVelho.AGRUPAMENTO_DESCRICAO = nome;
            objVelho.PROJETO_ID = idProjeto;

            // Only description and project change; the active flag and registration date keep the
            // values loaded from storage.
            return dao.atualizarAgrupamento(objVelho, idUsuario);


        }

        /// <summary>
        /// Returns the approval record as the DAO provides it, with no extra logic.
        /// </summary>
        public AGRUPAMENTO_APROVACAO obterAgrupamentoAprovacao(int idAgrupamento)
        {
            AgrupamentoDAO dao = new AgrupamentoDAO();

            return dao.obterAgrupamentoAprovacao(idAgrupamento);

        }


    }


}
