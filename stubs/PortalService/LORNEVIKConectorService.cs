// Stand-in for the portal's SOAP service: the four operations the physical meter calls, each done by the library (VELDAFEN).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using VELDAFEN.Impressora;
using VELDAFEN.Implantacao;
using VELDAFEN.LORNEVIKConector;
using VELDAFEN.Seguranca;

namespace PortalService
{
    public class LORNEVIKConectorService : ILORNEVIKConectorSoap
    {
        /// <summary>Folder where WriteBinarFile saves the files ("PastaArquivos" setting, default "arquivos").</summary>
        public static string PastaArquivos
        {
            get { return Path.GetFullPath(ConfigurationManager.AppSettings["PastaArquivos"] ?? "arquivos"); }
        }

        public IMPRESSORA_WEB_NEW[] ListarImpressorasNew(int idBilhetador)
        {
            List<BraraDor.IMPRESSORA_WEB_NEW> lista = new ImpressoraBL().ObterImpressrasBilhetadorNew(idBilhetador);
            Console.WriteLine("ListarImpressorasNew(" + idBilhetador + "): " + lista.Count + " impressora(s)");
            return lista.Select(i => new IMPRESSORA_WEB_NEW
            {
                _impressora_IP = i._impressora_IP,
                _impressora_serial = i._impressora_serial,
                _impressora_color = i._impressora_color,
                _impressora_A3 = i._impressora_A3,
                _impressora_multi = i._impressora_multi,
                _impressora_pagina_html = i._impressora_pagina_html,
                _contadores = i._contadores.Select(c => new CONTADORES_WEB_NEW
                {
                    _oid = c._oid,
                    _tipo_contador = c._tipo_contador,
                    _tipo_busca = c._tipo_busca
                }).ToArray(),
                _consumiveis = i._consumiveis.Select(c => new CONSUMIVEL_WEB_NEW
                {
                    _descricao = c._descricao,
                    _busca = c._busca,
                    _html_consumivel = c._html_consumivel,
                    _oid_max = c._oid_max,
                    _oid_level = c._oid_level,
                    _oid_paginas = c._oid_paginas,
                    _oid_rendimento = c._oid_rendimento,
                    _oid_serial = c._oid_serial,
                    _oid_descricao = c._oid_descricao,
                    _toner = c._toner,
                    _tipo_busca = c._tipo_busca,
                    _id_consumivel = c._id_consumivel
                }).ToArray()
            }).ToArray();
        }

        public void WriteBinarFile(byte[] f, string fileName)
        {
            Directory.CreateDirectory(PastaArquivos);
            string arquivo = Path.Combine(PastaArquivos, Path.GetFileName(fileName));
            File.WriteAllBytes(arquivo, f);
            Console.WriteLine("WriteBinarFile: " + arquivo + " (" + f.Length + " bytes)");
        }

        public void EnviarLog(int idBilhetador, string log, DateTime dtEvento, string Evento)
        {
            bool gravou = new LogBL().EscreverLogWS(idBilhetador, log, dtEvento, Evento);
            Console.WriteLine("EnviarLog(" + idBilhetador + ", " + Evento + "): " + (gravou ? "gravado" : "falhou"));
        }

        public VELDAFEN.LORNEVIKConector.BILHETADOR_WEB ObterBilhetador(int idBilhetador)
        {
            BraraDor.BILHETADOR_WEB obj = new BilhetadorBL().obterBilhetador(idBilhetador);
            Console.WriteLine("ObterBilhetador(" + idBilhetador + ")");
            return new VELDAFEN.LORNEVIKConector.BILHETADOR_WEB
            {
                _envia_dados = obj._envia_dados,
                _tempoEnvio = obj._tempoEnvio,
                _monitorar_impressora = obj._monitorar_impressora,
                _capturar_HTML = obj._capturar_HTML,
                _tempoMonitoramento = obj._tempoMonitoramento,
                _enviarLog = obj._enviarLog
            };
        }
    }
}
