/*
 * Describes a CENTRO_CUSTO_CLIENTE owned by a required PROJETO_ID, with a name, an active flag and
 * optional mono and color quotas. It links to rows of its own type through a nullable parent id, a
 * collection and a single reference. It also keeps sets of BILHETAGEM_LOGICA,
 * BILHETAGEM_LOGICA_SEM_IMPRESSORA, FILA and USUARIO_BILHETAGEM rows, all started empty by the
 * constructor.
 */
namespace WELMERA
{
    using System;
    using System.Collections.Generic;
    
    public class CENTRO_CUSTO_CLIENTE
    {
        public CENTRO_CUSTO_CLIENTE()
        {
            this.BILHETAGEM_LOGICA = new HashSet<BILHETAGEM_LOGICA>();
            this.BILHETAGEM_LOGICA_SEM_IMPRESSORA = new HashSet<BILHETAGEM_LOGICA_SEM_IMPRESSORA>();
            // CENTRO_CUSTO_CLIENTE1 holds rows of this same type.
            this.CENTRO_CUSTO_CLIENTE1 = new HashSet<CENTRO_CUSTO_CLIENTE>();
            this.FILAs = new HashSet<FILA>();
            this.USUARIO_BILHETAGEM = new HashSet<USUARIO_BILHETAGEM>();
        }
    
        public int CENTRO_CUSTO_CLIENTE_ID { get; set; }
        public string CENTRO_CUSTO_CLIENTE_NOME { get; set; }
        public bool CENTRO_CUSTO_CLIENTE_ATIVO { get; set; }
        public int PROJETO_ID { get; set; }
        /// <summary>
        /// CENTRO_CUSTO_CLIENTE_PAI_ID, CENTRO_CUSTO_CLIENTE1 and CENTRO_CUSTO_CLIENTE2 all point
        /// at this same type, but as plain auto-properties nothing here links them or keeps them in
        /// step.
        /// </summary>
        public Nullable<int> CENTRO_CUSTO_CLIENTE_PAI_ID { get; set; }
        /// <summary>
        /// Both quotas are nullable, so null (no quota set) is distinct from 0.
        /// </summary>
        public Nullable<int> CENTRO_CUSTO_CLIENTE_COTA_MONO { get; set; }
        public Nullable<int> CENTRO_CUSTO_CLIENTE_COTA_COLOR { get; set; }
    
        public virtual ICollection<BILHETAGEM_LOGICA> BILHETAGEM_LOGICA { get; set; }
        public virtual ICollection<BILHETAGEM_LOGICA_SEM_IMPRESSORA> BILHETAGEM_LOGICA_SEM_IMPRESSORA { get; set; }
        public virtual ICollection<CENTRO_CUSTO_CLIENTE> CENTRO_CUSTO_CLIENTE1 { get; set; }
        public virtual CENTRO_CUSTO_CLIENTE CENTRO_CUSTO_CLIENTE2 { get; set; }
        public virtual PROJETO PROJETO { get; set; }
        public virtual ICollection<FILA> FILAs { get; set; }
        public virtual ICollection<USUARIO_BILHETAGEM> USUARIO_BILHETAGEM { get; set; }
    }
}
