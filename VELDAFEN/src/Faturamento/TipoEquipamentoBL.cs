/*
 * Builds TIPO_EQUIPAMENTO entities from loose parameters, or takes plain ids, and hands them to
 * TipoEquipamentoDAO, returning its result directly. The class has no fields, and each method
 * creates its own DAO, so calls can be made in any order.
 */
using System.Collections.Generic;
using WELMERA.Faturamento;
 

namespace VELDAFEN.Faturamento
{
    public class TipoEquipamentoBL
    {
        /// <summary>
        /// Every new row is marked active and stamped with DateTime.Now, the local clock time.
        /// Qtde, bDuplex and bColor are copied without checks, so a zero or negative Qtde reaches
        /// the DAO as given.
        /// </summary>
        public bool inserirTipoEquipamento(int Qtde, string Nome, bool bDuplex, bool bColor, int idEquipamento, int idContrato)
        {
            WELMERA.TIPO_EQUIPAMENTO obj = new WELMERA.TIPO_EQUIPAMENTO();
            TipoEquipamentoDAO DAO = new TipoEquipamentoDAO();

            obj.CONTRATO_ID = idContrato;
            obj.EQUIPAMENTO_ID = idEquipamento;
            obj.TIPO_EQUIPAMENTO_ATIVO = true;
            obj.TIPO_EQUIPAMENTO_COLOR = bColor;
            obj.TIPO_EQUIPAMENTO_DATA_CADASTRO = System.DateTime.Now;
            obj.TIPO_EQUIPAMENTO_DUPLEX = bDuplex;
            obj.TIPO_EQUIPAMENTO_NOME = Nome;
            obj.TIPO_EQUIPAMENTO_QTDE_CONTRATADA = Qtde;

            return DAO.inserirTipoEquipamento(obj);
        }

        /// <summary>
        /// Looks up by the equipment type's own id; idContrato is used only by
        /// obterTipoEquipamentoContrato.
        /// </summary>
        public WELMERA.TIPO_EQUIPAMENTO obterTipoEquipamento(int idTipoEquipamento)
        {
            WELMERA.Faturamento.TipoEquipamentoDAO DAO = new WELMERA.Faturamento.TipoEquipamentoDAO();

            return DAO.obterTipoEquipamento(idTipoEquipamento);

        }

        public bool desativarTipoEquipamento(int idTipoEquipamento)
        {
            WELMERA.Faturamento.TipoEquipamentoDAO DAO = new WELMERA.Faturamento.TipoEquipamentoDAO();

            return DAO.desativarTipoEquipamento(idTipoEquipamento);
        }

        /// <summary>
        /// Returns the DAO's list for one contract id.
        /// </summary>
        public List<WELMERA.TIPO_EQUIPAMENTO> obterTipoEquipamentoContrato(int idContrato)
        {
            TipoEquipamentoDAO DAO = new TipoEquipamentoDAO();

            return DAO.obterTipoEquipamentoContrato(idContrato);
        }
    }
}
