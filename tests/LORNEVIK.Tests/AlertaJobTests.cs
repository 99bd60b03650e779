/*
 * Drives AlertaBL end to end: subscriptions are added, listed, moved and removed, then four alerts
 * are sent while SmtpStandIn writes each message it receives as an .eml file under a temporary
 * folder, and the recipients and bodies of those files are checked. Every address embeds c.Tag,
 * which keeps this run's rows and messages apart from anyone else's.
 */
using System;
using System.IO;
using System.Linq;
using MailServer;
using VELDAFEN.Mail;
using Xunit;

namespace LORNEVIK.Tests
{
    /// <summary>
    /// Mail alerts: subscriptions through Mail.AlertaBL and their messages through MailBL to the
    /// mail server stand-in, run in this process on 127.0.0.1:25 as MailTests does.
    /// </summary>
    public class AlertaJobTests
    {
        [Fact]
        public void Alertas_ChegamAosInscritosDoTipoEDoProjeto()
        {
            var c = Cadeia.Criar(1);
            var outra = Cadeia.Criar(0);
            string pasta = Path.Combine(Path.GetTempPath(), "alerta-" + c.Tag);
            Func<string, string> email = nome => nome + c.Tag + "@cliente.example";
            var bl = new AlertaBL();
            Assert.True(bl.inserirAlerta(email("a"), 4, c.idProjeto));
            Assert.True(bl.inserirAlerta(email("b"), 4, c.idProjeto));
            Assert.True(bl.inserirAlerta(email("c"), 4, outra.idProjeto));
            Assert.True(bl.inserirAlerta(email("d"), 13, c.idProjeto));
            Assert.True(bl.inserirAlerta(email("e"), 13, c.idProjeto));
            // Four subscriptions must match: the one made for outra's project is left out, so a,
            // b, d and e remain for the lookups below.
            var doProjeto = bl.obterListAlerta(null, c.idProjeto).Where(a => a.ALERTA_EMAIL.Contains(c.Tag)).ToList();
            Assert.Equal(4, doProjeto.Count);

            // A subscriber moves to another address; another one leaves.
            var e = doProjeto.Single(a => a.ALERTA_EMAIL == email("e"));
            Assert.True(bl.atualizarAlerta(email("f"), 13, c.idProjeto, e.ALERTA_ID));
            Assert.Equal(email("f"), bl.obterlerta(e.ALERTA_ID).ALERTA_EMAIL);
            Assert.True(bl.deletarAlerta(doProjeto.Single(a => a.ALERTA_EMAIL == email("b")).ALERTA_ID, c.idUsuario));
            // An id a million past an existing one is taken not to exist, so deleting it must
            // report false.
            Assert.False(bl.deletarAlerta(e.ALERTA_ID + 1000000, c.idUsuario));

            // A subscription with no project gets the alerts of every project.
            Assert.True(bl.inserirAlerta(email("g"), 9, null));

            var servidor = new SmtpStandIn(25, pasta);
            servidor.Start();
            try
            {
                Assert.True(bl.EnviarAlerta(4, c.idProjeto, null, c.Seriais[0], "127.0.0.20"));
                Assert.True(bl.EnviarAlerta(13, c.idProjeto, c.idLocal, string.Empty, string.Empty, "Toner " + c.Tag));
                // No address of this run is subscribed to type 7, so the recipient check below
                // also shows that this call added no message for them.
                Assert.True(bl.EnviarAlerta(7, c.idProjeto, null, c.Seriais[0], "127.0.0.20")); // no mail for this type
                Assert.True(bl.EnviarAlerta(9, c.idProjeto, null, c.Seriais[0], "127.0.0.20", "Toner " + c.Tag));

                // Other tests may mail meanwhile: only the messages to this test's addresses count.
                var mensagens = Directory.GetFiles(pasta, "*.eml").Select(File.ReadAllText).Where(m => m.Contains(c.Tag + "@cliente.example")).ToList();
                // The four addresses mean exactly one message each: b was deleted, c belongs to
                // the other project, e was moved to f, and g, which has no project, gets the
                // type-9 alert. The expected array is already in sorted order.
                Assert.Equal(new[] { email("a"), email("d"), email("f"), email("g") }, mensagens.Select(m => m.Split('\n').First(l => l.StartsWith("To: ")).Substring(4).Trim()).OrderBy(a => a));
                Assert.Contains("Subject: Alerta de impressora off-line - " + c.Seriais[0], mensagens.Single(m => m.Contains("To: " + email("a"))));
                // Removing "=\r\n" joins lines split by quoted-printable soft line breaks, so the
                // Contains checks see whole phrases.
                string estoque = mensagens.Single(m => m.Contains("To: " + email("f"))).Replace("=\r\n", string.Empty);
                Assert.Contains("Local " + c.Tag, estoque);
                Assert.Contains("Projeto " + c.Tag, estoque);
                Assert.Contains("Projeto: Projeto " + c.Tag, mensagens.Single(m => m.Contains("To: " + email("g"))).Replace("=\r\n", string.Empty));
            }
            finally
            {
                // This runs even when an assertion fails, so port 25 and the temporary folder are
                // freed for later tests.
                servidor.Stop();
                Directory.Delete(pasta, true);
            }
        }
    }
}
