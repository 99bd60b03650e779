using BraraDor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELMERA.Contrato
{
    /// <summary>
    /// Classe responsável por manter todas as operações no banco de dados para CONTRATO e seus relacionamentos.
    /// </summary>
    public class ContratoDAO
    {
        /// <summary>
        /// Método responsável por inserir um novo contrato no banco de dados.
        /// </summary>
        /// <param name="objContrato">Contrato que irá ser inserido no banco de dados</param>
        /// <returns>Retorna o ID do contrato caso seja inserido com sucesso 
        /// ou 0 caso algum erro tenha ocorrido</returns>
        public int inserirContrato(CONTRATO objContrato)
        {
            // Returns 0 on any failure, so 0 means "not inserted" to callers.
            try
            {
                LORNEVIKEntities dbLornevik = new LORNEVIKEntities();
                dbLornevik.CONTRATO.Add(objContrato);
                dbLornevik.SaveChanges();
                return objContrato.CONTRATO_ID;
            }
            catch (Exception) { return 0; }
        }

        /// <summary>
        /// Método responsável por obter um Contrato no banco de dados.
        /// </summary>
        /// <param name="idcontrato">ID do Contrato que será obtido</param>
        /// <returns>Retorna um objeto do tipor Contrato caso seja encontrado 
        /// ou null caso algum erro tenha ocorrido</returns>
        public CONTRATO obterContrato(int idcontrato)
        {
            try
            {
                LORNEVIKEntities dbLornevik = new LORNEVIKEntities();
                return dbLornevik.CONTRATO.Where(c => c.CONTRATO_ID == idcontrato).FirstOrDefault();
            }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// Método responsável por obter uma lista de Contratos que não foram desativados do banco de dados.
        /// </summary>
        /// <param name="idProjeto">ID do projeto do qual o contrato está sendo buscado. Caso o valor seja null 
        /// irá ser buscado em todos os projetos</param>
        /// <param name="idUsuario">ID do usuario pelo qual está sendo realizado a busca. Caso o valor seja nulll, 
        /// será buscado em todos os usuarios</param>
        /// <returns>Retorna uma lista com os contratos encontrados ou null caso algum erro tenha ocorrido</returns>
        public List<CONTRATO> obterContratos(int? idProjeto, int? idUsuario)
        {
            try
            {
                LORNEVIKEntities dbLornevik = new LORNEVIKEntities();
                // The inner join on USUARIO_PROJETO drops contracts with no user link, even when
                // idUsuario is null; Distinct collapses the repeats from contracts linked to
                // several users.
                return (from c in dbLornevik.CONTRATO
                        join up in dbLornevik.USUARIO_PROJETO on c.CONTRATO_ID equals up.CONTRATO_ID
                        where (idProjeto == null || c.PROJETO_ID == idProjeto) &&
                        (idUsuario == null || up.USUARIO_ID == idUsuario) &&
                        c.CONTRATO_ATIVO == true
                        select c).Distinct().ToList();
            }
            catch (Exception) { return null; }
        }


        /// <summary>
        /// Método responsável por obter uma lista de Contratos que não foram desativados do banco de dados.
        /// </summary>
        /// <param name="idProjeto">ID do projeto do qual o contrato está sendo buscado. Caso o valor seja null 
        /// irá ser buscado em todos os projetos</param>
        /// <param name="todos">Recebe um valor boleano onde os contratos ativos e desativados serão retornados</param>
        /// <returns>Retorna uma lista com os contratos encontrados ou null caso algum erro tenha ocorrido</returns>
        public List<CONTRATO> obterContratos(int? idProjeto, bool todos)
        {
            try
            {
                LORNEVIKEntities dbLornevik = new LORNEVIKEntities();
                return (from c in dbLornevik.CONTRATO
                        where (idProjeto == null || c.PROJETO_ID == idProjeto) &&
                        (c.CONTRATO_ATIVO == true || todos)
                        select c).Distinct().ToList();
            }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// Método responsável por desativar o Contrato no banco de dados.
        /// </summary>
        /// <param name="idContrato">ID do Contrato que será desativado</param>
        /// <returns>Retorna um boolean como false caso não seja possível 
        /// ou true caso o contrato tenha sido inativado com sucesso</returns>
        public bool desativarContrato(int idContrato)
        {
            try
            {
                LORNEVIKEntities dbLornevik = new LORNEVIKEntities();
                // An unknown ID makes obj null; the exception from setting CONTRATO_ATIVO is
                // caught and the method returns false.
                CONTRATO obj = dbLornevik.CONTRATO.Where(c => c.CONTRATO_ID == idContrato).FirstOrDefault();
                obj.CONTRATO_ATIVO = false;
                dbLornevik.SaveChanges();
                return true;
            }
            catch (Exception) { return false; }
        }   

        /// <summary>
        /// Método responsável por atualizar os dados do contrato no banco de dados.
        /// </summary>
        /// <param name="objCon">Todos os campos do contrato serão considerados para realizar a atualização</param>
        /// <returns>Retornar um boolean como false caso não foi possível atualizar o contrato ou true caso tenha sido 
        /// realizado a atualização do contrato com sucesso</returns>
        public bool AtualizarContrato(CONTRATO objCon)
        {
            try
            {
                LORNEVIKEntities dbLornevik = new LORNEVIKEntities();
                // Only the fields assigned below are updated; CONTRATO_ATIVO is left unchanged, so
                // this does not reactivate a contract.
                CONTRATO obj = dbLornevik.CONTRATO.Where(c => c.CONTRATO_ID == objCon.CONTRATO_ID).FirstOrDefault();
                obj.CONTRATO_INICIO = objCon.CONTRATO_INICIO;
                obj.CONTRATO_NUMERO = objCon.CONTRATO_NUMERO;
                obj.CONTRATO_CODIGO_ERP = objCon.CONTRATO_CODIGO_ERP;
                obj.CONTRATO_OBSERVACAO = objCon.CONTRATO_OBSERVACAO;
                obj.CONTRATO_FIM = objCon.CONTRATO_FIM;
                obj.PROJETO_ID = objCon.PROJETO_ID;
                obj.CONTRATO_DIAS_APROVACAO_AUT = objCon.CONTRATO_DIAS_APROVACAO_AUT;
                dbLornevik.SaveChanges();
                return true;
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Método responsável por obter uma lista de clientes de um usuario.
        /// </summary>
        /// <param name="idUsuario">ID do Usuario pelo qual está sendo buscando os clientes</param>
        /// <returns>Retorna uma lista com os clientes encontrados caso algum cliente seja localizado 
        /// ou null caso algum erro tenha ocorrido</returns>
        public List<CONTRATO> ObterListaCliente(int idUsuario)
        {
            try
            {
                LORNEVIKEntities dbLornevik = new LORNEVIKEntities();
                // Despite the name, this returns active contracts linked to the user through
                // USUARIO_PROJETO, one entry per contract.
                return (from c in dbLornevik.CONTRATO
                        join pu in dbLornevik.USUARIO_PROJETO on c.CONTRATO_ID equals pu.CONTRATO_ID
                        where pu.USUARIO_ID == idUsuario && c.CONTRATO_ATIVO == true
                        select c).Distinct().ToList();
            }
            catch (Exception) { return null; }
        }
    }
}
