/*
 * Creates, reads, updates and deactivates CLIENTE rows, and after each successful write records a
 * LOG row through LogDAO with the acting user, the client id and a fixed object id. No method here
 * deletes a client: desativarCliente only clears CLIENTE_ATIVO, and the name search and combo
 * lists then hide that row. Two overloads narrow the lists to clients reachable from the user's
 * projects through PROJETO and USUARIO_PROJETO.
 */
using WELMERA.Seguranca;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELMERA.Cliente
{
    /// <summary>
    /// Data access for CLIENTE rows; every method opens its own LORNEVIKEntities context, and
    /// failures come back as 0, null or false instead of exceptions.
    /// </summary>
    public class ClienteDAO
    {
        /// <summary>
        /// Written as OBJETO_ID on every LOG row this class creates.
        /// </summary>
        private const int idObjeto = 1;

        /// <summary>
        /// Returns the new CLIENTE_ID, read from the entity after SaveChanges so that a
        /// database-generated key is already filled in; 0 means the insert failed.
        /// </summary>
        public int inserirCliente(CLIENTE objCliente, int idUsuario)
        {
            try
            {
                LORNEVIKEntities bdLORNEVIK = new LORNEVIKEntities();
                bdLORNEVIK.CLIENTE.Add(objCliente);
                bdLORNEVIK.SaveChanges();

                // The log write has its own try, so a logging failure is swallowed and the
                // already-saved client still reports success; TIPO_LOG_ID is 1 here, 2 in updates
                // and 3 in deactivations.
                try
                {
                    LOG objLog = new LOG();
                    objLog.LOG_DATA = DateTime.Now;
                    objLog.LOG_ROW_ID = (long)objCliente.CLIENTE_ID;
                    objLog.TIPO_LOG_ID = 1;
                    objLog.USUARIO_ID = idUsuario;
                    objLog.LOG_DESCRICAO = "Inserido novo agrupamento!";
                    objLog.OBJETO_ID = idObjeto;
                    new LogDAO().inserirLog(objLog);
                }
                catch { }

                return objCliente.CLIENTE_ID;
            }
            catch
            {
                return 0;
            }
        }

        public CLIENTE obterCliente(int idCliente)
        {
            try
            {
                LORNEVIKEntities bdLORNEVIK = new LORNEVIKEntities();
                // Inactive clients are returned too; null means either no such id or an exception.
                CLIENTE objCliente = bdLORNEVIK.CLIENTE.Where(c => c.CLIENTE_ID == idCliente).FirstOrDefault();
                return objCliente;
            }
            catch
            {
                return null;
            }
        }

        public List<CLIENTE> obterClientes(string nome, string razao)
        {
            try
            {
                LORNEVIKEntities bdLORNEVIK = new LORNEVIKEntities();
                // Null or empty strings count as absent. With neither term every active client is
                // returned; otherwise a client matches if any given term is contained in its
                // field, e.g. nome "Silva" with razao "" returns active clients whose name
                // contains "Silva", whatever their corporate name.
                bool temRazao = !string.IsNullOrEmpty(razao);
                bool temNome = !string.IsNullOrEmpty(nome);
                List<CLIENTE> objCliente = bdLORNEVIK.CLIENTE.Where(c => ((!temRazao && !temNome) || (temRazao && c.CLIENTE_RAZAO_SOCIAL.Contains(razao)) || (temNome && c.CLIENTE_NOME.Contains(nome))) && (c.CLIENTE_ATIVO == true)).Distinct().OrderBy(p => p.CLIENTE_NOME).ToList();
                return objCliente;
            }
            catch
            {
                return null;
            }
        }

        public List<CLIENTE> obterClientesCombo()
        {
            try
            {
                LORNEVIKEntities bdLORNEVIK = new LORNEVIKEntities();
                // Same active-only, name-ordered list as the search above with no text filter.
                List<CLIENTE> objCliente = bdLORNEVIK.CLIENTE.Where(c => c.CLIENTE_ATIVO == true).Distinct().OrderBy(p => p.CLIENTE_NOME).ToList();
                return objCliente;
            }
            catch
            {
                return null;
            }
        }

        public bool desativarCliente(int idCliente, int idUsuario)
        {
            try
            {
                LORNEVIKEntities bdLORNEVIK = new LORNEVIKEntities();
                // If no client has this id, objCliente is null, the next line throws and the
                // method returns false with nothing saved.
                CLIENTE objCliente = bdLORNEVIK.CLIENTE.Where(c => c.CLIENTE_ID == idCliente).FirstOrDefault();
                // The row stays in the table, so the project joins still reach it and
                // obterClientes(int) keeps listing it.
                objCliente.CLIENTE_ATIVO = false;
                bdLORNEVIK.SaveChanges();

                try
                {
                    LOG objLog = new LOG();
                    objLog.LOG_DATA = DateTime.Now;
                    objLog.LOG_ROW_ID = (long)objCliente.CLIENTE_ID;
                    objLog.TIPO_LOG_ID = 3;
                    objLog.USUARIO_ID = idUsuario;
                    objLog.LOG_DESCRICAO = "Apagar agrupamento!";
                    objLog.OBJETO_ID = idObjeto;
                    new LogDAO().inserirLog(objLog);
                }
                catch { }

                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool atualizarCliente(CLIENTE objCliente, int idUsuario)
        {
            try
            {
                LORNEVIKEntities bdLORNEVIK = new LORNEVIKEntities();
                // Copies the editable fields onto the tracked row; properties not assigned below
                // keep their stored values and the passed object is never attached. A missing id
                // leaves objAlterado null, so the method returns false.
                CLIENTE objAlterado = bdLORNEVIK.CLIENTE.Where(c => c.CLIENTE_ID == objCliente.CLIENTE_ID).FirstOrDefault();
                objAlterado.CLIENTE_ATIVO = objCliente.CLIENTE_ATIVO;
                objAlterado.CLIENTE_BAIRRO = objCliente.CLIENTE_BAIRRO;
                objAlterado.CLIENTE_CEP = objCliente.CLIENTE_CEP;
                objAlterado.CLIENTE_CNPJ = objCliente.CLIENTE_CNPJ;
                objAlterado.CLIENTE_ENDERECO = objCliente.CLIENTE_ENDERECO;
                objAlterado.CLIENTE_NUMERO = objCliente.CLIENTE_NUMERO;
                objAlterado.CLIENTE_COMPLEMENTO = objCliente.CLIENTE_COMPLEMENTO;
                objAlterado.CIDADE_ID = objCliente.CIDADE_ID;
                objAlterado.CLIENTE_NOME = objCliente.CLIENTE_NOME;
                objAlterado.CLIENTE_TELEFONE = objCliente.CLIENTE_TELEFONE;
                objAlterado.CLIENTE_WEB_SITE = objCliente.CLIENTE_WEB_SITE;
                objAlterado.CLIENTE_INSCRICAO_ESTADUAL = objCliente.CLIENTE_INSCRICAO_ESTADUAL;
                objAlterado.CLIENTE_RAZAO_SOCIAL = objCliente.CLIENTE_RAZAO_SOCIAL;
                bdLORNEVIK.SaveChanges();
                try
                {
                    LOG objLog = new LOG();
                    objLog.LOG_DATA = DateTime.Now;
                    objLog.LOG_ROW_ID = (long)objAlterado.CLIENTE_ID;
                    objLog.TIPO_LOG_ID = 2;
                    objLog.USUARIO_ID = idUsuario;
                    objLog.LOG_DESCRICAO = "Atualizar agrupamento!";
                    objLog.OBJETO_ID = idObjeto;
                    new LogDAO().inserirLog(objLog);
                }
                catch { }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Unlike obterClientesCombo(int), inactive clients are included. Distinct collapses join
        /// duplicates: a client with two projects both linked to the user yields two joined rows
        /// but appears once.
        /// </summary>
        public List<CLIENTE> obterClientes(int idUsuario)
        {
            try
            {
                LORNEVIKEntities bdLORNEVIK = new LORNEVIKEntities();
                // Clients of the projects the user is linked to in USUARIO_PROJETO.
                List<CLIENTE> objCliente = (from c in bdLORNEVIK.CLIENTE
                                            join p in bdLORNEVIK.PROJETO on c.CLIENTE_ID equals p.CLIENTE_ID
                                            join up in bdLORNEVIK.USUARIO_PROJETO on p.PROJETO_ID equals up.PROJETO_ID
                                            where up.USUARIO_ID == idUsuario
                                            select c).Distinct().OrderBy(p => p.CLIENTE_NOME).ToList();
                return objCliente;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// A user with no USUARIO_PROJETO rows gets an empty list, not null.
        /// </summary>
        public List<CLIENTE> obterClientesCombo(int idUsuario)
        {
            try
            {
                LORNEVIKEntities bdLORNEVIK = new LORNEVIKEntities();
                // Active clients of the projects the user is linked to, sorted by name.
                List<CLIENTE> objCliente = (from c in bdLORNEVIK.CLIENTE
                                            join p in bdLORNEVIK.PROJETO on c.CLIENTE_ID equals p.CLIENTE_ID
                                            join up in bdLORNEVIK.USUARIO_PROJETO on p.PROJETO_ID equals up.PROJETO_ID
                                            where up.USUARIO_ID == idUsuario && c.CLIENTE_ATIVO == true
                                            select c).Distinct().OrderBy(p => p.CLIENTE_NOME).ToList();
                return objCliente;
            }
            catch
            {
                return null;
            }
        }
    }
}
