/*
 * Links an equipment, a print type and a paper size, each given by name and id, to a decimal value
 * and an optional volume. All members are public fields. The constructor takes each name before
 * its id; _volume may be null, and _valor defaults to 0 when the object is built empty.
 */
namespace BraraDor
{
    public class EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL_DESCRICAO
    {
        public string _Equipamento;
        public string _TipoImpressao;
        public string _TamanhoPapel;
        public int _idEquipamento;
        public int _idTipoImpressao;
        public int _idTamanhoPapel;
        public decimal _valor;
        public int? _volume;

        public EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL_DESCRICAO(string Equipamento, int idEquipamento, string TipoImpressao,
            int idTipoImpressao, string TamanhoPapel, int idTamanhoPapel, decimal valor, int? volume)
        {
            _Equipamento = Equipamento;
            _TamanhoPapel = TamanhoPapel;
            _TipoImpressao = TipoImpressao;
            _idEquipamento = idEquipamento;
            _idTamanhoPapel = idTamanhoPapel;
            _idTipoImpressao = idTipoImpressao;
            _valor = valor;
            _volume = volume;
        }
        public EQUIPAMENTO_TIPO_IMPRESSAO_TAMANHO_PAPEL_DESCRICAO(){ }
    }
}
