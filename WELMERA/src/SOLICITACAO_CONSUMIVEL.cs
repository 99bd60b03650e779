/*
 * Maps a SOLICITACAO_CONSUMIVEL row: a quantity of one CONSUMIVEL tied to a LOCAL, a
 * SOLICITACAO_STATUS and the user in USUARIO_SOLICITANTE, with optional links to an INVENTARIO, a
 * CHAMADO and a second user. Later fields hold dates, receiver data, two counters, an ERP number,
 * an e-mail and a value; all are nullable or strings, so they can stay empty until filled.
 */
namespace WELMERA
{
    using System;
    
    public partial class SOLICITACAO_CONSUMIVEL
    {
        public int SOLICITACAO_CONSUMIVEL_ID { get; set; }
        public int CONSUMIVEL_ID { get; set; }
        /// <summary>
        /// Unlike the other keys, this user key has no _ID suffix, yet it is still a required int.
        /// </summary>
        public int USUARIO_SOLICITANTE { get; set; }
        public int LOCAL_ID { get; set; }
        public int SOLICITACAO_STATUS_ID { get; set; }
        public Nullable<int> INVENTARIO_ID { get; set; }
        public System.DateTime SOLICITACAO_CONSUMIVEL_DATA_SOLICITACAO { get; set; }
        public int SOLICITACAO_CONSUMIVEL_QUANTIDADE { get; set; }
        public string SOLICITACAO_CONSUMIVEL_OBSERVACAO { get; set; }
        public Nullable<System.DateTime> SOLICITACAO_CONSUMIVEL_DATA_ENTREGA { get; set; }
        public Nullable<bool> SOLICITACAO_CONSUMIVEL_ENTREGUE { get; set; }
        public string SOLICITACAO_CONSUMIVEL_NUMERO_ERP { get; set; }
        public string SOLICITACAO_CONSUMIVEL_RECEBEDOR { get; set; }
        public string SOLICITACAO_CONSUMIVEL_RECEBEDOR_DOCUMENTO { get; set; }
        /// <summary>
        /// Both counters are long, not int, so readings above 2,147,483,647 still fit.
        /// </summary>
        public Nullable<long> SOLICITACAO_CONSUMIVEL_CONTADOR_GERAL { get; set; }
        public Nullable<long> SOLICITACAO_CONSUMIVEL_CONTADOR_COLOR { get; set; }
        public Nullable<System.DateTime> SOLICITACAO_CONSUMIVEL_DATA_EMISSAO { get; set; }
        public Nullable<System.DateTime> SOLICITACAO_CONSUMIVEL_DATA_PREVISAO { get; set; }
        public string SOLICITACAO_CONSUMIVEL_EMAIL { get; set; }
        public Nullable<int> CHAMADO_ID { get; set; }
        public Nullable<decimal> SOLICITACAO_CONSUMIVEL_VALOR { get; set; }
        public Nullable<int> USUARIO_ATENDENTE_ID { get; set; }
    
        public virtual CHAMADO CHAMADO { get; set; }
        public virtual CONSUMIVEL CONSUMIVEL { get; set; }
        public virtual INVENTARIO INVENTARIO { get; set; }
        public virtual LOCAL LOCAL { get; set; }
        public virtual SOLICITACAO_STATUS SOLICITACAO_STATUS { get; set; }
        /// <summary>
        /// Two navigations point at USUARIO, matching the two user keys above; the names USUARIO
        /// and USUARIO1 do not say which key each follows, so confirm that before relying on
        /// either.
        /// </summary>
        public virtual USUARIO USUARIO { get; set; }
        public virtual USUARIO USUARIO1 { get; set; }
    }
}
