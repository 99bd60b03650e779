/*
 * Registers printing equipment with its supported paper-size and print-type combinations. Queries,
 * deactivation and consumable links are forwarded to EquipamentoDAO. Insertion first saves the
 * equipment to obtain its id, then writes the combination rows through the same DAO instance,
 * choosing them from the A3 and colorido flags. An update loads the stored entity and saves the
 * changed fields on the equipment row only. Each method creates its own DAO, and the class keeps
 * no state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WELMERA.Equipamento;
using System.Data.Linq;

namespace VELDAFEN.Equipamento
{
    public class EquipamentoBL
    {
        

        /// <summary>
        /// The rows written depend on the two flags. With neither flag: 2 rows (size 1, types 1 and
        /// 2). Colorido only: 4 rows (adds size 1, types 3 and 4). A3 only: 4 rows (adds size 2,
        /// types 1 and 2). Both flags: 8 rows (sizes 1 and 2, each with types 1 to 4).
        /// </summary>
        public Boolean inserirEquipamento(Int32 idFabricante, String descricao, String Caminho, Boolean colorido, Boolean multifuncional,
            Boolean duplex, Boolean A3)
        {
            WELMERA.Equipamento.EquipamentoDAO ed = new WELMERA.Equipamento.EquipamentoDAO();

            WELMERA.EQUIPAMENTO e = new WELMERA.EQUIPAMENTO();
            e.EQUIPAMENTO_ATIVO = true;
            e.EQUIPAMENTO_CAMINHO_IMG = Caminho;
            e.EQUIPAMENTO_DATA_CADASTRO = DateTime.Now;
            e.EQUIPAMENTO_DESCRICAO = descricao;
            e.FABRICANTE_ID = idFabricante;
            e.EQUIPAMENTO_MULTIFUNCIONAL = multifuncional;
            e.EQUIPAMENTO_DUPLEX = duplex;
            e.EQUIPAMENTO_COLORIDO = colorido;
            e.EQUIPAMENTO_A3 = A3;

            //adiciona o equipamento e retorna seu Id
            Int32 idequipamento = ed.inserirEquipamento(e);

           //inserir os TAMANHO e TIPO DE IMPRESSAO P&B PARA TODOS OS EQUIPAMENTOS CADASTRADOS
            WELMERA.EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL etipoP = new WELMERA.EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL();
            // These two rows are written for every equipment, whatever its flags. They use the id
            // returned by the insert above, so that insert must come first.
            etipoP.EQUIPAMENTO_ID = idequipamento;
            etipoP.TAMANHO_PAPEL_ID = 1;
            etipoP.TIPO_IMPRESSAO_ID = 1;
            ed.inserirEquipamentoTipoImpressao(etipoP);

            WELMERA.EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL etipoS = new WELMERA.EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL();
            etipoS.EQUIPAMENTO_ID = idequipamento;
            etipoS.TAMANHO_PAPEL_ID = 1;
            etipoS.TIPO_IMPRESSAO_ID = 2;
            ed.inserirEquipamentoTipoImpressao(etipoS);

            //verificar se o equipamento é A3
            if (A3 == true)
            {
                // In the A3 branch the size 1 rows for types 3 and 4 are added here, before the
                // size 2 rows.
                if (colorido == true)
                {
                    //caso o equipamento seja colorido, cadastrar o tamanho A4 para os tipos de impressão coloridos
                    WELMERA.EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL etipoIC = new WELMERA.EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL();
                    etipoIC.EQUIPAMENTO_ID = idequipamento;
                    etipoIC.TAMANHO_PAPEL_ID = 1;
                    etipoIC.TIPO_IMPRESSAO_ID = 3;
                    ed.inserirEquipamentoTipoImpressao(etipoIC);

                    WELMERA.EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL etipoSC = new WELMERA.EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL();
                    etipoSC.EQUIPAMENTO_ID = idequipamento;
                    etipoSC.TAMANHO_PAPEL_ID = 1;
                    etipoSC.TIPO_IMPRESSAO_ID = 4;
                    ed.inserirEquipamentoTipoImpressao(etipoSC);
           
                }

                    //Cadastrar o tamanho A3 P&B
                    WELMERA.EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL etipoPA = new WELMERA.EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL();
                    // The size 2 rows for types 1 and 2 are added for every A3 unit, whether
                    // colored or not.
                    etipoPA.EQUIPAMENTO_ID = idequipamento;
                    etipoPA.TAMANHO_PAPEL_ID = 2;
                    etipoPA.TIPO_IMPRESSAO_ID = 1;
                    ed.inserirEquipamentoTipoImpressao(etipoPA);

                    WELMERA.EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL etipoSA = new WELMERA.EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL();
                    etipoSA.EQUIPAMENTO_ID = idequipamento;
                    etipoSA.TAMANHO_PAPEL_ID = 2;
                    etipoSA.TIPO_IMPRESSAO_ID = 2;
                    ed.inserirEquipamentoTipoImpressao(etipoSA);

                // This second colorido check adds the size 2 rows for types 3 and 4, completing
                // all four types on both sizes.
                if (colorido == true)
                {
                    //Cadastrar o tamanho A3 COLORIDO
                    WELMERA.EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL etipoICA = new WELMERA.EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL();
                    etipoICA.EQUIPAMENTO_ID = idequipamento;
                    etipoICA.TAMANHO_PAPEL_ID = 2;
                    etipoICA.TIPO_IMPRESSAO_ID = 3;
                    ed.inserirEquipamentoTipoImpressao(etipoICA);

                    WELMERA.EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL etipoSCA = new WELMERA.EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL();
                    etipoSCA.EQUIPAMENTO_ID = idequipamento;
                    etipoSCA.TAMANHO_PAPEL_ID = 2;
                    etipoSCA.TIPO_IMPRESSAO_ID = 4;
                    ed.inserirEquipamentoTipoImpressao(etipoSCA);
                }
            }
            else
            {
                //Caso a impresora não seja A3 e tenha a caracteristica como colorida inserire
                //apenas no equipamento o tamanho de A4 e os tipos de impressão COLORIDO
                if (colorido == true)
                {
                    //CADASTRO *COLORIDO*  para A4 para o equipamento em questão
                    WELMERA.EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL etipoIC = new WELMERA.EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL();
                    // Without A3 no size 2 row is ever written. Color only adds types 3 and 4 on
                    // size 1.
                    etipoIC.EQUIPAMENTO_ID = idequipamento;
                    etipoIC.TAMANHO_PAPEL_ID = 1;
                    etipoIC.TIPO_IMPRESSAO_ID = 3;
                    ed.inserirEquipamentoTipoImpressao(etipoIC);

                    //SIMPLES *COLORIDO*  para A4 para o equipamento em questão
                    WELMERA.EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL etipoSC = new WELMERA.EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL();
                    etipoSC.EQUIPAMENTO_ID = idequipamento;
                    etipoSC.TAMANHO_PAPEL_ID = 1;
                    etipoSC.TIPO_IMPRESSAO_ID = 4;
                    ed.inserirEquipamentoTipoImpressao(etipoSC);
                }
            }

            // Only the id from the equipment insert decides the result: any value above zero
            // counts as success. The values returned by the combination-row inserts are not read.
            if (idequipamento > 0)
                return true;
            else
                return false;
        }


        public WELMERA.EQUIPAMENTO obterEquipamento(Int32 idEquipamento)
        {

            WELMERA.Equipamento.EquipamentoDAO ed = new WELMERA.Equipamento.EquipamentoDAO();
            return ed.obterEquipamento(idEquipamento);
        }

        public Boolean desativarEquipamento(Int32 idEquipamento)
        {
            return new WELMERA.Equipamento.EquipamentoDAO().desativarEquipamento(idEquipamento);
        }

        public List<WELMERA.EQUIPAMENTO> ObterListaEquipamentoAtivos(Int32? idFabricante, String Nome)
        {
            return new WELMERA.Equipamento.EquipamentoDAO().ObterListaEquipamentoAtivos(idFabricante, Nome);
        }

        /// <summary>
        /// A call with a single argument resolves to this overload, which filters by project
        /// instead of by manufacturer and name.
        /// </summary>
        public List<WELMERA.EQUIPAMENTO> ObterListaEquipamentoAtivos(Int32? idProjeto)
        {
            return new EquipamentoDAO().ObterListaEquipamentoAtivos(idProjeto);
        }

        public List<WELMERA.EQUIPAMENTO> ObterListaEquipamentoContrato(Int32 idContrato)
        {
            return new WELMERA.Equipamento.EquipamentoDAO().ObterListaEquipamentoContrato(idContrato);
        }

        public List<WELMERA.EQUIPAMENTO> ObterListaEquipamentoContratoUsuario(Int32 idUsuario)
        {
            return new WELMERA.Equipamento.EquipamentoDAO().ObterListaEquipamentoContratoUsuario(idUsuario);
        }

        /// <summary>
        /// Only the equipment row is saved. The combination rows written by inserirEquipamento stay
        /// as they were, so switching colorido or A3 here neither adds nor removes them. The active
        /// flag and the registration date keep their stored values.
        /// </summary>
        public Boolean AtualizarEquipamento(Int32 idEquipamento, String nome, Int32 idFabricante, String caminho, Boolean colorido, Boolean multifuncional, Boolean duplex, Boolean A3)
        {          
                WELMERA.EQUIPAMENTO e = obterEquipamento(idEquipamento);
                e.FABRICANTE_ID = idFabricante;
                e.EQUIPAMENTO_DESCRICAO = nome;
                e.EQUIPAMENTO_CAMINHO_IMG = caminho;
                e.EQUIPAMENTO_COLORIDO = colorido;
                e.EQUIPAMENTO_DUPLEX = duplex;
                e.EQUIPAMENTO_MULTIFUNCIONAL = multifuncional;
                e.EQUIPAMENTO_A3 = A3;

          return new WELMERA.Equipamento.EquipamentoDAO().atualizarEquipamento(e);             
        }

        /// <summary>
        /// idContrato may be null and is forwarded as is. The result is a non-generic IList, so its
        /// elements are typed as object.
        /// </summary>
        public IList ObterListaEquipamentoTipoDescricao(Int32 idEquipamento, Int32? idContrato, Int32 idTipoEquipamento)
        {
            return new WELMERA.Equipamento.EquipamentoDAO().ObterListaEquipamentoTipoDescricao(idEquipamento, idContrato, idTipoEquipamento);
        }

        public List<WELMERA.EQUIPAMENTO> ObterListaEquipamentoConsumiveis(Int32 idConsumivel)
        {
            return new WELMERA.Equipamento.EquipamentoDAO().ObterListaEquipamentoConsumiveis(idConsumivel);
        }

        /// <summary>
        /// Removes the link between one consumable and one equipment. The consumable id comes
        /// first, in the same order as the DAO call.
        /// </summary>
        public Boolean ExcluirEquipamentoConsumiveis(Int32 idConsumivel, Int32 idequipamento)
        {
            return new WELMERA.Equipamento.EquipamentoDAO().ExcluirEquipamentoConsumiveis(idConsumivel, idequipamento);
        }

        /// <summary>
        /// Builds a link row from the two ids and returns the DAO's result. Nothing here checks
        /// whether the same link already exists.
        /// </summary>
        public bool inserirConsumivelEquipamento(int idConsumivel, int idEquipamento)
        {
            WELMERA.CONSUMIVEL_EQUIPAMENTO ce = new WELMERA.CONSUMIVEL_EQUIPAMENTO();
            ce.CONSUMIVEL_ID = idConsumivel;
            ce.EQUIPAMENTO_ID = idEquipamento;
            return new WELMERA.Equipamento.EquipamentoDAO().inserirConsumivelEquipamento(ce);
        }

        /// <summary>
        /// Returns the link rows for one equipment. This is the reverse of
        /// ObterListaEquipamentoConsumiveis, which lists the equipment for one consumable.
        /// </summary>
        public List<WELMERA.CONSUMIVEL_EQUIPAMENTO> ObterListaConsumivelEquipamento(int idEquipamento)
        {
            return new WELMERA.Equipamento.EquipamentoDAO().ObterListaConsumivelEquipamento(idEquipamento);
        }
    }
}
