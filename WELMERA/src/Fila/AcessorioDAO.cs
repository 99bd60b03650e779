/*
 * Persists and queries ACESSORIO rows, their TIPO_EQUIPAMENTO_ACESSORIO links to equipment types,
 * and the FILA_ACESSORIO rows that attach them to a queue. Every method opens its own
 * LORNEVIKEntities context and runs one query or one change, and the write methods then call
 * SaveChanges, so calls share no state and need no particular order. Removal is soft: the
 * desativar methods clear an active flag and RerirarFilaAcessorio stamps a withdrawal date, and
 * the list queries leave those rows out. Every method catches any exception, so writers report
 * failure as false and readers report it as null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraraDor;
using System.Linq.Expressions;
using System.Data.Entity;

namespace WELMERA.Fila
{
    public class AcessorioDAO
    {
        /// <summary>
        /// Returns true once SaveChanges succeeds. Any failure, such as a constraint violation,
        /// returns false without passing on the error.
        /// </summary>
        public bool inserirAcessorio(ACESSORIO objAcessorio)
        {
            try
            {
                LORNEVIKEntities tabela = new LORNEVIKEntities();
                tabela.ACESSORIOs.Add(objAcessorio);
                tabela.SaveChanges();

                return true;
            }
            catch (Exception erro)
            {
                return false;
            }
        }

        /// <summary>
        /// Looks up by primary key without checking ACESSORIO_ATIVO, so deactivated rows are still
        /// returned. A null result means either that no row has this id or that the query threw.
        /// </summary>
        public ACESSORIO obterAcessorio(int idAcessorio)
        {

            LORNEVIKEntities tabela;
            ACESSORIO mapReturn;

            try
            {
                tabela = new LORNEVIKEntities();
                mapReturn = (from p in tabela.ACESSORIOs
                             where p.ACESSORIO_ID == idAcessorio
                             select p).FirstOrDefault();
                return mapReturn;


            }
            catch (Exception erro)
            {
                return null;

            }

        }

        /// <summary>
        /// Returns only active rows whose description contains descricao as a substring, so "USB"
        /// matches "Cabo USB 2m". An empty list means nothing matched, while null means the query
        /// threw.
        /// </summary>
        public List<ACESSORIO> obterAcessorio(string descricao)
        {

            LORNEVIKEntities tabela;
            List<ACESSORIO> lstAcessReturn;

            try
            {
                tabela = new LORNEVIKEntities();
                lstAcessReturn = (from p in tabela.ACESSORIOs
                                  where p.ACESSORIO_ATIVO == true && p.ACESSORIO_DESCRICAO.Contains(descricao)
                                  select p).ToList();
                return lstAcessReturn;


            }
            catch (Exception erro)
            {
                return null;

            }

        }

        /// <summary>
        /// Joins through the active type links; an accessory linked twice to the same type
        /// appears once.
        /// </summary>
        public List<ACESSORIO> obterAcessorioEquipamento(int idTipoEquipamento)
        {

            LORNEVIKEntities tabela;
            List<ACESSORIO> lstAcessReturn;

            try
            {
                tabela = new LORNEVIKEntities();
                lstAcessReturn = (from p in tabela.ACESSORIOs
                                  join a in tabela.TIPO_EQUIPAMENTO_ACESSORIO
                                  on p.ACESSORIO_ID equals a.ACESSORIO_ID
                                  where p.ACESSORIO_ATIVO == true && a.TIPO_EQUIPAMENTO_ID == idTipoEquipamento && a.TIPO_EQUIPAMENTO_ACESSORIO_ATIVO == true
                                  select p).Distinct().ToList();

                return lstAcessReturn;


            }
            catch (Exception erro)
            {
                return null;

            }

        }

        /// <summary>
        /// Soft delete: the row stays in the table and only its active flag changes, which hides it
        /// from the description and equipment-type lists.
        /// </summary>
        public bool desativarAcessorio(int idAcessorio)
        {

            LORNEVIKEntities tabela;
            ACESSORIO mapReturn;

            try
            {
                tabela = new LORNEVIKEntities();
                mapReturn = (from p in tabela.ACESSORIOs
                             where p.ACESSORIO_ID == idAcessorio
                             select p).FirstOrDefault();

                // An unknown id leaves mapReturn null, so this assignment throws and the catch
                // turns that into false.
                mapReturn.ACESSORIO_ATIVO = false;
                tabela.SaveChanges();
                return true;

            }
            catch (Exception erro)
            {
                return false;

            }

        }

        /// <summary>
        /// Adds a FILA_ACESSORIO row with whatever withdrawal date the caller set. If that date is
        /// null, the row shows up in obterListaFilaAcessorio.
        /// </summary>
        public bool inserirFilaAcessorio(FILA_ACESSORIO objFilaAcess)
        {
            try
            {
                LORNEVIKEntities tabela = new LORNEVIKEntities();
                tabela.FILA_ACESSORIO.Add(objFilaAcess);
                tabela.SaveChanges();

                return true;
            }
            catch (Exception erro)
            {
                return false;
            }
        }

        /// <summary>
        /// Lists the accessories still in place on a queue, meaning rows whose
        /// FILA_ACESSORIO_DATA_RETIRADA is null. Any row passed through RerirarFilaAcessorio drops
        /// out of this list.
        /// </summary>
        public List<FILA_ACESSORIO> obterListaFilaAcessorio(int idFila)
        {
            LORNEVIKEntities tabela;
            List<FILA_ACESSORIO> lstFilaAcesso;

            try
            {
                tabela = new LORNEVIKEntities();
                lstFilaAcesso = (from p in tabela.FILA_ACESSORIO
                                 where p.FILA_ID == idFila && p.FILA_ACESSORIO_DATA_RETIRADA == null
                                 select p).ToList();

                return lstFilaAcesso;
            }
            catch (Exception erro)
            {
                return null;
            }

        }

        /// <summary>
        /// Fetches by the row's own id whether or not it has been withdrawn.
        /// </summary>
        public FILA_ACESSORIO obterFilaAcessorio(int idFilaAcessorio)
        {

            LORNEVIKEntities tabela;
            FILA_ACESSORIO filaReturn;

            try
            {
                tabela = new LORNEVIKEntities();
                filaReturn = (from p in tabela.FILA_ACESSORIO
                              where p.FILA_ACESSORIO_ID == idFilaAcessorio
                              select p).FirstOrDefault();
                return filaReturn;


            }
            catch (Exception erro)
            {
                return null;

            }

        }

        /// <summary>
        /// Finds the link between one equipment type and one accessory by both ids and ignores the
        /// active flag. If several links match, FirstOrDefault returns one of them with no ordering
        /// applied.
        /// </summary>
        public TIPO_EQUIPAMENTO_ACESSORIO obterTipoEquipamentoAcessorio(int idTipoEquipamento, int idAcessorio)
        {
            LORNEVIKEntities tabela;
            TIPO_EQUIPAMENTO_ACESSORIO TIPO_acessorio;

            try
            {
                tabela = new LORNEVIKEntities();
                TIPO_acessorio = (from p in tabela.TIPO_EQUIPAMENTO_ACESSORIO
                                  where p.TIPO_EQUIPAMENTO_ID == idTipoEquipamento && p.ACESSORIO_ID == idAcessorio
                                  select p).FirstOrDefault();
                return TIPO_acessorio;
            }
            catch (Exception erro)
            {
                return null;
            }
        }

        public bool RerirarFilaAcessorio(int idFilaAcessorio, DateTime dtRetirada)
        {

            LORNEVIKEntities tabela;
            FILA_ACESSORIO filaAcessorio;

            try
            {
                tabela = new LORNEVIKEntities();
                filaAcessorio = (from p in tabela.FILA_ACESSORIO
                                 where p.FILA_ACESSORIO_ID == idFilaAcessorio
                                 select p).FirstOrDefault();

                // Setting the withdrawal date hides the row from obterListaFilaAcessorio. An
                // unknown id leaves filaAcessorio null, so this line throws and the method returns
                // false.
                filaAcessorio.FILA_ACESSORIO_DATA_RETIRADA = dtRetirada;
                tabela.SaveChanges();

                return true;
            }
            catch (Exception erro)
            {
                return false;
            }
        }

        /// <summary>
        /// Follows the TIPO_EQUIPAMENTO navigation to keep active links whose equipment type
        /// belongs to idContrato. It returns link rows, not ACESSORIO rows, and does not check
        /// whether the accessory itself is active.
        /// </summary>
        public List<TIPO_EQUIPAMENTO_ACESSORIO> obterAcessorioContrato(int idContrato)
        {
            LORNEVIKEntities tabela;
            List<TIPO_EQUIPAMENTO_ACESSORIO> lstTipo;

            try
            {
                tabela = new LORNEVIKEntities();
                lstTipo = (from p in tabela.TIPO_EQUIPAMENTO_ACESSORIO
                           where p.TIPO_EQUIPAMENTO.CONTRATO_ID == idContrato
                           && p.TIPO_EQUIPAMENTO_ACESSORIO_ATIVO == true
                           select p).ToList();

                return lstTipo;
            }
            catch (Exception erro)
            {
                return null;
            }
        }

        /// <summary>
        /// Adds a new link row and returns true once it is saved. It does not check whether an
        /// active link for the same type and accessory already exists.
        /// </summary>
        public bool inserirTipoEquipamentoAcessorio(TIPO_EQUIPAMENTO_ACESSORIO TEA)
        {
            try
            {
                LORNEVIKEntities tabela = new LORNEVIKEntities();
                tabela.TIPO_EQUIPAMENTO_ACESSORIO.Add(TEA);
                tabela.SaveChanges();

                return true;
            }
            catch (Exception erro)
            {
                return false;
            }
        }

        /// <summary>
        /// Takes the link's own TIPO_EQUIPAMENTO_ACESSORIO_ID, not an accessory or equipment-type
        /// id.
        /// </summary>
        public bool desativarTipoAcessorio(int idTipoAcessorio) {
            LORNEVIKEntities tabela;
            TIPO_EQUIPAMENTO_ACESSORIO mapReturn;

            try
            {
                tabela = new LORNEVIKEntities();
                mapReturn = (from p in tabela.TIPO_EQUIPAMENTO_ACESSORIO
                             where p.TIPO_EQUIPAMENTO_ACESSORIO_ID == idTipoAcessorio
                             select p).FirstOrDefault();

                // Same soft-delete pattern as desativarAcessorio, applied to the link. An unknown
                // id throws here and yields false.
                mapReturn.TIPO_EQUIPAMENTO_ACESSORIO_ATIVO = false;
                tabela.SaveChanges();
                return true;

            }
            catch (Exception erro)
            {
                return false;

            }
        }

        /// <summary>
        /// Changes only the monthly value of one link, found by its own id, whether that link is
        /// active or not.
        /// </summary>
        public bool atualizarTipoAcessorio(int idTipoAcessorio, Decimal valor)
        {

            LORNEVIKEntities tabela;
            TIPO_EQUIPAMENTO_ACESSORIO mapReturn;

            try
            {
                tabela = new LORNEVIKEntities();
                mapReturn = (from p in tabela.TIPO_EQUIPAMENTO_ACESSORIO
                             where p.TIPO_EQUIPAMENTO_ACESSORIO_ID == idTipoAcessorio
                             select p).FirstOrDefault();

                // An unknown id leaves mapReturn null, so this assignment throws and the method
                // returns false without saving anything.
                mapReturn.TIPO_EQUIPAMENTO_ACESSORIO_VALOR_MENSAL = valor;
                tabela.SaveChanges();
                return true;

            }
            catch (Exception erro)
            {
                return false;

            }


        }
    }
}
