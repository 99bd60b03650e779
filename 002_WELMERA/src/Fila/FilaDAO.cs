using BraraDor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;

namespace WELMERA.Fila
{
    /// <summary>
    /// Each method opens its own LORNEVIKEntities context and does not dispose it, so entities it
    /// returns stay attached to that context.
    /// </summary>
    public class FilaDAO
    {
        /// <summary>
        /// Returns false on any exception, including validation or database errors, so the caller
        /// cannot tell which failure occurred.
        /// </summary>
        public bool inserirFila(FILA objFila)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();
                DB.FILA.Add(objFila);
                DB.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null both when no queue has this id and when the query throws.
        /// </summary>
        public FILA obterFila(int idFila)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();
                var busca = DB.FILA.Where(p => p.FILA_ID == idFila).FirstOrDefault();
                return busca;

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Looks only at queues whose printer is inactive. An active queue is preferred, and an
        /// inactive one is the fallback, so an active match always wins.
        /// </summary>
        public FILA obterFilaImpDesativada(string serial)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();
                var busca = DB.FILA.Where(p => p.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL == serial && p.FILA_ATIVO == true && p.IMPRESSORA.IMPRESSORA_ATIVA == false).FirstOrDefault();

                if (busca == null)
                    busca = DB.FILA.Where(p => p.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL == serial && p.FILA_ATIVO == false && p.IMPRESSORA.IMPRESSORA_ATIVA == false).FirstOrDefault();
                return busca;

            }
            catch
            {
                return null;
            }
        }
        #region métodos get
        /// <summary>
        /// Returns only active queues. On failure it overwrites the text file with the message and
        /// inner exception, then returns null rather than an empty list.
        /// </summary>
        public List<FILA> obterFilas()
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();
                var filas = DB.FILA.Where(p => p.FILA_ATIVO == true).ToList();

                return filas;

            }
            catch (Exception e)
            {
                String erro = e.Message + " - " + e.InnerException;
                File.WriteAllText("C:\\Dradanix\\errot.txt", erro);
                return null;
            }
        }

        /// <summary>
        /// An unknown id makes fila null, and the resulting exception is caught, so this returns
        /// false.
        /// </summary>
        public bool desativarFila(int idFila, DateTime dtRetirada) {
			try
			{
                LORNEVIKEntities DB = new LORNEVIKEntities();

				var fila = DB.FILA.Where(p => p.FILA_ID == idFila).FirstOrDefault();
				fila.FILA_ATIVO = false;
                fila.FILA_DATA_RETIRADA = dtRetirada;
                DB.SaveChanges();
				return true;
			} catch {
				return false;
			}
		}

        /// <summary>
        /// A null dtRetirada leaves the stored removal date unchanged, because there is no way to
        /// clear it here. Name, note, printer and cost centre are always overwritten, even with
        /// null.
        /// </summary>
        public bool AtualizaFila(int idFila, DateTime? dtRetirada, int idImpressora, string nome, int? centrocusto, string observacao)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();

                var fila = DB.FILA.Where(p => p.FILA_ID == idFila).FirstOrDefault();
                if (fila != null)
                {
                    if (dtRetirada.HasValue)
                        fila.FILA_DATA_RETIRADA = dtRetirada.Value;
                    fila.FILA_NOME = nome;
                    fila.FILA_OBSERVACAO = observacao;
                    fila.IMPRESSORA_ID = idImpressora;
                    fila.CENTRO_CUSTO_CLIENTE_ID = centrocusto;
                    DB.SaveChanges();
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Selects queues that overlap the period. For example, with a period from the 1st to the
        /// 31st, a queue installed on the 15th and removed on the 10th of the next month is
        /// included. One removed exactly on the 1st is not, because both bounds are strict. A null
        /// FILA_FATURA counts as billable.
        /// </summary>
        public List<FILA> ObterFilasFaturamento(int idContrato, DateTime dtInicio, DateTime dtFim)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();

                var filas = DB.FILA.Where(p => p.TIPO_EQUIPAMENTO.CONTRATO_ID == idContrato &&
                    p.FILA_DATA_INSTALACAO < dtFim && 
                    (p.FILA_DATA_RETIRADA == null || p.FILA_DATA_RETIRADA > dtInicio) && 
                    (p.FILA_FATURA == null || p.FILA_FATURA == true)).ToList();

                return filas;
            }
            catch
            {
                return null;
            }
        }

        public List<FILA> ObterFilasAgrupamento(int idAgrupamento)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();

                // Group 19 also takes in every active queue of equipment type 98, whatever its
                // location.
                if (idAgrupamento == 19)
                {
                    var filasAgrupamento = DB.FILA.Where(p => (p.LOCAL.AGRUPAMENTO.AGRUPAMENTO_ID == idAgrupamento || p.TIPO_EQUIPAMENTO_ID == 98) && p.FILA_ATIVO == true).Distinct().ToList();
                    return filasAgrupamento;
                }
                else
                {
                    var filasAgrupamento = DB.FILA.Where(p => p.LOCAL.AGRUPAMENTO.AGRUPAMENTO_ID == idAgrupamento && p.FILA_ATIVO == true).ToList();
                    return filasAgrupamento;
                }
            }
            catch
            {
                return null;
            }
        }

        public bool AtualizarFilaGrid(int idFila, string FilaNome, int idLocal, int? CentroCusto)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();

                var fila = DB.FILA.Where(p => p.FILA_ID == idFila).FirstOrDefault();
                if (fila != null)
                {
                    fila.FILA_NOME = FilaNome;
                    fila.LOCAL_ID = idLocal;
                    fila.CENTRO_CUSTO_CLIENTE_ID = CentroCusto;
                    DB.SaveChanges();
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// qtdeDias is not used, so the cut-off comes only from dtDesde. A queue qualifies when its
        /// printer has no physical meter reading after dtDesde. Readings are counted only for
        /// printers whose queue is active in the same project.
        /// </summary>
        public List<FILA> ObterFilasSemBilhetagem(int qtdeDias, int idProjeto, DateTime dtDesde)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();

                var filasSemBilhetagem = DB.FILA.Where(f => f.LOCAL.AGRUPAMENTO.PROJETO_ID == idProjeto && f.FILA_ATIVO == true && f.IMPRESSORA.IMPRESSORA_ATIVA == true && !DB.CONTADOR_FISICO.Where(c => c.IMPRESSORA.FILA.LOCAL.AGRUPAMENTO.PROJETO_ID == idProjeto && c.IMPRESSORA.FILA.FILA_ATIVO == true && c.IMPRESSORA.IMPRESSORA_ATIVA == true && c.CONTADOR_FISICO_DATA > dtDesde).Select(c => c.IMPRESSORA_ID).Any(impressora_id => impressora_id == f.IMPRESSORA_ID)).Distinct().ToList();

                return filasSemBilhetagem;

            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// A null idProjeto returns every queue, inactive ones included. A given project keeps only
        /// active queues. The LOCAL field carries the group description, not the location name.
        /// </summary>
        public List<BraraDor.IMPLANTADO> obterImplantado(int? idProjeto)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();
                var implantados = (from M in DB.FILA
                                   where (idProjeto == null || (M.LOCAL.AGRUPAMENTO.PROJETO_ID == idProjeto && M.FILA_ATIVO == true))
                                   select new BraraDor.IMPLANTADO()
                                   {
                                       PROJETO = M.LOCAL.AGRUPAMENTO.PROJETO.PROJETO_NOME,
                                       AGRUPAMENTO = M.LOCAL.AGRUPAMENTO.AGRUPAMENTO_DESCRICAO,
                                       DATA_INSTALACAO = M.FILA_DATA_INSTALACAO,
                                       EQUIPAMENTO = M.IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO,
                                       LOCAL = M.LOCAL.AGRUPAMENTO.AGRUPAMENTO_DESCRICAO,
                                       BAIRRO = M.LOCAL.LOCAL_BAIRRO,
                                       CEP = M.LOCAL.LOCAL_CEP,
                                       CIDADE = M.LOCAL.CIDADE.CIDADE_NOME,
                                       COMPLEMENTO = M.LOCAL.LOCAL_COMPLEMENTO,
                                       ENDERECO = M.LOCAL.LOCAL_ENDERECO,
                                       NUMERO = M.LOCAL.LOCAL_NUMERO,
                                       TIPO = M.LOCAL.LOCAL_TIPO,
                                       FILA = M.FILA_NOME,
                                       IP = M.IMPRESSORA.IMPRESSORA_IP,
                                       SERIAL = M.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL
                                   });

                return implantados.OrderByDescending(p => p.PROJETO).ToList();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public List<EQUIPAMENTOS> obterEquipamentos(int idProjeto)
        {
            try
            {
                LORNEVIKEntities DB = new LORNEVIKEntities();

                // Only printers with logical billing in the project are listed, because this is an
                // inner join. DATA is the latest billing date for each printer.
                var fila = DB.FILA;

                var bilhetadas = from b in DB.BILHETAGEM_LOGICA
                                 where b.PROJETO_ID == idProjeto
                                 group b by new { b.IMPRESSORA_ID } into g
                                 select new
                                 {
                                     g.Key.IMPRESSORA_ID,
                                     Data = g.Max(p => p.BILHETAGEM_LOGICA_DATA)
                                 };


                var equipamentos = (from F in fila
                                    join BL in bilhetadas on F.IMPRESSORA_ID equals BL.IMPRESSORA_ID
                                    where F.LOCAL.AGRUPAMENTO.PROJETO_ID == idProjeto
                                    select new BraraDor.EQUIPAMENTOS()
                                    {
                                        LOCAL = F.LOCAL.LOCAL_NOME,
                                        PROJETO = F.LOCAL.AGRUPAMENTO.PROJETO.PROJETO_NOME,
                                        FILA_NOME = F.FILA_NOME,
                                        ATIVO = (F.FILA_ATIVO == true) ? "ATIVO" : "DESATIVADO",
                                        SERIAL = F.IMPRESSORA.INVENTARIO.INVENTARIO_SERIAL,
                                        DESCRICAO = F.IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_DESCRICAO,
                                        DATA = BL.Data,
                                        PRETO = (F.IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_COLORIDO == true) ? 100 : 62,
                                        CIANO = (F.IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_COLORIDO == true) ? 54 : 0,
                                        MAGENTA = (F.IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_COLORIDO == true) ? 47 : 0,
                                        AMARELO = (F.IMPRESSORA.INVENTARIO.EQUIPAMENTO.EQUIPAMENTO_COLORIDO == true) ? 45 : 0
                                    }).ToList();

                return equipamentos;
            }
            catch
            {
                return null;
            }
        }
        #endregion
    }
}
