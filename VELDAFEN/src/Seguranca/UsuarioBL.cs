/*
 * Manages user accounts on top of a data-access object: creating and updating users, checking
 * logins, resetting and changing passwords, linking users to projects and contracts, and keeping
 * approver lists. Passwords are stored as SHA-256 hex strings made by CalculaHashSHA256, so every
 * login check and password change hashes its input first and compares or saves the hash. New and
 * reset passwords come from GerarSenha and are sent to the user by e-mail only after the store
 * reports success. Most methods pass straight through to the shared UsuarioDAO instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WELMERA;
using WELMERA.Seguranca;
using System.Security.Cryptography;
using VELDAFEN.Mail;
using VELDAFEN.Chamado;

namespace VELDAFEN.Seguranca
{
    public class UsuarioBL
    {

        /// <summary>
        /// One data-access object per UsuarioBL instance, used by every instance method.
        /// </summary>
        private UsuarioDAO objDAO = new UsuarioDAO();

        /// <summary>
        /// Returns the new user's id, or 0 when the store returns 0. The plain generated password
        /// is never stored; it only appears in the welcome e-mail, which is sent only after a
        /// non-zero id comes back.
        /// </summary>
        public int insertUsuario(string login, string Nome, string Matricula, string email, int idPerfil)
        {
            USUARIO objUsr = new USUARIO();
            objUsr.USUARIO_ATIVO = true;
            objUsr.USUARIO_DATA_CADASTRO = DateTime.Now;
            objUsr.USUARIO_EMAIL = email;
            objUsr.USUARIO_LOGIN = login;
            objUsr.USUARIO_NOME = Nome;
            objUsr.USUARIO_MATRICULA = Matricula;
            objUsr.PERFIL_ID = idPerfil;

            string novaSenha = GerarSenha();
            objUsr.USUARIO_SENHA = CalculaHashSHA256(novaSenha);


            int idUsuario = objDAO.insertUsuario(objUsr);
            if (idUsuario != 0)
            {
                VELDAFEN.Seguranca.EMailBL email2Send = new VELDAFEN.Seguranca.EMailBL();
                string Titulo = "Seu login no sistema LORNEVIK esta disponivel!";
                string message = "Seu login no sistema é: " + objUsr.USUARIO_LOGIN + "<br\\>Sua senha inicial é: " + novaSenha;
                email2Send.EnviarEmail(objUsr.USUARIO_EMAIL, "Novo login!", Titulo, message, "LORNEVIK@dradanix.com.br", string.Empty, "");

                return idUsuario;
            }
            else
                return 0;
        }

        /// <summary>
        /// Loads the existing record by id and overwrites its fields, so if ObterUsuario returns
        /// null the first assignment throws. It also sets the user active and resets
        /// USUARIO_DATA_CADASTRO to the current time.
        /// </summary>
        public bool AtualizarUsuario(string login, string Nome, string Matricula, string email, int idPerfil, int idUsuario)
        {            
            USUARIO objUsr = ObterUsuario(idUsuario);
            objUsr.USUARIO_ATIVO = true;
            objUsr.USUARIO_DATA_CADASTRO = DateTime.Now;
            objUsr.USUARIO_EMAIL = email;
            objUsr.USUARIO_LOGIN = login;
            objUsr.USUARIO_NOME = Nome;
            objUsr.USUARIO_MATRICULA = Matricula;
            objUsr.PERFIL_ID = idPerfil;

            return objDAO.AtualizaUsuario(objUsr);
        }

        /// <summary>
        /// Tries a hashed match first. If none is found, it loads by login alone and accepts the
        /// user only when the stored value is not a 64-digit hex string and equals the given
        /// password exactly. Any exception empties the result, puts the message in erro and
        /// overwrites a local text file with it; failures of that write are ignored.
        /// </summary>
        public USUARIO ObterUsuario(string Login, string senha, ref string erro)
        {
            try
            {
                erro = string.Empty;
                
                string senha_texto = CalculaHashSHA256(senha);

                USUARIO objUsuario = objDAO.ObterUsuario(Login, senha_texto, ref erro);
                if (objUsuario != null)
                    return objUsuario;

                objUsuario = objDAO.ObterUsuario(Login);
                if (objUsuario != null && !EhHashSHA256(objUsuario.USUARIO_SENHA) && objUsuario.USUARIO_SENHA == senha)
                    return objUsuario;

                return null;
            }
            catch (Exception ex)
            {
                erro = ex.Message.ToString();
                string[] linhas = { "Erro: " + erro };
                try { System.IO.File.WriteAllLines(@"C:\Dradanix\testewebServer.txt", linhas); } catch { }
                return null;
            }
        }

        public USUARIO ObterUsuarioEmail(string Email)
        {
            return objDAO.ObterUsuarioEmail(Email);
        }

        public USUARIO ObterUsuarioLogin(string login)
        {
            return objDAO.ObterUsuarioLogin(login);
        }
        
        /// <summary>
        /// Only the hashed match is tried here, with no plain-value fallback, and the result is the
        /// user id, or 0 when no user matches.
        /// </summary>
        public int ObterUsuarioWeb(string Login, string senha)
        {
            string erro = string.Empty;

            string senha_texto = CalculaHashSHA256(senha);
            USUARIO objUsuario = objDAO.ObterUsuario(Login, senha_texto, ref erro);

            return objUsuario == null ? 0 : objUsuario.USUARIO_ID;
        }

        public USUARIO ObterUsuario(int idUsuario)
        {
            return objDAO.ObterUsuario(idUsuario);
        }

        public USUARIO ObterUsuarioChave(string Chave)
        {
            return objDAO.ObterUsuarioChave(Chave);
        }

        public List<USUARIO> ObterListaUsuario(string nome, string login, int? idPerfil)
        {
            return objDAO.ObterListaUsuario(nome, login, idPerfil);
        }

        /// <summary>
        /// The inactive flag is set only in memory and is saved only if desativarAtendente succeeds
        /// first; otherwise false is returned and nothing is stored by this method.
        /// </summary>
        public bool DesativarLogin(int idLogin)
        {
            USUARIO objUsuario = ObterUsuario(idLogin);
            objUsuario.USUARIO_ATIVO = false;
            //Corrigindo todos possíveis chamados
            if (new ChamadoBL().desativarAtendente(objUsuario.USUARIO_ID))
                return objDAO.AtualizaUsuario(objUsuario);
            return false;
        }

        public List<USUARIO> ObterListaUsuarioPerfil(int idPerfil)
        {
            return objDAO.ObterListaUsuarioPerfil(idPerfil);
        }

        /// <summary>
        /// Returns true with Result holding the user's e-mail address, or false with Result holding
        /// a message. A missing user or null e-mail throws inside the try and ends in the generic
        /// failure message. The new hash is saved before the e-mail is sent, so a failure while
        /// sending still leaves the password changed.
        /// </summary>
        public bool EsqueciSenha(string login, out string Result)
        {
            Result = string.Empty;
            try
            {
                USUARIO objUsuario = objDAO.ObterUsuario(login);
                if (string.IsNullOrEmpty(objUsuario.USUARIO_EMAIL.Trim()))
                    Result = "Não existe um e-mail cadastrado para o usuário informado!";
                else
                {
                    string novaSenha = GerarSenha();
                    objUsuario.USUARIO_SENHA = CalculaHashSHA256(novaSenha);

                    if (objDAO.AlteraSenha(objUsuario))
                    {
                        new MailBL().EnviarEmailEsqueciSenha(novaSenha, objUsuario.USUARIO_EMAIL);
                        Result = objUsuario.USUARIO_EMAIL;
                        return true;
                    }
                    else
                        Result = "Não foi possivel enviar a senha ao seu e-mail!";
                }
                return false;
            }
            catch
            {
                Result = "Não foi possivel enviar a senha ao seu e-mail!";
                return false;
            }
        }

        /// <summary>
        /// Expands each project into one association per contract returned by obterContratos(id,
        /// true). The result of each insert is ignored and the method returns true even for an
        /// empty list or a project with no contracts.
        /// </summary>
        public bool SalvarAssociacaoProjetos(List<USUARIO_PROJETO> lst, int idUsuario)
        {
            //Primeiro varre a lista e busca os contratos de cada um para dar o insert
            foreach (USUARIO_PROJETO item in lst)
            {
                List<CONTRATO> lstContratos = new VELDAFEN.Contrato.ContratoBL().obterContratos(item.PROJETO_ID,true);

                foreach (CONTRATO itemContrato in lstContratos)
                {
                    SalvarAssociacaoProjetos(item.PROJETO_ID, idUsuario, itemContrato.CONTRATO_ID);
                }
            }

            return true;
        }

        /// <summary>
        /// Links a user to a project without a contract; any exception from the store is turned
        /// into false.
        /// </summary>
        public bool SalvarAssociacaoProjetos(int idProjeto, int idUsuario)
        {
            try
            {
                USUARIO_PROJETO userProj = new USUARIO_PROJETO();
                userProj.PROJETO_ID = idProjeto;
                userProj.USUARIO_ID = idUsuario;
                if (objDAO.SalvarAssociacaoProjetos(userProj))
                    return true;
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// AGRUPAMENTO_ID is set to null explicitly, so each row links the user to one project and
        /// contract with no grouping.
        /// </summary>
        public bool SalvarAssociacaoProjetos(int idProjeto, int idUsuario, int idContrato)
        {
            try
            {
                USUARIO_PROJETO userProj = new USUARIO_PROJETO();
                userProj.PROJETO_ID = idProjeto;
                userProj.USUARIO_ID = idUsuario;
                userProj.CONTRATO_ID = idContrato;
                userProj.AGRUPAMENTO_ID = null;
                if (objDAO.SalvarAssociacaoProjetos(userProj))
                    return true;
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// When the login and password don't match, objUsuario is null and reading USUARIO_ID
        /// throws, which the catch turns into false. It is true only when the matched user is the
        /// expected id.
        /// </summary>
        public bool ValidaSenha(string Login, string senha, int idUsuario)
        {
            try
            {
                string erro = string.Empty;

                string senha_texto = CalculaHashSHA256(senha);
                USUARIO objUsuario = objDAO.ObterUsuario(Login, senha_texto, ref erro);

                if (objUsuario.USUARIO_ID == idUsuario)
                    return true;
                return false;
            }
            catch
            {
                return false;
            }
        }

        public List<PROJETO> ObterProjetosUsuario(int idUsuario)
        {
            return objDAO.ObterProjetosUsuario(idUsuario);
        }

        public List<USUARIO_PROJETO> ObterUsuarioProjeto(int idUsuario)
        {
            return objDAO.ObterUsuarioProjeto(idUsuario);
        }

        /// <summary>
        /// The confirmation check compares trimmed strings, but the untrimmed new password is
        /// hashed: "abc " with confirmation "abc" passes and stores the hash of "abc ". The old
        /// password is only compared as a hash, so a stored value that is not a hash never matches.
        /// </summary>
        public bool AlterarSenha(int idUsuario, String senhaAntiga, String novaSenha, String confirmacao, out string result)
        {
            result = string.Empty;
            if (novaSenha.Trim() != confirmacao.Trim())
            {
                result = "Não foi possivel confirmar a senha!";
                return false;
            }

            USUARIO objUsuario = ObterUsuario(idUsuario);

            if (objUsuario.USUARIO_SENHA != CalculaHashSHA256(senhaAntiga))
            {
                result = "A senha atual esta incorreta! Favor verificar!";
                return false;
            }
            else
            {
                objUsuario.USUARIO_SENHA = CalculaHashSHA256(novaSenha);
                return objDAO.AlteraSenha(objUsuario);
            }
        }

        /// <summary>
        /// Sets a password with no check of the old one. A log entry records the target user in
        /// USUARIO_ID and the user making the change in LOG_ROW_ID. Errors while logging are
        /// swallowed, so the password is still changed.
        /// </summary>
        public bool AlterarSenhaPortal(int idUsuario, String novaSenha, int idUsuarioAlteracao)
        {

            try
            {
                LOG objLog = new LOG();
                objLog.LOG_DATA = DateTime.Now;
                objLog.LOG_DESCRICAO = "Foi alterado a senha do usuario id: " + idUsuario.ToString() + " pelo usuario id: " + idUsuarioAlteracao.ToString();
                objLog.LOG_ROW_ID = idUsuarioAlteracao;
                objLog.TIPO_LOG_ID = 1;
                objLog.USUARIO_ID = idUsuario;
                objLog.OBJETO_ID = 22;
                objLog.LOG_QUERY = "Foi alterado a senha do usuario id: " + idUsuario.ToString() + " pelo usuario id: " + idUsuarioAlteracao.ToString();
                LogBL logBL = new LogBL();
                logBL.inserirLog(objLog);
            }
            catch
            {
            }

            USUARIO objUsuario = ObterUsuario(idUsuario);
            objUsuario.USUARIO_SENHA = CalculaHashSHA256(novaSenha);
            return objDAO.AlteraSenha(objUsuario);            
        }

        /// <summary>
        /// Hashes with a new SHA256 instance on each call and disposes it afterwards.
        /// </summary>
        public static string CalculaHashSHA256(string input)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                return CalculaHash(input, sha256);
            }
        }

        /// <summary>
        /// Encodes the input as UTF-16 little-endian, so "a" becomes bytes 61 00 before hashing.
        /// Each hash byte becomes two lowercase hex digits, which gives 64 characters for SHA-256.
        /// </summary>
        public static string CalculaHash(string input, HashAlgorithm algorithm)
        {
            Byte[] inputBytes = Encoding.Unicode.GetBytes(input);
            Byte[] hashBytes = algorithm.ComputeHash(inputBytes);

            StringBuilder sb = new StringBuilder(hashBytes.Length * 2);
            foreach (byte b in hashBytes)
                sb.Append(b.ToString("x2"));

            return sb.ToString();
        }

        /// <summary>
        /// Recognises the output of CalculaHashSHA256 by shape only: not null, 64 characters, all
        /// hex digits (either case).
        /// </summary>
        private static bool EhHashSHA256(string valor)
        {
            return valor != null && valor.Length == 64 && valor.All(Uri.IsHexDigit);
        }

        // 64 characters, so each random byte picks one with no bias.
        private const string CaracteresSenha = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-_";

        /// <summary>
        /// Builds 8 characters from 8 random bytes. Each byte mod 64 picks an index: byte 200 gives
        /// 8, which is 'I', and byte 255 gives 63, which is '_'.
        /// </summary>
        private string GerarSenha()
        {
            StringBuilder builder = new StringBuilder(8);
            using (RNGCryptoServiceProvider random = new RNGCryptoServiceProvider())
            {
                byte[] dados = new byte[8];
                random.GetBytes(dados);
                for (int i = 0; i < 8; i++)
                    builder.Append(CaracteresSenha[dados[i] % CaracteresSenha.Length]);
            }
            return builder.ToString();
        }

        public List<USUARIO> ObterListaAtendentes(int? idGrupo)
        {
            return objDAO.ObterListaAtendentes(idGrupo);
        }

        public List<USUARIO> ObterUsuarioContrato(int idContrato)
        {
            return objDAO.ObterUsuarioContrato(idContrato);
        }

        public bool ApagarUsuarioContrato(int idUsuario, int idContrato)
        {
            return objDAO.ApagarUsuarioContrato(idUsuario, idContrato);
        }

        public List<USUARIO> ObterListaUsuarioAprovadores(int idFila)
        {
            return objDAO.ObterListaUsuarioAprovador(idFila);            
        }

        /// <summary>
        /// Inserts only when no row exists for this user and queue. A duplicate request returns
        /// true without writing anything.
        /// </summary>
        public bool inserirAprovador(int idUsuario, int idFila)
        {
            FILA_APROVACAO fila = new FILA_APROVACAO();
            fila.FILA_ID = idFila;
            fila.USUARIO_ID = idUsuario;

            List<FILA_APROVACAO> lst = objDAO.obterFilaAprovacao(idUsuario, idFila);
            if (lst.Count == 0)
                return objDAO.insertUsuarioAprovador(fila);
            else
                return true;
        }

        public bool ApagarAprovador(int idUsuario, int idFila)
        {
            return objDAO.ApagarAprovador(idUsuario, idFila);
        }
    }
}
