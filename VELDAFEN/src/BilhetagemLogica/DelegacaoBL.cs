/*
 * Adds, lists and removes delegations from one login to another within a project. Each request
 * goes straight to a new DelegacaoDAO.
 */
using WELMERA;
using WELMERA.BilhetagemLogica;
using System;
using System.Collections.Generic;

namespace VELDAFEN.BilhetagemLogica
{
    public class DelegacaoBL
    {
        public Boolean inserirDelegacao(int idProjeto, String loginCriador, String loginDelegado)
        {
            // Only insertion is wrapped. Any exception while building or inserting the record
            // becomes false, while listing and deleting let exceptions reach the caller.
            try
            {
                DELEGACAO data = new DELEGACAO();

                data.PROJETO_ID = idProjeto;
                data.DELEGACAO_LOGIN_CRIADOR = loginCriador;
                data.DELEGACAO_LOGIN_DELEGADO = loginDelegado;

                DelegacaoDAO dao = new DelegacaoDAO();
                return dao.inserirDelegacao(data);
            }
            catch { return false; }
        }

        public List<DELEGACAO> obterListDelegacao(int idProjeto)
        {
            DelegacaoDAO dao = new DelegacaoDAO();
            return dao.obterListDelegacao(idProjeto);
        }

        public Boolean apagarDelegacao(int idDelegacao)
        {
            DelegacaoDAO dao = new DelegacaoDAO();

            return dao.apagarDelegacao(idDelegacao);
        }
    }
}
