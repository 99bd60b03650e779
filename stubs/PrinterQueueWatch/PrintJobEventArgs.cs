// Stand-in for PrinterQueueWatch: the arguments of the JobAdded event.
using System;

namespace PrinterQueueWatch
{
    public class PrintJobEventArgs : EventArgs
    {
        internal PrintJobEventArgs(PrintJob printJob)
        {
            PrintJob = printJob;
        }

        public PrintJob PrintJob { get; private set; }
    }
}
