/*
 * Holds one billing line for a printer queue awaiting or recording approval. It carries the
 * location and queue identity, the counter window with start and end dates, the mono and colour
 * page counts, and the approval stamp. The full constructor fills those identity, counter and
 * approval fields. The price fields, size fields, TipoEquipamento, TipoImpressao and the split
 * mono/colour counters keep their default values until set through their setters. The class
 * carries [Serializable], so serializers that require that attribute accept its instances.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

namespace BraraDor
{
    [Serializable]
    public class FATURAMENTO_APROVACAO
    {
        /// <summary>
        /// Positional callers must follow this parameter order, which differs from the property
        /// order: _DataAprovacao is the 14th of the 21 arguments, _Aprovador the 15th, and
        /// _Agrupamento and _CentroCusto come last.
        /// </summary>
        public FATURAMENTO_APROVACAO(string _TipoLocal, string _LocalNome, string _FilaNome, string _Serial, string _IP, DateTime? _DataIni, long _ContadorInicial, DateTime? _DataFim, long _ContadorFinal, long _QtdeMono, long? _QtdeColor, int _idImpressora, int _idFila, DateTime? _DataAprovacao, string _Aprovador, string _Contato, int _idLocal, string _Registro, bool _EquipamentoColorido, string _Agrupamento, string _CentroCusto)
        {
            this.Agrupamento = _Agrupamento;
            this.TipoLocal = _TipoLocal;
            this.LocalNome = _LocalNome;
            this.FilaNome = _FilaNome;
            this.Serial = _Serial;
            this.IP = _IP;
            this.DataIni = _DataIni;
            this.ContadorInicial = _ContadorInicial;
            this.DataFim = _DataFim;
            this.ContadorFinal = _ContadorFinal;
            this.QtdeMono = _QtdeMono;
            this.QtdeColor = _QtdeColor;
            this.idImpressora = _idImpressora;
            this.idFila = _idFila;
            this.Aprovador = _Aprovador;
            this.DataAprovacao = _DataAprovacao;
            this.Contato = _Contato;
            this.idLocal = _idLocal;
            this.Registro = _Registro;
            this.EquipamentoColorido = _EquipamentoColorido;
            this.CentroCusto = _CentroCusto;
        }
        /// <summary>
        /// Leaves every property at its default: null for strings and nullable values, 0 for
        /// numbers and false for EquipamentoColorido. It lets object initializers and serializers
        /// build an instance and fill it afterwards.
        /// </summary>
        public FATURAMENTO_APROVACAO() { }
        public string Agrupamento { get; set; }
        public string LocalNome { get; set; }
        public string TipoLocal { get; set; }
        public string TipoEquipamento { get; set; }
        public string CentroCusto { get; set; }
        public string FilaNome { get; set; }
        /// <summary>
        /// The three fixed prices are non-nullable decimals, so an unset price reads as 0 rather
        /// than null.
        /// </summary>
        public Decimal PrecoFixo { get; set; }
        public Decimal PrecoFixoFinal { get; set; }
        public Decimal PrecoFixoCobrado { get; set; }
        public string Serial { get; set; }
        public string IP { get; set; }
        public DateTime? DataIni { get; set; }
        public long ContadorInicial { get; set; }
        public DateTime? DataFim { get; set; }
        public long ContadorFinal { get; set; }
        public long QtdeMono { get; set; }
        /// <summary>
        /// QtdeColor is nullable while QtdeMono is not, so a row with no colour count keeps null
        /// instead of 0.
        /// </summary>
        public long? QtdeColor { get; set; }
        /// <summary>
        /// The unit prices, totals and ValorTotal are nullable and not set by the full constructor,
        /// so they stay null until assigned.
        /// </summary>
        public Decimal? PrecoUniMono { get; set; }
        public Decimal? PrecoUniColor { get; set; }
        public Decimal? PrecoTotalMono { get; set; }
        public Decimal? PrecoTotalColor { get; set; }
        public Decimal? ValorTotal { get; set; }
        public int idImpressora { get; set; }
        public int idFila { get; set; }
        public string Tamanho { get; set; }
        public int idLocal { get; set; }
        public DateTime? DataAprovacao { get; set; }
        public string Aprovador { get; set; }
        public string Registro { get; set; }
        public string Contato { get; set; }
        /// <summary>
        /// These split counters are set by no constructor and stay null unless a caller assigns
        /// them.
        /// </summary>
        public long? ContadorInicialMono { get; set; }
        public long? ContadorFinalMono { get; set; }
        public long? ContadorInicialColor { get; set; }
        public long? ContadorFinalColor { get; set; }
        public Boolean EquipamentoColorido { get; set; }
        public int idTamanho { get; set; }
        public string TipoImpressao { get; set; }
    }
}
