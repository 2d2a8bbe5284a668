/*
 * Keeps cached lists of WLAN interfaces, connection profiles and available-network connections in
 * step with the native WLAN API, and reads and writes system profiles through that API.
 * Device-access events enter through HandleChanges, which refreshes the adapter list and runs
 * WlanInterfaceUpdate to choose the current interface. A change of interface forces the profile
 * updater and then the connection updater, and their callbacks rebuild the caches against that
 * interface. One ReaderWriterLock guards every cached list and the current interface: update
 * passes take the writer side, while getters and profile edits take the reader side. Each pass
 * reuses objects that still exist, invalidates vanished ones and reports the combined changes
 * through the WlanManagerChanged event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Security;
using System.Threading;

using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DataAccessor;

namespace Galrotro.LanWlanManager
{
    /// <summary>
    /// The business logic creates every cached interface, profile and connection object and applies
    /// their property changes. This class only decides when to create, update or invalidate them.
    /// </summary>
    public class WlanManager : IConnectionManager
    { 
        #region Private variables

        #region Constants

        /// <summary>
        /// Bit mask tested against the device-access change in HandleChanges. An event that shares
        /// no bit with it is ignored without taking the lock.
        /// </summary>
        private const WlanDeviceAccessChange RELEVANT_WLAN_CHANGE = (WlanDeviceAccessChange)51;
        /// <summary>
        /// AsyncUpdate writes a log line only when a change shares a bit with this mask.
        /// ConnectionQuality is not in the mask, so a pass whose only change is signal quality
        /// still raises the event but logs nothing.
        /// </summary>
        private const WlanManagerChange RELEVANT_LOG_CHANGE = WlanManagerChange.InterfaceAdd | WlanManagerChange.InterfaceRemove | WlanManagerChange.ProfileChange | WlanManagerChange.ProfileRemove | WlanManagerChange.ConnectionAdd | WlanManagerChange.ConnectionRemove | WlanManagerChange.ConnectionStatus | WlanManagerChange.ConnectionSpeed | WlanManagerChange.ConnectionSecurity;

        /// <summary>
        /// Element text values of the profile XML, used both when parsing and when filling the
        /// template. Switch matching is exact and case-sensitive, so a value such as "ess" is
        /// rejected by the parser.
        /// </summary>
        private const string wlanStringIbss = "IBSS";
        private const string wlanStringEss = "ESS";

        private const string wlanStringAuto = "auto";
        private const string wlanStringManual = "manual";

        private const string wlanStringOpen = "open";
        private const string wlanStringShared = "shared";
        private const string wlanStringWpapsk = "WPAPSK";
        private const string wlanStringWpa2psk = "WPA2PSK";

        private const string wlanStringNone = "none";
        private const string wlanStringWep = "WEP";
        private const string wlanStringTkip = "TKIP";
        private const string wlanStringAes = "AES";

        /// <summary>
        /// Values written into the keyType element of the sharedKey section.
        /// </summary>
        private const string wlanStringNetworkKey = "networkKey";
        private const string wlanStringPassPhrase = "passPhrase";

        #endregion

        #region Reader and Writer Locks

        /// <summary>
        /// Single lock guarding every cached list, defaultInterfaceId and currentWlanInterface.
        /// Update passes and interface changes take the writer side; getters and system-profile
        /// calls take the reader side. Every wait is unbounded.
        /// </summary>
        private readonly ReaderWriterLock wlanManagerLock;

        #endregion

        #region Context

        private readonly IWin32WlanapiDll wlanApiProvider;
        private readonly IWlanBusinessLogic wlanBusinessLogic;

        #endregion

        #region Objects

        /// <summary>
        /// Each updater is built around one update callback, and start, stop and force calls are
        /// only forwarded to it. When, and on which thread, the callbacks run is decided by
        /// SynchronizedUpdater.
        /// </summary>
        private readonly SynchronizedUpdater wlanConnectionsUpdater;
        private readonly SynchronizedUpdater wlanConnectionProfilesUpdater;

        /// <summary>
        /// Cached objects handed out by the getters. A pass keeps the same instance for an entry
        /// that still exists, so holders of a reference see its updated properties. Dropped entries
        /// are invalidated before removal.
        /// </summary>
        private readonly List<IWlanConnection> wlanConnections;
        private readonly List<IWlanConnectionProfile> wlanConnectionProfiles;
        private readonly List<IWlanInterface> wlanInterfaces;

        /// <summary>
        /// Adapters reported by device access. This list is filled in HandleChanges and read only
        /// by WlanInterfaceUpdate.
        /// </summary>
        private readonly List<INetworkAdapter> wifiNetworkAdapters;

        /// <summary>
        /// Scratch lists refilled from the native API on each profile or connection pass. The
        /// connection pass also prunes wifiAvailableNetworks in place while merging duplicates.
        /// </summary>
        private readonly List<IWin32WlanProfileInfo> wifiProfileList;
        private readonly List<IWin32WlanAvailableNetwork> wifiAvailableNetworks;

        #endregion

        #region Fields

        /// <summary>
        /// Interface id the caller wants to be current; Guid.Empty means no preference.
        /// </summary>
        private Guid defaultInterfaceId;

        #endregion

        #region Current WLAN Interface

        /// <summary>
        /// Interface that profile and system-profile calls operate on, together with the speed and
        /// link state seen when it was chosen. The holder itself is never null, but its Value is
        /// null when no WLAN adapter is selected.
        /// </summary>
        private WlanInterfaceInfo currentWlanInterface;

        #endregion

        #region Events

        /// <summary>
        /// Backing delegate for WlanManagerChanged; AsyncUpdate passes it to
        /// DelegateHandler.AsyncInvoke.
        /// </summary>
        private event EventHandler<WlanManagerEventArgs> wlanManagerChanged;

        #endregion

        #endregion

        #region IConnectionManager Members

        /// <summary>
        /// This event occurs if the WLAN manager has been changed.
        /// </summary>
        public event EventHandler<WlanManagerEventArgs> WlanManagerChanged
        {
            add { wlanManagerChanged += value; }
            remove { wlanManagerChanged -= value; }
        }

        #endregion

        #region Handle Changes

        /// <summary>
        /// Handler for device-access changes. It rejects a sender that is not IWlanDeviceAccess,
        /// and any event without a relevant bit. It then refreshes the adapter list and reruns
        /// interface selection under the writer lock, because both steps replace shared state.
        /// </summary>
        internal void HandleChanges(object sender, WlanDeviceAccessEventArgs args)
        {
            IWlanDeviceAccess wlanDeviceAccess = sender as IWlanDeviceAccess;
            if (null == wlanDeviceAccess)
            {
                LogMessage(TraceLevel.Warning, "HandleChanges: not device access");
                return;
            }

            if (0 == (args.Change & RELEVANT_WLAN_CHANGE))
            {
                // No changes to be handled
                return;
            }

            wlanManagerLock.AcquireWriterLock(Timeout.Infinite);
            try
            {
                // The same list instance is passed every time, and WlanInterfaceUpdate reads
                // whatever GetAdapters left in it.
                wlanDeviceAccess.GetAdapters(wifiNetworkAdapters);
                
                WlanInterfaceUpdate();
            }
            finally
            {
                wlanManagerLock.ReleaseWriterLock();
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Both dependencies are required; either one being null throws before any state is built.
        /// No interface is current until WlanInterfaceUpdate first runs.
        /// </summary>
        public WlanManager(IWin32WlanapiDll wlanProvider, IWlanBusinessLogic businessLogic)
        {
            if ((null == wlanProvider) || (null == businessLogic))
                throw new ArgumentNullException();

            wlanApiProvider = wlanProvider;
            wlanBusinessLogic = businessLogic;

            wlanManagerLock = new ReaderWriterLock();

            // The callbacks take the writer lock themselves, so the updaters need no lock of their
            // own here.
            wlanConnectionsUpdater = new SynchronizedUpdater(WlanConnectionUpdate);
            wlanConnectionProfilesUpdater = new SynchronizedUpdater(WlanConnectionProfileUpdate);

            wlanConnections = new List<IWlanConnection>();
            wlanConnectionProfiles = new List<IWlanConnectionProfile>();
            wlanInterfaces = new List<IWlanInterface>();

            wifiNetworkAdapters = new List<INetworkAdapter>();

            wifiProfileList = new List<IWin32WlanProfileInfo>();
            wifiAvailableNetworks = new List<IWin32WlanAvailableNetwork>();

            defaultInterfaceId = Guid.Empty;
            // An empty holder rather than null, so later code can read currentWlanInterface.Value
            // and Speed without checking the holder.
            currentWlanInterface = new WlanInterfaceInfo();

            LogMessage(TraceLevel.Info, "WM: created");
        }

        #endregion
        
        #region WLAN Object Getter Methods
        
        /// <summary>
        /// Gets the WLAN connection specified.
        /// </summary>
        /// <param name="connectionName"></param>
        /// <returns></returns>
        public IConnection GetConnection(string connectionName)
        {
            // Linear search by exact, case-sensitive name under the reader lock. The first match
            // wins, and null means no match. A later update pass may invalidate the returned
            // object.
            if (connectionName == null) 
                throw new ArgumentNullException();
            wlanManagerLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                foreach (IWlanConnection connection in wlanConnections)
                {
                    if (connectionName.Equals(connection.Name))
                        return connection;
                }
                return null;
            }
            finally
            {
                wlanManagerLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Gets the WLAN connections.
        /// </summary>
        /// <param name="connections"></param>
        public void GetConnections(IList<IConnection> connections)
        {
            // Replaces the caller's list contents with a snapshot taken under the reader lock.
            // Later passes do not change the snapshot list, although its entries are the live
            // cached objects.
            if (connections == null) 
                throw new ArgumentNullException();
            wlanManagerLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                connections.Clear();
                foreach (IWlanConnection connection in wlanConnections)
                {
                    connections.Add(connection);
                }
            }
            finally
            {
                wlanManagerLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Gets the WLAN connection profile specified.
        /// </summary>
        /// <param name="connectionProfileName"></param>
        /// <returns></returns>
        public IConnectionProfile GetConnectionProfile(string connectionProfileName)
        {
            // Same lookup rule as GetConnection, applied to the profiles cached for the current
            // interface.
            if (connectionProfileName == null)
                throw new ArgumentNullException();
            wlanManagerLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                foreach (IWlanConnectionProfile profile in wlanConnectionProfiles)
                {
                    if (connectionProfileName.Equals(profile.Name))
                        return profile;
                }
                return null;
            }
            finally
            {
                wlanManagerLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Gets the WLAN connection profiles.
        /// </summary>
        /// <param name="connectionProfiles"></param>
        public void GetConnectionProfiles(IList<IConnectionProfile> connectionProfiles)
        {
            // Snapshot copy, as in GetConnections; the caller's list is cleared first.
            if (connectionProfiles == null) 
                throw new ArgumentNullException();
            wlanManagerLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                connectionProfiles.Clear();
                foreach (IWlanConnectionProfile profile in wlanConnectionProfiles)
                {
                    connectionProfiles.Add(profile);
                }
            }
            finally
            {
                wlanManagerLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Gets the WLAN interface specified.
        /// </summary>
        /// <param name="interfaceName"></param>
        /// <returns></returns>
        public IInterface GetInterface(string interfaceName)
        {
            // Same lookup rule as GetConnection, matching an interface by its Name, which is the
            // adapter description.
            if (interfaceName == null) 
                throw new ArgumentNullException();
            wlanManagerLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                foreach (IWlanInterface iface in wlanInterfaces)
                {
                    if (interfaceName.Equals(iface.Name))
                        return iface;
                }
                return null;
            }
            finally
            {
                wlanManagerLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Gets the WLAN interfaces.
        /// </summary>
        /// <param name="interfaces"></param>
        public void GetInterfaces(IList<IInterface> interfaces)
        {
            // Snapshot copy of the cached interfaces, as in GetConnections.
            if (interfaces == null) 
                throw new ArgumentNullException();
            wlanManagerLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                interfaces.Clear();
                foreach (IWlanInterface wlanInterface in wlanInterfaces)
                {
                    interfaces.Add(wlanInterface);
                }
            }
            finally
            {
                wlanManagerLock.ReleaseReaderLock();
            }
        }

        #endregion

        #region WLAN Connection Methods

        /// <summary>
        /// Forwards to the connection updater. The timeout is passed on unchanged, and its meaning
        /// is left to SynchronizedUpdater.
        /// </summary>
        public void StartUpdatingWlanConnections(int millisecondsTimeout)
        {
            LogMessage(TraceLevel.Info, "WM-StartUpdatingWlanConnections");
            wlanConnectionsUpdater.StartUpdating(millisecondsTimeout);
        }

        public void StopUpdatingWlanConnections()
        {
            LogMessage(TraceLevel.Info, "WM-StopUpdatingWlanConnections");
            wlanConnectionsUpdater.StopUpdating();
        }

        /// <summary>
        /// Requests an immediate WlanConnectionUpdate pass through its updater.
        /// </summary>
        public void ForceWlanConnectionsUpdate()
        {
            LogMessage(TraceLevel.Info, "WM-ForceWlanConnectionsUpdate");
            wlanConnectionsUpdater.ForceUpdate();
        }

        #endregion

        #region WLAN Connection Profile Methods

        /// <summary>
        /// Forwards to the profile updater, whose callback is WlanConnectionProfileUpdate.
        /// </summary>
        public void StartUpdatingWlanConnectionProfiles(int millisecondsTimeout)
        {
            LogMessage(TraceLevel.Info, "WM-StartUpdatingWlanConnectionProfiles");
            wlanConnectionProfilesUpdater.StartUpdating(millisecondsTimeout);
        }

        public void StopUpdatingWlanConnectionProfiles()
        {
            LogMessage(TraceLevel.Info, "WM-StopUpdatingWlanConnectionProfiles");
            wlanConnectionProfilesUpdater.StopUpdating();
        }

        public void ForceWlanConnectionProfilesUpdate()
        {
            LogMessage(TraceLevel.Info, "WM-ForceWlanConnectionProfilesUpdate");
            wlanConnectionProfilesUpdater.ForceUpdate();
        }

        #endregion

        #region WLAN Interface Methods

        /// <summary>
        /// Records the preferred interface and reruns selection under the writer lock. Passing the
        /// id already stored returns at once, so a repeated call causes no refresh. An id that
        /// matches no adapter leaves selection to the current-interface and first-adapter rules in
        /// WlanInterfaceUpdate.
        /// </summary>
        public void SetDefaultInterface(Guid interfaceId)
        {
            wlanManagerLock.AcquireWriterLock(Timeout.Infinite);
            try
            {
                if (interfaceId.Equals(defaultInterfaceId)) return;

                defaultInterfaceId = interfaceId;
                // WlanInterfaceUpdate takes no lock of its own; it relies on its caller holding
                // the writer lock, because it rewrites wlanInterfaces and currentWlanInterface.
                WlanInterfaceUpdate();
            }
            finally
            {
                wlanManagerLock.ReleaseWriterLock();
            }
        }

        #endregion

        #region CLI Connect and Disconnect

        /// <summary>
        /// Connects on the profile's own interface using the profile's name, not on the current
        /// interface. It returns false without calling the API when the connection has no profile
        /// or that profile's interface is not a WLAN interface. Otherwise the API result is
        /// returned unchanged. No lock is taken and no cache is touched.
        /// </summary>
        public bool Connect(IWlanConnection connection)
        {
            if (null == connection || null == connection.Profile || !(connection.Profile.Interface is IWlanInterface))
            {
                LogMessage(TraceLevel.Warning, "WM-Connect: wrong WLAN objects");
                return false;
            }

            IWlanInterface wlanInterface = connection.Profile.Interface as IWlanInterface;

            Guid interfaceId = wlanInterface.UniqueId;
            string profileName = connection.Profile.Name;

            LogMessage(TraceLevel.Info, "WM: WLAN connection (id={0};name={1}) is being established", interfaceId, profileName);

            bool result = wlanApiProvider.CliWlanConnect(interfaceId, profileName);
            return result;
        }

        /// <summary>
        /// Same checks as Connect. The profile is used only to find the interface id to disconnect.
        /// </summary>
        public bool Disconnect(IWlanConnection connection)
        {
            if (null == connection || null == connection.Profile || !(connection.Profile.Interface is IWlanInterface))
            {
                LogMessage(TraceLevel.Warning, "WM-Disconnect: wrong WLAN objects");
                return false;
            }

            IWlanInterface wlanInterface = connection.Profile.Interface as IWlanInterface;

            Guid interfaceId = wlanInterface.UniqueId;
            
            LogMessage(TraceLevel.Info, "WM: WLAN connection (id={0}) is being broken", interfaceId);

            bool result = wlanApiProvider.CliWlanDisconnect(interfaceId);
            return result;
        }

        #endregion

        #region WLAN System Profile Methods

        /// <summary>
        /// Fetches a profile's XML for the current interface under the reader lock, then parses it
        /// after the lock is released. It returns false only when the API fetch fails, leaving
        /// systemProfile as a fresh default. A profile the parser cannot represent still returns
        /// true, with AuthenticationType set to Unsupported and every other field left at its
        /// default.
        /// </summary>
        public bool LoadWlanSystemProfile(string profileName, out WlanSystemProfile systemProfile)
        {
            systemProfile = new WlanSystemProfile();

            string profileXml;
            wlanManagerLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                LogMessage(TraceLevel.Info, "WM: WLAN system profile (id={0};name={1}) is being loaded", currentWlanInterface.Value.UniqueId, profileName);

                if (!wlanApiProvider.CliWlanGetProfile(currentWlanInterface.Value.UniqueId, profileName, out profileXml))
                {
                    return false;
                }
            }
            finally
            {
                wlanManagerLock.ReleaseReaderLock();
            }

            // Parsing uses no shared state, so it runs outside the lock.
            if (!ConvertXmlToWlanSystemProfile(profileXml, ref systemProfile))
            {
                LogMessage(TraceLevel.Warning, "WM: unsupported WLAN profile");
                systemProfile.AuthenticationType = WlanAuthenticationType.Unsupported;
            }
            return true;
        }

        /// <summary>
        /// Builds the XML before locking, then writes it to the current interface. It then records
        /// the SSID and the autoVpn flag with the business logic and asks for a profile refresh.
        /// The business-logic record and the refresh happen whatever the API returned; only the API
        /// result is passed back.
        /// </summary>
        public bool SaveWlanSystemProfile(WlanSystemProfile systemProfile, bool autoVpn)
        {
            string profileXml = ConvertWlanSystemProfileToXml(systemProfile);

            wlanManagerLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                LogMessage(TraceLevel.Info, "WM: WLAN system profile (id={0}) is being saved", currentWlanInterface.Value.UniqueId);

                bool result = wlanApiProvider.CliWlanSetProfile(currentWlanInterface.Value.UniqueId, profileXml, true);
				
				wlanBusinessLogic.AddWlanUserProfile(currentWlanInterface.Value.UniqueId,systemProfile.Ssid, autoVpn);
                
                ForceWlanConnectionProfilesUpdate();

                return result;
            }
            finally
            {
                wlanManagerLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Passes the names to the native API for the current interface and requests a profile
        /// refresh. The return value is the API result.
        /// </summary>
        public bool SetWlanSystemProfileList(List<string> profileNames)
        {
            wlanManagerLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                LogMessage(TraceLevel.Info, "WM: WLAN system profiles (id={0};count={1}) are being saved", currentWlanInterface.Value.UniqueId, profileNames.Count);

                bool result = wlanApiProvider.CliWlanSetProfileList(currentWlanInterface.Value.UniqueId, profileNames);

                ForceWlanConnectionProfilesUpdate();

                return result;
            }
            finally
            {
                wlanManagerLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Deletes by name on the current interface, then requests a profile refresh whether or not
        /// the delete succeeded.
        /// </summary>
        public bool DeleteWlanSystemProfile(string profileName)
        {
            wlanManagerLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                LogMessage(TraceLevel.Info, "WM: WLAN system profile (id={0};name={1}) is being deleted", currentWlanInterface.Value.UniqueId, profileName);

                bool result = wlanApiProvider.CliWlanDeleteProfile(currentWlanInterface.Value.UniqueId, profileName);

                ForceWlanConnectionProfilesUpdate();

                return result;
            }
            finally
            {
                wlanManagerLock.ReleaseReaderLock();
            }
        }
        #endregion

        #region Wlan Update Methods

        /// <summary>
        /// Connection updater callback that rebuilds wlanConnections from the networks visible on
        /// the current interface. It fetches the network list, drops unusable entries and merges
        /// duplicates, then maps each survivor to a cached or a new connection. Finally it
        /// invalidates the connections that no network matched. Profile-backed networks need their
        /// profile already cached, which is why interface changes request the profile update before
        /// this one. The parameter is ignored.
        /// </summary>
        private void WlanConnectionUpdate(object notUsed)
        {
            wlanManagerLock.AcquireWriterLock(Timeout.Infinite);
            try
            {
                // Names of newly created connections that have no profile; step 3 tries to supply
                // profiles for them.
                List<string> missingNames = new List<string>();

                // 1) Get all available WLAN networks
                if (null == currentWlanInterface.Value)
                {
                    // With no current interface the list is emptied, so the loop below does
                    // nothing and every cached connection is removed as stale.
                    wifiAvailableNetworks.Clear();
                }
                else
                {
                    wlanApiProvider.CliWlanGetAvailableNetworkList(currentWlanInterface.Value.UniqueId, true, true, wifiAvailableNetworks);
                }

                // 2) Reconcile list of available WLAN networks
                WlanManagerChange wlanChange = WlanManagerChange.None;

                // Cached connections before this count are old entries not yet matched. A matched
                // entry is taken out of this prefix and re-added at the end, so after the loop the
                // first wlanCount entries are exactly the stale ones. Example: cached [A,B,C] with
                // count 3, and networks B and D arrive. B is moved out, giving [A,C,B] with count
                // 2; D is created and appended, giving [A,C,B,D]; the final loop then removes A
                // and C.
                int wlanCount = wlanConnections.Count;

                int networkIndex = 0;
                // networkIndex advances only when the entry at it is kept. A removal at this index
                // means the item shifted into it is examined next.
                while (networkIndex < wifiAvailableNetworks.Count)
                {
                    // Business rule:
                    // A. Wifi network item is removed if it is not connectable
                    // B. Wifi network items are combined (profile lower priority) if they have the same
                    // 1. profile name, or
                    // 2. profile-less SSID

                    IWin32WlanAvailableNetwork network1 = wifiAvailableNetworks[networkIndex];
                    // Classification decides whether this entry can stay and how it compares with
                    // later duplicates.
                    WifiNetworkInfo info1 = GetWifiNetworkInfo(network1);
                    // Entries that are not connectable, or that have neither a non-empty profile
                    // name nor a real SSID, are dropped here; see GetWifiNetworkInfo.
                    if (!info1.Usable)
                    {
                        wifiAvailableNetworks.RemoveAt(networkIndex);
                        continue;
                    }

                    // Scans later entries for duplicates of network1. A combine value of 1 keeps
                    // both, 2 drops the later entry, and 3 makes the later entry the new network1
                    // and restarts the scan, because the entries already passed were compared with
                    // the old network1.
                    bool combined = true;
                    while (combined)
                    {
                        combined = false;
                        int combineIndex = networkIndex + 1;
                        while (combineIndex < wifiAvailableNetworks.Count)
                        {
                            IWin32WlanAvailableNetwork network2 = wifiAvailableNetworks[combineIndex];
                            WifiNetworkInfo info2 = GetWifiNetworkInfo(network2);
                            if (!info2.Usable)
                            {
                                wifiAvailableNetworks.RemoveAt(combineIndex);
                                continue;
                            }

                            // Flags for equal profile presence, equal SSID presence and equal
                            // connection state, used to decide which duplicate survives.
                            bool hsEqual = (info1.HasProfile == info2.HasProfile);
                            bool ssEqual = (info1.HasSsid == info2.HasSsid);
                            bool conEqual = (network1.Connected == network2.Connected);

                            int combine = 1;
                            // When both entries have profiles, they are duplicates only if the
                            // profile names match, and two different profile names are never
                            // merged because the SSID branch is skipped. Among duplicates, a
                            // connected entry wins; failing that, the one with a real SSID wins;
                            // failing that, the earlier one. Example: two "Home" entries, the
                            // earlier disconnected and the later connected. conEqual is false and
                            // network1 is not connected, so combine becomes 3 and the later entry
                            // replaces it.
                            if ((true == hsEqual) && (true == info1.HasProfile))
                            {
                                if (network1.ProfileName.Equals(network2.ProfileName))
                                {
                                    if (false == conEqual)
                                    {
                                        if (true == network1.Connected) combine = 2; // 2 true
                                        else combine = 3; // 3 false
                                    }
                                    else if (true == ssEqual) combine = 2; // 2 still valid
                                    else if (true == info1.HasSsid) combine = 2; // 2 still valid
                                    else combine = 3; // 3 invalid
                                }
                            }
                            else if ((true == ssEqual) && (true == info1.HasSsid))
                            {
                                // Reached when profile presence differs or neither entry has a
                                // profile, and both have a real SSID; duplicates then need the
                                // same SSID. A connected entry wins. Otherwise, with equal profile
                                // presence the earlier entry stays, and with differing presence
                                // the one with a profile stays. Example: the earlier entry has no
                                // profile, the later has one, both are disconnected. hsEqual is
                                // false and info1.HasProfile is false, so combine is 3.
                                if (network1.Ssid.Equals(network2.Ssid))
                                {
                                    if (false == conEqual)
                                    {
                                        if (true == network1.Connected) combine = 2; // 2 true
                                        else combine = 3; // 3 false
                                    }
                                    else if (true == hsEqual) combine = 2; // 2 still valid
                                    else if (true == info1.HasProfile) combine = 2; // 2 still valid
                                    else combine = 3; // 3 invalid
                                }
                            }

                            // Not duplicates: step to the next candidate.
                            if (1 == combine)
                            {
                                ++combineIndex;
                            }
                            else if (2 == combine)
                            {
                                // The earlier entry wins. The removal shifts the next candidate
                                // into combineIndex, so the index is not advanced.
                                wifiAvailableNetworks.RemoveAt(combineIndex);
                            }
                            else
                            {
                                // The later entry wins. Only the local network1 and info1 change;
                                // the list slot at networkIndex still holds the earlier object,
                                // and the code below reads only the locals.
                                network1 = network2;
                                info1 = info2;

                                wifiAvailableNetworks.RemoveAt(combineIndex);

                                combined = true;
                                break;
                            }
                        }
                    }
                    
                    // The connection is named after the profile when the network has one, and
                    // after the SSID otherwise. A profile-backed network whose profile is not in
                    // the cache is dropped for this pass.
                    IWlanConnectionProfile connectionProfile = null;
                    string connectionName = network1.Ssid;
                    if (network1.HasProfile)
                    {
                        connectionName = network1.ProfileName;
                        foreach (IWlanConnectionProfile profile in wlanConnectionProfiles)
                        {
                            if (connectionName.Equals(profile.Name))
                            {
                                connectionProfile = profile;
                                break;
                            }
                        }
                        if (null == connectionProfile)
                        {
                            wifiAvailableNetworks.RemoveAt(networkIndex);
                            continue;
                        }
                    }

                    // Here we have a connectable network

                    // Determin existing WLAN connection, if any
                    IWlanConnection connection = null;
                    // Searches only the unmatched prefix. A match needs the same name, and either
                    // both sides without a profile or equal profiles. A same-name entry with a
                    // different profile stays in the prefix for another network, or is removed at
                    // the end.
                    int connectionIndex = 0;
                    while (connectionIndex < wlanCount)
                    {
                        IWlanConnection obj = wlanConnections[connectionIndex];
                        if (!connectionName.Equals(obj.Name))
                        {
                            connectionIndex++;
                            continue;
                        }
                        if (((null == connectionProfile) && (null == obj.Profile)) ||
                            ((null != connectionProfile) && (null != obj.Profile) && connectionProfile.Equals(obj.Profile)))
                        {
                            connection = obj;
                            wlanConnections.RemoveAt(connectionIndex);
                            wlanCount--;
                            break;
                        }
                        connectionIndex++;
                    }

                    // Update or add WLAN connection
                    ConnectionStatus status = ConnectionStatus.Disconnected;
                    if (network1.Connected)
                        status = ConnectionStatus.Connected;
                    // Every connection gets the current interface's link speed rather than a
                    // per-network value.
                    UInt32 speed = currentWlanInterface.Speed;
                    uint quality = (uint)network1.SignalQuality;
                    bool security = network1.SecurityEnabled;

                    WlanConnectionType connectionType;
                    // Mapping as written: InfrastructureOrIbss becomes Ibss, InfrastructureOnly
                    // becomes Ess, and anything else becomes Unknown.
                    switch (network1.BssType)
                    {
                        case Win32Dot11BssType.InfrastructureOrIbss:
                            connectionType = WlanConnectionType.Ibss;
                            break;
                        case Win32Dot11BssType.InfrastructureOnly:
                            connectionType = WlanConnectionType.Ess;
                            break;
                        default:
                            connectionType = WlanConnectionType.Unknown;
                            break;
                    }

                    WlanAuthenticationType authType;
                    // Rsnapsk is reported as Wpa2psk. Wpa and Rsna are reported as Unsupported,
                    // and IhvStart, IhvEnd and unlisted values as Unknown.
                    switch (network1.AuthAlgorithm)
                    {
                        case Win32Dot11AuthAlgorithm.Open80211:
                            authType = WlanAuthenticationType.Open;
                            break;
                        case Win32Dot11AuthAlgorithm.SharedKey80211:
                            authType = WlanAuthenticationType.Shared;
                            break;
                        case Win32Dot11AuthAlgorithm.Wpapsk:
                            authType = WlanAuthenticationType.Wpapsk;
                            break;
                        case Win32Dot11AuthAlgorithm.Rsnapsk:
                            authType = WlanAuthenticationType.Wpa2psk;
                            break;
                        case Win32Dot11AuthAlgorithm.Wpa:
                        case Win32Dot11AuthAlgorithm.Rsna:
                            authType = WlanAuthenticationType.Unsupported;
                            break;
                        case Win32Dot11AuthAlgorithm.IhvStart:
                        case Win32Dot11AuthAlgorithm.IhvEnd:
                            authType = WlanAuthenticationType.Unknown;
                            break;
                        default:
                            authType = WlanAuthenticationType.Unknown;
                            break;
                    }

                    WlanEncryptionType encrType;
                    // Ccmp is reported as Aes, matching the AES text used in profile XML.
                    // IhvStart, IhvEnd and unlisted values give Unknown.
                    switch (network1.CipherAlgorithm)
                    {
                        case Win32Dot11CipherAlgorithm.None:
                            encrType = WlanEncryptionType.None;
                            break;
                        case Win32Dot11CipherAlgorithm.Wep:
                            encrType = WlanEncryptionType.Wep;
                            break;
                        case Win32Dot11CipherAlgorithm.Tkip:
                            encrType = WlanEncryptionType.Tkip;
                            break;
                        case Win32Dot11CipherAlgorithm.Ccmp:
                            encrType = WlanEncryptionType.Aes;
                            break;
                        case Win32Dot11CipherAlgorithm.IhvStart:
                        case Win32Dot11CipherAlgorithm.IhvEnd:
                            encrType = WlanEncryptionType.Unknown;
                            break;
                        default:
                            encrType = WlanEncryptionType.Unknown;
                            break;
                    }

                    // With no cached match, the business logic is asked for a new connection. If
                    // it returns null, the network stays in the list but gets no connection in
                    // this pass.
                    if (null == connection)
                    {
                        connection = wlanBusinessLogic.CreateWlanConnection(connectionName,
                            status, connectionProfile, speed, quality, security,
                            connectionType, authType, encrType);
                        if (null == connection)
                        {
                            ++networkIndex;
                            continue;
                        }
                        wlanChange |= WlanManagerChange.ConnectionAdd;
                        LogMessage(TraceLevel.Info, "WM: WLAN connection (name={0}) is added", connectionName);

                        // Only new profile-less connections are queued for the missing-profile
                        // step; an existing one is never retried.
                        if (null == connectionProfile) missingNames.Add(connectionName);
                    }

                    // Each property is compared with the fresh value and written through the
                    // business logic only when it differs. Each difference sets its own change
                    // bit.
                    ConnectionStatus oldStatus = connection.Status;
                    uint oldSpeed = connection.Speed;
                    uint oldQuality = connection.SignalQuality;
                    bool oldSecurity = connection.SecurityEnabled;
                    if (oldStatus != status)
                    {
                        wlanBusinessLogic.SetWlanConnectionStatus(connection, status);
                        wlanChange |= WlanManagerChange.ConnectionStatus;
                        LogMessage(TraceLevel.Info, "WM: WLAN connection (name={0}) status is changed ({1} -> {2})", connectionName, oldStatus, status);
                    }
                    if (oldSpeed != speed)
                    {
                        wlanBusinessLogic.SetWlanConnectionSpeed(connection, speed);
                        wlanChange |= WlanManagerChange.ConnectionSpeed;
                        LogMessage(TraceLevel.Info, "WM: WLAN connection (name={0}) speed is changed ({1} -> {2})", connectionName, oldSpeed, speed);
                    }
                    if (oldQuality != quality)
                    {
                        wlanBusinessLogic.SetWlanConnectionSignalQuality(connection, quality);
                        wlanChange |= WlanManagerChange.ConnectionQuality;
                    }
                    if (oldSecurity != security)
                    {
                        wlanBusinessLogic.SetWlanConnectionSecurityEnabled(connection, security);
                        wlanChange |= WlanManagerChange.ConnectionSecurity;
                        LogMessage(TraceLevel.Info, "WM: WLAN connection (name={0}) security is changed ({1} -> {2})", connectionName, oldSecurity, security);
                    }
                    // Re-added at the end, outside the unmatched prefix.
                    wlanConnections.Add(connection);

                    ++networkIndex;
                }
                // The first wlanCount entries are the unmatched old connections; each is
                // invalidated and removed from the front.
                for (; wlanCount > 0; wlanCount--)
                {
                    wlanChange |= WlanManagerChange.ConnectionRemove;
                    LogMessage(TraceLevel.Info, "WM: WLAN connection (name={0}) is removed", wlanConnections[0].Name);
                    wlanConnections[0].InvalidateObject();
                    wlanConnections.RemoveAt(0);
                }

                // One event per pass, carrying every change bit collected above.
                if (wlanChange != WlanManagerChange.None)
                {
                    AsyncUpdate(wlanChange);
                }

                // 3) Handle Missing profiles
                {
                    // Step 3: for each new profile-less name, OpcoSettings may return profile XML,
                    // and each non-empty result is installed on the current interface. This step
                    // still runs under the writer lock.
                    List<string> missingProfiles = new List<string>();

                    foreach (string name in missingNames)
                    {
                        string profile = OpcoSettings.GetWlanProfileFromOpcoFile(name);

                        if (!string.IsNullOrEmpty(profile))
                        {
                            LogMessage(TraceLevel.Info, "WM: WLAN connection profile (name={0}) is missing", name);
                            missingProfiles.Add(profile);
                        }
                    }

                    SetMissingConnectionProfiles(missingProfiles);
                }
            }
            finally
            {
                wlanManagerLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Installs each XML through the native API on the current interface, and does nothing when
        /// no interface is current. If any install succeeds, both updaters are forced, so the new
        /// profile gets cached and the network can then map to it. Failed installs are ignored.
        /// </summary>
        private void SetMissingConnectionProfiles(IEnumerable<string> missingProfiles)
        {
            if (null == currentWlanInterface.Value)
                return;

            Guid interfaceId = currentWlanInterface.Value.UniqueId;
            bool refreshNeeded = false;
            
            foreach (string missingProfile in missingProfiles)
            {
                bool result;
                LogMessage(TraceLevel.Info, "WM: WLAN connection profile (id={0}) is being set", interfaceId);
                result = wlanApiProvider.CliWlanSetProfile(interfaceId, missingProfile, true);
                if (result)
                {
                    refreshNeeded = true;
                }
            }

            if (refreshNeeded)
            {
                ForceWlanConnectionProfilesUpdate();
                ForceWlanConnectionsUpdate();
            }
        }
 
        /// <summary>
        /// Profile updater callback that rebuilds wlanConnectionProfiles from the native profile
        /// list of the current interface. It uses the same prefix-reuse scheme as
        /// WlanConnectionUpdate and reads each profile's mode from its XML. The parameter is
        /// ignored.
        /// </summary>
        private void WlanConnectionProfileUpdate(object notUsed)
        {
            wlanManagerLock.AcquireWriterLock(Timeout.Infinite);
            try
            {
                if (null == currentWlanInterface.Value)
                {
                    // No interface means an empty list, which takes the branch below. As a result,
                    // the later code that dereferences currentWlanInterface.Value runs only when
                    // an interface exists.
                    wifiProfileList.Clear();
                }
                else
                {
                    wlanApiProvider.CliWlanGetProfileList(currentWlanInterface.Value.UniqueId, wifiProfileList);
                }

                // With an empty native list, every cached profile is invalidated and dropped and
                // one ProfileRemove event is raised. If nothing was cached, the method returns
                // silently. The return inside try still releases the lock in finally.
                if (wifiProfileList.Count < 1)
                {
                    if (wlanConnectionProfiles.Count < 1) return;

                    foreach (IWlanConnectionProfile profile in wlanConnectionProfiles)
                    {
                        LogMessage(TraceLevel.Info, "WM: WLAN connection profile (name={0}) is removed", profile.Name);
                        profile.InvalidateObject();
                    }
                    wlanConnectionProfiles.Clear();

                    AsyncUpdate(WlanManagerChange.ProfileRemove);
                    return;
                }

                WlanManagerChange wlanChange = WlanManagerChange.None;

                // As in WlanConnectionUpdate, the first wlanCount entries are cached profiles not
                // yet matched.
                int wlanCount = wlanConnectionProfiles.Count;
                foreach (IWin32WlanProfileInfo win32profileInfo in wifiProfileList)
                {
                    string profileName = win32profileInfo.ProfileName;
                    IWlanConnectionProfile profile = null;
                    int index = 0;
                    while (index < wlanCount)
                    {
                        IWlanConnectionProfile cachedProfile = wlanConnectionProfiles[index];
                        // A cached profile is reused only when it has the same name and an
                        // interface equal to the current one. After an interface switch, every
                        // cached profile therefore fails to match and is replaced.
                        if ((!profileName.Equals(cachedProfile.Name)) || (!currentWlanInterface.Value.Equals(cachedProfile.Interface)))
                        {
                            index++;
                            wlanChange |= WlanManagerChange.ProfileRemove;
                            continue;
                        }
                        else
                        {
                            profile = cachedProfile;
                            wlanConnectionProfiles.RemoveAt(index);
                            wlanCount--;
                            break;
                        }
                    }

                    string profileXml;
                    // The mode is read per profile; if the XML cannot be fetched, the mode stays
                    // Unknown.
                    bool result = wlanApiProvider.CliWlanGetProfile(currentWlanInterface.Value.UniqueId, profileName, out profileXml);
                    WlanConnectionProfileMode profileMode = WlanConnectionProfileMode.Unknown;
                    if (result)
                    {
                        profileMode = ExtractWlanConnectionProfileModeFromXml(profileXml);
                    }

                    if (null == profile)
                    {
                        wlanChange |= WlanManagerChange.ProfileRemove;
                        // A null result from the business logic skips this profile, and nothing is
                        // added for it.
                        profile = wlanBusinessLogic.CreateWlanConnectionProfile(profileName, currentWlanInterface.Value, profileMode);
                        if (null == profile)
                        {
                            continue;
                        }
                        LogMessage(TraceLevel.Info, "WM: WLAN connection profile (name={0};group={1}) is added", profileName, win32profileInfo.IsGroupPolicyProfile);
                    }

                    // A reused profile keeps its instance. Only a changed mode is written back,
                    // and it is flagged as ProfileChange.
                    WlanConnectionProfileMode oldMode = profile.ProfileMode;
                    if (oldMode != profileMode)
                    {
                        wlanBusinessLogic.SetWlanConnectionProfileMode(profile, profileMode);
                        wlanChange |= WlanManagerChange.ProfileChange;
                        LogMessage(TraceLevel.Info, "WM: WLAN connection profile (name={0}) mode is changed ({1}->{2})", profileName, oldMode, profileMode);
                    }
                    wlanConnectionProfiles.Add(profile);
                }

                // The remaining prefix entries had no native counterpart; they are invalidated and
                // removed from the front.
                for (; wlanCount > 0; wlanCount--)
                {
                    wlanChange |= WlanManagerChange.ProfileRemove;
                    LogMessage(TraceLevel.Info, "WM: WLAN connection profile (name={0}) is removed", wlanConnectionProfiles[0].Name);
                    wlanConnectionProfiles[0].InvalidateObject();
                    wlanConnectionProfiles.RemoveAt(0);
                }

                if (wlanChange != WlanManagerChange.None)
                {
                    AsyncUpdate(wlanChange);
                }
            }
            finally
            {
                wlanManagerLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Chooses currentWlanInterface from the adapter list and reconciles wlanInterfaces,
        /// matching by description and id together. While scanning it notes three candidates: the
        /// first adapter, the adapter that is already current, and the preferred one. Preference
        /// order is preferred, then already current, then first, then none. Any change of choice
        /// forces a profile update followed by a connection update.
        /// </summary>
        private void WlanInterfaceUpdate()
        {
            WlanInterfaceInfo normal = new WlanInterfaceInfo();
            WlanInterfaceInfo valid = new WlanInterfaceInfo();
            WlanInterfaceInfo preferred = new WlanInterfaceInfo();

            // Current in order to avoid unnecessary renewal of Profile and Connection objects
            IWlanInterface oldValid = null;
            // If the preferred interface is already current, the preference is cleared so that it
            // does not force a refresh on every call. Keeping that interface then falls to the
            // already-current rule.
            Guid preferredInterfaceId = defaultInterfaceId;
            if (null != currentWlanInterface.Value)
            {
                oldValid = currentWlanInterface.Value;
                if (oldValid.UniqueId.Equals(preferredInterfaceId))
                    preferredInterfaceId = Guid.Empty;
            }

            // Update wlan interfaces as found in adapters
            WlanManagerChange wlanChange = WlanManagerChange.None;

            // Same prefix-reuse scheme as the other update methods: unmatched old interfaces stay
            // in the first wlanCount slots.
            int wlanCount = wlanInterfaces.Count;
            foreach (INetworkAdapter adapter in wifiNetworkAdapters)
            {
                string adapterName = adapter.Description;
                Guid adapterId = adapter.UniqueId;
                IWlanInterface wlanInterface = null;
                int index = 0;
                while (index < wlanCount)
                {
                    IWlanInterface obj = wlanInterfaces[index];
                    if ((!adapterName.Equals(obj.Name)) || (!adapterId.Equals(obj.UniqueId)))
                    {
                        index++;
                        continue;
                    }
                    else
                    {
                        wlanInterface = obj;
                        wlanInterfaces.RemoveAt(index);
                        wlanCount--;
                        break;
                    }
                }

                if (null == wlanInterface)
                {
                    // A null result skips the adapter entirely, so it cannot become any candidate.
                    wlanInterface = wlanBusinessLogic.CreateWlanInterface(adapterName, adapterId);
                    if (null == wlanInterface)
                    {
                        continue;
                    }
                    wlanChange |= WlanManagerChange.InterfaceAdd;
                    LogMessage(TraceLevel.Info, "WM: WLAN interface (name={0}) is added", adapterName);
                }
                wlanInterfaces.Add(wlanInterface);
                
                // Speed and link state are stored with each candidate, so the selection below can
                // tell whether the current interface changed.
                uint speed = (uint)adapter.Speed;
                bool connected = false;
                if (adapter.Status == Win32IfOperStatus.IfOperStatusUp)
                    connected = true;

                // 1) First found
                if (null == normal.Value)
                {
                    normal.Value = wlanInterface;
                    normal.Speed = speed;
                    normal.Connected = connected;
                }

                // 2) Valid for delayed preferred
                if ((null != oldValid) && (null == valid.Value) &&
                    oldValid.Equals(wlanInterface))
                {
                    // The adapter equal to the interface that was current before this pass.
                    valid.Value = wlanInterface;
                    valid.Speed = speed;
                    valid.Connected = connected;
                }

                // 3) Preferred
                if ((!preferredInterfaceId.Equals(Guid.Empty)) &&
                    (null == preferred.Value) &&
                    preferredInterfaceId.Equals(adapterId))
                {
                    // Set only while a preference remains after the check made before the loop.
                    preferred.Value = wlanInterface;
                    preferred.Speed = speed;
                    preferred.Connected = connected;
                }
            }

            // Signal remained interfaces as removed
            for (; wlanCount > 0; wlanCount--)
            {
                LogMessage(TraceLevel.Info, "WM: WLAN interface (name={0}) is removed", wlanInterfaces[0].Name);
                wlanInterfaces[0].InvalidateObject();
                wlanInterfaces.RemoveAt(0);
                wlanChange |= WlanManagerChange.InterfaceRemove;
            }

            // And update current interface
            {
                // Example: A is current at speed 54 with its link up, there is no preference, and
                // adapters A and B are present, so valid is A. If A still reports 54 and up,
                // nothing is replaced and no refresh is forced. If A now reports 0, the new holder
                // replaces the current one and both updaters are forced. If A vanished, normal,
                // which is B, is taken.
                bool forceRefresh = false;
                if (null != preferred.Value)
                {
                    currentWlanInterface = preferred;
                    forceRefresh = true;
                }
                else if (null != valid.Value)
                {
                    // An unchanged current interface keeps its holder and forces no refresh, so
                    // its profile and connection objects are not rebuilt.
                    if ((currentWlanInterface.Speed != valid.Speed) ||
                        (currentWlanInterface.Connected != valid.Connected))
                    {
                        currentWlanInterface = valid;
                        forceRefresh = true;
                    }
                }
                else if (null != normal.Value)
                {
                    currentWlanInterface = normal;
                    forceRefresh = true;
                }
                else if (null != oldValid)
                {
                    // No adapter is left but one was current: the holder is cleared in place, so
                    // the forced passes see no interface and empty their caches.
                    currentWlanInterface.Value = null;
                    currentWlanInterface.Speed = 0;
                    currentWlanInterface.Connected = false;
                    forceRefresh = true;
                }

                if (forceRefresh)
                {
                    // Profiles are requested before connections because WlanConnectionUpdate drops
                    // profile-backed networks whose profile is not cached.
                    ForceWlanConnectionProfilesUpdate();
                    ForceWlanConnectionsUpdate();
                }

                if (wlanChange != WlanManagerChange.None)
                {
                    AsyncUpdate(wlanChange);
                }
            }
        }

        /// <summary>
        /// Classifies a network for merging. A profile counts only if its name is non-empty; an
        /// SSID counts only if it is not a wildcard and is non-empty. A non-connectable network
        /// returns all false, so it is unusable. Example: a connectable network with a wildcard
        /// SSID and profile "Office" gives HasProfile true, HasSsid false and Usable true.
        /// </summary>
        private WifiNetworkInfo GetWifiNetworkInfo(IWin32WlanAvailableNetwork wifiNetwork)
        {
            WifiNetworkInfo info = new WifiNetworkInfo();
            if (!wifiNetwork.Connectable)
            {
                return info;
            }

            info.HasProfile = wifiNetwork.HasProfile && !string.Empty.Equals(wifiNetwork.ProfileName);
            info.HasSsid = !wifiNetwork.WildcardSsid && !string.Empty.Equals(wifiNetwork.Ssid);
            info.Usable = info.HasProfile || info.HasSsid;
            return info;
        }

        #endregion

        #region Utility Methods

        #region Asynchronous methods

        /// <summary>
        /// Raises WlanManagerChanged through DelegateHandler.AsyncInvoke with the current local
        /// time and the combined flags; logging is filtered by RELEVANT_LOG_CHANGE. The update
        /// passes call this while still holding the writer lock.
        /// </summary>
        private void AsyncUpdate(WlanManagerChange change)
        {
            WlanManagerEventArgs args = new WlanManagerEventArgs(DateTime.Now, change);

            DelegateHandler.AsyncInvoke(wlanManagerChanged, this, args);

            // Example: ConnectionQuality alone masks to zero and returns here, while
            // ConnectionQuality combined with ConnectionStatus is logged.
            if ((int)(change & RELEVANT_LOG_CHANGE) == 0)
            {
                return;
            }

            LogMessage(TraceLevel.Info, "WM: WLAN data is changed ({0})", change);
        }

        #endregion

        #region Logging methods

        /// <summary>
        /// Logging helpers that forward to LanWlanManagerLogger.
        /// </summary>
        private void LogMessage(TraceLevel level, string message)
        {
            LanWlanManagerLogger.LogMessage(level, message);
        }

        private void LogMessage(TraceLevel level, string format, params object[] args)
        {
            LanWlanManagerLogger.LogMessage(level, format, args);
        }

        private void LogException(Exception ex)
        {
            LanWlanManagerLogger.LogException(ex);
        }

        #endregion

        #region WLAN XML conversion

        /// <summary>
        /// Returns the text of the first connectionMode element anywhere in the XML, mapped to a
        /// mode. No such element gives Auto. An element not followed directly by a text node, or
        /// text other than exactly "auto" or "manual", gives Unknown. Malformed XML makes the
        /// reader throw, and this method does not catch it.
        /// </summary>
        private static WlanConnectionProfileMode ExtractWlanConnectionProfileModeFromXml(string profileXml)
        {
            using (System.Xml.XmlTextReader xmlReader = new System.Xml.XmlTextReader(new System.IO.StringReader(profileXml)))
            {
                // DTDs are skipped, and with no resolver set, no external resource is fetched
                // while reading.
                xmlReader.DtdProcessing = System.Xml.DtdProcessing.Ignore;
                xmlReader.XmlResolver = null;

                bool matched = false;

                // connectionMode
                matched = false;
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                    {
                        if (xmlReader.Name == "connectionMode")
                        {
                            matched = true;
                            break;
                        }
                    }
                }
                if (!matched)
                {
                    return WlanConnectionProfileMode.Auto;
                }
                if (!xmlReader.Read() || xmlReader.NodeType != System.Xml.XmlNodeType.Text)
                {
                    return WlanConnectionProfileMode.Unknown;
                }
                switch (xmlReader.Value)
                {
                    case wlanStringAuto: return WlanConnectionProfileMode.Auto;
                    case wlanStringManual: return WlanConnectionProfileMode.Manual;
                    default: return WlanConnectionProfileMode.Unknown;
                }
            }
        }

        /// <summary>
        /// Forward-only parse that expects elements in this order: SSID, a name element after it,
        /// connectionType, then connectionMode and/or authentication, then encryption, and then
        /// keyMaterial unless the profile is open without encryption. Any missing element, non-text
        /// value or unknown value returns false with systemProfile untouched; all fields are
        /// written together only on success. Element names are compared in full and
        /// case-sensitively.
        /// </summary>
        private static bool ConvertXmlToWlanSystemProfile(string profileXml, ref WlanSystemProfile systemProfile)
        {
            using (System.Xml.XmlTextReader xmlReader = new System.Xml.XmlTextReader(new System.IO.StringReader(profileXml)))
            {
                xmlReader.DtdProcessing = System.Xml.DtdProcessing.Ignore;
                xmlReader.XmlResolver = null;

                bool matched = false;

                // SSID
                matched = false;
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                    {
                        if (xmlReader.Name == "SSID")
                        {
                            matched = true;
                            break;
                        }
                    }
                }
                if (!matched)
                {
                    return false;
                }
                // name
                matched = false;
                // The first name element after SSID is taken as the SSID text. In the template
                // this is SSIDConfig/SSID/name, because the top-level profile name comes before
                // SSID.
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                    {
                        if (xmlReader.Name == "name")
                        {
                            matched = true;
                            break;
                        }
                    }
                }
                if (!matched)
                {
                    return false;
                }
                // The SSID must be the immediate text node of the name element, so an empty name
                // element fails here.
                if (!xmlReader.Read() || xmlReader.NodeType != System.Xml.XmlNodeType.Text)
                {
                    return false;
                }
                string ssid = xmlReader.Value;

                // connectionType
                matched = false;
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                    {
                        if (xmlReader.Name == "connectionType")
                        {
                            matched = true;
                            break;
                        }
                    }
                }
                if (!matched)
                {
                    return false;
                }
                if (!xmlReader.Read() || xmlReader.NodeType != System.Xml.XmlNodeType.Text)
                {
                    return false;
                }
                WlanConnectionType connectionType;
                switch (xmlReader.Value)
                {
                    case wlanStringIbss:
                        connectionType = WlanConnectionType.Ibss;
                        break;
                    case wlanStringEss:
                        connectionType = WlanConnectionType.Ess;
                        break;
                    default:
                        return false;
                }

                // connectionMode or authentication
                matched = false;
                // cMode stays true when authentication comes first, which means no connectionMode
                // was seen and the mode defaults to Auto. It becomes false when connectionMode is
                // found first, and that mode must then be parsed before authentication is searched
                // for.
                bool cMode = true;
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                    {
                        if (xmlReader.Name == "authentication")
                        {
                            matched = true;
                            break;
                        }
                        else if (xmlReader.Name == "connectionMode")
                        {
                            matched = true;
                            cMode = false;
                            break;
                        }
                    }
                }
                if (!matched)
                {
                    return false;
                }
                WlanConnectionProfileMode connectionMode = WlanConnectionProfileMode.Auto;
                if (!cMode)
                {
                    if (!xmlReader.Read() || xmlReader.NodeType != System.Xml.XmlNodeType.Text)
                    {
                        return false;
                    }
                    switch (xmlReader.Value)
                    {
                        case wlanStringAuto:
                            connectionMode = WlanConnectionProfileMode.Auto;
                            break;
                        case wlanStringManual:
                            connectionMode = WlanConnectionProfileMode.Manual;
                            break;
                        default:
                            return false;
                    }

                    // authentication
                    matched = false;
                    while (xmlReader.Read())
                    {
                        if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                        {
                            if (xmlReader.Name == "authentication")
                            {
                                matched = true;
                                break;
                            }
                        }
                    }
                    if (!matched)
                    {
                        return false;
                    }
                }
                // On either path the reader now sits on the authentication element, so its text is
                // read next.
                if (!xmlReader.Read() || xmlReader.NodeType != System.Xml.XmlNodeType.Text)
                {
                    return false;
                }
                WlanAuthenticationType authenticationType;
                switch (xmlReader.Value)
                {
                    case wlanStringOpen:
                        authenticationType = WlanAuthenticationType.Open;
                        break;
                    case wlanStringShared:
                        authenticationType = WlanAuthenticationType.Shared;
                        break;
                    case wlanStringWpapsk:
                        authenticationType = WlanAuthenticationType.Wpapsk;
                        break;
                    case wlanStringWpa2psk:
                        authenticationType = WlanAuthenticationType.Wpa2psk;
                        break;
                    default:
                        return false;
                }

                // encryption
                matched = false;
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                    {
                        if (xmlReader.Name == "encryption")
                        {
                            matched = true;
                            break;
                        }
                    }
                }
                if (!matched)
                {
                    return false;
                }
                if (!xmlReader.Read() || xmlReader.NodeType != System.Xml.XmlNodeType.Text)
                {
                    return false;
                }
                WlanEncryptionType encryptionType;
                switch (xmlReader.Value)
                {
                    case wlanStringNone:
                        encryptionType = WlanEncryptionType.None;
                        break;
                    case wlanStringWep:
                        encryptionType = WlanEncryptionType.Wep;
                        break;
                    case wlanStringTkip:
                        encryptionType = WlanEncryptionType.Tkip;
                        break;
                    case wlanStringAes:
                        encryptionType = WlanEncryptionType.Aes;
                        break;
                    default:
                        return false;
                }

                // keyMaterial
                if ((WlanAuthenticationType.Open == authenticationType) && (WlanEncryptionType.None == encryptionType))
                {
                    systemProfile.Ssid = ssid;
                    systemProfile.ConnectionType = connectionType;
                    systemProfile.ConnectionMode = connectionMode;
                    systemProfile.AuthenticationType = authenticationType;
                    systemProfile.EncryptionType = encryptionType;
                    systemProfile.NetworkKeyOrPassPhrase = string.Empty;
                    systemProfile.CharacterType = WlanSystemProfile.CharacterTypeEnum.Invalid;
                    LanWlanManagerLogger.LogMessage(TraceLevel.Info, "WM: converted (ssid={0};type={1};mode={2};auth={3};encr={4})", ssid, connectionType, connectionMode, authenticationType, encryptionType);
                    return true;
                }
                string keyMaterial = string.Empty;
                WlanSystemProfile.CharacterTypeEnum characterType = WlanSystemProfile.CharacterTypeEnum.Invalid;
                matched = false;
                // The key is taken from the first keyMaterial element after encryption.
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == System.Xml.XmlNodeType.Element)
                    {
                        if (xmlReader.Name == "keyMaterial")
                        {
                            matched = true;
                            break;
                        }
                    }
                }
                if (!matched)
                {
                    return false;
                }
                if (!xmlReader.Read() || xmlReader.NodeType != System.Xml.XmlNodeType.Text)
                {
                    return false;
                }
                keyMaterial = xmlReader.Value;
                characterType = WlanSystemProfile.CharacterTypeEnum.PassPhrase;
                // The key is a pass phrase unless authentication is Open or Shared and the key
                // length is 5 or 13, in which case it is a network key. Example: Shared with a
                // 13-character key gives NetworkKey, while WPA2PSK with 13 characters gives
                // PassPhrase.
                if ((WlanAuthenticationType.Open == authenticationType) || (WlanAuthenticationType.Shared == authenticationType))
                {
                    int keyLength = keyMaterial.Length;
                    if ((keyLength == 5) || (keyLength == 13))
                        characterType = WlanSystemProfile.CharacterTypeEnum.NetworkKey;
                }
                systemProfile.Ssid = ssid;
                systemProfile.ConnectionType = connectionType;
                systemProfile.ConnectionMode = connectionMode;
                systemProfile.AuthenticationType = authenticationType;
                systemProfile.EncryptionType = encryptionType;
                systemProfile.NetworkKeyOrPassPhrase = keyMaterial;
                systemProfile.CharacterType = characterType;
                // The log records the character type, not the key text.
                LanWlanManagerLogger.LogMessage(TraceLevel.Info, "WM: converted (ssid={0};type={1};mode={2};auth={3};encr={4};key={5})", ssid, connectionType, connectionMode, authenticationType, encryptionType, characterType);
                return true;
            }
        }

        #region Template

        /// <summary>
        /// Profile XML layout. Slots {0} and {1} both receive the escaped SSID, so the profile name
        /// equals the SSID. The remaining slots are {2} connection type, {3} mode, {4}
        /// authentication, {5} encryption and {6} the sharedKey section or an empty string. The
        /// template marks the network as nonBroadcast.
        /// </summary>
        private static string wlanProfileTemplate =
            "<WLANProfile xmlns=\"http://www.microsoft.com/networking/WLAN/profile/v1\">" + Environment.NewLine +
            "  <name>{0}</name>" + Environment.NewLine +
            "  <SSIDConfig>" + Environment.NewLine +
            "    <SSID>" + Environment.NewLine +
            "      <name>{1}</name>" + Environment.NewLine +
            "    </SSID>" + Environment.NewLine +
            "    <nonBroadcast>true</nonBroadcast>" + Environment.NewLine +
            "  </SSIDConfig>" + Environment.NewLine +
            "  <connectionType>{2}</connectionType>" + Environment.NewLine +
            "  <connectionMode>{3}</connectionMode>" + Environment.NewLine +
            "  <MSM>" + Environment.NewLine +
            "    <security>" + Environment.NewLine +
            "      <authEncryption>" + Environment.NewLine +
            "        <authentication>{4}</authentication>" + Environment.NewLine +
            "        <encryption>{5}</encryption>" + Environment.NewLine +
            "      </authEncryption>" + Environment.NewLine +
            "{6}" +
            "    </security>" + Environment.NewLine +
            "  </MSM>" + Environment.NewLine +
            "</WLANProfile>" + Environment.NewLine;

        /// <summary>
        /// Slot {0} is the keyType and {1} is the escaped key; protected is written as false.
        /// </summary>
        private static string wlanProfileSharedKeyTemplate =
            "      <sharedKey>" + Environment.NewLine +
            "        <keyType>{0}</keyType>" + Environment.NewLine +
            "        <protected>false</protected>" + Environment.NewLine +
            "        <keyMaterial>{1}</keyMaterial>" + Environment.NewLine +
            "      </sharedKey>" + Environment.NewLine;

        #endregion

        /// <summary>
        /// Inverse of ConvertXmlToWlanSystemProfile, filling the template. Values outside the
        /// listed cases fall back: anything but Ess gives IBSS, and anything but Auto gives manual.
        /// Unlisted authentication, including Unsupported and Unknown, gives WPA2PSK, and unlisted
        /// encryption gives AES.
        /// </summary>
        private static string ConvertWlanSystemProfileToXml(WlanSystemProfile systemProfile)
        {
            string ssid = systemProfile.Ssid;

            string connectionType;
            if (systemProfile.ConnectionType == Galrotro.Core.Contracts.WlanConnectionType.Ess)
                connectionType = wlanStringEss;
            else
                connectionType = wlanStringIbss;

            string connectionMode;
            if (systemProfile.ConnectionMode == WlanConnectionProfileMode.Auto)
                connectionMode = wlanStringAuto;
            else
                connectionMode = wlanStringManual;

            string authenticationType;
            switch (systemProfile.AuthenticationType)
            {
                case WlanAuthenticationType.Open:
                    authenticationType = wlanStringOpen;
                    break;
                case WlanAuthenticationType.Shared:
                    authenticationType = wlanStringShared;
                    break;
                case WlanAuthenticationType.Wpapsk:
                    authenticationType = wlanStringWpapsk;
                    break;
                default:
                    authenticationType = wlanStringWpa2psk;
                    break;
            }

            string encryptionType;
            switch (systemProfile.EncryptionType)
            {
                case WlanEncryptionType.None:
                    encryptionType = wlanStringNone;
                    break;
                case WlanEncryptionType.Wep:
                    encryptionType = wlanStringWep;
                    break;
                case WlanEncryptionType.Tkip:
                    encryptionType = wlanStringTkip;
                    break;
                default:
                    encryptionType = wlanStringAes;
                    break;
            }

            string sharedKeySection = string.Empty;
            string keyType = string.Empty;
            string keyMaterial = systemProfile.NetworkKeyOrPassPhrase;
            // A null or empty key omits the sharedKey section. Open and Shared keys are always
            // network keys. For other authentication, a 64-character key is a network key and any
            // other length is a pass phrase. Example: WPA2PSK with a 64-character key gives
            // networkKey, and with 20 characters gives passPhrase.
            if (!string.IsNullOrEmpty(keyMaterial))
            {
                switch (systemProfile.AuthenticationType)
                {
                    case WlanAuthenticationType.Open:
                    case WlanAuthenticationType.Shared:
                        keyType = wlanStringNetworkKey;
                        break;
                    default:
                        if (keyMaterial.Length == 64)
                            keyType = wlanStringNetworkKey;
                        else
                            keyType = wlanStringPassPhrase;
                        break;
                }
                sharedKeySection = string.Format(wlanProfileSharedKeyTemplate, keyType, SecurityElement.Escape(keyMaterial));
            }

            // SecurityElement.Escape turns characters such as < and & in the SSID or key into
            // entity references; string.Format adds no escaping of its own.
            string escapedSsid = SecurityElement.Escape(ssid);
            string profileXml = string.Format(wlanProfileTemplate, 
                escapedSsid, escapedSsid, connectionType, connectionMode, authenticationType, encryptionType, sharedKeySection);

            // The log holds the key type but not the key.
            LanWlanManagerLogger.LogMessage(TraceLevel.Info, "WM: converted (ssid={0};type={1};mode={2};auth={3};encr={4};key={5})", 
                ssid, connectionType, connectionMode, authenticationType, encryptionType, keyType);

            return profileXml;
        }

        #endregion

        #endregion

        #region Structure members

        /// <summary>
        /// The default value is all false, which is what GetWifiNetworkInfo returns for a
        /// non-connectable network.
        /// </summary>
        private struct WifiNetworkInfo
        {
            internal bool Usable;
            internal bool HasProfile;
            internal bool HasSsid;
        }

        /// <summary>
        /// Holder for a chosen interface plus the speed and link state seen when it was chosen.
        /// Because it is a class, WlanInterfaceUpdate swaps whole holders, and clears one in place
        /// only when no interface remains.
        /// </summary>
        private class WlanInterfaceInfo
        {
            #region Class members

            internal IWlanInterface Value;

            internal UInt32 Speed;

            internal bool Connected;

            #endregion

            #region Constructors

            internal WlanInterfaceInfo()
            {
                Value = null;
                Speed = 0;
                Connected = false;
            }

            #endregion
        };

        #endregion

    }
}
