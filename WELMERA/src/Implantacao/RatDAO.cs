/*
 * Creates, reads, updates and soft-deletes RAT rows, with each method working in its own
 * LORNEVIKEntities context and turning any exception into false or null. The three obterRat
 * overloads look up by id, by serial, or by optional filters. The serial and filter lookups return
 * only rows with RAT_ATIVO true; AtualizarRAT sets that flag back to true and desativarRAT clears
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraraDor;
using System.Linq.Expressions;
using System.Data.Entity;

namespace WELMERA.Implantacao
{
    public class RatDAO
    {
        public bool inserirRAT(RAT objRat)
        {
            try
            {
                LORNEVIKEntities tabela = new LORNEVIKEntities();
                tabela.RAT.Add(objRat);
                tabela.SaveChanges();

                return true;
            }
            catch (Exception erro)
            {
                return false;
            }
        }

        /// <summary>
        /// Looks up by primary key regardless of RAT_ATIVO or RAT_ATIVADO_FILA.
        /// </summary>
        public RAT obterRat(int idRat)
        {

            LORNEVIKEntities tabela;
            RAT ratReturn;

            try
            {
                tabela = new LORNEVIKEntities();
                ratReturn = (from p in tabela.RAT
                             where p.RAT_ID == idRat
                             select p).FirstOrDefault();
                return ratReturn;


            }
            catch (Exception erro)
            {
                return null;

            }

        }

        /// <summary>
        /// Compares the serial after upper-casing and trimming both sides, so " ab12 " finds
        /// "AB12". It also requires RAT_ATIVO true and RAT_ATIVADO_FILA false, so a matching row
        /// that already has that flag set yields null.
        /// </summary>
        public RAT obterRat(string Serial)
        {

            LORNEVIKEntities tabela;
            RAT ratReturn;

            try
            {
                tabela = new LORNEVIKEntities();
                ratReturn = (from p in tabela.RAT
                             where p.RAT_SERIAL.ToUpper().Trim() == Serial.ToUpper().Trim()
                             && p.RAT_ATIVO == true
                             && p.RAT_ATIVADO_FILA == false
                             select p).FirstOrDefault();
                return ratReturn;


            }
            catch (Exception erro)
            {
                return null;

            }

        }

        /// <summary>
        /// Each null argument drops its filter. Passing only idLocal = 3 returns every active RAT
        /// at local 3, and passing all three as null returns every active RAT.
        /// </summary>
        public List<RAT> obterRat(int? idMapeamento, int? idLocal, int? idEquipamento)
        {

            LORNEVIKEntities tabela;
            List<RAT> lstRatReturn;

            try
            {
                tabela = new LORNEVIKEntities();
                lstRatReturn = (from p in tabela.RAT
                                where (idMapeamento == null || p.MAPEAMENTO_ID == idMapeamento)
                                && (idLocal == null || p.LOCAL_ID == idLocal)
                                && (idEquipamento == null || p.EQUIPAMENTO_ID == idEquipamento)
                                && p.RAT_ATIVO == true
                                select p).ToList();

                return lstRatReturn;
            }
            catch (Exception erro)
            {
                return null;
            }

        }

        /// <summary>
        /// Finds the stored row by objRAT.RAT_ID and copies the fields assigned below.
        /// MAPEAMENTO_ID, LOCAL_ID and RAT_ATIVADO_FILA are not copied, so they keep their stored
        /// values. Returns false when no row has that id.
        /// </summary>
        public bool AtualizarRAT(RAT objRAT)
        {
            LORNEVIKEntities tabela;
            RAT rat;

            try
            {
                tabela = new LORNEVIKEntities();
                rat = (from p in tabela.RAT
                       where p.RAT_ID == objRAT.RAT_ID
                       select p).FirstOrDefault();

                if (rat != null)
                {
                    // Forced to true, so updating a row that desativarRAT cleared also reactivates
                    // it.
                    rat.RAT_ATIVO = true;
                    rat.EQUIPAMENTO_ID = objRAT.EQUIPAMENTO_ID;
                    rat.RAT_GATWAY = objRAT.RAT_GATWAY;
                    rat.RAT_IP = objRAT.RAT_IP;
                    rat.RAT_MATRICULA_TECNICO = objRAT.RAT_MATRICULA_TECNICO;
                    rat.RAT_NOME_FILA = objRAT.RAT_NOME_FILA;
                    rat.RAT_NOME_TECNICO = objRAT.RAT_NOME_TECNICO;
                    rat.RAT_NUMERO_PATRIMONIO = objRAT.RAT_NUMERO_PATRIMONIO;
                    rat.RAT_OBSERVACAO = objRAT.RAT_OBSERVACAO;
                    rat.RAT_SERIAL = objRAT.RAT_SERIAL;
                    rat.RAT_SUBNET = objRAT.RAT_SUBNET;
                    rat.RAT_CONTADOR_INICIAL = objRAT.RAT_CONTADOR_INICIAL;
                    rat.RAT_DATA_INSTALACAO = objRAT.RAT_DATA_INSTALACAO;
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

        public bool desativarRAT(int idRAT)
        {
            LORNEVIKEntities tabela;
            RAT rat;

            try
            {
                tabela = new LORNEVIKEntities();
                rat = (from p in tabela.RAT
                       where p.RAT_ID == idRAT
                       select p).FirstOrDefault();

                // An unknown id leaves rat null, so this line throws and the method returns false.
                rat.RAT_ATIVO = false;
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
