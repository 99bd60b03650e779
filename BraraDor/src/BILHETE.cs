/*
 * Holds one counter report for a device: two dates, colour and mono counts, serial and model, all
 * set through properties.
 */
using System;

namespace BraraDor
{
    public class BILHETE
    {
        public BILHETE() { }
        
        public DateTime added_date { get; set; }
        public DateTime report_date { get; set; }
        public int color_counter { get; set; }
        public int mono_counter { get; set; }
        public string serial_number { get; set; }
        public string model_name { get; set; }
        
    }
}
