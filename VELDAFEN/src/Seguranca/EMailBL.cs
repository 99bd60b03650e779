/*
 * Builds one HTML alert email from a title and message, optionally embeds an image inline, and
 * sends it through the given SMTP host, reporting success as a bool. The markup and a plain-text
 * body are each wrapped as an alternate view, and the image is attached to the HTML view as a
 * linked resource whose content id matches the cid reference in the markup. Any exception raised
 * while building or sending is swallowed and turned into false, so callers get no detail about why
 * a send failed.
 */
using System;
using System.Net.Mail;

namespace VELDAFEN.Seguranca
{
    public class EMailBL
    {

        public bool EnviarEmail(string email, string assunto, string Titulo, string message, string usuarioFromEmail, string caminhoImagem, string smtpClient)
        {
            try
            {
                string htmlBody = string.Empty;
                string strHTML = string.Empty;
                string plainText = string.Empty;
                string plainTextBuilder = string.Empty;


                // The "cid:Pic1" reference only resolves when the linked resource added below
                // carries the same content id; with no image path the tag is left with nothing to
                // point at.
                strHTML += "<html><body style='font-family:Verdana,Arial;'><br><img src=\"cid:Pic1\"><br/>";
                strHTML += "<table border='0' cellpadding='0' cellspacing='0' style='width: 725px;'>";
                strHTML += "<tr>";
                strHTML += "    <td>";
                strHTML += "        <br />";
                strHTML += "        <font color='Black' size='1'><p><b>Alerta:</b></p>";
                strHTML += "        <p>" + Titulo + "</p></font>";
                strHTML += "        <font color='black' size='1'>";
                strHTML += "            <p><b>Projeto: </b></p>";
                strHTML += "            <p>" + message + "</p> <br />";
                strHTML += "        </font>";
                strHTML += "    </td>";
                strHTML += "</tr>";
                strHTML += "</table>";
                strHTML += "</body></html>";


                htmlBody = strHTML;
                plainText = plainTextBuilder;

                AlternateView avHTML = AlternateView.CreateAlternateViewFromString(htmlBody, null, "text/html");
                
                if (!string.IsNullOrEmpty(caminhoImagem))
                {
                    // The file at caminhoImagem is read when the message is sent and is always
                    // labelled image/jpeg, whatever its real format.
                    LinkedResource res1 = new LinkedResource(caminhoImagem, "image/jpeg");
                    res1.ContentId = "Pic1";
                    avHTML.LinkedResources.Add(res1);
                }

                AlternateView avPlainText = AlternateView.CreateAlternateViewFromString(plainText, null, "text/plain");

                MailMessage email2Send = new MailMessage();
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    email2Send.To.Add(email);
                }
                else
                {
                    email2Send.To.Add(email);
                }

                // A malformed sender address makes MailAddress throw, which the catch below turns
                // into false.
                email2Send.From = new MailAddress(usuarioFromEmail);
                email2Send.Subject = assunto;
                email2Send.AlternateViews.Add(avHTML);
                email2Send.AlternateViews.Add(avPlainText);

                // The SmtpClient is given only a host, so it uses its default port and settings;
                // Send blocks until the server accepts or an exception is thrown.
                SmtpClient cliente = new SmtpClient(smtpClient);
                cliente.Send(email2Send);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
