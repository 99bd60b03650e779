namespace WELMERA.Faturamento
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Rental equipment types are linked to TIPO_EQUIPAMENTO by TIPO_EQUIPAMENTO_ID and are
    /// switched off rather than deleted.
    /// </summary>
    public class TipoEquipamentoLocacaoDAO
    {
        /// <summary>
        /// Método que insere um tipo de equipamento de locação na base
        /// </summary>
        /// <param name="objTipoEquipamentoLocacao"></param>
        /// <returns>Boolean</returns>
        public bool inserirTipoEquipamentoLocacao(TIPO_EQUIPAMENTO_LOCACAO objTipoEquipamentoLocacao)
        {
            try
            {
                // Any failure in the add or the save is caught and reported only as false.
                LORNEVIKEntities db = new LORNEVIKEntities();
                db.TIPO_EQUIPAMENTO_LOCACAO.Add(objTipoEquipamentoLocacao);
                db.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Método que retorna o tipo de equipamento de locação de acordo com o ID
        /// </summary>
        /// <param name="idTipoEquipamentoLocacao"></param>
        /// <returns>TIPO_EQUIPAMENTO_LOCACAO</returns>
        public TIPO_EQUIPAMENTO_LOCACAO obterTipoEquipamentoLocacao(int idTipoEquipamentoLocacao)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // This lookup ignores the active flag, so a switched-off record is still returned
                // by its id.
                TIPO_EQUIPAMENTO_LOCACAO objTipoEquLoc = db.TIPO_EQUIPAMENTO_LOCACAO.Where(p => p.TIPO_EQUIPAMENTO_LOCACAO_ID == idTipoEquipamentoLocacao).FirstOrDefault();
                return objTipoEquLoc;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Método que retorna o tipo de equipamento de locação de acordo com o ID do TIPO_EQUIPAMENTO
        /// </summary>
        /// <param name="idTipoEquipamento"></param>
        /// <returns>TIPO_EQUIPAMENTO_LOCACAO</returns>
        public TIPO_EQUIPAMENTO_LOCACAO obterTipoEquipamentoLocacaoPorEquipamento(int idTipoEquipamento)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // Only an active record is returned. If several active records share the equipment
                // type, FirstOrDefault picks one with no ordering applied.
                TIPO_EQUIPAMENTO_LOCACAO objTipoEquLoc = db.TIPO_EQUIPAMENTO_LOCACAO.Where(p => p.TIPO_EQUIPAMENTO_ID == idTipoEquipamento && p.TIPO_EQUIPAMENTO_LOCACAO_ATIVO == true).FirstOrDefault();
                return objTipoEquLoc;
            }
            catch
            {

                return null;
            }
        }

        /// <summary>
        /// Método que retornar todos os tipos de equipamentos de uma determinada locação
        /// </summary>
        /// <param name="idFaturamento"></param>
        /// <returns>List(TIPO_EQUIPAMENTO_LOCACAO)</returns>
        public List<TIPO_EQUIPAMENTO_LOCACAO> obterTipoEquipamentoLocacaoFaturamento(int idFaturamento)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // Each billing rental row is matched through its FILA's equipment type, so many
                // rows of one type give duplicate matches.
                List<TIPO_EQUIPAMENTO_LOCACAO> resultado = db.FATURAMENTO_LOCACAO.Join(db.TIPO_EQUIPAMENTO_LOCACAO,
                    f => f.FILA.TIPO_EQUIPAMENTO_ID,
                    p => p.TIPO_EQUIPAMENTO_ID,
                    (f, p) => new { f, p }).Where(h => h.f.FATURAMENTO_ID == idFaturamento).Select(h => h.p).Distinct().ToList();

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
        /// <param name="idTipoEquipamentoLocacao"></param>
        /// <returns>Boolean</returns>
        public bool desativarTipoEquipamentoLocacao(int idTipoEquipamentoLocacao)
        {
            try
            {
                LORNEVIKEntities db = new LORNEVIKEntities();
                // If the id is missing, the result is null. Setting the flag then throws and the
                // method returns false.
                TIPO_EQUIPAMENTO_LOCACAO objTipoEquLoc = db.TIPO_EQUIPAMENTO_LOCACAO.Where(p => p.TIPO_EQUIPAMENTO_LOCACAO_ID == idTipoEquipamentoLocacao).FirstOrDefault();
                objTipoEquLoc.TIPO_EQUIPAMENTO_LOCACAO_ATIVO = false;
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
