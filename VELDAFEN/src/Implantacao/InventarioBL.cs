/*
 * Wraps WELMERA.Inventario.InventarioDAO for equipment inventory records, with each method
 * building a fresh DAO and forwarding to it. Insertion upper-cases and trims the serial and
 * refuses it if a record with that serial already exists. New records are stored as active, not in
 * use and stamped with the current time. Updates load the record by id, overwrite some of its
 * fields and save it back.
 */
using System;
using System.Collections.Generic;
using WELMERA;
using BraraDor;

namespace VELDAFEN.Implantacao
{
    public class InventarioBL
    {
        /// <summary>
        /// Registers equipment by serial. Returns false with a message when the serial already
        /// exists. The duplicate lookup uses the same normalised serial that is stored.
        /// </summary>
        public bool inserirInventario(int idEquipamento, string Serial, string NotaFiscal,out string result)
        {
            // result stays empty unless the duplicate check trips; otherwise the DAO's insert
            // result is returned as is.
            result = string.Empty;

            var dalInventario = new WELMERA.Inventario.InventarioDAO();

            // For example, " ab12x " is both looked up and later stored as "AB12X". A hit returns
            // false with the message in result.
            var temp = dalInventario.obterInventario(Serial.ToUpper().Trim());
            if (temp != null)
            {
                result = "Impressora já cadastrada!";
                return false;
            }

            INVENTARIO obj = new INVENTARIO();
            obj.EQUIPAMENTO_ID = idEquipamento;
            obj.INVENTARIO_ATIVO = true;
            obj.INVENTARIO_DATA_CADASTRO = DateTime.Now;
            obj.INVENTARIO_EM_USO = false;
            obj.INVENTARIO_NOTA_FISCAL = NotaFiscal;
            obj.INVENTARIO_SERIAL =Serial.ToUpper().Trim();

            return new WELMERA.Inventario.InventarioDAO().inserirInventario(obj);
        }

        public INVENTARIO obterInventario(int idInventario)
        {
            return new WELMERA.Inventario.InventarioDAO().obterInventario(idInventario);                
        }

        public INVENTARIO obterInventario(string serial)
        {
            // The serial is passed through unchanged, whereas inserirInventario searches with the
            // upper-cased, trimmed form.
            return new WELMERA.Inventario.InventarioDAO().obterInventario(serial);
        }


        public bool AtualizarInventario(int idInventario, int idEquipamento, string Serial, string notaFiscal, bool emUso)
        {
            // This is a read-modify-write, and an unknown id gives null, so the next line throws.
            // The serial here is stored exactly as passed. INVENTARIO_ATIVO and the registration
            // date keep their stored values.
            var obj = obterInventario(idInventario);
            obj.EQUIPAMENTO_ID = idEquipamento;                       
            obj.INVENTARIO_EM_USO = emUso;
            obj.INVENTARIO_NOTA_FISCAL = notaFiscal;
            obj.INVENTARIO_SERIAL = Serial;

            return new WELMERA.Inventario.InventarioDAO().AtualizarInventario(obj);
        }

        public List<INVENTARIO> ObterListaEquipamentos(int? idFabricante, int? idEquipamento,bool? bEmUso)
        {
            return new WELMERA.Inventario.InventarioDAO().ObterListaEquipamentos(idFabricante, idEquipamento, bEmUso);
        }

        /// <summary>
        /// Desativa o inventário
        /// </summary>
        /// <param name="idInventario"></param>
        /// <returns></returns>
        public bool desativarInventario(int idInventario)
        {
            return new WELMERA.Inventario.InventarioDAO().desativarInventario(idInventario);
        }

    }
}
