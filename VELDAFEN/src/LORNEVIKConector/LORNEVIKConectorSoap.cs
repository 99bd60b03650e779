using System;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace VELDAFEN.LORNEVIKConector {

    /// <summary>
    /// The portal's SOAP 1.1 service (moabconector.asmx) as the collector calls it. Messages use
    /// the data-contract serializer and the http://tempuri.org/ namespace of the wire types in
    /// Reference.cs; each SOAPAction is the namespace plus the operation name.
    /// </summary>
    [ServiceContract(Namespace="http://tempuri.org/")]
    public interface ILORNEVIKConectorSoap {

        [OperationContract(Action="http://tempuri.org/ListarImpressorasNew")]
        IMPRESSORA_WEB_NEW[] ListarImpressorasNew(int idBilhetador);

        [OperationContract(Action="http://tempuri.org/WriteBinarFile")]
        void WriteBinarFile(byte[] f, string fileName);

        [OperationContract(Action="http://tempuri.org/EnviarLog")]
        void EnviarLog(int idBilhetador, string log, DateTime dtEvento, string Evento);

        [OperationContract(Action="http://tempuri.org/ObterBilhetador")]
        BILHETADOR_WEB ObterBilhetador(int idBilhetador);
    }

    /// <summary>
    /// Client of the portal service. The endpoint (address and basicHttpBinding) comes from the
    /// client endpoint named "LORNEVIKConectorSoap" in the program's config; callers replace the
    /// address from the "Endereco" setting.
    /// </summary>
    public partial class LORNEVIKConectorSoapClient : ClientBase<ILORNEVIKConectorSoap>, ILORNEVIKConectorSoap {

        public LORNEVIKConectorSoapClient() : base("LORNEVIKConectorSoap") {
        }

        public IMPRESSORA_WEB_NEW[] ListarImpressorasNew(int idBilhetador) {
            return base.Channel.ListarImpressorasNew(idBilhetador);
        }

        public void WriteBinarFile(byte[] f, string fileName) {
            base.Channel.WriteBinarFile(f, fileName);
        }

        public void EnviarLog(int idBilhetador, string log, DateTime dtEvento, string Evento) {
            base.Channel.EnviarLog(idBilhetador, log, dtEvento, Evento);
        }

        public BILHETADOR_WEB ObterBilhetador(int idBilhetador) {
            return base.Channel.ObterBilhetador(idBilhetador);
        }
    }

    /// <summary>
    /// Wire contract for a collector's settings as ObterBilhetador returns them. Elements the
    /// contract does not know are kept in ExtensionData.
    /// </summary>
    [DataContract(Name="BILHETADOR_WEB", Namespace="http://tempuri.org/")]
    public class BILHETADOR_WEB : IExtensibleDataObject {

        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember]
        public bool _envia_dados { get; set; }

        [DataMember]
        public int _tempoEnvio { get; set; }

        [DataMember]
        public bool _monitorar_impressora { get; set; }

        [DataMember]
        public bool _capturar_HTML { get; set; }

        [DataMember]
        public int _tempoMonitoramento { get; set; }

        [DataMember]
        public bool _enviarLog { get; set; }
    }
}
