/*
 * Keeps an in-memory model of the WLAN interfaces, the saved connection profiles of the current
 * interface and the networks visible on it, rebuilt from the Win32 WLAN API and from the adapter
 * list of the device-access layer. LinkToObjects must run first: it wires the dependencies and
 * creates two synchronized updaters whose callbacks are WlanConnectionUpdate and
 * WlanConnectionProfileUpdate. HandleChanges and SetDefaultInterface rerun WlanInterfaceUpdate,
 * which picks the current interface and forces both updaters when that choice changes. Each update
 * reconciles its list in place: matched objects are reused and appended, leftovers are invalidated
 * and removed, and the collected change flags are raised through Changed. All lists and the
 * current interface are guarded by one monitor lock. The class also converts a WlanSystemProfile
 * to and from Windows WLAN profile XML.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Threading;
using System.Xml;

using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;


namespace Galrotro.Core.Internals.WlanManager
{
    /// <summary>
    /// Serves both manager interfaces from one set of lists. Public query and command methods check
    /// Linked first; when unlinked they log an error and return null, false or nothing instead of
    /// throwing.
    /// </summary>
    internal class WlanManager : IWlanManagerEx, IL2WlanManager
    {
        #region Constants

        //private constants

        private const L1WlanDeviceAccessChange RelevantWlanChange = L1WlanDeviceAccessChange.Interfaces | L1WlanDeviceAccessChange.Networks | L1WlanDeviceAccessChange.WlanConnected | L1WlanDeviceAccessChange.WlanDisconnected;

        /// <summary>
        /// AsyncUpdate raises Changed for every flag combination, but it writes the "data is
        /// changed" log line only when one of these flags is present. For example,
        /// ConnectionSignalQuality alone is raised but not logged.
        /// </summary>
        private const L2WlanManagerChange RelevantLogChange = L2WlanManagerChange.InterfaceAdded | L2WlanManagerChange.InterfaceRemoved | L2WlanManagerChange.ConnectionProfileMode | L2WlanManagerChange.ConnectionProfiles | L2WlanManagerChange.ConnectionAdded | L2WlanManagerChange.ConnectionRemoved | L2WlanManagerChange.ConnectionStatus | L2WlanManagerChange.ConnectionSpeed | L2WlanManagerChange.ConnectionSecurity;

        //wlan xml string constants

        private const string wlanStringIbss = "IBSS";
        private const string wlanStringEss = "ESS";

        /// <summary>
        /// Text of the connectionMode element: "auto" maps to Automatic and "manual" to Manual,
        /// both when reading and when writing.
        /// </summary>
        private const string wlanStringAuto = "auto";
        private const string wlanStringManual = "manual";

        /// <summary>
        /// Text values of the authentication element. Any other value makes
        /// ConvertXmlToWlanSystemProfile fail.
        /// </summary>
        private const string wlanStringOpen = "open";
        private const string wlanStringShared = "shared";
        private const string wlanStringWpapsk = "WPAPSK";
        private const string wlanStringWpa2psk = "WPA2PSK";

        /// <summary>
        /// Text values of the encryption element. Writing falls back to AES for any encryption type
        /// not listed.
        /// </summary>
        private const string wlanStringNone = "none";
        private const string wlanStringWep = "WEP";
        private const string wlanStringTkip = "TKIP";
        private const string wlanStringAes = "AES";

        /// <summary>
        /// keyType values for the sharedKey block. ConvertWlanSystemProfileToXml picks networkKey
        /// for Open and Shared authentication and for 64-character WPA keys, and passPhrase
        /// otherwise.
        /// </summary>
        private const string wlanStringNetworkKey = "networkKey";
        private const string wlanStringPassPhrase = "passPhrase";

        #endregion

        #region Fields

        //internal linked components

        private IL0SynchronizedUpdater wlanConnectionsUpdater;

        /// <summary>
        /// Created in LinkToObjects with WlanConnectionProfileUpdate as its callback. Saving,
        /// deleting or re-ordering profiles forces it so the profile list picks up the change.
        /// </summary>
        private IL0SynchronizedUpdater wlanConnectionProfilesUpdater;

        /// <summary>
        /// Used only by AsyncUpdate, which hands it the Changed delegate together with the change
        /// flags.
        /// </summary>
        private IL0DelegateHandler delegateHandler;

        /// <summary>
        /// Every Cli* call goes through this provider: connect, disconnect, profile
        /// get/set/delete/list and the available-network scan.
        /// </summary>
        private IWin32WlanapiDll wlanApiProvider;

        /// <summary>
        /// Supplies the adapter list that HandleChanges loads into wifiNetworkAdapters.
        /// </summary>
        private IL1WlanDeviceAccess wlanDeviceAccess;

        /// <summary>
        /// Factory for interface, profile and connection objects, and the only place their status,
        /// speed, signal, security and mode are changed.
        /// </summary>
        private IWlanBusinessLogic wlanBusinessLogic;


        //private fields

        private readonly object wlanManagerLock;
        /// <summary>
        /// Reconciled by WlanConnectionUpdate. An entry is identified by its name together with its
        /// profile (both null, or Equals).
        /// </summary>
        private readonly List<IWlanConnection> wlanConnections;
        /// <summary>
        /// Reconciled by WlanConnectionProfileUpdate. An entry is identified by its name together
        /// with the interface it belongs to.
        /// </summary>
        private readonly List<IWlanConnectionProfile> wlanConnectionProfiles;
        /// <summary>
        /// Reconciled by WlanInterfaceUpdate. An entry is identified by the adapter description
        /// (stored as Name) together with its UniqueId.
        /// </summary>
        private readonly List<IWlanInterface> wlanInterfaces;

        /// <summary>
        /// Scratch list that HandleChanges passes to GetAdapters and that WlanInterfaceUpdate then
        /// walks. It is only touched under the manager lock.
        /// </summary>
        private readonly List<IL1NetworkAdapter> wifiNetworkAdapters;
        /// <summary>
        /// Scratch list filled by CliWlanGetProfileList, or cleared when there is no current
        /// interface.
        /// </summary>
        private readonly List<IWin32WlanProfileInfo> wifiProfileList;
        /// <summary>
        /// Scratch list filled by the available-network scan. It is then pruned in place: unusable
        /// entries, duplicates and entries whose profile is unknown are removed during
        /// WlanConnectionUpdate.
        /// </summary>
        private readonly List<IWin32WlanAvailableNetwork> wifiAvailableNetworks;

        /// <summary>
        /// Preferred interface id set by SetDefaultInterface. Guid.Empty means no preference, and
        /// WlanInterfaceUpdate then never takes the default branch.
        /// </summary>
        private Guid defaultInterfaceId;
        /// <summary>
        /// Holder for the selected interface with its last seen speed and up/down state. The holder
        /// itself stays non-null; its Value is null while no interface is selected. Its Speed is
        /// reported as the speed of every connection.
        /// </summary>
        private WlanInterfaceInfo currentWlanInterface;

        /// <summary>
        /// Backing delegate for Changed. AsyncUpdate passes it to the delegate handler as it is,
        /// which may be null when nobody subscribed.
        /// </summary>
        private event Action<L2WlanManagerChange> wlanManagerChanged;

        #endregion

        #region Properties

        //internal linked properties

        private readonly object linkedLock;
        private bool linked;
        /// <summary>
        /// True only after LinkToObjects has stored all dependencies. CheckLinked reads it before
        /// public calls.
        /// </summary>
        internal bool Linked
        {
            get
            {
                lock (linkedLock)
                {
                    return linked;
                }
            }
        }

        #endregion

        #region LinkToObjects

        /// <summary>
        /// One-time wiring. It throws InvalidOperationException if called again or if any
        /// dependency field is already set, and ArgumentNullException for a null argument. Both
        /// updaters are obtained before any field is assigned, so a provider that returns null
        /// leaves the instance completely unlinked and a later call can try again.
        /// </summary>
        internal void LinkToObjects(
            IL0SynchronizedUpdaterProvider synchronizedUpdaterProvider,
            IL0DelegateHandler delegateHandler,
            IWin32WlanapiDll wlanProvider,
            IL1WlanDeviceAccess wlanDeviceAccess,
            IWlanBusinessLogic businessLogic)
        {
            lock (linkedLock)
            {
                if (linked || wlanConnectionsUpdater != null || wlanConnectionProfilesUpdater != null || this.delegateHandler != null || wlanApiProvider != null || this.wlanDeviceAccess != null || wlanBusinessLogic != null)
                {
                    throw new InvalidOperationException("already linked");
                }

                if (synchronizedUpdaterProvider == null)
                {
                    throw new ArgumentNullException("synchronizedUpdaterProvider");
                }

                if (delegateHandler == null)
                {
                    throw new ArgumentNullException("delegateHandler");
                }

                if (wlanProvider == null)
                {
                    throw new ArgumentNullException("wlanProvider");
                }

                if (wlanDeviceAccess == null)
                {
                    throw new ArgumentNullException("wlanDeviceAccess");
                }

                if (businessLogic == null)
                {
                    throw new ArgumentNullException("businessLogic");
                }


                // The provider receives the private update methods as callbacks. From then on the
                // updaters decide when WlanConnectionUpdate and WlanConnectionProfileUpdate run.
                IL0SynchronizedUpdater updater1 = synchronizedUpdaterProvider.GetSynchronizedUpdater(WlanConnectionUpdate);
                if (updater1 == null)
                {
                    throw new InvalidOperationException("wlanConnectionsUpdater is null");
                }

                IL0SynchronizedUpdater updater2 = synchronizedUpdaterProvider.GetSynchronizedUpdater(WlanConnectionProfileUpdate);
                if (updater2 == null)
                {
                    throw new InvalidOperationException("wlanConnectionProfilesUpdater is null");
                }


                wlanConnectionsUpdater = updater1;

                wlanConnectionProfilesUpdater = updater2;

                this.delegateHandler = delegateHandler;

                wlanApiProvider = wlanProvider;

                this.wlanDeviceAccess = wlanDeviceAccess;

                wlanBusinessLogic = businessLogic;


                // Set after all fields, so CheckLinked cannot succeed while a dependency is still
                // null.
                linked = true;

                LogMessage(TraceLevel.Info, "module linked");
            }
        }

        #endregion

        #region Changed

        /// <summary>
        /// Subscribers receive the combined L2WlanManagerChange flags of one update pass. They are
        /// invoked through delegateHandler.AsyncInvoke, not directly from the update code.
        /// </summary>
        public event Action<L2WlanManagerChange> Changed
        {
            add
            {
                wlanManagerChanged += value;
            }
            remove
            {
                wlanManagerChanged -= value;
            }
        }

        #endregion

        #region HandleChanges

        /// <summary>
        /// Entry point for device-access notifications. Relevant changes reload the adapter list
        /// and reconcile the interfaces under the lock. Exceptions are logged and not rethrown, so
        /// the caller never sees a failure.
        /// </summary>
        internal void HandleChanges(L1WlanDeviceAccessChange change)
        {
            if (CheckLinked("HandleChanges") == false)
            {
                return;
            }

            // Bitwise test against the relevant mask. For example, a Networks change passes, while
            // a value with no flag in the mask returns at once.
            if ((change & RelevantWlanChange) == 0)
            {
                return;
            }


            EnterLock();
            try
            {
                // Refreshes the shared adapter list before WlanInterfaceUpdate reads it. Both
                // steps run under the same lock, so no other pass sees a half-updated list.
                wlanDeviceAccess.GetAdapters(wifiNetworkAdapters);

                WlanInterfaceUpdate();
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            finally
            {
                ExitLock();
            }
        }

        #endregion

        #region IsAutomaticModeAllowed

        /// <summary>
        /// Only infrastructure networks (Ess) may use automatic connection mode. Ibss and every
        /// other type give false.
        /// </summary>
        public bool IsAutomaticModeAllowed(L2WlanConnectionType connectionType)
        {
            if (connectionType == L2WlanConnectionType.Ess)
            {
                return true;
            }

            return false;
        }

        #endregion

        #region IsCorrectConnectionType

        /// <summary>
        /// Ibss and Ess are the accepted connection types, and only Ess allows pre-shared-key
        /// authentication. For any other value the method returns false with isPskAllowed false.
        /// </summary>
        public bool IsCorrectConnectionType(L2WlanConnectionType connectionType, out bool isPskAllowed)
        {
            isPskAllowed = false;

            switch (connectionType)
            {
                case L2WlanConnectionType.Ibss:
                    return true;

                case L2WlanConnectionType.Ess:
                    isPskAllowed = true;
                    return true;

                default:
                    return false;
            }
        }

        #endregion

        #region IsCorrectAuthenticationType

        /// <summary>
        /// Open and Shared are accepted without AES/TKIP. Wpapsk and Wpa2psk are accepted and allow
        /// AES and TKIP. Everything else is rejected with the out flag false.
        /// </summary>
        public bool IsCorrectAuthenticationType(L2WlanAuthenticationType authenticationType, out bool aesAndTkipAreAllowed)
        {
            aesAndTkipAreAllowed = false;

            switch (authenticationType)
            {
                case L2WlanAuthenticationType.Open:
                case L2WlanAuthenticationType.Shared:
                    return true;

                case L2WlanAuthenticationType.Wpapsk:
                case L2WlanAuthenticationType.Wpa2psk:
                    aesAndTkipAreAllowed = true;
                    return true;

                default:
                    return false;
            }
        }

        #endregion

        #region IsNetworkKeyOrPassPhraseAllowed

        /// <summary>
        /// Allowed authentication/encryption pairs: Open with WEP, Shared with None or WEP, and
        /// Wpapsk or Wpa2psk with TKIP or AES. Any other pair, including Open with None, returns
        /// false.
        /// </summary>
        public bool IsNetworkKeyOrPassPhraseAllowed(L2WlanAuthenticationType authenticationType, L2WlanEncryptionType encryptionType)
        {
            switch (authenticationType)
            {
                case L2WlanAuthenticationType.Open:
                    if (encryptionType == L2WlanEncryptionType.Wep)
                    {
                        return true;
                    }

                    return false;

                case L2WlanAuthenticationType.Shared:
                    switch (encryptionType)
                    {
                        case L2WlanEncryptionType.None:
                        case L2WlanEncryptionType.Wep:
                            return true;

                        default:
                            return false;
                    }

                case L2WlanAuthenticationType.Wpapsk:
                case L2WlanAuthenticationType.Wpa2psk:
                    switch (encryptionType)
                    {
                        case L2WlanEncryptionType.Tkip:
                        case L2WlanEncryptionType.Aes:
                            return true;

                        default:
                            return false;
                    }

                default:
                    return false;
            }
        }

        #endregion

        #region IsCorrectCombination

        /// <summary>
        /// Accepts the same pairs as IsNetworkKeyOrPassPhraseAllowed and also sets the maximum key
        /// length for the character type. WEP pairs allow 13 ASCII or 26 hex characters; TKIP/AES
        /// pairs allow 63 ASCII or 64 hex. Whenever the method returns false, maxPasswordLength
        /// stays 0. Example: Wpa2psk, Aes, Hex gives true and 64.
        /// </summary>
        public bool IsCorrectCombination(L2WlanAuthenticationType authenticationType, L2WlanEncryptionType encryptionType, L2WlanSystemProfileCharacterType characterType, out int maxPasswordLength)
        {
            maxPasswordLength = 0;

            switch (authenticationType)
            {
                case L2WlanAuthenticationType.Open:
                    // Open authentication takes a key only with WEP. Open with None returns false
                    // here even though it is a keyless profile.
                    if (encryptionType == L2WlanEncryptionType.Wep)
                    {
                        switch (characterType)
                        {
                            case L2WlanSystemProfileCharacterType.Ascii:
                                maxPasswordLength = 13;

                                return true;

                            case L2WlanSystemProfileCharacterType.Hex:
                                maxPasswordLength = 26;

                                return true;

                            default:
                                return false;
                        }
                    }

                    return false;

                case L2WlanAuthenticationType.Shared:
                    switch (encryptionType)
                    {
                        case L2WlanEncryptionType.None:
                        case L2WlanEncryptionType.Wep:
                            switch (characterType)
                            {
                                case L2WlanSystemProfileCharacterType.Ascii:
                                    maxPasswordLength = 13;

                                    return true;

                                case L2WlanSystemProfileCharacterType.Hex:
                                    maxPasswordLength = 26;

                                    return true;

                                default:
                                    return false;
                            }

                        default:
                            return false;
                    }

                case L2WlanAuthenticationType.Wpapsk:
                case L2WlanAuthenticationType.Wpa2psk:
                    switch (encryptionType)
                    {
                        case L2WlanEncryptionType.Tkip:
                        case L2WlanEncryptionType.Aes:
                            switch (characterType)
                            {
                                case L2WlanSystemProfileCharacterType.Ascii:
                                    maxPasswordLength = 63;
                                    return true;

                                case L2WlanSystemProfileCharacterType.Hex:
                                    maxPasswordLength = 64;
                                    return true;

                                default:
                                    return false;
                            }

                        default:
                            return false;
                    }

                default:
                    return false;
            }
        }

        #endregion

        #region GetConnection

        /// <summary>
        /// Linear, case-sensitive search of the connection list under the lock, returning the first
        /// connection whose Name equals connectionName. It returns null when nothing matches or
        /// when not linked, and throws for a null name only after the link check has passed.
        /// </summary>
        public IWlanConnection GetConnection(string connectionName)
        {
            if (CheckLinked("GetConnection") == false)
            {
                return null;
            }

            if (connectionName == null)
            {
                throw new ArgumentNullException("connectionName");
            }

            IWlanConnection requestedConnection = null;

            EnterLock();
            try
            {
                foreach (IWlanConnection wlanConnection in wlanConnections)
                {
                    if (connectionName.Equals(wlanConnection.Name))
                    {
                        requestedConnection = wlanConnection;
                        break;
                    }
                }
            }
            finally
            {
                ExitLock();
            }

            return requestedConnection;
        }

        #endregion

        #region GetConnections

        /// <summary>
        /// Replaces the caller's list contents with a snapshot of the current connections taken
        /// under the lock. When not linked, the caller's list is left untouched rather than
        /// cleared.
        /// </summary>
        public void GetConnections(IList<IConnection> connections)
        {
            if (CheckLinked("GetConnections") == false)
            {
                return;
            }

            if (connections == null)
            {
                throw new ArgumentNullException("connections");
            }

            EnterLock();
            try
            {
                connections.Clear();

                foreach (IWlanConnection wlanConnection in wlanConnections)
                {
                    connections.Add(wlanConnection);
                }
            }
            finally
            {
                ExitLock();
            }
        }

        #endregion

        #region ConnectionProfileExists

        /// <summary>
        /// True only when GetConnectionProfile finds a profile with that exact name. An unlinked
        /// manager therefore reports false, and a null name throws.
        /// </summary>
        public bool ConnectionProfileExists(string connectionProfileName)
        {
            IConnectionProfile requestedConnectionProfile = GetConnectionProfile(connectionProfileName);
            return (requestedConnectionProfile != null);
        }

        #endregion

        #region GetConnectionProfile

        /// <summary>
        /// Same first-match, case-sensitive search as GetConnection, but over the profile list.
        /// </summary>
        private IConnectionProfile GetConnectionProfile(string connectionProfileName)
        {
            if (CheckLinked("GetConnectionProfile") == false)
            {
                return null;
            }

            if (connectionProfileName == null)
            {
                throw new ArgumentNullException("connectionProfileName");
            }

            IConnectionProfile requestedConnectionProfile = null;

            EnterLock();
            try
            {
                foreach (IWlanConnectionProfile wlanConnectionProfile in wlanConnectionProfiles)
                {
                    if (connectionProfileName.Equals(wlanConnectionProfile.Name))
                    {
                        requestedConnectionProfile = wlanConnectionProfile;
                        break;
                    }
                }
            }
            finally
            {
                ExitLock();
            }

            return requestedConnectionProfile;
        }

        #endregion

        #region GetConnectionProfiles

        /// <summary>
        /// Snapshot copy of the profile list into the caller's list, cleared first. When not
        /// linked, nothing is done.
        /// </summary>
        public void GetConnectionProfiles(IList<IConnectionProfile> connectionProfiles)
        {
            if (CheckLinked("GetConnectionProfiles") == false)
            {
                return;
            }

            if (connectionProfiles == null)
            {
                throw new ArgumentNullException("connectionProfiles");
            }

            EnterLock();
            try
            {
                connectionProfiles.Clear();

                foreach (IWlanConnectionProfile wlanConnectionProfile in wlanConnectionProfiles)
                {
                    connectionProfiles.Add(wlanConnectionProfile);
                }
            }
            finally
            {
                ExitLock();
            }
        }

        #endregion

        #region GetInterfaces

        /// <summary>
        /// Snapshot copy of the interface list. Used only by InterfaceExists.
        /// </summary>
        private void GetInterfaces(IList<IInterface> interfaces)
        {
            if (CheckLinked("GetInterfaces") == false)
            {
                return;
            }

            if (interfaces == null)
            {
                throw new ArgumentNullException("interfaces");
            }

            EnterLock();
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
                ExitLock();
            }
        }

        #endregion

        #region InterfaceExists

        /// <summary>
        /// Copies the interfaces into a temporary list and checks the count. The result is false
        /// both when no adapter is known and when the manager is not linked.
        /// </summary>
        public bool InterfaceExists()
        {
            List<IInterface> interfaces = new List<IInterface>();
            GetInterfaces(interfaces);

            return (interfaces.Count > 0);
        }

        #endregion

        #region GetKnownDevices

        /// <summary>
        /// Fills devices with the interface names in list order and sets currentDeviceIndex to the
        /// position of the current interface, or -1. Example: interfaces A, B, C with B current
        /// give ["A","B","C"] and index 1. The index is -1 when unlinked (devices then left as is)
        /// or when no interface is current.
        /// </summary>
        public void GetKnownDevices(IList<string> devices, out int currentDeviceIndex)
        {
            currentDeviceIndex = -1;

            if (CheckLinked("GetKnownDevices") == false)
            {
                return;
            }

            if (devices == null)
            {
                throw new ArgumentNullException("devices");
            }

            // Cleared before the lock is taken; the names are added under the lock.
            devices.Clear();


            EnterLock();
            try
            {
                IWlanInterface current = null;
                if (currentWlanInterface != null)
                {
                    current = currentWlanInterface.Value;
                }

                bool findCurrent = (current != null);
                int currentIndex = 0;
                foreach (IWlanInterface wlanInterface in wlanInterfaces)
                {
                    devices.Add(wlanInterface.Name);

                    // The object casts force a reference comparison, so only the very instance
                    // held as current counts, whatever equality the interface type defines.
                    // findCurrent stops the search after the first hit.
                    if (findCurrent && ((object) wlanInterface == (object) current))
                    {
                        currentDeviceIndex = currentIndex;
                        findCurrent = false;
                    }

                    ++currentIndex;
                }
            }
            finally
            {
                ExitLock();
            }
        }

        #endregion

        #region GetCurrentInterface

        /// <summary>
        /// Returns the selected interface, or null when none is selected or the manager is not
        /// linked.
        /// </summary>
        public IWlanInterface GetCurrentInterface()
        {
            if (CheckLinked("GetCurrentInterface") == false)
            {
                return null;
            }

            EnterLock();
            try
            {
                return currentWlanInterface.Value;
            }
            finally
            {
                ExitLock();
            }
        }

        #endregion

        #region StartUpdatingWlanConnections

        /// <summary>
        /// Requires a linked manager: no link check is made, and the updater field is null before
        /// LinkToObjects. The timeout is passed to the updater unchanged.
        /// </summary>
        internal void StartUpdatingWlanConnections(int millisecondsTimeout)
        {
            LogMessage(TraceLevel.Info, "StartUpdatingWlanConnections");

            wlanConnectionsUpdater.StartUpdating(millisecondsTimeout);
        }

        #endregion

        #region StopUpdatingWlanConnections

        /// <summary>
        /// Forwards to the connections updater. It has the same linking precondition as
        /// StartUpdatingWlanConnections.
        /// </summary>
        internal void StopUpdatingWlanConnections()
        {
            LogMessage(TraceLevel.Info, "StopUpdatingWlanConnections");

            wlanConnectionsUpdater.StopUpdating();
        }

        #endregion

        #region ForceWlanConnectionsUpdate

        /// <summary>
        /// Asks the connections updater for an immediate WlanConnectionUpdate run. It is called
        /// from WlanInterfaceUpdate and SetMissingConnectionProfiles while they hold the manager
        /// lock.
        /// </summary>
        internal void ForceWlanConnectionsUpdate()
        {
            LogMessage(TraceLevel.Info, "ForceWlanConnectionsUpdate");

            wlanConnectionsUpdater.ForceUpdate();
        }

        #endregion

        #region StartUpdatingWlanConnectionProfiles

        /// <summary>
        /// Forwards the timeout to the profile updater, which schedules
        /// WlanConnectionProfileUpdate. No link check is made.
        /// </summary>
        internal void StartUpdatingWlanConnectionProfiles(int millisecondsTimeout)
        {
            LogMessage(TraceLevel.Info, "StartUpdatingWlanConnectionProfiles");

            wlanConnectionProfilesUpdater.StartUpdating(millisecondsTimeout);
        }

        #endregion

        #region StopUpdatingWlanConnectionProfiles

        /// <summary>
        /// Forwards to the profile updater. Like the other updater calls, it needs LinkToObjects to
        /// have run.
        /// </summary>
        internal void StopUpdatingWlanConnectionProfiles()
        {
            LogMessage(TraceLevel.Info, "StopUpdatingWlanConnectionProfiles");

            wlanConnectionProfilesUpdater.StopUpdating();
        }

        #endregion

        #region ForceWlanConnectionProfilesUpdate

        /// <summary>
        /// Requests an immediate WlanConnectionProfileUpdate. Every method that changes system
        /// profiles calls it so the cached profile list follows.
        /// </summary>
        internal void ForceWlanConnectionProfilesUpdate()
        {
            LogMessage(TraceLevel.Info, "ForceWlanConnectionProfilesUpdate");

            wlanConnectionProfilesUpdater.ForceUpdate();
        }

        #endregion

        #region SetDefaultInterface

        /// <summary>
        /// Stores a new preferred interface and reruns interface selection under the lock. An id
        /// equal to the stored one returns early without work. Passing Guid.Empty clears the
        /// preference.
        /// </summary>
        public void SetDefaultInterface(Guid interfaceId)
        {
            if (CheckLinked("SetDefaultInterface") == false)
            {
                return;
            }


            EnterLock();
            try
            {
                if (interfaceId.Equals(defaultInterfaceId))
                {
                    return;
                }

                defaultInterfaceId = interfaceId;

                WlanInterfaceUpdate();
            }
            finally
            {
                ExitLock();
            }
        }

        #endregion

        #region Connect

        /// <summary>
        /// Connects using the interface of the connection's profile, not the current interface, and
        /// the profile's name. It takes no manager lock and returns the API result directly.
        /// </summary>
        public bool Connect(IWlanConnection connection)
        {
            //CliWlanConnect

            if (CheckLinked("Connect") == false)
            {
                return false;
            }

            // Parsed as (Interface is IWlanInterface) == false, so a null interface or a non-WLAN
            // interface is rejected with a warning and false.
            if (connection == null || connection.Profile == null || connection.Profile.Interface is IWlanInterface == false)
            {
                LogMessage(TraceLevel.Warning, "Connect: wrong WLAN objects");

                return false;
            }

            IWlanInterface wlanInterface = connection.Profile.Interface as IWlanInterface;
            Guid interfaceId = wlanInterface.UniqueId;
            string profileName = connection.Profile.Name;

            LogMessage(TraceLevel.Info, "connection (id={0};name={1}) is being established", interfaceId, profileName);

            bool successful = wlanApiProvider.CliWlanConnect(interfaceId, profileName);

            return successful;
        }

        #endregion

        #region Disconnect

        /// <summary>
        /// Always disconnects the current interface, identified by its UniqueId, and returns the
        /// API result. It reads currentWlanInterface without taking the manager lock.
        /// </summary>
        public bool Disconnect(IWlanConnection connection)
        {
            //CliWlanDisconnect

            if (CheckLinked("Disconnect") == false)
            {
                return false;
            }

            if (currentWlanInterface.Value == null)
            {
                LogMessage(TraceLevel.Warning, "Disconnect: no WLAN device");

                return false;
            }

            Guid interfaceId = currentWlanInterface.Value.UniqueId;

            LogMessage(TraceLevel.Info, "connection (id={0}) is being broken", interfaceId);

            bool successful = wlanApiProvider.CliWlanDisconnect(interfaceId);

            return successful;
        }

        #endregion

        #region LoadWlanSystemProfile

        /// <summary>
        /// Fetches the profile XML by name for the current interface and parses it into a new
        /// WlanSystemProfile. The return value reflects only the API fetch. If parsing fails, the
        /// method still returns true but sets AuthenticationType to None, so callers must check
        /// that field as well. When unlinked, systemProfile is null; with no current interface it
        /// is an empty new profile and the result is false.
        /// </summary>
        public bool LoadWlanSystemProfile(string profileName, out WlanSystemProfile systemProfile)
        {
            //CliWlanGetProfile

            if (CheckLinked("LoadWlanSystemProfile") == false)
            {
                systemProfile = null;
                return false;
            }


            systemProfile = new WlanSystemProfile();

            bool successful;
            EnterLock();
            try
            {
                if (currentWlanInterface.Value == null)
                {
                    LogMessage(TraceLevel.Warning, "LoadWlanSystemProfile: no WLAN device");

                    return false;
                }

                LogMessage(TraceLevel.Info, "system profile (id={0};name={1}) is being loaded", currentWlanInterface.Value.UniqueId, profileName);

                string profileXml;
                successful = wlanApiProvider.CliWlanGetProfile(currentWlanInterface.Value.UniqueId, profileName, out profileXml);
                if (successful)
                {
                    if (ConvertXmlToWlanSystemProfile(profileXml, ref systemProfile) == false)
                    {
                        LogMessage(TraceLevel.Warning, "unsupported WLAN profile");

                        // ConvertXmlToWlanSystemProfile writes nothing on failure, so every field
                        // except this one keeps its default.
                        systemProfile.AuthenticationType = L2WlanAuthenticationType.None;
                    }
                }
            }
            finally
            {
                ExitLock();
            }

            return successful;
        }

        #endregion

        #region SaveWlanSystemProfile

        /// <summary>
        /// Builds profile XML from systemProfile outside the lock, then sets it on the current
        /// interface, overwriting an existing profile of the same name. After that it records the
        /// SSID as a user profile and forces a profile refresh. The last two steps run even when
        /// the API call fails; only the API result is returned.
        /// </summary>
        public bool SaveWlanSystemProfile(WlanSystemProfile systemProfile, bool autoVpn)
        {
            //CliWlanSetProfile

            if (CheckLinked("SaveWlanSystemProfile") == false)
            {
                return false;
            }


            string profileXml = ConvertWlanSystemProfileToXml(systemProfile);

            bool successful;
            EnterLock();
            try
            {
                if (currentWlanInterface.Value == null)
                {
                    LogMessage(TraceLevel.Warning, "SaveWlanSystemProfile: no WLAN device");

                    return false;
                }

                LogMessage(TraceLevel.Info, "system profile (id={0}) is being saved", currentWlanInterface.Value.UniqueId);

                successful = wlanApiProvider.CliWlanSetProfile(currentWlanInterface.Value.UniqueId, profileXml, true);

                wlanBusinessLogic.AddWlanUserProfile(currentWlanInterface.Value.UniqueId, systemProfile.Ssid, autoVpn);

                ForceWlanConnectionProfilesUpdate();
            }
            finally
            {
                ExitLock();
            }

            return successful;
        }

        #endregion

        #region SetWlanSystemProfileList

        /// <summary>
        /// Sends the given profile names to the API for the current interface in the order given,
        /// then forces a profile refresh. It returns false without an API call when no interface is
        /// selected.
        /// </summary>
        public bool SetWlanSystemProfileList(IList<string> profileNames)
        {
            if (CheckLinked("SetWlanSystemProfileList") == false)
            {
                return false;
            }


            bool successful;

            EnterLock();
            try
            {
                if (currentWlanInterface.Value == null)
                {
                    LogMessage(TraceLevel.Warning, "SetWlanSystemProfileList: no WLAN device");

                    return false;
                }

                LogMessage(TraceLevel.Info, "system profiles (id={0};count={1}) are being saved", currentWlanInterface.Value.UniqueId, profileNames.Count);

                successful = wlanApiProvider.CliWlanSetProfileList(currentWlanInterface.Value.UniqueId, profileNames);

                ForceWlanConnectionProfilesUpdate();
            }
            finally
            {
                ExitLock();
            }

            return successful;
        }

        #endregion

        #region DeleteWlanSystemProfile

        /// <summary>
        /// Deletes the named profile from the current interface and forces a profile refresh,
        /// whether or not the delete succeeded. The API result is returned.
        /// </summary>
        public bool DeleteWlanSystemProfile(string profileName)
        {
            if (CheckLinked("DeleteWlanSystemProfile") == false)
            {
                return false;
            }


            bool successful;
            EnterLock();
            try
            {
                if (currentWlanInterface.Value == null)
                {
                    LogMessage(TraceLevel.Warning, "DeleteWlanSystemProfile: no WLAN device");

                    return false;
                }

                LogMessage(TraceLevel.Info, "system profile (id={0};name={1}) is being deleted", currentWlanInterface.Value.UniqueId, profileName);

                successful = wlanApiProvider.CliWlanDeleteProfile(currentWlanInterface.Value.UniqueId, profileName);

                ForceWlanConnectionProfilesUpdate();
            }
            finally
            {
                ExitLock();
            }

            return successful;
        }

        #endregion

        #region IsSupportedProfile

        /// <summary>
        /// Delegates to the profile object and adds no checks of its own.
        /// </summary>
        public bool IsSupportedProfile(WlanSystemProfile systemProfile)
        {
            return systemProfile.IsSupportedProfile;
        }

        #endregion

        #region IsValidProfile

        /// <summary>
        /// Delegates to WlanSystemProfile.IsValidProfile.
        /// </summary>
        public bool IsValidProfile(WlanSystemProfile systemProfile)
        {
            return systemProfile.IsValidProfile;
        }

        #endregion

        #region CheckPasswordFormat

        /// <summary>
        /// Delegates to WlanSystemProfile.CheckPasswordFormat.
        /// </summary>
        public L2WlanPasswordCheckResult CheckPasswordFormat(WlanSystemProfile systemProfile)
        {
            return systemProfile.CheckPasswordFormat();
        }

        #endregion

        #region WlanConnectionUpdate

        /// <summary>
        /// Updater callback that rebuilds wlanConnections from one network scan of the current
        /// interface. It drops unusable networks, merges duplicates, matches each remaining network
        /// to a known profile and an existing connection, then updates or creates the connection.
        /// Connections not seen in this scan are removed, and one combined change event is raised.
        /// Profiles found for new, profile-less connections are installed last. Any exception ends
        /// the pass with a log entry, and the lock is still released.
        /// </summary>
        private void WlanConnectionUpdate(object notUsed)
        {
            EnterLock();
            try
            {
                #region refresh available networks list

                try
                {
                    // Names of connections created in this pass that have no profile. They are
                    // looked up later in the OpcoSettings file.
                    List<string> addUserProfiles = new List<string>();

                    if (currentWlanInterface.Value == null)
                    {
                        wifiAvailableNetworks.Clear();
                    }
                    else
                    {
                        wlanApiProvider.CliWlanGetAvailableNetworkList(currentWlanInterface.Value.UniqueId, true, true, wifiAvailableNetworks);
                    }

                    L2WlanManagerChange connectionChanges = 0;

                    // The first countOfCurrentConnections entries are the connections from the
                    // previous pass that have not been matched yet. A match is removed from this
                    // prefix and re-added at the end, so when the scan finishes, the prefix holds
                    // exactly the lost connections.
                    int countOfCurrentConnections = wlanConnections.Count;

                    int index = 0;
                    // index advances only when a network is kept. Every RemoveAt(index) is
                    // followed by continue, so the next entry moves into the same slot.
                    while (index < wifiAvailableNetworks.Count)
                    {
                        IWin32WlanAvailableNetwork wifiNetwork1 = wifiAvailableNetworks[index];
                        WifiNetworkInfo wifiNetworkInfo1 = GetWifiNetworkInfo(wifiNetwork1);
                        // A network that is not connectable, or has neither a profile name nor a
                        // visible SSID, is dropped from the scan list.
                        if (!wifiNetworkInfo1.Usable)
                        {
                            //delete an empty wifi network record
                            wifiAvailableNetworks.RemoveAt(index);
                            continue;
                        }

                        #region unify duplicated networks

                        // Compares the network at index with every later entry. action 1 keeps
                        // both, action 2 drops the later one, and action 3 makes the later one the
                        // representative and drops its slot. After action 3 the inner scan
                        // restarts from index+1, because the new representative must be compared
                        // again with the remaining entries.
                        bool loop = true;
                        while (loop)
                        {
                            loop = false;

                            int index2 = index + 1;
                            while (index2 < wifiAvailableNetworks.Count)
                            {
                                //double loop

                                IWin32WlanAvailableNetwork wifiNetwork2 = wifiAvailableNetworks[index2];

                                // Later unusable entries are removed here as well, so they are
                                // never compared again.
                                WifiNetworkInfo wifiNetworkInfo2 = GetWifiNetworkInfo(wifiNetwork2);
                                if (!wifiNetworkInfo2.Usable)
                                {
                                    //delete an empty wifi network record
                                    wifiAvailableNetworks.RemoveAt(index2);
                                    continue;
                                }

                                // These compare only the presence flags, not the names.
                                // hasSameProfile is also true when neither network has a profile.
                                bool hasSameProfile = (wifiNetworkInfo1.HasProfile == wifiNetworkInfo2.HasProfile);
                                bool hasSameSsid = (wifiNetworkInfo1.HasSsid == wifiNetworkInfo2.HasSsid);
                                bool hasSameConnection = (wifiNetwork1.Connected == wifiNetwork2.Connected);

                                int action = 1;

                                // Only when both networks have a profile are the profile names
                                // compared. If the names differ, action stays 1 and the else-if
                                // SSID branch is never tried, so two networks with different
                                // profiles stay separate even with the same SSID.
                                if (hasSameProfile && wifiNetworkInfo1.HasProfile)
                                {
                                    //names of profile are not ordered and names of profile which are connected are not preferential as there are not ordered

                                    if (wifiNetwork1.ProfileName.Equals(wifiNetwork2.ProfileName))
                                    {
                                        #region has same profile

                                        // When one of two same-profile networks is connected, the
                                        // connected one wins: a connected first drops the second,
                                        // and a connected second replaces the first.
                                        if (hasSameConnection == false)
                                        {
                                            #region has not same connection

                                            if (wifiNetwork1.Connected)
                                            {
                                                action = 2;

                                            }
                                            else
                                            {
                                                action = 3;

                                            }

                                            #endregion
                                        }
                                        else if (hasSameSsid)
                                        {
                                            #region has same ssid
                                            //same profile
                                            //same ssid
                                            //same connection
                                            //=> remove second network

                                            action = 2;

                                            #endregion
                                        }
                                        else if (wifiNetworkInfo1.HasSsid)
                                        {
                                            #region has ssid if 1st/has hidden ssid if 2nd

                                            //same profile
                                            //same connection
                                            //=> remove second network

                                            action = 2;

                                            #endregion
                                        }
                                        else
                                        {
                                            #region has hidden ssid if 1st/has ssid if 2nd
                                            //same profile
                                            //same connection

                                            action = 3;

                                            #endregion
                                        }

                                        #endregion
                                    }
                                }
                                else if (hasSameSsid && wifiNetworkInfo1.HasSsid && wifiNetwork1.Ssid.Equals(wifiNetwork2.Ssid))
                                {
                                    //same ssid

                                    if (hasSameConnection == false)
                                    {
                                        #region has not same connection

                                        // Same rule as for profiles: the connected network wins.
                                        // For example, first not connected and second connected
                                        // gives action 3.
                                        if (wifiNetwork1.Connected)
                                        {
                                            action = 2;

                                        }
                                        else
                                        {
                                            action = 3;

                                        }

                                        #endregion
                                    }
                                    else if (hasSameProfile)
                                    {
                                        #region has same profile

                                        //same ssid
                                        //same profile
                                        //same connection
                                        //=> remove second network

                                        action = 2;

                                        #endregion
                                    }
                                    else if (wifiNetworkInfo1.HasProfile)
                                    {
                                        #region has profile if 1st/has no profile if 2rd

                                        //same ssid
                                        //same connection
                                        //=> remove second network

                                        action = 2;

                                        #endregion
                                    }
                                    else
                                    {
                                        #region has no profile if 1st/has profile if 2nd
                                        //same ssid
                                        //same connection

                                        action = 3;

                                        #endregion
                                    }
                                }

                                // Different networks: move on to the next candidate.
                                if (action == 1)
                                {
                                    ++index2;
                                    continue;
                                }

                                // No index change after RemoveAt, because the following entry now
                                // sits at index2.
                                if (action == 2)
                                {
                                    wifiAvailableNetworks.RemoveAt(index2);
                                    continue;
                                }

                                // The second network's data is used for the rest of this iteration
                                // (naming, matching and properties), and its list slot is dropped.
                                wifiNetwork1 = wifiNetwork2;
                                wifiNetworkInfo1 = wifiNetworkInfo2;

                                wifiAvailableNetworks.RemoveAt(index2);

                                loop = true;
                                break;
                            }
                        }

                        #endregion

                        // A connection is named after its profile when it has one, otherwise after
                        // its SSID. This name is the key for matching existing connections.
                        string connectionName = wifiNetwork1.Ssid;

                        IWlanConnectionProfile wlanConnectionProfile = null;

                        // A network that has a profile must match an already known connection
                        // profile by name. If none matches, the network is removed from the scan
                        // list and gets no connection, so results depend on the profile list
                        // having been refreshed.
                        if (wifiNetwork1.HasProfile)
                        {
                            connectionName = wifiNetwork1.ProfileName;

                            foreach (IWlanConnectionProfile singleWlanConnectionProfile in wlanConnectionProfiles)
                            {
                                if (connectionName.Equals(singleWlanConnectionProfile.Name))
                                {
                                    wlanConnectionProfile = singleWlanConnectionProfile;
                                    break;
                                }
                            }

                            if (wlanConnectionProfile == null)
                            {
                                wifiAvailableNetworks.RemoveAt(index);

                                continue;
                            }
                        }

                        IWlanConnection wlanConnection = null;

                        int connectionIndex = 0;
                        // Looks only inside the unmatched prefix. A connection matches when the
                        // names are equal and either both profiles are null or the two profile
                        // objects are Equal.
                        while (connectionIndex < countOfCurrentConnections)
                        {
                            IWlanConnection authWlanConnection = wlanConnections[connectionIndex];

                            if (connectionName.Equals(authWlanConnection.Name) == false)
                            {
                                //not same connection name

                                ++connectionIndex;
                                continue;
                            }

                            if ((wlanConnectionProfile == null && authWlanConnection.Profile == null) || (wlanConnectionProfile != null && authWlanConnection.Profile != null && wlanConnectionProfile.Equals(authWlanConnection.Profile)))
                            {
                                wlanConnection = authWlanConnection;

                                // Taking the match out of the prefix prevents a second network
                                // from claiming the same connection. It also keeps the prefix
                                // limited to unmatched leftovers.
                                wlanConnections.RemoveAt(connectionIndex);
                                --countOfCurrentConnections;

                                break;
                            }

                            ++connectionIndex;
                            //not same connection profile
                        }

                        ConnectionStatus wifiNetworkStatus = ConnectionStatus.Disconnected;
                        if (wifiNetwork1.Connected)
                        {
                            wifiNetworkStatus = ConnectionStatus.Connected;
                        }

                        // Speed is not measured per network. Every connection gets the speed last
                        // recorded for the current interface.
                        uint wifiNetworkSpeed = currentWlanInterface.Speed;
                        uint wifiNetworkSignalQuality = (uint)wifiNetwork1.SignalQuality;

                        bool wifiNetworkSecurityEnabled = wifiNetwork1.SecurityEnabled;

                        L2WlanConnectionType wifiNetworkConnectionType;
                        // Infrastructure maps to Ess and Independent to Ibss. Any other BSS type
                        // becomes Unknown.
                        switch (wifiNetwork1.BssType)
                        {
                            case Win32Dot11BssType.Infrastructure:
                                wifiNetworkConnectionType = L2WlanConnectionType.Ess;
                                break;

                            case Win32Dot11BssType.Independent:
                                wifiNetworkConnectionType = L2WlanConnectionType.Ibss;
                                break;

                            default:
                                wifiNetworkConnectionType = L2WlanConnectionType.Unknown;
                                break;
                        }
                        L2WlanAuthenticationType wifiNetworkAuthenticationType;
                        switch (wifiNetwork1.AuthAlgorithm)
                        {
                            case Win32Dot11AuthAlgorithm.Open:
                                wifiNetworkAuthenticationType = L2WlanAuthenticationType.Open;
                                break;

                            case Win32Dot11AuthAlgorithm.Shared:
                                wifiNetworkAuthenticationType = L2WlanAuthenticationType.Shared;
                                break;

                            case Win32Dot11AuthAlgorithm.WpaPsk:
                                wifiNetworkAuthenticationType = L2WlanAuthenticationType.Wpapsk;
                                break;

                            case Win32Dot11AuthAlgorithm.RsnaPsk:
                                wifiNetworkAuthenticationType = L2WlanAuthenticationType.Wpa2psk;
                                break;

                            // Wpa and Rsna map to None, which is kept apart from Unknown, the
                            // value used for algorithms that are not listed.
                            case Win32Dot11AuthAlgorithm.Wpa:
                            case Win32Dot11AuthAlgorithm.Rsna:
                                wifiNetworkAuthenticationType = L2WlanAuthenticationType.None;
                                break;

                            default:
                                wifiNetworkAuthenticationType = L2WlanAuthenticationType.Unknown;
                                break;
                        }
                        L2WlanEncryptionType wifiNetworkEncryptionType;
                        // Ccmp is reported as Aes. Cipher algorithms not listed become Unknown.
                        switch (wifiNetwork1.CipherAlgorithm)
                        {
                            case Win32Dot11CipherAlgorithm.None:
                                wifiNetworkEncryptionType = L2WlanEncryptionType.None;
                                break;

                            case Win32Dot11CipherAlgorithm.Wep:
                                wifiNetworkEncryptionType = L2WlanEncryptionType.Wep;
                                break;

                            case Win32Dot11CipherAlgorithm.Tkip:
                                wifiNetworkEncryptionType = L2WlanEncryptionType.Tkip;
                                break;

                            case Win32Dot11CipherAlgorithm.Ccmp:
                                wifiNetworkEncryptionType = L2WlanEncryptionType.Aes;
                                break;

                            default:
                                wifiNetworkEncryptionType = L2WlanEncryptionType.Unknown;
                                break;
                        }

                        // No matching connection existed, so the business logic creates one. A
                        // null result skips the network: it stays in the scan list but gets no
                        // connection and no event.
                        if (wlanConnection == null)
                        {
                            wlanConnection = wlanBusinessLogic.CreateWlanConnection(connectionName, wifiNetworkStatus, wlanConnectionProfile, wifiNetworkSpeed, wifiNetworkSignalQuality, wifiNetworkSecurityEnabled, wifiNetworkConnectionType, wifiNetworkAuthenticationType, wifiNetworkEncryptionType);

                            if (wlanConnection == null)
                            {
                                ++index;
                                continue;
                            }
                            
                            connectionChanges |= L2WlanManagerChange.ConnectionAdded;

                            LogMessage(TraceLevel.Info, "connection (name={0}) is added", connectionName);

                            //automatic saving network anyway
                            if (wlanConnectionProfile == null)
                            {
                                addUserProfiles.Add(connectionName);
                            }
                        }


                        // Compares each property with what the connection already holds and
                        // changes only those that differ, adding one change flag per kind. For a
                        // newly created connection this normally adds nothing beyond
                        // ConnectionAdded.
                        ConnectionStatus oldStatus = wlanConnection.Status;
                        uint oldSpeed = wlanConnection.Speed;
                        uint oldSignalQuality = wlanConnection.SignalQuality;
                        bool oldSecurityEnabled = wlanConnection.SecurityEnabled;

                        if (oldStatus != wifiNetworkStatus)
                        {
                            wlanBusinessLogic.SetWlanConnectionStatus(wlanConnection, wifiNetworkStatus);

                            connectionChanges |= L2WlanManagerChange.ConnectionStatus;

                            LogMessage(TraceLevel.Info, "connection (name={0}) status is changed ({1} -> {2})", connectionName, oldStatus, wifiNetworkStatus);
                        }

                        if (oldSpeed != wifiNetworkSpeed)
                        {
                            wlanBusinessLogic.SetWlanConnectionSpeed(wlanConnection, wifiNetworkSpeed);

                            connectionChanges |= L2WlanManagerChange.ConnectionSpeed;

                            LogMessage(TraceLevel.Info, "connection (name={0}) speed is changed ({1} -> {2})", connectionName, oldSpeed, wifiNetworkSpeed);
                        }

                        if (oldSignalQuality != wifiNetworkSignalQuality)
                        {
                            wlanBusinessLogic.SetWlanConnectionSignalQuality(wlanConnection, wifiNetworkSignalQuality);

                            // Signal-quality changes are flagged but not logged, and
                            // ConnectionSignalQuality is not in RelevantLogChange either.
                            connectionChanges |= L2WlanManagerChange.ConnectionSignalQuality;
                        }

                        if (oldSecurityEnabled != wifiNetworkSecurityEnabled)
                        {
                            wlanBusinessLogic.SetWlanConnectionSecurityEnabled(wlanConnection, wifiNetworkSecurityEnabled);

                            connectionChanges |= L2WlanManagerChange.ConnectionSecurity;

                            LogMessage(TraceLevel.Info, "connection (name={0}) security is changed ({1} -> {2})", connectionName, oldSecurityEnabled, wifiNetworkSecurityEnabled);
                        }


                        // Appended after the prefix, so matched and new connections end up behind
                        // the connections still unmatched.
                        wlanConnections.Add(wlanConnection);

                        ++index;
                    }


                    // Whatever is still in the prefix was not seen in this scan. Each one is
                    // invalidated and removed from the front.
                    while (countOfCurrentConnections > 0)
                    {
                        //these following wlan connections are lost
                        //delete them

                        connectionChanges |= L2WlanManagerChange.ConnectionRemoved;

                        LogMessage(TraceLevel.Info, "connection (name={0}) is removed", wlanConnections[0].Name);

                        wlanConnections[0].InvalidateObject();
                        wlanConnections.RemoveAt(0);
                        --countOfCurrentConnections;
                    }

                    // One event per pass, carrying the OR of every change kind found.
                    if (connectionChanges != 0)
                    {
                        AsyncUpdate(connectionChanges);
                    }


                    #region add missing profiles

                    {
                        // For each new profile-less connection, profile XML is looked up by name
                        // in the OpcoSettings file. Names without XML are skipped, and the rest
                        // are installed on the current interface.
                        List<string> missingProfiles = new List<string>();

                        foreach (string userProfile in addUserProfiles)
                        {
                            string profileXml = OpcoSettings.GetWlanProfileFromOpcoFile(userProfile);
                            if (string.IsNullOrEmpty(profileXml))
                            {
                                continue;
                            }

                            LogMessage(TraceLevel.Info, "connection profile (name={0}) is missing", userProfile);

                            missingProfiles.Add(profileXml);
                        }

                        SetMissingConnectionProfiles(missingProfiles);
                    }

                    #endregion
                }
                catch (Exception ex)
                {
                    LogException(ex);
                }

                #endregion
            }
            finally
            {
                ExitLock();
            }
        }

        #endregion

        #region SetMissingConnectionProfiles

        /// <summary>
        /// Installs each given XML profile on the current interface, overwriting profiles of the
        /// same name. If at least one install succeeds, both updates are forced so the new profiles
        /// are loaded and the networks can be matched to them. An empty list, no current interface,
        /// or all installs failing do nothing further.
        /// </summary>
        private void SetMissingConnectionProfiles(IEnumerable<string> missingProfiles)
        {
            if (currentWlanInterface.Value == null)
            {
                return;
            }

            Guid interfaceId = currentWlanInterface.Value.UniqueId;

            bool hasSaved = false;
            foreach (string profileXml in missingProfiles)
            {
                LogMessage(TraceLevel.Info, "connection profile (id={0}) is being set", interfaceId);

                bool successful = wlanApiProvider.CliWlanSetProfile(interfaceId, profileXml, true);
                if (successful)
                {
                    hasSaved = true;
                }
            }

            if (hasSaved == false)
            {
                return;
            }


            ForceWlanConnectionProfilesUpdate();

            ForceWlanConnectionsUpdate();
        }

        #endregion

        #region WlanConnectionProfileUpdate

        /// <summary>
        /// Updater callback that rebuilds wlanConnectionProfiles from the profile list of the
        /// current interface. It uses the same prefix method as WlanConnectionUpdate: old entries
        /// are matched by name and interface, re-appended, and the leftovers are invalidated. It
        /// also reads each profile's XML to keep the profile's connection mode current. Exceptions
        /// are logged, and the lock is released by the finally block even on the early returns.
        /// </summary>
        private void WlanConnectionProfileUpdate(object notUsed)
        {
            EnterLock();
            try
            {
                #region refresh profile list

                try
                {
                    if (currentWlanInterface.Value == null)
                    {
                        wifiProfileList.Clear();
                    }
                    else
                    {
                        wlanApiProvider.CliWlanGetProfileList(currentWlanInterface.Value.UniqueId, wifiProfileList);
                    }

                    #region delete all connection profiles

                    // An empty system list clears everything and raises a single
                    // ConnectionProfiles change. If the cache was already empty, the method
                    // returns without raising an event.
                    if (wifiProfileList.Count < 1)
                    {
                        if (wlanConnectionProfiles.Count < 1)
                        {
                            return;
                        }

                        foreach (IWlanConnectionProfile wlanConnectionProfile in wlanConnectionProfiles)
                        {
                            LogMessage(TraceLevel.Info, "connection profile (name={0}) is removed", wlanConnectionProfile.Name);

                            wlanConnectionProfile.InvalidateObject();
                        }

                        wlanConnectionProfiles.Clear();

                        AsyncUpdate(L2WlanManagerChange.ConnectionProfiles);

                        return;
                    }

                    #endregion


                    L2WlanManagerChange connectionProfileChanges = 0;


                    // The first countOfCurrentConnectionProfiles entries are the previous pass's
                    // profiles that have not been matched yet. The leftovers after the loop are
                    // removed.
                    int countOfCurrentConnectionProfiles = wlanConnectionProfiles.Count;

                    #region loop every profile

                    foreach (IWin32WlanProfileInfo wifiProfile in wifiProfileList)
                    {
                        string name = wifiProfile.ProfileName;

                        IWlanConnectionProfile wlanConnectionProfile = null;

                        //if profile already exists in the hidden internal list than remove it there
                        int index = 0;
                        while (index < countOfCurrentConnectionProfiles)
                        {
                            IWlanConnectionProfile authWlanConnectionProfile = wlanConnectionProfiles[index];

                            // Any skipped old entry sets ConnectionProfiles, even when the set of
                            // profiles ends up the same. For example, old [A,B] with system order
                            // [A,B] matches at slot 0 each time and sets nothing, while system
                            // order [B,A] skips A first and sets the flag.
                            if (name.Equals(authWlanConnectionProfile.Name) == false || (currentWlanInterface.Value.Equals(authWlanConnectionProfile.Interface)) == false)
                            {
                                ++index;

                                //must be changed always because don't know the same profiles from different interfaces
                                connectionProfileChanges |= L2WlanManagerChange.ConnectionProfiles;

                                continue;
                            }

                            wlanConnectionProfile = authWlanConnectionProfile;

                            wlanConnectionProfiles.RemoveAt(index);
                            --countOfCurrentConnectionProfiles;

                            break;
                        }

                        //wlan connection profile mode is only available per unique interface and profile - check connection mode of wlan connection profile
                        bool connectionProfileOk = wlanApiProvider.CliWlanGetProfile(currentWlanInterface.Value.UniqueId, name, out string profileXml);
                        L2WlanConnectionProfileMode mode = 0;
                        if (connectionProfileOk)
                        {
                            mode = ExtractWlanConnectionProfileModeFromXml(profileXml);
                        }
                        else
                        {
                            LogMessage(TraceLevel.Warning, "system profile (name={0}) could not be loaded", name);
                        }

                        if (wlanConnectionProfile == null)
                        {
                            connectionProfileChanges |= L2WlanManagerChange.ConnectionProfiles;

                            // New profiles are bound to the current interface. A null result skips
                            // the name without adding it to the list.
                            wlanConnectionProfile = wlanBusinessLogic.CreateWlanConnectionProfile(name, currentWlanInterface.Value, mode);

                            if (wlanConnectionProfile == null)
                            {
                                continue;
                            }

                            LogMessage(TraceLevel.Info, "connection profile (name={0};group={1}) is added", name, wifiProfile.IsGroupPolicyProfile);
                        }

                        L2WlanConnectionProfileMode connectionModeOfWlanConnectionProfile = wlanConnectionProfile.ProfileMode;
                        // Also fires for a newly created profile if the business logic stored a
                        // mode different from the mode just read.
                        if (connectionModeOfWlanConnectionProfile != mode)
                        {
                            wlanBusinessLogic.SetWlanConnectionProfileMode(wlanConnectionProfile, mode);

                            connectionProfileChanges |= L2WlanManagerChange.ConnectionProfileMode;

                            LogMessage(TraceLevel.Info, "connection profile (name={0}) mode is changed ({1}->{2})", name, connectionModeOfWlanConnectionProfile, mode);
                        }

                        wlanConnectionProfiles.Add(wlanConnectionProfile);
                    }

                    #endregion

                    // Leftover old profiles were not in the system list this time. Each one is
                    // invalidated and removed from the front.
                    while (countOfCurrentConnectionProfiles > 0)
                    {
                        //these following wlan connections are lost
                        //delete them

                        connectionProfileChanges |= L2WlanManagerChange.ConnectionProfiles;

                        LogMessage(TraceLevel.Info, "connection profile (name={0}) is removed", wlanConnectionProfiles[0].Name);

                        wlanConnectionProfiles[0].InvalidateObject();
                        wlanConnectionProfiles.RemoveAt(0);
                        --countOfCurrentConnectionProfiles;
                    }


                    if (connectionProfileChanges != 0)
                    {
                        AsyncUpdate(connectionProfileChanges);
                    }
                }
                catch (Exception ex)
                {
                    LogException(ex);
                }

                #endregion
            }
            finally
            {
                ExitLock();
            }
        }

        #endregion

        #region WlanInterfaceUpdate

        /// <summary>
        /// Called under the manager lock from HandleChanges and SetDefaultInterface. It matches
        /// adapters to interfaces by description and id, creates missing interfaces and removes
        /// lost ones. The current interface is then chosen in this order: the preferred default,
        /// else the existing current one refreshed if its speed or state changed, else the first
        /// adapter, else none. Any change of selection forces both updates.
        /// </summary>
        private void WlanInterfaceUpdate()
        {
            int countOfCurrentInterfaces = wlanInterfaces.Count;

            WlanInterfaceInfo firstInterface = new WlanInterfaceInfo();
            WlanInterfaceInfo defaultInterface = new WlanInterfaceInfo();
            WlanInterfaceInfo canChangeToInterface = new WlanInterfaceInfo();


            IWlanInterface wlanInterface = null;
            // If the current interface already is the preferred one, searchId becomes empty so the
            // default branch does not fire again. The existing current interface then refreshes
            // only when its speed or up state changes. Example: default X, current X gives
            // searchId Empty.
            Guid searchId = defaultInterfaceId;
            if (currentWlanInterface.Value != null)
            {
                wlanInterface = currentWlanInterface.Value;

                if (wlanInterface.UniqueId.Equals(searchId))
                {
                    searchId = Guid.Empty;
                }
            }


            L2WlanManagerChange changes = 0;


            //wifiNetworkAdapters contains all network interfaces which are type of wifi/wlan
            foreach (IL1NetworkAdapter wifiNetworkAdapter in wifiNetworkAdapters)
            {
                string name = wifiNetworkAdapter.Description;
                Guid id = wifiNetworkAdapter.UniqueId;

                IWlanInterface interf = null;

                int index = 0;
                while (index < countOfCurrentInterfaces)
                {
                    IWlanInterface wlanInterface2 = wlanInterfaces[index];

                    // Both the description and the id must match. An adapter whose description
                    // changed is treated as a removed interface plus a new one.
                    if (name.Equals(wlanInterface2.Name) == false || id.Equals(wlanInterface2.UniqueId) == false)
                    {
                        ++index;
                        continue;
                    }


                    interf = wlanInterface2;
                    wlanInterfaces.RemoveAt(index);
                    --countOfCurrentInterfaces;
                    break;
                }


                if (interf == null)
                {
                    // A null result from the factory skips this adapter completely. It then cannot
                    // become default, first or current.
                    interf = wlanBusinessLogic.CreateWlanInterface(name, id);
                    if (interf == null)
                    {
                        continue;
                    }

                    changes |= L2WlanManagerChange.InterfaceAdded;

                    LogMessage(TraceLevel.Info, "interface (name={0}) is added", name);
                }

                // Appended after the unmatched prefix, so the leftovers stay at the front.
                wlanInterfaces.Add(interf);

                uint speed = (uint)wifiNetworkAdapter.Speed;

                bool connected = false;
                // An adapter counts as connected only when its operational status is Up.
                if (wifiNetworkAdapter.Status == Win32IfOperStatus.Up)
                {
                    connected = true;
                }


                // Records the first adapter whose id equals the preferred id, unless searchId was
                // cleared above.
                if (searchId.Equals(Guid.Empty) == false && defaultInterface.Value == null && searchId.Equals(id))
                {
                    defaultInterface.Value = interf;
                    defaultInterface.Speed = speed;
                    defaultInterface.Connected = connected;
                }


                // The first usable adapter in list order. It is the fallback when neither the
                // default nor the current interface is available.
                if (firstInterface.Value == null)
                {
                    firstInterface.Value = interf;
                    firstInterface.Speed = speed;
                    firstInterface.Connected = connected;
                }


                // Finds the current interface again with Equals, so its fresh speed and state can
                // be compared with the cached ones.
                if (wlanInterface != null && canChangeToInterface.Value == null && wlanInterface.Equals(interf))
                {
                    canChangeToInterface.Value = interf;
                    canChangeToInterface.Speed = speed;
                    canChangeToInterface.Connected = connected;
                }
            }

            // Interfaces left in the prefix are no longer reported by the adapter list. Each one
            // is invalidated and removed.
            while (countOfCurrentInterfaces > 0)
            {
                //these following wlan interfaces are lost
                //delete them

                LogMessage(TraceLevel.Info, "interface (name={0}) is removed", wlanInterfaces[0].Name);

                wlanInterfaces[0].InvalidateObject();
                wlanInterfaces.RemoveAt(0);
                --countOfCurrentInterfaces;

                changes |= L2WlanManagerChange.InterfaceRemoved;
            }


            
            bool needRefresh = false;

            // The default branch always replaces the holder and refreshes. This happens only when
            // the default is found and is not already current.
            if (defaultInterface.Value != null)
            {
                currentWlanInterface = defaultInterface;

                needRefresh = true;
            }
            else if (canChangeToInterface.Value != null)
            {
                // The current interface is still present. It is replaced, and both updates are
                // forced, only if its speed or up state differs. For example, the same adapter
                // going from down to up refreshes, while an unchanged adapter does nothing.
                if ((currentWlanInterface.Speed != canChangeToInterface.Speed || currentWlanInterface.Connected != canChangeToInterface.Connected))
                {
                    currentWlanInterface = canChangeToInterface;

                    needRefresh = true;
                }
            }
            else if (firstInterface.Value != null)
            {
                currentWlanInterface = firstInterface;

                needRefresh = true;
            }
            else if (wlanInterface != null)
            {
                currentWlanInterface.Value = null;
                currentWlanInterface.Speed = 0;
                currentWlanInterface.Connected = false;

                needRefresh = true;
            }

            if (needRefresh)
            {
                // Profiles are forced before connections because connection matching looks up
                // profiles by name. Whether the updaters run in that order is up to the updater
                // implementation.
                ForceWlanConnectionProfilesUpdate();

                ForceWlanConnectionsUpdate();
            }


            if (changes != 0)
            {
                AsyncUpdate(changes);
            }
        }

        #endregion

        #region GetWifiNetworkInfo

        /// <summary>
        /// Classifies a scan entry. A non-connectable entry gets all flags false. HasProfile needs
        /// the profile flag and a non-empty profile name, HasSsid needs a non-wildcard, non-empty
        /// SSID, and an entry is Usable when it has either.
        /// </summary>
        private WifiNetworkInfo GetWifiNetworkInfo(IWin32WlanAvailableNetwork wifiNetwork)
        {
            WifiNetworkInfo wifiNetworkInfo = new WifiNetworkInfo();

            if (wifiNetwork.Connectable == false)
            {
                return wifiNetworkInfo;
            }

            wifiNetworkInfo.HasProfile = (wifiNetwork.HasProfile && !string.Empty.Equals(wifiNetwork.ProfileName));
            wifiNetworkInfo.HasSsid = (wifiNetwork.WildcardSsid == false && !string.Empty.Equals(wifiNetwork.Ssid));
            wifiNetworkInfo.Usable = (wifiNetworkInfo.HasProfile || wifiNetworkInfo.HasSsid);

            return wifiNetworkInfo;
        }

        #endregion

        #region AsyncUpdate

        /// <summary>
        /// Raises Changed through the delegate handler with the given flags. The log line is
        /// written only when at least one flag of RelevantLogChange is present.
        /// </summary>
        private void AsyncUpdate(L2WlanManagerChange change)
        {
            delegateHandler.AsyncInvoke(wlanManagerChanged, change);

            if ((change & RelevantLogChange) == 0)
            {
                return;
            }

            LogMessage(TraceLevel.Info, "data is changed ({0})", change);
        }

        #endregion

        #region LogMessage

        /// <summary>
        /// Thin wrappers over CoreLogger so every message of the manager goes through one place.
        /// </summary>
        private void LogMessage(TraceLevel level, string message)
        {
            CoreLogger.LogMessage(level, message);
        }

        private void LogMessage(TraceLevel level, string format, params object[] args)
        {
            CoreLogger.LogMessage(level, format, args);
        }

        #endregion

        #region LogException

        /// <summary>
        /// Hands the exception to CoreLogger. The update passes use it instead of rethrowing.
        /// </summary>
        private void LogException(Exception ex)
        {
            CoreLogger.LogException(ex);
        }

        #endregion

        #region WlanSystemProfileXml - constants

        /// <summary>
        /// Format string for a whole profile: {0} profile name, {1} SSID, {2} connection type, {3}
        /// connection mode, {4} authentication, {5} encryption, {6} the optional sharedKey block
        /// placed inside security. The SSID is always marked nonBroadcast.
        /// </summary>
        private static string wlanProfileTemplate;

        /// <summary>
        /// Format string for the sharedKey block: {0} keyType, {1} key material. protected is
        /// false, so the key is stored as plain text in the XML.
        /// </summary>
        private static string wlanProfileSharedKeyTemplate;

        /// <summary>
        /// Builds both templates once per process. Each line ends with Environment.NewLine.
        /// </summary>
        static WlanManager()
        {
            wlanProfileTemplate = @"<WLANProfile xmlns=""http://www.microsoft.com/networking/WLAN/profile/v1"">" + Environment.NewLine;
            wlanProfileTemplate += @"  <name>{0}</name>" + Environment.NewLine;
            wlanProfileTemplate += @"  <SSIDConfig>" + Environment.NewLine;
            wlanProfileTemplate += @"    <SSID>" + Environment.NewLine;
            wlanProfileTemplate += @"      <name>{1}</name>" + Environment.NewLine;
            wlanProfileTemplate += @"    </SSID>" + Environment.NewLine;
            wlanProfileTemplate += @"    <nonBroadcast>true</nonBroadcast>" + Environment.NewLine;
            wlanProfileTemplate += @"  </SSIDConfig>" + Environment.NewLine;
            wlanProfileTemplate += @"  <connectionType>{2}</connectionType>" + Environment.NewLine;
            wlanProfileTemplate += @"  <connectionMode>{3}</connectionMode>" + Environment.NewLine;
            wlanProfileTemplate += @"  <MSM>" + Environment.NewLine;
            wlanProfileTemplate += @"    <security>" + Environment.NewLine;
            wlanProfileTemplate += @"      <authEncryption>" + Environment.NewLine;
            wlanProfileTemplate += @"        <authentication>{4}</authentication>" + Environment.NewLine;
            wlanProfileTemplate += @"        <encryption>{5}</encryption>" + Environment.NewLine;
            wlanProfileTemplate += @"      </authEncryption>" + Environment.NewLine;
            wlanProfileTemplate += @"{6}    </security>" + Environment.NewLine;
            wlanProfileTemplate += @"  </MSM>" + Environment.NewLine;
            wlanProfileTemplate += @"</WLANProfile>" + Environment.NewLine;

            wlanProfileSharedKeyTemplate = @"      <sharedKey>" + Environment.NewLine;
            wlanProfileSharedKeyTemplate += @"        <keyType>{0}</keyType>" + Environment.NewLine;
            wlanProfileSharedKeyTemplate += @"        <protected>false</protected>" + Environment.NewLine;
            wlanProfileSharedKeyTemplate += @"        <keyMaterial>{1}</keyMaterial>" + Environment.NewLine;
            wlanProfileSharedKeyTemplate += @"      </sharedKey>" + Environment.NewLine;
        }

        #endregion

        #region ExtractWlanConnectionProfileModeFromXml

        /// <summary>
        /// Scans forward to the first connectionMode element and reads the text that follows. A
        /// missing element gives Automatic; an empty element, non-text content or an unknown value
        /// gives 0. Example: &lt;connectionMode&gt;manual&lt;/connectionMode&gt; gives Manual.
        /// XmlResolver null stops the reader from resolving external resources.
        /// </summary>
        private static L2WlanConnectionProfileMode ExtractWlanConnectionProfileModeFromXml(string profileXml)
        {
            using (XmlTextReader xmlReader = new XmlTextReader(new StringReader(profileXml)))
            {
                xmlReader.XmlResolver = null;

                bool hasConnectionMode = false;

                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType != XmlNodeType.Element || xmlReader.Name != "connectionMode")
                    {
                        continue;
                    }

                    hasConnectionMode = true;
                    break;
                }

                if (hasConnectionMode == false)
                {
                    return L2WlanConnectionProfileMode.Automatic;
                }


                if (xmlReader.Read() == false || xmlReader.NodeType != XmlNodeType.Text)
                {
                    return 0;
                }

                string valueOfConnectionMode = xmlReader.Value;
                switch (valueOfConnectionMode)
                {
                    case wlanStringAuto:
                        return L2WlanConnectionProfileMode.Automatic;

                    case wlanStringManual:
                        return L2WlanConnectionProfileMode.Manual;

                    default:
                        return 0;
                }
            }
        }

        #endregion

        #region ConvertXmlToWlanSystemProfile

        /// <summary>
        /// Forward-only parse that expects the elements in this order: SSID, its name,
        /// connectionType, an optional connectionMode, authentication, encryption, and keyMaterial
        /// unless the profile is Open with no encryption. Any missing element, non-text content or
        /// unknown value returns false, and systemProfile is written only on success. One
        /// found-flag variable is reused for each search.
        /// </summary>
        private static bool ConvertXmlToWlanSystemProfile(string profileXml, ref WlanSystemProfile systemProfile)
        {
            using (XmlTextReader xmlReader = new XmlTextReader(new StringReader(profileXml)))
            {
                xmlReader.XmlResolver = null;

                bool hasConnectionMode;

                //reading values

                // first element of xml data: name
                hasConnectionMode = false;
                // The profile's top-level name element comes before SSID and is skipped. The SSID
                // is taken from the first name element after SSID.
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType != XmlNodeType.Element || xmlReader.Name != "SSID")
                    {
                        continue;
                    }

                    hasConnectionMode = true;
                    break;
                }

                if (hasConnectionMode == false)
                {
                    return false;
                }


                hasConnectionMode = false;
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType != XmlNodeType.Element || xmlReader.Name != "name")
                    {
                        continue;
                    }

                    hasConnectionMode = true;
                    break;
                }

                if (hasConnectionMode == false)
                {
                    return false;
                }


                if (xmlReader.Read() == false || xmlReader.NodeType != XmlNodeType.Text)
                {
                    return false;
                }

                string name = xmlReader.Value;


                hasConnectionMode = false;
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType != XmlNodeType.Element || xmlReader.Name != "connectionType")
                    {
                        continue;
                    }

                    hasConnectionMode = true;
                    break;
                }

                if (hasConnectionMode == false)
                {
                    return false;
                }


                if (xmlReader.Read() == false || xmlReader.NodeType != XmlNodeType.Text)
                {
                    return false;
                }

                L2WlanConnectionType connectionType;
                switch (xmlReader.Value)
                {
                    case wlanStringIbss:
                        connectionType = L2WlanConnectionType.Ibss;

                        break;

                    case wlanStringEss:
                        connectionType = L2WlanConnectionType.Ess;

                        break;

                    default:
                        return false;
                }


                // Stops at whichever comes first. When authentication comes first, connectionMode
                // is absent and the mode defaults to Automatic; isProfile false means
                // connectionMode was found and must be read first.
                hasConnectionMode = false;
                bool isProfile = true;
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }

                    if (xmlReader.Name == "authentication")
                    {
                        hasConnectionMode = true;
                        break;
                    }
                    else if (xmlReader.Name == "connectionMode")
                    {
                        hasConnectionMode = true;
                        isProfile = false;
                        break;
                    }
                }

                if (hasConnectionMode == false)
                {
                    return false;
                }


                L2WlanConnectionProfileMode connectionMode = L2WlanConnectionProfileMode.Automatic;
                if (isProfile == false)
                {
                    if (xmlReader.Read() == false || xmlReader.NodeType != XmlNodeType.Text)
                    {
                        return false;
                    }

                    switch (xmlReader.Value)
                    {
                        case wlanStringAuto:
                            connectionMode = L2WlanConnectionProfileMode.Automatic;

                            break;

                        case wlanStringManual:
                            connectionMode = L2WlanConnectionProfileMode.Manual;

                            break;

                        default:
                            return false;
                    }


                    hasConnectionMode = false;
                    while (xmlReader.Read())
                    {
                        if (xmlReader.NodeType != XmlNodeType.Element || xmlReader.Name != "authentication")
                        {
                            continue;
                        }

                        hasConnectionMode = true;
                        break;
                    }

                    if (hasConnectionMode == false)
                    {
                        return false;
                    }
                }


                // Both paths leave the reader on the authentication element, so this reads its
                // text.
                if (xmlReader.Read() == false || xmlReader.NodeType != XmlNodeType.Text)
                {
                    return false;
                }

                L2WlanAuthenticationType authenticationType;
                switch (xmlReader.Value)
                {
                    case wlanStringOpen:
                        authenticationType = L2WlanAuthenticationType.Open;

                        break;

                    case wlanStringShared:
                        authenticationType = L2WlanAuthenticationType.Shared;

                        break;

                    case wlanStringWpapsk:
                        authenticationType = L2WlanAuthenticationType.Wpapsk;

                        break;

                    case wlanStringWpa2psk:
                        authenticationType = L2WlanAuthenticationType.Wpa2psk;

                        break;

                    default:
                        return false;
                }


                hasConnectionMode = false;
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType != XmlNodeType.Element || xmlReader.Name != "encryption")
                    {
                        continue;
                    }

                    hasConnectionMode = true;
                    break;
                }

                if (hasConnectionMode == false)
                {
                    return false;
                }


                if (xmlReader.Read() == false || xmlReader.NodeType != XmlNodeType.Text)
                {
                    return false;
                }

                L2WlanEncryptionType encryptionType;
                switch (xmlReader.Value)
                {
                    case wlanStringNone:
                        encryptionType = L2WlanEncryptionType.None;

                        break;

                    case wlanStringWep:
                        encryptionType = L2WlanEncryptionType.Wep;

                        break;

                    case wlanStringTkip:
                        encryptionType = L2WlanEncryptionType.Tkip;

                        break;

                    case wlanStringAes:
                        encryptionType = L2WlanEncryptionType.Aes;

                        break;

                    default:
                        return false;
                }


                // Open authentication without encryption has no key. It returns at once with an
                // empty key and Unknown character type, without looking for keyMaterial.
                if (authenticationType == L2WlanAuthenticationType.Open && encryptionType == L2WlanEncryptionType.None)
                {
                    systemProfile.Ssid = name;

                    systemProfile.ConnectionType = connectionType;
                    systemProfile.ConnectionMode = connectionMode;

                    systemProfile.AuthenticationType = authenticationType;
                    systemProfile.EncryptionType = encryptionType;

                    systemProfile.NetworkKeyOrPassPhrase = string.Empty;
                    systemProfile.CharacterType = L2WlanSystemProfileCharacterType.Unknown;

                    CoreLogger.LogMessage(TraceLevel.Info, "converted (ssid={0};type={1};mode={2};auth={3};encr={4})", name, connectionType, connectionMode, authenticationType, encryptionType);

                    return true;
                }


                string networkKeyOrPassPhrase = string.Empty;
                L2WlanSystemProfileCharacterType characterType = L2WlanSystemProfileCharacterType.Unknown;

                hasConnectionMode = false;
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType != XmlNodeType.Element || xmlReader.Name != "keyMaterial")
                    {
                        continue;
                    }

                    hasConnectionMode = true;
                    break;
                }

                if (hasConnectionMode == false)
                {
                    return false;
                }


                if (xmlReader.Read() == false || xmlReader.NodeType != XmlNodeType.Text)
                {
                    return false;
                }

                networkKeyOrPassPhrase = xmlReader.Value;

                // Hex is the default. Only Open or Shared keys of 5 or 13 characters are classed
                // as Ascii; every other length, and every WPA key, stays Hex. Example: a
                // 10-character WEP key gives Hex.
                characterType = L2WlanSystemProfileCharacterType.Hex;

                if (authenticationType == L2WlanAuthenticationType.Open || authenticationType == L2WlanAuthenticationType.Shared)
                {
                    int passwordLength = networkKeyOrPassPhrase.Length;

                    if (passwordLength == 5 || passwordLength == 13)
                    {
                        //wep64 or wep128

                        characterType = L2WlanSystemProfileCharacterType.Ascii;
                    }
                }


                systemProfile.Ssid = name;

                systemProfile.ConnectionType = connectionType;
                systemProfile.ConnectionMode = connectionMode;

                systemProfile.AuthenticationType = authenticationType;
                systemProfile.EncryptionType = encryptionType;

                systemProfile.NetworkKeyOrPassPhrase = networkKeyOrPassPhrase;
                systemProfile.CharacterType = characterType;

                CoreLogger.LogMessage(TraceLevel.Info, "converted (ssid={0};type={1};mode={2};auth={3};encr={4};key={5})", name, connectionType, connectionMode, authenticationType, encryptionType, characterType);

                return true;
            }
        }

        #endregion

        #region ConvertWlanSystemProfileToXml

        /// <summary>
        /// Builds profile XML from systemProfile using the static templates. Unknown values fall
        /// back to fixed choices: anything but Ess becomes IBSS, anything but Automatic becomes
        /// manual, unknown authentication becomes WPA2PSK, and unknown encryption becomes AES. The
        /// SSID is used as both the profile name and the SSID name. The name and key are escaped
        /// with SecurityElement.Escape before they are inserted.
        /// </summary>
        private static string ConvertWlanSystemProfileToXml(WlanSystemProfile systemProfile)
        {
            string name = systemProfile.Ssid;

            string systemProfileConnectionType;
            if (systemProfile.ConnectionType == L2WlanConnectionType.Ess)
            {
                systemProfileConnectionType = wlanStringEss;
            }
            else
            {
                systemProfileConnectionType = wlanStringIbss;
            }

            string systemProfileConnectionMode;
            if (systemProfile.ConnectionMode == L2WlanConnectionProfileMode.Automatic)
            {
                systemProfileConnectionMode = wlanStringAuto;
            }
            else
            {
                systemProfileConnectionMode = wlanStringManual;
            }

            string authenticationType;
            switch (systemProfile.AuthenticationType)
            {
                case L2WlanAuthenticationType.Open:
                    authenticationType = wlanStringOpen;

                    break;

                case L2WlanAuthenticationType.Shared:
                    authenticationType = wlanStringShared;

                    break;

                case L2WlanAuthenticationType.Wpapsk:
                    authenticationType = wlanStringWpapsk;

                    break;

                default:
                    authenticationType = wlanStringWpa2psk;

                    break;
            }

            string encryptionType;
            switch (systemProfile.EncryptionType)
            {
                case L2WlanEncryptionType.None:
                    encryptionType = wlanStringNone;

                    break;

                case L2WlanEncryptionType.Wep:
                    encryptionType = wlanStringWep;

                    break;

                case L2WlanEncryptionType.Tkip:
                    encryptionType = wlanStringTkip;

                    break;

                default:
                    encryptionType = wlanStringAes;

                    break;
            }


            string systemProfileSharedKey = string.Empty;
            string systemProfileSharedKeyType = string.Empty;

            string networkKeyOrPassPhrase = systemProfile.NetworkKeyOrPassPhrase;
            // A null or empty key leaves {6} empty, so the XML has no sharedKey block.
            if (!string.IsNullOrEmpty(networkKeyOrPassPhrase))
            {
                switch (systemProfile.AuthenticationType)
                {
                    case L2WlanAuthenticationType.Open:
                    case L2WlanAuthenticationType.Shared:
                        systemProfileSharedKeyType = wlanStringNetworkKey;

                        break;

                    default:
                        // WPA key type by length. Example: a 64-character key becomes networkKey
                        // and a 20-character one becomes passPhrase.
                        if (networkKeyOrPassPhrase.Length == 64)
                        {
                            systemProfileSharedKeyType = wlanStringNetworkKey;
                        }
                        else
                        {
                            systemProfileSharedKeyType = wlanStringPassPhrase;
                        }

                        break;
                }

                systemProfileSharedKey = string.Format(wlanProfileSharedKeyTemplate, systemProfileSharedKeyType, SecurityElement.Escape(networkKeyOrPassPhrase));
            }


            string systemProfileXml = string.Format(wlanProfileTemplate,
                                                    SecurityElement.Escape(name),
                                                    SecurityElement.Escape(name),
                                                    systemProfileConnectionType,
                                                    systemProfileConnectionMode,
                                                    authenticationType,
                                                    encryptionType,
                                                    systemProfileSharedKey);

            CoreLogger.LogMessage(TraceLevel.Info, "converted (ssid={0};type={1};mode={2};auth={3};encr={4};key={5})", name, systemProfileConnectionType, systemProfileConnectionMode, authenticationType, encryptionType, systemProfileSharedKeyType);

            return systemProfileXml;
        }

        #endregion

        #region EnterLock/ExitLock

        /// <summary>
        /// Every EnterLock is paired with ExitLock in a finally block. Monitor lets the owning
        /// thread enter again, so nested calls such as SetDefaultInterface into WlanInterfaceUpdate
        /// do not block themselves.
        /// </summary>
        private void EnterLock()
        {
            Monitor.Enter(wlanManagerLock);
        }

        private void ExitLock()
        {
            Monitor.Exit(wlanManagerLock);
        }

        #endregion

        #region CheckLinked

        /// <summary>
        /// Virtual, so a derived type can change the check. It logs an error naming the calling
        /// method when the manager is not linked.
        /// </summary>
        protected virtual bool CheckLinked(string functionName)
        {
            if (Linked == false)
            {
                LogMessage(TraceLevel.Error, "{0}: not linked yet", functionName);

                return false;
            }

            return true;
        }

        #endregion

        #region WlanManager

        /// <summary>
        /// Creates the empty lists and locks with all dependencies null. LinkToObjects must run
        /// before anything else does real work.
        /// </summary>
        internal WlanManager()
        {
            wlanConnectionsUpdater = null;

            wlanConnectionProfilesUpdater = null;

            delegateHandler = null;

            wlanApiProvider = null;

            wlanDeviceAccess = null;

            wlanBusinessLogic = null;



            wlanManagerLock = new object();

            wlanConnections = new List<IWlanConnection>();

            wlanConnectionProfiles = new List<IWlanConnectionProfile>();

            wlanInterfaces = new List<IWlanInterface>();


            wifiNetworkAdapters = new List<IL1NetworkAdapter>();

            wifiProfileList = new List<IWin32WlanProfileInfo>();

            wifiAvailableNetworks = new List<IWin32WlanAvailableNetwork>();


            defaultInterfaceId = Guid.Empty;

            // The holder is created once here and is never null afterwards. Only its Value can be
            // null.
            currentWlanInterface = new WlanInterfaceInfo();



            linkedLock = new object();
            linked = false;


            LogMessage(TraceLevel.Info, "module created");
        }

        #endregion

        #region WlanInterfaceInfo

        /// <summary>
        /// Mutable holder for an interface and its last seen speed and up state. It is a class, so
        /// assigning it shares the instance. WlanInterfaceUpdate creates new holders for each pass
        /// and assigns one of them to currentWlanInterface.
        /// </summary>
        private class WlanInterfaceInfo
        {
            internal IWlanInterface Value;
            internal uint Speed;
            internal bool Connected;
            internal WlanInterfaceInfo()
            {
                Value = null;
                Speed = 0;
                Connected = false;
            }
        }

        #endregion

        #region WifiNetworkInfo

        /// <summary>
        /// Value type with all flags false by default, which is exactly what GetWifiNetworkInfo
        /// returns for a non-connectable network.
        /// </summary>
        private struct WifiNetworkInfo
        {
            internal bool Usable;
            internal bool HasProfile;
            internal bool HasSsid;
        }

        #endregion
    }
}
