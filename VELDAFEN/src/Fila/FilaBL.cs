/*
 * Registers, looks up, retires and swaps print queues (FILA), each tied to one active printer
 * record and to its manual physical counter readings. Creating a queue checks the serial against
 * the inventory, the existing printers and the contracted quantity for that equipment model, and
 * only then inserts the queue together with a new printer. After the insert it records the
 * installation readings against the new printer. Retiring a queue or swapping its printer records
 * closing readings before anything is deactivated. The remaining methods pass filters to FilaDAO,
 * and some enrich the rows afterwards with toner readings, colour readings or a period label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using WELMERA;
using VELDAFEN.Impressora;

namespace VELDAFEN.Fila
{
    /// <summary>
    /// The class has no fields, and every method creates its BL or DAO helpers per call, so no
    /// state carries from one call to the next.
    /// </summary>
    public class FilaBL
    {
        /// <summary>
        /// Links the queue to an existing printer by id and runs none of the serial or contract
        /// checks done by the longer overload; it returns whatever the DAO insert returns.
        /// </summary>
        public bool inserirFila(int idTipoEquipamento, int idLocal, int idImpressora, string nome, string observacao, DateTime dtInstalacao)
        {
            WELMERA.FILA fila = new WELMERA.FILA();
            fila.FILA_ATIVO = true;
            fila.FILA_DATA_CADASTRO = DateTime.Now;
            fila.FILA_DATA_INSTALACAO = dtInstalacao;
            fila.FILA_NOME = nome;
            fila.FILA_OBSERVACAO = observacao;
            fila.IMPRESSORA_ID = idImpressora;
            fila.LOCAL_ID = idLocal;
            fila.TIPO_EQUIPAMENTO_ID = idTipoEquipamento;
            return new WELMERA.Fila.FilaDAO().inserirFila(fila);
        }

        /// <summary>
        /// Any early rejection returns false with a message in result. Once the queue is saved,
        /// later messages are appended instead, and the return value then comes from the final
        /// printer update. Any exception before that point is turned into false plus the exception
        /// message.
        /// </summary>
        public bool inserirFila(int idTipoEquipamento, int idContrato, int idLocal, string nome, string observacao, DateTime dtInstalacao, string serial, string IP, int contadorGeral, int? contadorColor, int? contadorA3, int? contadorA3Color, int? CentroCusto, int idUsuario, out string result)
        {
            try
            {
                result = string.Empty;
                // The type supplies the equipment model that the inventory entry, the contracts
                // and the RATs are matched against, and also the colour flag used further down.
                var te = new VELDAFEN.Contrato.TipoEquipamentoBL().obterTipoEquipamento(idTipoEquipamento);
                var inventario = new VELDAFEN.Implantacao.InventarioBL().obterInventario(serial);
                // The checks run in a fixed order: the serial must be in the inventory, no printer
                // may already use it, and the inventory model must equal the type's model; the
                // first failure decides the message.
                if (inventario == null)
                {
                    result += "Não existe esse numero de série em nosso inventário!";
                    return false;
                }
                var impressoraSerial = new VELDAFEN.Impressora.ImpressoraBL().obterImpressora(serial);
                if (impressoraSerial != null)
                {
                    result += "Esta numero de série já esta sendo utilizado por outro equipamento!";
                    return false;
                }
                if (inventario.EQUIPAMENTO_ID != te.EQUIPAMENTO_ID)
                {
                    result = "O equipamento não é compativel com o serial!";
                    return false;
                }
                var local = new VELDAFEN.Local.LocalBL().obterLocal(idLocal);
                // Contracts come from the project of the local's grouping, so every contract in
                // that project counts toward the quantity limit.
                var cons = new VELDAFEN.Contrato.ContratoBL().obterContratos(local.AGRUPAMENTO.PROJETO_ID, default(int?));
                int qtdeContratadaEquipamento = 0;
                int qtdeContratadaEquipamentoJaInstalado = 0;
                foreach (var c in cons)
                {
                    FilaBL fb = new FilaBL();
                    // idProjeto is passed as null, so obterFilas skips the approval branch and
                    // runs the plain DAO query whatever idUsuario is.
                    List<FILA> filas = fb.obterFilas(c.CONTRATO_ID, default(int?), default(int?), default(int?), default(int?), te.EQUIPAMENTO_ID, idLocal, default(bool?), idUsuario);
                    qtdeContratadaEquipamentoJaInstalado += filas.Count;
                    //Verificando se o equipamento esta dentro do contrato
                    var tes = new VELDAFEN.Contrato.TipoEquipamentoBL().obterTipoEquipamentos(c.CONTRATO_ID, te.EQUIPAMENTO_ID);
                    foreach (var t in tes)
                    {
                        qtdeContratadaEquipamento += t.TIPO_EQUIPAMENTO_QTDE_CONTRATADA;
                    }
                }
                // RATs for this local and model not yet turned into a queue also occupy contracted
                // slots.
                var ratAtivado = new VELDAFEN.Implantacao.RatBL().obterRat(null, idLocal, te.EQUIPAMENTO_ID).Where(l => l.RAT_ATIVADO_FILA == false).ToList();
                qtdeContratadaEquipamentoJaInstalado += ratAtivado.Count;
                // With 5 contracted units, 3 existing queues and 2 pending RATs, 5 <= 5 holds and
                // the insert is refused; at least one free slot is required.
                if (qtdeContratadaEquipamento <= qtdeContratadaEquipamentoJaInstalado)
                {
                    result = "Excedeu o numero de equipamentos contratados!";
                    return false;
                }
                // The printer is new and not yet saved; it is reachable only through
                // fila.IMPRESSORA, so the single DAO insert below is the only place it gets
                // stored.
                WELMERA.IMPRESSORA imp = new WELMERA.IMPRESSORA();
                imp.IMPRESSORA_ATIVA = true;
                imp.IMPRESSORA_DATA_CADASTRO = DateTime.Now;
                imp.IMPRESSORA_DATA_INSTALACAO = dtInstalacao;
                imp.IMPRESSORA_IP = IP;
                imp.INVENTARIO_ID = inventario.INVENTARIO_ID;

                WELMERA.FILA fila = new WELMERA.FILA();
                fila.FILA_ATIVO = true;
                fila.FILA_DATA_CADASTRO = DateTime.Now;
                fila.FILA_DATA_INSTALACAO = dtInstalacao;
                fila.FILA_NOME = nome;
                fila.FILA_OBSERVACAO = observacao;
                fila.IMPRESSORA = imp;
                fila.LOCAL_ID = idLocal;
                fila.TIPO_EQUIPAMENTO_ID = te.TIPO_EQUIPAMENTO_ID;
                fila.CENTRO_CUSTO_CLIENTE_ID = CentroCusto;

                var retorno = new WELMERA.Fila.FilaDAO().inserirFila(fila);
                bool inseriuContador = true;
                int erroContador = 0;
                // imp.IMPRESSORA_ID and fila.FILA_ID are read only after a successful insert, so
                // the code relies on that insert having filled them in.
                if (retorno)
                {
                    try
                    {
                        var contFinal = new WELMERA.CONTADOR_FISICO();
                        // The general reading under type 1 is recorded for every new queue; the
                        // colour (3), A3 (4) and A3 colour (5) readings are added only when a
                        // value is given and the model's flag allows it.
                        contFinal.TIPO_CONTADOR_ID = 1;
                        contFinal.IMPRESSORA_ID = imp.IMPRESSORA_ID;
                        contFinal.CONTADOR_FISICO_MANUAL = true;
                        contFinal.CONTADOR_FISICO_DATA_REGISTRO = DateTime.Now;
                        contFinal.CONTADOR_FISICO_DATA = imp.IMPRESSORA_DATA_INSTALACAO;
                        contFinal.CONTADOR_FISICO_QUANTIDADE = contadorGeral;
                        var _cbl = new VELDAFEN.Impressora.ContadorBL();
                        string ipRetorno = "";
                        // inseriuContador is passed as true on every call; the message each insert
                        // writes to ipRetorno is added to result.
                        _cbl.inserirContador(contFinal, inseriuContador, out erroContador, out ipRetorno, idUsuario);
                        result += ipRetorno;
                        // A type with no colour flag set takes no colour reading.
                        if (contadorColor != null && te.TIPO_EQUIPAMENTO_COLOR == true)
                        {
                            var contFinalColor = new WELMERA.CONTADOR_FISICO();
                            contFinalColor.TIPO_CONTADOR_ID = 3;
                            contFinalColor.IMPRESSORA_ID = imp.IMPRESSORA_ID;
                            contFinalColor.CONTADOR_FISICO_MANUAL = true;
                            contFinalColor.CONTADOR_FISICO_DATA_REGISTRO = DateTime.Now;
                            contFinalColor.CONTADOR_FISICO_DATA = imp.IMPRESSORA_DATA_INSTALACAO;
                            contFinalColor.CONTADOR_FISICO_QUANTIDADE = contadorColor;
                            _cbl.inserirContador(contFinalColor, inseriuContador, out erroContador, out ipRetorno, idUsuario);
                            result += ipRetorno;
                        }
                        // The insert does not load imp.INVENTARIO, so the model is read from the
                        // inventory entry found above.
                        if (contadorA3 != null && inventario.EQUIPAMENTO.EQUIPAMENTO_A3 == true)
                        {
                            var contFinalA3 = new WELMERA.CONTADOR_FISICO();
                            contFinalA3.TIPO_CONTADOR_ID = 4;
                            contFinalA3.IMPRESSORA_ID = imp.IMPRESSORA_ID;
                            contFinalA3.CONTADOR_FISICO_MANUAL = true;
                            contFinalA3.CONTADOR_FISICO_DATA_REGISTRO = DateTime.Now;
                            contFinalA3.CONTADOR_FISICO_DATA = imp.IMPRESSORA_DATA_INSTALACAO;
                            contFinalA3.CONTADOR_FISICO_QUANTIDADE = contadorA3;
                            _cbl.inserirContador(contFinalA3, inseriuContador, out erroContador, out ipRetorno, idUsuario);
                            result += ipRetorno;
                        }
                        if (contadorA3Color != null && te.TIPO_EQUIPAMENTO_COLOR == true)
                        {
                            var contFinalA3Color = new WELMERA.CONTADOR_FISICO();
                            contFinalA3Color.TIPO_CONTADOR_ID = 5;
                            contFinalA3Color.IMPRESSORA_ID = imp.IMPRESSORA_ID;
                            contFinalA3Color.CONTADOR_FISICO_MANUAL = true;
                            contFinalA3Color.CONTADOR_FISICO_DATA_REGISTRO = DateTime.Now;
                            contFinalA3Color.CONTADOR_FISICO_DATA = imp.IMPRESSORA_DATA_INSTALACAO;
                            contFinalA3Color.CONTADOR_FISICO_QUANTIDADE = contadorA3Color;
                            _cbl.inserirContador(contFinalA3Color, inseriuContador, out erroContador, out ipRetorno, idUsuario);
                            result += ipRetorno;
                        }

                    }
                    catch
                    {
                        // A failed reading insert does not undo the queue. The message is appended
                        // and the method carries on to the printer update, so it can still return
                        // true.
                        result += "Não foi possivel inserir contador!";
                    }
                    imp.FILA_ID = fila.FILA_ID;
                    // The network flag and IP are passed back unchanged; the call is what links
                    // the printer to the queue id.
                    bool isok = new ImpressoraBL().atualizarImpressora(imp.IMPRESSORA_REDE, imp.IMPRESSORA_IP, fila.FILA_ID, imp.IMPRESSORA_ID, idUsuario);
                    return isok;

                }
                else
                {
                    result = "Nao foi possivel salvar a fila!";
                    return false;
                }
            }
            catch (Exception ex)
            {
                result = "Não foi possivel salvar fila!\n" + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Both lookups by id or serial hand the query straight to FilaDAO.
        /// </summary>
        public WELMERA.FILA obterFila(int idFila)
        {
            return new WELMERA.Fila.FilaDAO().obterFila(idFila);
        }

        public WELMERA.FILA obterFila(string serial)
        {
            return new WELMERA.Fila.FilaDAO().obterFila(serial);
        }

        /// <summary>
        /// Finds the printer by billing id and serial and returns that printer's queue, or null
        /// when no printer matches.
        /// </summary>
        public WELMERA.FILA obterFila(string serial, int idFaturamento)
        {
            IMPRESSORA impressora = new WELMERA.Impressora.ImpressoraDAO().obterImpressora(idFaturamento, serial);
            return impressora == null ? null : impressora.FILA;
        }

        /// <summary>
        /// The approval-filtered query runs only when both idProjeto and idUsuario are given, the
        /// project's approval type is 1 and the user's profile is none of 1, 5 or 24. Every other
        /// case runs the plain query with the same filters and without the user.
        /// </summary>
        public List<WELMERA.FILA> obterFilas(int? idContrato, int? idTipoEquipamento, int? idCliente, int? idProjeto, int? idAgrupamento, int? idEquipamento, int? idLocal, bool? bRede, int? idUsuario)
        {
            if (idProjeto != null && idUsuario != null)
            {
                var proj = new VELDAFEN.Projeto.ProjetoBL().obterProjeto(idProjeto.Value);
                var user = new VELDAFEN.Seguranca.UsuarioBL().ObterUsuario(idUsuario.Value);
                if ((proj.PROJETO_APROVACAO_TIPO == 1) && (user.PERFIL_ID != 1 && user.PERFIL_ID != 5 && user.PERFIL_ID != 24))
                {
                    //regra de controle de aprovacao interna
                    return new WELMERA.Fila.FilaDAO().obterFilasComAprovacao(idContrato, idTipoEquipamento, idCliente,idProjeto, idAgrupamento, idEquipamento, idLocal, bRede, idUsuario.Value);
                }
                else
                {
                    //regra normal
                    return new WELMERA.Fila.FilaDAO().obterFilas(idContrato, idTipoEquipamento, idCliente, idProjeto, idAgrupamento, idEquipamento, idLocal, bRede);
                }
            }
            else
            {
                //regra normal
                return new WELMERA.Fila.FilaDAO().obterFilas(idContrato, idTipoEquipamento, idCliente, idProjeto, idAgrupamento, idEquipamento, idLocal, bRede);
            }
        }
        /// <summary>
        /// Runs the query with no filter arguments.
        /// </summary>
        public List<WELMERA.FILA> obterFilas()
        {
            return new WELMERA.Fila.FilaDAO().obterFilas();
        }


        /// <summary>
        /// The printer is deactivated first, and the queue only if that returns true. A null queue
        /// or any exception gives false, since the lookup is inside the try.
        /// </summary>
        public bool desativarFila(int idFila, DateTime dtretirada)
        {
            try
            {
                var impBL = new ImpressoraBL();
                var fila = obterFila(idFila);
                bool imp = impBL.desativarImpressora(fila.IMPRESSORA_ID, dtretirada);
                if (imp)
                {
                    bool filaret = new WELMERA.Fila.FilaDAO().desativarFila(idFila, dtretirada);
                    return filaret;
                }
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Parses the readings, records the colour and then the general closing reading, and only
        /// after that retires the queue. Result carries the message from the last counter insert,
        /// or one of the fixed messages here.
        /// </summary>
        public bool desativarFila(int idFila, DateTime dtRetirada, string ContadorFinal, string contadorColorRetirada, out string Result, int idUsuario)
        {
            int erros = 0;
            try
            {
                int? Tentradacolor = null;


                //testando contador saida
                int Tcontadorsaida = 0;
                try
                {
                    // Convert.ToInt32 on a null string yields 0, so a null reading passes as 0,
                    // while an empty or non-numeric one is rejected.
                    Tcontadorsaida = Convert.ToInt32(ContadorFinal);
                }
                catch
                {
                    Result = "Favor digitar um contador de saida valido!";
                    return false;
                }
                // The colour reading is optional; when it is empty, Tentradacolor stays null.
                if (string.IsNullOrEmpty(contadorColorRetirada) == false)
                {
                    try
                    {
                        Tentradacolor = Convert.ToInt32(contadorColorRetirada);
                    }
                    catch
                    {
                        Result = "Favor digitar um contador de saida valido!";
                        return false;
                    }
                }
                var fila = obterFila(idFila);
                try
                {
                    var cFC = new WELMERA.CONTADOR_FISICO();
                    cFC.TIPO_CONTADOR_ID = 3;
                    cFC.IMPRESSORA_ID = fila.IMPRESSORA_ID;
                    cFC.CONTADOR_FISICO_MANUAL = true;
                    cFC.CONTADOR_FISICO_QUANTIDADE = Tentradacolor;
                    // The reading is stamped one minute before the next day starts, so a
                    // retirement date of midnight on the 10th gives 23:59 on the 10th.
                    cFC.CONTADOR_FISICO_DATA = dtRetirada.AddDays(1).AddMinutes(-1);
                    // This insert sits in a try with an empty catch, so a failure here never stops
                    // the retirement.
                    new ContadorBL().inserirContador(cFC, true, out erros, out Result, idUsuario);
                }
                catch
                {
                }
                var contadorBl = new WELMERA.CONTADOR_FISICO();
                contadorBl.TIPO_CONTADOR_ID = 1;
                contadorBl.IMPRESSORA_ID = fila.IMPRESSORA_ID;
                contadorBl.CONTADOR_FISICO_MANUAL = true;
                contadorBl.CONTADOR_FISICO_QUANTIDADE = Tcontadorsaida;
                contadorBl.CONTADOR_FISICO_DATA = dtRetirada.AddDays(1).AddMinutes(-1);
                // A return of 0 from the general reading insert stops the method with the message
                // that insert wrote, and nothing is deactivated.
                if (new ContadorBL().inserirContador(contadorBl, true, out erros, out Result, idUsuario) > 0)
                {

                    //contador inserido corretamente vamos verificar se %foi possivel desativar a fila
                    if (desativarFila(idFila, dtRetirada) == true)
                    {
                        if (new ImpressoraBL().desativarImpressora(fila.IMPRESSORA_ID, dtRetirada) == true)
                        {
                            return true;
                        }
                        else
                        {
                            Result = "Não foi possivel retirar a fila!";
                            return false;
                        }
                    }
                    else
                    {
                        Result = "Não foi possivel retirar a fila!";
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                Result = "Não foi possivel retirar a fila!";
                return false;
            }

        }

        public bool AtualizaFila(int idFila, DateTime? dtRetirada, int idImpressora, string nome, int? CentroCusto, string observacao)
        {
            return new WELMERA.Fila.FilaDAO().AtualizaFila(idFila, dtRetirada, idImpressora, nome, CentroCusto, observacao);
        }

        /// <summary>
        /// Parses all four readings before touching any data; the colour readings are optional and
        /// stay null when empty.
        /// </summary>
        public bool RealizaTrocaImpressora(WELMERA.FILA Fila, DateTime dtTroca, string contadorSaida, string contadorColorSaida, string serialentrada, string contadorEntrada, string contadorColorEntrada, string patrimonio, out string Result, int idUsuario)
        {
            try
            {
                int Tcontador = 0;
                int Ttroca = 0;
                int? Tsaidacolor = null;
                int? Tentradacolor = null;


                //testando contador saida
                try
                {
                    Tcontador = Convert.ToInt32(contadorSaida);
                }
                catch
                {
                    Result = "Digite um contador de saida valido!";
                    return false;
                }

                //testando contador entrada
                try
                {
                    Ttroca = Convert.ToInt32(contadorEntrada);
                }
                catch
                {
                    Result = "Digite um contador de entrada valido!";
                    return false;
                }


                //testando contador entrada color
                try
                {
                    if (string.IsNullOrEmpty(contadorColorEntrada) == false)
                        Tentradacolor = Convert.ToInt32(contadorColorEntrada);
                }
                catch
                {
                    Result = "Digite um contador de entrada valido!";
                    return false;
                }

                //testando contador saida color
                try
                {
                    if (string.IsNullOrEmpty(contadorColorSaida) == false)
                        Tsaidacolor = Convert.ToInt32(contadorColorSaida);
                }
                catch
                {
                    Result = "Digite um contador de entrada valido!";
                    return false;
                }
                var impressora = new VELDAFEN.Impressora.ImpressoraBL();
                var impressoraSerialNovo = impressora.obterImpressora(serialentrada);

                // The incoming serial must not belong to any printer, must have no pending RAT,
                // must be in the inventory and must match the queue type's equipment model; these
                // checks run in that order.
                if (impressoraSerialNovo != null)
                {
                    Result = "Numero de série já esta sendo utilizado em outra Fila!";
                    return false;
                }
                var rat = new VELDAFEN.Implantacao.RatBL().obterRat(serialentrada);
                if (rat != null)
                {
                    Result = "Existe Rat pendente para esse numero de série!";
                    return false;
                }
                //obter novo inventario para cadastrar a nova impressora
                var inventario = new VELDAFEN.Implantacao.InventarioBL().obterInventario(serialentrada);
                if (inventario == null)
                {
                    Result = "O numero de série não consta no inventário!";
                    return false;
                }
                if (inventario.EQUIPAMENTO_ID != Fila.TIPO_EQUIPAMENTO.EQUIPAMENTO_ID)
                {
                    Result = "O equipamento não é compativel com o serial!";
                    return false;
                }

                //desativando impressora atual lançando o contador de retirada
                //inserindo contador de retirada
                int erros;

                var contador = new ContadorBL();
                //contador
                var contFinal = new WELMERA.CONTADOR_FISICO();
                contFinal.CONTADOR_FISICO_DATA = dtTroca;
                contFinal.CONTADOR_FISICO_MANUAL = true;
                contFinal.CONTADOR_FISICO_QUANTIDADE = Tcontador;
                contFinal.IMPRESSORA_ID = Fila.IMPRESSORA_ID;
                contFinal.TIPO_CONTADOR_ID = 1;
                contFinal.CONTADOR_FISICO_DATA_REGISTRO = DateTime.Now;
                // The old printer's closing readings are dated dtTroca. If either insert returns
                // 0, the method stops before the old printer is deactivated, although the general
                // reading may already be saved.
                if (contador.inserirContador(contFinal, true, out erros, out Result, idUsuario) == 0)
                {
                    return false;
                }

                if (Tsaidacolor != null)
                {
                    var contFinalColor = new WELMERA.CONTADOR_FISICO();
                    contFinalColor.CONTADOR_FISICO_DATA = dtTroca;
                    contFinalColor.CONTADOR_FISICO_MANUAL = true;
                    contFinalColor.CONTADOR_FISICO_QUANTIDADE = Tsaidacolor;
                    contFinalColor.IMPRESSORA_ID = Fila.IMPRESSORA_ID;
                    contFinalColor.TIPO_CONTADOR_ID = 3;
                    contFinalColor.CONTADOR_FISICO_DATA_REGISTRO = DateTime.Now;
                    if (contador.inserirContador(contFinalColor, true, out erros, out Result, idUsuario) == 0)
                    {
                        return false;
                    }
                }

                var impBL = new VELDAFEN.Impressora.ImpressoraBL();
                impBL.desativarImpressora(Fila.IMPRESSORA_ID, dtTroca);
                // The new printer takes the old one's network flag and IP and is tied to the same
                // queue. AtualizaFila then points the queue at it, keeping the name and
                // observation.
                var idImpressora = impBL.inserirImpressora(Fila.IMPRESSORA.IMPRESSORA_REDE, inventario.INVENTARIO_ID, Fila.IMPRESSORA.IMPRESSORA_IP, dtTroca, Fila.FILA_ID);

                //vamos atualizar a fila
                AtualizaFila(Fila.FILA_ID, null, idImpressora, Fila.FILA_NOME, null, Fila.FILA_OBSERVACAO);

                //inserindo contador inicial
                var contInicial = new WELMERA.CONTADOR_FISICO();
                contInicial.CONTADOR_FISICO_DATA = dtTroca;
                contInicial.CONTADOR_FISICO_MANUAL = true;
                contInicial.CONTADOR_FISICO_QUANTIDADE = Ttroca;
                contInicial.IMPRESSORA_ID = idImpressora;
                contInicial.TIPO_CONTADOR_ID = 1;
                contInicial.CONTADOR_FISICO_DATA_REGISTRO = DateTime.Now;
                // The return values of the opening reading inserts for the new printer are not
                // checked; the method returns true once these calls finish without throwing.
                contador.inserirContador(contInicial, true, out erros, out Result, idUsuario);

                if (Tentradacolor != null)
                {
                    var contInicialColor = new WELMERA.CONTADOR_FISICO();
                    contInicialColor.CONTADOR_FISICO_DATA = dtTroca;
                    contInicialColor.CONTADOR_FISICO_MANUAL = true;
                    contInicialColor.CONTADOR_FISICO_QUANTIDADE = Tentradacolor;
                    contInicialColor.IMPRESSORA_ID = idImpressora;
                    contInicialColor.TIPO_CONTADOR_ID = 3;
                    contInicialColor.CONTADOR_FISICO_DATA_REGISTRO = DateTime.Now;
                    contador.inserirContador(contInicialColor, true, out erros, out Result, idUsuario);
                }

                //retornando verdadeiro pois os processos que seriam realizados e feitos corretamente
                return true;
            }
            catch
            {
                Result = "Não foi possivel efetuar a troca!";
                return false;
            }

        }

        /// <summary>
        /// The invoicing, grouping and no-billing lookups below hand their filters straight to
        /// FilaDAO.
        /// </summary>
        public List<FILA> ObterFilasFaturamento(int idContrato, DateTime dtInicio, DateTime dtFim)
        {
            return new WELMERA.Fila.FilaDAO().ObterFilasFaturamento(idContrato, dtInicio, dtFim);
        }

        public List<FILA> ObterFilasAgrupamento(int idAgrupamento)
        {
            return new WELMERA.Fila.FilaDAO().ObterFilasAgrupamento(idAgrupamento);
        }

        /// <summary>
        /// Rows with a toner id get the toner serial plus its first and last readings with their
        /// dates. Rows without one keep what the DAO returned.
        /// </summary>
        public List<BraraDor.STATUS_EQUIPAMENTO> statusFila(int? idProjeto, int? idAgrupamento, int? idLocal, int? idContrato, int? nivelToner)
        {
            var statusFila = new WELMERA.Fila.FilaDAO().statusFila(idProjeto, idAgrupamento, idLocal, idContrato);
            foreach (var item in statusFila)
            {
                if (item._TONER_ID != null)
                {
                    var primeiroContador = new WELMERA.Impressora.ContadorDAO().obterPrimeiroContadorToner(item._TONER_ID.Value);
                    var ultimoContador = new WELMERA.Impressora.ContadorDAO().obterUltimoContadorToner(item._TONER_ID.Value);
                    item._TONER_SERIAL = primeiroContador.TONER.TONER_SERIAL;
                    item._TONER_CONTADOR_PRIMEIRA_BILHETAGEM = primeiroContador.CONTADOR_TONER_QTDE;
                    item._TONER_DATA_PRIMEIRA_BILHETAGEM = primeiroContador.CONTADOR_TONER_DATA_LEITURA;
                    item._TONER_CONTADOR_ULTIMA_BILHETAGEM = ultimoContador.CONTADOR_TONER_QTDE;
                    item._TONER_DATA_ULTIMA_BILHETAGEM = ultimoContador.CONTADOR_TONER_DATA_LEITURA;
                }
            }
            // With nivelToner 20, a row whose last toner reading is 15 stays and one at 20 or more
            // is dropped.
            if (nivelToner != null)
                return statusFila.Where(s => s._TONER_CONTADOR_ULTIMA_BILHETAGEM < nivelToner).Distinct().ToList();
            else
                return statusFila;
        }


        /// <summary>
        /// Rows whose colour id is 1 get the type 3 reading taken at the row's last-reading date. A
        /// row whose lookup throws is dropped from the result instead of failing the call.
        /// </summary>
        public List<BraraDor.STATUS_EQUIPAMENTO> FilasBilhetagemManual(int? idCliente, int? idProjeto, int? idAgrupamento, int? idLocal, int? idContrato, DateTime data)
        {
            List<BraraDor.STATUS_EQUIPAMENTO> retorno = new WELMERA.Fila.FilaDAO().FilasBilhetagemManual(idCliente, idProjeto, idAgrupamento, idLocal, idContrato, data);
            // The loop runs over a copy because Remove on the list being enumerated would make the
            // enumerator throw.
            foreach (var item in retorno.ToList())
            {
                try
                {
                    if (item._COLOR_ID == 1)
                    {
                        var contadorColor = new WELMERA.Impressora.ContadorDAO().obterContador(item._IMPRESSORA_ID, Convert.ToDateTime(item._TONER_DATA_ULTIMA_BILHETAGEM), 3);
                        if (contadorColor != null)
                        {
                            item._ULTIMO_CONTADOR_COLOR = contadorColor.CONTADOR_FISICO_QUANTIDADE;
                        }
                    }
                }
                catch
                {
                    retorno.Remove(item);
                }
            }
            return retorno;
        }

        /// <summary>
        /// IP must not be null, since Replace runs outside any try. The log entry is written before
        /// validation, records the IP as received, and a failure to log is ignored.
        /// </summary>
        public bool AtualizarFilaGrid(int idFila, string FilaNome, string IP, int idLocal, int? CentroCusto, int idUsuario)
        {
            bool retorno = true;
            IPAddress ip;
            string IPAtualizar = IP.Replace("(", "").Replace(")", "");
            try
            {
                WELMERA.LOG log = new WELMERA.LOG();
                log.LOG_DATA = DateTime.Now;
                log.LOG_DESCRICAO = "Fila";
                log.LOG_QUERY = "LOCAL_ID =" + idLocal.ToString() + " IP = " + IP + " FilaNome = " + FilaNome + " CentroCusto = " + CentroCusto.ToString();
                log.TIPO_LOG_ID = 1;
                log.USUARIO_ID = idUsuario;
                log.LOG_ROW_ID = idFila;
                new VELDAFEN.Seguranca.LogBL().inserirLog(log);
            }
            catch { }


            // After the parentheses are stripped, the value is accepted if it parses as an
            // address, is exactly "USB", or equals the queue name ignoring case and surrounding
            // spaces. For example, "(USB)" passes.
            if (IPAddress.TryParse(IPAtualizar, out ip) || IPAtualizar == "USB" || IPAtualizar.Trim().ToUpper() == FilaNome.Trim().ToUpper())
            {
                retorno = new WELMERA.Fila.FilaDAO().AtualizarFilaGrid(idFila, FilaNome, idLocal, CentroCusto);
                // The printer update receives IP as given, parentheses included, and its result is
                // the return value; the queue update's result goes to retorno and is not returned.
                return new WELMERA.Impressora.ImpressoraDAO().AtualizarImpressoraGrid(idFila, IP);
            }

            return false;
        }

        public List<WELMERA.FILA> ObterFilasSemBilhetagem(int QtdeDias, int idProjeto, DateTime dtDesde)
        {
            return new WELMERA.Fila.FilaDAO().ObterFilasSemBilhetagem(QtdeDias, idProjeto, dtDesde);
        }

        /// <summary>
        /// No quota row or any exception gives false.
        /// </summary>
        public bool UltrapassouCota(int idFila)
        {
            try
            {
                var cf = new BilhetagemLogica.CotaBL().obterCotaFilaPorId(idFila);
                if (cf == null)
                    return false;
                if (cf.COTA_CONFIGURACAO.COTA_CONFIGURACAO_ACUMULATIVO == true)
                {
                    // Cumulative quotas add the carried-over amount: with a quota of 1000, 200
                    // carried over and 1250 printed this month, 1200 < 1250 returns true.
                    int? cotaqtde = cf.COTA_FILA_QTDE + cf.COTA_FILA_ACUMULADO;
                    if (cotaqtde < cf.COTA_FILA_QTDE_IMPRESSO_MES)
                        return true;
                }
                else
                {
                    // A non-cumulative quota is exceeded only when the month's prints are strictly
                    // above it, so printing exactly the quota returns false.
                    if (cf.COTA_FILA_QTDE < cf.COTA_FILA_QTDE_IMPRESSO_MES)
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
        /// Sums, for every printer the queue has had, its current reading (contadorAtual for the
        /// queue's printer, the last general reading for one swapped out) minus that printer's
        /// last closed billing position, or minus its first general reading when none is closed.
        /// Any printer whose lookup fails adds nothing.
        /// </summary>
        public int obteQtdeImpressa(int idFila, int contadorAtual)
        {
            int qtde = 0;
            // The queue lookup is outside the try, so a missing queue makes the method throw
            // instead of returning 0.
            var fila = obterFila(idFila);
            foreach (var imp in fila.IMPRESSORAs)
            {
                //obtendo ultimo faturamento fechado desta data
                try
                {
                    // A printer no longer on the queue uses its latest type 1 reading with no date
                    // limit, since DateTime.MaxValue is passed.
                    int contador = imp.IMPRESSORA_ID == fila.IMPRESSORA_ID ? contadorAtual : new VELDAFEN.Impressora.ContadorBL().obterUltimoContador(imp.IMPRESSORA_ID, DateTime.MaxValue, 1).CONTADOR_FISICO_QUANTIDADE.Value;
                    var ultimoFaturamento = new VELDAFEN.Faturamento.FaturamentoBL().obterUltimoFaturamentoImpressaoFechado(imp.IMPRESSORA_ID);
                    if (ultimoFaturamento != null)
                    {
                        // With a closed billing position of 8000 and a reading of 9200, this
                        // printer adds 1200.
                        int valorultimo = contador - ultimoFaturamento.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE;
                        qtde += valorultimo;
                    }
                    else
                    {
                        var contadorPrimeiro = new VELDAFEN.Impressora.ContadorBL().obterPrimeiroContador(imp.IMPRESSORA_ID, 1);
                        // With first reading 10000 and a current reading of 12500 this adds 2500.
                        int valorComPrimeiro = contador - contadorPrimeiro.CONTADOR_FISICO_QUANTIDADE.Value;
                        qtde += valorComPrimeiro;
                    }
                }
                catch
                {

                }
            }
            return qtde;
        }

        /// <summary>
        /// Each row's PERIODO becomes both dates in the current culture's short date format, joined
        /// by " - ".
        /// </summary>
        public List<BraraDor.RANKING_IMPRESSAO> obterRankingImpressora(int idProjeto, int? idContrato, int? idAgrupamento, DateTime dtInicio, DateTime dtFim)
        {
            List<BraraDor.RANKING_IMPRESSAO> retorno = new List<BraraDor.RANKING_IMPRESSAO>();
            retorno = new WELMERA.Fila.FilaDAO().obterRankingImpressora(idProjeto, idContrato, idAgrupamento, dtInicio, dtFim).ToList();

            foreach (var item in retorno)
            {
                item.PERIODO = dtInicio.ToShortDateString() + " - " + dtFim.ToShortDateString();
            }

            return retorno;
        }

        public List<BraraDor.EQUIPAMENTOS> obterEquipamentos(int idProjeto) 
        {
            return new WELMERA.Fila.FilaDAO().obterEquipamentos(idProjeto);
        }

        public List<BraraDor.RANKING_IMPRESSAO> obterRankingImpressoraPorAgrupamento(int idProjeto, int? idContrato, DateTime dtInicio, DateTime dtFim)
        {
            List<BraraDor.RANKING_IMPRESSAO> retorno = new List<BraraDor.RANKING_IMPRESSAO>();
            // Runs the single-grouping ranking once per grouping of the project and joins the
            // results in the order the groupings are returned, each row already carrying its
            // period label.
            var agrupamentos = new VELDAFEN.Agrupamento.AgrupamentoBL().obterAgrupamentos(idProjeto, "");
            foreach (var item in agrupamentos)
            {
                retorno.AddRange(obterRankingImpressora(idProjeto, idContrato, item.AGRUPAMENTO_ID, dtInicio, dtFim).ToList());
            }

            return retorno;
        }

        /// <summary>
        /// The equipment and deployment lookups pass the project filter straight to FilaDAO.
        /// </summary>
        public List<BraraDor.IMPLANTADO> obterImplantado(int? idProjeto)
        {
            return new WELMERA.Fila.FilaDAO().obterImplantado(idProjeto);
        }
    }
}
