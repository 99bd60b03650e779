/*
 * Maps rows of SQL Server's sysdiagrams table: name, principal id, diagram id, optional version
 * and a binary definition.
 */
namespace WELMERA
{
    using System;
    
    public partial class sysdiagrams
    {
        public string name { get; set; }
        public int principal_id { get; set; }
        public int diagram_id { get; set; }
        public Nullable<int> version { get; set; }
        public byte[] definition { get; set; }
    }
}
