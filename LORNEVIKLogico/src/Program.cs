/*
 * Hands one LORNEVIKLogico instance to the Windows service control manager, with no interactive
 * install path.
 */
using System.ServiceProcess;

namespace LORNEVIKLogico
{
    static class Program
    {
        static void Main()
        {
            ServiceBase.Run(new ServiceBase[] { new LORNEVIKLogico() });
        }
    }
}
