/*
 * Manages LOCAL rows through a LORNEVIKEntities context created in each method. Listing queries
 * return only sites with LOCAL_ATIVO true and reach related data through navigation properties or
 * joins: grouping, project and client for filters, FILA queues for contracts and missing meter
 * readings, and USUARIO_PROJETO for a user's sites. Updates and deactivation reload the site by
 * LOCAL_ID and rely on change tracking to save the new values. Every method catches any exception
 * and returns false or null instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Entity;
using System.Linq.Expressions;
using BraraDor;

namespace WELMERA.Local
{
    public class LocalDAO
    {
        public bool inserirLocal(LOCAL objLocal)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();

                DB.LOCAL.Add(objLocal);
                DB.SaveChanges();

                return true;
            }
            catch
            {
                return false;
            }
        }

        public LOCAL obterLocal(int idLocal)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();

                // Returns the site even when it is deactivated.
                LOCAL objLocal = (from p in DB.LOCAL
                                  where p.LOCAL_ID == idLocal
                                  select p).FirstOrDefault();
                return objLocal;
            }
            catch
            {
                return null;
            }
        }
        public bool atualizarLocal(LOCAL objLocal)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();

                LOCAL local = (from p in DB.LOCAL
                               where p.LOCAL_ID == objLocal.LOCAL_ID
                               select p).FirstOrDefault();

                // The stored row takes these fields from the argument; LOCAL_ID and LOCAL_ATIVO
                // are not copied, so an update never reactivates or deactivates a site. If no row
                // has the ID, local is null, the first assignment throws and false is returned.
                local.AGRUPAMENTO_ID = objLocal.AGRUPAMENTO_ID;
                local.CIDADE_ID = objLocal.CIDADE_ID;
                local.LOCAL_BAIRRO = objLocal.LOCAL_BAIRRO;
                local.LOCAL_CEP = objLocal.LOCAL_CEP;
                local.LOCAL_CNPJ = objLocal.LOCAL_CNPJ;
                local.LOCAL_CODIGO = objLocal.LOCAL_CODIGO;
                local.LOCAL_EMAIL = objLocal.LOCAL_EMAIL;
                local.LOCAL_CODIGO_ERP = objLocal.LOCAL_CODIGO_ERP;
                local.LOCAL_ENDERECO = objLocal.LOCAL_ENDERECO;
                local.LOCAL_NUMERO = objLocal.LOCAL_NUMERO;
                local.LOCAL_COMPLEMENTO = objLocal.LOCAL_COMPLEMENTO;
                local.LOCAL_ESTOQUE = objLocal.LOCAL_ESTOQUE;
                local.LOCAL_TIPO = objLocal.LOCAL_TIPO;
                local.LOCAL_NOME = objLocal.LOCAL_NOME;
                local.LOCAL_RESPONSAVEL = objLocal.LOCAL_RESPONSAVEL;
                local.LOCAL_TELEFONE = objLocal.LOCAL_TELEFONE;
                local.LOCAL_TELEFONE2 = objLocal.LOCAL_TELEFONE2;
                local.LOCAL_REFERENCIA = objLocal.LOCAL_REFERENCIA;
                local.LOCAL_AUXILIAR = objLocal.LOCAL_AUXILIAR;
                DB.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public IList<LOCAL> obterLocais(int? idCliente, int? idProjeto, int? idAgrupamento, int? idCidade, int? idEstados, string nome, string codigo)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();

                // Each null ID filter is skipped; the client and project filters go through the
                // site's AGRUPAMENTO and its PROJETO, and the state filter through CIDADE. nome
                // and codigo are substring matches against LOCAL_NOME and LOCAL_CODIGO, and
                // results are sorted by LOCAL_NOME.
                List<LOCAL> locais = (from p in DB.LOCAL
                                      where
                                           (idCidade == null || p.CIDADE_ID == idCidade)
                                        && (idEstados == null || p.CIDADE.ESTADO_ID == idEstados)
                                        && (idAgrupamento == null || p.AGRUPAMENTO_ID == idAgrupamento)
                                        && (idProjeto == null || p.AGRUPAMENTO.PROJETO_ID == idProjeto)
                                        && (idCliente == null || p.AGRUPAMENTO.PROJETO.CLIENTE_ID == idCliente)
                                        && p.LOCAL_CODIGO.Contains(codigo)
                                        && p.LOCAL_NOME.Contains(nome)
                                        && p.LOCAL_ATIVO == true
                                      orderby p.LOCAL_NOME
                                      select p).ToList();
                return locais;
            }
            catch
            {
                return null;
            }
        }
        public List<LOCAL> obterLocais(int idContrato)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();

                // A site is tied to a contract through its queues' TIPO_EQUIPAMENTO.CONTRATO_ID;
                // the join yields one row per matching queue, so Distinct lists each site once
                // before sorting by name.
                List<LOCAL> locais = (from p in DB.LOCAL
                                      join f in DB.FILA
                                      on p.LOCAL_ID equals f.LOCAL_ID
                                      where f.TIPO_EQUIPAMENTO.CONTRATO_ID == idContrato
                                       && p.LOCAL_ATIVO == true
                                      select p).Distinct().OrderBy(p => p.LOCAL_NOME).ToList();
                return locais;
            }
            catch
            {
                return null;
            }
        }

        public bool desativarLocal(int idLocal)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();

                LOCAL objLocal = (from p in DB.LOCAL
                                  where p.LOCAL_ID == idLocal
                                  select p).FirstOrDefault();
                // The row stays in the table, so obterLocal still finds it, but the listing
                // queries that require LOCAL_ATIVO drop it. A missing ID throws on null here and
                // returns false.
                objLocal.LOCAL_ATIVO = false;
                DB.SaveChanges();

                return true;
            }
            catch
            {
                return false;
            }

        }

        public List<LOCAL> ObterLocaisSemBilhetagem(int qtdeDias, int idProjeto, DateTime dtDesde)
        {
            try
            {

                LORNEVIKEntities DB = new LORNEVIKEntities();

                // The inner query collects the project's printers, active and on active queues,
                // that have a CONTADOR_FISICO reading dated strictly after dtDesde. The outer
                // query keeps sites with an active queue whose active printer is not in that set,
                // so a site appears when at least one of its printers lacks such a reading, even
                // if others have one; a reading exactly at dtDesde does not count. Distinct
                // removes repeats from sites with several such queues, and the list is not sorted.
                List<LOCAL> locais = (from p in DB.FILA
                                      join l in DB.LOCAL
                                       on p.LOCAL_ID equals l.LOCAL_ID
                                      where
                                        l.AGRUPAMENTO.PROJETO_ID == idProjeto && p.FILA_ATIVO == true && p.IMPRESSORA.IMPRESSORA_ATIVA == true &&
                                        !(from c in DB.CONTADOR_FISICO
                                                         where c.IMPRESSORA.FILA.LOCAL.AGRUPAMENTO.PROJETO_ID == idProjeto
                                                         && c.IMPRESSORA.FILA.FILA_ATIVO == true && c.IMPRESSORA.IMPRESSORA_ATIVA == true
                                                         && c.CONTADOR_FISICO_DATA > dtDesde
                                         select c.IMPRESSORA_ID).Distinct().Contains(p.IMPRESSORA_ID)
                                      select l).Distinct().ToList();

                return locais;
            }
            catch
            {
                return null;
            }
        }

        public LOCAL obterLocalERP(string CodERP)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();

                // Both the stored code and the argument are trimmed, so surrounding spaces do not
                // prevent a match; deactivated sites can also be returned.
                return (from p in DB.LOCAL
                        where p.LOCAL_CODIGO_ERP.Trim() == CodERP.Trim()
                        select p).FirstOrDefault();
            }
            catch
            {
                return null;
            }

        }

        /// <summary>
        /// Active sites of the projects the user is linked to in USUARIO_PROJETO; a link with a
        /// grouping limits that project to the grouping's sites.
        /// </summary>
        public List<LOCAL> obterLocaisUsuario(int idUsuario)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();

                // Each site is paired with each of the user's links to the site's project; e.g.
                // one link with null AGRUPAMENTO_ID plus another naming the site's grouping would
                // return the site twice, which Distinct collapses.
                List<LOCAL> locais = (from p in DB.LOCAL
                                      join up in DB.USUARIO_PROJETO
                                      on p.AGRUPAMENTO.PROJETO_ID equals up.PROJETO_ID
                                      where up.USUARIO_ID == idUsuario
                                       && (up.AGRUPAMENTO_ID == null || up.AGRUPAMENTO_ID == p.AGRUPAMENTO_ID)
                                       && p.LOCAL_ATIVO == true
                                      select p).Distinct().OrderBy(p => p.LOCAL_NOME).ToList();
                return locais;
            }
            catch
            {
                return null;
            }
        }
    }

}
