/*
 * Manages equipment types of contracts together with their rental rows and print-price rows, using
 * an Entity Framework context. Each data method opens its own LORNEVIKEntities, queries or loads
 * tracked rows, and calls SaveChanges. Any exception is turned into 0, false or null. Rows are
 * never removed: deactivation clears an ATIVO flag. Most reads filter to active rows, but
 * obterTipoEquipamento and the project/contract price overload do not. Updates load the stored
 * row, copy a chosen subset of fields from the argument and save, and the argument object itself
 * is never attached to the context.
 */
namespace WELMERA.Contrato
{
    using BraraDor;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class TipoEquipamentoDAO
    {
        public TipoEquipamentoDAO() { }


        /// <summary>
        /// Returns the new TIPO_EQUIPAMENTO_ID read after SaveChanges, or 0 when adding or saving
        /// throws.
        /// </summary>
        public int inserirTipoEquipamento(TIPO_EQUIPAMENTO objEquipamento)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                ent.TIPO_EQUIPAMENTO.Add(objEquipamento);
                ent.SaveChanges();
                return objEquipamento.TIPO_EQUIPAMENTO_ID;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Only an active row can be updated: an unknown or deactivated id returns false without
        /// saving. Only the name and the contracted quantity are copied. Color, duplex, mono and
        /// the other fields of objEquipamento are ignored here; AtualizarContrato is the method
        /// that copies those.
        /// </summary>
        public bool atualizarTipoEquipamento(TIPO_EQUIPAMENTO objEquipamento)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                TIPO_EQUIPAMENTO equipamento = (from teq in ent.TIPO_EQUIPAMENTO
                                                where teq.TIPO_EQUIPAMENTO_ATIVO == true && teq.TIPO_EQUIPAMENTO_ID == objEquipamento.TIPO_EQUIPAMENTO_ID
                                                select teq).FirstOrDefault();

                if (equipamento == null)
                {
                    return false;
                }

                equipamento.TIPO_EQUIPAMENTO_NOME = objEquipamento.TIPO_EQUIPAMENTO_NOME;
                equipamento.TIPO_EQUIPAMENTO_QTDE_CONTRATADA = objEquipamento.TIPO_EQUIPAMENTO_QTDE_CONTRATADA;

                ent.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// No active filter is applied, so a deactivated type is still returned. Null means either
        /// that no row exists or that the query threw.
        /// </summary>
        public TIPO_EQUIPAMENTO obterTipoEquipamento(int idTipoEquipamento)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                TIPO_EQUIPAMENTO objTipoEquipamento = (from te in ent.TIPO_EQUIPAMENTO
                                                       where te.TIPO_EQUIPAMENTO_ID == idTipoEquipamento
                                                       select te).FirstOrDefault();
                return objTipoEquipamento;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// A null idContrato or idEquipamento skips that filter, so passing both as null lists
        /// every active type. Inactive rows are excluded in all cases.
        /// </summary>
        public List<TIPO_EQUIPAMENTO> obterTipoEquipamentos(int? idContrato, int? idEquipamento)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                List<TIPO_EQUIPAMENTO> lstTiposEquipamento = (from te in ent.TIPO_EQUIPAMENTO
                                                              where (idContrato == null || te.CONTRATO_ID == idContrato)
                                                                      && (idEquipamento == null || te.EQUIPAMENTO_ID == idEquipamento)
                                                                      && te.TIPO_EQUIPAMENTO_ATIVO == true
                                                              select te).ToList();
                return lstTiposEquipamento;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// The model is matched against the equipment description after both sides are trimmed and
        /// upper-cased. For example, " abc x1 " and "ABC X1" compare equal. Only active types whose
        /// contract belongs to idProjeto are returned.
        /// </summary>
        public List<TIPO_EQUIPAMENTO> obterTipoEquipamentos(int idProjeto, string modelo)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                List<TIPO_EQUIPAMENTO> lstTiposEquipamento = (
                    from te in ent.TIPO_EQUIPAMENTO
                    where te.CONTRATO.PROJETO_ID == idProjeto
                    && te.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO.ToUpper().Trim() == modelo.ToUpper().Trim()
                    && te.TIPO_EQUIPAMENTO_ATIVO == true
                    select te).ToList();
                return lstTiposEquipamento;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Soft delete: the row stays, and only TIPO_EQUIPAMENTO_ATIVO is set to false, which hides
        /// it from the active-only queries in this class. An unknown id leaves objTEquipamento
        /// null, so the assignment throws and the catch returns false. A row that is already
        /// inactive still yields true.
        /// </summary>
        public bool desativarTipoEquipamento(int idTipoEquipamento)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                TIPO_EQUIPAMENTO objTEquipamento = (from te in ent.TIPO_EQUIPAMENTO
                                                    where te.TIPO_EQUIPAMENTO_ID == idTipoEquipamento
                                                    select te).FirstOrDefault();
                objTEquipamento.TIPO_EQUIPAMENTO_ATIVO = false;
                ent.SaveChanges();

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Copies color, duplex, mono, name and contracted quantity onto the stored equipment type.
        /// No active check is made, so inactive rows can be edited too. An id with no row ends in
        /// the catch and returns false.
        /// </summary>
        public bool AtualizarContrato(TIPO_EQUIPAMENTO objTipoEquipamento)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                TIPO_EQUIPAMENTO tipoEquipamento = (from te in ent.TIPO_EQUIPAMENTO
                                                    where te.TIPO_EQUIPAMENTO_ID == objTipoEquipamento.TIPO_EQUIPAMENTO_ID
                                                    select te).FirstOrDefault();

                tipoEquipamento.TIPO_EQUIPAMENTO_COLOR = objTipoEquipamento.TIPO_EQUIPAMENTO_COLOR;
                tipoEquipamento.TIPO_EQUIPAMENTO_DUPLEX = objTipoEquipamento.TIPO_EQUIPAMENTO_DUPLEX;
                tipoEquipamento.TIPO_EQUIPAMENTO_MONO = objTipoEquipamento.TIPO_EQUIPAMENTO_MONO;
                tipoEquipamento.TIPO_EQUIPAMENTO_NOME = objTipoEquipamento.TIPO_EQUIPAMENTO_NOME;
                tipoEquipamento.TIPO_EQUIPAMENTO_QTDE_CONTRATADA = objTipoEquipamento.TIPO_EQUIPAMENTO_QTDE_CONTRATADA;

                ent.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the first active rental row for the type. The query has no ordering, so if
        /// several active rows exist, which one comes back is not fixed here.
        /// </summary>
        public TIPO_EQUIPAMENTO_LOCACAO obterTipoEquipamentoLoca(int idTipoEquipamento)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                TIPO_EQUIPAMENTO_LOCACAO objTipoEquipamento = (from te in ent.TIPO_EQUIPAMENTO_LOCACAO
                                                               where te.TIPO_EQUIPAMENTO_ID == idTipoEquipamento
                                                                     && te.TIPO_EQUIPAMENTO_LOCACAO_ATIVO == true
                                                               select te).FirstOrDefault();
                return objTipoEquipamento;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Lists only the active print-price rows of one equipment type. An empty list means none
        /// were found, and null means the query threw.
        /// </summary>
        public List<TIPO_EQUIPAMENTO_VALOR_IMPRESSAO> obterTipoEquipamentoImpressao(int idTipoEquipamento)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                List<TIPO_EQUIPAMENTO_VALOR_IMPRESSAO> lstTipoEquipamento = (from te in ent.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO
                                                                             where te.TIPO_EQUIPAMENTO_ID == idTipoEquipamento
                                                                                       && te.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ATIVO == true
                                                                             select te).ToList();
                return lstTipoEquipamento;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Filters by project, and by contract only when idContrato is given. Unlike the
        /// single-type overload, no active filter is applied, so deactivated price rows are
        /// included.
        /// </summary>
        public List<TIPO_EQUIPAMENTO_VALOR_IMPRESSAO> obterTipoEquipamentoImpressao(int idProjeto, int? idContrato)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                List<TIPO_EQUIPAMENTO_VALOR_IMPRESSAO> lstTipoEquipamento = (from te in ent.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO
                                                                             where te.TIPO_EQUIPAMENTO.CONTRATO.PROJETO_ID == idProjeto && (idContrato == null || te.TIPO_EQUIPAMENTO.CONTRATO_ID == idContrato )                                                                                                                                                      
                                                                             select te).ToList();
                return lstTipoEquipamento;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ID as read after SaveChanges, or 0 on any
        /// exception.
        /// </summary>
        public int inserirTipoEquipamentoImpressao(TIPO_EQUIPAMENTO_VALOR_IMPRESSAO objEquipamento)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                ent.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.Add(objEquipamento);
                ent.SaveChanges();
                return objEquipamento.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ID;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Only active rows can be updated: an unknown or deactivated id gives false. Just
        /// VALOR_MILHEIRO and VOLUME are copied from the argument, and the equipment type link and
        /// the active flag are kept as stored.
        /// </summary>
        public bool atualizarTipoEquipamentoImpressao(TIPO_EQUIPAMENTO_VALOR_IMPRESSAO objEquipamentoImpressao)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                TIPO_EQUIPAMENTO_VALOR_IMPRESSAO equipamento = (from teq in ent.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO
                                                                where teq.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ATIVO == true && teq.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ID == objEquipamentoImpressao.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ID
                                                                select teq).FirstOrDefault();

                if (equipamento == null)
                {
                    return false;
                }

                equipamento.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_VALOR_MILHEIRO = objEquipamentoImpressao.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_VALOR_MILHEIRO;
                equipamento.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_VOLUME = objEquipamentoImpressao.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_VOLUME;


                ent.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Updates only TIPO_EQUIPAMENTO_LOCACAO_VALOR_MENSAL of an active rental row. The row is
        /// looked up by its own TIPO_EQUIPAMENTO_LOCACAO_ID, not by the type id. Returns false when
        /// no active row matches or saving throws.
        /// </summary>
        public bool AtualizarTipoEquipamentoLocacao(TIPO_EQUIPAMENTO_LOCACAO objTEL)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                TIPO_EQUIPAMENTO_LOCACAO equipamento = (from teq in ent.TIPO_EQUIPAMENTO_LOCACAO
                                                        where teq.TIPO_EQUIPAMENTO_LOCACAO_ATIVO == true && teq.TIPO_EQUIPAMENTO_LOCACAO_ID == objTEL.TIPO_EQUIPAMENTO_LOCACAO_ID
                                                        select teq).FirstOrDefault();
                
                if (equipamento == null)
                {
                    return false;
                }

                equipamento.TIPO_EQUIPAMENTO_LOCACAO_VALOR_MENSAL = objTEL.TIPO_EQUIPAMENTO_LOCACAO_VALOR_MENSAL;
                ent.SaveChanges();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Soft-deactivates one print-price row by id without checking its current state. The row
        /// then drops out of obterTipoEquipamentoImpressao(int) and
        /// atualizarTipoEquipamentoImpressao but still appears in the project overload. An unknown
        /// id throws on the null row and returns false.
        /// </summary>
        public bool DesativarTipoImpressaoMil(int idTipoImpressaoMilheiro)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                TIPO_EQUIPAMENTO_VALOR_IMPRESSAO objTIM = (from te in ent.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO
                                                    where te.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ID == idTipoImpressaoMilheiro
                                                    select te).FirstOrDefault();
                objTIM.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ATIVO = false;
                ent.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
