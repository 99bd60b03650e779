/*
 * Holds one printer's row in a six-month report. It carries the project, location, queue,
 * equipment, address, serial and installation date, then six month labels. Two counts, FAT_QTDE
 * and COM_QTDE, go with the labels, all three sets numbered 1 to 6.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

namespace BraraDor
{
    public class RELATORIO_CONSUMO
    {
        /// <summary>
        /// Fills only the printer identity and installation date, so the six month labels stay null
        /// and all twelve counts stay 0 until set.
        /// </summary>
        public RELATORIO_CONSUMO(int _IMPRESSORA_ID, string _PROJETO_NOME, string _LOCAL_NOME, string _FILA_NOME, string _EQUIPAMENTO_DESCRICAO, string _IP, string _SERIAL, DateTime _DATA_INSTALACAO)
        {
            IMPRESSORA_ID = _IMPRESSORA_ID;
            PROJETO_NOME = _PROJETO_NOME;
            LOCAL_NOME = _LOCAL_NOME;
            FILA_NOME = _FILA_NOME;
            EQUIPAMENTO_DESCRICAO = _EQUIPAMENTO_DESCRICAO;
            DATA_INSTALACAO = _DATA_INSTALACAO;
            IP = _IP;
            SERIAL = _SERIAL;
        }
        /// <summary>
        /// Leaves DATA_INSTALACAO at DateTime.MinValue and IMPRESSORA_ID at 0 until assigned.
        /// </summary>
        public RELATORIO_CONSUMO() { }
        public int IMPRESSORA_ID { get; set; }
        public string PROJETO_NOME { get; set; }
        public string LOCAL_NOME { get; set; }
        public string FILA_NOME { get; set; }
        public string EQUIPAMENTO_DESCRICAO { get; set; }
        public DateTime DATA_INSTALACAO { get; set; }
        public string IP { get; set; }
        public string SERIAL { get; set; }
        /// <summary>
        /// Month labels are plain strings, so their format is whatever the code filling them
        /// writes.
        /// </summary>
        public string MES1 { get; set; }
        public string MES2 { get; set; }
        public string MES3 { get; set; }
        public string MES4 { get; set; }
        public string MES5 { get; set; }
        public string MES6 { get; set; }
        /// <summary>
        /// Counts are non-nullable int, so a month with no data reads 0, the same as a month with
        /// zero pages.
        /// </summary>
        public int FAT_QTDE_1 { get; set; }
        public int FAT_QTDE_2 { get; set; }
        public int FAT_QTDE_3 { get; set; }
        public int FAT_QTDE_4 { get; set; }
        public int FAT_QTDE_5 { get; set; }
        public int FAT_QTDE_6 { get; set; }
        public int COM_QTDE_1 { get; set; }
        public int COM_QTDE_2 { get; set; }
        public int COM_QTDE_3 { get; set; }
        public int COM_QTDE_4 { get; set; }
        public int COM_QTDE_5 { get; set; }
        public int COM_QTDE_6 { get; set; }
    }
}
