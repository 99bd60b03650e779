namespace WELMERA.Faturamento
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Each method opens its own LORNEVIKEntities context, so entities returned here are not tracked by
    /// any context a later call uses.
    /// </summary>
    public class TipoEquipamentoDAO
    {
        /// <summary>
        /// Método que insere um tipo de equipamento na base
        /// </summary>
        /// <param name="objTipoEquipamento"></param>
        /// <returns>Boolean</returns>
        public bool inserirTipoEquipamento(TIPO_EQUIPAMENTO objTipoEquipamento)
        {
            try
            {
                // Any failure in the add or the save is caught below and reported only as false,
                // so callers cannot tell why an insert failed.
                LORNEVIKEntities db = new LORNEVIKEntities();
                db.TIPO_EQUIPAMENTO.Add(objTipoEquipamento);
                db.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Método que retorna o tipo de equipamento de acordo com o ID
        /// </summary>
        /// <param name="idTipoEquipamento"></param>
        /// <returns>TIPO_EQUIPAMENTO</returns>
        public TIPO_EQUIPAMENTO obterTipoEquipamento(int idTipoEquipamento)
        {
            try
            {
                
                LORNEVIKEntities db = new LORNEVIKEntities();
                // FirstOrDefault gives null when no row has this id. That null and a caught
                // exception both reach the caller as null.
                TIPO_EQUIPAMENTO objTipoEqu = db.TIPO_EQUIPAMENTO.Where(p => p.TIPO_EQUIPAMENTO_ID == idTipoEquipamento).FirstOrDefault();
                return objTipoEqu;

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Método que retorna todos os tipos de equipamentos de um determinado contrato
        /// </summary>
        /// <param name="idContrato"></param>
        /// <returns>List(TIPO_EQUIPAMENTO)</returns>
        public List<TIPO_EQUIPAMENTO> obterTipoEquipamentoContrato(int idContrato)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // Only active types are listed. A contract with none gives an empty list, and null
                // means the query failed.
                List<TIPO_EQUIPAMENTO> resultado = db.TIPO_EQUIPAMENTO.Where(p => p.CONTRATO_ID == idContrato && p.TIPO_EQUIPAMENTO_ATIVO == true).ToList();
                return resultado;

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Método que retorna todos os tipos de equipamentos de um determinado contrato de acordo com o tipo de impressao e tamanho de impressao
        /// </summary>
        /// <param name="idContrato"></param>
        /// <param name="idtipoImpressao"></param>
        /// <param name="idtamanhoImpressao"></param>
        /// <returns>List(TIPO_EQUIPAMENTO)</returns>
        public List<TIPO_EQUIPAMENTO> obterTipoEquipamentoContrato(int idContrato, int idtipoImpressao, int idtamanhoImpressao)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // The join runs once per matching price row, so a type with several active or
                // inactive price rows for the same print type and paper size appears more than
                // once.
                List<TIPO_EQUIPAMENTO> resultado = db.TIPO_EQUIPAMENTO.Join(db.TIPO_EQUIPAMENTO_VALOR_IMPRESSAO,
                    p => p.TIPO_EQUIPAMENTO_ID,
                    ti => ti.TIPO_EQUIPAMENTO_ID,
                    (p, ti) => new { p, ti }).Where(pti => pti.p.CONTRATO_ID == idContrato && pti.p.TIPO_EQUIPAMENTO_ATIVO == true && pti.ti.TIPO_IMPRESSAO_ID == idtipoImpressao && pti.ti.TAMANHO_PAPEL_ID == idtamanhoImpressao).Select(pti => pti.p).ToList();
                return resultado;

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Método que deativa o tipo de equipamento
        /// </summary>
        /// <param name="idTipoEquipamento"></param>
        /// <returns>Boolean</returns>
        public bool desativarTipoEquipamento(int idTipoEquipamento)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // If no row has this id, objTipoEqu is null. The assignment then throws and the
                // catch returns false.
                TIPO_EQUIPAMENTO objTipoEqu = db.TIPO_EQUIPAMENTO.Where(p => p.TIPO_EQUIPAMENTO_ID == idTipoEquipamento).FirstOrDefault();
                // Switching off only clears the flag. The row stays, and lookups by id still
                // return it.
                objTipoEqu.TIPO_EQUIPAMENTO_ATIVO = false;
                db.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
