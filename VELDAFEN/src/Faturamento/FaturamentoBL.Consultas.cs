/*
 * Forwards each billing query or deletion to a data-access object built fresh for that call and
 * returns its result unchanged; these methods share no state with one another, so they can be
 * called in any order.
 */
using System;
using System.Collections.Generic;
using BraraDor;
using WELMERA.Faturamento;


namespace VELDAFEN.Faturamento
{
    public partial class FaturamentoBL
    {
        public List<REL_FATURAMENTO_INTERNO> obterFaturamentoAgrupadoLocal(int idFaturamento)
        {
            return new FaturamentoDAO().obterFaturamentoAgrupadoLocal(idFaturamento);
        }

        /// <summary>
        /// Despite the question-style name, this returns the list of print records from
        /// listaFaturamentoNegativo, not a true-or-false flag.
        /// </summary>
        public List<WELMERA.FATURAMENTO_IMPRESSAO> possuiContadorNegativo(int idFaturamento)
        {
            return new FaturamentoImpressaoDAO().listaFaturamentoNegativo(idFaturamento);
        }

        public List<WELMERA.LOG_FATURAMENTO> obterListaLogFaturamento(int idFaturamento)
        {
            return new WELMERA.Faturamento.FaturamentoDAO().obterListaLogFaturamento(idFaturamento);
        }

        public List<WELMERA.FATURAMENTO_IMPRESSAO> obterImpressaoTipoAgrupamento(int idFaturamento, int idAgrupamento, int idTamanhoPapel, int idTipo)
        {
            return new WELMERA.Faturamento.FaturamentoImpressaoDAO().obterImpressaoTipoAgrupamento(idFaturamento, idAgrupamento, idTamanhoPapel, idTipo);
        }

        public List<WELMERA.INVENTARIO> obterInventarioFaturamento(int idFaturamento)
        {
            return new FaturamentoImpressaoDAO().obterInventarioFaturamento(idFaturamento);
        }


        /// <summary>
        /// Returns whatever boolean the accessory DAO reports for the delete; nothing is checked or
        /// wrapped here.
        /// </summary>
        public bool ApagarFaturamentoAcessorio(int idFaturamento)
        {
            return new FaturamentoAcessorioDAO().ApagarFaturamentoAcessorio(idFaturamento);
        }

        /// <summary>
        /// idContrato is nullable and passed through as is, so how a null is handled is up to the
        /// DAO.
        /// </summary>
        public List<WELMERA.FATURAMENTO> obterFaturamentoImpressao(DateTime dtInicio, int? idContrato,int idProjeto)
        {
            return new WELMERA.Faturamento.FaturamentoAcessorioDAO().obterFaturamentoImpressao(dtInicio, idContrato,idProjeto);
        }
        public WELMERA.FATURAMENTO obterUltimoFaturamento(int idProjeto, int idContrato)
        {
            return new WELMERA.Faturamento.FaturamentoDAO().obterUltimoFaturamento(idProjeto, idContrato);
        }
    }
}
