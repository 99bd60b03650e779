/*
 * Calls the security BLs as the portal does, against the tests' database. The tests cover users
 * and the passwords mailed to them, project and approver links, profiles with their pages, and log
 * maintenance. Logins, names and addresses carry a JobDados tag, so each test can pick out its own
 * rows. The mail test starts a local SMTP receiver that writes .eml files into a temp folder. It
 * reads the mailed passwords back with regular expressions, and later log-in checks depend on
 * them, so the order of steps in that test matters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MailServer;
using VELDAFEN.Seguranca;
using WELMERA;
using Xunit;

namespace LORNEVIK.Tests
{
    /// <summary>
    /// Security through the BL as the portal calls it: users and their passwords (mailed through the mail
    /// stand-in on 127.0.0.1:25), profiles and their pages, and the log with its maintenance.
    /// </summary>
    public class SegurancaJobTests
    {
        // The mails the stand-in received for one address, soft line breaks of quoted-printable undone.
        static List<string> Mensagens(string pasta, string destino)
        {
            // The "To: " header is matched as a plain substring. Removing "=\r\n" joins the
            // soft-broken lines so a password is not split. Other quoted-printable escapes stay
            // encoded, which is why the regexes skip the preceding word with \S+.
            return Directory.GetFiles(pasta, "*.eml").Select(File.ReadAllText).Where(m => m.Contains("To: " + destino)).Select(m => m.Replace("=\r\n", string.Empty)).ToList();
        }

        [Fact]
        public void Usuario_CriaRecebeSenhaEntraETrocaASenha()
        {
            var tag = JobDados.Tag();
            string email = "u" + tag + "@cliente.example";
            string pasta = Path.Combine(Path.GetTempPath(), "mail-" + tag);
            // The receiver takes port 25 for the length of the test and is stopped in finally.
            var servidor = new SmtpStandIn(25, pasta);
            servidor.Start();
            try
            {
                var bl = new UsuarioBL();
                int perfil = new PerfilBL().inserirPerfil("Operador " + tag);
                // Creating the user sends the "Novo login!" mail read just below.
                int id = bl.insertUsuario("u" + tag, "Usuario " + tag, "M" + tag, email, perfil);
                Assert.True(id > 0);
                // The new login's first password comes by mail.
                var boasVindas = Mensagens(pasta, email).Single(m => m.Contains("Subject: Novo login!"));
                // Takes the eight word or hyphen characters just before '<'. In "inicial =C3=A9:
                // Ab3-x_Q9<" the group is "Ab3-x_Q9". If nothing matches, the group is empty and
                // the log-in below fails.
                string inicial = Regex.Match(boasVindas, @"inicial \S+ ([\w-]{8})<").Groups[1].Value;
                // Eight characters of 64, not eight digits from 0 to 7.
                Assert.DoesNotMatch("^[0-7]{8}$", inicial);
                string erro = null;
                // erro is passed by ref and receives the failure text when no user is returned.
                Assert.Equal(id, bl.ObterUsuario("u" + tag, inicial, ref erro).USUARIO_ID);
                Assert.True(bl.AtualizarUsuario("u" + tag, "Usuaria " + tag, "M" + tag, email, perfil, id));
                Assert.Equal(new[] { id }, bl.ObterListaUsuario("Usuaria " + tag, null, perfil).Select(u => u.USUARIO_ID));
                // The e-mail lookup finds the user even with the address in upper case.
                Assert.Equal(id, bl.ObterUsuarioEmail(email.ToUpper()).USUARIO_ID);

                // A forgotten password: a new one goes by mail and replaces the old.
                string resultado;
                // The login is passed with an upper-case "U" and still matches. On success,
                // resultado holds the user's address; on failure, it becomes the assert message.
                Assert.True(bl.EsqueciSenha("U" + tag, out resultado), resultado);
                Assert.Equal(email, resultado);
                // Single requires exactly one "Nova senha!" mail for this address.
                var mail = Mensagens(pasta, email).Single(m => m.Contains("Subject: Nova senha!"));
                string senha = Regex.Match(mail, @"Sua nova senha \S+ ([\w-]{8})<").Groups[1].Value; // "é:" goes quoted-printable
                Assert.Equal(id, bl.ObterUsuario("u" + tag, senha, ref erro).USUARIO_ID);
                Assert.True(bl.ValidaSenha("u" + tag, senha, id));

                // This attempt fails on the wrong current password. The next fails because the new
                // password and its confirmation differ.
                Assert.False(bl.AlterarSenha(id, "errada", "Nova#2026", "Nova#2026", out resultado));
                Assert.Equal("A senha atual esta incorreta! Favor verificar!", resultado);
                Assert.False(bl.AlterarSenha(id, senha, "Nova#2026", "Outra", out resultado));
                Assert.True(bl.AlterarSenha(id, senha, "Nova#2026", "Nova#2026", out resultado), resultado);
                // After the change, the mailed password no longer logs in.
                Assert.Null(bl.ObterUsuario("u" + tag, senha, ref erro));
                Assert.Equal(id, bl.ObterUsuario("u" + tag, "Nova#2026", ref erro).USUARIO_ID);
                // The portal's log-in: the user's id, or 0 for a wrong password.
                Assert.Equal(new[] { id, 0 }, new[] { bl.ObterUsuarioWeb("u" + tag, "Nova#2026"), bl.ObterUsuarioWeb("u" + tag, senha) });

                // An unknown login gets no new password.
                Assert.False(bl.EsqueciSenha("ninguem" + tag, out resultado));
                Assert.True(bl.DesativarLogin(id));
                // After deactivation, neither the login lookup nor a log-in with the last password
                // finds the user.
                Assert.Null(bl.ObterUsuarioLogin("u" + tag));
                Assert.Null(bl.ObterUsuario("u" + tag, "Nova#2026", ref erro));
            }
            finally
            {
                servidor.Stop();
                Directory.Delete(pasta, true);
            }
        }

        [Fact]
        public void Usuario_ProjetosEAprovadores()
        {
            var tag = JobDados.Tag();
            var projeto = JobDados.Projeto(tag);
            var filaA = JobDados.Fila(projeto, "A" + tag, "127.0.0.41", false);
            var filaB = JobDados.Fila(projeto, "B" + tag, "127.0.0.42", false);
            var bl = new UsuarioBL();
            // The user is added straight through the context rather than through insertUsuario.
            var usuario = new USUARIO { USUARIO_LOGIN = "p" + tag, USUARIO_NOME = "Gestor " + tag, USUARIO_ATIVO = true };
            var db = new LORNEVIKEntities();
            db.USUARIOs.Add(usuario);
            db.SaveChanges();

            // Every active contract of the project is associated.
            Assert.True(bl.SalvarAssociacaoProjetos(new List<USUARIO_PROJETO> { new USUARIO_PROJETO { PROJETO_ID = projeto.PROJETO_ID } }, usuario.USUARIO_ID));
            Assert.Equal(new[] { projeto.PROJETO_ID }, bl.ObterProjetosUsuario(usuario.USUARIO_ID).Select(p => p.PROJETO_ID));
            // Two associations, one for the contract of each of the two queues created above.
            // Removing filaA's contract leaves one.
            Assert.Equal(2, bl.ObterUsuarioProjeto(usuario.USUARIO_ID).Count);
            Assert.Equal(new[] { usuario.USUARIO_ID }, bl.ObterUsuarioContrato(filaA.TIPO_EQUIPAMENTO.CONTRATO_ID).Select(u => u.USUARIO_ID));
            Assert.True(bl.ApagarUsuarioContrato(usuario.USUARIO_ID, filaA.TIPO_EQUIPAMENTO.CONTRATO_ID));
            Assert.Single(bl.ObterUsuarioProjeto(usuario.USUARIO_ID));

            // Approving a queue twice keeps one approval.
            Assert.True(bl.inserirAprovador(usuario.USUARIO_ID, filaA.FILA_ID));
            // The repeated insert still returns true, and the list below shows a single approver.
            Assert.True(bl.inserirAprovador(usuario.USUARIO_ID, filaA.FILA_ID));
            Assert.True(bl.inserirAprovador(usuario.USUARIO_ID, filaB.FILA_ID));
            Assert.Equal(new[] { usuario.USUARIO_ID }, bl.ObterListaUsuarioAprovadores(filaA.FILA_ID).Select(u => u.USUARIO_ID));
            Assert.True(bl.ApagarAprovador(usuario.USUARIO_ID, filaA.FILA_ID));
            Assert.Empty(bl.ObterListaUsuarioAprovadores(filaA.FILA_ID));
            Assert.Single(bl.ObterListaUsuarioAprovadores(filaB.FILA_ID));
        }

        [Fact]
        public void Perfil_AcessosAsPaginasDosModulos()
        {
            var tag = JobDados.Tag();
            var db = new LORNEVIKEntities();
            var cadastros = new MODULO { MODULO_NOME = "Cadastros " + tag, MODULO_ORDEM_MENU = 1 };
            var relatorios = new MODULO { MODULO_NOME = "Relatorios " + tag, MODULO_ORDEM_MENU = 2 };
            db.MODULOes.Add(cadastros);
            db.MODULOes.Add(relatorios);
            db.SaveChanges();
            var objetos = new ObjetoBL();
            Assert.True(objetos.inserirObjeto("Clientes " + tag, "~/Cliente.aspx", cadastros.MODULO_ID, "cliente.png"));
            Assert.True(objetos.inserirObjeto("Locais " + tag, "~/Local.aspx", cadastros.MODULO_ID, "local.png"));
            Assert.True(objetos.inserirObjeto("Consumo " + tag, "~/Consumo.aspx", relatorios.MODULO_ID, "consumo.png"));
            // Ordered by id, so ids[0] is Clientes, ids[1] Locais and ids[2] Consumo.
            // EndsWith(tag) limits the query to this test's rows.
            var ids = db.OBJETOes.Where(o => o.OBJETO_NOME.EndsWith(tag)).OrderBy(o => o.OBJETO_ID).Select(o => o.OBJETO_ID).ToList();
            // Renames Locais to Filiais and changes its URL, as the check below confirms.
            Assert.True(objetos.atualizaObjeto("Filiais " + tag, "~/Filial.aspx", cadastros.MODULO_ID, ids[1]));
            Assert.Equal("~/Filial.aspx", objetos.obterObjeto(ids[1]).OBJETO_URL);

            var perfis = new PerfilBL();
            int perfil = perfis.inserirPerfil("Cadastrador " + tag);
            Assert.True(perfis.AtualizarPerfil("Cadastro " + tag, perfil));
            Assert.True(perfis.SalvarAcessoPerfil(perfil, new List<int> { ids[0], ids[2] }, 0));
            // Saving again replaces the pages.
            Assert.True(perfis.SalvarAcessoPerfil(perfil, new List<int> { ids[0], ids[1] }, 0));
            Assert.True(perfis.ObjetoPerfil(perfil, ids[1]));
            Assert.False(perfis.ObjetoPerfil(perfil, ids[2]));
            // Names are sorted before comparing because the list order is not asserted.
            Assert.Equal(new[] { "Clientes " + tag, "Filiais " + tag }, objetos.obterListaObjeto(cadastros.MODULO_ID, perfil).Select(o => o.OBJETO_NOME).OrderBy(n => n));
            // Only the Cadastros module is listed, because the profile no longer has a page under
            // Relatorios.
            Assert.Equal(new[] { cadastros.MODULO_ID }, objetos.obterListaModulo(perfil).Select(m => m.MODULO_ID));
            Assert.Contains(perfis.ObterlistaPerfil(true, 1), p => p.PERFIL_NOME == "Cadastro " + tag);

            // A profile still given to a user is kept.
            int usuario = new UsuarioBL().insertUsuario("c" + tag, "Cadastrador " + tag, "", "c" + tag + "@cliente.example", perfil);
            string resultado;
            // Deleting the profile is refused while an active user holds it.
            Assert.False(perfis.ApagarPerfil(perfil, out resultado));
            Assert.Equal("Existem usuários preso a esse perfil!", resultado);
            Assert.True(new UsuarioBL().DesativarLogin(usuario));
            // Once the only user is deactivated, the delete succeeds.
            Assert.True(perfis.ApagarPerfil(perfil, out resultado), resultado);
            Assert.DoesNotContain(perfis.ObterlistaPerfil(true, 1), p => p.PERFIL_ID == perfil);
        }

        [Fact]
        public void Log_GravaEManutencaoApagaOsAntigos()
        {
            var tag = JobDados.Tag();
            var usuario = new USUARIO { USUARIO_LOGIN = "l" + tag, USUARIO_NOME = "Log " + tag, USUARIO_ATIVO = true };
            var db = new LORNEVIKEntities();
            db.USUARIOs.Add(usuario);
            db.SaveChanges();
            var log = new LogBL();
            // Entries one day on either side of 90 days old: Manutencao removes the 91-day one and
            // keeps the 89-day one.
            log.inserirLog(new LOG { LOG_DESCRICAO = "antigo " + tag, LOG_DATA = DateTime.Now.AddDays(-91), USUARIO_ID = usuario.USUARIO_ID, TIPO_LOG_ID = 1 });
            log.inserirLog(new LOG { LOG_DESCRICAO = "recente " + tag, LOG_DATA = DateTime.Now.AddDays(-89), USUARIO_ID = usuario.USUARIO_ID, TIPO_LOG_ID = 1 });
            // This password change writes a log row dated now, which maintenance keeps.
            Assert.True(new UsuarioBL().AlterarSenhaPortal(usuario.USUARIO_ID, "Portal#1", usuario.USUARIO_ID));

            log.Manutencao();

            // Read through a new context, after maintenance ran.
            var restantes = new LORNEVIKEntities().LOGs.Where(l => l.USUARIO_ID == usuario.USUARIO_ID).Select(l => l.LOG_DESCRICAO).ToList();
            // Sorted before comparing because row order is not assured. "Foi alterado..." sorts
            // before "recente".
            Assert.Equal(new[] { "Foi alterado a senha do usuario id: " + usuario.USUARIO_ID + " pelo usuario id: " + usuario.USUARIO_ID, "recente " + tag }, restantes.OrderBy(d => d));
        }
    }
}
