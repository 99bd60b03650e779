using System;
using System.Collections.Generic;
using WELMERA;
using WELMERA.Cliente;

namespace VELDAFEN.Cliente
{
    /// <summary>
    /// Holds no state; every method creates a fresh ClienteDAO, so nothing from the data layer is
    /// shared between calls.
    /// </summary>
    public class ClienteBL
    {
        /// <summary>
        /// Método que executa a inserção do cliente na base de dados atraves da entidade cliente
        /// </summary>
        public int inserirCliente(string nome, string CNPJ, string endereco, int numero, string complemento, string RazaoSocial,
                            string InscricaoEstadual, string bairro, string CEP, string telefone,
                            string site, int cidadeid, int idUsuario)
        {
            CLIENTE cliente = new CLIENTE();
            // New clients always start active; deactivation goes through desativarCliente.
            cliente.CLIENTE_ATIVO = true;
            cliente.CIDADE_ID = cidadeid;
            cliente.CLIENTE_BAIRRO = bairro;
            cliente.CLIENTE_CEP = CEP;
            cliente.CLIENTE_CNPJ = CNPJ;
            // Local server time, not UTC.
            cliente.CLIENTE_DATA_CADASTRO = DateTime.Now;
            cliente.CLIENTE_ENDERECO = endereco;
            cliente.CLIENTE_NUMERO = numero;
            cliente.CLIENTE_COMPLEMENTO = complemento;
            cliente.CLIENTE_NOME = nome;   
            cliente.CLIENTE_TELEFONE = telefone;
            cliente.CLIENTE_WEB_SITE = site;
            cliente.CLIENTE_INSCRICAO_ESTADUAL = InscricaoEstadual;
            cliente.CLIENTE_RAZAO_SOCIAL = RazaoSocial;



            // idUsuario is passed to the data layer alongside the entity, not stored on it.
            return new ClienteDAO().inserirCliente(cliente, idUsuario);
        }

        public CLIENTE obterCliente(int idCliente)
        {
            return new ClienteDAO().obterCliente(idCliente);
        }

        /// <summary>
        /// Método que obtem uma lista de clientes através do nome ou razão social informada
        /// </summary>
        public List<CLIENTE> obterClientes(string nome, string razao)
        {
            return new ClienteDAO().obterClientes(nome, razao);
        }

        /// <summary>
        /// Método que obtem uma lista de clientes relacionado ao id do usuario informado
        /// </summary>
        public List<CLIENTE> obterClientes(int idUsuario)
        {
            return new ClienteDAO().obterClientes(idUsuario);
        }

        /// <summary>
        /// Método que obtem uma lista de clientes flegados com ativados
        /// </summary>
        public List<CLIENTE> obterClientesCombo()
        {
            return new ClienteDAO().obterClientesCombo();
        }

        /// <summary>
        /// Método que obtem uma lista de clientes flegados com ativados de acordo com o id do usuário
        /// </summary>
        public List<CLIENTE> obterClientesCombo(int idUsuario)
        {
            return new ClienteDAO().obterClientesCombo(idUsuario);
        }

        /// <summary>
        /// Método que executa a remoção de um cliente pelo id com sistema DELETE FALSE
        /// </summary>
        public bool desativarCliente(int idCliente, int idUsuario)
        {
            return new ClienteDAO().desativarCliente(idCliente, idUsuario);
        }

        ///<summary>
        /// Método que executa a atualização do cliente na base de dados atraves da entidade cliente
        /// </summary>
        public bool atualizarCliente(int idCliente,string nome, string CNPJ, string endereco, int numero, string complemento, string RazaoSocial,
            string InscricaoEstadual, string bairro, string CEP, string telefone,
            string site, int cidadeid, int idUsuario)
        {
            // The stored record is loaded first and every editable field is then overwritten, so
            // each argument replaces the stored value even when it is null or empty. If
            // obterCliente returns null, the next line throws NullReferenceException.
            CLIENTE cliente = obterCliente(idCliente);
            // Saving always marks the client active, so updating a deactivated client reactivates
            // it.
            cliente.CLIENTE_ATIVO = true;
            cliente.CIDADE_ID = cidadeid;
            cliente.CLIENTE_BAIRRO = bairro;
            cliente.CLIENTE_CEP = CEP;
            cliente.CLIENTE_CNPJ = CNPJ;
            // Every update replaces the registration date with the current local time rather than
            // keeping the value from the insert.
            cliente.CLIENTE_DATA_CADASTRO = DateTime.Now;
            cliente.CLIENTE_ENDERECO = endereco;
            cliente.CLIENTE_NUMERO = numero;
            cliente.CLIENTE_COMPLEMENTO = complemento;
            cliente.CLIENTE_NOME = nome;
            cliente.CLIENTE_TELEFONE = telefone;
            cliente.CLIENTE_WEB_SITE = site;
            cliente.CLIENTE_INSCRICAO_ESTADUAL = InscricaoEstadual;
            cliente.CLIENTE_RAZAO_SOCIAL = RazaoSocial;
            

            return new ClienteDAO().atualizarCliente(cliente, idUsuario);
        }
    }
}
