/*
 * Coordinates WLAN state through one manager object that owns device, connection, profile,
 * throughput, system-profile, current-info and reporting handlers and forwards public calls to
 * them while holding a shared monitor. The constructor builds the handlers and an unarmed
 * service-check timer, but the external dependencies stay null until LinkToObjects succeeds once;
 * methods guarded by CheckLinked log an error and return a default value until then. Linking
 * obtains three synchronized updaters whose callbacks are WlanConnectionUpdate,
 * WlanConnectionProfileUpdate and WlanThroughputUpdate, and a change of the current device forces
 * all three of them. Change flags produced by the handlers go through AsyncUpdate into the Changed
 * event. A start request for the WLAN service is tracked by a flag, its own lock and a one-shot
 * timer, and whichever of CheckWlanServiceStatus or the timer callback sees the flag first reports
 * the outcome.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.ServiceProcess;
using System.Threading;

using Galrotro.Core.Contracts;

using Galrotro.Core.Interfaces;
using Galrotro.Data;

using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;
using ConnectReason = Galrotro.Core.Interfaces.ConnectReason;
using IWlanConnection = Galrotro.Core.Interfaces.IWlanConnection;
using IWlanInterface = Galrotro.Core.Interfaces.IWlanInterface;
using IWlanManager = Galrotro.Core.Interfaces.IWlanManager;


namespace Galrotro.Core.Internals.WlanManager
{
    /// <summary>
    /// Implements both the public WLAN manager interface and its layer-2 counterpart. Public
    /// members are mostly thin wrappers: check linkage, take wlanManagerLock, delegate to one
    /// handler, and turn any returned change flags into a Changed event through AsyncUpdate.
    /// </summary>
    internal class WlanManager : IWlanManager, IL2WlanManager
    {
#region Static fields

        /// <summary>
        /// Bit mask applied to incoming device-access changes in HandleChanges; a change that
        /// shares no bit with it is dropped without touching the devices.
        /// </summary>
        private const L1WlanDeviceAccessChange RelevantWlanChange = (L1WlanDeviceAccessChange)51;

        /// <summary>
        /// Bit mask that AsyncUpdate uses only to decide whether a change is also logged; changes
        /// outside it still raise Changed.
        /// </summary>
        private const L2WlanManagerChange RelevantLogChange = (L2WlanManagerChange)1215;

        internal const String ModuleName = "WLAN core";

        /// <summary>
        /// Due time for the one-shot service-check timer armed by StartWlanService; if Running has
        /// not been observed within 10000 ms (ten seconds), the timer reports failure.
        /// </summary>
        private const Int32 WlanServiceCheckingTimeout = 10000; // ms

        /// <summary>
        /// Shared by every instance through the static LogMessage and LogException helpers.
        /// </summary>
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.WlanCore, "WLAN");

#endregion

#region Auxiliary Fields

        /// <summary>
        /// Main monitor taken by EnterLock and ExitLock around handler access. Monitor locks are
        /// reentrant, so code already holding it, such as WlanConnectionUpdate calling
        /// SetMissingConnectionProfiles, can re-enter without blocking itself.
        /// </summary>
        private readonly object wlanManagerLock;
        /// <summary>
        /// Kept separate from wlanManagerLock so Linked and CheckLinked can be read without waiting
        /// for a long handler operation to finish.
        /// </summary>
        private readonly object linkedLock;
        private Boolean linked;

        /// <summary>
        /// Null until LinkToObjects; each wraps one of the three private update callbacks and is
        /// started, stopped or forced by the methods of the same name below.
        /// </summary>
        private IL0SynchronizedUpdater wlanConnectionsUpdater;
        private IL0SynchronizedUpdater wlanConnectionProfilesUpdater;
        private IL0SynchronizedUpdater wlanThroughputUpdater;

        /// <summary>
        /// Internal rather than private so the handler objects, which receive this manager in their
        /// constructors, can reach these dependencies. All of them are null until linking.
        /// </summary>
        internal IL0DelegateHandler delegateHandler;
        internal IL0OpcoSettingsForWlan opcoSettingsForWlan;
        internal IL0UserSettingsForWlan userSettingsForWlan;

        internal IWin32IphlpapiDll ipHelperApi;
        internal IWin32WlanapiDll wlanApiProvider;

        /// <summary>
        /// Source of the current WLAN service status read by CheckWlanServiceStatus.
        /// </summary>
        private IL0PrerequisiteTracking prerequisiteTracking;

        /// <summary>
        /// Used by StartWlanService to ask for the WLAN service to be started.
        /// </summary>
        private IL0ProcessToServiceCommunicator communicator;
        internal IL1WlanDeviceAccess wlanDeviceAccess;

        /// <summary>
        /// Created in the constructor and never replaced; handlers built with this can read the
        /// manager's internal fields, so they depend on LinkToObjects having run before they touch
        /// dependencies.
        /// </summary>
        internal readonly WlanDeviceHandling deviceHandling;
        private readonly WlanConnectionHandling connectionHandling;
        internal readonly WlanProfileHandling profileHandling;
        private readonly WlanCurrentInfoHandling currentInfoHandling;
        internal readonly WlanSystemProfileHandling systemProfileHandling;
        private readonly WlanThroughputHandling throughputHandling;
        internal readonly WlanReportingHandling reportingHandling;

        /// <summary>
        /// Gate read by ForceWlanDevicesUpdate; set and cleared under wlanManagerLock by
        /// StartUpdatingWlanDevices and StopUpdatingWlanDevices. While false, device-change
        /// notifications are logged and ignored.
        /// </summary>
        private Boolean wlanDevicesAreBeingUpdated;

        /// <summary>
        /// One-shot timer armed by StartWlanService and disarmed by CheckWlanServiceStatus when
        /// Running is seen; its callback reports that the service did not start.
        /// </summary>
        private readonly Timer checkWhetherWlanServiceIsRunningTimer;

        /// <summary>
        /// True while a service start request is outstanding. Reading and clearing it happens under
        /// checkingWhetherWlanServiceIsRunningLock, so for one request only the first of the
        /// Running check or the timer callback reports WlanServiceStartingFinished.
        /// </summary>
        private Boolean checkingWhetherWlanServiceIsRunning;
        private readonly object checkingWhetherWlanServiceIsRunningLock;

        /// <summary>
        /// Leaves every dependency null and linked false, so the object is usable only for logging
        /// and CheckLinked until LinkToObjects supplies the dependencies.
        /// </summary>
        internal WlanManager()
        {
            this.wlanConnectionsUpdater = null;
            this.wlanConnectionProfilesUpdater = null;
            this.wlanThroughputUpdater = null;

            this.delegateHandler = null;
            this.opcoSettingsForWlan = null;
            this.userSettingsForWlan = null;

            this.ipHelperApi = null;
            this.wlanApiProvider = null;

            this.prerequisiteTracking = null;
            this.communicator = null;
            this.wlanDeviceAccess = null;

            // Handlers that take this keep a back-reference to the manager; the current-info and
            // system-profile handlers are standalone.
            this.deviceHandling = new WlanDeviceHandling(this);
            this.connectionHandling = new WlanConnectionHandling(this);
            this.profileHandling = new WlanProfileHandling(this);
            this.currentInfoHandling = new WlanCurrentInfoHandling();
            this.systemProfileHandling = new WlanSystemProfileHandling();
            this.throughputHandling = new WlanThroughputHandling(this);
            this.reportingHandling = new WlanReportingHandling(this);

            this.wlanManagerLock = new object();
            this.linkedLock = new object();
            this.linked = false;

            this.wlanDevicesAreBeingUpdated = false;

            // A Timer built with only a callback has infinite due time and period, so it stays
            // idle until Change arms it in StartWlanService.
            this.checkWhetherWlanServiceIsRunningTimer = new Timer(this.CheckWhetherWlanServiceIsRunning);
            this.checkingWhetherWlanServiceIsRunning = false;
            this.checkingWhetherWlanServiceIsRunningLock = new object();

            WlanManager.LogMessage(TraceLevel.Info, "{0} is created.", WlanManager.ModuleName);
        }

        /// <summary>
        /// Read under linkedLock so a caller sees either the state before LinkToObjects or after it
        /// finished, not the middle of it.
        /// </summary>
        internal Boolean Linked
        {
            get
            {
                lock (this.linkedLock)
                    return this.linked;
            }
        }

        /// <summary>
        /// One-time wiring step. Throws InvalidOperationException if already linked or if any
        /// dependency field is already set, ArgumentNullException or ArgumentException for missing
        /// arguments, and InvalidOperationException if the provider returns a null updater. All
        /// checks and updater requests finish before any field is assigned, so a throw leaves the
        /// manager unlinked with its fields still null.
        /// </summary>
        internal void LinkToObjects(IL0SynchronizedUpdaterProvider synchronizedUpdaterProvider,
            IL0DelegateHandler delegateHandler,
            IL0OpcoSettings opcoSettings,
            IL0UserSettings userSettings,
            IWin32IphlpapiDll ipHelperApi,
            IWin32WlanapiDll wlanProvider,
            IL0PrerequisiteTracking prerequisiteTracking,
            IL0ProcessToServiceCommunicator communicator,
            IL1WlanDeviceAccess wlanDeviceAccess)
        {
            // Held for the whole method so two concurrent callers cannot both pass the
            // already-linked check and overwrite each other's fields.
            lock (this.linkedLock)
            {
                //
                //	Let's check the conditions.
                //
                if (this.linked || this.wlanConnectionsUpdater != null || this.wlanConnectionProfilesUpdater != null || this.wlanThroughputUpdater != null ||
                    this.delegateHandler != null || 
                    this.opcoSettingsForWlan != null ||
                    this.userSettingsForWlan != null ||
                    this.ipHelperApi != null || this.wlanApiProvider != null ||
                    this.prerequisiteTracking != null || this.communicator != null || this.wlanDeviceAccess != null)
                    throw new InvalidOperationException(String.Format("{0} is already linked!", WlanManager.ModuleName));

                if (synchronizedUpdaterProvider == null)
                    throw new ArgumentNullException("synchronizedUpdaterProvider");

                if (delegateHandler == null)
                    throw new ArgumentNullException("delegateHandler");

                if (opcoSettings == null)
                    throw new ArgumentNullException("opcoSettings");
                // Only the Wlan sub-objects are stored, so a settings object whose Wlan part is
                // null is rejected here instead of failing later in IsAllowed or
                // WlanConnectionUpdate.
                if (opcoSettings.Wlan == null)
                    throw new ArgumentException("opcoSettings.Wlan is null");
                if (userSettings == null)
                    throw new ArgumentNullException("userSettings");
                if (userSettings.Wlan == null)
                    throw new ArgumentException("userSettings.Wlan is null");

                if (ipHelperApi == null)
                    throw new ArgumentNullException("ipHelperApi");
                if (wlanProvider == null)
                    throw new ArgumentNullException("wlanProvider");

                if (prerequisiteTracking == null)
                    throw new ArgumentNullException("prerequisiteTracking");
                if (communicator == null)
                    throw new ArgumentNullException("communicator");
                if (wlanDeviceAccess == null)
                    throw new ArgumentNullException("wlanDeviceAccess");

                // Each updater is bound to one private callback; the three requests are kept in
                // locals until all of them succeed.
                IL0SynchronizedUpdater localWlanConnectionsUpdater = synchronizedUpdaterProvider.GetSynchronizedUpdater(this.WlanConnectionUpdate);
                if (localWlanConnectionsUpdater == null)
                    throw new InvalidOperationException("wlanConnectionsUpdater is null");

                IL0SynchronizedUpdater localWlanConnectionProfilesUpdater = synchronizedUpdaterProvider.GetSynchronizedUpdater(this.WlanConnectionProfileUpdate);
                if (localWlanConnectionProfilesUpdater == null)
                    throw new InvalidOperationException("wlanConnectionProfilesUpdater is null");

                IL0SynchronizedUpdater localWlanThroughputUpdater = synchronizedUpdaterProvider.GetSynchronizedUpdater(this.WlanThroughputUpdate);
                if (localWlanThroughputUpdater == null)
                    throw new InvalidOperationException("wlanThroughputUpdater is null");


                //
                //	Let's link to objects.
                //
                this.wlanConnectionsUpdater = localWlanConnectionsUpdater;
                // Assignment begins only after every check above has passed, so no partially
                // linked state is left behind by a failed argument.
                this.wlanConnectionProfilesUpdater = localWlanConnectionProfilesUpdater;
                this.wlanThroughputUpdater = localWlanThroughputUpdater;

                this.delegateHandler = delegateHandler;
                this.opcoSettingsForWlan = opcoSettings.Wlan;
                this.userSettingsForWlan = userSettings.Wlan;

                this.ipHelperApi = ipHelperApi;
                this.wlanApiProvider = wlanProvider;

                this.prerequisiteTracking = prerequisiteTracking;
                this.communicator = communicator;
                this.wlanDeviceAccess = wlanDeviceAccess;

                //
                //  Let's finish the linking.
                //
                this.linked = true;

                // Reached only after linked is set to true, which happens after every dependency
                // is stored, so a true Linked implies the dependency fields are non-null.
                WlanManager.LogMessage(TraceLevel.Info, "{0} is linked.", WlanManager.ModuleName);
            }
        }

#endregion

#region IL2WlanManager implementation

#region Changed event

        /// <summary>
        /// Raised by AsyncUpdate through delegateHandler.AsyncInvoke with the combined change
        /// flags; never raised with a zero value.
        /// </summary>
        public event Action<L2WlanManagerChange> Changed;


        /// <summary>
        /// Entry point for device-access change notifications. For example, a change whose bits do
        /// not overlap RelevantWlanChange gives zero from the AND and returns; otherwise the
        /// devices are rescanned through ForceWlanDevicesUpdate, which still honours the
        /// wlanDevicesAreBeingUpdated gate.
        /// </summary>
        internal void HandleChanges(L1WlanDeviceAccessChange change)
        {
            if (!this.CheckLinked("HandleChanges"))
                return;

            if ((change & WlanManager.RelevantWlanChange) == 0)
                return;

            this.ForceWlanDevicesUpdate();
        }

        /// <summary>
        /// Re-reads the service status on notification; any exception from the status read or the
        /// event dispatch is logged and not propagated to the notifier.
        /// </summary>
        internal void OnWlanServiceStatusChanged()
        {
            if (!this.CheckLinked("OnWlanServiceStatusChanged"))
                return;

            try
            {
                this.CheckWlanServiceStatus();
            }
            catch (Exception ex)
            {
                WlanManager.LogException(ex);
            }

        }

#endregion

#region WlanServiceStopped event

        /// <summary>
        /// Raised by CheckWlanServiceStatus each time it observes the Stopped status, whether or
        /// not a start request is pending.
        /// </summary>
        public event Action WlanServiceStopped;

#endregion

#region WlanServiceStartingFinished event

        /// <summary>
        /// The argument is true when CheckWlanServiceStatus sees Running while a start request is
        /// pending, and false when the timer expires first.
        /// </summary>
        public event Action<Boolean> WlanServiceStartingFinished;

#endregion

#region ConnectingFailed event

        /// <summary>
        /// Carries the profile name and the SSID, in that order, from OnConnectingFailed.
        /// </summary>
        public event Action<String, String> ConnectingFailed;

#endregion

#region OnConnectingFailed

        /// <summary>
        /// Raises ConnectingFailed only if the failure belongs to the interface that is current
        /// now; the unique ID comparison is done under wlanManagerLock so the current interface
        /// cannot change between reading and deciding.
        /// </summary>
        internal void OnConnectingFailed(Guid uniqueId, String profileName, String ssid)
        {
            if (!this.CheckLinked("OnConnectingFailed"))
                return;

            try
            {
                //
                //	Let's lock.
                //
                this.EnterLock();
                try
                {
                    WlanManager.LogMessage(TraceLevel.Info,
                        "{0}: uniqueId={1}; profileName={2}; ssid={3}",
                        "OnConnectingFailed", uniqueId.ToString(),
                        profileName, ssid);

                    //
                    //	Are we on the same WLAN interface?..
                    //
                    Guid currentUniqueId = this.deviceHandling.CurrentWlanInterface.UniqueId;
                    // A failure reported for another interface is logged and dropped; the return
                    // inside the try still runs the finally, releasing the lock.
                    if (currentUniqueId != uniqueId)
                    {
                        WlanManager.LogMessage(TraceLevel.Info,
                            "{0}: not on current device ({1})", "OnConnectingFailed", currentUniqueId.ToString());
                        return;
                    }

                    //
                    //	Let's start the event.
                    //
                    this.delegateHandler.AsyncInvoke(this.ConnectingFailed, profileName, ssid);
                }
                finally
                {
                    //
                    //	Unlock!
                    //
                    this.ExitLock();
                }
            }
            catch (Exception ex)
            {
                // Catches anything thrown while reading the current interface or dispatching the
                // event, so the caller of OnConnectingFailed never sees an exception.
                WlanManager.LogException(ex);
            }
        }

#endregion

#region IsAllowed

        public Boolean IsAllowed
        {
            // Reads straight from the WLAN settings stored by LinkToObjects, with no linked check
            // or lock.
            get { return this.opcoSettingsForWlan.IsAllowed; }
        }

#endregion

#region IsApiLoaded

        public Boolean IsApiLoaded
        {
            // Reflects whether the native WLAN API provider is loaded; Connect, Disconnect and the
            // profile methods skip their native calls when this is false.
            get { return this.wlanApiProvider.Loaded; }
        }

#endregion

#region DisplayName

        public String DisplayName
        {
            get { return this.opcoSettingsForWlan.DisplayName; }
        }

#endregion

#region CurrentNumberOfNetworks

        public Int32 CurrentNumberOfNetworks
        {
            // Read directly from the connection handler without taking wlanManagerLock.
            get { return this.connectionHandling.CurrentNumberOfNetworks; }
        }

#endregion

#region CurrentConnection

        public IL2WlanConnection CurrentConnection
        {
            // Returned without taking wlanManagerLock; the value comes from whatever the
            // connection handler last stored.
            get { return this.connectionHandling.CurrentConnection; }
        }

#endregion

#region CurrentInfoHandling

        public IL2WlanCurrentInfoHandling CurrentInfoHandling
        {
            get
            {
                // Exposes the handler instance itself through its layer-2 interface.
                return this.currentInfoHandling;
            }
        }

#endregion

#region SystemProfileHandling

        public IL2WlanSystemProfileHandling SystemProfileHandling
        {
            get
            {
                return this.systemProfileHandling;
            }
        }

#endregion

#region GetConnection

        /// <summary>
        /// Returns null when not linked; otherwise the lookup by name is done by the connection
        /// handler under wlanManagerLock.
        /// </summary>
        public IL2WlanConnection GetConnection(String connectionName)
        {
            if (!this.CheckLinked("GetConnection"))
                return null;

            this.EnterLock();
            try
            {
                return this.connectionHandling.GetConnection(connectionName);
            }
            finally
            {
                this.ExitLock();
            }
        }

#endregion

#region GetConnections

        /// <summary>
        /// Fills the caller's list through the connection handler under the lock; when not linked
        /// the list is left untouched.
        /// </summary>
        public void GetConnections(IList<IL2WlanConnection> connections)
        {
            if (!this.CheckLinked("GetConnections"))
                return;

            this.EnterLock();
            try
            {
                this.connectionHandling.GetConnections(connections);
            }
            finally
            {
                this.ExitLock();
            }
        }

        /// <summary>
        /// Same as the layer-2 overload but for the public connection interface; the handler picks
        /// the matching overload.
        /// </summary>
        public void GetConnections(IList<IWlanConnection> connections)
        {
            if (!this.CheckLinked("GetConnections"))
                return;

            this.EnterLock();
            try
            {
                this.connectionHandling.GetConnections(connections);
            }
            finally
            {
                this.ExitLock();
            }
        }

#endregion

#region GetConnectionProfiles

        /// <summary>
        /// The linked check comes first, so an unlinked call returns silently even with null lists;
        /// once linked, both lists must be non-null or ArgumentNullException is thrown before the
        /// lock is taken.
        /// </summary>
        public void GetConnectionProfiles(IList<IL2WlanConnectionProfile> preferredConnectionProfiles, IList<IL2WlanConnectionProfile> otherConnectionProfiles)
        {
            if (!this.CheckLinked("GetConnectionProfiles"))
                return;
            if (preferredConnectionProfiles == null)
                throw new ArgumentNullException("preferredConnectionProfiles");
            if (otherConnectionProfiles == null)
                throw new ArgumentNullException("otherConnectionProfiles");

            //
            //	Let's enter the lock.
            //
            this.EnterLock();
            try
            {
                this.profileHandling.GetConnectionProfiles(preferredConnectionProfiles, otherConnectionProfiles);
            }
            finally
            {
                //
                //	Let's exit from the lock.
                //
                this.ExitLock();
            }
        }

#endregion

#region InterfaceExists

        /// <summary>
        /// Returns false when not linked; callers such as GetCurrentInfoForUpdateService treat that
        /// as no interface present.
        /// </summary>
        private Boolean InterfaceExists()
        {
            if (!this.CheckLinked("InterfaceExists"))
                return false;

            this.EnterLock();
            try
            {
                return this.deviceHandling.InterfaceExists();
            }
            finally
            {
                this.ExitLock();
            }
        }

#endregion

#region GetCurrentConnectionProperties

        /// <summary>
        /// All outputs are zeroed first so they are assigned on every path. An exception inside is
        /// logged and swallowed, leaving values read before it in place; for example, if the
        /// sent-data read throws, duration and dataDown keep their values while dataUp and both
        /// speeds stay 0.
        /// </summary>
        public void GetCurrentConnectionData(out Int64 duration, out Int64 dataDown, out Int64 dataUp, out Int64 speedDown, out Int64 speedUp)
        {
            duration = 0;
            dataDown = 0;
            dataUp = 0;
            speedDown = 0;
            speedUp = 0;

            this.EnterLock();
            try
            {
                try
                {
                    // Duration is the current tick count minus the throughput handler's initial
                    // ticks, clamped at zero by GetCorrectDuration.
                    Int64 currentTicks = TickProvider.GetTickCount();
                    duration = this.GetCorrectDuration(currentTicks);

                    dataDown = this.throughputHandling.CurrentReceivedData;
                    dataUp = this.throughputHandling.CurrentSentData;

                    speedDown = this.throughputHandling.CurrentReceivedSpeed;
                    speedUp = this.throughputHandling.CurrentSentSpeed;
                }
                catch (Exception ex)
                {
                    WlanManager.LogException(ex);
                }
            }
            finally
            {
                this.ExitLock();
            }
        }

#endregion

#region GetCurrentInfoForUpdateService

        /// <summary>
        /// Builds a snapshot for the update service. With no current connection it sets
        /// NoConnection and derives NoInterface from InterfaceExists, which takes the lock and
        /// returns false when unlinked; with a connection it copies NoProfile and Status instead.
        /// </summary>
        public IL2WlanCurrentInfo GetCurrentInfoForUpdateService()
        {
            WlanConnection connection = this.connectionHandling.CurrentConnection;

            WlanCurrentInfo currentInfo = new WlanCurrentInfo();
            if (connection == null)
            {
                currentInfo.NoConnection = true;
                currentInfo.NoInterface = (!this.InterfaceExists());
                return currentInfo;
            }
            
            currentInfo.NoProfile = (!connection.HasProfile);
            currentInfo.Status = connection.Status;

            return currentInfo;
        }

#endregion

#region GetCurrentInterface

        /// <summary>
        /// Returns null when not linked; otherwise the Value of the current interface wrapper, read
        /// under wlanManagerLock.
        /// </summary>
        public IWlanInterface GetCurrentInterface()
        {
            if (!this.CheckLinked("GetCurrentInterface"))
                return null;

            this.EnterLock();
            try
            {
                return this.deviceHandling.CurrentWlanInterface.Value;
            }
            finally
            {
                this.ExitLock();
            }
        }

#endregion

#region GetKnownDevices

        /// <summary>
        /// The out parameter must be assigned on every path, so an unlinked call reports -1 and
        /// leaves the device list untouched.
        /// </summary>
        public void GetKnownDevices(IList<String> devices, out Int32 currentDeviceIndex)
        {
            if (!this.CheckLinked("GetKnownDevices"))
            {
                currentDeviceIndex = -1;
                return;
            }

            this.EnterLock();
            try
            {
                this.deviceHandling.GetKnownDevices(devices, out currentDeviceIndex);
            }
            finally
            {
                this.ExitLock();
            }
        }

#endregion

#region CheckWlanServiceStatus

        /// <summary>
        /// Acts on two statuses only: Stopped raises WlanServiceStopped, and Running completes a
        /// pending start request. Every other status, such as a pending start, falls through the
        /// switch with no effect.
        /// </summary>
        public void CheckWlanServiceStatus()
        {
            if (!this.CheckLinked("CheckWlanServiceStatus"))
                return;

            //
            //  Let's get the current status.
            //
            ServiceControllerStatus currentStatus = this.prerequisiteTracking.WlanServiceStatus;

            //
            //  Let's check whether the WLAN service is running.
            //
            switch (currentStatus)
            {
                //
                //	Let's check whether WLAN service has been stopped.
                //
                case ServiceControllerStatus.Stopped:
                    // No lock or flag is involved here, so repeated Stopped readings raise the
                    // event repeatedly.
                    WlanManager.LogMessage(TraceLevel.Info, "WLAN service is in Stopped status.");
                    this.delegateHandler.AsyncInvoke(this.WlanServiceStopped);
                    break;

                //
                //	Let's check whether WLAN service is running.
                //
                case ServiceControllerStatus.Running:

                    //
                    //  Let's enter the lock.
                    //
                    Boolean lockTaken = false;
                    // Monitor.Enter with a ref flag sets lockTaken only once the lock is really
                    // held, so the finally exits the monitor only when it was entered.
                    try
                    {
                        // If the flag is already false, no start request is pending or the timer
                        // has already reported failure, so the method returns and the finally
                        // releases the lock.
                        Monitor.Enter(checkingWhetherWlanServiceIsRunningLock, ref lockTaken);

                        //
                        //  Let's check whether we have already checked.
                        //
                        if (!checkingWhetherWlanServiceIsRunning)
                            return;

                        //
                        //  Let's stop the timer.
                        //
                        checkWhetherWlanServiceIsRunningTimer.Change(Timeout.Infinite, Timeout.Infinite);

                        //
                        //  Let's reset the flag.
                        //
                        checkingWhetherWlanServiceIsRunning = false;

                        //
                        //	Let's notify the user.
                        //
                        WlanManager.LogMessage(TraceLevel.Info, "WLAN service is in Running status.");
                        // The timer is disarmed and the flag cleared before this event is raised,
                        // so a timer callback that runs afterwards sees false and does not also
                        // report failure.
                        this.delegateHandler.AsyncInvoke(this.WlanServiceStartingFinished, true);
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            //
                            //  Let's exit from the lock.
                            //
                            Monitor.Exit(checkingWhetherWlanServiceIsRunningLock);
                        }
                    }
                    break;
            }
        }

#endregion

#region StartWlanService

        /// <summary>
        /// Only one start request can be pending at a time; a second call while the flag is set
        /// logs a warning and returns. The flag is set and the timer armed before the communicator
        /// call, so a Running status reported during that call already finds the request pending.
        /// </summary>
        public void StartWlanService()
        {
            if (!this.CheckLinked("StartWlanService"))
                return;

            //
            //  Let's enter the lock.
            //
            Boolean lockTaken = false;
            try
            {
                // Same guarded-enter pattern as CheckWlanServiceStatus, on the lock that protects
                // the flag and the timer.
                Monitor.Enter(checkingWhetherWlanServiceIsRunningLock, ref lockTaken);

                if (checkingWhetherWlanServiceIsRunning)
                {
                    WlanManager.LogMessage(TraceLevel.Warning, "We are already checking whether WLAN service is running.");
                    return;
                }

                //
                //  Let's set the flag.
                //
                checkingWhetherWlanServiceIsRunning = true;

                //
                //  Let's start the timer.
                //
                checkWhetherWlanServiceIsRunningTimer.Change(WlanManager.WlanServiceCheckingTimeout, Timeout.Infinite);

                //
                //  Let's call the core.
                //
                this.communicator.StartWlanService();
            }
            finally
            {
                // If the communicator throws, the flag stays set and the timer stays armed, so the
                // timer callback later reports WlanServiceStartingFinished with false.
                if (lockTaken)
                {
                    //
                    //  Let's exit from the lock.
                    //
                    Monitor.Exit(checkingWhetherWlanServiceIsRunningLock);
                }
            }
        }

#endregion

#region DisconnectedUsage

        /// <summary>
        /// Hands the current connection, which may be null, and the given state to the reporting
        /// handler under the lock.
        /// </summary>
        public void DisconnectedUsage(State state)
        {
            if (!this.CheckLinked("DisconnectedUsage"))
                return;

            this.EnterLock();
            try
            {
                WlanConnection currentConnection = this.connectionHandling.CurrentConnection;
                this.reportingHandling.DisconnectedUsage(currentConnection, state);
            }
            finally
            {
                this.ExitLock();
            }
        }

#endregion

#region ConnectedUsage

        /// <summary>
        /// Records a connection to the named network through the reporting handler under the lock.
        /// </summary>
        public void ConnectedUsage(String networkName)
        {
            if (!this.CheckLinked("ConnectedUsage"))
                return;

            this.EnterLock();
            try
            {
                this.reportingHandling.Connected(networkName);
            }
            finally
            {
                this.ExitLock();
            }
        }

#endregion

#endregion

#region CleanInternalInformation

        /// <summary>
        /// Clears the connection, profile, device and throughput handlers under one lock so update
        /// callbacks cannot run between the steps and see a half-cleared state. There is no linked
        /// check. The finished message is logged in the finally, so it appears even when a handler
        /// throws; the exception still propagates.
        /// </summary>
        internal void CleanInternalInformation()
        {
            WlanManager.LogMessage(TraceLevel.Info, "Cleaning of {0} internal information is started.", WlanManager.ModuleName);

            this.EnterLock();
            try
            {
                this.connectionHandling.CleanInternalInformation();
                this.profileHandling.CleanInternalInformation();
                this.deviceHandling.CleanInternalInformation();
                this.throughputHandling.CleanInternalInformation();
            }
            finally
            {
                this.ExitLock();

                WlanManager.LogMessage(TraceLevel.Info, "Cleaning of {0} internal information is finished.", WlanManager.ModuleName);
            }
        }

#endregion

#region WlanDevicesUpdate

        /// <summary>
        /// Sets the gate and queues a device scan on the thread pool. The queued work takes
        /// wlanManagerLock itself, so it waits until this method has released it and the scan runs
        /// off the caller's thread.
        /// </summary>
        internal void StartUpdatingWlanDevices()
        {
            WlanManager.LogMessage(TraceLevel.Info, "Updating of WLAN devices is started.");

            this.EnterLock();
            try
            {
                this.wlanDevicesAreBeingUpdated = true;
                ThreadPool.QueueUserWorkItem(param =>
                    {
                        this.ForceWlanDevicesUpdate();
                    });
            }
            finally
            {
                this.ExitLock();
            }
        }

        /// <summary>
        /// Clearing the gate makes later ForceWlanDevicesUpdate calls, including those from
        /// HandleChanges or a scan queued just before, log a warning and return.
        /// </summary>
        internal void StopUpdatingWlanDevices()
        {
            WlanManager.LogMessage(TraceLevel.Info, "Updating of WLAN devices is stopped.");

            this.EnterLock();
            try
            {
                this.wlanDevicesAreBeingUpdated = false;
            }
            finally
            {
                this.ExitLock();
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Known code.")]
        private void ForceWlanDevicesUpdate()
        {
            WlanManager.LogMessage(TraceLevel.Info, "Updating of WLAN devices is forced.");

            this.EnterLock();
            try
            {
                try
                {
                    // The warning path also applies to a thread-pool scan queued by
                    // StartUpdatingWlanDevices if StopUpdatingWlanDevices ran before it got the
                    // lock.
                    if (!this.wlanDevicesAreBeingUpdated)
                    {
                        WlanManager.LogMessage(TraceLevel.Warning, "We must currently ignore the message from master device manager.");
                        return;
                    }

                    Boolean currentDeviceChanged;
                    L2WlanManagerChange change = this.deviceHandling.HandleChanges(out currentDeviceChanged);
                    if (currentDeviceChanged)
                    {
                        this.ForceWlanThroughputUpdate();
                        this.ForceWlanConnectionProfilesUpdate();
                        this.ForceWlanConnectionsUpdate();
                    }
                    // A zero change is filtered out inside AsyncUpdate, so calling it
                    // unconditionally is harmless.
                    this.AsyncUpdate(change);
                }
                catch (Exception ex)
                {
                    // Exceptions from the device handler or the updaters are logged here; the
                    // outer finally still releases the lock.
                    WlanManager.LogException(ex);
                }
            }
            finally
            {
                this.ExitLock();
            }
        }

#endregion

#region WlanConnectionsUpdate

        /// <summary>
        /// Starts periodic connection updates with the given interval in milliseconds. There is no
        /// linked check, so this must follow LinkToObjects; before that the updater field is null.
        /// </summary>
        internal void StartUpdatingWlanConnections(Int32 millisecondsTimeout)
        {
            WlanManager.LogMessage(TraceLevel.Info, "Updating of WLAN connections is started.");

            //
            //	Let's start the connection updating.
            //
            this.wlanConnectionsUpdater.StartUpdating(millisecondsTimeout);
        }

        /// <summary>
        /// Stops the periodic connection updates; also requires LinkToObjects to have run.
        /// </summary>
        internal void StopUpdatingWlanConnections()
        {
            WlanManager.LogMessage(TraceLevel.Info, "Updating of WLAN connections is stopped.");

            //
            //	Let's stop the connection updating.
            //
            this.wlanConnectionsUpdater.StopUpdating();
        }

        /// <summary>
        /// Requests an immediate connection update from the updater, which runs
        /// WlanConnectionUpdate.
        /// </summary>
        private void ForceWlanConnectionsUpdate()
        {
            WlanManager.LogMessage(TraceLevel.Verbose, "Updating of WLAN connections is forced.");

            //
            //	Let's force the connection updating.
            //
            this.wlanConnectionsUpdater.ForceUpdate();
        }

#endregion

#region WlanConnectionProfilesUpdate

        /// <summary>
        /// Starts periodic profile updates with the given interval in milliseconds; requires
        /// LinkToObjects first.
        /// </summary>
        internal void StartUpdatingWlanConnectionProfiles(Int32 millisecondsTimeout)
        {
            WlanManager.LogMessage(TraceLevel.Info, "Updating of WLAN profiles is started.");

            //
            //	Let's start the connection profile updating.
            //
            this.wlanConnectionProfilesUpdater.StartUpdating(millisecondsTimeout);
        }

        /// <summary>
        /// Stops the periodic profile updates.
        /// </summary>
        internal void StopUpdatingWlanConnectionProfiles()
        {
            WlanManager.LogMessage(TraceLevel.Info, "Updating of WLAN profiles is stopped.");

            //
            //	Let's stop the connection profile updating.
            //
            this.wlanConnectionProfilesUpdater.StopUpdating();
        }

        /// <summary>
        /// Requests an immediate run of WlanConnectionProfileUpdate; used after device changes and
        /// after profiles are written or deleted.
        /// </summary>
        private void ForceWlanConnectionProfilesUpdate()
        {
            WlanManager.LogMessage(TraceLevel.Verbose, "Updating of WLAN profiles is forced.");

            //
            //	Let's force the connection profile updating.
            //
            this.wlanConnectionProfilesUpdater.ForceUpdate();
        }

#endregion

#region WlanThroughputUpdate

        /// <summary>
        /// Starts periodic throughput sampling with the given interval in milliseconds; requires
        /// LinkToObjects first.
        /// </summary>
        internal void StartUpdatingWlanThroughput(Int32 millisecondsTimeout)
        {
            WlanManager.LogMessage(TraceLevel.Info, "Updating of WLAN throughput is started.");

            //
            //	Let's start the throughput updating.
            //
            this.wlanThroughputUpdater.StartUpdating(millisecondsTimeout);
        }

        /// <summary>
        /// Stops the periodic throughput sampling.
        /// </summary>
        internal void StopUpdatingWlanThroughput()
        {
            WlanManager.LogMessage(TraceLevel.Info, "Updating of WLAN throughput is stopped.");

            //
            //	Let's stop the throughput updating.
            //
            this.wlanThroughputUpdater.StopUpdating();
        }

        /// <summary>
        /// Requests an immediate run of WlanThroughputUpdate; forced first when the current device
        /// changes.
        /// </summary>
        private void ForceWlanThroughputUpdate()
        {
            WlanManager.LogMessage(TraceLevel.Verbose, "Updating of WLAN throughput is forced.");

            //
            //	Let's force the throughput updating.
            //
            this.wlanThroughputUpdater.ForceUpdate();
        }

#endregion

#region BeforeConnect(IWlanConnection)

        /// <summary>
        /// Lets the connection handler prepare for a connect with the given reason; its change
        /// flags are published through AsyncUpdate.
        /// </summary>
        public void BeforeConnect(IWlanConnection connection, ConnectReason connectReason)
        {
            //
            //	Let's check whether the linkage has been created.
            //
            if (!this.CheckLinked("BeforeConnect"))
                return;

            this.EnterLock();
            try
            {
                L2WlanManagerChange change = this.connectionHandling.BeforeConnect(connection, connectReason);
                this.AsyncUpdate(change);
            }
            finally
            {
                this.ExitLock();
            }
        }

#endregion

#region Connect(IWlanConnection)

        /// <summary>
        /// Runs without wlanManagerLock. Returns false when unlinked, when the connection or its
        /// profile is null, when no WLAN device exists, or when the native API is not loaded;
        /// otherwise returns the result of connecting the current interface by profile name.
        /// </summary>
        public Boolean Connect(IWlanConnection connection)
        {
            if (!this.CheckLinked("Connect"))
                return false;

            if (connection == null || connection.Profile == null)
            {
                WlanManager.LogMessage(TraceLevel.Warning, "Connect: wrong WLAN objects");
                return false;
            }

            if (!this.deviceHandling.CurrentWlanInterface.Exists)
            {
                WlanManager.LogMessage(TraceLevel.Warning, "Connect: no WLAN device");
                return false;
            }

            Guid currentUniqueId = this.deviceHandling.CurrentWlanInterface.UniqueId;
            String profileName = connection.Profile.Name;

            WlanManager.LogMessage(TraceLevel.Info,
                "connection (id={0};name={1}) is being established",
                currentUniqueId.ToString(), profileName);

            Boolean success = false;
            if (this.wlanApiProvider.Loaded)
            {
                success = this.wlanApiProvider.CliWlanConnect(currentUniqueId, profileName);
            }

            return success;
        }

#endregion

#region BeforeDisconnect(IWlanConnection)

        /// <summary>
        /// Lets the connection handler record the disconnect and its reason under the lock; no
        /// change flags come back here.
        /// </summary>
        public void BeforeDisconnect(IWlanConnection connection, L0DisconnectReason disconnectReason)
        {
            //
            //	Let's check whether the linkage has been created.
            //
            if (!this.CheckLinked("BeforeDisconnect"))
                return;

            this.EnterLock();
            try
            {
                this.connectionHandling.BeforeDisconnect(connection, disconnectReason);
            }
            finally
            {
                this.ExitLock();
            }
        }

#endregion

#region Disconnect(IWlanConnection)

        /// <summary>
        /// Runs without wlanManagerLock. Returns false when unlinked, when no WLAN device exists or
        /// when the native API is not loaded; otherwise returns the result of disconnecting the
        /// current interface by its unique ID.
        /// </summary>
        public Boolean Disconnect(IWlanConnection connection)
        {
            if (!this.CheckLinked("Disconnect"))
                return false;

            if (!this.deviceHandling.CurrentWlanInterface.Exists)
            {
                WlanManager.LogMessage(TraceLevel.Warning, "Disconnect: no WLAN device");
                return false;
            }

            Guid currentUniqueId = this.deviceHandling.CurrentWlanInterface.UniqueId;
            WlanManager.LogMessage(TraceLevel.Info, "connection (id={0}) is being broken", currentUniqueId.ToString());

            Boolean success = false;
            if (this.wlanApiProvider.Loaded)
            {
                success = this.wlanApiProvider.CliWlanDisconnect(currentUniqueId);
            }

            return success;
        }

#endregion

#region AfterDisconnect(IWlanConnection)

        /// <summary>
        /// Lets the connection handler finish a disconnect; its change flags are published through
        /// AsyncUpdate.
        /// </summary>
        public void AfterDisconnect(IWlanConnection connection)
        {
            //
            //	Let's check whether the linkage has been created.
            //
            if (!this.CheckLinked("AfterDisconnect"))
                return;

            this.EnterLock();
            try
            {
                L2WlanManagerChange change = this.connectionHandling.AfterDisconnect(connection);
                this.AsyncUpdate(change);
            }
            finally
            {
                this.ExitLock();
            }
        }

#endregion

#region SetDisconnectReason(IWlanConnection)

        /// <summary>
        /// Stores the disconnect reason for the given connection through the connection handler
        /// under the lock.
        /// </summary>
        public void SetDisconnectReason(IWlanConnection connection, L0DisconnectReason reason)
        {
            //
            //	Let's check whether the linkage has been created.
            //
            if (!this.CheckLinked("SetDisconnectReason"))
                return;

            this.EnterLock();
            try
            {
                this.connectionHandling.SetDisconnectReason(connection, reason);
            }
            finally
            {
                this.ExitLock();
            }
        }

#endregion

#region GetDefaultProfileOptions

        /// <summary>
        /// Delegates directly to the profile handler with no linked check and no lock.
        /// </summary>
        public void GetDefaultProfileOptions(out Boolean preferenceCanBeChanged,
            out Boolean preferred,
            out Boolean autoVpnIsConfigured)
        {
            //
            //	Let's get the settings. 
            //
            this.profileHandling.GetDefaultProfileOptions(out preferenceCanBeChanged, out preferred, out autoVpnIsConfigured);
        }

#endregion

#region LoadWlanSystemProfile

        /// <summary>
        /// Every output is defaulted first, so each early return leaves null or false. The steps
        /// are: require a WLAN device, read the profile XML through the native API if loaded, parse
        /// it into a new WlanSystemProfile, then read the stored options for the same profile name.
        /// True is returned only when all of them are reached.
        /// </summary>
        public Boolean LoadWlanSystemProfile(String profileName, out IL2WlanSystemProfile systemProfile,
            out Boolean supported,
            out Boolean preferenceCanBeChanged,
            out Boolean preferred,
            out Boolean autoVpnIsConfigured)
        {
            systemProfile = null;
            supported = false;
            preferenceCanBeChanged = false;
            preferred = false;
            autoVpnIsConfigured = false;

            if (!this.CheckLinked("LoadWlanSystemProfile"))
                return false;

            String xml = null;

            //
            //  Let's enter the lock.
            //
            this.EnterLock();
            try
            {
                if (!this.deviceHandling.CurrentWlanInterface.Exists)
                {
                    WlanManager.LogMessage(TraceLevel.Warning, "LoadWlanSystemProfile: no WLAN device");
                    return false;
                }

                Guid currentUniqueId = this.deviceHandling.CurrentWlanInterface.UniqueId;

                WlanManager.LogMessage(TraceLevel.Info,
                    "system profile (id={0};name={1}) is being loaded", currentUniqueId.ToString(), profileName);

                Boolean success = false;
                if (this.wlanApiProvider.Loaded)
                {
                    success = this.wlanApiProvider.CliWlanGetProfile(currentUniqueId, profileName, out xml);
                }

                if (!success)
                    return false;

                WlanSystemProfile wlanSystemProfile = new WlanSystemProfile();
                // The profile is passed by ref, so the analyser may replace the instance; it also
                // decides whether the profile is supported.
                this.systemProfileHandling.AnalyseWlanSystemProfile(xml, ref wlanSystemProfile, out supported);
                systemProfile = wlanSystemProfile;

                // Options are read by profile name, independent of whether the parsed profile was
                // supported.
                this.profileHandling.GetProfileOptions(profileName, out preferenceCanBeChanged, out preferred, out autoVpnIsConfigured);
                
                return true;
            }
            finally
            {
                this.ExitLock();
            }
        }

#endregion

#region SaveWlanSystemProfileAndOptions

        /// <summary>
        /// When profileShouldBeUpdated is false, no write is done and success starts as true. When
        /// it is true but the native API is not loaded, success stays false and nothing else runs.
        /// systemProfile is dereferenced for Name and Ssid whenever options are updated, so it must
        /// be non-null then.
        /// </summary>
        public Boolean SaveWlanSystemProfileAndOptions(IL2WlanSystemProfile systemProfile,
            Boolean profileShouldBeUpdated,
            Boolean preferred,
            Boolean autoVpnIsConfigured,
            Boolean optionsShouldBeUpdated)
        {
            if (!this.CheckLinked("SaveWlanSystemProfileAndOptions"))
                return false;

            Boolean success = false;

            //
            //  Let's enter the lock.
            //
            this.EnterLock();
            try
            {
                Boolean connectionProfilesHaveBeenUpdated = false;

                if (!this.deviceHandling.CurrentWlanInterface.Exists)
                {
                    WlanManager.LogMessage(TraceLevel.Warning, "SaveWlanSystemProfileAndOptions: no WLAN device");
                    return false;
                }

                Guid currentUniqueId = this.deviceHandling.CurrentWlanInterface.UniqueId;

                //
                //  Let's check whether the system profile should be updated.
                //
                if (!profileShouldBeUpdated)
                {
                    success = true;
                }
                else
                {
                    //
                    //  Let's provide the xml for the new profile.
                    //
                    String xml = this.systemProfileHandling.ConvertWlanSystemProfileToXml(systemProfile);

                    WlanManager.LogMessage(TraceLevel.Info,
                        "system profile (id={0}) is being saved", currentUniqueId.ToString());

                    if (this.wlanApiProvider.Loaded)
                    {
                        success = wlanApiProvider.CliWlanSetProfile(currentUniqueId, xml, true);
                        // Marked even if the write returns false, so the profile list is refreshed
                        // after any attempted write.
                        connectionProfilesHaveBeenUpdated = true;
                    }
                }

                if (success)
                {
                    if (optionsShouldBeUpdated)
                    {
                        List<String> ssidsToActivateAutoVpn = new List<String>();
                        // The handler may add SSIDs to the list; it also returns change flags that
                        // are published after the optional list write. For example, with
                        // profileShouldBeUpdated false, optionsShouldBeUpdated true and two SSIDs
                        // returned, success starts true and then becomes the result of the list
                        // write.
                        L2WlanManagerChange change = this.profileHandling.UpdateProfileOptions(currentUniqueId,
                            systemProfile.Name,
                            systemProfile.Ssid,
                            preferred,
                            autoVpnIsConfigured,
                            ssidsToActivateAutoVpn);

                        if (ssidsToActivateAutoVpn.Count > 0)
                        {
                            WlanManager.LogMessage(TraceLevel.Info,
                                "system profiles (id={0};count={1}) are being saved",
                                currentUniqueId.ToString(), ssidsToActivateAutoVpn.Count.ToString());

                            if (this.wlanApiProvider.Loaded)
                            {
                                // This result overwrites success, so a failed list write makes the
                                // whole method return false even if the profile write succeeded.
                                success = this.wlanApiProvider.CliWlanSetProfileList(currentUniqueId, ssidsToActivateAutoVpn);
                                connectionProfilesHaveBeenUpdated = true;
                            }
                        }

                        //
                        //  Let's report the update.
                        //
                        this.AsyncUpdate(change);
                    }
                }

                // Refreshes the profile list once, after all writes, instead of after each one.
                if (connectionProfilesHaveBeenUpdated)
                {
                    //
                    //  Let's force the connection profile updating.
                    //
                    this.ForceWlanConnectionProfilesUpdate();
                }
            }
            finally
            {
                this.ExitLock();
            }

            return success;
        }

#endregion

#region DeleteWlanSystemProfile

        /// <summary>
        /// Returns false when unlinked, when no WLAN device exists or when the native API is not
        /// loaded. After a delete attempt the profile updater is forced whatever the result.
        /// </summary>
        public Boolean DeleteWlanSystemProfile(String profileName)
        {
            if (!this.CheckLinked("DeleteWlanSystemProfile"))
                return false;

            Boolean success = false;

            //
            //  Let's enter the lock.
            //
            this.EnterLock();
            try
            {
                if (!this.deviceHandling.CurrentWlanInterface.Exists)
                {
                    WlanManager.LogMessage(TraceLevel.Warning, "DeleteWlanSystemProfile: no WLAN device");
                    return false;
                }

                Guid currentUniqueId = this.deviceHandling.CurrentWlanInterface.UniqueId;

                WlanManager.LogMessage(TraceLevel.Info,
                    "system profile (id={0};name={1}) is being deleted", currentUniqueId.ToString(), profileName);

                if (this.wlanApiProvider.Loaded)
                {
                    success = wlanApiProvider.CliWlanDeleteProfile(currentUniqueId, profileName);

                    //
                    //  Let's force the connection profile updating.
                    //
                    this.ForceWlanConnectionProfilesUpdate();
                }
            }
            finally
            {
                this.ExitLock();
            }

            return success;
        }

#endregion

#region WlanConnectionUpdate

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Known code.")]
        private void WlanConnectionUpdate(Object notUsed)
        {
            this.EnterLock();
            try
            {
                try
                {
                    List<String> ssidOnlyProfiles = new List<String>();
                    L2WlanManagerChange change = this.connectionHandling.WlanConnectionUpdate(
                        this.deviceHandling.CurrentWlanInterface, ssidOnlyProfiles);
                    this.AsyncUpdate(change);

                    List<String> missingProfiles = new List<String>();
                    foreach (String knownSsid in ssidOnlyProfiles)
                    {
                        String definedProfileContent = this.opcoSettingsForWlan.GetDefinedProfileContent(knownSsid);
                        if (!String.IsNullOrEmpty(definedProfileContent))
                        {
                            WlanManager.LogMessage(TraceLevel.Info,
                                "connection profile (SSID={0}) is missing", knownSsid);
                            missingProfiles.Add(definedProfileContent);
                        }
                    }

                    this.SetMissingConnectionProfiles(missingProfiles);
                }
                catch (Exception ex)
                {
                    WlanManager.LogException(ex);
                }
            }
            finally
            {
                this.ExitLock();
            }
        }

        /// <summary>
        /// Called from WlanConnectionUpdate while it holds wlanManagerLock. Does nothing without a
        /// current device. If at least one profile is written successfully, the profile and
        /// connection updaters are forced; an empty list or a failure on every profile leaves
        /// update false and returns.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "WlanManager is a single ton class.")]
        private void SetMissingConnectionProfiles(IEnumerable<String> missingProfiles)
        {
            if (!this.deviceHandling.CurrentWlanInterface.Exists)
                return;

            Guid currentUniqueId = this.deviceHandling.CurrentWlanInterface.UniqueId;

            Boolean update = false;

            foreach (String missingProfile in missingProfiles)
            {
                WlanManager.LogMessage(TraceLevel.Info,
                    "connection profile (id={0}) is being set", currentUniqueId.ToString());

                Boolean success = false;
                if (this.wlanApiProvider.Loaded)
                {
                    // When the native API is not loaded, success stays false for this profile and
                    // it counts as not set.
                    success = this.wlanApiProvider.CliWlanSetProfile(currentUniqueId, missingProfile, true);
                }

                if (success)
                    update = true;
            }

            if (!update)
                return;

            this.ForceWlanConnectionProfilesUpdate();
            this.ForceWlanConnectionsUpdate();
        }

#endregion

#region WlanConnectionProfileUpdate

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Known code.")]
        private void WlanConnectionProfileUpdate(Object notUsed)
        {
            this.EnterLock();
            try
            {
                try
                {
                    L2WlanManagerChange change = this.profileHandling.WlanConnectionProfileUpdate(
                        this.deviceHandling.CurrentWlanInterface);
                    this.AsyncUpdate(change);
                }
                catch (Exception ex)
                {
                    WlanManager.LogException(ex);
                }
            }
            finally
            {
                this.ExitLock();
            }
        }

#endregion

#region WlanThroughputUpdate

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Known code.")]
        private void WlanThroughputUpdate(Object notUsed)
        {
            this.EnterLock();
            try
            {
                try
                {
                    Boolean newConnectionIsDetected;
                    Boolean rightAfterConnectionFinished;
                    this.throughputHandling.WlanThroughputUpdate(this.deviceHandling.CurrentWlanInterface, out newConnectionIsDetected, out rightAfterConnectionFinished);

                    if (!this.throughputHandling.CurrentConnected)
                        return;

                    // Duration uses the handler's own sample ticks, not a fresh tick count as
                    // GetCurrentConnectionData does, so it matches the sampled data values.
                    Int64 currentDuration = this.GetCorrectDuration(this.throughputHandling.CurrentTicks);
                    Int64 currentDataDown = this.throughputHandling.CurrentReceivedData;
                    Int64 currentDataUp = this.throughputHandling.CurrentSentData;
                    Int64 minimumSpeedDown = this.throughputHandling.MinimumReceivedSpeed;
                    Int64 maximumSpeedDown = this.throughputHandling.MaximumReceivedSpeed;
                    Int64 minimumSpeedUp = this.throughputHandling.MinimumSentSpeed;
                    Int64 maximumSpeedUp = this.throughputHandling.MaximumSentSpeed;

                    this.reportingHandling.Update(
                        currentDataDown, currentDataUp,
                        currentDuration,
                        minimumSpeedDown, maximumSpeedDown,
                        minimumSpeedUp, maximumSpeedUp);
                }
                catch (Exception ex)
                {
                    WlanManager.LogException(ex);
                }
            }
            finally
            {
                this.ExitLock();
            }
        }

        /// <summary>
        /// Elapsed ticks since the throughput handler's initial ticks, never negative. For example,
        /// initial 5000 and current 12000 give 7000; initial 5000 and current 4000 give -1000,
        /// which is clamped to 0.
        /// </summary>
        private Int64 GetCorrectDuration(Int64 currentTicks)
        {
            Int64 correctDuration = currentTicks - this.throughputHandling.InitialTicks;
            if (correctDuration < 0)
                correctDuration = 0;

            return correctDuration;
        }

#endregion

#region NotLinkedYet

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Known code.")]
        private void CheckWhetherWlanServiceIsRunning(Object notUsed)
        {
            Boolean lockTaken = false;
            try
            {
                try
                {
                    Monitor.Enter(checkingWhetherWlanServiceIsRunningLock, ref lockTaken);

                    //
                    //  Let's check whether we have already checked.
                    //
                    if (!checkingWhetherWlanServiceIsRunning)
                        return;

                    //
                    //  Let's reset the flag.
                    //
                    checkingWhetherWlanServiceIsRunning = false;

                    //
                    //	Let's notify the user.
                    //
                    WlanManager.LogMessage(TraceLevel.Warning, "WLAN service is NOT in Running status.");
                    this.delegateHandler.AsyncInvoke(this.WlanServiceStartingFinished, false);

                }
                finally
                {
                    if (lockTaken)
                    {
                        //
                        //  Let's exit from the lock.
                        //
                        Monitor.Exit(checkingWhetherWlanServiceIsRunningLock);
                    }
                }
            }
            catch (Exception ex)
            {
                WlanManager.LogException(ex);
            }
        }

#endregion

#region Lock Wrapper

        /// <summary>
        /// Blocks until wlanManagerLock is free; each call site pairs it with ExitLock in a
        /// finally.
        /// </summary>
        private void EnterLock()
        {
            Monitor.Enter(this.wlanManagerLock);
        }

        /// <summary>
        /// Must run on the thread that called EnterLock; Monitor.Exit throws when the calling
        /// thread does not hold the lock.
        /// </summary>
        private void ExitLock()
        {
            Monitor.Exit(this.wlanManagerLock);
        }

#endregion
#region Update Reporting Methods

        /// <summary>
        /// Called with the flags produced by a handler, mostly while wlanManagerLock is held. Zero
        /// means nothing changed and is dropped. Otherwise Changed is handed to the delegate
        /// handler, and the change is logged only when it shares a bit with RelevantLogChange.
        /// </summary>
        internal void AsyncUpdate(L2WlanManagerChange change)
        {
            if (change == 0)
                return;

            //
            //  Let's notify about the change.
            //
            this.delegateHandler.AsyncInvoke(this.Changed, change);

            //
            //	Let's log
            //
            if ((change & WlanManager.RelevantLogChange) == 0)
                return;
            WlanManager.LogMessage(TraceLevel.Info,
                "{0} is updated ({1}).", WlanManager.ModuleName, change.ToString());
        }

#endregion
#region Logging Methods

        /// <summary>
        /// Writes a plain message at the given level to the shared WLAN logger.
        /// </summary>
        internal static void LogMessage(TraceLevel level, String lyric)
        {
            logger.Log(level, lyric);
        }

        /// <summary>
        /// Formatting variant; the lyric is a format string and args fill its placeholders.
        /// </summary>
        internal static void LogMessage(TraceLevel level, String lyric, params Object[] args)
        {
            logger.Log(level, lyric, args);
        }

        /// <summary>
        /// Logs the exception at Error level.
        /// </summary>
        internal static void LogException(Exception ex)
        {
            logger.Log(TraceLevel.Error, ex);
        }

#endregion

#region Misc Methods

        /// <summary>
        /// Guard used at the top of most public methods: logs the calling function's name at Error
        /// level and returns false until LinkToObjects has completed. Virtual, so a subclass can
        /// replace the check.
        /// </summary>
        protected virtual Boolean CheckLinked(String functionName)
        {
            if (!this.Linked)
            {
                WlanManager.LogMessage(TraceLevel.Error, "{0}: not linked yet", functionName);
                return false;
            }

            return true;
        }

#endregion
    }
}
