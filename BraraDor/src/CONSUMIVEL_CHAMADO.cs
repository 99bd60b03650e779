/*
 * Identifies a consumable by id, description and part number, with an optional rendimento count
 * that stays null when unknown.
 */
namespace BraraDor
{
    using System;

    public class CONSUMIVEL_CHAMADO
    {
        public CONSUMIVEL_CHAMADO()
        { }

        public int CONSUMIVEL_ID { get; set; }
        public string CONSUMIVEL_DESCRICAO { get; set; }
        public string CONSUMIVEL_PART_NUMBER { get; set; }
        public Nullable<int> CONSUMIVEL_RENDIMENTO { get; set; }
    }
}
