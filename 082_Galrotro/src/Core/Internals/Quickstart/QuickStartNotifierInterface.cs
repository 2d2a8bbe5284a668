/*
 * Records that QuickStart needs a PIN or PUK check by writing the text "True" under
 * QuickStartPinPukCheck through RegistryData.WriteVfUser. A failed write is logged and swallowed,
 * so callers carry on either way.
 */
namespace Galrotro.Core.Internals.Quickstart
{
    using System;
    using System.Diagnostics;
    using Galrotro.Core.Contracts;
    using LogEngine;
    using Platform;

    internal sealed class QuickStartNotifierInterface : IQuickStartNotifierInterface
    {
        private static readonly Logger Logger = LoggerProvider.GetKnownLogger(KnownLoggerType.L2);

        public void InvokePinRequired()
        {
            try
            {
                Logger.Log(TraceLevel.Verbose, "Writing registry key for notifier.");
                RegistryData.WriteVfUser("QuickStartPinPukCheck", true.ToString());
            }
            catch(Exception ex)
            {
                Logger.Log(TraceLevel.Error, ex, "Failed to write registry key.");
            }
        }
    }
}
