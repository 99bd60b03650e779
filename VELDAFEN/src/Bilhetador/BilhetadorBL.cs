/*
 * Creates and reads bilhetador records for a project. Each method builds a new BilhetadorDAO and
 * hands the work to it, so no state is shared and the methods can be called in any order.
 */
using WELMERA;
using WELMERA.Bilhetador;
using System;

namespace VELDAFEN.Bilhetador
{
    public class BilhetadorBL
    {
        public Boolean inserirBilhetador(int idProjeto, String nome, int idUsuario)
        {
            BilhetadorDAO bilhetadorDAO = new BilhetadorDAO();

            BILHETADOR bilhetador = new BILHETADOR();
            bilhetador.BILHETADOR_DESCRICAO = nome;
            // Every new record starts with file sending switched on and version "1.5". Callers
            // cannot choose either value through this method.
            bilhetador.BILHETADOR_ENVIAR_ARQUIVO = true;
            bilhetador.BILHETADOR_VERSAO = "1.5";
            bilhetador.PROJETO_ID = idProjeto;

            return bilhetadorDAO.inserirBilhetador(bilhetador, idUsuario);
        }

        public BILHETADOR obterBilhetador(int idProjeto)
        {
            BilhetadorDAO bilhetadorDAO = new BilhetadorDAO();
            return bilhetadorDAO.obterBilhetador(idProjeto);
        }

        /// <summary>
        /// Looks the record up by the bilhetador's own id. obterBilhetador above takes the project
        /// id instead.
        /// </summary>
        public BILHETADOR obterBilhetadorid(int idBilhetador)
        {
            BilhetadorDAO bilhetadorDAO = new BilhetadorDAO();
            return bilhetadorDAO.obterBilhetadorIdBilhetador(idBilhetador);
        }

        /// <summary>
        /// Passes the server and timestamp to the DAO unchanged and returns its Boolean result.
        /// </summary>
        public Boolean atualizaDadosBilhetador(int idBilhetador, String Servidor, DateTime DataHora)
        {
            BilhetadorDAO bilhetadorDAO = new BilhetadorDAO();
            return bilhetadorDAO.atualizaDadosBilhetador(idBilhetador, Servidor, DataHora);
        }
    }
}
