/*
 * PC inventory XML files are imported into the database. importarArquivoPC scans a folder for XML
 * files and hands each parsed document to importaDadosArquivoPC. That method reads a header (file
 * date, machine name, idBilhetador) and a summary, then upserts the FILA_PC row through InserirPC.
 * It then clears the PC's detail rows and inserts its hardware and software lists. InserirPC
 * matches an existing PC by idBilhetador, motherboard and MAC; when none exists, it first makes
 * sure a FILA keyed by the motherboard string exists, creating one under the bilhetador's project.
 * Each imported file is then deleted or moved as configured, and the first failed file stops the
 * scan.
 */
using WELMERA;
using WELMERA.PC;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace VELDAFEN.PC
{
    public class PCBL
    {
        /// <summary>
        /// Returns the FILA_PC it built, or null when no equipment type matches the model or when
        /// any step throws, because the catch below swallows every exception. modelo is used only
        /// to pick the equipment type when a new FILA has to be created.
        /// </summary>
        public FILA_PC InserirPC(string chip, string fabricante, string modelo, string HD,
            string memoria, string placa_mae, string processador, DateTime dataUlt, string NomePC,
            int idBilhetador, string MAC, string serialPC)
        {
            try
            {
                FILA_PC pc = new FILA_PC();
                pc.FILA_PC_CHIP = chip;
                pc.FILA_PC_FABRICANTE = fabricante;
                pc.FILA_PC_DATA_ULT = dataUlt;
                pc.FILA_PC_HD = HD;
                pc.FILA_PC_MEMORIA = memoria;
                pc.FILA_PC_PLACA_MAE = placa_mae;
                pc.FILA_PC_PROCESSADOR = processador;
                pc.FILA_PC_MAC = MAC;

                // The lookup key is the triple idBilhetador, placa_mae and MAC. A change in any
                // one of them, such as a different MAC, makes the PC look new and sends it down
                // the insert path.
                FILA_PC pcBanco = obterPC(idBilhetador, placa_mae, MAC);

                if (pcBanco == null)
                {
                    // An existing FILA is found by the motherboard string alone, so a PC that is
                    // new under the triple key can still attach to a FILA created earlier.
                    FILA fila = new Fila.FilaBL().obterFila(placa_mae);
                    if (fila == null)
                    {
                        //insere Fila
                        BILHETADOR bilhetador = new Bilhetador.BilhetadorBL().obterBilhetadorid(idBilhetador);
                        // The cast throws if the bilhetador has no PROJETO_ID, and the catch turns
                        // that into a null result.
                        List<TIPO_EQUIPAMENTO> list = new Contrato.TipoEquipamentoBL().obterTipoEquipamentos((int)bilhetador.PROJETO_ID, modelo);
                        if (list == null || list.Count == 0)
                            return null;
                        // Both ids come from the first matching type, so when one model has
                        // several types, the list's order decides the type and the contract.
                        int idTipoEquipamento = list.Select(a => a).FirstOrDefault().TIPO_EQUIPAMENTO_ID;
                        int idContrato = list.Select(a => a).FirstOrDefault().CONTRATO_ID;
                        // The new FILA goes into the first local returned for the project. With no
                        // locals, ElementAt(0) throws and the method returns null.
                        IList<LOCAL> locais = new Local.LocalBL().obterLocais(null, bilhetador.PROJETO_ID, null, null, null, string.Empty, string.Empty);
                        string strStatusReturn = "";
                        // The status text from inserirFila is never checked; success is judged
                        // only by whether the fila can be read back below.
                        new Fila.FilaBL().inserirFila(
                                idTipoEquipamento,
                                idContrato,
                                locais.ElementAt(0).LOCAL_ID,
                                NomePC,
                                "",
                                DateTime.Now,
                                placa_mae,
                                NomePC,
                                0,
                                0,
                                0,
                                0,
                                null, 1,
                                out strStatusReturn);

                        // Reading back by placa_mae is what supplies the new FILA_ID. If the
                        // insert created no row, fila is null, fila.FILA_ID throws, and null is
                        // returned.
                        fila = new Fila.FilaBL().obterFila(placa_mae);
                    }
                    pc.FILA_ID = fila.FILA_ID;
                    PCDAO pcdao = new PCDAO();
                    // The caller tests FILA_PC_ID on the returned object, so only an id set on pc
                    // during this insert lets the import go on to write the PC's details.
                    pcdao.InserirPC(pc);
                }
                else
                {
                    // Copying the stored id makes the update target the existing row and lets the
                    // returned pc carry that id.
                    pc.FILA_PC_ID = pcBanco.FILA_PC_ID;
                    PCDAO pcdao = new PCDAO();
                    pcdao.AtualizarPC(pc);

                }
                return pc;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// InserirPC treats a null result from here as a machine not yet recorded.
        /// </summary>
        public FILA_PC obterPC(int idBilhetador, string Placa_mae, string MAC)
        {
            PCDAO pcdao = new PCDAO();
            return pcdao.ObterPC(idBilhetador, Placa_mae, MAC);
        }

        public bool inserirListaHard(List<FILA_PC_HARD> lstHard)
        {
            PCDAO pcdao = new PCDAO();
            return pcdao.inserirListaHard(lstHard);
        }

        public bool inserirListaSoft(List<FILA_PC_SOFT> lstSoft)
        {
            PCDAO pcdao = new PCDAO();
            return pcdao.inserirListaSoft(lstSoft);
        }


        public bool importaDadosArquivoPC(XDocument doc)
        {
            try
            {
                // These keep their defaults (0, empty and DateTime.MinValue) when no Cabecalho is
                // present; with several headers, the last one wins.
                int idBilhetador = 0;
                string nomePC = "";
                DateTime dataUlt = DateTime.MinValue;

                foreach (var disco in doc.Descendants("Cabecalho").Select(c => c))
                {
                    try
                    {
                        // Fields are read in order inside one try, so a missing or bad element
                        // keeps what was already read. For example, if DataArquivo parses but
                        // NomeServidor is missing, dataUlt is set while nomePC stays empty and
                        // idBilhetador stays 0. Convert.ToDateTime parses with the current
                        // culture.
                        dataUlt = Convert.ToDateTime(disco.Element("DataArquivo").Value);
                        nomePC = disco.Element("NomeServidor").Value;
                        idBilhetador = Convert.ToInt32(disco.Element("idBilhetador").Value);
                    }
                    catch
                    {

                    }
                }

                // Starts with FILA_PC_ID 0, so a file without any Resumo returns false at the
                // check below.
                FILA_PC filaPC = new FILA_PC();

                foreach (var disco in doc.Descendants("Resumo").Select(c => c))
                {
                    try
                    {
                        // A missing element throws at .Value and skips that Resumo, leaving filaPC
                        // from an earlier one. If InserirPC returns null, filaPC becomes null and
                        // the FILA_PC_ID test below throws; the outer catch turns that into false.
                        var chip = disco.Element("CHIP").Value;
                        var placa_mae = disco.Element("PLACA_MAE").Value;
                        var HD = disco.Element("HD").Value;
                        var memoria = disco.Element("MEMORIA").Value;
                        var fabricante = disco.Element("FABRICANTE").Value;
                        var processador = disco.Element("PROCESSADOR").Value;
                        var serialPC = disco.Element("SERIAL").Value;
                        var MAC = disco.Element("MAC").Value;
                        var modelo = disco.Element("MODELO").Value;
                        
                        //Inserir Fila e PC
                        filaPC = InserirPC(chip, fabricante, modelo, HD, memoria,
                            placa_mae, processador, dataUlt, nomePC, idBilhetador, MAC, serialPC);
                    }
                    catch
                    {

                    }
                }

                // Details are written only for a PC with a positive id; with several Resumo
                // elements, only the last successful one's PC receives them. The clearing call
                // runs before every list insert, so anything it removes for this id is gone before
                // new rows are added.
                if (filaPC.FILA_PC_ID > 0)
                {
                    //Limpar remontagens
                    LimparHardSoft(filaPC.FILA_PC_ID);



                    //Hardware
                    var hardware = doc.Descendants("Hardware").Select(c => c);

                    // Descendants on the Hardware sequence collects Hard elements at any depth
                    // under every Hardware element. A Hard entry missing any of its six children
                    // throws at .Value and is left out without stopping the others.
                    List<FILA_PC_HARD> soma = new List<FILA_PC_HARD>();

                    foreach (var disco in hardware.Descendants("Hard").Select(c => c))
                    {
                        try
                        {
                            FILA_PC_HARD str = new WELMERA.FILA_PC_HARD();
                            str.FILA_PC_ID = filaPC.FILA_PC_ID;
                            str.FILA_PC_HARD_FAMILIA = disco.Element("FAMILIA").Value;
                            str.FILA_PC_HARD_DESCRICAO = disco.Element("NOME").Value;
                            str.FILA_PC_HARD_FABRICANTE = disco.Element("FABRICANTE").Value;
                            str.FILA_PC_HARD_DEVICE_ID = disco.Element("DEVICE_ID").Value;
                            str.FILA_PC_HARD_SERIAL_NUMBER = disco.Element("SERIAL_NUMBER").Value;
                            str.FILA_PC_HARD_SIZE = disco.Element("SIZE").Value;
                            soma.Add(str);
                        }
                        catch
                        { }
                    }
                    // The bool from each list insert is ignored, and the method returns true
                    // whatever those inserts report.
                    inserirListaHard(soma);

                    //Software
                    var software = doc.Descendants("Software").Select(c => c);


                    List<FILA_PC_SOFT> soma2 = new List<FILA_PC_SOFT>();

                    // Each Soft entry needs SOFTWARE_NAME, SOFTWARE_OWNER and SOFTWARE_VERSION; a
                    // missing one drops only that entry.
                    foreach (var disco in software.Descendants("Soft").Select(c => c))
                    {
                        try
                        {
                            FILA_PC_SOFT str = new WELMERA.FILA_PC_SOFT();
                            str.FILA_PC_ID = filaPC.FILA_PC_ID;
                            str.FILA_PC_SOFT_DESCRICAO = disco.Element("SOFTWARE_NAME").Value;
                            str.FILA_PC_SOFT_OWNER = disco.Element("SOFTWARE_OWNER").Value;
                            str.FILA_PC_SOFT_VERSAO = disco.Element("SOFTWARE_VERSION").Value;
                            soma2.Add(str);
                        }
                        catch
                        { }
                    }
                    inserirListaSoft(soma2);

                    //SO
                    var so = doc.Descendants("SO").Select(c => c);

                    List<FILA_PC_HARD> soma3 = new List<FILA_PC_HARD>();

                    // SO, BIOS, PROCESSADOR, VIDEO and HD are read exactly like Hardware and are
                    // all stored as FILA_PC_HARD rows for the same PC. A Hard element nested under
                    // two of these section names is collected by each, giving two rows.
                    foreach (var disco in so.Descendants("Hard").Select(c => c))
                    {
                        try
                        {
                            FILA_PC_HARD str = new WELMERA.FILA_PC_HARD();
                            str.FILA_PC_ID = filaPC.FILA_PC_ID;
                            str.FILA_PC_HARD_FAMILIA = disco.Element("FAMILIA").Value;
                            str.FILA_PC_HARD_DESCRICAO = disco.Element("NOME").Value;
                            str.FILA_PC_HARD_FABRICANTE = disco.Element("FABRICANTE").Value;
                            str.FILA_PC_HARD_DEVICE_ID = disco.Element("DEVICE_ID").Value;
                            str.FILA_PC_HARD_SERIAL_NUMBER = disco.Element("SERIAL_NUMBER").Value;
                            str.FILA_PC_HARD_SIZE = disco.Element("SIZE").Value;
                            soma3.Add(str);
                        }
                        catch
                        { }
                    }
                    inserirListaHard(soma3);

                    //BIOS

                    var bios = doc.Descendants("BIOS").Select(c => c);

                    List<FILA_PC_HARD> soma4 = new List<FILA_PC_HARD>();

                    foreach (var disco in bios.Descendants("Hard").Select(c => c))
                    {
                        try
                        {
                            FILA_PC_HARD str = new WELMERA.FILA_PC_HARD();
                            str.FILA_PC_ID = filaPC.FILA_PC_ID;
                            str.FILA_PC_HARD_FAMILIA = disco.Element("FAMILIA").Value;
                            str.FILA_PC_HARD_DESCRICAO = disco.Element("NOME").Value;
                            str.FILA_PC_HARD_FABRICANTE = disco.Element("FABRICANTE").Value;
                            str.FILA_PC_HARD_DEVICE_ID = disco.Element("DEVICE_ID").Value;
                            str.FILA_PC_HARD_SERIAL_NUMBER = disco.Element("SERIAL_NUMBER").Value;
                            str.FILA_PC_HARD_SIZE = disco.Element("SIZE").Value;
                            soma4.Add(str);
                        }
                        catch
                        { }
                    }
                    inserirListaHard(soma4);

                    //Processador

                    var processador = doc.Descendants("PROCESSADOR").Select(c => c);
                    // Here and for HD, doc.Descendants also matches the same-named value element
                    // inside Resumo; only Hard elements beneath a match become rows.
                    List<FILA_PC_HARD> soma5 = new List<FILA_PC_HARD>();

                    foreach (var disco in processador.Descendants("Hard").Select(c => c))
                    {
                        try
                        {
                            FILA_PC_HARD str = new WELMERA.FILA_PC_HARD();
                            str.FILA_PC_ID = filaPC.FILA_PC_ID;
                            str.FILA_PC_HARD_FAMILIA = disco.Element("FAMILIA").Value;
                            str.FILA_PC_HARD_DESCRICAO = disco.Element("NOME").Value;
                            str.FILA_PC_HARD_FABRICANTE = disco.Element("FABRICANTE").Value;
                            str.FILA_PC_HARD_DEVICE_ID = disco.Element("DEVICE_ID").Value;
                            str.FILA_PC_HARD_SERIAL_NUMBER = disco.Element("SERIAL_NUMBER").Value;
                            str.FILA_PC_HARD_SIZE = disco.Element("SIZE").Value;
                            soma5.Add(str);
                        }
                        catch
                        { }
                    }
                    inserirListaHard(soma5);

                    //VIDEO
                    var video = doc.Descendants("VIDEO").Select(c => c);
                    List<FILA_PC_HARD> soma6 = new List<FILA_PC_HARD>();

                    foreach (var disco in video.Descendants("Hard").Select(c => c))
                    {
                        try
                        {
                            FILA_PC_HARD str = new WELMERA.FILA_PC_HARD();
                            str.FILA_PC_ID = filaPC.FILA_PC_ID;
                            str.FILA_PC_HARD_FAMILIA = disco.Element("FAMILIA").Value;
                            str.FILA_PC_HARD_DESCRICAO = disco.Element("NOME").Value;
                            str.FILA_PC_HARD_FABRICANTE = disco.Element("FABRICANTE").Value;
                            str.FILA_PC_HARD_DEVICE_ID = disco.Element("DEVICE_ID").Value;
                            str.FILA_PC_HARD_SERIAL_NUMBER = disco.Element("SERIAL_NUMBER").Value;
                            str.FILA_PC_HARD_SIZE = disco.Element("SIZE").Value;
                            soma6.Add(str);
                        }
                        catch
                        { }
                    }
                    inserirListaHard(soma6);

                    //HD
                    var hd = doc.Descendants("HD").Select(c => c);

                    List<FILA_PC_HARD> soma7 = new List<FILA_PC_HARD>();

                    foreach (var disco in hd.Descendants("Hard").Select(c => c))
                    {
                        try
                        {
                            FILA_PC_HARD str = new WELMERA.FILA_PC_HARD();
                            str.FILA_PC_ID = filaPC.FILA_PC_ID;
                            str.FILA_PC_HARD_FAMILIA = disco.Element("FAMILIA").Value;
                            str.FILA_PC_HARD_DESCRICAO = disco.Element("NOME").Value;
                            str.FILA_PC_HARD_FABRICANTE = disco.Element("FABRICANTE").Value;
                            str.FILA_PC_HARD_DEVICE_ID = disco.Element("DEVICE_ID").Value;
                            str.FILA_PC_HARD_SERIAL_NUMBER = disco.Element("SERIAL_NUMBER").Value;
                            str.FILA_PC_HARD_SIZE = disco.Element("SIZE").Value;
                            soma7.Add(str);
                        }
                        catch
                        { }
                    }
                    inserirListaHard(soma7);

                    // True once the PC has a positive id, even when every list came out empty.
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                // Reached by any exception outside the per-element catches, for example a null
                // filaPC.
                return false;
            }
        }

        public bool importarArquivoPC(string path)
        {
            bool resultado = true;

            // A missing ApagarArquivos setting gives Convert.ToBoolean(null), which is false, so
            // files are moved. A value other than true or false throws FormatException before any
            // file is read.
            bool apagar = Convert.ToBoolean(ConfigurationManager.AppSettings["ApagarArquivos"]);
            string strBkp = ConfigurationManager.AppSettings["CaminhoProcessado"];

            DirectoryInfo dir = new DirectoryInfo(path);
            // Only *.xml files directly in the folder are read; subfolders are ignored, and an
            // empty folder returns true.
            FileInfo[] Arquivos = dir.GetFiles("*.xml", SearchOption.TopDirectoryOnly);


            foreach (var file in Arquivos)
            {
                try
                {
                    var doc = XDocument.Load(file.FullName);
                    // If Load throws, resultado keeps the previous file's value, which for the
                    // first file is the initial true. An unreadable file is then deleted or moved
                    // like an imported one.
                    resultado = importaDadosArquivoPC(doc);
                }
                catch
                {

                }

                // A false result returns at once, leaving this file and all later ones in the
                // folder.
                if (resultado)
                {
                    if (apagar)
                        file.Delete();
                    else
                    {
                        try
                        {
                            // MoveTo throws when strBkp is missing or already holds a file of that
                            // name; the catch then deletes the source, so a processed file does
                            // not stay in the input folder.
                            file.MoveTo(Path.Combine(strBkp, file.Name));
                        }
                        catch
                        {
                            file.Delete();
                        }
                    }
                }
                else
                    return false;
            }
            return true;
        }

        /// <summary>
        /// importaDadosArquivoPC calls this before inserting the detail lists for idFilaPC.
        /// </summary>
        public void LimparHardSoft(int idFilaPC)
        {
            PCDAO pcdao = new PCDAO();
            pcdao.limparFilaPC(idFilaPC);
        }
    }
}
