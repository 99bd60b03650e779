using System;
using System.IO;
using System.Linq;
using MailServer;
using VELDAFEN.Mail;
using Xunit;

namespace LORNEVIK.Tests
{
    /// <summary>
    /// MailBL against the mail server stand-in (an SMTP server in this process). EMailBL sends with
    /// new SmtpClient(host), always to port 25, so the stand-in binds 127.0.0.1:25 (the tests run as
    /// root); the server and the sender come from the ServidorSMTP and EmailRemetente settings.
    /// </summary>
    public class MailTests
    {
        [Fact]
        public void EsqueciSenhaChegaAoServidorDeEmail()
        {
            string pasta = Path.Combine(Path.GetTempPath(), "mail-" + Guid.NewGuid().ToString("N"));
            string destino = "u" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@cliente.example";
            string senha = Guid.NewGuid().ToString("N").Substring(0, 10);
            var servidor = new SmtpStandIn(25, pasta);
            servidor.Start();
            try
            {
                new MailBL().EnviarEmailEsqueciSenha(senha, destino);

                // Other tests may send mail meanwhile: the message is the one to this address.
                string eml = Directory.GetFiles(pasta, "*.eml").Select(File.ReadAllText).Single(m => m.Contains("To: " + destino));
                Assert.Contains("Subject: Nova senha!", eml);
                Assert.Contains(senha, eml.Replace("=\r\n", string.Empty)); // quoted-printable soft line breaks
            }
            finally
            {
                servidor.Stop();
                Directory.Delete(pasta, true);
            }
        }
    }
}
