using System;
using VELDAFEN.Equipamento;
using VELDAFEN.Fabricante;

namespace Exemplo
{
    /// <summary>
    /// Faz a parte de quem chama a biblioteca (o portal): cadastra um fabricante e um equipamento dele
    /// e lista os equipamentos ativos desse fabricante, na base local (scripts/db.sh).
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            string nome = args.Length > 0 ? args[0] : "Fabricante " + DateTime.Now.ToString("HHmmss");

            int idFabricante = new FabricanteBL().inserirFabricante(nome);
            Console.WriteLine("Fabricante {0} cadastrado com id {1}", nome, idFabricante);

            EquipamentoBL equipamentoBL = new EquipamentoBL();
            equipamentoBL.inserirEquipamento(idFabricante, nome + " A4 mono", null, false, false, true, false);
            equipamentoBL.inserirEquipamento(idFabricante, nome + " A3 color", null, true, true, true, true);

            foreach (WELMERA.EQUIPAMENTO e in equipamentoBL.ObterListaEquipamentoAtivos(idFabricante, ""))
                Console.WriteLine("Equipamento {0}: {1} (colorido: {2}, A3: {3})", e.EQUIPAMENTO_ID, e.EQUIPAMENTO_DESCRICAO, e.EQUIPAMENTO_COLORIDO, e.EQUIPAMENTO_A3);
        }
    }
}
