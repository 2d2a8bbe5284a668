/*
 * Keeps the GUI's list of mobile devices in step with the mobile core and raises events that tell
 * presenters to redraw WAN entries. DeviceManager is one shared instance. UpdateDeviceDependencies
 * asks DeviceListSynchronizer to compare the current list with the core, swaps in a fresh
 * DeviceList only when something changed, and then raises UpdateWanDevices. A PreferredConnection
 * change in the profile's Wans refreshes the current DeviceEntry from the core and raises
 * SignalCurrentDeviceChanges. ViewAvailableMobile records the carrier and RAT preference before a
 * manual network query, so that cancelling the progress bar can reselect them. DeviceEntry wraps a
 * core device and keeps a GUI-side preferred connection apart from the last value known to the
 * core, and UpdateCore sends only a difference.
 */
using Galrotro.Api;
using Galrotro.Base.Contracts;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.Presenter;
using Galrotro.Core.Contracts;
using Galrotro.Core.CoreInstanceProvider;
using Galrotro.Core.Remoting;
using Galrotro.DataAccessor;
using Galrotro.Gui.Factory;
using Galrotro.LogEngine;

namespace QUALALIA.ApplicationHost.Impl
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    using Galrotro.CommonDialogs;
    using Galrotro.Contracts.Adapter;
    using Galrotro.Data;
    using Galrotro.DeviceAccess.Contracts;
    using Galrotro.Resources;

    /// <summary>
    /// Singleton behind IDeviceManager that holds the GUI device list and four events, whose add
    /// and remove accessors are written as lock-free compare-and-swap loops.
    /// </summary>
    internal class DeviceManager : IDeviceManager
    {
        /// <summary>
        /// Created lazily under singletonLock by GetObject and never reset, so every caller shares
        /// this one object.
        /// </summary>
        private static DeviceManager instance;
        private static readonly object singletonLock = new object();
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Gui);

        /// <summary>
        /// Replaced as a whole by UpdateMobileDevices, but BlRemoveDevice also removes entries from
        /// it in place through Devices.
        /// </summary>
        private DeviceList mobileDevices;
        private readonly ServiceManager serviceManager;
        private readonly IL2MobileCore mobileCore;
        private IL1DialUpHandler rasApi;

        /// <summary>
        /// Captured by ViewAvailableMobile before a manual query and read back on cancel to
        /// reselect the carrier that was chosen before.
        /// </summary>
        private int carrierIdBeforeQueryNetworks;

        /// <summary>
        /// Backing delegate for SetRoamI13yData; it is null while nobody subscribes, which is why
        /// every Fire method checks for null.
        /// </summary>
        private MisaliaAction<State, ImsiType> setRoamI13yData;

        private MisaliaAction checkLocking;

        private MisaliaAction updateWanDevices;

        private MisaliaAction signalCurrentDeviceChanges;

        /// <summary>
        /// Only the arguments of the first call are used; later calls return the existing instance
        /// and ignore theirs. The lock makes two threads racing on the first call build just one
        /// instance.
        /// </summary>
        internal static DeviceManager GetObject
            (ServiceManager serviceManager, IL1DialUpHandler dialUpHandler, IL2MobileCore mobileCore)
        {
            lock (singletonLock)
            {
                if (instance == null)
                {
                    instance = new DeviceManager(serviceManager, dialUpHandler, mobileCore);
                }

                return instance;
            }
        }

        private DeviceManager(ServiceManager serviceManager, IL1DialUpHandler dialUpHandler, IL2MobileCore mobileCore)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    if (serviceManager == null)
                    {
                        throw new ArgumentNullException("serviceManager");
                    }

                    if (dialUpHandler == null)
                    {
                        throw new ArgumentNullException("dialUpHandler");
                    }

                    if (mobileCore == null)
                    {
                        throw new ArgumentNullException("mobileCore");
                    }

                    this.rasApi = dialUpHandler;

                    this.mobileCore = mobileCore;

                    this.serviceManager = serviceManager;

                    // Any service state change makes subscribers rebuild their WAN entries, even
                    // when the device list itself has not changed.
                    this.serviceManager.ServiceStateChanged += service => this.FireUpdateWanDevices();
                    // Only the QueryingNetworks type is acted on by the handler; other cancelled
                    // progress bars reach it and are ignored.
                    this.serviceManager.Progressbar.ProgressBarWindowCanceled +=
                        new Action<ProgressbarType>(this.Progressbar_ProgressBarWindowCanceled);

                    // Starts empty, so CurrentDevice is null and the preference defaults to Any
                    // until UpdateDeviceDependencies has run once.
                    this.mobileDevices = new DeviceList(new List<DeviceEntry>());

                    // Lets a preferred-connection edit made in the settings reach the current
                    // device entry.
                    MisaliaSettings.Profile.Wans.PropertyChanged += this.Wans_PropertyChanged;
                }
                catch (Exception err)
                {
                    tracer.WriteErrorLine(err);
                }
            }
        }

        /// <summary>
        /// Entry point for refreshing the device list; exceptions are logged and not passed to the
        /// caller.
        /// </summary>
        internal void UpdateDeviceDependencies()
        {
            try
            {
                this.UpdateMobileDevices();
            }
            catch (Exception exc)
            {
                logger.Log(System.Diagnostics.TraceLevel.Error, exc, "UpdateDeviceDependencies");
            }
        }

        /********************************************
		 * Mobile device related logic 
		 ********************************************/

        private void UpdateMobileDevices()
        {
            List<DeviceEntry> newDevices = new List<DeviceEntry>();
            // Synchronize is given the current list and the core, fills newDevices and returns
            // whether anything differs.
            bool hasUpdates = DeviceListSynchronizer.Synchronize(
                this.mobileDevices, this.mobileCore, newDevices);

            logger.Log(System.Diagnostics.TraceLevel.Verbose, "*GUI DM synchronizer.HasUpdates = {0}", hasUpdates.ToString());

            // With no updates, the old list object stays in place and no event is raised.
            if (!hasUpdates)
            {
                return;
            }

            // Swapping the reference instead of editing the old list means anyone still holding
            // the old DeviceList keeps a stable copy.
            this.mobileDevices = new DeviceList(newDevices);
            this.FireUpdateWanDevices();
        }

        /// <summary>
        /// Called when a device on Guis mobileDevice list gets changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Wans_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                // Only the PreferredConnection property matters here; a null or empty property
                // name is ignored as well.
                if (e == null || string.IsNullOrEmpty(e.PropertyName)
                    || e.PropertyName != "PreferredConnection")
                {
                    return;
                }

                WanDevice device = sender as WanDevice;
                if (device == null)
                {
                    return;
                }

                DeviceEntry entry = this.CurrentDevice;

                logger.Log(System.Diagnostics.TraceLevel.Verbose, "Wans_PropertyChanged - new: PreferredConnection {0}", device.PreferredConnection);

                // Matched by Id against the current entry only; a change on a device that is not
                // current does nothing here.
                if (entry != null && entry.Id == device.Id)
                {
                    logger.Log(System.Diagnostics.TraceLevel.Verbose, "Wans_PropertyChanged - current: PreferredConnection {0}", entry.PreferredConnection);

                    // Takes a fresh view of the device from the core. Update copies it in and
                    // returns true only if a field differed, so the event fires only on a real
                    // change.
                    IGuiMobileDevice newDevice = this.mobileCore.GetDevice(device);

                    bool hasChanged = entry.Update(newDevice);

                    if (hasChanged)
                    {
                        this.FireSignalCurrentDeviceChanges();
                    }
                }
            }
            catch (Exception exc)
            {
                logger.Log(System.Diagnostics.TraceLevel.Error, exc);
            }
        }

        /// <summary>
        /// Called when progressbar with given type cancel button was pressed from user
        /// ...currently only used for skipping network query...
        /// </summary>
        /// <param name="type">Progressbar type that was canceled</param>
        private void Progressbar_ProgressBarWindowCanceled(ProgressbarType type)
        {
            if (type != ProgressbarType.QueryingNetworks)
            {
                return;
            }

            // ShowAvailableNetworks is true only between ViewAvailableMobile and a cancel, so a
            // late or repeated cancel does nothing.
            if (!this.ShowAvailableNetworks)
            {
                return;
            }

            // Steps run in order: stop the core query, remove the progress bar, clear the flag,
            // then reselect the carrier and RAT preference that were in use before the query.
            this.mobileCore.StopQueryingAvailableNetworks();

            this.serviceManager.Progressbar.RemoveProgressbar(ServiceType.Mobile);

            this.ShowAvailableNetworks = false;

            int preSelectedCarrier = carrierIdBeforeQueryNetworks;
            var preSelectedWAN = this.RatPreferenceBeforeQueryNetworks;

            this.serviceManager.Userdialogs.MobileNetworksSelection.ReselectWan(preSelectedCarrier, preSelectedWAN);
        }

        /********************************************
		 * Methods called by the presenter
		 ********************************************/
        internal void FireCheckLocking()
        {
            if (this.checkLocking != null)
            {
                this.checkLocking();
            }
        }

        /// <summary>
        /// Forwards the state and IMSI type to SetRoamI13yData subscribers; with none, only the log
        /// line runs.
        /// </summary>
        internal void SetRoamI13yMenuEntry(State state, ImsiType imsiType)
        {
            logger.Log(System.Diagnostics.TraceLevel.Verbose, "SetRoamI13yMenuEntry:" + imsiType);

            if (this.setRoamI13yData != null)
            {
                this.setRoamI13yData(state, imsiType);
            }
        }

        private void FireUpdateWanDevices()
        {
            if (this.updateWanDevices != null)
            {
                this.updateWanDevices();
            }
        }

        /// <summary>
        /// Starts a manual network search; a second call while QueryAvailableNetworkInProgress is
        /// set returns at once.
        /// </summary>
        internal void ViewAvailableMobile()
        {
            Tracer tracer = new Tracer();
            try
            {
                if (this.serviceManager.QueryAvailableNetworkInProgress)
                {
                    return;
                }

                // Store the pre-selected manual carriers ID to be used to highlight
                // the correct carrier if a manual search is cancelled.
                MobileConService mobileConService = (MobileConService)this.serviceManager[ServiceType.Mobile];
                // The cast throws if the Mobile service is not a MobileConService; that exception
                // is caught below and only traced.
                this.carrierIdBeforeQueryNetworks = mobileConService.CarrierId;

                // Any when no device is current, so a cancel then reselects Any.
                this.RatPreferenceBeforeQueryNetworks = this.RatPreferenceOfCurrentDevice;

                // We need to remove the wan entries temporarily.
                this.FireSignalCurrentDeviceChanges();

                // The progress bar and the flags are set before the query starts, so a cancel that
                // arrives early still passes the ShowAvailableNetworks check in the cancel
                // handler.
                this.serviceManager.Progressbar.ShowProgressbar(ServiceType.Mobile);
                this.serviceManager.Userdialogs.MobileNetworksSelection.ViewAvailableMobilesIsCanceled = false;
                this.serviceManager.QueryAvailableNetworkInProgress = true;
                this.ShowAvailableNetworks = true;
                logger.Log(System.Diagnostics.TraceLevel.Info, "QueryAvailableNetworks: ManualSearch");
                this.mobileCore.QueryAvailableNetworks();
            }
            catch (Exception err)
            {
                tracer.WriteErrorLine(err);
            }
            finally
            {
                // Disposed in finally because the tracer is not in a using block here.
                tracer.Dispose();
            }
        }

        private void FireSignalCurrentDeviceChanges()
        {
            if (this.signalCurrentDeviceChanges != null)
            {
                this.signalCurrentDeviceChanges();
            }
        }

        internal PreferredWanConnection RatPreferenceBeforeQueryNetworks
        {
            get;
            set;
        }

        /// <summary>
        /// First entry whose IsCurrent is true; null for an empty list or when no entry is current.
        /// </summary>
        private DeviceEntry CurrentDevice
        {
            get
            {
                DeviceEntry current = null;
                foreach (DeviceEntry entry in this.mobileDevices)
                {
                    if (entry.IsCurrent)
                    {
                        current = entry;
                        break;
                    }
                }

                return current;
            }
        }

        private PreferredWanConnection RatPreferenceOfCurrentDevice
        {
            get
            {
                PreferredWanConnection connection = PreferredWanConnection.Any;
                DeviceEntry device = this.CurrentDevice;
                if (device != null)
                {
                    connection = device.PreferredConnection;
                }

                return connection;
            }
        }

        #region IDeviceManager

        /// <summary>
        /// Null rather than empty when the DialUp feature is off, so callers must check for null.
        /// </summary>
        public System.Collections.Generic.IEnumerable<string> RasDevices
        {
            get
            {
                if (OpcoSettings.Profile.Features.DialUp)
                {
                    return this.rasApi.RasDeviceNames;
                }

                return null;
            }
        }

        /// <summary>
        /// Public setter with an internal getter: outside code can set the flag but only this
        /// assembly can read it.
        /// </summary>
        public bool IsWorkingOnDevice { internal get; set; }

        public void RoamI13y(bool roam)
        {
            this.serviceManager.RoamI13y(roam);
        }

        /// <summary>
        /// Refuses while a Mobile or DialUp service is in state Connected; for example, a Mobile
        /// service in Connected shows CannotEditConnectedDevice and makes no core call. Any other
        /// service type or state lets the request through, and failures are reported to the user.
        /// </summary>
        public void EnableDisableMobileDevice(IGuiMobileDevice device, bool enable)
        {
            try
            {
                string action = enable ? "enable" : "disable";

                logger.Log(System.Diagnostics.TraceLevel.Verbose, "The user would like to {0} the device {1}.", action, device.Name);

                IService connectedService = this.serviceManager.GetConnectedService();

                if (connectedService != null)
                {
                    if (connectedService.ServiceType == ServiceType.Mobile || connectedService.ServiceType == ServiceType.DialUp)
                    {
                        if (connectedService.State == State.Connected)
                        {
                            logger.Log(System.Diagnostics.TraceLevel.Verbose, "The core has decided not to allow enabling/disabling the device (it is currently connected).");
                            DisplayMessages.DisplayErrorMessage(Strings.CannotEditConnectedDevice, false);

                            return;
                        }
                    }
                }

                // The core request goes out before the progress bar is shown; the bar type follows
                // the enable flag.
                this.mobileCore.SoftwareEnableOrDisableDevice(device.Id, enable);

                logger.Log(System.Diagnostics.TraceLevel.Verbose, "The core is enabling/disabling the device.");

                ProgressbarType type = enable ? ProgressbarType.EnableMobileDevice : ProgressbarType.DisableMobileDevice;
                this.serviceManager.Progressbar.ShowProgressbar(type);
            }
            catch (Exception exc)
            {
                DisplayMessages.ReportError(exc);
            }
        }

        /// <summary>
        /// Only DeviceEntry instances can be removed; other IGuiDevice objects are logged and
        /// skipped.
        /// </summary>
        public void BlRemoveDevice(IGuiDevice device)
        {
            DeviceEntry entry = device as DeviceEntry;
            if (entry == null)
            {
                logger.Log(System.Diagnostics.TraceLevel.Info, "BlRemoveDevice: device is no DeviceEntry {0}", device);
                return;
            }

            using (Tracer tracer = new Tracer())
            {
                try
                {
                    // RemoveFromCore catches its own errors, so the entry is still removed locally
                    // and the event still fires when the core call fails.
                    entry.RemoveFromCore();
                    this.mobileDevices.Devices.Remove(entry);
                    this.FireUpdateWanDevices();
                }
                catch (Exception err)
                {
                    tracer.WriteErrorLine(err);
                }
            }
        }

        public void EditRasDevice()
        {
            this.rasApi.AddOrEditRasDevices();
        }

        /// <summary>
        /// Gets an IList of DeviceEntries used to construct the menue in MobileBroadband
        /// </summary>
        /// <param name="mobileDevices">IList to add the data to</param>
        public void GetalvoZoDevices(IList<IDeviceEntry> mobileDevices)
        {
            using (Tracer tracer = new Tracer())
            {
                // Checked outside the try block, so this exception reaches the caller instead of
                // being traced.
                if (mobileDevices == null)
                {
                    throw new ArgumentNullException("mobileDevices");
                }

                try
                {
                    mobileDevices.Clear();
                    foreach (DeviceEntry entry in this.mobileDevices)
                    {
                        tracer.WriteTraceLine(entry.Name + "; current = " + entry.IsCurrent);
                        mobileDevices.Add(entry);
                    }
                }
                catch (Exception err)
                {
                    tracer.WriteErrorLine(err);
                }
            }
        }

        /// <summary>
        /// Each accessor reads the field, builds the combined delegate, and then uses
        /// CompareExchange to store it only if the field still holds the value that was read. If
        /// another thread changed it first, CompareExchange returns that newer value and the loop
        /// tries again with it. For example, if A is read but B is stored meanwhile, the first pass
        /// fails, the second pass combines B with value, and succeeds.
        /// </summary>
        public event MisaliaAction<State, ImsiType> SetRoamI13yData
        {
            add
            {
                MisaliaAction<State, ImsiType> tmp_setRoamI13yData =
                    this.setRoamI13yData;
                MisaliaAction<State, ImsiType> oldData2;

                do
                {
                    oldData2 =
                        tmp_setRoamI13yData;

                    MisaliaAction<State, ImsiType> newData = (MisaliaAction<State, ImsiType>)Delegate.Combine(oldData2, value);

                    tmp_setRoamI13yData =
                        Interlocked.CompareExchange(
                        ref this.setRoamI13yData, newData, oldData2);
                }
                while (tmp_setRoamI13yData != oldData2);
            }

            remove
            {
                MisaliaAction<State, ImsiType> tmp_setRoamI13yData =
                    this.setRoamI13yData;
                MisaliaAction<State, ImsiType> oldData2;

                do
                {
                    oldData2 =
                        tmp_setRoamI13yData;

                    // Delegate.Remove drops the last matching subscription; when value is not
                    // subscribed the delegate comes back unchanged, and removing the only
                    // subscriber leaves null.
                    MisaliaAction<State, ImsiType> newData = (MisaliaAction<State, ImsiType>)Delegate.Remove(oldData2, value);

                    tmp_setRoamI13yData =
                        Interlocked.CompareExchange(
                        ref this.setRoamI13yData, newData, oldData2);
                }
                while (tmp_setRoamI13yData != oldData2);
            }
        }

        /// <summary>
        /// Same compare-and-swap loop as SetRoamI13yData, for the delegate that FireCheckLocking
        /// invokes.
        /// </summary>
        public event MisaliaAction CheckLocking
        {
            add
            {
                MisaliaAction tmp_checkLocking =
                    this.checkLocking;
                MisaliaAction oldData2;

                do
                {
                    oldData2 =
                        tmp_checkLocking;

                    MisaliaAction newData = (MisaliaAction)Delegate.Combine(oldData2, value);

                    tmp_checkLocking =
                        Interlocked.CompareExchange(
                        ref this.checkLocking, newData, oldData2);
                }
                while (tmp_checkLocking != oldData2);
            }
            remove
            {
                MisaliaAction tmp_checkLocking =
                    this.checkLocking;
                MisaliaAction oldData2;

                do
                {
                    oldData2 =
                        tmp_checkLocking;

                    MisaliaAction newData = (MisaliaAction)Delegate.Remove(oldData2, value);

                    tmp_checkLocking =
                        Interlocked.CompareExchange(
                        ref this.checkLocking, newData, oldData2);
                }
                while (tmp_checkLocking != oldData2);
            }
        }

        /// <summary>
        /// Same compare-and-swap loop; raised by FireUpdateWanDevices after list changes, removals
        /// and service state changes.
        /// </summary>
        public event MisaliaAction UpdateWanDevices
        {
            add
            {
                MisaliaAction tmp_updateWanDevices =
                    this.updateWanDevices;
                MisaliaAction oldData2;

                do
                {
                    oldData2 =
                        tmp_updateWanDevices;

                    MisaliaAction newData = (MisaliaAction)Delegate.Combine(oldData2, value);

                    tmp_updateWanDevices =
                        Interlocked.CompareExchange(
                        ref this.updateWanDevices, newData, oldData2);
                }
                while (tmp_updateWanDevices != oldData2);
            }
            remove
            {
                MisaliaAction tmp_updateWanDevices =
                    this.updateWanDevices;
                MisaliaAction oldData2;

                do
                {
                    oldData2 =
                        tmp_updateWanDevices;

                    MisaliaAction newData = (MisaliaAction)Delegate.Remove(oldData2, value);

                    tmp_updateWanDevices =
                        Interlocked.CompareExchange(
                        ref this.updateWanDevices, newData, oldData2);
                }
                while (tmp_updateWanDevices != oldData2);
            }
        }

        /// <summary>
        /// Same compare-and-swap loop; raised when the current device changed and before a manual
        /// network query starts.
        /// </summary>
        public event MisaliaAction SignalCurrentDeviceChanges
        {
            add
            {
                MisaliaAction tmp_signalCurrentDeviceChanges =
                    this.signalCurrentDeviceChanges;
                MisaliaAction oldData2;

                do
                {
                    oldData2 =
                        tmp_signalCurrentDeviceChanges;

                    MisaliaAction newData = (MisaliaAction)Delegate.Combine(oldData2, value);

                    tmp_signalCurrentDeviceChanges =
                        Interlocked.CompareExchange(
                        ref this.signalCurrentDeviceChanges, newData, oldData2);
                }
                while (tmp_signalCurrentDeviceChanges != oldData2);
            }
            remove
            {
                MisaliaAction tmp_signalCurrentDeviceChanges =
                    this.signalCurrentDeviceChanges;
                MisaliaAction oldData2;

                do
                {
                    oldData2 =
                        tmp_signalCurrentDeviceChanges;

                    MisaliaAction newData = (MisaliaAction)Delegate.Remove(oldData2, value);

                    tmp_signalCurrentDeviceChanges =
                        Interlocked.CompareExchange(
                        ref this.signalCurrentDeviceChanges, newData, oldData2);
                }
                while (tmp_signalCurrentDeviceChanges != oldData2);
            }
        }

        #endregion

        /// <summary>
        /// Set true by ViewAvailableMobile and false by the cancel handler; it gates that handler.
        /// </summary>
        internal bool ShowAvailableNetworks { get; set; }
    }

    /// <summary>
    /// COWO devices like LAN, WLAN or mobile broadband are represented by devices
    /// which are part of the DeviceList
    /// </summary>
    internal class DeviceEntry : IDeviceEntry
    {
        private Galrotro.LogEngine.Logger logger;

        /// <summary>
        /// Replaced by each successful Update; the pass-through properties below read from
        /// whichever object is held at the time.
        /// </summary>
        private IGuiMobileDevice device;
        private IL2MobileCore mobileCore;

        /// <summary>
        /// The preference the core is last known to hold; UpdateCore compares against it, and
        /// Update detects core-side changes with it.
        /// </summary>
        private PreferredWanConnection lastCorePreferredConnection;

        /// <summary>
        /// Set by RemoveFromCore before the core call, so it is true even when that call fails.
        /// </summary>
        internal bool ToBeRemoved { get; private set; }

        public Galrotro.Data.DeviceType DeviceType
        {
            get { return this.device.DeviceType; }
        }

        public string Name
        {
            get { return this.device.Name; }
        }

        public bool IsCurrent
        {
            get { return this.device.IsCurrent; }
        }

        public ActivityMode Status
        {
            get { return this.device.Status; }
        }

        public PreferredWanConnection SupportedConnectionPreferences
        {
            get { return this.device.SupportedConnectionPreferences; }
        }

        /// <summary>
        /// GUI-side value that can run ahead of the core after SetPreferredConnection, until
        /// UpdateCore sends it.
        /// </summary>
        public PreferredWanConnection PreferredConnection { get; private set; }

        public ConnectivityType Connectivity
        {
            get { return this.device.Connectivity; }
        }

        public Guid Id
        {
            get { return this.device.Id; }
        }

        /// <summary>
        /// On any exception it reports not allowed and not enabled, instead of throwing.
        /// </summary>
        public bool IsSoftwareEnablingOrDisablingDeviceAllowed(out bool deviceIsEnabled)
        {
            try
            {
                return this.device.IsSoftwareEnablingOrDisablingDeviceAllowed(out deviceIsEnabled);
            }
            catch (Exception exc)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Error, exc);
                deviceIsEnabled = false;
                return false;
            }
        }

        /// <summary>
        /// Only change setting in GUI
        /// </summary>
        /// <param name="value">New vlaue for the preffered connection</param>
        public void SetPreferredConnection(PreferredWanConnection value)
        {
            if (this.PreferredConnection == value)
            {
                return;
            }

            this.PreferredConnection = value;

            this.logger.Log(System.Diagnostics.TraceLevel.Info, "Device {0}: PreferredConnection is changed in GUI to: {1}", this.Name, this.PreferredConnection);
        }

        /// <summary>
        /// If the preferred value was changed it is send to core via this method
        /// </summary>
        public void UpdateCore()
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    Guid currentId = this.Id;
                    bool send = this.PreferredConnection != this.lastCorePreferredConnection;
                    if (send)
                    {
                        this.mobileCore.SetCurrentRatPreference(currentId, this.PreferredConnection);
                    }
                    this.lastCorePreferredConnection = this.PreferredConnection;
                }
                catch (Exception err)
                {
                    tracer.WriteErrorLine(err);
                }
            }
        }

        // Internal methods
        internal bool Update(IGuiMobileDevice mobileDevice)
        {
            using (Tracer tracer = new Tracer(this.Name))
            {
                try
                {
                    bool hasChanged = false;

                    Guid mobileDeviceId = mobileDevice.Id;
                    if (this.Id != mobileDeviceId)
                    {
                        this.logger.Log(System.Diagnostics.TraceLevel.Error, "{0}Severe coding error - Devices messed!", "*GUI DeviceEntry.Update:");
                        return false;
                    }

                    ActivityMode status = mobileDevice.Status;
                    if (this.Status != status)
                    {
                        this.logger.Log(System.Diagnostics.TraceLevel.Info, "{0}Status value changed: {1} => {2}", "*GUI DeviceEntry.Update:", this.Status, status);
                        hasChanged = true;
                    }

                    PreferredWanConnection supportedConnection = mobileDevice.SupportedConnectionPreferences;
                    if (this.SupportedConnectionPreferences != supportedConnection)
                    {
                        this.logger.Log(System.Diagnostics.TraceLevel.Info, "{0}SupportedConnectionPreferences value changed: {1} => {2}", "*GUI DeviceEntry.Update:", this.SupportedConnectionPreferences, supportedConnection);

                        // The values are bit flags, so a non-zero AND means at least one shared
                        // bearer; with no shared bit only a warning is logged, and the change
                        // still counts.
                        bool supportsCurrentSetting = (this.PreferredConnection & supportedConnection) != 0;

                        if (!supportsCurrentSetting)
                        {
                            // Our preferred connection is not supported on the device, nothing we can do about it.
                            this.logger.Log(System.Diagnostics.TraceLevel.Warning, "{0}Selected prefered bearer type is not supported by the device", "*GUI DeviceEntry.Update:");
                        }

                        hasChanged = true;
                    }

                    string newDeviceName = mobileDevice.Name;
                    if (this.Name != newDeviceName)
                    {
                        this.logger.Log(System.Diagnostics.TraceLevel.Info, "{0}Name value changed: {1} => {2}", "*GUI DeviceEntry.Update:", this.Name, newDeviceName);

                        hasChanged = true;
                    }

                    // A new core value overwrites the GUI value too. For example, if the GUI holds
                    // an unsent X, the last core value is A, and the core now reports B, then
                    // PreferredConnection becomes B. If the core still reports A, X is kept.
                    PreferredWanConnection corePreferredConnection = mobileDevice.PreferredConnection;
                    if (this.lastCorePreferredConnection != corePreferredConnection)
                    {
                        this.logger.Log(System.Diagnostics.TraceLevel.Info, "{0}PreferredConnection value changed: {1} => {2}", "*GUI DeviceEntry.Update:", this.lastCorePreferredConnection, corePreferredConnection);
                        this.lastCorePreferredConnection = corePreferredConnection;
                        this.PreferredConnection = corePreferredConnection;
                        hasChanged = true;
                    }

                    // Replaced last, so the comparisons above read the old device's values.
                    this.device = mobileDevice;

                    return hasChanged;
                }
                catch (Exception err)
                {
                    tracer.WriteErrorLine(err);
                    return false;
                }
            }
        }

        public override string ToString()
        {
            return string.Format("Name={0};Type={1};Current={2}", this.Name, this.DeviceType, this.IsCurrent.ToString());
        }

        internal void RemoveFromCore()
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    this.ToBeRemoved = true;
                    this.mobileCore.RemoveDevice(this.Id);
                }
                catch (Exception err)
                {
                    tracer.WriteErrorLine(err);
                }
            }
        }

        /// <summary>
        /// Both the GUI value and the last core value start from the device's preference, so
        /// UpdateCore sends nothing until SetPreferredConnection changes it.
        /// </summary>
        internal DeviceEntry(IGuiMobileDevice device, IL2MobileCore mobileCore)
        {
            if (device == null)
            {
                throw new ArgumentNullException("device");
            }
            if (mobileCore == null)
            {
                throw new ArgumentNullException("mobileCore");
            }

            this.device = device;
            this.mobileCore = mobileCore;

            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Gui);
            this.lastCorePreferredConnection = device.PreferredConnection;
            this.PreferredConnection = this.lastCorePreferredConnection;
        }
    }
}
