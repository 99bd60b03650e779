/*
 * Manages billing users per project. inserirUsuarioBilhetagem creates a user for a login, or, when
 * that login already exists in the project, only moves the user to the given cost centre. Other
 * methods look users up by login and project or by cost centre, update the cost centre, and map
 * cards to logins. Each call forwards to a new UsuarioBilhetagemDAO.
 */
using WELMERA;
using WELMERA.BilhetagemLogica;
using WELMERA.Projeto;
using System;
using System.Collections.Generic;

namespace VELDAFEN.BilhetagemLogica
{
    public class UsuarioBilhetagemBL
    {
        public USUARIO_BILHETAGEM inserirUsuarioBilhetagem(String login, String nome, String codigoCliente, int idProjeto, int? idCentroCustoCliente)
        {
            // The existing-user check is keyed on login and project together, so the same login in
            // another project leads to a new insert.
            USUARIO_BILHETAGEM uBilhetagem = this.ObterUsuarioBilhetagem(login, idProjeto);
            if (uBilhetagem == null)
            {
                uBilhetagem = new USUARIO_BILHETAGEM();
                uBilhetagem.CENTRO_CUSTO_CLIENTE_ID = idCentroCustoCliente;
                uBilhetagem.PROJETO_ID = idProjeto;
                uBilhetagem.USUARIO_BILHEATEGM_LOGIN = login;
                uBilhetagem.USUARIO_BILHETAGEM_CODIGO_CLIENTE = codigoCliente;
                uBilhetagem.USUARIO_BILHETAGEM_NOME = nome;

                return new UsuarioBilhetagemDAO().inserirUsuarioBilhetagem(uBilhetagem);
            }
            else
            {
                // The cost centre is passed as given, so a null clears it on the existing user.
                this.AtualizarUsuario(idCentroCustoCliente, uBilhetagem.USUARIO_BILHETAGEM_ID);

                // For an existing user, nome and codigoCliente are ignored and the Boolean from
                // AtualizarUsuario is discarded. The returned object is the one read before the
                // update, so its cost-centre id still holds the old value.
                return uBilhetagem;
            }
        }

        public USUARIO_BILHETAGEM ObterUsuarioBilhetagem(String Login, int idProjeto)
        {
            UsuarioBilhetagemDAO usrDAO = new UsuarioBilhetagemDAO();
            return usrDAO.ObterUsuarioBilhetagem(Login, idProjeto);
        }

        /// <summary>
        /// This overload returns the list the DAO gives for a cost-centre id, rather than a single
        /// user by login.
        /// </summary>
        public List<USUARIO_BILHETAGEM> ObterUsuarioBilhetagem(int idCentrCusto)
        {
            UsuarioBilhetagemDAO usuarioBilhetagemDAO = new UsuarioBilhetagemDAO();
            return usuarioBilhetagemDAO.ObterUsuarioBilhetagem(idCentrCusto);
        }

        public Boolean AtualizarUsuario(int? idCentroCusto, int idUsuarioBilhetagem)
        {
            UsuarioBilhetagemDAO uBilhetagemDAO = new UsuarioBilhetagemDAO();
            return uBilhetagemDAO.AtualizarUsuario(idCentroCusto, idUsuarioBilhetagem);
        }

        /// <summary>
        /// Resolves a card value to a login through the DAO method obtemLoginCartao, whose name
        /// differs slightly from this one.
        /// </summary>
        public String obterLoginCartao(String cartao)
        {
            UsuarioBilhetagemDAO usuarioBilhetagemDAO = new UsuarioBilhetagemDAO();

            return usuarioBilhetagemDAO.obtemLoginCartao(cartao);
        }

        /// <summary>
        /// Passes login and card to the DAO and returns its Boolean result unchanged.
        /// </summary>
        public Boolean gravarCartao(String login, String cartao)
        {
            UsuarioBilhetagemDAO usuarioBilhetagemDAO = new UsuarioBilhetagemDAO();

            return usuarioBilhetagemDAO.gravarCartao(login, cartao);
        }
    }
}
