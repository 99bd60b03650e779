/*
 * Forwards city lookups and inserts to CidadeDAO and returns the DAO's results unchanged. A fresh
 * DAO is created for each call, so nothing is shared between calls.
 */
using WELMERA;
using System.Collections.Generic;
using DAO = WELMERA.Local;

namespace VELDAFEN.Local
{
    public class CidadeBL
    {
        public List<CIDADE> ObterCidades(int idEstado)
        {
            DAO.CidadeDAO cidadeDAO = new DAO.CidadeDAO();

            return cidadeDAO.ObterCidades(idEstado);
        }

        public CIDADE ObterCidade(string Nome)
        {
            DAO.CidadeDAO cidadeDAO = new DAO.CidadeDAO();

            return cidadeDAO.ObterCidade(Nome);
        }

        /// <summary>
        /// Método para Inserir uma cidade
        /// </summary>
        /// <param name="nome"></param>
        /// <param name="uf"></param>
        /// <returns></returns>
        public int inserirCidade(string nome, string uf)
        {
            // Builds the entity from nome, with ESTADO_ID fixed at 1, and returns the DAO's int
            // result as is.
            CIDADE cidade = new CIDADE();
            cidade.CIDADE_NOME = nome;
            cidade.ESTADO_ID = 1;

            return new DAO.CidadeDAO().inserirCidade(cidade);
        }
    }
}
