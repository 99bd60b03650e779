/*
 * Drives PCBL's inventory import end to end against the database and the file system. Each test
 * creates a Parque fixture, writes inventory XML files built by ArquivoPC into a temporary folder,
 * and runs importarArquivoPC on that folder. It then checks the outcome three ways: which files
 * moved, what obterPC returns, and the hardware and software rows that Inventario reads back. The
 * first test also feeds the same machine again through importaDadosArquivoPC to check that a
 * re-import updates the stored machine. The second test checks that an unrecognised machine is
 * refused and its file is left in place.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using VELDAFEN.PC;
using WELMERA;
using Xunit;

namespace LORNEVIK.Tests
{
    /// <summary>
    /// PCBL.importarArquivoPC over a folder of PC inventory files: each machine becomes a queue of the
    /// meter's project (found by its mainboard serial in the inventory and its model among the contract's
    /// equipment types), with its hardware and software; imported files go to CaminhoProcessado.
    /// </summary>
    public class PcJobTests
    {
        /// <summary>
        /// Builds one hardware entry; the import stores its NOME as the part description, and
        /// DEVICE_ID and SERIAL_NUMBER are derived from it so each part differs.
        /// </summary>
        static XElement Hard(string familia, string nome)
        {
            return new XElement("Hard", new XElement("FAMILIA", familia), new XElement("NOME", nome), new XElement("FABRICANTE", "Fab"),
                new XElement("DEVICE_ID", "DEV-" + nome), new XElement("SERIAL_NUMBER", "SN-" + nome), new XElement("SIZE", "1"));
        }

        /// <summary>
        /// The machine is identified by idBilhetador, PLACA_MAE and MAC, the same keys obterPC is
        /// later called with; MODELO has to match a contract equipment description, and each
        /// software name becomes one Soft entry.
        /// </summary>
        static XDocument ArquivoPC(Parque p, string nomePC, string placaMae, string mac, string modelo, params string[] softwares)
        {
            return new XDocument(new XElement("InventarioPC",
                new XElement("Cabecalho", new XElement("DataArquivo", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")), new XElement("NomeServidor", nomePC),
                    new XElement("idBilhetador", p.Bilhetador.BILHETADOR_ID)),
                new XElement("Resumo", new XElement("CHIP", "x64"), new XElement("PLACA_MAE", placaMae), new XElement("HD", "500 GB"), new XElement("MEMORIA", "8 GB"),
                    new XElement("FABRICANTE", "Fab"), new XElement("PROCESSADOR", "Cpu"), new XElement("SERIAL", "PC" + placaMae), new XElement("MAC", mac), new XElement("MODELO", modelo)),
                new XElement("Hardware", Hard("Memoria", "DIMM0"), Hard("Rede", "eth0")),
                new XElement("Software", softwares.Select(s => new XElement("Soft", new XElement("SOFTWARE_NAME", s), new XElement("SOFTWARE_OWNER", "Dono"), new XElement("SOFTWARE_VERSION", "1.0")))),
                new XElement("SO", Hard("SO", "Linux")),
                new XElement("BIOS", Hard("BIOS", "Bios")),
                new XElement("PROCESSADOR", Hard("Processador", "Cpu0")),
                new XElement("VIDEO", Hard("Video", "Vga")),
                new XElement("HD", Hard("Disco", "sda"))));
        }

        static string[] Inventario(FILA_PC pc, out string[] softwares)
        {
            // A fresh context reads what the import committed rather than any entities cached by
            // PCBL.
            var db = new LORNEVIKEntities();
            softwares = db.FILA_PC_SOFT.Where(s => s.FILA_PC_ID == pc.FILA_PC_ID).Select(s => s.FILA_PC_SOFT_DESCRICAO).OrderBy(s => s).ToArray();
            return db.FILA_PC_HARD.Where(h => h.FILA_PC_ID == pc.FILA_PC_ID).Select(h => h.FILA_PC_HARD_DESCRICAO).OrderBy(h => h).ToArray();
        }

        [Fact]
        public void ImportaPastaDeInventarioDePCs()
        {
            // The fixture's Tag suffixes every serial, name and file so repeated runs on the
            // shared database and folders don't collide.
            var p = Parque.Novo(0);
            var db = new LORNEVIKEntities();
            // Two inventory rows for the two mainboard serials, both tied to the fixture's
            // equipment, so the import can find each machine by its serial.
            foreach (var placa in new[] { "MB1" + p.Tag, "MB2" + p.Tag })
                db.INVENTARIO.Add(new INVENTARIO { INVENTARIO_SERIAL = placa, INVENTARIO_DATA_CADASTRO = DateTime.Now, INVENTARIO_EM_USO = true, INVENTARIO_ATIVO = true, EQUIPAMENTO_ID = p.Equipamento.EQUIPAMENTO_ID });
            // The contract's user link, through which the contract counts for the project.
            db.USUARIO_PROJETO.Add(new USUARIO_PROJETO { USUARIO_ID = p.Tipo.CONTRATO.USUARIO.USUARIO_ID, PROJETO_ID = p.Projeto.PROJETO_ID, CONTRATO_ID = p.Tipo.CONTRATO_ID });
            // Saved before any file exists, because the import looks these rows up.
            db.SaveChanges();
            string pasta = Path.Combine(Path.GetTempPath(), "pc-" + p.Tag);
            // The processed folder comes from app configuration and is shared, so cleanup deletes
            // only files carrying this Tag.
            string processados = ConfigurationManager.AppSettings["CaminhoProcessado"];
            Directory.CreateDirectory(pasta);
            Directory.CreateDirectory(processados);
            var bl = new PCBL();
            try
            {
                // Uses the fixture's equipment description as MODELO so the model is accepted;
                // this machine has two software entries.
                ArquivoPC(p, "PC1-" + p.Tag, "MB1" + p.Tag, "00:11", p.Equipamento.EQUIPAMENTO_DESCRICAO, "Editor", "Planilha").Save(Path.Combine(pasta, "pc1" + p.Tag + ".xml"));
                ArquivoPC(p, "PC2-" + p.Tag, "MB2" + p.Tag, "00:22", p.Equipamento.EQUIPAMENTO_DESCRICAO, "Navegador").Save(Path.Combine(pasta, "pc2" + p.Tag + ".xml"));

                Assert.True(bl.importarArquivoPC(pasta));

                // An empty source folder shows both files were moved out, not just read.
                Assert.Empty(Directory.GetFiles(pasta));
                Assert.True(File.Exists(Path.Combine(processados, "pc1" + p.Tag + ".xml")));
                var pc1 = bl.obterPC(p.Bilhetador.BILHETADOR_ID, "MB1" + p.Tag, "00:11");
                var pc2 = bl.obterPC(p.Bilhetador.BILHETADOR_ID, "MB2" + p.Tag, "00:22");
                // The queue name comes from NomeServidor in the file header.
                Assert.Equal("PC1-" + p.Tag, pc1.FILA.FILA_NOME);
                Assert.Equal(p.Local.LOCAL_ID, pc2.FILA.LOCAL_ID);
                Assert.Equal("8 GB", pc1.FILA_PC_MEMORIA);
                string[] softwares;
                // Seven parts in all: the two under Hardware plus the five single-entry sections.
                // Capitalised names come before lowercase ones because the sort runs in the
                // database, and the expected order depends on that collation.
                Assert.Equal(new[] { "Bios", "Cpu0", "DIMM0", "Linux", "Vga", "eth0", "sda" }, Inventario(pc1, out softwares));
                Assert.Equal(new[] { "Editor", "Planilha" }, softwares);

                // The same machine again, now with more memory and other software: updated, not doubled.
                var doc = ArquivoPC(p, "PC1-" + p.Tag, "MB1" + p.Tag, "00:11", p.Equipamento.EQUIPAMENTO_DESCRICAO, "Editor");
                // Single also checks that only the Resumo carries a MEMORIA element; the Hardware
                // entry's "Memoria" is a FAMILIA value, not an element name.
                doc.Descendants("MEMORIA").Single().Value = "16 GB";
                Assert.True(bl.importaDadosArquivoPC(doc));
                var pc1b = bl.obterPC(p.Bilhetador.BILHETADOR_ID, "MB1" + p.Tag, "00:11");
                // The same FILA_PC_ID proves the row was updated instead of a second machine being
                // inserted.
                Assert.Equal(pc1.FILA_PC_ID, pc1b.FILA_PC_ID);
                Assert.Equal("16 GB", pc1b.FILA_PC_MEMORIA);
                // Still 7 and not 14: the hardware list is replaced, not appended.
                Assert.Equal(7, Inventario(pc1b, out softwares).Length);
                // "Planilha" is gone, so the software list is replaced by the new file's list.
                Assert.Equal(new[] { "Editor" }, softwares);
            }
            finally
            {
                Directory.Delete(pasta, true);
                foreach (var f in Directory.GetFiles(processados, "*" + p.Tag + ".xml"))
                    File.Delete(f);
            }
        }

        [Fact]
        public void ModeloForaDoContrato_ArquivoFicaNaPasta()
        {
            var p = Parque.Novo(0);
            string pasta = Path.Combine(Path.GetTempPath(), "pc-" + p.Tag);
            Directory.CreateDirectory(pasta);
            try
            {
                // Neither this model nor mainboard serial MB9 was registered, so the import is
                // expected to refuse the file.
                ArquivoPC(p, "PC9-" + p.Tag, "MB9" + p.Tag, "00:99", "Outro modelo " + p.Tag, "Editor").Save(Path.Combine(pasta, "pc9.xml"));

                Assert.False(new PCBL().importarArquivoPC(pasta));

                // A refused file stays in the source folder instead of moving to the processed
                // one.
                Assert.True(File.Exists(Path.Combine(pasta, "pc9.xml")));
                Assert.Null(new PCBL().obterPC(p.Bilhetador.BILHETADOR_ID, "MB9" + p.Tag, "00:99"));
            }
            finally
            {
                Directory.Delete(pasta, true);
            }
        }
    }
}
