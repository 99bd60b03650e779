/*
 * Copies loose parameters onto LOCAL entities and forwards them, or query filters, to a LocalDAO.
 * A new LocalDAO is created for each call, so no state is shared between calls. The DAO alias here
 * points at the WELMERA namespace, which is why calls go through DAO.Local. Updates also write a
 * LOG row through LogBL before the DAO update runs. Inserts, lookups and deactivation pass the
 * DAO's result straight back.
 */
using WELMERA;
using System;
using System.Collections.Generic;
using DAO = WELMERA;

namespace VELDAFEN.Local
{
    public class LocalBL
    {
        public bool inserirLocal(int idAgrupamento, int idCidade, string nome, string bairro, string CNPJ,
                                 string email, string endereco, Nullable<int> numero, string Complemento, bool temEstoque,
                                 string responsavel, string telefone, string codigo, string CEP,
                                 string telefone2, string LocalTipo, string referencia, string codERP, string auxiliar,
                                 Nullable<int> idBilhetador)
        {
            // Instânciando o objeto que foi recebido e já atribuindo CreationDate com a DataAtual

            LOCAL local = new LOCAL();
            // Copies each parameter onto its column. numero and idBilhetador stay nullable, so a
            // location can be inserted without a street number or bilhetador.
            local.AGRUPAMENTO_ID = idAgrupamento;
            local.CIDADE_ID = idCidade;
            // New locations always start active.
            local.LOCAL_ATIVO = true;
            local.LOCAL_BAIRRO = bairro;
            local.LOCAL_CNPJ = CNPJ;
            // The registration time comes from the server's local clock at the moment of the call,
            // not from the caller.
            local.LOCAL_DATA_CADASTRO = System.DateTime.Now;
            local.LOCAL_EMAIL = email;
            local.LOCAL_ENDERECO = endereco;
            local.LOCAL_NUMERO = numero;
            local.LOCAL_CODIGO_ERP = codERP;
            local.LOCAL_COMPLEMENTO = Complemento;
            local.LOCAL_ESTOQUE = temEstoque;
            local.LOCAL_NOME = nome;
            local.LOCAL_RESPONSAVEL = responsavel;
            local.LOCAL_TELEFONE = telefone;
            local.LOCAL_TELEFONE2 = telefone2;
            local.LOCAL_CODIGO = codigo;
            local.LOCAL_CEP = CEP;
            local.LOCAL_TIPO = LocalTipo;
            local.LOCAL_REFERENCIA = referencia;
            local.LOCAL_AUXILIAR = auxiliar;
            local.BILHETADOR_ID = idBilhetador;

            // Chamar DAO, onde rodará o Inserir, mostrando o retorno pra UI
            return new DAO.Local.LocalDAO()
                                .inserirLocal(local);
        }

        /// <summary>
        /// Returns whatever the DAO finds for the id, with no check or default applied here.
        /// </summary>
        public LOCAL obterLocal(int idLocal)
        {
            return new DAO.Local.LocalDAO()
                                .obterLocal(idLocal);
        }

        /// <summary>
        /// Método para Desativar Local
        /// </summary>
        /// <param name="idLocal"></param>
        public bool desativarLocal(int idLocal)
        {
            // Chamar DAO, onde rodará o Desativar, mostrando o retorno pra UI
            return new DAO.Local.LocalDAO()
                                .desativarLocal(idLocal);
        }

        /// <summary>
        /// Every filter is nullable or a string and is passed unchanged, so the DAO decides how
        /// filters combine and how empty ones are treated.
        /// </summary>
        public IList<LOCAL> obterLocais(Nullable<int> idCliente, Nullable<int> idProjeto, Nullable<int> idAgrupamento, Nullable<int> idCidade, Nullable<int> idEstados,
            string nome, string codigo)
        {
            // Chamar DAO, onde rodará a Consulta, mostrando o retorno pra UI
            return new DAO.Local.LocalDAO()
                                .obterLocais(idCliente, idProjeto, idAgrupamento, idCidade, idEstados,
                                    nome, codigo);
        }

        /// <summary>
        /// This overload is keyed by contract id and returns a List rather than the IList of the
        /// filter overload.
        /// </summary>
        public List<LOCAL> obterLocais(int idContrato)
        {
            // Chamar DAO, onde rodará a Consulta, mostrando o retorno pra UI
            return new DAO.Local.LocalDAO()
                                .obterLocais(idContrato);
        }

        public List<LOCAL> obterLocaisUsuario(int idUsuario)
        {
            // Retorna os Locais que o Usuario tem acesso
            return new DAO.Local.LocalDAO()
                                .obterLocaisUsuario(idUsuario);
        }

        /// <summary>
        /// numero is a plain int here, so an update always carries a street number.
        /// </summary>
        public bool AtualizaLocal(int idLocal, int idAgrupamento, int idCidade, string nome, string bairro, string CNPJ,
                                string email, string endereco, int numero, string complemento, bool temEstoque,
                                string responsavel, string telefone, string codigo, string CEP,
                                string telefone2, string TipoLocal, string referencia, string codERP, string auxiliar, int idUsuario)
        {
            // Instânciando o objeto com os dados recebidos
            LOCAL _local = new LOCAL();

            // LOCAL_ID identifies the row to update, and the other assignments mirror
            // inserirLocal's field mapping.
            _local.LOCAL_ID = idLocal;
            _local.AGRUPAMENTO_ID = idAgrupamento;
            _local.CIDADE_ID = idCidade;
            _local.LOCAL_BAIRRO = bairro;
            _local.LOCAL_CEP = CEP;
            _local.LOCAL_CNPJ = CNPJ;
            _local.LOCAL_CODIGO = codigo;
            _local.LOCAL_EMAIL = email;
            _local.LOCAL_ENDERECO = endereco;
            _local.LOCAL_NUMERO = numero;
            _local.LOCAL_CODIGO_ERP = codERP;
            _local.LOCAL_COMPLEMENTO = complemento;
            _local.LOCAL_ESTOQUE = temEstoque;
            _local.LOCAL_NOME = nome;
            _local.LOCAL_RESPONSAVEL = responsavel;
            _local.LOCAL_TELEFONE = telefone;
            _local.LOCAL_TELEFONE2 = telefone2;
            _local.LOCAL_TIPO = TipoLocal;
            _local.LOCAL_REFERENCIA = referencia;
            _local.LOCAL_AUXILIAR = auxiliar;

            // Inserir Log
            var _log = new LOG();

            _log.LOG_DATA = System.DateTime.Now;
            _log.LOG_DESCRICAO = "Local";
            // Builds a readable summary of the new values by string concatenation, and null
            // strings become empty text. With idLocal 5 and idAgrupamento 2, the text starts
            // "LOCAL_ID =5 AGRUPAMENTO_ID = 2". Only the fields listed here appear in the summary.
            _log.LOG_QUERY = "LOCAL_ID =" + idLocal + " AGRUPAMENTO_ID = " + idAgrupamento +
                " CIDADE_ID = " + idCidade + " LOCAL_BAIRRO = " + bairro + " LOCAL_CEP = " + CEP + " LOCAL_CNPJ = " + CNPJ +
                " LOCAL_CODIGO = " + codigo + " LOCAL_EMAIL = " + email + " LOCAL_ENDERECO = " + endereco +
                "LOCAL_NUMERO = " + numero + " LOCAL_CODIGO_ERP = " + codERP +
                " LOCAL_COMPLEMENTO = " + complemento + " LOCAL_NOME = " + nome + " LOCAL_RESPONSAVEL = " + responsavel +
                " LOCAL_TELEFONE = " + telefone + " LOCAL_TELEFONE2 = " + telefone2 +
                " LOCAL_TIPO = " + TipoLocal + " LOCAL_REFERENCIA = " + referencia;
            // Tags the log as an edit made by the given user, and LOG_ROW_ID points it at the
            // updated row.
            _log.TIPO_LOG_ID = (int)TipoAlteracao.Editar;
            _log.USUARIO_ID = idUsuario;
            // The log is written before the update is attempted, so an exception while logging
            // prevents the update from running.
            _log.LOG_ROW_ID = idLocal;

            // Inserir Log
            new VELDAFEN.Seguranca.LogBL().inserirLog(_log);

            // Chamar DAO, onde rodará o Atualizar, mostrando o retorno pra UI
            return new DAO.Local.LocalDAO().atualizarLocal(_local);
        }

        /// <summary>
        /// Metodo para obter Locais sem bilhetagem dentro de x dias
        /// </summary>
        /// <param name="qtdeDias"></param>
        /// <param name="idProjeto"></param>
        /// <returns></returns>
        public List<LOCAL> ObterLocaisSemBilhetagem(int qtdeDias, int idProjeto, DateTime dtDesde)
        {
            // All three values pass straight to the DAO, which decides how the day count and the
            // start date bound the search.
            return new DAO.Local.LocalDAO().ObterLocaisSemBilhetagem(qtdeDias, idProjeto, dtDesde);
        }

        /// <summary>
        /// Looks a location up by its ERP code rather than by its id, passing codERP unchanged.
        /// </summary>
        public LOCAL obterLocalERP(string codERP)
        {
            // Retorna o Local
            return new DAO.Local.LocalDAO()
                                .obterLocalERP(codERP);
        }
    }
}
