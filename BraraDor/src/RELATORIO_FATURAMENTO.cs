/*
 * Holds one billing report row for a printer. It carries the contract, grouping, location with
 * address, queue and its value, equipment and type, paper size and print type. It also carries the
 * counter readings with their dates, page totals, unit prices for mono, colour and A3, the valorMI
 * amounts and totals. The long constructor copies forty arguments into properties. Properties
 * outside its list keep their defaults until set: CentroCusto, EquipamentoColorido, valorOutros,
 * ValorTotalFila, the mono and A3 counter pairs, QtdeMonoA3 and QtdeColorA3.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;


namespace BraraDor
{
    public class RELATORIO_FATURAMENTO
    {
        /// <summary>
        /// Positional callers must match this order exactly: _valorTotal sits between
        /// _valorUnitario and _idEquipamento, and _ValorMI comes before the dates.
        /// _ValorUnitarioColor and _ValorUnitarioColorA3 are int and widen to decimal on
        /// assignment, so only whole values arrive through them. _QtdeMono and _QtdeColor are int
        /// and widen to the long properties.
        /// </summary>
        public RELATORIO_FATURAMENTO(int _idContrato, string _contrato, int _idAgrupamento, string _Agrupamento, int _idLocal, string _Local, string _Local_endereco,
            int _idFila, string _fila, decimal _valorFila, int _idImpressora, string _serial, string _IP, long _ContadorInicial, long _ContadorFinal, long _paginas, int _idTipoEquipamento, 
            string _TipoEquipamento, string _tamanhoPapel, string _TipoImpressao, decimal _valorUnitario, decimal _valorTotal, int _idEquipamento, string _Equipamento, decimal _ValorMI, DateTime _dtContadorInicial, 
            DateTime _dtContadorFinal, int _DiasLocacao, decimal _ValorEquipamento, long _ContadorColorInicial, long _ContadorColorFinal, int _QtdeMono, int _QtdeColor, int _ValorUnitarioColor, decimal? _ValorMIMono, decimal? _ValorMIColor, decimal? _ValorMIMonoA3, decimal? _ValorMIColorA3, decimal _valorUnitarioA3, int _ValorUnitarioColorA3)
        {
            this.idContrato = _idContrato;
            this.Contrato = _contrato;
            this.idAgrupamento = _idAgrupamento;
            this.Agrupamento = _Agrupamento;
            this.Local_endereco = _Local_endereco;
            this.idLocal = _idLocal;
            this.Local = _Local;
            this.idEquipamento = _idEquipamento;
            this.Equipamento = _Equipamento;
            this.idFila = _idFila;
            this.Fila = _fila;
            // valorFila, dtContadorFinal and ValorEquipamento are nullable properties fed from
            // non-nullable arguments. A constructed row therefore always has values there, and
            // null arises only through the parameterless constructor or a setter.
            this.valorFila = _valorFila;
            this.idImpressora = _idImpressora;
            this.Serial = _serial;
            this.IP = _IP;
            this.ContadorInicial = _ContadorInicial;
            this.ContadorFinal = _ContadorFinal;
            // paginas is taken as given, not derived from the counters. Readings of 1000 and 1500
            // do not set it to 500 here.
            this.paginas = _paginas;
            this.idTipoEquipamento = _idTipoEquipamento;
            this.TipoEquipamento = _TipoEquipamento;
            this.TamanhoPapel = _tamanhoPapel;
            this.TipoImpressao = _TipoImpressao;
            this.valorUnitario = _valorUnitario;
            this.valorUnitarioColor = _ValorUnitarioColor;
            this.valorUnitarioA3 = _valorUnitarioA3;
            this.valorUnitarioColorA3 = _ValorUnitarioColorA3;
            this.valorMI = _ValorMI;
            // valorTotal is stored as passed and not recomputed from the quantities and unit
            // prices.
            this.valorTotal = _valorTotal;
            this.dtContadorFinal = _dtContadorFinal;
            this.dtContadorInicial = _dtContadorInicial;
            this.DiasLocacao = _DiasLocacao;
            this.ValorEquipamento = _ValorEquipamento;
            this.QtdeColor = _QtdeColor;
            this.QtdeMono = _QtdeMono;
            this.ContadorColorInicial = _ContadorColorInicial;
            this.ContadorColorFinal = _ContadorColorFinal;
            this.valorMIMono = _ValorMIMono;
            this.valorMIColor = _ValorMIColor;
            this.valorMIMonoA3 = _ValorMIMonoA3;
            this.valorMIColorA3 = _ValorMIColorA3;
        }
        /// <summary>
        /// Leaves every property at its default: 0 for numbers, null for strings and nullable
        /// values, DateTime.MinValue for dtContadorInicial.
        /// </summary>
        public RELATORIO_FATURAMENTO() { }
        public int idContrato { get; set; }
        public string CentroCusto { get; set; }
        public string Contrato { get; set; }
        public int idAgrupamento { get; set; }
        public string Agrupamento { get; set; }
        public int idLocal { get; set; }
        public string Local { get; set; }
        public string Local_endereco { get; set; }
        public int idEquipamento { get; set; }
        public string Equipamento { get; set; }
        public int idFila { get; set; }
        public string Fila { get; set; }
        public decimal? valorFila { get; set; }
        public int idImpressora { get; set; }
        public string Serial { get; set; }
        public string IP { get; set; }
        public long ContadorInicial { get; set; }
        public long ContadorFinal { get; set; }
        public long paginas { get; set; }
        public int idTipoEquipamento { get; set; }
        public string TipoEquipamento { get; set; }
        public bool? EquipamentoColorido { get; set; }
        public string TamanhoPapel { get; set; }
        public string TipoImpressao { get; set; }
        public decimal valorUnitario { get; set; }
        public decimal valorUnitarioColor { get; set; }
        public decimal valorUnitarioA3 { get; set; }
        public decimal valorUnitarioColorA3 { get; set; }
        public decimal valorMI { get; set; }
        public decimal? valorOutros { get; set; }
        public decimal? valorMIMono { get; set; }
        public decimal? valorMIColor { get; set; }
        public decimal? valorMIMonoA3 { get; set; }
        public decimal? valorMIColorA3 { get; set; }
        public decimal valorTotal { get; set; }
        public DateTime dtContadorInicial { get; set; }
        public DateTime? dtContadorFinal { get; set; }
        public int DiasLocacao { get; set; }
        public decimal? ValorEquipamento { get; set; }
        public decimal? ValorTotalFila { get; set; }
        /// <summary>
        /// The long constructor fills ContadorInicial/ContadorFinal and the colour pair, but leaves
        /// the mono pair and both A3 pairs null.
        /// </summary>
        public long? ContadorMonoInicial { get; set; }
        public long? ContadorMonoFinal { get; set; }
        public long? ContadorColorInicial { get; set; }
        public long? ContadorColorFinal { get; set; }
        public long? ContadorA3Inicial { get; set; }
        public long? ContadorA3Final { get; set; }
        public long? ContadorColorA3Inicial { get; set; }
        public long? ContadorColorA3Final { get; set; }
        /// <summary>
        /// QtdeMonoA3 and QtdeColorA3 are never set by the constructor and stay 0 until assigned.
        /// </summary>
        public long QtdeMono { get; set; }
        public long QtdeColor { get; set; }
        public long QtdeMonoA3 { get; set; }
        public long QtdeColorA3 { get; set; }
    }
}
