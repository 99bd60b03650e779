/*
 * Alert type values numbered 1 to 13, to compare against TIPO_ALERTA_ID values such as those that
 * AlertaDAO filters on.
 */
using System;

namespace WELMERA.Enum
{
    public enum EnumTipoAlerta
    {
        Consumiveis_nao_originais = 1,
        Substituicao_consumiveis = 2,
        Retirada_antecipada = 3,
        Impressora_OffLine = 4,
        Chamados_criticos = 5,
        Chamados_muito_criticos = 6,
        Nivel_toner_baixo = 7,
        Solicitacoes_pendentes = 8,
        TrocaToner = 9,
        AlertaCota = 10,
        ChamadosSemAcao = 11,
        AberturaChamado = 12,
        EstoqueBaixo = 13
    }

   
}
