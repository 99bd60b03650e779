namespace WELMERA.Faturamento
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Per-print prices are stored per equipment type and are switched off rather than deleted.
    /// </summary>
    public class TipoEquipamentoValorImpressaoDAO
    {
        /// <summary>
        /// Método que insere um Tipo_Equipamento_Valor_Impressao na base
        /// </summary>
        /// <param name="objTipo_Equipamento_Valor_Impressao"></param>
        /// <returns>Boolean</returns>
        public bool inserirTipo_Equipamento_Valor_Impressao(TIPO_EQUIPAMENTO_VALOR_IMPRESSAO objTipo_Equipamento_Valor_Impressao)
        {
            try
            {
                // Any failure in the add or the save is caught and reported only as false.
                LORNEVIKEntities db = new LORNEVIKEntities();
                db.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.Add(objTipo_Equipamento_Valor_Impressao);
                db.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Método que retorna o Tipo_Equipamento_Valor_Impressao de acordo como ID
        /// </summary>
        /// <param name="idTipo_Equipamento_Valor_Impressao"></param>
        /// <returns>TIPO_EQUIPAMENTO_VALOR_IMPRESSAO</returns>
        public TIPO_EQUIPAMENTO_VALOR_IMPRESSAO obterTipo_Equipamento_Valor_Impressao(int idTipo_Equipamento_Valor_Impressao)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // This lookup ignores the active flag, so a switched-off price is still found by
                // its id.
                TIPO_EQUIPAMENTO_VALOR_IMPRESSAO objTipEquImpr = db.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.Where(p => p.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ID == idTipo_Equipamento_Valor_Impressao).FirstOrDefault();
                return objTipEquImpr;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Método que retorna uma lista de Tipo_Equipamento_Valor_Impressao de acordo como ID do TIPO_EQUIPAMENTO
        /// </summary>
        /// <param name="idTipo_Equipamento"></param>
        /// <returns>List(TIPO_EQUIPAMENTO_VALOR_IMPRESSAO)</returns>
        public List<TIPO_EQUIPAMENTO_VALOR_IMPRESSAO> obterListaTipoEquipamentoValor_Impressao(int idTipo_Equipamento)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // Only active prices are listed. An empty list means none were found, and null
                // means the query failed.
                List<TIPO_EQUIPAMENTO_VALOR_IMPRESSAO> resultado = db.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.Where(p => p.TIPO_EQUIPAMENTO_ID == idTipo_Equipamento && p.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ATIVO == true).ToList();
                return resultado;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Método que deativa o Tipo_Equipamento_Valor_Impressao
        /// </summary>
        /// <param name="idTipo_Equipamento_Valor_Impressao"></param>
        /// <returns>Boolean</returns>
        public bool desativarTipo_Equipamento_Valor_Impressao(int idTipo_Equipamento_Valor_Impressao)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // A missing id leaves objTipEquImpr null. Setting the flag then throws, and the
                // catch returns false.
                TIPO_EQUIPAMENTO_VALOR_IMPRESSAO objTipEquImpr = db.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO.Where(p => p.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ID == idTipo_Equipamento_Valor_Impressao).FirstOrDefault();
                objTipEquImpr.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ATIVO = false;
                db.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Método que retorna uma lista de Tipo_Equipamento_Valor_Impressao de acordo como ID da fila
        /// </summary>
        /// <param name="idImpressora"></param>
        /// <returns>List(TIPO_EQUIPAMENTO_VALOR_IMPRESSAO)</returns>
        public List<TIPO_EQUIPAMENTO_VALOR_IMPRESSAO> obterValorImpressora(int idImpressora)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // Every FILA row with this IMPRESSORA_ID contributes all active price rows of its
                // equipment type, and repeated prices from several queues are returned once.
                List<TIPO_EQUIPAMENTO_VALOR_IMPRESSAO> resultado = db.FILA.Join(
                    db.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO,
                    f => f.TIPO_EQUIPAMENTO.TIPO_EQUIPAMENTO_ID,
                    tp => tp.TIPO_EQUIPAMENTO_ID,
                    (f, tp) => new { f, tp }).Where(h => h.f.IMPRESSORA_ID == idImpressora && h.tp.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO_ATIVO == true).Select(h => h.tp).AsEnumerable().Distinct().ToList();
                return resultado;
            }
            catch
            {
                return null;
            }
        }
    }
}
