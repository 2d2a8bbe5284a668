/*
 * Finds the operating-system network interface whose identifier matches a WAN device's adapter
 * GUID. GetNetworkInterface scans every interface from NetworkInterface.GetAllNetworkInterfaces,
 * parses each Id as a Guid and returns the first match. A null device, an unparsable id or no
 * match each leaves a log entry, and a null device or no match returns null.
 */
using System;
using System.Diagnostics;
using System.Net.NetworkInformation;

using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Platform;

using Logger = Galrotro.LogEngine.Logger;
using LoggerProvider = Galrotro.LogEngine.LoggerProvider;
using KnownLoggerType = Galrotro.LogEngine.KnownLoggerType;

namespace Galrotro.BusinessLogic
{
    /// <summary>
    /// Implement the <see cref="INetworkInterfaceFromWanDevice"/> contract
    /// </summary>
    internal sealed class NetworkInterfaceFromWanDevice : INetworkInterfaceFromWanDevice
    {
        private static readonly Logger Logger = LoggerProvider.GetKnownLogger(KnownLoggerType.BusinessLogic);

        #region INetworkInterfaceFromWanDevice Members

        /// <summary>
        /// Find the network interface for a given WAN device
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public NetworkInterface GetNetworkInterface(WanDevice device)
        {
            if (device == null)
            {
                Logger.Log(TraceLevel.Error, "Device should not be null");
                return null;
            }

            Logger.Log(TraceLevel.Info, "Searching network interface for {0}", device.NetworkAdapterId);

            var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (var adapter in networkInterfaces)
            {
                // Interfaces with no Id cannot match, so they are passed over before the Guid
                // parse is tried.
                if (string.IsNullOrEmpty(adapter.Id))
                    continue;

                Guid adapterId;
                // A malformed Id is logged as a warning and skipped instead of ending the scan, so
                // one odd adapter does not hide a later match.
                try
                {
                    adapterId = new Guid(adapter.Id);
                }
                catch (FormatException e)
                {
                    Logger.Log(TraceLevel.Warning, e);
                    continue;
                }
                catch(OverflowException e)
                {
                    Logger.Log(TraceLevel.Warning, e);
                    continue;
                }

                // Comparison is by Guid value, so an Id written with braces or in lower case still
                // matches the same device id.
                if (adapterId != device.NetworkAdapterId)
                    continue;

                return adapter;
            }

            Logger.Log(TraceLevel.Warning, "No appropriate network interface found.");
            return null;
        }

        #endregion
    }
}
