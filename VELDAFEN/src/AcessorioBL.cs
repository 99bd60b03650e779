/*
 * Business layer for accessories: it registers accessories, links them to equipment types with a
 * monthly value, and records their installation on and removal from queues. Each call creates its
 * own AcessorioDAO, so no state is kept between calls, and most methods pass the DAO result
 * straight back. The insert methods fill in defaults such as the active flag and the current time,
 * and they turn any exception into a false return.
 */
using System;using System.Collections.Generic;using System.Linq;using System.Text;using System.Threading.Tasks;using System.Data;using WELMERA.Fila;using WELMERA;namespace VELDAFEN.Fila{
    public class AcessorioBL
    {
        public bool inserirAcessorio(string descricao)
        {
            try
            {
                // New accessories always start active, and the caller cannot choose otherwise. Any
                // DAO exception becomes false instead of propagating.
                ACESSORIO acessorio = new ACESSORIO();
                acessorio.ACESSORIO_DESCRICAO = descricao;
                acessorio.ACESSORIO_ATIVO = true;

                return new AcessorioDAO().inserirAcessorio(acessorio);
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public ACESSORIO obterAcessorio(int idAcessorio)
        {
            return new AcessorioDAO().obterAcessorio(idAcessorio);
        }
        public List<ACESSORIO> obterAcessorio(string descricao)
        {
            return new AcessorioDAO().obterAcessorio(descricao);
        }
        public bool desativarAcessorio(int idAcessorio)
        {
            return new AcessorioDAO().desativarAcessorio(idAcessorio);
        }
        public List<ACESSORIO> obterAcessorioEquipamento(int idTipoEquipamento)
        {            return new AcessorioDAO().obterAcessorioEquipamento(idTipoEquipamento);
        }

        public bool inserirFilaAcessorio(int idFila, int idAcessorio, int idTipoEquipamento, DateTime dtInstalacao, Nullable<DateTime> dtRetirada)        {
            try
            {
                // The queue record stores the id of the link between equipment type and accessory,
                // not the type id, so that link is resolved first. If the DAO returns null,
                // reading its id below throws, and the catch returns false.
                TIPO_EQUIPAMENTO_ACESSORIO tipoAcessorio = new AcessorioDAO().obterTipoEquipamentoAcessorio(idTipoEquipamento, idAcessorio);
                FILA_ACESSORIO filaAcessorio = new FILA_ACESSORIO();
                filaAcessorio.FILA_ID = idFila;
                filaAcessorio.ACESSORIO_ID = idAcessorio;
                filaAcessorio.FILA_ACESSORIO_DATA_INSTALACAO = dtInstalacao;
                // dtRetirada may be null for an accessory that is still installed. Its removal
                // date is set later through RerirarFilaAcessorio.
                filaAcessorio.FILA_ACESSORIO_DATA_RETIRADA = dtRetirada;
                // The registration time comes from the local clock at insert and is kept apart
                // from the installation date the caller supplies.
                filaAcessorio.FILA_ACESSORIO_DATA_REGISTRO = DateTime.Now;
                filaAcessorio.TIPO_EQUIPAMENTO_ACESSORIO_ID = tipoAcessorio.TIPO_EQUIPAMENTO_ACESSORIO_ID;
                return new AcessorioDAO().inserirFilaAcessorio(filaAcessorio);
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        public List<FILA_ACESSORIO> obterListaFilaAcessorio(int idFila)        {            return new AcessorioDAO().obterListaFilaAcessorio(idFila);
        }
        public FILA_ACESSORIO obterFilaAcessorio(int idFilaAcessorio)
        {            return new AcessorioDAO().obterFilaAcessorio(idFilaAcessorio);
        }
        /// <summary>
        /// The record is found by its own queue-accessory id, not by the queue id, and the removal
        /// date given is stored on it.
        /// </summary>
        public bool RerirarFilaAcessorio(int idFilaAcess, DateTime dtRetirada)
        {
            return new AcessorioDAO().RerirarFilaAcessorio(idFilaAcess, dtRetirada);
        }

        public List<TIPO_EQUIPAMENTO_ACESSORIO> obterAcessorioContrato(int idContrato)
        {
            return new AcessorioDAO().obterAcessorioContrato(idContrato);
        }

        public bool SalvarAcessorioContrato(int idAcessorio, int idTipoEquipamento, decimal valor)
        {
            try
            {
                AcessorioDAO dao = new AcessorioDAO();
                // Builds a new active link between accessory and equipment type that carries the
                // monthly value and the current time. It does not look for an existing link first.
                TIPO_EQUIPAMENTO_ACESSORIO acessorioContrato = new TIPO_EQUIPAMENTO_ACESSORIO();                acessorioContrato.ACESSORIO_ID = idAcessorio;                acessorioContrato.TIPO_EQUIPAMENTO_ACESSORIO_ATIVO = true;
                acessorioContrato.TIPO_EQUIPAMENTO_ACESSORIO_DATA_CADASTRO = DateTime.Now;
                acessorioContrato.TIPO_EQUIPAMENTO_ACESSORIO_VALOR_MENSAL = valor;
                acessorioContrato.TIPO_EQUIPAMENTO_ID = idTipoEquipamento;
                if (!dao.inserirTipoEquipamentoAcessorio(acessorioContrato))
                    return false;
                
                return true;
            }
            catch (Exception ex)
            {

                return false;
            }
        }
        public bool desativarTipoAcessorio(int idTipoAcessorio)
        {
            return new AcessorioDAO().desativarTipoAcessorio(idTipoAcessorio);
        }

        /// <summary>
        /// Changes the monthly value of an existing link, found by the link's own id.
        /// </summary>
        public bool atualizarTipoAcessorio(int idTipoAcessorio, decimal valor)
        {
            return new AcessorioDAO().atualizarTipoAcessorio(idTipoAcessorio, valor);
        }
    }
}
