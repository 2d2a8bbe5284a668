/*
 * Reports the LAN link as a connection service and rates its speed as a signal strength.
 * UpdateService polls the LAN manager and builds a ConnectionData carrying the single reported
 * speed as both uplink and downlink. It publishes that data, the preferred and focused services
 * and the views only when LogStateChanged returns true. Strength then rates the stored uplink
 * speed.
 */
using System;
using System.Diagnostics;
using Galrotro.Core.Contracts;
using Galrotro.Core.CoreInstanceProvider;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.Resources;

namespace QUALALIA.ApplicationHost.Impl
{
    /// <summary>
    /// Service to handle LAN connection state
    /// </summary>
    internal class LanService : Service
    {
        /// <summary>
        /// Resolved once, when the class is first used, and used as both Network and NetworkString
        /// of every ConnectionData built here.
        /// </summary>
        private static String LanNetworkName = StringsResolverProxy.GetString(Strings.LANConnections);
        private readonly IL2LanManager lanConnectionManager;
        /// <summary>
        /// Inclusive upper bounds for the Strength rating: up to TenMillions is Medium, up to
        /// HundredMillions is Strong.
        /// </summary>
        private const long TenMillions = 10000000;
        private const long HundredMillions = 100000000;

        /// <summary>
        /// Constructor
        /// </summary>
        internal LanService(ServiceManager serviceManager, IL2CoreGuiSeparation coreGuiSeparation)
            : base(serviceManager, coreGuiSeparation)
        {
            ServiceType = ServiceType.LAN;
            bearerType = RankModuleType.Lan;
            var icip = CoreInstanceProvider.Instance;
            lanConnectionManager = icip.GetInstanceOf<IL2LanManager>();
        }

        /// <summary>
        /// Update service state
        /// </summary>
        internal void UpdateService()
        {
            try
            {
                var con = new ConnectionData {Network = LanNetworkName, NetworkString = LanNetworkName};
                var info = lanConnectionManager.GetCurrentInfo();
                if (info.Connected == false)
                {
                    con.ConnectionState = State.Disconnected;
                }
                else
                {
                    // LastState still holds the previous state here, so this runs only on the
                    // transition into Connected and not on every poll while connected.
                    if (LastState != State.Connected)
                    {
                        ServiceManager.DisconnectIfManual(ServiceType);
                    }
                    // The LAN manager reports one speed, so both directions get the same value.
                    con.UplinkSpeed = info.Speed;
                    con.DownlinkSpeed = info.Speed;
                    con.ConnectionState = State.Connected;
                }
                // Data is replaced only when this returns true, so a new speed reaches Data only
                // on such an update.
                var updated = LogStateChanged(con.ConnectionState);
                if (updated)
                {
                    Data = con;
                    ServiceManager.SetPreferredAndFocusedServices();
                    UpdateViews();
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, leaving Data and the views as they were
                // before the poll.
                logger.Log(TraceLevel.Error, ex, "UpdateService()");
            }
        }

        protected override void SetBearerDisplayName()
        {
            BearerTypeDisplayName = OpcoSettings.Profile.DisplayNames.LAN;  
        }

        /// <summary>
        /// Strength of the connection
        /// </summary>
        public override SignalStrength Strength
        {
            get
            {
                // Example: 0 gives None, 10,000,000 gives Medium because the bound is inclusive,
                // 54,000,000 gives Strong, and 1,000,000,000 gives Perfect.
                if (Data.UplinkSpeed == 0)
                {
                    return SignalStrength.None;
                }
                if (Data.UplinkSpeed <= TenMillions)
                {
                    return SignalStrength.Medium;
                }
                if (Data.UplinkSpeed <= HundredMillions)
                {
                    return SignalStrength.Strong;
                }
                return SignalStrength.Perfect;
            }
        }
    }
}
