/*
 * Reports whether any process with the given name is running. It logs the first match at verbose
 * level, and any exception is logged as a warning and treated as "not running".
 */
using System;
using System.Diagnostics;
using Galrotro.LogEngine;

namespace Galrotro.Core.Internals.Vpn
{
    class VpnProcessChecker
    {
        private static readonly Logger Logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Core);

        internal static bool RunningVpnProcess(string pattern)
        {
            using var t = new Tracer(pattern);

            try
            {
                // Process.GetProcessesByName matches the process name without its ".exe"
                // extension; an empty result means no such process.
                var processes = Process.GetProcessesByName(pattern);
                if (processes.Length > 0)
                {
                    Logger.Log(TraceLevel.Verbose, "RunningVpnProcess: " + processes[0].ProcessName);
                    processes[0].Dispose();
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and control falls through to return false, so an error
                // reads the same as no matching process.
                Logger.Log(TraceLevel.Warning, ex);
            }

            return false;
        }
    }
}
