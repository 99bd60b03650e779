/*
 * Wraps TipoChamadoDAO to create, read, list, update and delete call types, building or changing
 * TIPO_CHAMADO entities before handing them over. One DAO instance is created with each
 * TipoChamadoBL and shared by all of its methods. An update first loads the entity through the
 * by-id lookup, so the DAO receives the object it returned earlier.
 */
using System.Collections.Generic;
using WELMERA.Chamados;
using WELMERA;


namespace VELDAFEN.Chamado
{
    public class TipoChamadoBL
    {
        private TipoChamadoDAO objDAO = new TipoChamadoDAO();

        public int inserirTipoChamado(string descricao, int? idTipoChamadoPai, int idUsuario)
        {
            TIPO_CHAMADO objTpChamado = new TIPO_CHAMADO();
            objTpChamado.TIPO_CHAMADO_DESCRICAO = descricao;
            // A null parent id is stored as it is, so the new type has no parent.
            objTpChamado.TIPO_CHAMADO_PAI_ID = idTipoChamadoPai;
            return objDAO.inserirTipoChamado(objTpChamado, idUsuario);
        }

        public TIPO_CHAMADO ObterTipoChamado(int idTipoChamado)
        {
            return objDAO.obterTipoChamado(idTipoChamado);
        }
       
        public TIPO_CHAMADO ObterTipoChamado(string TipoChamadoDesc)
        {
            return objDAO.obterTipoChamado(TipoChamadoDesc);
        }


        public List<TIPO_CHAMADO> obterListaTipoChamados()
        {
            return objDAO.obterListaTipoChamados();
        }

        /// <summary>
        /// Obtém a lista de tipo de chamado que não são instalação
        /// </summary>
        /// <returns> Coleção com os tipos de chamado sem os de instalação</returns>
        public List<TIPO_CHAMADO> obterListaTipoChamadosSemInstalacao()
        {
            return objDAO.obterListaTipoChamadosSemInstalacao();
        }

        public bool AtualizarTipoChamado(int idTipoChamado, int? idTipoChamadoPai, string descricao)
        {
            // Only the description and parent are overwritten on the loaded entity, and its other
            // fields go to the DAO as they were loaded.
            TIPO_CHAMADO objTipoChamado = ObterTipoChamado(idTipoChamado);            
            objTipoChamado.TIPO_CHAMADO_DESCRICAO = descricao;
            objTipoChamado.TIPO_CHAMADO_PAI_ID = idTipoChamadoPai;
            return objDAO.AtualizarTipoChamado(objTipoChamado);
        }

        public bool ApagarTipoChamado(int idTipoChamado, int idUsuario)
        {
            return objDAO.ApagarTipoChamado(idTipoChamado, idUsuario);
        }
    }
}
