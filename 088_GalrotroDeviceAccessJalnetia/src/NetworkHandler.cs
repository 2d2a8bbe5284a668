/*
 * Tracks the current mobile network and the list of networks the device can see, each held as one
 * shared snapshot. UpdateNetworkInfo reads JalnetiaNetworkWrapper.AttachedNetwork, normalises it
 * into plain values and hands them to the private overload, which compares them with the stored
 * MobileNetworkInfo, returns change flags and keeps the radio generation of the current network.
 * UpdateAvailableNetworks rebuilds the visible-network list from SDK descriptions, using that
 * stored generation to decide which entry of the current carrier keeps Current, and
 * GetAvailableNetworks copies the list out. The state sits behind informationLock, and GetObject
 * supplies the single instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;
using IJalnetiaConnection = Galrotro.Jalnetia.Contracts.IJalnetiaConnection;
using IJalnetiaNetwork = Galrotro.Jalnetia.Contracts.IJalnetiaNetwork;
using IJalnetiaNetworkDescription = Galrotro.Jalnetia.Contracts.IJalnetiaNetworkDescription;
using JalnetiaRadioAccessTechnology = Galrotro.Jalnetia.Contracts.JalnetiaRadioAccessTechnology;

namespace Galrotro.DeviceAccess.Jalnetia
{
    /// <summary>
    /// Singleton whose shared state is the current-network snapshot, its radio generation, and the
    /// available list with its ticks.
    /// </summary>
    internal class NetworkHandler
    {
        /// <summary>
        /// Creates the single instance on first use under singletonLock and returns the same object
        /// on every later call.
        /// </summary>
        internal static NetworkHandler GetObject()
        {
            lock (singletonLock)
            {
                if (NetworkHandler.singleton == null)
                {
                    NetworkHandler.singleton = new NetworkHandler();
                }
                return NetworkHandler.singleton;
            }
        }

        /// <summary>
        /// Returns the stored snapshot, or null while no network is known.
        /// </summary>
        internal MobileNetworkInfo Information
        {
            get
            {
                lock (this.informationLock)
                {
                    return this.information;
                }
            }
        }

        /// <summary>
        /// Fills the caller's list with the stored descriptions and reports when that list was last
        /// replaced. The list is cleared before the lock is taken, and entries and ticks are read
        /// under the same lock, so the ticks belong to the entries returned. A null list throws
        /// ArgumentNullException.
        /// </summary>
        internal void GetAvailableNetworks(IList<IL1MobileNetworkDescription> networks, out long ticks)
        {
            if (networks == null)
            {
                throw new ArgumentNullException("networks");
            }

            networks.Clear();

            lock (this.informationLock)
            {
                foreach (MobileNetworkDescription description in this.availableNetworks)
                {
                    networks.Add(description);
                }
                ticks = this.availableNetworksChangeTicks;
            }
        }

        /// <summary>
        /// Gathers and normalises the current network, then lets the private overload compare.
        /// ratGeneration comes out of SdkConvert.ToType together with the connection type and stays
        /// 0 when no network is attached.
        /// </summary>
        internal L1MobileDeviceAccessChange UpdateNetworkInfo(bool mustExist, long ticks)
        {
            int carrierId = 0;
            string name = string.Empty;

            ConnectionType radioAccessTechnology = ConnectionType.Unknown;
            int ratGeneration = 0;
            bool roaming = false;
            NetworkSwitchingType switchingInRoaming = NetworkSwitchingType.None;
            int signalStrength = 0;

            string cellId = string.Empty;
            string lac = string.Empty;
            string rncId = string.Empty;

            IJalnetiaConnection connection = null;

            IJalnetiaNetwork jalnetiaNetwork = JalnetiaNetworkWrapper.AttachedNetwork;
            if (jalnetiaNetwork != null)
            {
                // A carrier id that is null or not a whole number becomes 0; for example "12345"
                // gives 12345 and "abc" gives 0.
                if (!int.TryParse(jalnetiaNetwork.CarrierId, out carrierId))
                {
                    carrierId = 0;
                }
                name = jalnetiaNetwork.Name ?? string.Empty;

                radioAccessTechnology = SdkConvert.ToType(jalnetiaNetwork.RadioAccessTechnology, out ratGeneration);
                roaming = jalnetiaNetwork.Roaming;
                signalStrength = jalnetiaNetwork.SignalStrength;

                // Without registration data the location fields stay empty strings and
                // switchingInRoaming stays None.
                if (jalnetiaNetwork.NetRegistrationData != null)
                {
                    cellId = jalnetiaNetwork.NetRegistrationData.CellId ?? string.Empty;
                    lac = jalnetiaNetwork.NetRegistrationData.Lac ?? string.Empty;
                    rncId = jalnetiaNetwork.NetRegistrationData.RncId ?? string.Empty;

                    string utranId = jalnetiaNetwork.NetRegistrationData.UtranId ?? string.Empty;
                    // Only a value of exactly two '/'-separated parts is used. The second part
                    // is the switching code, for example "x/1" gives CircuitSwitchingOnly. Any
                    // other shape leaves it None.
                    string[] utranIdParts = utranId.Split(new char[] { '/' });
                    if ((utranIdParts != null) && (utranIdParts.Length == 2) && !string.IsNullOrEmpty(utranIdParts[1]))
                    {
                        switch (utranIdParts[1])
                        {
                            case "0":
                                switchingInRoaming = NetworkSwitchingType.None;
                                break;
                            case "1":
                                switchingInRoaming = NetworkSwitchingType.CircuitSwitchingOnly;
                                break;
                            case "2":
                                switchingInRoaming = NetworkSwitchingType.PacketSwitchingOnly;
                                break;
                            default:
                                switchingInRoaming = NetworkSwitchingType.None;
                                break;
                        }
                    }
                }

                // Passed through and later stored without being compared.
                connection = jalnetiaNetwork.Connection;
            }

            return this.UpdateNetworkInfo(mustExist, jalnetiaNetwork != null, carrierId, name, radioAccessTechnology,
                ratGeneration, roaming, switchingInRoaming, signalStrength, cellId, lac, rncId, connection, ticks);
        }

        /// <summary>
        /// Replaces the whole available list with one entry per carrier per supported generation. A
        /// carrier whose RAT bits match several masks appears once for each generation. The
        /// generation is read without the lock, so it may lag a concurrent network update. A
        /// network whose carrier id is missing or not numeric is left out of the list.
        /// </summary>
        internal void UpdateAvailableNetworks(IEnumerable<IJalnetiaNetworkDescription> networks, long ticks)
        {
            // Built outside the lock and swapped in at the end, so readers see either the whole
            // old list or the whole new one.
            List<MobileNetworkDescription> descriptions = new List<MobileNetworkDescription>();

            int networkGeneration = this.ratGeneration;

            // networks must not be null and neither may its elements, since each is dereferenced
            // without a check.
            foreach (IJalnetiaNetworkDescription network in networks)
            {
                int carrierId;
                if (!int.TryParse(network.CarrierId, out carrierId))
                {
                    continue;
                }
                string name = network.Name;
                JalnetiaRadioAccessTechnology ratValue = network.RadioAccessTechnology;
                L1NetworkStatus netStatus = SdkConvert.ToStatus(network.Status);

                MobileNetworkDescription description;

                // Each mask is tested on its own, so one SDK entry can yield up to three
                // descriptions. For example ratValue 0x9 matches the GPRS mask (0x9 & 0x7 = 0x1)
                // and the 3G mask (0x9 & 0x3F8 = 0x8) but not the LTE mask, giving a GPRS entry
                // and a G3 entry.
                if ((int)(ratValue & NetworkMaskGprs) != 0)
                {
                    L1NetworkStatus status;
                    // Only the entry whose generation equals the stored one keeps Current: with
                    // networkGeneration 3 and a Current carrier, the GPRS entry becomes Available
                    // while the G3 entry stays Current. Any other status passes through unchanged.
                    if ((netStatus == L1NetworkStatus.Current) && (networkGeneration != 2))
                    {
                        // we are using a 3G or LTE connection but we want to know whether GPRS is available!
                        status = L1NetworkStatus.Available;
                    }
                    else
                    {
                        status = netStatus;
                    }

                    description = new MobileNetworkDescription(carrierId, name, ConnectionType.GPRS, status);
                    descriptions.Add(description);
                }

                if ((int)(ratValue & NetworkMaskThreeG) != 0)
                {
                    L1NetworkStatus status;
                    // The same rule keyed on generation 3.
                    if ((netStatus == L1NetworkStatus.Current) && (networkGeneration != 3))
                    {
                        // we are using a GPRS or LTE connection but we want to know whether 3G is available!
                        status = L1NetworkStatus.Available;
                    }
                    else
                    {
                        status = netStatus;
                    }

                    description = new MobileNetworkDescription(carrierId, name, ConnectionType.G3, status);
                    descriptions.Add(description);
                }

                // The same rule keyed on generation 4. While networkGeneration is still 0, as
                // before any network is known, a Current carrier has all of its entries marked
                // Available.
                if ((int)(ratValue & NetworkMaskLte) != 0)
                {
                    L1NetworkStatus status;
                    if ((netStatus == L1NetworkStatus.Current) && (networkGeneration != 4))
                    {
                        // we are using a GPRS or 3G connection but we want to know whether LTE is available!
                        status = L1NetworkStatus.Available;
                    }
                    else
                    {
                        status = netStatus;
                    }

                    description = new MobileNetworkDescription(carrierId, name, ConnectionType.LTE, status);
                    descriptions.Add(description);
                }

                // Bits above the three masks, for example 0x8000, only raise a warning with the
                // value in hex; entries from the known bits of the same value are still added.
                if ((int)(ratValue & UnknownNetworkMask) != 0)
                {
                    this.logger.Log(TraceLevel.Warning, "SdkHandler.UpdateAvailableNetworks: unknown RAT (0x{0})",
                        ratValue.ToString("X"));
                }
            }

            // The list and its ticks are replaced together under the lock, so GetAvailableNetworks
            // never pairs the new list with the old ticks.
            lock (this.informationLock)
            {
                this.availableNetworks.Clear();
                this.availableNetworks.AddRange(descriptions);
                this.availableNetworksChangeTicks = ticks;
            }
        }

        /// <summary>
        /// Same three-way pattern as the device update: NetworkRemoved, NetworkAdded, or
        /// per-group flags for carrier, roaming, signal and location.
        /// </summary>
        private L1MobileDeviceAccessChange UpdateNetworkInfo(bool mustExist, bool exists, int carrierId, string name,
            ConnectionType radioAccessTechnology, int ratGeneration, bool roaming, NetworkSwitchingType switchingInRoaming,
            int signalStrength, string cellId, string lac, string rncId, IJalnetiaConnection connection, long ticks)
        {
            // Compare and update run under informationLock, so concurrent updates cannot
            // interleave and Information waits for an update to finish.
            lock (this.informationLock)
            {
                L1MobileDeviceAccessChange changes = 0;

                if (!exists)
                {
                    if (mustExist)
                    {
                        CallbackParameterChecker.LogJalnetiaSdkError(NoCurrentNetwork);
                    }

                    // Removal also resets ratGeneration to 0, so later available-network lists
                    // mark no entry Current, and both the snapshot and the generation transition
                    // are logged.
                    if (this.information != null)
                    {
                        string before = this.information.ToString();
                        this.information = null;
                        string ratGenerationBefore = this.ratGeneration.ToString();
                        this.ratGeneration = 0;
                        changes |= L1MobileDeviceAccessChange.NetworkRemoved;

                        this.logger.Log(TraceLevel.Info, NetworkHandler.NetworkIsChanged, before, "null");
                        this.logger.Log(TraceLevel.Info, NetworkHandler.RatIsChanged, ratGenerationBefore, "0");
                    }

                    return changes;
                }

                // First sighting stamps all four groups with the same ticks and sets
                // ratGeneration; the returned value is NetworkAdded alone.
                if (this.information == null)
                {
                    this.information = new MobileNetworkInfo();

                    this.information.CarrierId = carrierId;
                    this.information.Name = name;
                    this.information.RadioAccessTechnology = radioAccessTechnology;
                    this.information.CarrierChangeTicks = ticks;

                    this.information.Roaming = roaming;
                    this.information.SwitchingInRoaming = switchingInRoaming;
                    this.information.RoamingChangeTicks = ticks;

                    this.information.SignalStrength = signalStrength;
                    this.information.SignalStrengthChangeTicks = ticks;

                    this.information.CellId = cellId;
                    this.information.Lac = lac;
                    this.information.RncId = rncId;
                    this.information.LocationChangeTicks = ticks;

                    this.information.Connection = connection;

                    string after = this.information.ToString();
                    this.ratGeneration = ratGeneration;
                    string ratGenerationAfter = this.ratGeneration.ToString();
                    changes |= L1MobileDeviceAccessChange.NetworkAdded;

                    this.logger.Log(TraceLevel.Info, NetworkHandler.NetworkIsChanged, "null", after);
                    this.logger.Log(TraceLevel.Info, NetworkHandler.RatIsChanged, "0", ratGenerationAfter);

                    return changes;
                }

                {
                    // Both texts are taken before Copy() and any assignment so the log shows the
                    // old values.
                    string before = this.information.ToString();
                    string ratGenerationBefore = this.ratGeneration.ToString();
                    bool ratGenerationChangeExpected = false;
                    // From here on fields are assigned on the object returned by Copy(), which
                    // becomes the stored snapshot.
                    this.information = this.information.Copy();

                    // Carrier group: id, name and connection type. ratGeneration is updated only
                    // inside this branch, that is only when one of these three also differs.
                    if ((this.information.CarrierId != carrierId) || (this.information.Name != name)
                        || (this.information.RadioAccessTechnology != radioAccessTechnology))
                    {
                        this.information.CarrierId = carrierId;
                        this.information.Name = name;
                        this.information.RadioAccessTechnology = radioAccessTechnology;
                        this.information.CarrierChangeTicks = ticks;

                        changes |= L1MobileDeviceAccessChange.NetworkCarrierChanged;

                        if (this.ratGeneration != ratGeneration)
                        {
                            this.ratGeneration = ratGeneration;
                            ratGenerationChangeExpected = true;
                        }
                    }

                    // Roaming group: the roaming flag together with the switching type decoded
                    // from utranId.
                    if ((this.information.Roaming != roaming) || (this.information.SwitchingInRoaming != switchingInRoaming))
                    {
                        this.information.Roaming = roaming;
                        this.information.SwitchingInRoaming = switchingInRoaming;
                        this.information.RoamingChangeTicks = ticks;

                        changes |= L1MobileDeviceAccessChange.NetworkRoamingChanged;
                    }

                    // Any difference in signal strength, even by one, raises its own flag and
                    // stamps SignalStrengthChangeTicks.
                    if (this.information.SignalStrength != signalStrength)
                    {
                        this.information.SignalStrength = signalStrength;
                        this.information.SignalStrengthChangeTicks = ticks;

                        changes |= L1MobileDeviceAccessChange.NetworkSignalStrengthChanged;
                    }

                    // Location group: CellId, Lac and RncId compared as strings.
                    if ((this.information.CellId != cellId) || (this.information.Lac != lac) || (this.information.RncId != rncId))
                    {
                        this.information.CellId = cellId;
                        this.information.Lac = lac;
                        this.information.RncId = rncId;
                        this.information.LocationChangeTicks = ticks;

                        changes |= L1MobileDeviceAccessChange.NetworkLocationChanged;
                    }

                    // Refreshed on every call but never sets a flag or causes logging by itself.
                    this.information.Connection = connection;

                    if (changes != 0)
                    {
                        string after = this.information.ToString();

                        this.logger.Log(TraceLevel.Info, NetworkHandler.NetworkIsChanged, before, after);

                        // The generation line is written only together with the network line; a
                        // generation change always comes with a carrier change, so changes is
                        // non-zero whenever this is true.
                        if (ratGenerationChangeExpected)
                        {
                            string ratGenerationAfter = this.ratGeneration.ToString();
                            this.logger.Log(TraceLevel.Info, NetworkHandler.RatIsChanged, ratGenerationBefore, ratGenerationAfter);
                        }
                    }

                    return changes;
                }
            }
        }

        /// <summary>
        /// Bit masks tested against each description's RAT value: bits 0 to 2 select a GPRS entry,
        /// bits 3 to 9 a G3 entry and bits 10 to 14 an LTE entry.
        /// </summary>
        private const JalnetiaRadioAccessTechnology NetworkMaskGprs = (JalnetiaRadioAccessTechnology)0x7;

        private const JalnetiaRadioAccessTechnology NetworkMaskThreeG = (JalnetiaRadioAccessTechnology)0x3F8;

        private const JalnetiaRadioAccessTechnology NetworkMaskLte = (JalnetiaRadioAccessTechnology)0x7C00;

        /// <summary>
        /// Covers bits 15 to 31, every bit above the three masks, so the four masks together cover
        /// all 32 bits without overlap.
        /// </summary>
        private const JalnetiaRadioAccessTechnology UnknownNetworkMask = unchecked((JalnetiaRadioAccessTechnology)0xffff8000);

        private const string NetworkIsChanged = "SdkHandler.NetworkInfo is changed: {0} -> {1}";
        private const string RatIsChanged = "SdkHandler.RatGeneration is changed: {0} -> {1}";
        private const string NoCurrentNetwork = "There is no current network, but event has arrived!";

        private static NetworkHandler singleton = null;
        private static readonly object singletonLock = new object();

        private readonly Logger logger;
        private MobileNetworkInfo information;
        /// <summary>
        /// Generation number of the current network as given by SdkConvert.ToType, 0 while no
        /// network is known; UpdateAvailableNetworks also reads it.
        /// </summary>
        private int ratGeneration;
        private readonly List<MobileNetworkDescription> availableNetworks;
        /// <summary>
        /// Ticks passed to the last UpdateAvailableNetworks call; 0 until the first one.
        /// </summary>
        private long availableNetworksChangeTicks;
        private readonly object informationLock;


        /// <summary>
        /// Private so the instance comes only from GetObject; it starts with no network, generation
        /// 0 and an empty list.
        /// </summary>
        private NetworkHandler()
        {
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Operational, "JalnetiaClient");

            this.information = null;
            this.ratGeneration = 0;
            this.availableNetworks = new List<MobileNetworkDescription>();
            this.availableNetworksChangeTicks = 0;
            this.informationLock = new object();
        }
    }
}
