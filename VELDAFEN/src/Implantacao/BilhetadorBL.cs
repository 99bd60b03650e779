/*
 * Loads a BILHETADOR record through BilhetadorDAO in one of two ways. Looked up by id, it is
 * copied into a BILHETADOR_WEB with defaults for unset columns. Looked up by project id, the
 * stored entity is returned as is.
 */
using WELMERA;
using WELMERA.Implantacao;
using BraraDor;

namespace VELDAFEN.Implantacao
{
    public class BilhetadorBL
    {

        public BILHETADOR_WEB obterBilhetador(int idBilhetador)
        {
            var obj = new BilhetadorDAO().obterBilhetador(idBilhetador);

            // Null columns fall back to these values: sending and HTML capture on, printer
            // monitoring and log sending off, an empty version and a send time of 10.
            // _tempoMonitoramento is always 2. A null record from the DAO throws here.
            return new BILHETADOR_WEB
            {
                _bilhetador_id = obj.BILHETADOR_ID,
                _envia_dados = obj.BILHETADOR_ENVIAR_ARQUIVO.HasValue ? obj.BILHETADOR_ENVIAR_ARQUIVO.Value : true,
                _versao=string.IsNullOrEmpty(obj.BILHETADOR_VERSAO)?"":obj.BILHETADOR_VERSAO,
                _tempoEnvio = obj.BILHETADOR_TEMPO_ENVIO??10,
                _monitorar_impressora=  obj.BILHETADOR_MONITORAR_IMPRESSORA.HasValue? obj.BILHETADOR_MONITORAR_IMPRESSORA.Value:false,
                _capturar_HTML=obj.BILHETADOR_CAPTURAR_HTML.HasValue?obj.BILHETADOR_CAPTURAR_HTML.Value:true,
                _enviarLog=obj.BILHETADOR_ENVIAR_LOG.HasValue?obj.BILHETADOR_ENVIAR_LOG.Value:false,

                /* Fixo, caso seja tronado um parametro no futuro */
                _tempoMonitoramento=2

            };
        }

        public BILHETADOR obterBilhetadorPrj(int idProjeto)
        {
            var obj = new BilhetadorDAO().obterBilhetadorPrj(idProjeto);

            return obj;
        }

    }
}
