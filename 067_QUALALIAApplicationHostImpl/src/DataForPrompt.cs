/*
 * Collects what a prompt shows about one connection: the service that the service manager maps to
 * the connection's module type, that service's bearer display name, and a network name. The
 * network comes from the connection's name when the connection is valid and the name is non-empty,
 * and a WWAN connection overwrites it with the service's network. Service is set only when the
 * looked-up service is a RadioService.
 */
using System;
using System.Globalization;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Adapter;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Core.Contracts;

namespace QUALALIA.ApplicationHost.Impl
{
    internal class DataForPrompt
    {
        internal RadioService Service
        { get; set; }
        internal string BearerString
        { get; set; }
        internal string Network
        { get; set; }

        /// <summary>
        /// Throws ArgumentNullException for null arguments and ArgumentException for module types
        /// outside the listed five.
        /// </summary>
        public DataForPrompt(IL2Connection connection, IServiceManager serviceManager)
        {
            this.CreateObject(connection, serviceManager);
        }

        private void CreateObject(IL2Connection connection, IServiceManager serviceManager)
        {
            if (connection == null) { throw new ArgumentNullException("connection"); }
            if (serviceManager == null) { throw new ArgumentNullException("serviceManager"); }

            RankModuleType moduleType = connection.ModuleType;
            IService service = serviceManager[moduleType];
            // Reads service before the null check on the WWAN path; a missing service leaves
            // BearerString null.
            this.BearerString = service != null ? service.BearerTypeDisplayName : null;
            this.SetNetwork(connection);

            // For WWAN the network set by SetNetwork is replaced: a connection named "X" whose
            // service network is "Y" ends with "Y", or with an empty string when no service
            // exists. The other listed types keep SetNetwork's result.
            switch (moduleType)
            {
                case RankModuleType.Wwan:
                    this.Network = service != null ? service.Network : string.Empty;
                    this.Service = service as RadioService;
                    break;
                case RankModuleType.Wlan:
                case RankModuleType.Lan:
                case RankModuleType.Bluetooth:
                case RankModuleType.Dialup:
                    this.Service = service as RadioService;
                    break;
                default:
                    throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "connection type is invalid ({0})", moduleType));
            }
        }

        /// <summary>
        /// Prefers a valid, non-empty connection name. Otherwise Network changes only if Service is
        /// already set at the time of the call.
        /// </summary>
        private void SetNetwork(IL2Connection connection)
        {
            if (connection == null) { return; }

            if (!connection.IsValidObject || string.IsNullOrEmpty(connection.Name))
            {
                if (this.Service != null)
                {
                    this.Network = this.Service.Network;
                }
            }
            else
            {
                this.Network = connection.Name;
            }
        }
    }
}
