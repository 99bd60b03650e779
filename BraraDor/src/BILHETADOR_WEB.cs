/*
 * Carries settings for one bilhetador as public fields. The three-argument constructor sets the
 * id, version and send flag, and the rest stay false or 0 until assigned directly.
 */
namespace BraraDor
{
    public class BILHETADOR_WEB
    {
        public int _bilhetador_id;
        public string _versao;
        public bool _envia_dados;
        public int _tempoEnvio;
        public bool _monitorar_impressora;
        public bool _capturar_HTML;
        public int _tempoMonitoramento;
        public bool _enviarLog;

        public BILHETADOR_WEB(int BILHETADOR_ID, string VERSAO, bool ENVIA_DADOS)
        {
            _bilhetador_id = BILHETADOR_ID;
            _versao = VERSAO;
            _envia_dados = ENVIA_DADOS;
        }
        public BILHETADOR_WEB() { }
    }
}
