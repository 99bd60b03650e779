using BraraDor;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace WELMERA.Equipamento
{
    /// <summary>
    /// Each method opens its own LORNEVIKEntities context and never disposes it; entities returned are
    /// therefore detached from any later context and lazy loads on them depend on that context
    /// staying reachable.
    /// </summary>
    public class EquipamentoDAO
    {
        /// <summary>
        /// Método responsável por inserir um novo equipamento no banco de dados.
        /// </summary>
        /// <param name="objEquipamento">Equipamento que irá ser inserido no banco de dados</param>
        /// <returns>Retorna o ID do equipamento caso seja inserido com sucesso 
        /// ou 0 caso algum erro tenha ocorrido</returns>
        public int inserirEquipamento(EQUIPAMENTO objEquipamento)
        {
            // Any failure, including validation or constraint errors from SaveChanges, is
            // swallowed and reported as 0, so callers cannot tell a failed insert from a real ID
            // of 0.
            try
            {
                LORNEVIKEntities dbLornevik = new LORNEVIKEntities();
                dbLornevik.EQUIPAMENTO.Add(objEquipamento);
                dbLornevik.SaveChanges();
                // After SaveChanges Entity Framework writes the generated key back into the
                // entity, so the ID is read from the same object that was added.
                return objEquipamento.EQUIPAMENTO_ID;
            }
            catch (Exception) { return 0; }
        }

        /// <summary>
        /// Método responsável por obter um equipamento no banco de dados.
        /// </summary>
        /// <param name="idEquipamento">ID do Equipamento que será obtido</param>
        /// <returns>Retorna um objeto do tipor Equipamento caso seja encontrado 
        /// ou null caso algum erro tenha ocorrido</returns>
        public EQUIPAMENTO obterEquipamento(int idEquipamento)
        {
            try
            {
                LORNEVIKEntities dbLornevik = new LORNEVIKEntities();
                // Returns null both when no row matches and when the query throws, so a null
                // result does not distinguish "not found" from an error.
                return dbLornevik.EQUIPAMENTO.Where(p => p.EQUIPAMENTO_ID == idEquipamento).FirstOrDefault();
            }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// Método responsável por obter a lista de Equipamentos Ativos
        /// </summary>
        /// <param name="idFabricante">ID do fabricante da qual está sendo buscando.</param>
        /// <param name="Nome">String para busca na descrição do Equipamento</param>
        /// <returns>Retorna uma lista com os equipamentos encontrados caso algum equipamento seja localizado 
        /// ou null caso algum erro tenha ocorrido</returns>
        public List<EQUIPAMENTO> ObterListaEquipamentoAtivos(int? idFabricante, string Nome)
        {
            try
            {
                LORNEVIKEntities dbLornevik = new LORNEVIKEntities();
                // Contains is translated to a LIKE search; an empty Nome matches every
                // description, while a null Nome makes the comparison fail for all rows.
                return dbLornevik.EQUIPAMENTO.Where(p => p.EQUIPAMENTO_ATIVO == true &&
                                               ( idFabricante == null || p.FABRICANTE_ID == idFabricante) &&
                                               p.EQUIPAMENTO_DESCRICAO.Contains(Nome)).ToList();
            }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// Método responsável por obter a lista de Equipamentos Ativos
        /// </summary>
        /// <param name="idProjeto">ID do projeto do qual o equipamento está vinculado</param>
        /// <returns>Retorna uma lista com os equipamentos encontrados caso algum equipamento seja localizado 
        /// ou null caso algum erro tenha ocorrido</returns>
        public List<EQUIPAMENTO> ObterListaEquipamentoAtivos(int? idProjeto)
        {
            try
            {
                LORNEVIKEntities dbLornevik = new LORNEVIKEntities();
                // The join yields one row per TIPO_EQUIPAMENTO link, so equipment tied to several
                // contracts would repeat without Distinct; equipment with no link at all is never
                // returned, even when idProjeto is null.
                return (from p in dbLornevik.EQUIPAMENTO
                        join te in dbLornevik.TIPO_EQUIPAMENTO on p.EQUIPAMENTO_ID equals te.EQUIPAMENTO_ID
                        where p.EQUIPAMENTO_ATIVO == true &&
                               (idProjeto == null || te.CONTRATO.PROJETO_ID == idProjeto)
                        select p).Distinct().ToList().OrderBy(p => p.EQUIPAMENTO_DESCRICAO).ToList();
            }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// Método responsável por obter a lista de Equipamentos Ativos através do contrato
        /// </summary>
        /// <param name="idContrato">ID do contrato da qual está sendo buscando.</param>
        /// <returns>Retorna uma lista com os equipamentos encontrados caso algum equipamento seja localizado 
        /// ou null caso algum erro tenha ocorrido</returns>
        public List<EQUIPAMENTO> ObterListaEquipamentoContrato(int idContrato)
        {
            try
            {
                LORNEVIKEntities dbLornevik = new LORNEVIKEntities();
                // Ordering is done in memory after ToList, following Distinct; a contract with
                // several type rows for the same equipment still yields it once.
                return (from p in dbLornevik.EQUIPAMENTO
                        join te in dbLornevik.TIPO_EQUIPAMENTO on p.EQUIPAMENTO_ID equals te.EQUIPAMENTO_ID
                        where p.EQUIPAMENTO_ATIVO == true &&
                               te.CONTRATO_ID == idContrato
                        select p).Distinct().ToList().OrderBy(p => p.EQUIPAMENTO_DESCRICAO).ToList();
            }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// Método responsável por obter a lista de equipamentos presente no relacionamento entre o consumivel e o equipamento.
        /// </summary>
        /// <param name="idConsumivel">ID do consumivel pelo qual está sendo buscado</param>
        /// <returns>Retorna uma lista com os equipamentos localizado caso algum erro não ocorra 
        /// ou null caso algum erro tenha ocorrido</returns>
        public List<EQUIPAMENTO> ObterListaEquipamentoConsumiveis(int idConsumivel)
        {

            try
            {
                LORNEVIKEntities dbLornevik = new LORNEVIKEntities();
                // Unlike the contract and project lists, this result is left in database order.
                return (from p in dbLornevik.EQUIPAMENTO
                        join e in dbLornevik.CONSUMIVEL_EQUIPAMENTO on p.EQUIPAMENTO_ID equals e.EQUIPAMENTO_ID
                        where p.EQUIPAMENTO_ATIVO == true && e.CONSUMIVEL_ID == idConsumivel
                        select p).Distinct().ToList();
            }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// Método responsável por excluir a relação entre o consumivel e o equipamento.
        /// </summary>
        /// <param name="idConsumivel">ID do consumivel pelo qual está sendo buscado.</param>
        /// <param name="idequipamento">ID do quipamento pelo qual está sendo buscado.</param>
        /// <returns>Retorna um boleano com falso caso algum erro ocorra ou true caso não</returns>
        public bool ExcluirEquipamentoConsumiveis(int idConsumivel, int idequipamento)
        {
            try
            {
                LORNEVIKEntities dbLornevik = new LORNEVIKEntities();
                // Removes at most one link; if duplicate pairs exist, only the first match is
                // deleted.
                CONSUMIVEL_EQUIPAMENTO objCon = dbLornevik.CONSUMIVEL_EQUIPAMENTO.Where(p => p.EQUIPAMENTO_ID == idequipamento && p.CONSUMIVEL_ID == idConsumivel).FirstOrDefault();
                if (objCon != null)
                    dbLornevik.CONSUMIVEL_EQUIPAMENTO.Remove(objCon);
                // SaveChanges runs even when nothing was found, so a missing link still returns
                // true.
                dbLornevik.SaveChanges();
                return true;
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Método responsável por desativar o equipamento no banco de dados.
        /// </summary>
        /// <param name="idEquipamento">ID do Equipamento que será desativado</param>
        /// <returns>Retorna um boolean como false caso não seja possível 
        /// ou true caso o equipamento tenha sido inativado com sucesso</returns>
        public bool desativarEquipamento(int idEquipamento)
        {
            try
            {
                LORNEVIKEntities dbLornevik = new LORNEVIKEntities();
                EQUIPAMENTO objEqui = dbLornevik.EQUIPAMENTO.Where(p => p.EQUIPAMENTO_ID == idEquipamento).FirstOrDefault();
                // An unknown ID leaves objEqui null; the resulting exception is caught and
                // reported as false.
                objEqui.EQUIPAMENTO_ATIVO = false;
                dbLornevik.SaveChanges();
                return true;
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Método responsável por atualizar os dados do equipamento.
        /// </summary>
        /// <param name="objEqui">Equipamento que terá os dados atualizados</param>
        /// <returns>Retorna um boolean como false caso não seja possível 
        /// ou true caso o equipamento tenha sido atualizado com sucesso</returns>
        public bool atualizarEquipamento(EQUIPAMENTO objEqui)
        {
            try
            {
                LORNEVIKEntities dbLornevik = new LORNEVIKEntities();
                // Only the fields copied below are written; EQUIPAMENTO_ATIVO and any other column
                // on objEqui are ignored, so this method cannot reactivate equipment.
                EQUIPAMENTO objEqup = dbLornevik.EQUIPAMENTO.Where(p => p.EQUIPAMENTO_ID == objEqui.EQUIPAMENTO_ID).FirstOrDefault();
                objEqup.EQUIPAMENTO_DESCRICAO = objEqui.EQUIPAMENTO_DESCRICAO;
                objEqup.EQUIPAMENTO_CAMINHO_IMG = objEqui.EQUIPAMENTO_CAMINHO_IMG;
                objEqup.FABRICANTE_ID = objEqui.FABRICANTE_ID;
                objEqup.EQUIPAMENTO_DUPLEX = objEqui.EQUIPAMENTO_DUPLEX;
                objEqup.EQUIPAMENTO_MULTIFUNCIONAL = objEqui.EQUIPAMENTO_MULTIFUNCIONAL;
                objEqup.EQUIPAMENTO_COLORIDO = objEqui.EQUIPAMENTO_COLORIDO;
                objEqup.EQUIPAMENTO_A3 = objEqui.EQUIPAMENTO_A3;
                dbLornevik.SaveChanges();
                return true;
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Método responsável por inserir um novo Consumivel subordinado ao equipamento.
        /// </summary>
        /// <param name="objEquipamento">Consumivel subordinado que irá ser inserido</param>
        /// <returns>Retorna um boleano com o valor false caso ocorra algum erro 
        /// ou true caso não ocorra</returns>
        public bool inserirConsumivelEquipamento(CONSUMIVEL_EQUIPAMENTO objEquipamento)
        {
            try
            {
                LORNEVIKEntities dbLornevik = new LORNEVIKEntities();
                dbLornevik.CONSUMIVEL_EQUIPAMENTO.Add(objEquipamento);
                dbLornevik.SaveChanges();
                return true;
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Método responsável por obter a relação entre o Equipamento e a Consumivel.
        /// </summary>
        /// <param name="idEquipamento">ID do equipamento pelo qual está sendo buscado</param>
        /// <returns>Retorna uma lista com os vinculos caso algum algum vinculo seja encontrado 
        /// ou null caso algum erro tenha ocorrido</returns>
        public List<CONSUMIVEL_EQUIPAMENTO> ObterListaConsumivelEquipamento(int idEquipamento)
        {
            try
            {
                LORNEVIKEntities dbLornevik = new LORNEVIKEntities();
                // Distinct compares whole link rows, so it removes only fully identical entries.
                return dbLornevik.CONSUMIVEL_EQUIPAMENTO.Where(e => e.EQUIPAMENTO_ID == idEquipamento).Distinct().ToList();
            }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// Adds a link between equipment, print type and paper size; returns false on any error,
        /// including a duplicate key.
        /// </summary>
        public bool inserirEquipamentoTipoImpressao(EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL obj) {
            try {
                LORNEVIKEntities dbLornevik = new LORNEVIKEntities();
                dbLornevik.EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL.Add(obj);
                dbLornevik.SaveChanges();
                return true;
            }
            catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Active equipment of the contracts the user is linked to (USUARIO_PROJETO).
        /// </summary>
        public List<EQUIPAMENTO> ObterListaEquipamentoContratoUsuario(int idUsuario)
        {
            try
            {
                LORNEVIKEntities dbLornevik = new LORNEVIKEntities();
                return (from p in dbLornevik.EQUIPAMENTO
                        join te in dbLornevik.TIPO_EQUIPAMENTO on p.EQUIPAMENTO_ID equals te.EQUIPAMENTO_ID
                        join up in dbLornevik.USUARIO_PROJETO on te.CONTRATO_ID equals up.CONTRATO_ID
                        where p.EQUIPAMENTO_ATIVO == true &&
                               up.USUARIO_ID == idUsuario
                        select p).Distinct().ToList().OrderBy(p => p.EQUIPAMENTO_DESCRICAO).ToList();
            }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// The print type and paper size pairs of the equipment, each with the active price per
        /// thousand and volume of the contract's equipment type (0 and null when it has none).
        /// </summary>
        public IList ObterListaEquipamentoTipoDescricao(int idEquipamento, int? idContrato, int idTipoEquipamento)
        {
            try
            {
                LORNEVIKEntities dbLornevik = new LORNEVIKEntities();
                var linhas = (from e in dbLornevik.EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL
                              join eq in dbLornevik.EQUIPAMENTO on e.EQUIPAMENTO_ID equals eq.EQUIPAMENTO_ID
                              join ti in dbLornevik.TIPO_IMPRESSAO on e.TIPO_IMPRESSAO_ID equals ti.TIPO_IMPRESSAO_ID
                              join tp in dbLornevik.TAMANHO_PAPEL on e.TAMANHO_PAPEL_ID equals tp.TAMANHO_PAPEL_ID
                              where e.EQUIPAMENTO_ID == idEquipamento
                              let valores = dbLornevik.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.Where(v => v.TIPO_EQUIPAMENTO_ID == idTipoEquipamento
                                                  && (idContrato == null || v.TIPO_EQUIPAMENTO.CONTRATO_ID == idContrato)
                                                  && v.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ATIVO == true
                                                  && v.TIPO_IMPRESSAO_ID == e.TIPO_IMPRESSAO_ID
                                                  && v.TAMANHO_PAPEL_ID == e.TAMANHO_PAPEL_ID)
                              select new
                              {
                                  eq.EQUIPAMENTO_DESCRICAO,
                                  e.EQUIPAMENTO_ID,
                                  ti.TIPO_IMPRESSAO_DESCRICAO,
                                  e.TIPO_IMPRESSAO_ID,
                                  tp.TAMANHO_PAPEL_DESCRICAO,
                                  e.TAMANHO_PAPEL_ID,
                                  Valor = valores.Max(v => (decimal?)v.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_VALOR_MILHEIRO),
                                  Volume = valores.Max(v => v.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_VOLUME)
                              }).ToList();

                return linhas.OrderBy(l => l.TIPO_IMPRESSAO_ID).ThenBy(l => l.TAMANHO_PAPEL_ID)
                    .Select(l => new EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL_DESCRICAO(l.EQUIPAMENTO_DESCRICAO, l.EQUIPAMENTO_ID,
                        l.TIPO_IMPRESSAO_DESCRICAO, l.TIPO_IMPRESSAO_ID, l.TAMANHO_PAPEL_DESCRICAO, l.TAMANHO_PAPEL_ID, l.Valor ?? 0, l.Volume))
                    .ToList();
            }
            catch (Exception) { return null; }
        }
    }
}
