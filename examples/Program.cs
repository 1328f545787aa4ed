/*
 * Runs one example chosen by the first command-line argument, passes it the remaining arguments
 * and returns its exit code; an unknown or missing name prints usage and returns 1.
 */
using System;
using System.Linq;

namespace miviVel.Examples
{
    /// <summary>
    /// Runs the example named by the first argument.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // With no arguments the name is empty, which falls through to the default usage
            // branch.
            var name = args.Length > 0 ? args[0] : string.Empty;
            var rest = args.Skip(1).ToArray();
            switch (name)
            {
                case "upgrade": return UpgradeExample.Run(rest);
                case "rtc": return RtcExample.Run(rest);
                case "dictate": return DictateExample.Run(rest);
                case "report": return ReportExample.Run(rest);
                case "login": return LoginExample.Run(rest);
                case "measure": return MeasureExample.Run(rest);
                default:
                    Console.WriteLine("usage: miviVel.Examples <example> [arguments]");
                    return 1;
            }
        }
    }
}
