/*
 * Creates and deletes user accounts on printers through an HTTP JSON service whose base address
 * comes from the EnderecoOkidata app setting. Both public methods build the JSON body by
 * concatenating strings, escape the values passed in with EscaparJson, and POST it as UTF-8. They
 * read the response and return true, or return false on any exception.
 */
using VELDAFEN.Seguranca;
using WELMERA;
using WELMERA.Consumivel;
using WELMERA.Equipamento;
using WELMERA.Impressora;
using BraraDor;
using SnmpSharpNet;
using System;
using System.Text;
using System.Net;
using System.Net.Mail;

namespace VELDAFEN.Impressora
{
    public class OkidataBL
    {
        public bool CriarLogin(string IP, string login, string senha)
        {
            try
            {

                string url = System.Configuration.ConfigurationManager.AppSettings["EnderecoOkidata"] + "/users";
                string urlImpressora = "PRINTER_ADMIN_PASSWORD";
                string json = "{ \"username\": \"" + EscaparJson(login) + "\",";

                json += "\"password\": \"" + EscaparJson(senha) + "\",";

                json += "\"printer\": {";

                json += "\"url\":\""+"http://"+EscaparJson(IP)+"/\",";

                json += "\"username\": \""+"admin"+"\",";

                json += "\"password\": \"" + urlImpressora + "\"},";

                json += "\"pin\": \"" + EscaparJson(senha) + "\",";

                json += "\"print-access\": true,";

                json += "\"copy-access\": true,";

                json += "\"print-usb-memory\": true,";

                json += "\"scan-to-email\": true,";

                json += "\"scan-to-fax\": true,";

                json += "\"scan-to-fax-server\": true,";

                json += "\"scan-to-internet-fax\": true,";

                json += "\"scan-to-shared-folder\": true,";

                json += "\"scan-to-usb\": true";

                json += "}";

                var httpWebRequest = (HttpWebRequest)WebRequest.Create(new Uri(url));
                httpWebRequest.Accept = "application/json";
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";
                var data = json;

                // UTF8Encoding(false) leaves out the byte-order mark, so the body begins directly
                // with "{".
                byte[] corpo = new System.Text.UTF8Encoding(false).GetBytes(data);
                System.IO.Stream os = httpWebRequest.GetRequestStream();
                os.Write(corpo, 0, corpo.Length);
                os.Close();
                // GetResponse throws WebException for error HTTP statuses, and the catch turns
                // that into false. The response text is read but not used.
                var response = httpWebRequest.GetResponse();
                System.IO.Stream stream1 = response.GetResponseStream();
                System.IO.StreamReader s = new System.IO.StreamReader(stream1);
                string x = s.ReadToEnd();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Sends the same printer block as CriarLogin, but only the username, to the delete-user
        /// endpoint.
        /// </summary>
        public bool apagarLogin(string IP, string login)
        {
            try
            {

                string url = System.Configuration.ConfigurationManager.AppSettings["EnderecoOkidata"] + "/users/delete-user";
                string urlImpressora = "PRINTER_ADMIN_PASSWORD";
                string json = "{ \"username\": \"" + EscaparJson(login) + "\",";

                json += "\"printer\": {";

                json += "\"url\":\"" + "http://" + EscaparJson(IP) + "/\",";

                json += "\"username\": \"" + "admin" + "\",";

                json += "\"password\": \"" + urlImpressora + "\"}";

                json += "}";

                var httpWebRequest = (HttpWebRequest)WebRequest.Create(new Uri(url));
                httpWebRequest.Accept = "application/json";
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = "POST";
                var data = json;

                byte[] corpo = new System.Text.UTF8Encoding(false).GetBytes(data);

                System.IO.Stream os = httpWebRequest.GetRequestStream();

                os.Write(corpo, 0, corpo.Length);
                os.Close();
                var response = httpWebRequest.GetResponse();
                System.IO.Stream stream1 = response.GetResponseStream();
                System.IO.StreamReader s = new System.IO.StreamReader(stream1);
                string x = s.ReadToEnd();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static string EscaparJson(string valor)
        {
            if (valor == null)
                return string.Empty;
            StringBuilder sb = new StringBuilder(valor.Length);
            foreach (char c in valor)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    default:
                        if (c < 0x20)
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

    }

}
