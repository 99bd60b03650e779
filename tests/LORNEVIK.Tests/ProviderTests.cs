/*
 * Tests ChamadoDAO queries and writes against the database using rows created per test.
 * NovoCenario saves a project, site, inventory item, ticket type and requester in one SaveChanges,
 * which fills in their generated keys. NovoChamado then inserts tickets through the DAO using
 * those keys. Each test calls one DAO query or write sequence and compares the result with values
 * built from the scenario's tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELMERA;
using WELMERA.Chamados;
using WELMERA.Seguranca;
using Xunit;

namespace LORNEVIK.Tests
{
    /// <summary>
    /// Query shapes the PostgreSQL provider (stubs/EntityFramework6.Npgsql) has to write right, reached through
    /// the DAOs: navigations projected into a DTO, grouping, list filters on a view, insert/update/delete with
    /// generated keys, a function import. Each test works on tickets of its own under a fresh tag.
    /// </summary>
    public class ProviderTests
    {
        /// <summary>
        /// Keeps the saved entities so tests can read the keys the database generated for them.
        /// </summary>
        sealed class Cenario
        {
            public string Tag;
            public PROJETO Projeto;
            public LOCAL Local;
            public INVENTARIO Inventario;
            public TIPO_CHAMADO Tipo;
            public USUARIO Solicitante;
        }

        // Project, site, inventory item, ticket type and requester, saved together.
        static Cenario NovoCenario()
        {
            // Ten hex characters of a new GUID make every name, login and serial unique to this
            // scenario.
            var tag = Guid.NewGuid().ToString("N").Substring(0, 10);
            var agora = DateTime.Now;
            // One city object is shared by client and site, so a single CIDADE row is stored.
            var cidade = new CIDADE { CIDADE_NOME = "Cidade " + tag, ESTADO = new ESTADO { ESTADO_NOME = "Estado " + tag, PAIS = new PAIS { PAIS_DESCRICACAO = "Pais " + tag } } };
            // The project is never added directly; it is saved through the site's AGRUPAMENTO,
            // because adding an entity also adds the graph it references.
            var projeto = new PROJETO
            {
                PROJETO_NOME = "Projeto " + tag, PROJETO_ATIVO = true, PROJETO_DATA_CADASTRO = agora,
                CLIENTE = new CLIENTE { CLIENTE_NOME = "Cliente " + tag, CLIENTE_ATIVO = true, CLIENTE_DATA_CADASTRO = agora, CIDADE = cidade }
            };
            var c = new Cenario
            {
                Tag = tag,
                Projeto = projeto,
                Local = new LOCAL
                {
                    LOCAL_NOME = "Sede " + tag, LOCAL_TIPO = "Matriz", LOCAL_ATIVO = true, LOCAL_DATA_CADASTRO = agora, CIDADE = cidade,
                    AGRUPAMENTO = new AGRUPAMENTO { AGRUPAMENTO_DESCRICAO = "Agrup " + tag, AGRUPAMENTO_ATIVO = true, AGRUPAMENTO_DATA_CADASTRO = agora, PROJETO = projeto }
                },
                Inventario = new INVENTARIO
                {
                    INVENTARIO_SERIAL = "S" + tag, INVENTARIO_DATA_CADASTRO = agora, INVENTARIO_EM_USO = true,
                    EQUIPAMENTO = new EQUIPAMENTO { EQUIPAMENTO_DESCRICAO = "Equip " + tag, EQUIPAMENTO_ATIVO = true, EQUIPAMENTO_DATA_CADASTRO = agora }
                },
                Tipo = new TIPO_CHAMADO { TIPO_CHAMADO_DESCRICAO = "Tipo " + tag },
                Solicitante = new USUARIO { USUARIO_NOME = "Solicitante " + tag, USUARIO_LOGIN = "s" + tag }
            };
            var db = new LORNEVIKEntities();
            db.LOCAL.Add(c.Local);
            // The new EQUIPAMENTO is saved with the item, and its generated id later fills
            // INVENTARIO.EQUIPAMENTO_ID.
            db.INVENTARIO.Add(c.Inventario);
            db.TIPO_CHAMADO.Add(c.Tipo);
            db.USUARIOs.Add(c.Solicitante);
            db.SaveChanges();
            return c;
        }

        /// <summary>
        /// Passing null for the technician or the site leaves that column null on the ticket.
        /// </summary>
        static CHAMADO NovoChamado(Cenario c, int idStatus, int? idTecnico, LOCAL local)
        {
            var agora = DateTime.Now;
            var chamado = new CHAMADO
            {
                TIPO_CHAMADO_ID = c.Tipo.TIPO_CHAMADO_ID, PROJETO_ID = c.Projeto.PROJETO_ID, USUARIO_ID = c.Solicitante.USUARIO_ID,
                USUARIO_ATENDENTE_ID = idTecnico, CHAMADO_STATUS_ID = idStatus, INVENTARIO_ID = c.Inventario.INVENTARIO_ID,
                LOCAL_ID = local == null ? (int?)null : local.LOCAL_ID, CHAMADO_ATIVO = true, CHAMADO_DESCRICAO = "Chamado " + c.Tag,
                CHAMADO_DATA_CHAMADO = agora, CHAMADO_DATA_ABERTURA = agora, CHAMADO_CHAVE = Guid.NewGuid()
            };
            // The tests later read chamado.CHAMADO_ID, so they rely on the insert writing the
            // generated key back into this object.
            Assert.True(new ChamadoDAO().inserirChamado(chamado, c.Solicitante.USUARIO_ID) > 0);
            return chamado;
        }

        [Fact]
        public void ChamadosDoTecnico_ProjetaNavegacoesNoDto()
        {
            var c = NovoCenario();
            // The requester also acts as the technician, which saves creating a second user.
            var tecnico = c.Solicitante.USUARIO_ID;
            var emAtendimento = NovoChamado(c, 2, tecnico, c.Local);
            // This second ticket has status 6, and the Single below expects it to be left out of
            // the technician's list.
            NovoChamado(c, 6, tecnico, c.Local);

            var w = Assert.Single(new ChamadoDAO().obterListaChamadosTecnico(tecnico));
            Assert.Equal(emAtendimento.CHAMADO_ID, w.CHAMADO_ID);
            Assert.Equal("Sede " + c.Tag, w.LOCAL_NOME);
            Assert.Equal(c.Local.LOCAL_ID, w.LOCAL_ID);
            Assert.Equal("Cidade " + c.Tag, w.LOCAL_CIDADE);
            Assert.Equal("Equip " + c.Tag, w.EQUIPAMENTO);
            Assert.Equal(c.Inventario.EQUIPAMENTO_ID, w.EQUIPAMENTO_ID);
            Assert.Equal("Em Atendimento", w.STATUS_CHAMADO);
            Assert.Equal("Solicitante " + c.Tag, w.SOLICITANTE);
            Assert.Equal("Projeto " + c.Tag, w.PROJETO);
            // IMPRESSORA_SERIAL carries the inventory item's serial.
            Assert.Equal("S" + c.Tag, w.IMPRESSORA_SERIAL);
            Assert.Equal("Chamado " + c.Tag, w.CHAMADO_DESCRICAO);
        }

        [Fact]
        public void ChamadosPorStatus_AgrupaEConta()
        {
            var c = NovoCenario();
            NovoChamado(c, 2, null, c.Local);
            NovoChamado(c, 2, null, null);
            NovoChamado(c, 1, null, null);
            // Statuses 2, 2, 1 and 8 are inserted, but only two groups are expected: the status-8
            // ticket is absent and the two status-2 tickets form one group.
            NovoChamado(c, 8, null, null);

            // Ordering by QTDE_MAQUINAS gives the groups a fixed order (1, then 2) to compare
            // against.
            var grupos = new ChamadoDAO().obterListaChamadosStatus(c.Projeto.PROJETO_ID).OrderBy(g => g.QTDE_MAQUINAS);
            Assert.Equal(new[] { "Aguardando Atendimento:1:1", "Em Atendimento:2:2" },
                         grupos.Select(g => g.EQUIPAMENTO + ":" + g.QTDE_MAQUINAS + ":" + g.QTDE_CHAMADOS));
        }

        [Fact]
        public void Chamado_InsereAtualizaEApaga()
        {
            var c = NovoCenario();
            var chamado = NovoChamado(c, 1, null, null);
            var dao = new ChamadoDAO();

            Assert.True(dao.AtualizarTecnicoChamado(chamado.CHAMADO_ID, c.Solicitante.USUARIO_ID));
            // A span of 2 days, 5 hours and 30 minutes is stored as a 05:30 time and a separate
            // day count of 2, as the next asserts check.
            Assert.True(dao.atualizaTempo(chamado.CHAMADO_ID, DateTime.Now, new TimeSpan(2, 5, 30, 0)));
            var lido = dao.obterChamado(chamado.CHAMADO_CHAVE.ToString());
            Assert.Equal(chamado.CHAMADO_ID, lido.CHAMADO_ID);
            Assert.Equal(c.Solicitante.USUARIO_ID, lido.USUARIO_ATENDENTE_ID);
            Assert.Equal(new TimeSpan(5, 30, 0), lido.CHAMADO_SLA_CALCULADO);
            Assert.Equal(2, lido.CHAMADO_SLA_CALCULADO_DIAS);

            // The apostrophe in the file name makes the name filter in obterChamadosAnexo handle a
            // quote character.
            var anexo = new CHAMADO_ANEXO { CHAMADO_ID = chamado.CHAMADO_ID, CHAMADO_ANEXO_FILE_NAME = "laudo d'agua " + c.Tag + ".pdf", CHAMADO_ANEXO_DATA = DateTime.Now };
            Assert.True(dao.inserirChamadoAnexo(anexo));
            Assert.Equal(anexo.CHAMADO_ANEXO_ID, dao.obterChamadosAnexo(chamado.CHAMADO_ID, anexo.CHAMADO_ANEXO_FILE_NAME).CHAMADO_ANEXO_ID);
            // After the delete, the attachment list for the ticket must be empty.
            Assert.True(dao.ApagarChamadoAnexo(anexo));
            Assert.Empty(dao.obterListaAnexos(chamado.CHAMADO_ID));
        }
    }
}
