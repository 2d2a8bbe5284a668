/*
 * Finds the network interface whose Id, parsed as a GUID, equals the given adapter id, by scanning
 * NetworkInterface.GetAllNetworkInterfaces. It returns the first match, or null if there is none.
 */
namespace Galrotro.Core.Internals.Quickstart
{
    using System;
    using System.Diagnostics;
    using System.Net.NetworkInformation;
    using LogEngine;

    /// <summary>
    /// Gets the NetworkInterface for a specific WanDevice.
    /// </summary>
    internal sealed class NetworkInterfaceFromWanDevice
    {
        private static readonly Logger Logger = LoggerProvider.GetKnownLogger(KnownLoggerType.L2);
        #region Internal Functions

        /// <summary>
        /// Gets the network interface for a specific network adapter.
        /// </summary>
        /// <param name="networkAdapterId">reference to network adapter id</param>
        /// <returns>Network interface for this network adapter</returns>
        internal NetworkInterface GetNetworkInterface(Guid networkAdapterId)
        {
            Logger.Log(TraceLevel.Info, "Searching network interface for {0}", networkAdapterId.ToString());
            NetworkInterface[] networkInterface = NetworkInterface.GetAllNetworkInterfaces();

            foreach (var ni in networkInterface)
            {
                // Interfaces with a null or empty Id are skipped without trying to parse them.
                if (!string.IsNullOrEmpty(ni.Id))
                {
                    try
                    {
                        // An Id that is not in GUID format throws here. The exception is logged as
                        // a warning and the scan goes on to the next interface, so one odd
                        // interface does not stop the search.
                        var niId = new Guid(ni.Id);

                        if (niId == networkAdapterId)
                        {
                            return ni;
                        }
                    }
                    catch (FormatException ex)
                    {
                        Logger.Log(TraceLevel.Warning, ex);
                    }
                    catch(OverflowException ex)
                    {
                        Logger.Log(TraceLevel.Warning, ex);
                    }
                }
            }

            Logger.Log(TraceLevel.Warning, "No appropriate network interface found.");
            // A null return, not an exception, is what signals that no interface matched.
            return null;
        }

        #endregion
    }
}
