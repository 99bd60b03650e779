using System;
using System.Collections.Generic;
using System.Linq;
using BraraDor;
using System.Data.Entity;

namespace WELMERA.Faturamento
{
    public class FaturamentoAprovacaoDAO
    {
        public DateTime? ObterDataContador(long Contador, int idImpressora)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                // Only counters of type 1 are matched; if several readings share the same value,
                // which one's date is returned is not fixed by any ordering.
                CONTADOR_FISICO objContFisico = ent.CONTADOR_FISICO.Where(c => c.TIPO_CONTADOR_ID == 1 && c.IMPRESSORA_ID == idImpressora && c.CONTADOR_FISICO_QUANTIDADE == Contador).FirstOrDefault();
                return objContFisico.CONTADOR_FISICO_DATA;
            }
            catch
            {
                // Also reached when no matching row exists: FirstOrDefault yields null and
                // dereferencing it throws, so "not found" and database failure both come back as
                // null.
                return null;
            }
        }

        public DateTime? ObterDataContadorFinal(long Contador, int idImpressora, DateTime dtFinalFaturamento)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                // Takes the most recent reading of this exact counter value strictly before the
                // billing end date; a reading taken on the end date itself is excluded.
                CONTADOR_FISICO objContFisico = ent.CONTADOR_FISICO.Where(c => c.TIPO_CONTADOR_ID == 1 && c.IMPRESSORA_ID == idImpressora && c.CONTADOR_FISICO_QUANTIDADE == Contador
                    && c.CONTADOR_FISICO_DATA < dtFinalFaturamento).OrderByDescending(p => p.CONTADOR_FISICO_DATA).FirstOrDefault();
                return objContFisico.CONTADOR_FISICO_DATA;
            }
            catch
            {
                // No reading before the end date, or a query failure, both give null here.
                return null;
            }
        }

        public List<CONTADOR_FISICO> ObterDataContador(int idProjeto)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                // Filters by project through the printer, queue, location and group chain;
                // Distinct runs in the query over whole rows.
                List<CONTADOR_FISICO> lstContFisico = ent.CONTADOR_FISICO.Where(c => c.TIPO_CONTADOR_ID == 1
                    && c.IMPRESSORA.FILA.LOCAL.AGRUPAMENTO.PROJETO_ID == idProjeto).Distinct().ToList();

                return lstContFisico;
            }
            catch
            {
                return null;
            }
        }
      
        public long ObterContadorColorido(int idFaturamento, int idImpressora)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                // Only the billing line whose print type id is 3 is read; when none exists the
                // colour counter is reported as 0.
                FATURAMENTO_IMPRESSAO obji = ent.FATURAMENTO_IMPRESSAO.Where(fi => fi.FATURAMENTO_ID == idFaturamento && fi.IMPRESSORA_ID == idImpressora && fi.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3).FirstOrDefault();
                if (obji != null)
			    {
                    return obji.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE;
                }
                else
                {
                    return 0;
                }
            }
            catch {
                // Errors are also folded into 0, so callers cannot tell a failed read from a zero
                // counter.
                return 0;
            }
        }

        /// <summary>
        /// The approval row is inserted as given; idUsuario is not used, and nothing stops a second
        /// row for the same queue and billing, so callers check FilaJaAprovada first.
        /// </summary>
        public bool AprovarFaturamento(FATURAMENTO_FILA_APROVACAO obj, int idUsuario)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                ent.FATURAMENTO_FILA_APROVACAO.Add(obj);
                ent.SaveChanges();
                
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Same pattern as AprovarFaturamento for a location group; any save failure, including a
        /// constraint violation, returns false.
        /// </summary>
        public bool AprovarAgrupamento(FATURAMENTO_AGRUPAMENTO_APROVACAO obj, int idUsuario)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                ent.FATURAMENTO_AGRUPAMENTO_APROVACAO.Add(obj);
                ent.SaveChanges();

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// idFaturamento does not filter the result: every group the user may approve is returned,
        /// with one entry per approval row, so a group can appear twice.
        /// </summary>
        public List<AGRUPAMENTO> ObterAgrupamentoParaAprovar(int idUsuario,int idFaturamento)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();

                List<AGRUPAMENTO> lstAgrupamento = (from fa in ent.AGRUPAMENTO_APROVACAO
                                                      join a in ent.AGRUPAMENTOes on fa.AGRUPAMENTO_ID equals a.AGRUPAMENTO_ID
                                                      where fa.USUARIO_ID == idUsuario
                                                      select a).ToList<AGRUPAMENTO>();


                return lstAgrupamento;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the first location linked to the user's approval rows; with several, which one
        /// comes back is not fixed.
        /// </summary>
        public LOCAL ObterLocalDefault(int idUsuario)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();

                LOCAL obj = (from lo in ent.LOCAL join aa in ent.AGRUPAMENTO_APROVACAO on lo.LOCAL_ID equals aa.LOCAL_ID
                             where aa.USUARIO_ID == idUsuario select lo).FirstOrDefault();
                             

                return obj;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Null means no approval recorded yet for this billing and group, or the query failed.
        /// </summary>
        public FATURAMENTO_AGRUPAMENTO_APROVACAO obterAprovacaoAgrupamento(int idFaturamento, int idAgrupamento)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                FATURAMENTO_AGRUPAMENTO_APROVACAO obj = (from aa in ent.FATURAMENTO_AGRUPAMENTO_APROVACAO
                                                         where aa.FATURAMENTO_ID == idFaturamento &&
                                                         aa.AGRUPAMENTO_ID == idAgrupamento
                                                         select aa).FirstOrDefault();
                return obj;
            }
            catch
            {
                return null;
            }
        }

        public FATURAMENTO ObterFaturamentoAprovacao(int idProjeto)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                // A billing is awaiting approval when it is not finalized but has been released
                // for approval; if several match, an arbitrary one is returned.
                FATURAMENTO obj = (from f in ent.FATURAMENTO
                               where f.PROJETO_ID == idProjeto && f.FATURAMENTO_FINALIZADO == false && f.FATURAMENTO_LIBERADO_APROVACAO == true
                               select f).FirstOrDefault();
                return obj;
            }
            catch
            {
                return null;
            }
        }

        public FATURAMENTO ObterFaturamentoAprovacaoFila(int idFila)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                // Matches through the billing's location rows for the queue; the same open-billing
                // rule as ObterFaturamentoAprovacao applies.
                FATURAMENTO obj = (from f in ent.FATURAMENTO join fl in ent.FATURAMENTO_LOCACAO on f.FATURAMENTO_ID equals fl.FATURAMENTO_ID 
                                   where f.FATURAMENTO_FINALIZADO == false && f.FATURAMENTO_LIBERADO_APROVACAO == true && fl.FILA_ID == idFila
                                   select f).FirstOrDefault();
                return obj;
            }
            catch
            {
                return null;
            }
        }

        public List<FATURAMENTO> ObterFaturamentoAprovacaoUsuario(int idUsuario)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                // Besides the open-billing rule, only status 4 is listed, and a billing repeats
                // once per USUARIO_PROJETO row linking the user to its contract.
                List<FATURAMENTO> lstFaturamento = (from f in ent.FATURAMENTO 
                                   join up in ent.USUARIO_PROJETO on f.CONTRATO_ID equals up.CONTRATO_ID
                                   where up.USUARIO_ID == idUsuario && f.FATURAMENTO_FINALIZADO == false && f.FATURAMENTO_LIBERADO_APROVACAO == true && f.FATURAMENTO_STATUS_ID == 4
                                   select f ).ToList<FATURAMENTO>();
                return lstFaturamento;
            }
            catch
            {
                return null;
            }
        }

        public FATURAMENTO_FILA_APROVACAO ObterFaturamentoFilaAprovacao(string serial, int idFaturamento)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                // The queue is found by its printer's inventory serial; a null serial does not
                // match a stored null in this comparison.
                FATURAMENTO_FILA_APROVACAO fob = ent.FATURAMENTO_FILA_APROVACAO.Where(f => f.FILA.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL == serial && f.FATURAMENTO_ID == idFaturamento).FirstOrDefault();
                return fob;
            }
            catch
            {
                return null;
            }
        }

        public bool FilaJaAprovada(int idFila, int idFaturamento)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();
                FATURAMENTO_FILA_APROVACAO ff = ent.FATURAMENTO_FILA_APROVACAO.Where(f => f.FILA_ID == idFila && f.FATURAMENTO_ID == idFaturamento).FirstOrDefault();
                if (ff == null)
                {
                    return false;
                }
                else
                {
                    return true;
                }

            }
            catch
            {
                // A failed lookup reports the queue as already approved, so callers treat an error
                // as "do not approve again" rather than allowing a duplicate approval.
                return true;
            }
        }

        public List<USUARIO> obterAprovadoresAgrupamento(int idAgrupamento)
        {
            try
            {
                LORNEVIKEntities ent = new LORNEVIKEntities();

                // Only users with profile 3 are listed as approvers of the group.
                List<USUARIO> lstUsuario = (from u in ent.USUARIOs
                                            join Agr in ent.AGRUPAMENTO_APROVACAO on u.USUARIO_ID equals Agr.USUARIO_ID
                                            where u.PERFIL_ID == 3 && Agr.AGRUPAMENTO_ID == idAgrupamento
                                            select u).ToList<USUARIO>();
                return lstUsuario;

            }
            catch
            {
                return null;
            }
        }
    }
}
