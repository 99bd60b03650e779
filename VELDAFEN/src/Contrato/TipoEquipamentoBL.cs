/*
 * Builds and updates a TIPO_EQUIPAMENTO aggregate for a contract, made of the type, a
 * TIPO_EQUIPAMENTO_LOCACAO monthly rental row and one TIPO_EQUIPAMENTO_VALOR_IMPRESSAO row per
 * print type and paper size pair. MONO, COLOR and DUPLEX flags are derived from the print type
 * ids. Insert builds the whole graph in memory and passes it to TipoEquipamentoDAO in one call.
 * Update loads the stored type, saves rental and print rows one at a time through a single DAO,
 * then saves the type. The remaining methods forward to a new DAO.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraraDor;
using WELMERA.Contrato;
using WELMERA;

namespace VELDAFEN.Contrato
{
    public class TipoEquipamentoBL
    {
        /// <summary>
        /// Returns whatever int inserirTipoEquipamento gives back. An empty lista adds no print
        /// rows and leaves all three flags at their default.
        /// </summary>
        public int inserirTipoEquipamentoCompleto(int idContrato, string nome, int Qtde, decimal ValorAulguel, int idEquipamento, List<EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL_DESCRICAO> lista)
        {
            TIPO_EQUIPAMENTO tipoEqui = new TIPO_EQUIPAMENTO();
            tipoEqui.CONTRATO_ID = idContrato;
            tipoEqui.EQUIPAMENTO_ID = idEquipamento;
            tipoEqui.TIPO_EQUIPAMENTO_ATIVO = true;
            tipoEqui.TIPO_EQUIPAMENTO_DATA_CADASTRO = DateTime.Now;
            tipoEqui.TIPO_EQUIPAMENTO_NOME = nome;
            tipoEqui.TIPO_EQUIPAMENTO_QTDE_CONTRATADA = Qtde;

            TIPO_EQUIPAMENTO_LOCACAO tipoEquiLoca = new TIPO_EQUIPAMENTO_LOCACAO();
            tipoEquiLoca.TIPO_EQUIPAMENTO_LOCACAO_ATIVO = true;
            tipoEquiLoca.TIPO_EQUIPAMENTO_LOCACAO_DATA_CADASTRO = DateTime.Now;
            tipoEquiLoca.TIPO_EQUIPAMENTO_LOCACAO_VALOR_MENSAL = ValorAulguel;
            tipoEqui.TIPO_EQUIPAMENTO_LOCACAO.Add(tipoEquiLoca);

            foreach (EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL_DESCRICAO item in lista)
            {
                // Ids 1 and 2 set mono, 3 and 4 set color, and 2 and 4 also set duplex. Flags are
                // only ever set to true, so a lista holding ids 2 and 3 gives mono, color and
                // duplex all true.
                if (item._idTipoImpressao == 1 || item._idTipoImpressao == 2) tipoEqui.TIPO_EQUIPAMENTO_MONO = true;
                if (item._idTipoImpressao == 3 || item._idTipoImpressao == 4) tipoEqui.TIPO_EQUIPAMENTO_COLOR = true;
                if (item._idTipoImpressao == 2 || item._idTipoImpressao == 4) tipoEqui.TIPO_EQUIPAMENTO_DUPLEX = true;

                TIPO_EQUIPAMENTO_VALOR_IMPRESSAO tipoEquiImpres = new TIPO_EQUIPAMENTO_VALOR_IMPRESSAO();
                tipoEquiImpres.TAMANHO_PAPEL_ID = item._idTamanhoPapel;
                tipoEquiImpres.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ATIVO = true;
                tipoEquiImpres.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_DATA_CADASTRO = DateTime.Now;
                tipoEquiImpres.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_VALOR_MILHEIRO = item._valor;
                tipoEquiImpres.TIPO_IMPRESSAO_ID = item._idTipoImpressao;
                tipoEquiImpres.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_VOLUME = item._volume;
                tipoEqui.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.Add(tipoEquiImpres);
            }

            return new TipoEquipamentoDAO().inserirTipoEquipamento(tipoEqui);
        }

        /// <summary>
        /// Any exception during loading or saving is caught and returned as false. If
        /// obterTipoEquipamento yields null, the first assignment throws and the method returns
        /// false.
        /// </summary>
        public bool atualizarTipoEquipamentoCompleto(int idContrato, int idTipoEquipamento, string nome, int Qtde, decimal ValorAulguel, int idEquipamento, List<EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL_DESCRICAO> lista)
        {
            try
            {
                TipoEquipamentoDAO dao = new TipoEquipamentoDAO();
                TIPO_EQUIPAMENTO tipoEqui = obterTipoEquipamento(idTipoEquipamento);
                // TIPO_EQUIPAMENTO_DATA_CADASTRO is not reassigned, so the stored registration
                // date is kept.
                tipoEqui.CONTRATO_ID = idContrato;
                tipoEqui.EQUIPAMENTO_ID = idEquipamento;
                tipoEqui.TIPO_EQUIPAMENTO_ATIVO = true;
                tipoEqui.TIPO_EQUIPAMENTO_NOME = nome;
                tipoEqui.TIPO_EQUIPAMENTO_QTDE_CONTRATADA = Qtde;

                // Only the first rental row is edited and saved directly. When none exists, the
                // new row is only added to the collection and is left to the later
                // atualizarTipoEquipamento call.
                if (tipoEqui.TIPO_EQUIPAMENTO_LOCACAO.Count() > 0)
                {
                    TIPO_EQUIPAMENTO_LOCACAO tipoEquiLoca = tipoEqui.TIPO_EQUIPAMENTO_LOCACAO.FirstOrDefault();

                    tipoEquiLoca.TIPO_EQUIPAMENTO_LOCACAO_ATIVO = true;
                    tipoEquiLoca.TIPO_EQUIPAMENTO_LOCACAO_VALOR_MENSAL = ValorAulguel;

                    dao.AtualizarTipoEquipamentoLocacao(tipoEquiLoca);
                }
                else
                {
                    TIPO_EQUIPAMENTO_LOCACAO tipoEquiLoca = new TIPO_EQUIPAMENTO_LOCACAO();
                    tipoEquiLoca.TIPO_EQUIPAMENTO_LOCACAO_ATIVO = true;
                    tipoEquiLoca.TIPO_EQUIPAMENTO_LOCACAO_DATA_CADASTRO = DateTime.Now;
                    tipoEquiLoca.TIPO_EQUIPAMENTO_LOCACAO_VALOR_MENSAL = ValorAulguel;
                    tipoEqui.TIPO_EQUIPAMENTO_LOCACAO.Add(tipoEquiLoca);
                }

                foreach (EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL_DESCRICAO item in lista)
                {
                    // Flags already true on the stored type stay true, because this loop can set
                    // them but never clears them.
                    if (item._idTipoImpressao == 1 || item._idTipoImpressao == 2) tipoEqui.TIPO_EQUIPAMENTO_MONO = true;
                    if (item._idTipoImpressao == 3 || item._idTipoImpressao == 4) tipoEqui.TIPO_EQUIPAMENTO_COLOR = true;
                    if (item._idTipoImpressao == 2 || item._idTipoImpressao == 4) tipoEqui.TIPO_EQUIPAMENTO_DUPLEX = true;

                    // Matches only an active row with the same print type and paper size. A pair
                    // whose row was deactivated gets a new row instead of being reactivated.
                    // Stored rows whose pair is absent from lista are left unchanged.
                    TIPO_EQUIPAMENTO_VALOR_IMPRESSAO tipoEquiImpres = tipoEqui.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.Where(tp => tp.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ATIVO && item._idTipoImpressao == tp.TIPO_IMPRESSAO_ID && item._idTamanhoPapel == tp.TAMANHO_PAPEL_ID).FirstOrDefault();

                    if (tipoEquiImpres == null)
                    {
                        tipoEquiImpres = new TIPO_EQUIPAMENTO_VALOR_IMPRESSAO();
                        tipoEquiImpres.TAMANHO_PAPEL_ID = item._idTamanhoPapel;
                        tipoEquiImpres.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ATIVO = true;
                        tipoEquiImpres.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_DATA_CADASTRO = DateTime.Now;
                        tipoEquiImpres.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_VALOR_MILHEIRO = item._valor;
                        tipoEquiImpres.TIPO_IMPRESSAO_ID = item._idTipoImpressao;
                        // The new row is inserted directly through the DAO rather than through the
                        // collection, so it needs the type's id set here.
                        tipoEquiImpres.TIPO_EQUIPAMENTO_ID = tipoEqui.TIPO_EQUIPAMENTO_ID;
                        tipoEquiImpres.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_VOLUME = item._volume;
                        dao.inserirTipoEquipamentoImpressao(tipoEquiImpres);
                    }
                    else
                    {
                        tipoEquiImpres.TAMANHO_PAPEL_ID = item._idTamanhoPapel;
                        tipoEquiImpres.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ATIVO = true;
                        tipoEquiImpres.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_VALOR_MILHEIRO = item._valor;
                        tipoEquiImpres.TIPO_IMPRESSAO_ID = item._idTipoImpressao;
                        tipoEquiImpres.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_VOLUME = item._volume;
                        dao.atualizarTipoEquipamentoImpressao(tipoEquiImpres);
                    }
                }


                // The overall result depends only on this final save; the earlier rental and print
                // row calls do not affect the return value.
                if (dao.atualizarTipoEquipamento(tipoEqui))
                {
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public TIPO_EQUIPAMENTO obterTipoEquipamento(int idTipoEquipamento)
        {
            return new TipoEquipamentoDAO().obterTipoEquipamento(idTipoEquipamento);
        }

        public List<TIPO_EQUIPAMENTO> obterTipoEquipamentos(int? idContrato)
        {
            return new TipoEquipamentoDAO().obterTipoEquipamentos(idContrato, null);
        }

        public List<TIPO_EQUIPAMENTO> obterTipoEquipamentos(int idProjeto, string modelo)
        {
            return new TipoEquipamentoDAO().obterTipoEquipamentos(idProjeto, modelo);
        }

        public List<TIPO_EQUIPAMENTO> obterTipoEquipamentosCombo(int idContrato)
        {
            // The (int?) cast gives the null a type, so the call binds to an overload whose second
            // parameter is int? and passes no equipment filter.
            List<TIPO_EQUIPAMENTO> lista = new WELMERA.Contrato.TipoEquipamentoDAO().obterTipoEquipamentos(idContrato, (int?)null);
            foreach (var item in lista)
            {
                // Renames each returned entity in memory for display. For example, name "A" with
                // EQUIPAMENTO_DESCRICAO "B" becomes "A - B". Each item needs EQUIPAMENTO loaded,
                // otherwise this line throws.
                item.TIPO_EQUIPAMENTO_NOME = item.TIPO_EQUIPAMENTO_NOME + " - " + item.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO;
            }
            return lista;
        }


        public List<TIPO_EQUIPAMENTO> obterTipoEquipamentos(int? idContrato, int? idEquipamento)
        {
            return new TipoEquipamentoDAO().obterTipoEquipamentos(idContrato, idEquipamento);
        }

        public bool desativarTipoEquipamento(int idTipoEquipamento)
        {
            return new TipoEquipamentoDAO().desativarTipoEquipamento(idTipoEquipamento);
        }

        public bool AtualizarContrato(TIPO_EQUIPAMENTO objTipoEquipamento)
        {
            return false;
        }


        public TIPO_EQUIPAMENTO_LOCACAO obterTipoEquipamentoLoca(int idTipoEquipamento)
        {
            return new TipoEquipamentoDAO().obterTipoEquipamentoLoca(idTipoEquipamento);
        }

        public List<TIPO_EQUIPAMENTO_VALOR_IMPRESSAO> obterTipoEquipamentoImpressao(int idTipoEquipamento)
        {
            return new TipoEquipamentoDAO().obterTipoEquipamentoImpressao(idTipoEquipamento);
        }

        public List<TIPO_EQUIPAMENTO_VALOR_IMPRESSAO> obterTipoEquipamentoImpressao(int idProjeto,int? idContrato)
        {
            return new TipoEquipamentoDAO().obterTipoEquipamentoImpressao(idProjeto,idContrato);
        }

        /// <summary>
        /// Loads the type's print rows and takes the first one with the given paper size and print
        /// type, active or not, then deactivates it by id. If nothing matches, x is null, and the
        /// resulting exception is caught and returned as false.
        /// </summary>
        public bool DesativarTipoImpressaoMil(int idTipoEquipamento, int idTamanho, int idTipo)
        {
            try
            {
                List<TIPO_EQUIPAMENTO_VALOR_IMPRESSAO> lista = obterTipoEquipamentoImpressao(idTipoEquipamento);
                var x = lista.Where(a => a.TAMANHO_PAPEL_ID == idTamanho && a.TIPO_IMPRESSAO_ID == idTipo).FirstOrDefault();

                return new TipoEquipamentoDAO().DesativarTipoImpressaoMil(x.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ID);
            }
            catch
            {
                return false;
            }
        }
    }
}
