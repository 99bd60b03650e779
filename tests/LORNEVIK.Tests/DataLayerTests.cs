/*
 * Runs LORNEVIKEntities against the database through FaturamentoDAO, checking that deleting a
 * billing run also removes its other values. The test builds a run for a new project named by a
 * fresh tag, attaches one other value of 12.5, and inserts both in a single insert call. It then
 * reads the total back, deletes the run and checks that neither the run nor its values can be
 * found.
 */
using System;
using WELMERA;
using WELMERA.Faturamento;
using Xunit;

namespace LORNEVIK.Tests
{
    /// <summary>
    /// LORNEVIKEntities on the local PostgreSQL (scripts/db.sh): model, provider and schema together.
    /// Each test writes rows of its own, told apart by a fresh tag.
    /// </summary>
    public class DataLayerTests
    {
        [Fact]
        public void ApagarFaturamento_RemoveOFaturamentoESeusValores()
        {
            var agora = DateTime.Now;
            var faturamento = new FATURAMENTO
            {
                PROJETO = Parque.NovoProjeto(Guid.NewGuid().ToString("N").Substring(0, 10)), FATURAMENTO_STATUS_ID = 1, FATURAMENTO_ATIVO = true,
                FATURAMENTO_DATA_CADASTRO = agora, FATURAMENTO_DATA_INICIAL = agora.AddMonths(-1), FATURAMENTO_DATA_FINAL = agora, FATURAMENTO_DATA_LIBERADO_APROVACAO = agora
            };
            // Attached through the run's own collection, so the one insert call writes both rows;
            // the total read back below proves the value was stored.
            faturamento.FATURAMENTO_OUTROS_VALOES.Add(new FATURAMENTO_OUTROS_VALOES { FATURAMENTO_OUTROS_VALOES_VALOR = 12.5m, FATURAMENTO_OUTROS_VALOES_ATIVO = true, FATURAMENTO_OUTROS_VALOES_DATA_CADASTRO = agora });
            string erro = null;
            var dao = new FaturamentoDAO();
            Assert.True(dao.inserirFaturamento(faturamento, ref erro), erro);
            Assert.Equal(12.5m, dao.valorTotaOutros(faturamento.FATURAMENTO_ID));

            // After the delete, both the run and its other values must be gone; an empty list, not
            // null, is expected for the values.
            Assert.True(dao.apagarFaturamento(faturamento.FATURAMENTO_ID, ref erro), erro);
            Assert.Null(dao.obterFaturamento(faturamento.FATURAMENTO_ID));
            Assert.Empty(dao.obterOutrosFat(faturamento.FATURAMENTO_ID));
        }
    }
}
