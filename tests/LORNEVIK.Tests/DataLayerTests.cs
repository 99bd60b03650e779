using System;
using System.Linq;
using WELMERA;
using WELMERA.Faturamento;
using WELMERA.Fila;
using WELMERA.Impressora;
using Xunit;

namespace LORNEVIK.Tests
{
    /// <summary>
    /// LORNEVIKEntities on the local PostgreSQL (scripts/db.sh): model, provider and schema together.
    /// Each test writes rows of its own, told apart by a fresh tag.
    /// </summary>
    public class DataLayerTests
    {
        static PROJETO NovoProjeto(string tag, DateTime agora)
        {
            var cidade = new CIDADE { CIDADE_NOME = "Cidade " + tag, ESTADO = new ESTADO { ESTADO_NOME = "Estado " + tag, PAIS = new PAIS { PAIS_DESCRICACAO = "Pais " + tag } } };
            return new PROJETO
            {
                PROJETO_NOME = "Projeto " + tag, PROJETO_ATIVO = true, PROJETO_DATA_CADASTRO = agora,
                CLIENTE = new CLIENTE { CLIENTE_NOME = "Cliente " + tag, CLIENTE_ATIVO = true, CLIENTE_DATA_CADASTRO = agora, CIDADE = cidade }
            };
        }

        [Fact]
        public void ImpressoraComFilaLocalEAgrupamento_IdaEVolta()
        {
            var tag = Guid.NewGuid().ToString("N").Substring(0, 10);
            var agora = DateTime.Now;
            var projeto = NovoProjeto(tag, agora);
            var equipamento = new EQUIPAMENTO { EQUIPAMENTO_DESCRICAO = "Equip " + tag, EQUIPAMENTO_ATIVO = true, EQUIPAMENTO_DATA_CADASTRO = agora };
            var fila = new FILA
            {
                FILA_NOME = "Fila " + tag, FILA_ATIVO = true, FILA_DATA_CADASTRO = agora, FILA_DATA_INSTALACAO = agora,
                LOCAL = new LOCAL
                {
                    LOCAL_NOME = "Local " + tag, LOCAL_ATIVO = true, LOCAL_DATA_CADASTRO = agora, CIDADE = projeto.CLIENTE.CIDADE,
                    AGRUPAMENTO = new AGRUPAMENTO { AGRUPAMENTO_DESCRICAO = "Agrup " + tag, AGRUPAMENTO_ATIVO = true, AGRUPAMENTO_DATA_CADASTRO = agora, PROJETO = projeto }
                },
                TIPO_EQUIPAMENTO = new TIPO_EQUIPAMENTO
                {
                    TIPO_EQUIPAMENTO_NOME = "Tipo " + tag, TIPO_EQUIPAMENTO_DATA_CADASTRO = agora, TIPO_EQUIPAMENTO_QTDE_CONTRATADA = 1, EQUIPAMENTO = equipamento,
                    CONTRATO = new CONTRATO
                    {
                        CONTRATO_NUMERO = tag, CONTRATO_ATIVO = true, CONTRATO_DATA_CADASTRO = agora, CONTRATO_INICIO = agora, CONTRATO_FIM = agora.AddYears(1),
                        TIPO_CONTRATO_ID = 1, PROJETO = projeto, USUARIO = new USUARIO { USUARIO_LOGIN = "u" + tag, USUARIO_NOME = "Usuario " + tag }
                    }
                },
                IMPRESSORA = new IMPRESSORA
                {
                    IMPRESSORA_IP = "127.0.0.9", IMPRESSORA_REDE = true, IMPRESSORA_ATIVA = true, IMPRESSORA_DATA_CADASTRO = agora, IMPRESSORA_DATA_INSTALACAO = agora,
                    INVENTARIO = new INVENTARIO { INVENTARIO_SERIAL = "S" + tag, INVENTARIO_DATA_CADASTRO = agora, INVENTARIO_EM_USO = true, EQUIPAMENTO = equipamento }
                }
            };

            // The queue and its printer go in together; the printer then points back at its queue,
            // as FilaBL.inserirFila does.
            Assert.True(new FilaDAO().inserirFila(fila));
            var impressora = fila.IMPRESSORA;
            impressora.FILA_ID = fila.FILA_ID;
            Assert.True(new ImpressoraDAO().AtualizarImpressora(impressora));

            var lida = new ImpressoraDAO().obterImpressora(" 127.0.0.9 ", projeto.PROJETO_ID);
            Assert.NotNull(lida);
            Assert.Equal(impressora.IMPRESSORA_ID, lida.IMPRESSORA_ID);
            Assert.Equal("Agrup " + tag, lida.FILA.LOCAL.AGRUPAMENTO.AGRUPAMENTO_DESCRICAO);
            Assert.Equal("S" + tag, lida.INVENTARIO.INVENTARIO_SERIAL);
            Assert.Equal(lida.IMPRESSORA_ID, lida.FILA.IMPRESSORA.IMPRESSORA_ID);
            Assert.Single(lida.FILA.IMPRESSORAs);
        }

        [Fact]
        public void ApagarFaturamento_RemoveOFaturamentoESeusValores()
        {
            var agora = DateTime.Now;
            var faturamento = new FATURAMENTO
            {
                PROJETO = NovoProjeto(Guid.NewGuid().ToString("N").Substring(0, 10), agora), FATURAMENTO_STATUS_ID = 1, FATURAMENTO_ATIVO = true,
                FATURAMENTO_DATA_CADASTRO = agora, FATURAMENTO_DATA_INICIAL = agora.AddMonths(-1), FATURAMENTO_DATA_FINAL = agora, FATURAMENTO_DATA_LIBERADO_APROVACAO = agora
            };
            faturamento.FATURAMENTO_OUTROS_VALOES.Add(new FATURAMENTO_OUTROS_VALOES { FATURAMENTO_OUTROS_VALOES_VALOR = 12.5m, FATURAMENTO_OUTROS_VALOES_ATIVO = true, FATURAMENTO_OUTROS_VALOES_DATA_CADASTRO = agora });
            string erro = null;
            var dao = new FaturamentoDAO();
            Assert.True(dao.inserirFaturamento(faturamento, ref erro), erro);
            Assert.Equal(12.5m, dao.valorTotaOutros(faturamento.FATURAMENTO_ID));

            Assert.True(dao.apagarFaturamento(faturamento.FATURAMENTO_ID, ref erro), erro);
            Assert.Null(dao.obterFaturamento(faturamento.FATURAMENTO_ID));
            Assert.Empty(dao.obterOutrosFat(faturamento.FATURAMENTO_ID));
        }
    }
}
