// Stand-in for the Quick Start USB router modem's HTTP API, written from 085's client: the program
// that plugs the simulated modem in and runs it alone, as `mono out/QuickstartModem.exe [prefix]` (by
// default http://127.0.0.1:80/), until it is interrupted.
using System;
using System.Threading;

namespace QuickstartModem
{
    /// <summary>
    /// Entry point of QuickstartModem.exe.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Serves the modem's API on the prefix given (or <see cref="ModemServer.DefaultPrefix"/>),
        /// plugged in at that address, until Ctrl+C.
        /// </summary>
        /// <param name="args">optional: the HTTP prefix, e.g. "http://127.0.0.1:8080/"</param>
        /// <returns>0, or 1 when the prefix cannot be served</returns>
        public static int Main(string[] args)
        {
            string prefix = (args.Length > 0) ? args[0] : ModemServer.DefaultPrefix;
            using (ModemServer server = new ModemServer(prefix))
            {
                try
                {
                    server.Start();
                    DeviceAdapter.PlugIn(server.GatewayAddress);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("QuickstartModem: cannot serve {0}: {1}", server.Prefix, e.Message);
                    return 1;
                }

                Console.WriteLine("QuickstartModem: serving {0} (device address {1}, IMEI {2})", server.Prefix, server.GatewayAddress, server.State.Imei);
                ManualResetEvent stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                stop.WaitOne();
                DeviceAdapter.Unplug();
                server.Stop();
            }

            return 0;
        }
    }
}
