using System;

namespace VELDAFEN.Faturamento
{
    /// <summary>
    /// Ids used by the billing report: counter types (TIPO_CONTADOR_ID), print types
    /// (TIPO_IMPRESSAO_ID), paper sizes (TAMANHO_PAPEL_ID) and the pay-per-print contract
    /// (CONTRATO_ID 56, billed by its period dates).
    /// </summary>
    public class FaturamentoConstantesBL
    {
        public enum TipoContadores
        {
            Monocromatico = 1,
            Color = 3,
            MonocromaticoA3 = 4,
            ColorA3 = 5
        }

        public enum TipoImpressao
        {
            Monocromatico = 1,
            Color = 3
        }

        public enum TamanhoPapel
        {
            A4 = 1,
            A3 = 2
        }

        public enum ContratosAdesao
        {
            PayPerPrint = 56
        }
    }
}
