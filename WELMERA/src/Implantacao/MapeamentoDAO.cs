/*
 * Creates, reads, updates and soft-deletes MAPEAMENTO rows, with each method working in its own
 * LORNEVIKEntities context. desativarMapeamento clears MAPEAMENTO_ATIVO and ObterListaMapeada
 * returns only active rows. AtualizarMapeamento sets the flag back to true, so updating a
 * deactivated row also reactivates it. Every exception is caught and turned into false or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraraDor;
using System.Linq.Expressions;
using System.Data.Entity;

namespace WELMERA.Implantacao
{
    public class MapeamentoDAO
    {
        public bool inserirMapeamento(MAPEAMENTO objMapeamento)
        {
            try
            {
                LORNEVIKEntities tabela = new LORNEVIKEntities();
                tabela.MAPEAMENTO.Add(objMapeamento);
                tabela.SaveChanges();

                return true;
            }
            catch (Exception erro)
            {
                return false;
            }
        }

        /// <summary>
        /// Looks up by id and ignores MAPEAMENTO_ATIVO, so deactivated rows are still returned.
        /// </summary>
        public MAPEAMENTO obterMapeamento(int idMapeamento)
        {

            LORNEVIKEntities tabela;
            MAPEAMENTO mapReturn;

            try
            {
                tabela = new LORNEVIKEntities();
                mapReturn = (from p in tabela.MAPEAMENTO
                             where p.MAPEAMENTO_ID == idMapeamento
                             select p).FirstOrDefault();
                return mapReturn;


            }
            catch (Exception erro)
            {
                return null;

            }

        }

        /// <summary>
        /// Finds the stored row by objMapeamento.MAPEAMENTO_ID and copies only the fields assigned
        /// below; every other column keeps its stored value. Returns false when no row has that id.
        /// </summary>
        public bool AtualizarMapeamento(MAPEAMENTO objMapeamento)
        {
            LORNEVIKEntities tabela;
            MAPEAMENTO map;

            try
            {
                tabela = new LORNEVIKEntities();
                map = (from p in tabela.MAPEAMENTO
                       where p.MAPEAMENTO_ID == objMapeamento.MAPEAMENTO_ID
                       select p).FirstOrDefault();

                if (map != null)
                {
                    // Forced to true, so any update also undoes an earlier desativarMapeamento.
                    map.MAPEAMENTO_ATIVO = true;
                    map.MAPEAMENTO_DATA_ENTREGA = objMapeamento.MAPEAMENTO_DATA_ENTREGA;
                    map.MAPEAMENTO_DATA_INSTALACAO = objMapeamento.MAPEAMENTO_DATA_INSTALACAO;
                    map.EQUIPAMENTO_ID = objMapeamento.EQUIPAMENTO_ID;
                    map.LOCAL_ID = objMapeamento.LOCAL_ID;
                    map.CONTRATO_ID = objMapeamento.CONTRATO_ID;
                    map.MAPEAMENTO_QUANTIDADE = objMapeamento.MAPEAMENTO_QUANTIDADE;


                    tabela.SaveChanges();
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception erro)
            {
                return false;

            }
        }

        public bool desativarMapeamento(int idMapeamento)
        {
            LORNEVIKEntities tabela;
            MAPEAMENTO mapeamento;
            try
            {
                tabela = new LORNEVIKEntities();
                mapeamento = (from p in tabela.MAPEAMENTO
                              where p.MAPEAMENTO_ID == idMapeamento
                              select p).FirstOrDefault();

                // An unknown id leaves mapeamento null, so this line throws and the catch returns
                // false.
                mapeamento.MAPEAMENTO_ATIVO = false;
                tabela.SaveChanges();

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Each null argument drops its filter, so passing only idContrato = 5 returns every active
        /// mapping of contract 5. The agrupamento and cliente filters reach their ids through the
        /// LOCAL, AGRUPAMENTO and PROJETO navigations.
        /// </summary>
        public List<MAPEAMENTO> ObterListaMapeada(int? idContrato,
                                                   int? idCliente,
                                                   int? idAgrupamento,
                                                   int? idLocal,
                                                   int? idEquipamento)
        {
            LORNEVIKEntities tabela;
            List<MAPEAMENTO> lstMapeamento;

            try
            {
                tabela = new LORNEVIKEntities();
                lstMapeamento = (from p in tabela.MAPEAMENTO
                                 where
                              (idContrato == null || p.CONTRATO_ID == idContrato)
                              && (idEquipamento == null || p.EQUIPAMENTO_ID == idEquipamento)
                              && (idAgrupamento == null || p.LOCAL.AGRUPAMENTO_ID == idAgrupamento)
                              && (idCliente == null || p.LOCAL.AGRUPAMENTO.PROJETO.CLIENTE_ID == idCliente)
                              && p.MAPEAMENTO_ATIVO == true
                                 select p).ToList();

                return lstMapeamento;
            }
            catch (Exception ex)
            {
                return null;
            }
        }



    }
}
