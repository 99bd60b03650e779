/*
 * Recalculates how many pages of each kind a printer produced in one billing period, from new
 * meter readings a user typed in, and writes the results into that printer's billing rows. For
 * each counter type it takes the previous reading from the stored position, or from the printer's
 * first physical counter if there is none. The printer's FATURAMENTO_IMPRESSAO rows decide whether
 * colour and A3 apply, and that picks one of four subtraction layouts. It then updates each row's
 * quantity and final reading, stores the new readings as positions dated at the billing end date,
 * and calls SumarizaFaturamento. Failures come back as false with a message in Erro, not as
 * exceptions.
 */
using VELDAFEN.Cliente;
using VELDAFEN.Impressora;
using WELMERA;
using WELMERA.Chamados;
using WELMERA.Cliente;
using WELMERA.Faturamento;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace VELDAFEN.Faturamento
{
    public partial class FaturamentoBL
    {
        /// <summary>
        /// Returns true only when every row of the chosen layout was updated and
        /// SumarizaFaturamento ran. ContadorColor, ContadorA3 and ContadorA3Color may be null only
        /// when the printer's rows do not need them; a branch that reads a null one with .Value
        /// throws, and the catch turns that into false with the exception message.
        /// </summary>
        public bool AjustarFaturamentoImpressora(int idFaturamento, int idImpressora, int ContadorGeral, int? ContadorColor, int? ContadorA3, int? ContadorA3Color, ref string Erro)
        {
            // Cleared first so a successful call leaves Erro empty and callers can test it
            // directly.
            Erro = string.Empty;
            VELDAFEN.Impressora.ContadorBL contadorBL = new VELDAFEN.Impressora.ContadorBL();

            try
            {
                // Read first because its FATURAMENTO_DATA_FINAL is the date given to every
                // position written at the end. If the load yields null, reading the property
                // throws and the catch reports it before any row is touched.
                WELMERA.FATURAMENTO faturamento = obterFaturamento(idFaturamento);
                DateTime finalFaturamento = faturamento.FATURAMENTO_DATA_FINAL;

                int? ContadorAnterior = null;
                int? ContadorAnteriorColor = null;
                int? ContadorAnteriorA3 = null;
                int? ContadorAnteriorA3Color = null;

                // The general counter is the only mandatory one. The stored position is preferred,
                // the first physical counter is the fallback, and with neither the method stops
                // here with an error.
                WELMERA.FATURAMENTO_COTADOR_FISICO_POSICAO contador = obterContadorAnterior(idImpressora, 1);

                if (contador == null)
                {
                    WELMERA.CONTADOR_FISICO conta = contadorBL.obterPrimeiroContador(idImpressora, 1);
                    if (conta != null)
                        ContadorAnterior = conta.CONTADOR_FISICO_QUANTIDADE;
                    else
                    {
                        Erro = "Não existe nenhum contador para essa impressora!";
                        return false;
                    }
                }                
                else
                    ContadorAnterior = contador.FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE;

                // Unlike the general counter, a missing colour history leaves
                // ContadorAnteriorColor null with no error. It fails only if the colour branch is
                // later taken.
                WELMERA.FATURAMENTO_COTADOR_FISICO_POSICAO contadorColor = obterContadorAnterior(idImpressora, 3);

                if (contadorColor == null)
                {
                    WELMERA.CONTADOR_FISICO conta = contadorBL.obterPrimeiroContador(idImpressora, 3);
                    ContadorAnteriorColor = conta?.CONTADOR_FISICO_QUANTIDADE;
                }
                else
                    ContadorAnteriorColor = obterContadorAnterior(idImpressora, 3).FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE;

                // Same fallback as colour, using type code 4 for A3. Null is allowed here and
                // fails only if an A3 branch runs.
                WELMERA.FATURAMENTO_COTADOR_FISICO_POSICAO contadorA3 = obterContadorAnterior(idImpressora, 4);

                if (contadorA3 == null)
                {
                    WELMERA.CONTADOR_FISICO conta = contadorBL.obterPrimeiroContador(idImpressora, 4);
                    ContadorAnteriorA3 = conta?.CONTADOR_FISICO_QUANTIDADE;
                }
                else
                    ContadorAnteriorA3 = obterContadorAnterior(idImpressora, 4).FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE;

                // Same fallback with type code 5 for A3 colour. It is needed only by the branch
                // that has both colour and A3.
                WELMERA.FATURAMENTO_COTADOR_FISICO_POSICAO contadorA3Color = obterContadorAnterior(idImpressora, 5);

                if (contadorA3Color == null)
                {
                    WELMERA.CONTADOR_FISICO conta = contadorBL.obterPrimeiroContador(idImpressora, 5);
                    ContadorAnteriorA3Color = conta?.CONTADOR_FISICO_QUANTIDADE;
                }
                else
                    ContadorAnteriorA3Color = obterContadorAnterior(idImpressora, 5).FATURAMENTO_COTADOR_FISICO_POSICAO_QTDE;

                // Atualizar na tabela FATURAMENTO_IMPRESSAO
                WELMERA.Faturamento.FaturamentoImpressaoDAO faturamentoImpressaoDAO = new WELMERA.Faturamento.FaturamentoImpressaoDAO();
                // These rows are both the source of the colour/A3 decision and the records updated
                // below, so the printer's layout is defined by which rows already exist.
                List<FATURAMENTO_IMPRESSAO> ListaFaturamentoImpressao = faturamentoImpressaoDAO.listaFaturamentoImpressora(idFaturamento, idImpressora);
                bool possuiCOLOR = false;
                bool possuiA3 = false;

                // A row counts as colour when its TIPO_IMPRESSAO_ID is 3 or 4. One such row is
                // enough to set possuiCOLOR.
                List<TIPO_EQUIPAMENTO_VALOR_IMPRESSAO> ListaTipoView = ListaFaturamentoImpressao.Where(i => i.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3 || i.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 4).Select(i => i.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO).ToList();

                if (ListaTipoView != null && ListaTipoView.Count > 0)
                    possuiCOLOR = true;

                // A row counts as A3 when its TAMANHO_PAPEL_ID is 2, whatever its print type.
                List<TIPO_EQUIPAMENTO_VALOR_IMPRESSAO> ListaTipoA3 = ListaFaturamentoImpressao.Where(i => i.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2).Select(i => i.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO).ToList();

                if (ListaTipoA3 != null && ListaTipoA3.Count > 0)
                    possuiA3 = true;

                // The two flags pick exactly one of four branches. Each branch reads only the
                // counters it needs and updates only the rows it expects to exist.
                if (possuiCOLOR && possuiA3)
                {
                    //Se possui A3 E Color
                    //ContadorA3Color = ContadorColor A3 tamanho A3
                    //ContadorA3 = ContadorGeral A3 tamanho A4
                    //ContadorColor = ContadorColor A4 tamanho A4
                    //ContadorGeral = ContadorGeral A4 tamanho A4

                    int TamanhoGeralA3Color = 0;
                    int TamanhoGeralA3 = 0;
                    int TamanhoGeralColor = 0;
                    int TamanhoGeralGeral = 0;

                    // A3 colour pages are included in both the A3 and the colour meters, so they
                    // are subtracted from each. The general meter includes every category.
                    // Example: A3Color 100→130 gives 30; A3 200→260 gives 260-(200+30)=30; Color
                    // 500→580 gives 580-(500+30)=50; Geral 1000→1200 gives
                    // 1200-(1000+50+30+30)=90, so 30+30+50+90 equals the general rise of 200.
                    TamanhoGeralA3Color = ContadorA3Color.Value - ContadorAnteriorA3Color.Value;
                    TamanhoGeralA3 = ContadorA3.Value - (ContadorAnteriorA3.Value + TamanhoGeralA3Color);
                    TamanhoGeralColor = ContadorColor.Value - (ContadorAnteriorColor.Value + TamanhoGeralA3Color);
                    TamanhoGeralGeral = ContadorGeral - (ContadorAnterior.Value + TamanhoGeralColor + TamanhoGeralA3 + TamanhoGeralA3Color);

                    // All four values are checked before any write, so a negative result leaves
                    // every row and position as it was.
                    if (TamanhoGeralA3Color < 0 || TamanhoGeralA3 < 0 || TamanhoGeralColor < 0 || TamanhoGeralGeral < 0)
                    {
                        Erro = "Contadores estão gerando uma produção negativa!";
                        return false;
                    }

                    // Colour A3 row: print type 3 or 4 with paper 2. If no such row exists,
                    // FirstOrDefault gives null and the next assignment throws into the catch.
                    FATURAMENTO_IMPRESSAO fatImpressaoColorA3 = ListaFaturamentoImpressao
                        .Where(f => (f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3 || f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 4)
                        && f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2).FirstOrDefault();

                    fatImpressaoColorA3.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE = TamanhoGeralA3Color;
                    // Every updated row gets the general reading as its final counter, not the
                    // reading of its own category.
                    fatImpressaoColorA3.FATURAMENTO_IMPRESSAO_CONTADOR_FINAL = ContadorGeral;

                    faturamentoImpressaoDAO.AtualizaFaturamentoImpressao(fatImpressaoColorA3);

                    // Mono A3 row: print type 1 or 2 with paper 2. It receives the A3 meter rise
                    // minus the A3 colour pages.
                    FATURAMENTO_IMPRESSAO fatImpressaoMonoA3 = ListaFaturamentoImpressao
                        .Where(f => (f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1 || f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 2)
                        && f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2).FirstOrDefault();

                    fatImpressaoMonoA3.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE = TamanhoGeralA3;
                    fatImpressaoMonoA3.FATURAMENTO_IMPRESSAO_CONTADOR_FINAL = ContadorGeral;

                    faturamentoImpressaoDAO.AtualizaFaturamentoImpressao(fatImpressaoMonoA3);

                    // Colour A4 row: print type 3 or 4 with paper 1. It receives the colour meter
                    // rise minus the A3 colour pages.
                    FATURAMENTO_IMPRESSAO fatImpressaoColorA4 = ListaFaturamentoImpressao
                        .Where(f => (f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3 || f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 4)
                        && f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1).FirstOrDefault();

                    fatImpressaoColorA4.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE = TamanhoGeralColor;
                    fatImpressaoColorA4.FATURAMENTO_IMPRESSAO_CONTADOR_FINAL = ContadorGeral;

                    faturamentoImpressaoDAO.AtualizaFaturamentoImpressao(fatImpressaoColorA4);

                    // Mono A4 row: print type 1 or 2 with paper 1. It gets what is left of the
                    // general rise after the other three categories.
                    FATURAMENTO_IMPRESSAO fatImpressaoMonoA4 = ListaFaturamentoImpressao
                        .Where(f => (f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1 || f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 2)
                        && f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1).FirstOrDefault();

                    fatImpressaoMonoA4.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE = TamanhoGeralGeral;
                    fatImpressaoMonoA4.FATURAMENTO_IMPRESSAO_CONTADOR_FINAL = ContadorGeral;

                    faturamentoImpressaoDAO.AtualizaFaturamentoImpressao(fatImpressaoMonoA4);

                    // New readings are stored under the same type codes (5, 4, 3, 1) used above to
                    // look up the previous readings, all dated at the billing end date.
                    faturamentoImpressaoDAO.AtualizaFaturamentoPosicaoImpressora(idFaturamento, idImpressora, ContadorA3Color.Value, 5, finalFaturamento);
                    faturamentoImpressaoDAO.AtualizaFaturamentoPosicaoImpressora(idFaturamento, idImpressora, ContadorA3.Value, 4, finalFaturamento);
                    faturamentoImpressaoDAO.AtualizaFaturamentoPosicaoImpressora(idFaturamento, idImpressora, ContadorColor.Value, 3, finalFaturamento);
                    faturamentoImpressaoDAO.AtualizaFaturamentoPosicaoImpressora(idFaturamento, idImpressora, ContadorGeral, 1, finalFaturamento);
                }
                else if (possuiA3 && !possuiCOLOR)
                {
                    //Possui A3 sem color
                    //ContadorA3 = Contador Geral A3 tamanho A4
                    //ContadorGeral = Contador Geral A4 tamanho A4

                    int TamanhoGeralA3 = 0;
                    int TamanhoGeralGeral = 0;

                    // No colour here, so the A3 meter is split only out of the general one.
                    // Example: A3 200→240 gives 40; Geral 1000→1100 gives 1100-(1000+40)=60 mono
                    // A4 pages.
                    TamanhoGeralA3 = ContadorA3.Value - ContadorAnteriorA3.Value;
                    TamanhoGeralGeral = ContadorGeral - (ContadorAnterior.Value + TamanhoGeralA3);

                    // Either negative result stops the method before any row is written.
                    if (TamanhoGeralA3 < 0 || TamanhoGeralGeral < 0)
                    {
                        Erro = "Contadores estão gerando uma produção negativa!";
                        return false;
                    }

                    // The same mono A3 and mono A4 row lookups as the full layout. A missing row
                    // throws into the catch.
                    FATURAMENTO_IMPRESSAO fatImpressaoMonoA3 = ListaFaturamentoImpressao
                        .Where(f => (f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1 || f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 2)
                        && f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 2).FirstOrDefault();

                    fatImpressaoMonoA3.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE = TamanhoGeralA3;
                    fatImpressaoMonoA3.FATURAMENTO_IMPRESSAO_CONTADOR_FINAL = ContadorGeral;

                    faturamentoImpressaoDAO.AtualizaFaturamentoImpressao(fatImpressaoMonoA3);
                    
                    FATURAMENTO_IMPRESSAO fatImpressaoMonoA4 = ListaFaturamentoImpressao
                        .Where(f => (f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1 || f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 2)
                        && f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1).FirstOrDefault();

                    fatImpressaoMonoA4.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE = TamanhoGeralGeral;
                    fatImpressaoMonoA4.FATURAMENTO_IMPRESSAO_CONTADOR_FINAL = ContadorGeral;

                    faturamentoImpressaoDAO.AtualizaFaturamentoImpressao(fatImpressaoMonoA4);

                    // Only the A3 (4) and general (1) positions are stored, because only those
                    // readings are used in this layout.
                    faturamentoImpressaoDAO.AtualizaFaturamentoPosicaoImpressora(idFaturamento, idImpressora, ContadorA3.Value, 4, finalFaturamento);
                    faturamentoImpressaoDAO.AtualizaFaturamentoPosicaoImpressora(idFaturamento, idImpressora, ContadorGeral, 1, finalFaturamento);
                }
                else if (!possuiA3 && possuiCOLOR)
                {
                    //Não Possui A3 e possui Color
                    //ContadorColor = ContadorColor A4 tamanho A4
                    //ContadorGeral = ContadorGeral A4 tamanho A4

                    int TamanhoGeralColor = 0;
                    int TamanhoGeralGeral = 0;

                    // Colour without A3. Example: Color 500→550 gives 50; Geral 1000→1120 gives
                    // 1120-(1000+50)=70 mono A4 pages.
                    TamanhoGeralColor = ContadorColor.Value - ContadorAnteriorColor.Value;
                    TamanhoGeralGeral = ContadorGeral - (ContadorAnterior.Value + TamanhoGeralColor);

                    // Rejected before writing, as in the other branches.
                    if (TamanhoGeralColor < 0 || TamanhoGeralGeral < 0)
                    {
                        Erro = "Contadores estão gerando uma produção negativa!";
                        return false;
                    }

                    // Colour A4 row, print type 3 or 4 on paper 1. It must exist or the assignment
                    // throws.
                    FATURAMENTO_IMPRESSAO fatImpressaoColorA4 = ListaFaturamentoImpressao
                        .Where(f => (f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 3 || f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 4)
                        && f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1).FirstOrDefault();

                    fatImpressaoColorA4.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE = TamanhoGeralColor;
                    fatImpressaoColorA4.FATURAMENTO_IMPRESSAO_CONTADOR_FINAL = ContadorGeral;

                    faturamentoImpressaoDAO.AtualizaFaturamentoImpressao(fatImpressaoColorA4);

                    FATURAMENTO_IMPRESSAO fatImpressaoMonoA4 = ListaFaturamentoImpressao
                        .Where(f => (f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1 || f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 2)
                        && f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1).FirstOrDefault();

                    fatImpressaoMonoA4.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE = TamanhoGeralGeral;
                    fatImpressaoMonoA4.FATURAMENTO_IMPRESSAO_CONTADOR_FINAL = ContadorGeral;

                    faturamentoImpressaoDAO.AtualizaFaturamentoImpressao(fatImpressaoMonoA4);

                    // Colour (3) and general (1) positions are stored; the A3 codes are not
                    // touched.
                    faturamentoImpressaoDAO.AtualizaFaturamentoPosicaoImpressora(idFaturamento, idImpressora, ContadorColor.Value, 3, finalFaturamento);
                    faturamentoImpressaoDAO.AtualizaFaturamentoPosicaoImpressora(idFaturamento, idImpressora, ContadorGeral, 1, finalFaturamento);
                }
                else
                {
                    // Apenas Mono A4
                    // ContadorGeral = ContadorGeral A4 tamanho A4
                    int TamanhoGeralGeral = 0;
                    // Mono A4 only, so all growth of the general meter is billed to one row.
                    // Example: 1000→1150 gives 150.
                    TamanhoGeralGeral = ContadorGeral - ContadorAnterior.Value;

                    // A reading below the previous one is rejected before any write.
                    if (TamanhoGeralGeral < 0)
                    {
                        Erro = "Contadores estão gerando uma produção negativa!";
                        return false;
                    }

                    // The mono A4 row is also used by every other branch. Without it the catch
                    // returns false.
                    FATURAMENTO_IMPRESSAO fatImpressaoMonoA4 = ListaFaturamentoImpressao
                        .Where(f => (f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 1 || f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TIPO_IMPRESSAO_ID == 2)
                        && f.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.TAMANHO_PAPEL_ID == 1).FirstOrDefault();

                    fatImpressaoMonoA4.FATURAMENTO_IMPRESSAO_CONTADOR_QTDE = TamanhoGeralGeral;
                    fatImpressaoMonoA4.FATURAMENTO_IMPRESSAO_CONTADOR_FINAL = ContadorGeral;

                    faturamentoImpressaoDAO.AtualizaFaturamentoImpressao(fatImpressaoMonoA4);

                    // Only the general position (type 1) is stored in this layout.
                    faturamentoImpressaoDAO.AtualizaFaturamentoPosicaoImpressora(idFaturamento, idImpressora, ContadorGeral, 1, finalFaturamento);
                }

                // Reached only after a branch wrote all its rows and positions. The early false
                // returns skip it.
                SumarizaFaturamento(idFaturamento);
              
                return true;
            }
            catch (Exception ex)
            {
                // Any exception from the lookups, .Value on a null counter, or the DAO calls
                // becomes a false return with its message. Updates already sent to the DAO before
                // the exception are not undone by this method.
                Erro = ex.Message;
                return false;
            }
        }
    }
}
