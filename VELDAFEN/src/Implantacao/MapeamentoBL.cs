/*
 * Manages deployment plan entries (contract, equipment, site, quantity, delivery and installation
 * dates) by building or loading MAPEAMENTO records and passing them to MapeamentoDAO. Updates and
 * deactivation first ask RatDAO for installation records. Records on the plan block a deactivation
 * or a contract change, and records at the current site block a site change. A blocked call
 * returns false with the message in its out parameter. Insertion swallows exceptions and returns
 * false, while the other methods let them propagate; each call creates its own DAO instances.
 */
using System;
using System.Collections.Generic;
using WELMERA;
using BraraDor;

namespace VELDAFEN.Implantacao
{
    public class MapeamentoBL
    {
        /// <summary>
        /// Creates an active deployment plan entry. Returns false instead of throwing on failure.
        /// </summary>
        public bool inserirMapeamento(int idContrato, int idEquipamento, int idLocal, int quantidade, DateTime? dtEntrega, DateTime? dtInstalacao)
        {
            try
            {
                MAPEAMENTO obj = new MAPEAMENTO();
                obj.CONTRATO_ID = idContrato;
                obj.EQUIPAMENTO_ID = idEquipamento;
                obj.LOCAL_ID = idLocal;
                // New entries always start active, and the registration time comes from the local
                // clock rather than the caller.
                obj.MAPEAMENTO_ATIVO = true;
                obj.MAPEAMENTO_QUANTIDADE = quantidade;
                obj.MAPEAMENTO_DATA_CADASTRO = DateTime.Now;
                obj.MAPEAMENTO_DATA_ENTREGA = dtEntrega;
                obj.MAPEAMENTO_DATA_INSTALACAO = dtInstalacao;

                return new WELMERA.Implantacao.MapeamentoDAO().inserirMapeamento(obj);
            }
            catch { return false; }
        }

        public MAPEAMENTO obterMapeamento(int idMapeamento)
        {
            return new WELMERA.Implantacao.MapeamentoDAO().obterMapeamento(idMapeamento);
        }

        /// <summary>
        /// Contract and site can only change while the plan has no installation records (RAT); the
        /// message is returned in retorno.
        /// </summary>
        public bool AtualizarMapeamento(int idMapeamento, int idContrato, int idEquipamento, int idLocal, int qtde, DateTime? dtEntrega, DateTime? dtInstalacao,out string retorno)
        {
            retorno = string.Empty;
            var dalMapeamento = new WELMERA.Implantacao.MapeamentoDAO();
            // The record is edited in place and saved through this same DAO instance.
            var obj = dalMapeamento.obterMapeamento(idMapeamento);

            // The checks compare stored values with the requested ones, so passing the current
            // contract and site skips both RAT lookups. Example: stored contract 5 and site 12,
            // with 5 and 12 requested, means no lookup.
            if (obj.CONTRATO_ID != idContrato)
            {
                // Any RAT on the plan blocks a contract change.
                var objRat = new WELMERA.Implantacao.RatDAO().obterRat(obj.MAPEAMENTO_ID, null, null);
                if (objRat.Count > 0)
                {
                    retorno = "Esse mapeamento já possui maquinas instaladas, e por isso não pode ser alterado!";
                    return false;
                }
            }

            if (obj.LOCAL_ID != idLocal)
            {
                // Only RATs at the current site block a site change.
                var objRat = new WELMERA.Implantacao.RatDAO().obterRat(obj.MAPEAMENTO_ID, obj.LOCAL_ID, null);
                if (objRat.Count > 0)
                {
                    retorno = "Esse mapeamento já possui maquinas instaladas, e por isso não pode ser alterado!";
                    return false;
                }
            }

            // Both checks run before any field is written, so a blocked update saves nothing.
            // Equipment, quantity and dates are never checked against RATs.
            obj.CONTRATO_ID = idContrato;
            obj.EQUIPAMENTO_ID = idEquipamento;
            obj.LOCAL_ID = idLocal;            
            obj.MAPEAMENTO_QUANTIDADE = qtde;
            obj.MAPEAMENTO_DATA_ENTREGA = dtEntrega;
            obj.MAPEAMENTO_DATA_INSTALACAO = dtInstalacao;

            return dalMapeamento.AtualizarMapeamento(obj);
            
        }

        public List<MAPEAMENTO> ObterListaMapeada(int? idContrato, int? idCliente, int? idAgrupamento, int? idLocal, int? idEquipamento)
        {
            return new WELMERA.Implantacao.MapeamentoDAO().ObterListaMapeada(idContrato, idCliente, idAgrupamento, idLocal, idEquipamento);
        }

        /// <summary>
        /// Desativa o mapeamento
        /// </summary>
        /// <param name="idMapeamento"></param>
        /// <returns></returns>
        public bool desativarMapeamento(int idMapeamento, out string result)
        {
            result = string.Empty;
            // Unlike the site check in AtualizarMapeamento, this lookup filters by plan only, so a
            // RAT at any site blocks deactivation.
            var objRat = new WELMERA.Implantacao.RatDAO().obterRat(idMapeamento, null, null);
            if (objRat.Count > 0)
            {
                result = "Esse mapeamento já possui equipamentos instalados e por isso não pode ser excluidos!";
                return false;
            }

            return new WELMERA.Implantacao.MapeamentoDAO().desativarMapeamento(idMapeamento);
        }

    }
}
