/*
 * Checks and stores installation records (RAT) for equipment at a local. An insert checks, in this
 * order, that the serial exists in inventory and matches the equipment, that the optional mapping
 * still has room, and that the contracted quantity for the project exceeds what is already
 * waiting. It then builds the record and sets whether it is activated in a queue. An update
 * repeats only the inventory check before it overwrites the stored record's fields. A failure
 * returns false with a Portuguese message in the out parameter, and lookups go straight to RatDAO.
 */
using System;using System.Collections.Generic;using System.Linq;using System.Text;using System.Threading.Tasks;using WELMERA;using WELMERA.Implantacao;using System.IO;using System.Data;using VELDAFEN.Local;using VELDAFEN.Contrato;namespace VELDAFEN.Implantacao{
    public class RatBL
    {        public bool inserirRAT(Nullable<int> idMapeamento, int idLocal, int idEquipamento, string Numero_serie, string IP, string gatway, string SubRede, string nomeTecnico, string matriculaTecnico, string NomeFila, string Patrimonio, string observacao, int ContadorInicial, DateTime dtInstalacao, out string result)
        {
            // result is set before any check, so callers can read it after a false return. On
            // success it stays empty.
            RatDAO dao = new RatDAO();
            result = string.Empty;
            // The serial is looked up exactly as given, with no trimming or case change.
            INVENTARIO inventario = new InventarioBL().obterInventario(Numero_serie);
            if (inventario == null)
            {
                result += "Não existe esse numero de série em nosso inventário!";
                return false;
            }
            else if (inventario.EQUIPAMENTO_ID != idEquipamento)
            {
                result = "O equipamento não é compativel com o serial!";
                return false;
            }

            if (idMapeamento != null)
            {
                MAPEAMENTO mapeamento = new MapeamentoBL().obterMapeamento(idMapeamento.Value);
                List<RAT> lstRat = dao.obterRat(idMapeamento.Value, null, null);
                // A mapping caps how many RATs it may hold. Example: with MAPEAMENTO_QUANTIDADE 3
                // and three RATs already returned for the mapping, 3 <= 3 refuses a fourth.
                if (mapeamento.MAPEAMENTO_QUANTIDADE <= lstRat.Count)
                {
                    result += "Excedido o numero de equipamentos desse modelo na distribuição!";
                    return false;
                }
            }

            LOCAL local = new Local.LocalBL().obterLocal(idLocal);

            // Capacity is summed over every contract of the project that owns the local's
            // grouping, not only over one contract.
            List<CONTRATO> lstContratos = new ContratoBL().obterContratos(local.AGRUPAMENTO.PROJETO_ID, null);
            int qtdeContratada = 0;
            int qtdeFiladeEspera = 0;

            foreach (CONTRATO item in lstContratos)
            {
                Fila.FilaBL bl = new Fila.FilaBL();
                // Queues under this contract for the same equipment at the same local count as
                // slots already in use.
                qtdeFiladeEspera += bl.obterFilas(item.CONTRATO_ID, null, null, null, null, idEquipamento, idLocal, null, null).Count;

                List<TIPO_EQUIPAMENTO> lstTipos = new TipoEquipamentoBL().obterTipoEquipamentos(item.CONTRATO_ID, idEquipamento);
                foreach (TIPO_EQUIPAMENTO tipo in lstTipos)
                {
                    qtdeContratada += tipo.TIPO_EQUIPAMENTO_QTDE_CONTRATADA;
                }
            }

            List<RAT> lstequip = obterRat(null, idLocal, idEquipamento);
            // RATs at this local and equipment that are not yet activated in a queue also take up
            // capacity, so they are added to the waiting count.
            List<RAT> lstEquipEmFila = lstequip.Where(l => l.RAT_ATIVADO_FILA == false).ToList();
            qtdeFiladeEspera += lstEquipEmFila.Count;
            // Example: 5 contracted, 3 queues and 2 unactivated RATs give 5 <= 5, so the new RAT
            // is refused. At least one free slot must remain.
            if (qtdeContratada <= qtdeFiladeEspera)
            {
                result = "Excedeu o numero de equipamentos contratados!";
                return false;
            }

            // When the project requires RAT approval, the record starts not activated in a queue,
            // which makes it count as waiting in later capacity checks. Otherwise it is activated
            // at once.
            RAT rat = new RAT();            rat.EQUIPAMENTO_ID = idEquipamento;            rat.LOCAL_ID = idLocal;            rat.MAPEAMENTO_ID = idMapeamento;            rat.RAT_ATIVO = true;            rat.RAT_DATA_CADASTRO = DateTime.Now;            rat.RAT_GATWAY = gatway;            rat.RAT_IP = IP;            rat.RAT_MATRICULA_TECNICO = matriculaTecnico;            rat.RAT_NOME_FILA = NomeFila;            rat.RAT_NOME_TECNICO = nomeTecnico;            rat.RAT_NUMERO_PATRIMONIO = Patrimonio;            rat.RAT_OBSERVACAO = observacao;            rat.RAT_SERIAL = Numero_serie;            rat.RAT_SUBNET = SubRede;            rat.RAT_CONTADOR_INICIAL = ContadorInicial;            rat.RAT_DATA_INSTALACAO = dtInstalacao;            if (local.AGRUPAMENTO.PROJETO.PROJETO_APROVA_RAT == true)
                rat.RAT_ATIVADO_FILA = false;
            else
                rat.RAT_ATIVADO_FILA = true;             return new RatDAO().inserirRAT(rat);        }

        public RAT obterRat(int idRat)
        {
            return new RatDAO().obterRat(idRat);
        }
        public RAT obterRat(string serial)
        {
            return new RatDAO().obterRat(serial);
        }        public List<RAT> obterRat(Nullable<int> idMapeamento, Nullable<int> idLocal, Nullable<int> idEquipamento)
        {
            return new RatDAO().obterRat(idMapeamento, idLocal, idEquipamento);
        }

        public bool AtualizarRAT(int idRat, Nullable<int> idMapeamento, int idLocal, int idEquipamento, string Numero_serie, string IP, string gatway, string SubRede, string nomeTecnico, string matriculaTecnico, string NomeFila, string Patrimonio, string observacao, int ContadorInicial, DateTime dtInstalacao, out string result)
        {
            result = string.Empty;
            // The serial is trimmed and uppercased only for the inventory lookup. RAT_SERIAL below
            // keeps the caller's text.
            INVENTARIO inventario = new InventarioBL().obterInventario(Numero_serie.Trim().ToUpper());
            if (inventario == null)
            {
                result = "Serial não existe em nosso inventário!";
                return false;
            }
            else if (inventario.EQUIPAMENTO_ID != idEquipamento)
            {
                result = "O equipamento não é compativel com o serial!";
                return false;
            }

            // The update repeats no mapping or capacity check, and idMapeamento and idLocal are
            // never written. The local, mapping, active flag and queue activation therefore stay
            // as stored.
            RAT rat = obterRat(idRat);
            rat.EQUIPAMENTO_ID = idEquipamento;            rat.RAT_GATWAY = gatway;            rat.RAT_IP = IP;            rat.RAT_MATRICULA_TECNICO = matriculaTecnico;            rat.RAT_NOME_FILA = NomeFila;            rat.RAT_NOME_TECNICO = nomeTecnico;            rat.RAT_NUMERO_PATRIMONIO = Patrimonio;            rat.RAT_OBSERVACAO = observacao;            rat.RAT_SERIAL = Numero_serie;            rat.RAT_SUBNET = SubRede;            rat.RAT_CONTADOR_INICIAL = ContadorInicial;            rat.RAT_DATA_INSTALACAO = dtInstalacao;            return new RatDAO().AtualizarRAT(rat);
        }        public bool desativarRAT(int idRAT)
        {
            // Deactivation is left entirely to the DAO, and no check is made here.
            return new RatDAO().desativarRAT(idRAT);
        }
    }
}
