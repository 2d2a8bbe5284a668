// Stand-in for a WISPr hotspot's access gateway and login server: the program that runs it alone, as
// `mono out/WisprHotspot.exe [prefix]` (by default http://127.0.0.1:8099/), until it is interrupted.
using System;
using System.Threading;

namespace WisprHotspot
{
    /// <summary>
    /// Entry point of WisprHotspot.exe.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Serves the hotspot on the prefix given (or <see cref="HotspotServer.DefaultPrefix"/>) until Ctrl+C.
        /// </summary>
        /// <param name="args">optional: the HTTP prefix, e.g. "http://127.0.0.1:8099/"</param>
        /// <returns>0, or 1 when the prefix cannot be served</returns>
        public static int Main(string[] args)
        {
            string prefix = (args.Length > 0) ? args[0] : HotspotServer.DefaultPrefix;
            using (HotspotServer server = new HotspotServer(prefix, HotspotServer.DefaultAccountsFile))
            {
                try
                {
                    server.Start();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("WisprHotspot: cannot serve {0}: {1}", prefix, e.Message);
                    return 1;
                }

                Console.WriteLine("WisprHotspot: serving {0} (probe any page; login {0}wispr/login)", prefix);
                ManualResetEvent stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
            return 0;
        }
    }
}
