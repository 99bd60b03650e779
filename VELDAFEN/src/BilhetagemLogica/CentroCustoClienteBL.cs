/*
 * Creates, updates and lists client cost centres for a project, with a new CentroCustoClienteDAO
 * for each call. Creation fills a fresh CENTRO_CUSTO_CLIENTE and marks it active. Updating first
 * reloads the record through obterCentroCustoCliente, overwrites the editable fields, and passes
 * the record to the DAO together with the user id. No state is kept between calls.
 */
using WELMERA;
using WELMERA.BilhetagemLogica;
using System;
using System.Collections.Generic;

namespace VELDAFEN.BilhetagemLogica
{
    public class CentroCustoClienteBL
    {
        /// <summary>
        /// idCCPai, CotaMono and CotaColor are nullable and are stored as given, so a null goes
        /// into the record as is. The DAO's Boolean result is returned unchanged.
        /// </summary>
        public Boolean inserirCentroCustoCliente(String nome, int idProjeto, int? idCCPai, int? CotaMono, int? CotaColor)
        {
            CENTRO_CUSTO_CLIENTE centroCusto = new CENTRO_CUSTO_CLIENTE();
            centroCusto.CENTRO_CUSTO_CLIENTE_NOME = nome;
            centroCusto.PROJETO_ID = idProjeto;

            centroCusto.CENTRO_CUSTO_CLIENTE_PAI_ID = idCCPai;
            centroCusto.CENTRO_CUSTO_CLIENTE_ATIVO = true;

            centroCusto.CENTRO_CUSTO_CLIENTE_COTA_MONO = CotaMono;
            centroCusto.CENTRO_CUSTO_CLIENTE_COTA_COLOR = CotaColor;

            CentroCustoClienteDAO centroCustoDAO = new CentroCustoClienteDAO();

            return centroCustoDAO.inserirCentroCustoCliente(centroCusto);
        }

        public Boolean atualizarCentrCustoCliente(int idCentro, String nome, int? idCCPai, int idUsuario, int? cotaMono, int? cotaColor)
        {
            // The stored record is read first so that fields not set below, such as the project id
            // and the active flag, keep their current values in the object sent to the DAO.
            CENTRO_CUSTO_CLIENTE centroCusto = this.obterCentroCustoCliente(idCentro);

            if (centroCusto != null)
            {
                centroCusto.CENTRO_CUSTO_CLIENTE_NOME = nome;

                // The parent and both quotas are overwritten even when null, so passing null
                // clears any existing value.
                centroCusto.CENTRO_CUSTO_CLIENTE_PAI_ID = idCCPai;

                centroCusto.CENTRO_CUSTO_CLIENTE_COTA_MONO = cotaMono;
                centroCusto.CENTRO_CUSTO_CLIENTE_COTA_COLOR = cotaColor;

                CentroCustoClienteDAO centroCustoDAO = new CentroCustoClienteDAO();

                return centroCustoDAO.atualizarCentrCustoCliente(centroCusto, idUsuario);
            }
            // An unknown idCentro returns false without calling the DAO update.
            return false;
        }

        public List<CENTRO_CUSTO_CLIENTE> obterListCentroCustoCliente(int idProjeto)
        {
            CentroCustoClienteDAO centroCustoDAO = new CentroCustoClienteDAO();
            return centroCustoDAO.obterListCentroCustoCliente(idProjeto);
        }

        public CENTRO_CUSTO_CLIENTE obterCentroCustoCliente(int idCentro)
        {
            CentroCustoClienteDAO centroCustoDAO = new CentroCustoClienteDAO();
            return centroCustoDAO.obterCentroCustoCliente(idCentro);
        }

        /// <summary>
        /// This overload finds the cost centre from a user login instead of from the centre's id.
        /// </summary>
        public CENTRO_CUSTO_CLIENTE obterCentroCustoCliente(String loginUsuario)
        {
            CentroCustoClienteDAO centroCustoDAO = new CentroCustoClienteDAO();
            return centroCustoDAO.obterCentroCustoCliente(loginUsuario);
        }

        public List<CENTRO_CUSTO_CLIENTE> obterListCentroCustoClienteFila(int idAgrupamento)
        {
            CentroCustoClienteDAO centroCustoDAO = new CentroCustoClienteDAO();
            return centroCustoDAO.obterListCentroCustoClienteFila(idAgrupamento);
        }
    }
}
