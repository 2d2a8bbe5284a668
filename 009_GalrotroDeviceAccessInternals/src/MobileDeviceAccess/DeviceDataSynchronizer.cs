/*
 * Keeps the profile's WAN device list and current SIM in step with the mobile devices reported by
 * an IMobileDeviceAccess. A rebuild (SetCurrentDeviceAndSim) marks every WAN entry NotDetected. It
 * then adds or updates one entry per reported device, matched by IMEI, and picks a current WAN
 * whose device and SIM it marks current. A rebuild runs on an "UpdateIndices" change of the WAN
 * settings. It also runs when SimUpdated reports no device, no SIM or a SIM other than the
 * profile's current one, and when a device lookup for the current WAN fails. Rebuilds are
 * serialized by one lock, and exceptions inside them are logged, not rethrown.
 */
using System;
using System.Diagnostics;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Interfaces;
using Galrotro.LogEngine;
using Galrotro.SettingsManager;

namespace Galrotro.DeviceAccess.Internals.MobileDeviceAccess
{
    internal class DeviceDataSynchronizer
    {
        /// <summary>
        /// Logger for verbose tracing of each sync step and of error cases.
        /// </summary>
        readonly Logger logger;
        /// <summary>
        /// Source of the device list and holder of the current device; rebuilds read devices from
        /// it and push the chosen current device back to it by IMEI.
        /// </summary>
        IMobileDeviceAccess mobileDeviceAccess;
        #region AddEventType

        internal event EventHandler<GenericEventArgs<EventType>> AddEventType;
        #endregion

        /// <summary>
        /// Serializes SetCurrentDeviceAndSim, so a settings change, a SIM event and a failed lookup
        /// can't interleave the reset and the rebuild of the shared Wans list.
        /// </summary>
        object LockMe = new object();

        #region Ctor

        /// <summary>
        /// Subscribes to both trigger events at once, so a rebuild can start as soon as either
        /// source fires; MisaliaSettings.Profile and its Wans must already exist here, because they
        /// are dereferenced without a check.
        /// </summary>
        internal DeviceDataSynchronizer(IMobileDeviceAccess mobileDeviceAccess)
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.VF_Base, "MBN Dds");
            
            this.mobileDeviceAccess = mobileDeviceAccess;

            this.mobileDeviceAccess.SimUpdated += mobileDeviceAccess_SimUpdated;
            MisaliaSettings.Profile.Wans.PropertyChanged += Wans_PropertyChanged;
        }

        #endregion
        /// <summary>
        /// Only the "UpdateIndices" property triggers a rebuild; changes to other WAN properties
        /// are ignored.
        /// </summary>
        void Wans_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("UpdateIndices"))
            {
                SetCurrentDeviceAndSim();
            }
        }


        /// <summary>
        /// Takes a fast path when the current device's SIM has the same IccId as the profile's
        /// current SIM: the stored SIM record is refreshed in place. In every other case (no
        /// device, no SIM, no current SIM or a different card) a full rebuild runs instead.
        /// </summary>
        void mobileDeviceAccess_SimUpdated(object sender, EventArgs e)
        {
            logger.Log(TraceLevel.Verbose, "SimUpdated Enter");

            IMobileDevice mobileDevice = mobileDeviceAccess.CurrentDevice;
            if (mobileDevice != null && mobileDevice.Sim != null)
            {
                ISim sim = mobileDevice.Sim;
                logger.Log(TraceLevel.Verbose, "device.Sim: {0}", sim.ToString());

                SimCard currentSIM = MisaliaSettings.Profile.Sims.Current;
                if (currentSIM != null && currentSIM.IccId.Equals(sim.IccId))
                {
                    logger.Log(TraceLevel.Verbose, "currentSIM: {0}", currentSIM.ToString());

                    // The remaining PIN and PUK attempt counts are kept once on the profile's
                    // PpStat, not on each SimCard.
                    MisaliaSettings.Profile.Sims.PpStat.RemainingPin1 = sim.PinAttemptsRemaining;
                    MisaliaSettings.Profile.Sims.PpStat.RemainingPuk1 = sim.PukAttemptsRemaining;
                    currentSIM.HomeOpId = sim.HomeOpId;
                    currentSIM.IMSI = sim.Imsi;
                    // An empty MSISDN from the SIM does not clear an own number already stored.
                    if (!String.IsNullOrEmpty(sim.Msisdn))
                        currentSIM.OwnNumber = sim.Msisdn;
                    if (sim.RequiresPin)
                        currentSIM.SimSecurity = SimSecurity.SimPinOn;
                    else
                        currentSIM.SimSecurity = SimSecurity.SimReady;
                }
                else
                {
                    if (currentSIM == null)
                    {
                        logger.Log(TraceLevel.Verbose, "currentSIM: null");
                    }
                    else
                        logger.Log(TraceLevel.Verbose, "currentSIM: {0}", currentSIM.ToString());

                    // A different card, or no current SIM yet, can mean the device list or SIM
                    // assignment changed, so everything is recomputed rather than patched.
                    SetCurrentDeviceAndSim();
                }
            }
            else
                SetCurrentDeviceAndSim();
        }

        #region profile validity

        /// <summary>
        /// Guards every settings access below; a null profile is logged as an error and stops the
        /// caller.
        /// </summary>
        bool IsProfileValid()
        {
            if (MisaliaSettings.Profile == null)
            {
                logger.Log(TraceLevel.Error, "IsProfileValid(): MisaliaSettings.Profile == null");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks the profile first, then its Wans list, so callers can use
        /// MisaliaSettings.Profile.Wans without further null checks.
        /// </summary>
        bool IsWansListValid()
        {
            if (!IsProfileValid())
                return false;

            if (MisaliaSettings.Profile.Wans == null)
            {
                logger.Log(TraceLevel.Error, "IsWansListValid(): MisaliaSettings.Profile.Wans == null");
                return false;
            }

            return true;
        }

        #endregion

        #region Get device

        /// <summary>
        /// Resolves the device of the current WAN entry by its IMEI. A missing current entry or a
        /// failed lookup each triggers one rebuild before the lookup is retried, so this can return
        /// null when no matching device exists even after the rebuild.
        /// </summary>
        internal IMobileDevice GetCurrentalvoZoDevice()
        {
            if (!IsWansListValid())
                return null;

            WanDevice currentWan = MisaliaSettings.Profile.Wans.Current;
            if (currentWan == null)
            {
                // The rebuild may choose a current WAN, so Current is read again rather than
                // reused.
                SetCurrentDeviceAndSim();
                currentWan = MisaliaSettings.Profile.Wans.Current;
                if (currentWan == null)
                    return null;
            }

            IMobileDevice mobileDevice = mobileDeviceAccess.GetDeviceFromImei(currentWan.IMEI);
            if (mobileDevice != null)
                return mobileDevice;

            // The stored IMEI may point to a device not yet known to the access; after the rebuild
            // the same IMEI is looked up once more.
            SetCurrentDeviceAndSim();
            return mobileDeviceAccess.GetDeviceFromImei(currentWan.IMEI);
        }

        #endregion

        #region check 4 update
        /// <summary>
        /// Tells the caller whether a device update fits the connection state. With no current WAN,
        /// update is suggested only in ReadyToConnect, ConnectionProblem or SearchingProvider. With
        /// one, it is suggested only in NotConnected or Connected. An invalid profile gives false.
        /// </summary>
        internal bool Check2Update(ConnectionData data)
        {
            if (!IsWansListValid())
                return false;

            bool check2Update = false;

            if (MisaliaSettings.Profile.Wans.Current == null)
                check2Update = ShouldHaveDevice(data);
            else
                check2Update = data.ConnectionState == State.NotConnected || data.ConnectionState == State.Connected;

            return check2Update;
        }

        private bool ShouldHaveDevice(ConnectionData data)
        {
            return data.ConnectionState == State.ReadyToConnect ||        //1st start
                                    data.ConnectionState == State.ConnectionProblem ||  //1st start, no device!
                                    data.ConnectionState == State.SearchingProvider;    //connect. Device might be attached a few moments ago
        }

        #endregion

        #region SetCurrentDeviceAndSim

        /// <summary>
        /// Rebuild order matters: reset all entries, stop if no device is reported, merge each
        /// device into the list, then choose and apply a current WAN. An early return leaves every
        /// entry NotDetected and not current.
        /// </summary>
        internal void SetCurrentDeviceAndSim()
        {
            try
            {
                lock (LockMe)
                {
                    logger.Log(TraceLevel.Verbose, "SetCurrentDeviceAndSim enter");

                    if (!IsWansListValid())
                        return;

                    // Entries are never removed; a device that is no longer reported simply stays
                    // NotDetected.
                    ResetMISALIA_Wans();

                    // With no devices the access's current device and the profile's current SIM
                    // are left as they were.
                    if (!HasAnyDevice())
                        return;

                    // A device with an empty IMEI aborts midway: devices earlier in the list are
                    // already merged, later ones are not, and no current WAN is chosen.
                    if (!SetUpWansListFromDevices())
                        return;

                    WanDevice newCurrentWan = DetermineCurrentWan();
                    if (newCurrentWan != null)
                        SetCurrentWan(newCurrentWan);
                    else
                        SetNoCurrentWan();
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, "SetCurrentDeviceAndSim(): " + ex.ToString());
            }
        }

        /// <summary>
        /// Marks the entry, makes its device current in the access by IMEI, then takes the SIM from
        /// whatever device the access then reports as current. If the access reports none, only the
        /// profile's current SIM flag is cleared.
        /// </summary>
        void SetCurrentWan(WanDevice newCurrentWan)
        {
            newCurrentWan.IsCurrent = true;
            mobileDeviceAccess.SetCurrentFromImei(newCurrentWan.IMEI);
            logger.Log(TraceLevel.Verbose, "current Wan: {0}", newCurrentWan.Name);

            IMobileDevice currentDevice = mobileDeviceAccess.CurrentDevice;
            if (currentDevice == null)
            {
                SetNoCurrentSim();
                logger.Log(TraceLevel.Verbose, "no current device: {0}");
            }
            else
            {
                SetCurrentSim(currentDevice.Sim);
                logger.Log(TraceLevel.Verbose, "current device: {0}", currentDevice);
            }
        }

        /// <summary>
        /// Clears the access's current device by passing an empty IMEI and unmarks the profile's
        /// current SIM.
        /// </summary>
        void SetNoCurrentWan()
        {
            mobileDeviceAccess.SetCurrentFromImei(string.Empty);
            SetNoCurrentSim();
            logger.Log(TraceLevel.Info, "no current wan and device");
        }

        /// <summary>
        /// Only the SIM the profile reports as current is touched; other SIM records keep their
        /// flags.
        /// </summary>
        void SetNoCurrentSim()
        {
            SimCard currentSim = MisaliaSettings.Profile.Sims.Current;
            if (currentSim != null)
                currentSim.IsCurrent = false;
        }

        #region DetermineCurrentWan

        /// <summary>
        /// Picks the current WAN. An entry already reported as current is kept, for example one
        /// just marked by AddNewMobileDeviceToWans. Otherwise it scans in list order over Disabled,
        /// Attached and Operational entries whose device is present. An Operational entry with a
        /// SIM wins at once, Operational beats the rest and Attached beats Disabled. Example: [A
        /// Disabled, B Attached, C Operational without SIM, D Operational with SIM] gives A, then
        /// B, then C, then D, and stops.
        /// </summary>
        WanDevice DetermineCurrentWan()
        {
            logger.Log(TraceLevel.Verbose, "DetermineCurrentWan enter");

            if (MisaliaSettings.Profile.Wans.Count < 1)
                return null;

            WanDevice newCurrentWan = MisaliaSettings.Profile.Wans.Current;
            if (newCurrentWan != null)
                return newCurrentWan;

            foreach (WanDevice wan in MisaliaSettings.Profile.Wans)
            {
                if (wan.ActivityStatus != ActivityMode.Disabled &&
                   wan.ActivityStatus != ActivityMode.Attached &&
                   wan.ActivityStatus != ActivityMode.Operational)
                    continue;

                IMobileDevice mobileDevice = mobileDeviceAccess.GetDeviceFromImei(wan.IMEI);
                if (mobileDevice == null)
                    continue;

                // The first eligible entry is the fallback; later entries replace it only by the
                // priority rules below.
                if (newCurrentWan == null)
                    newCurrentWan = wan;

                if (wan.ActivityStatus == ActivityMode.Operational)
                {
                    if (mobileDevice.Sim != null)
                    {
                        newCurrentWan = wan;
                        break;
                    }
                    else
                    {
                        // Example: [C Operational without SIM, B Attached] keeps C, because B
                        // replaces only a Disabled choice.
                        if (newCurrentWan.ActivityStatus != ActivityMode.Operational)
                            newCurrentWan = wan;
                    }
                }
                else if (wan.ActivityStatus == ActivityMode.Attached && newCurrentWan.ActivityStatus == ActivityMode.Disabled)
                {
                    newCurrentWan = wan;
                }
            }

            // Marks the choice here too, so the flag is set even for a caller that doesn't go
            // through SetCurrentWan.
            if (newCurrentWan != null)
                newCurrentWan.IsCurrent = true;
            return newCurrentWan;
        }
        #endregion

        #region reset wan status and devices

        /// <summary>
        /// Starts each rebuild from a clean state, so only devices reported in this pass get a live
        /// status or the current flag.
        /// </summary>
        void ResetMISALIA_Wans()
        {
            logger.Log(TraceLevel.Verbose, "ResetMISALIA_Wans()");
            foreach (WanDevice wan in MisaliaSettings.Profile.Wans)
            {
                wan.ActivityStatus = ActivityMode.NotDetected;
                wan.IsCurrent = false;
            }
        }
        #endregion

        #region on having at least one device

        /// <summary>
        /// Logs the access's device count on each call; zero or fewer stops the rebuild.
        /// </summary>
        bool HasAnyDevice()
        {
            logger.Log(TraceLevel.Verbose, "MBB Devices Count = {0}", mobileDeviceAccess.Devices.Count);
            if (mobileDeviceAccess.Devices.Count < 1)
            {
                return false;
            }
            
            return true;
        }
        #endregion

        #region setup Wans list: devices cycle

        /// <summary>
        /// Merges every device from GetDevicesList into the Wans list and returns false at the
        /// first device without an IMEI.
        /// </summary>
        bool SetUpWansListFromDevices()
        {
            logger.Log(TraceLevel.Verbose, "SetUpWansListFromDevices()");
            
            foreach (IMobileDevice mobileDevice in mobileDeviceAccess.GetDevicesList())
            {
                if (string.IsNullOrEmpty(mobileDevice.Imei))
                {
                    logger.Log(TraceLevel.Error, "SetUpWansListFromDevices: mobileDevice IMEi = null");
                    return false;
                }

                logger.Log(TraceLevel.Verbose, "MbbDevice: {0}", mobileDevice.ToString());
                AddToOrUpdateWansList(mobileDevice);
            }

            return true;
        }

        #region add/update Wans list
        /// <summary>
        /// Existing entries are refreshed and unknown devices are inserted; matching is done by
        /// IMEI.
        /// </summary>
        void AddToOrUpdateWansList(IMobileDevice mobileDevice)
        {
            WanDevice wanDevice = GetWan4MobileDevice(mobileDevice);
            if (wanDevice != null)
                UpdateWan(wanDevice, mobileDevice);
            else
                AddNewMobileDeviceToWans(mobileDevice);
        }


        #region searching for wan or updating it

        /// <summary>
        /// Matches only by IMEI; the device Id is parsed as a Guid just for the log line. An Id
        /// that is not a Guid is logged and Guid.Empty is shown instead.
        /// </summary>
        WanDevice GetWan4MobileDevice(IMobileDevice mobileDevice)
        {
            Guid mdGUId = Guid.Empty;
            try
            {
                mdGUId = new Guid(mobileDevice.Id);
            }
            catch (FormatException)
            {
                logger.Log(TraceLevel.Verbose, "GetWan4MobileDevice: mobileDevice Id is no Guid: {0}", mobileDevice.Id);
            }
            logger.Log(TraceLevel.Verbose, "GetWan4MobileDevice: search for device IMEi = {0}, GUId = {1}", mobileDevice.Imei, mdGUId);

            foreach (WanDevice wd in MisaliaSettings.Profile.Wans)
            {
                if (wd.IMEI.Equals(mobileDevice.Imei))
                {
                    logger.Log(TraceLevel.Verbose, "mobileDevice found in Wans: Imei = {0}; Guid = {1}", wd.IMEI, wd.Id);
                    return wd;
                }
            }

            logger.Log(TraceLevel.Verbose, "mobileDevice not found in Wans");
            return null;
        }

        /// <summary>
        /// Refreshes only status and radio access technologies; name, firmware, model and Id keep
        /// the values set when the entry was created.
        /// </summary>
        void UpdateWan(WanDevice wanDevice, IMobileDevice mobileDevice)
        {
            logger.Log(TraceLevel.Verbose, "UpdateWan");
            wanDevice.ActivityStatus = mobileDevice.ActivityStatus;
            wanDevice.SuppConnPrefs = mobileDevice.SupportedRadioAccessTechnology;
            wanDevice.PreferredConnection = mobileDevice.SelectedRadioAccessTechnology;
        }
        #endregion

        /// <summary>
        /// Inserts at index 0, so new devices come before known ones and are scanned first by
        /// DetermineCurrentWan. Example: new devices X then Y give [Y, X, older entries].
        /// </summary>
        void AddNewMobileDeviceToWans(IMobileDevice mobileDevice)
        {
            WanDevice newWan = CreateWan(mobileDevice);
            MisaliaSettings.Profile.Wans.Insert(0, newWan);

            ISim sim = mobileDevice.Sim;
            // A new Operational device with a SIM becomes current immediately, both in the access
            // and through its SIM; DetermineCurrentWan then keeps it.
            if (sim != null && newWan.ActivityStatus == ActivityMode.Operational)
            {
                newWan.IsCurrent = true;
                mobileDeviceAccess.CurrentDevice = mobileDevice;
                SetCurrentSim(sim);
            }

            logger.Log(TraceLevel.Verbose, "Insert: {0}", newWan.ToString());
        }

        #endregion

        #region SetCurrentSim
        /// <summary>
        /// Makes the given SIM the profile's current one. It returns false when the SIM is null or
        /// reports no home operator. A known record is matched on IMSI, ICCID and home operator and
        /// updated; otherwise a new record is added with its current flag set, and an add failure
        /// is only logged.
        /// </summary>
        bool SetCurrentSim(ISim sim)
        {
            bool setCurrentComplete = false;
            if (sim == null)
            {
                logger.Log(TraceLevel.Verbose, "SetCurrentSim(): No current Sim");
                return setCurrentComplete;
            }

            // The attempt counters are copied even when the home operator is missing and the SIM
            // records are left untouched.
            MisaliaSettings.Profile.Sims.PpStat.RemainingPin1 = sim.PinAttemptsRemaining;
            MisaliaSettings.Profile.Sims.PpStat.RemainingPuk1 = sim.PukAttemptsRemaining;

            if (String.IsNullOrEmpty(sim.HomeOpId))
            {
                return setCurrentComplete;
            }

            logger.Log(TraceLevel.Verbose, "SetCurrentSim(): Current Sim: {0}", sim.ToString());

            // if current sim is in Sims then set iscurrent=true; else Sims.Add()
            foreach (SimCard knownSim in MisaliaSettings.Profile.Sims)
            {
                logger.Log(TraceLevel.Verbose, "SetCurrentSim(): knownSim: {0}", knownSim.ToString());
                if (knownSim.Equals(sim.Imsi, sim.IccId, sim.HomeOpId))
                {
                    knownSim.IsCurrent = true;
                    setCurrentComplete = true;

                    knownSim.SimSecurity = sim.RequiresPin ? SimSecurity.SimPinOn : SimSecurity.SimReady;
                    if (!String.IsNullOrEmpty(sim.Msisdn))
                        knownSim.OwnNumber = sim.Msisdn;

                    knownSim.HomeOpId = sim.HomeOpId;
                    knownSim.IMSI = sim.Imsi;

                    logger.Log(TraceLevel.Verbose, "SetCurrentSim(): found in SIMS");
                    break;
                }
            }

            if (!setCurrentComplete)
            {
                //we do not have such a sim yet
                setCurrentComplete = true;

                try
                {
                    MisaliaSettings.Profile.Sims.Add(sim.Imsi, sim.IccId, sim.HomeOpId, true);
                }
                catch (Exception ex)
                {
                    logger.Log(TraceLevel.Error, "SetCurrentSim(): Sims.Add " + ex.ToString());
                }
            }

            // Applies PIN state to whatever record Sims reports as current after the match or add,
            // which covers a freshly added record that has no security value yet.
            if (MisaliaSettings.Profile.Sims.Current != null)
            {
                MisaliaSettings.Profile.Sims.Current.SimSecurity = sim.RequiresPin ? SimSecurity.SimPinOn : SimSecurity.SimReady;
            }
            else
                logger.Log(TraceLevel.Error, "SetCurrentSim(): Current SIM not set");
            

            return setCurrentComplete;
        }
        #endregion

        /// <summary>
        /// Builds an entry from the device's reported fields with fixed defaults: NDIS 6.2,
        /// Automatic connectivity and MobileBroadband. A model whose identification entry in the
        /// settings is IPOnly becomes FemtoCell instead.
        /// </summary>
        WanDevice CreateWan(IMobileDevice mobileDevice)
        {
            WanDevice newWan = new WanDevice();
            newWan.Name = mobileDevice.Name;
            newWan.FirmwareVersion = mobileDevice.FirmwareVersion;
            newWan.ActivityStatus = mobileDevice.ActivityStatus;
            newWan.IMEI = mobileDevice.Imei;
            newWan.Manufacturer = mobileDevice.Manufacturer;
            newWan.Model = mobileDevice.Model;
            newWan.IsNdis62 = true;
            newWan.Connectivity = ConnectivityType.Automatic;
            newWan.SuppConnPrefs = mobileDevice.SupportedRadioAccessTechnology;
            newWan.PreferredConnection = mobileDevice.SelectedRadioAccessTechnology;
            newWan.Type = DeviceType.MobileBroadband;

            Settings settings = Settings.GetSettings;
            DeviceIdentification di = settings.GetIdentificationEntryByModel(mobileDevice.Model);
            bool isIpDevice = ((di != null) &&         (di.ConnectivityType == ConnectivityType.IPOnly));
            if (isIpDevice)
                newWan.Type = DeviceType.FemtoCell;

            try
            {
                // A device Id that is not a Guid is logged, and the entry gets Guid.Empty instead
                // of failing the rebuild.
                newWan.Id = new Guid(mobileDevice.Id);
            }
            catch (FormatException ex)
            {
                logger.Log(TraceLevel.Verbose, "mobileDevice Id is no Guid! {0}", ex.ToString());
                newWan.Id = Guid.Empty;
            }
            return newWan;
        }
        #endregion
        #endregion
    }
}
