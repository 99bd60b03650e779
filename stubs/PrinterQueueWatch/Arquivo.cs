// Stand-in for PrinterQueueWatch: reads the key=value files of the spool folder (printer description and job files).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;

namespace PrinterQueueWatch
{
    internal static class Arquivo
    {
        /// <summary>The printer description file inside each printer folder.</summary>
        internal const string Descricao = "printer.ini";

        /// <summary>Job files end with this extension.</summary>
        internal const string ExtensaoJob = "*.job";

        /// <summary>The spool folder from appSettings "PastaSpool"; a relative path is taken from the program's folder.</summary>
        internal static string PastaSpool()
        {
            string pasta = ConfigurationManager.AppSettings["PastaSpool"];
            if (string.IsNullOrEmpty(pasta))
                return null;
            return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, pasta));
        }

        /// <summary>Reads key=value lines; keys are case-insensitive, blank lines and lines starting with # are skipped.</summary>
        internal static Dictionary<string, string> Ler(string caminho)
        {
            var valores = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (!File.Exists(caminho))
                return valores;
            foreach (string linha in File.ReadAllLines(caminho))
            {
                string l = linha.Trim();
                int igual = l.IndexOf('=');
                if (l.Length == 0 || l.StartsWith("#") || igual <= 0)
                    continue;
                valores[l.Substring(0, igual).Trim()] = l.Substring(igual + 1).Trim();
            }
            return valores;
        }

        internal static string Texto(Dictionary<string, string> valores, string chave, string padrao)
        {
            string v;
            return valores.TryGetValue(chave, out v) ? v : padrao;
        }

        internal static int Inteiro(Dictionary<string, string> valores, string chave, int padrao)
        {
            int n;
            return int.TryParse(Texto(valores, chave, null), out n) ? n : padrao;
        }

        internal static bool Logico(Dictionary<string, string> valores, string chave)
        {
            string v = Texto(valores, chave, "").ToLowerInvariant();
            return v == "true" || v == "1" || v == "yes" || v == "sim";
        }
    }
}
