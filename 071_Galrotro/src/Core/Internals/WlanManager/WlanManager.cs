/*
 * Keeps the list of WLAN connections visible on the current wireless interface and offers connect,
 * disconnect and system-profile operations over the native WLAN API. LinkToObjects must succeed
 * once before anything else. It stores the collaborators and obtains three synchronized updaters
 * whose callbacks (WlanConnectionUpdate, WlanConnectionProfileUpdate, WlanThroughputUpdate)
 * rebuild connections, profiles and throughput figures. Device, profile, throughput and
 * system-profile work is handed to helper objects built in the constructor, several of which get a
 * reference back to this manager. Shared state is read and written under one monitor,
 * wlanManagerLock, and detected changes are raised asynchronously through the Changed event via
 * the delegate handler. Starting the WLAN service is tracked separately by a one-shot timer and a
 * flag under their own lock, so each start attempt ends in a single WlanServiceStartingFinished
 * call, true or false, whichever comes first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;
using Galrotro.ReportingManager;

namespace Galrotro.Core.Internals.WlanManager
{
    #region Class WlanManager

    /// <summary>
    /// Serves both the public IWlanManager and the IL2WlanManager surface. Internal members drive
    /// linking, cleaning and the start and stop of the periodic updates, and are not part of those
    /// interfaces.
    /// </summary>
    internal class WlanManager : IWlanManager, IL2WlanManager
    {
        #region getters / setters

        /// <summary>
        /// True only after a LinkToObjects call has succeeded. It is read under linkedLock, and
        /// LinkToObjects sets the flag last inside the same lock, so a reader never sees it true
        /// while fields are still being assigned.
        /// </summary>
        internal bool Linked
        {
            get { lock(linkedLock) return linked; }
        }

        #endregion

        #region operations

        /// <summary>
        /// One-shot wiring of every collaborator. All arguments are validated and all three
        /// updaters are obtained before any field is assigned. A call that throws therefore leaves
        /// the manager unlinked with every field still null, and it may be retried.
        /// </summary>
        internal void LinkToObjects(IL0SynchronizedUpdaterProvider synchronizedUpdaterProvider,
                                    IL0DelegateHandler delegateHandler, 
                                    IL0OpcoSettings opcoSettings, IL0UserSettings userSettings, 
                                    IWin32IphlpapiDll ipHelperApi, IWin32WlanapiDll wlanProvider,
                                    IL0PrerequisiteTracking prerequisiteTracking, IL0ProcessToServiceCommunicator communicator, 
                                    IL1WlanDeviceAccess wlanDeviceAccess, IGlobalWifi globalWifi)
        {
            // The whole check-and-assign sequence runs under linkedLock, so two concurrent callers
            // cannot both pass the "already linked" test.
            lock (linkedLock)
                {
                // A second call is rejected if the manager is linked or if any collaborator field
                // is already set.
                if (linked ||
                    wlanConnectionsUpdater != null || wlanConnectionProfilesUpdater != null || wlanThroughputUpdater != null ||
                    this.delegateHandler != null ||
                    opcoSettingsForWlan != null || userSettingsForWlan != null ||
                    this.ipHelperApi != null || wlanApiProvider != null ||
                    this.prerequisiteTracking != null || this.communicator != null ||
                    this.wlanDeviceAccess != null || this.globalWifi != null)
                    {
                    throw new InvalidOperationException(string.Format("{0} is already linked!", ModuleName));
                    }
                if (synchronizedUpdaterProvider == null)
                    {
                    throw new ArgumentNullException("synchronizedUpdaterProvider");
                    }
                if (delegateHandler == null)
                    {
                    throw new ArgumentNullException("delegateHandler");
                    }
                if (opcoSettings == null)
                    {
                    throw new ArgumentNullException("opcoSettings");
                    }
                // Only the Wlan sub-objects of the two settings objects are stored, so they must
                // be non-null as well as their parents.
                if (opcoSettings.Wlan == null)
                    {
                    throw new ArgumentException("opcoSettings.Wlan is null");
                    }
                if (userSettings == null)
                    {
                    throw new ArgumentNullException("userSettings");
                    }
                if (userSettings.Wlan == null)
                    {
                    throw new ArgumentException("userSettings.Wlan is null");
                    }
                if (ipHelperApi == null)
                    {
                    throw new ArgumentNullException("ipHelperApi");
                    }
                if (wlanProvider == null)
                    {
                    throw new ArgumentNullException("wlanProvider");
                    }
                if (prerequisiteTracking == null)
                    {
                    throw new ArgumentNullException("prerequisiteTracking");
                    }
                if (communicator == null)
                    {
                    throw new ArgumentNullException("communicator");
                    }
                if (wlanDeviceAccess == null)
                    {
                    throw new ArgumentNullException("wlanDeviceAccess");
                    }
                if (globalWifi == null)
                    {
                    throw new ArgumentNullException("globalWifi");
                    }
                // Each updater is bound to one of this class's update callbacks. A null result is
                // treated as a failure before anything is stored.
                IL0SynchronizedUpdater newWlanConnectionsUpdater =
                    synchronizedUpdaterProvider.GetSynchronizedUpdater(WlanConnectionUpdate);
                if (newWlanConnectionsUpdater == null)
                    {
                    throw new InvalidOperationException("wlanConnectionsUpdater is null");    
                    }
                IL0SynchronizedUpdater newWlanConnectionProfilesUpdater =
                    synchronizedUpdaterProvider.GetSynchronizedUpdater(WlanConnectionProfileUpdate);
                if (newWlanConnectionProfilesUpdater == null)
                    {
                    throw new InvalidOperationException("wlanConnectionProfilesUpdater is null");    
                    }
                IL0SynchronizedUpdater newWlanThroughputUpdater =
                    synchronizedUpdaterProvider.GetSynchronizedUpdater(WlanThroughputUpdate);
                if (newWlanThroughputUpdater == null)
                    {
                    throw new InvalidOperationException("wlanThroughputUpdater is null");    
                    }
                // This point is reached only when every check above has passed, so assignment is
                // all-or-nothing.
                wlanConnectionsUpdater = newWlanConnectionsUpdater;
                wlanConnectionProfilesUpdater = newWlanConnectionProfilesUpdater;
                wlanThroughputUpdater = newWlanThroughputUpdater;
                this.delegateHandler = delegateHandler;
                opcoSettingsForWlan = opcoSettings.Wlan;
                userSettingsForWlan = userSettings.Wlan;
                this.ipHelperApi = ipHelperApi;
                wlanApiProvider = wlanProvider;
                this.prerequisiteTracking = prerequisiteTracking;
                this.communicator = communicator;
                this.wlanDeviceAccess = wlanDeviceAccess;
                this.globalWifi = globalWifi;
                // The flag is set last, after every field is assigned, which is what makes Linked
                // a reliable gate for the other members.
                linked = true;
                LogMessage(TraceLevel.Info, "{0} is linked.", ModuleName);
                }
        }

        /// <summary>
        /// Lock-free subscription. The current delegate is read, a combined delegate is built, and
        /// CompareExchange installs it only if the field still holds the value that was read. If
        /// another thread changed the field in between, CompareExchange returns that newer value
        /// and the loop retries with it. For example, two threads adding handlers at once cannot
        /// overwrite each other's addition.
        /// </summary>
        public event Action<L2WlanManagerChange> Changed
        {
            add
            {
            var initialHandler = changed;
            Action<L2WlanManagerChange> comparand;
            do
            {
                comparand = initialHandler;
                var newHandler = (Action<L2WlanManagerChange>)Delegate.Combine(comparand, value);
                initialHandler = System.Threading.Interlocked.CompareExchange(ref changed, newHandler, comparand);
            }
            while ((object)initialHandler != comparand);
            }
            // Same retry loop with Delegate.Remove. Removing a handler that is not subscribed
            // leaves the list unchanged, and removing the last handler leaves the field null.
            remove
            {
                var initialHandler = changed;
                Action<L2WlanManagerChange> comparand;
                do
                {
                    comparand = initialHandler;
                    var newHandler = (Action<L2WlanManagerChange>)Delegate.Remove(comparand, value);
                    initialHandler = System.Threading.Interlocked.CompareExchange(ref changed, newHandler, comparand);
                }
                while ((object)initialHandler != comparand);
            }
        }

        /// <summary>
        /// Same compare-and-swap subscription scheme as Changed. It is raised by
        /// CheckWlanServiceStatus whenever the tracked service status is Stopped.
        /// </summary>
        public event MisaliaAction WlanServiceStopped
        {
            add
            {
                var initialHandler = wlanServiceStopped;
                MisaliaAction comparand;
                do
                {
                    comparand = initialHandler;
                    var newHandler = (MisaliaAction)Delegate.Combine(comparand, value);
                    initialHandler = System.Threading.Interlocked.CompareExchange(ref wlanServiceStopped, newHandler, comparand);
                }
                while ((object)initialHandler != comparand);
            }
            remove
            {
                var initialHandler = wlanServiceStopped;
                MisaliaAction comparand;
                do
                {
                    comparand = initialHandler;
                    var newHandler = (MisaliaAction)Delegate.Remove(comparand, value);
                    initialHandler = System.Threading.Interlocked.CompareExchange(ref wlanServiceStopped, newHandler, comparand);
                }
                while ((object)initialHandler != comparand);
            }
        }

        /// <summary>
        /// Same compare-and-swap scheme. It is raised with true when the service reaches Running
        /// during a pending start check, and with false when the check timer fires first.
        /// </summary>
        public event Action<bool> WlanServiceStartingFinished
        {
            add
            {
                var initialHandler = wlanServiceStartingFinished;
                Action<bool> comparand;
                do
                {
                    comparand = initialHandler;
                    var newHandler = (Action<bool>)Delegate.Combine(comparand, value);
                    initialHandler = System.Threading.Interlocked.CompareExchange(ref wlanServiceStartingFinished, newHandler, comparand);
                }
                while ((object)initialHandler != comparand);
            }
            remove
            {
                var initialHandler = wlanServiceStartingFinished;
                Action<bool> comparand;
                do
                {
                    comparand = initialHandler;
                    var newHandler = (Action<bool>)Delegate.Remove(comparand, value);
                    initialHandler = System.Threading.Interlocked.CompareExchange(ref wlanServiceStartingFinished, newHandler, comparand);
                }
                while ((object)initialHandler != comparand);
            }
        }

        /// <summary>
        /// Entry point for device-level change notifications. A change sharing no bit with
        /// RelevantWlanChange is dropped. Otherwise the device update runs synchronously on the
        /// caller's thread, and it is still ignored there while device updating is stopped.
        /// </summary>
        internal void HandleChanges(L1WlanDeviceAccessChange change)
        {
            if (!CheckLinked("HandleChanges"))
                return;
            if (0 == (change & RelevantWlanChange))
                return;
            ForceWlanDevicesUpdate();
        }

        /// <summary>
        /// Exceptions from the status check are logged here and not passed back to whoever reported
        /// the status change.
        /// </summary>
        internal void OnWlanServiceStatusChanged()
        {
            if (!CheckLinked("OnWlanServiceStatusChanged"))
                return;
            try
                {
                CheckWlanServiceStatus();
                }
            catch (Exception e)
                {
                LogException(e);
                }
        }

        // interface part ("public" is obliged by the interface)

        public bool IsAllowed
        {
            // Reads the WLAN operator settings directly without a link check. The settings field
            // is null until LinkToObjects has run, so this getter and DisplayName need a linked
            // manager.
            get { return opcoSettingsForWlan.IsAllowed; }
        }

        public bool IsApiLoaded
        {
            // Reports whether the native WLAN API is loaded. Connect, Disconnect and the profile
            // operations return false without calling the API while it is not loaded.
            get { return wlanApiProvider.Loaded; }
        }

        public string DisplayName
        {
            get { return opcoSettingsForWlan.DisplayName; }
        }

        /// <summary>
        /// Set by UpdateDefaultConnection and read by GetCurrentConnection and
        /// GetCurrentInfoForUpdateService. This property is not guarded by wlanManagerLock.
        /// </summary>
        public IL2WlanConnection CurrentWlanConnection
        {
            get;
            set;
        }

        public IL2WlanCurrentInfoHandling CurrentInfoHandling
        {
            get { return currentInfoHandling; }
        }

        public IL2WlanSystemProfileHandling SystemProfileHandling
        {
            get { return systemProfileHandling; }
        }

        /// <summary>
        /// Linear search by exact, case-sensitive name under the lock. It returns the first match,
        /// a live object that later updates may change or invalidate, or null if none matches.
        /// </summary>
        public IL2WlanConnection GetConnection(string connectionName)
        {
            if (!CheckLinked("GetConnection"))
                return null;
            if (connectionName == null)
                {
                throw new ArgumentNullException("connectionName");
                }
            EnterLock();
            try
                {
                foreach (var c in wlanConnections)
                    {
                    if (connectionName == c.Name)
                        {
                        return c;
                        }
                    }
                return null;
                }
            finally
                {
                ExitLock();
                }
        }

        /// <summary>
        /// Replaces the caller's list contents with the current connections. Because this runs
        /// under the lock, the caller gets a consistent list even while an update pass is running.
        /// </summary>
        public void GetConnections(IList<IWlanConnection> connections)
        {
            if (!CheckLinked("GetConnections"))
                return;
            if (connections == null)
                {
                throw new ArgumentNullException("connections");
                }
            EnterLock();
            try
                {
                // Clearing first means any previous contents of the caller's list are discarded
                // even when no connection exists.
                connections.Clear();
                foreach (var c in wlanConnections)
                    {
                    connections.Add(c);
                    }
                }
            finally
                {
                ExitLock();
                }
        }

        /// <summary>
        /// Chooses CurrentWlanConnection and returns the total connection count. When the manager
        /// is not linked or no connection exists, it sets null and returns 0.
        /// </summary>
        public int UpdateDefaultConnection()
        {
            if (!CheckLinked("GetDefaultConnection"))
                {
                CurrentWlanConnection = null;
                return 0;
                }
            EnterLock();
            try
            {
                // 1. count the total number of connections
                int count = wlanConnections.Count;
                if (count < 1)
                {
                    CurrentWlanConnection = null;
                    return count;
                }
                // 2. in case a connection is properly connected, that will be the preferred one
                WlanConnection candidate = null;
                // A Connected entry wins at once. Otherwise the last Connecting or Disconnecting
                // entry seen is kept as candidate. Example: for [A Disconnected, B Connecting, C
                // Disconnecting] nothing is Connected, so C, the last transitional one, becomes
                // current and 3 is returned.
                foreach (var c in wlanConnections)
                    {
                    if (c.Status == ConnectionStatus.Connected)
                        {
                        CurrentWlanConnection = c;
                        return count;
                        }
                    if (c.Status == ConnectionStatus.Connecting || c.Status == ConnectionStatus.Disconnecting)
                        {
                        candidate = c;
                        }
                    }
                // 3. if there is no properly connected connection but the status of some connection is not disconnected, use that one
                if (candidate != null)
                    {
                    CurrentWlanConnection = candidate;
                    return count;
                    }
                // 4. if there is no connection specified, we use the first one (the best one)
                CurrentWlanConnection = wlanConnections[0];
                return count;
            }
            finally
            {
                ExitLock();
            }
        }

        /// <summary>
        /// Delegates to the profile handler under the main lock so the lookup does not overlap a
        /// profile update pass.
        /// </summary>
        public bool ConnectionProfileExists(string connectionProfileName)
        {
            if (!CheckLinked("ConnectionProfileExists"))
                return false;
            if (connectionProfileName == null)
                {
                throw new ArgumentNullException("connectionProfileName");
                }
            EnterLock();
            try
                {
                return profileHandling.ProfileExists(connectionProfileName);
                }
            finally
                {
                ExitLock();
                }
        }

        /// <summary>
        /// Fills the caller's list through the profile handler while holding the main lock.
        /// </summary>
        public void GetConnectionProfiles(IList<IWlanConnectionProfile> connectionProfiles)
        {
            if (!CheckLinked("GetConnectionProfiles"))
                return;
            if (connectionProfiles == null)
                {
                throw new ArgumentNullException("connectionProfiles");
                }
            EnterLock();
            try
                {
                profileHandling.GetConnectionProfiles(connectionProfiles);
                }
            finally
                {
                ExitLock();
                }
        }

        /// <summary>
        /// Used by GetCurrentInfoForUpdateService to tell "no connection" apart from "no interface
        /// at all".
        /// </summary>
        private bool InterfaceExists()
        {
            if (!CheckLinked("InterfaceExists"))
                return false;
            EnterLock();
            try
                {
                return deviceHandling.InterfaceExists();
                }
            finally
                {
                ExitLock();
                }
        }

        /// <summary>
        /// Fills elapsed time, transferred bytes and current speeds from the throughput handler
        /// under the lock.
        /// </summary>
        public void GetCurrentConnectionData(out long duration, out long dataDown, out long dataUp, out long speedDown, out long speedUp)
        {
            // All outputs start at zero. If reading throws, the exception is only logged and the
            // caller gets zeros or the values read before the failure.
            duration = 0;
            dataDown = 0;
            dataUp = 0;
            speedDown = 0;
            speedUp = 0;
            EnterLock();
            try
                {
                try
                    {
                    // Duration is measured from the throughput handler's initial tick count to
                    // now, clamped at zero by GetCorrectDuration.
                    long currentTicks = TickProvider.GetTickCount();
                    duration = GetCorrectDuration(currentTicks);
                    dataDown = throughputHandling.CurrentReceivedData;
                    dataUp = throughputHandling.CurrentSentData;
                    speedDown = throughputHandling.CurrentReceivedSpeed;
                    speedUp = throughputHandling.CurrentSentSpeed;
                    }
                catch (Exception e)
                    {
                    LogException(e);
                    }
                }
            finally
                {
                ExitLock();
                }
        }

        /// <summary>
        /// Returns null unless ProfilesData.Current is set. It also returns null, with a warning,
        /// when CurrentWlanConnection is null or is not a WlanConnection.
        /// </summary>
        public WlanConnection GetCurrentConnection()
        {
            ConnectionPreference preference = ProfilesData.Current;
            if (preference == null)
                return null;
            var wifiConnection = CurrentWlanConnection as WlanConnection;
            if (wifiConnection != null)
                return wifiConnection;
            logger.Log(TraceLevel.Warning, "GetCurrentConnection(): exit => no current connection");
            return null;
        }

        #region prerequisites

        /// <summary>
        /// Builds a fresh status snapshot for the update service from CurrentWlanConnection.
        /// </summary>
        public IL2WlanCurrentInfo GetCurrentInfoForUpdateService()
        {
            // The property is read once into a local, so both branches see the same connection
            // even if another thread replaces it meanwhile.
            IL2WlanConnection connection = CurrentWlanConnection;
            WlanCurrentInfo info = new WlanCurrentInfo();
            if (connection == null)
            {
                info.NoConnection = true;
                // With no connection, the snapshot also records whether a WLAN interface exists at
                // all; that check takes the main lock.
                info.NoInterface = !InterfaceExists();
            }
            else
            {
                info.NoProfile = !connection.HasProfile;
                info.Status = connection.Status;
            }
            return info;
        }

        #endregion

        /// <summary>
        /// Returns the value held by the device handler's current interface wrapper, read under the
        /// lock.
        /// </summary>
        public IWlanInterface GetCurrentInterface()
        {
            if (!CheckLinked("GetCurrentInterface"))
                return null;
            EnterLock();
            try
                {
                return deviceHandling.CurrentWlanInterface.Value;
                }
            finally
                {
                ExitLock();
                }
        }

        /// <summary>
        /// currentDeviceIndex is -1 when the manager is not linked. Otherwise the device handler
        /// fills both the list and the index.
        /// </summary>
        public void GetKnownDevices(IList<string> devices, out int currentDeviceIndex)
        {
            if (!CheckLinked("GetKnownDevices"))
                {
                currentDeviceIndex = -1;
                return;
                }
            EnterLock();
            try
                {
                deviceHandling.GetKnownDevices(devices, out currentDeviceIndex);
                }
            finally
                {
                ExitLock();
                }
        }

        /// <summary>
        /// Reacts to the tracked service status. Stopped raises WlanServiceStopped on every call.
        /// Running completes a pending start check. Any other status, such as a pending state, is
        /// ignored.
        /// </summary>
        public void CheckWlanServiceStatus()
        {
            if (!CheckLinked("CheckWlanServiceStatus"))
                return;
            ServiceControllerStatus status = prerequisiteTracking.WlanServiceStatus;
            // No state is changed for Stopped. The notification repeats each time this method
            // observes the status.
            if (status == ServiceControllerStatus.Stopped)
                {
                LogMessage(TraceLevel.Info, "WLAN service is in Stopped status.");
                delegateHandler.AsyncInvoke(wlanServiceStopped);
                return;
                }
            if (status != ServiceControllerStatus.Running)
                return;
            // A Running status completes the start check only if StartWlanService armed one. The
            // flag is tested and cleared under the same lock as the timer callback, so only one of
            // the two reports a result.
            lock (checkingWhetherWlanServiceIsRunningLock)
                {
                if (!checkingWhetherWlanServiceIsRunning)
                    return;
                // Disarming the timer stops a later false report. If the callback is already
                // queued, it finds the flag cleared and returns.
                checkWhetherWlanServiceIsRunningTimer.Change(Timeout.Infinite, Timeout.Infinite);
                checkingWhetherWlanServiceIsRunning = false;
                LogMessage(TraceLevel.Info, "WLAN service is in Running status.");
                delegateHandler.AsyncInvoke(wlanServiceStartingFinished, true);
                }
        }

        /// <summary>
        /// Begins one start attempt. The flag is raised and a single 10-second timeout is armed
        /// before the communicator is asked to start the service. The outcome arrives later through
        /// WlanServiceStartingFinished.
        /// </summary>
        public void StartWlanService()
        {
            if (!CheckLinked("StartWlanService"))
                return;
            lock (checkingWhetherWlanServiceIsRunningLock)
                {
                // While an attempt is pending, further calls only log a warning and do not ask the
                // communicator again.
                if (checkingWhetherWlanServiceIsRunning)
                {
                    LogMessage
                    (
                    TraceLevel.Warning, "We are already checking whether WLAN service is running."
                    );
                    return;
                }
                checkingWhetherWlanServiceIsRunning = true;
                // A due time of WlanServiceCheckingTimeout with an infinite period makes the timer
                // fire at most once per attempt.
                checkWhetherWlanServiceIsRunningTimer.Change(WlanServiceCheckingTimeout, Timeout.Infinite);
                communicator.StartWlanService();
                }
        }

        /// <summary>
        /// Drops every collected connection and resets the helper handlers in one locked step. It
        /// does not raise Changed, and it runs without a link check.
        /// </summary>
        internal void CleanInternalInformation()
        {
            LogMessage(TraceLevel.Info, "Cleaning of {0} internal information is started.", ModuleName);
            EnterLock();
            // all clears at once
            try
                {
                foreach (var c in wlanConnections)
                    {
                    LogMessage
                        (
                        TraceLevel.Info, "WLAN connection (name={0}) is removed from {1}.", c.Name, ModuleName
                        );
                    // Each connection is invalidated before removal, so callers still holding one
                    // of these objects can detect that it is no longer managed.
                    c.InvalidateObject();
                    }
                wlanConnections.Clear();
                profileHandling.CleanInternalInformation();
                deviceHandling.CleanInternalInformation();
                throughputHandling.CleanInternalInformation();
                }
            finally
                {
                ExitLock();
                LogMessage(TraceLevel.Info, "Cleaning of {0} internal information is finished.", ModuleName);
                }
        }

        internal void StartUpdatingWlanDevices()
        {
            LogMessage(TraceLevel.Info, "Updating of WLAN devices is started.");
            EnterLock();
            try
                {
                wlanDevicesAreBeingUpdated = true;
                // The forced update is queued to the thread pool. It needs wlanManagerLock, so it
                // can only proceed after this method has released it.
                ThreadPool.QueueUserWorkItem
                    (
                    delegate
                        {
                        ForceWlanDevicesUpdate();
                        }
                    );
                }
            finally
                {
                ExitLock();
                }
        }

        /// <summary>
        /// After this, ForceWlanDevicesUpdate, including the calls made through HandleChanges, logs
        /// a warning and does nothing until StartUpdatingWlanDevices runs again.
        /// </summary>
        internal void StopUpdatingWlanDevices()
        {
            LogMessage(TraceLevel.Info, "Updating of WLAN devices is stopped.");
            EnterLock();
            try
                {
                wlanDevicesAreBeingUpdated = false;
                }
            finally
                {
                ExitLock();
                }
        }

        /// <summary>
        /// Asks the device handler what changed. If it requests a full refresh, it forces
        /// throughput, then profiles, then connections updates, and finally raises the device-level
        /// change. Exceptions are logged and not passed on.
        /// </summary>
        private void ForceWlanDevicesUpdate()
        {
            LogMessage(TraceLevel.Info, "Updating of WLAN devices is forced.");
            EnterLock();
            try
                {
                // The flag is checked under the lock, so a stop that completes first makes this
                // run return without touching devices.
                if (!wlanDevicesAreBeingUpdated)
                    {
                    LogMessage(TraceLevel.Warning, "We must currently ignore the message from master device manager.");
                    return;
                    }
                bool updateAll;
                // updateAll is set by the device handler. When it is false, only the device change
                // is raised and the three updaters are left alone.
                L2WlanManagerChange change = deviceHandling.HandleChanges(out updateAll);
                if (updateAll)
                    {
                    ForceWlanThroughputUpdate();
                    ForceWlanConnectionProfilesUpdate();
                    ForceWlanConnectionsUpdate();
                    }
                AsyncUpdate(change);
                }
            catch (Exception e)
                {
                LogException(e);
                }
            finally
                {
                ExitLock();
                }
        }

        /// <summary>
        /// Hands the interval to the connections updater. The updater field is null until
        /// LinkToObjects, so this and the other Start and Stop methods need a linked manager.
        /// </summary>
        internal void StartUpdatingWlanConnections(int millisecondsTimeout)
        {
            LogMessage(TraceLevel.Info, "Updating of WLAN connections is started.");
            wlanConnectionsUpdater.StartUpdating(millisecondsTimeout);
        }

        internal void StopUpdatingWlanConnections()
        {
            LogMessage(TraceLevel.Info, "Updating of WLAN connections is stopped.");
            wlanConnectionsUpdater.StopUpdating();
        }

        /// <summary>
        /// Private trigger used after device changes, missing-profile installation and profile
        /// edits, so the connection list follows those changes.
        /// </summary>
        private void ForceWlanConnectionsUpdate()
        {
            LogMessage(TraceLevel.Verbose, "Updating of WLAN connections is forced.");
            wlanConnectionsUpdater.ForceUpdate();
        }

        internal void StartUpdatingWlanConnectionProfiles(int millisecondsTimeout)
        {
            LogMessage(TraceLevel.Info, "Updating of WLAN profiles is started.");
            wlanConnectionProfilesUpdater.StartUpdating(millisecondsTimeout);
        }

        internal void StopUpdatingWlanConnectionProfiles()
        {
            LogMessage(TraceLevel.Info, "Updating of WLAN profiles is stopped.");
            wlanConnectionProfilesUpdater.StopUpdating();
        }

        /// <summary>
        /// Called after every system-profile save, list change or deletion, so the cached profiles
        /// track what the API now holds.
        /// </summary>
        private void ForceWlanConnectionProfilesUpdate()
        {
            LogMessage(TraceLevel.Verbose, "Updating of WLAN profiles is forced.");
            wlanConnectionProfilesUpdater.ForceUpdate();
        }

        internal void StartUpdatingWlanThroughput(int millisecondsTimeout)
        {
            LogMessage(TraceLevel.Info, "Updating of WLAN throughput is started.");
            wlanThroughputUpdater.StartUpdating(millisecondsTimeout);
        }

        internal void StopUpdatingWlanThroughput()
        {
            LogMessage(TraceLevel.Info, "Updating of WLAN throughput is stopped.");
            wlanThroughputUpdater.StopUpdating();
        }

        /// <summary>
        /// Only triggered from a device refresh that requests a full update.
        /// </summary>
        private void ForceWlanThroughputUpdate()
        {
            LogMessage(TraceLevel.Verbose, "Updating of WLAN throughput is forced.");
            wlanThroughputUpdater.ForceUpdate();
        }

        /// <summary>
        /// Connects the current interface using the connection's profile name. It returns false
        /// when the manager is not linked, the connection has no profile, no interface exists, or
        /// the API is not loaded. Otherwise it returns the API call's result.
        /// </summary>
        public bool Connect(IWlanConnection connection)
        {
            if (!CheckLinked("Connect"))
                return false;
            // The argument must also implement IL2WlanConnection; any other IWlanConnection makes
            // the cast throw InvalidCastException.
            if (connection == null || ((IL2WlanConnection)connection).Profile == null)
            {
                LogMessage(TraceLevel.Warning, "Connect: wrong WLAN objects");
                return false;
            }
            if (!deviceHandling.CurrentWlanInterface.Exists)
            {
                LogMessage(TraceLevel.Warning, "Connect: no WLAN device");
                return false;
            }
            Guid interfaceId = deviceHandling.CurrentWlanInterface.UniqueId;
            string profileName = ((IL2WlanConnection)connection).Profile.Name;
            LogMessage(TraceLevel.Info, "connection (id={0};name={1}) is being established", interfaceId, profileName);
            bool rc = false;
            if (wlanApiProvider.Loaded)
            {
                rc = wlanApiProvider.CliWlanConnect(interfaceId, profileName);
            }
            return rc;
        }

        /// <summary>
        /// Disconnects whatever the current interface is connected to. The connection argument is
        /// not consulted.
        /// </summary>
        public bool Disconnect(IWlanConnection connection)
        {
            if (!CheckLinked("Disconnect"))
                return false;
            if (!deviceHandling.CurrentWlanInterface.Exists)
            {
                LogMessage(TraceLevel.Warning, "Disconnect: no WLAN device");
                return false;
            }
            Guid interfaceId = deviceHandling.CurrentWlanInterface.UniqueId;
            LogMessage(TraceLevel.Info, "connection (id={0}) is being broken", interfaceId);
            bool rc = false;
            if (wlanApiProvider.Loaded)
            {
                rc = wlanApiProvider.CliWlanDisconnect(interfaceId);
            }
            return rc;
        }

        /// <summary>
        /// Reads the profile XML through the API while holding the lock, then parses it outside the
        /// lock. It returns false with a null profile when the API is not loaded or the read fails.
        /// </summary>
        public bool LoadWlanSystemProfile(string profileName, out IL2WlanSystemProfile systemProfile)
        {
            if (!CheckLinked("LoadWlanSystemProfile"))
                {
                systemProfile = null;
                return false;
                }
            // Declared outside the try block so the XML read under the lock is still available for
            // parsing after the lock is released.
            string profileXml = null;
            EnterLock();
            try
            {
                Guid interfaceId = deviceHandling.CurrentWlanInterface.UniqueId;
                LogMessage(TraceLevel.Info, "system profile (id={0};name={1}) is being loaded", interfaceId,  profileName);
                bool rc = false;
                if (wlanApiProvider.Loaded)
                {
                    rc = wlanApiProvider.CliWlanGetProfile(interfaceId, profileName, out profileXml);
                }
                if (!rc)
                {
                    systemProfile = null;
                    return false;
                }
            }
            finally
            {
                ExitLock();
            }
            // The parser receives the new object by ref and may replace it; whatever it leaves
            // there is returned.
            var ourProfile = new WlanSystemProfile();
            systemProfileHandling.AnalyseWlanSystemProfile(profileXml, ref ourProfile);
            systemProfile = ourProfile;
            return true;
        }

        public bool SaveWlanSystemProfile(IL2WlanSystemProfile systemProfile, bool autoVpn)
        {
            if (!CheckLinked("SaveWlanSystemProfile"))
                return false;
            // 1. externalization
            string profileXml = systemProfileHandling.ConvertWlanSystemProfileToXml(systemProfile);
            // 2. saving
            bool rc = false;
            // The XML was produced before the lock is taken. Under the lock, the API save, the
            // user-profile registration and the forced profile refresh all run. The registration
            // and refresh happen even when the API save fails, and only the save result is
            // returned.
            EnterLock();
            try
            {
                Guid interfaceId = deviceHandling.CurrentWlanInterface.UniqueId;
                LogMessage(TraceLevel.Info, "system profile (id={0}) is being saved", interfaceId);
                if (wlanApiProvider.Loaded)
                {
                    rc = wlanApiProvider.CliWlanSetProfile(interfaceId, profileXml, true);
                }
                // 3. profile update on API level (API => DLL)
                profileHandling.AddWlanUserProfile(interfaceId, systemProfile.Ssid, autoVpn);
                ForceWlanConnectionProfilesUpdate();
            }
            finally
            {
                ExitLock();
            }
            return rc;
        }

        /// <summary>
        /// Passes the whole ordered name list to the API and then refreshes the cached profiles,
        /// whatever the API result. A null list throws when its Count is read for the log; the
        /// finally still releases the lock.
        /// </summary>
        public bool SetWlanSystemProfileList(IList<string> profileNames)
        {
            if (!CheckLinked("SetWlanSystemProfileList"))
                return false;
            bool rc = false;
            EnterLock();
            try
                {
                Guid interfaceId = deviceHandling.CurrentWlanInterface.UniqueId;
                LogMessage(TraceLevel.Info, "system profiles (id={0};count={1}) are being saved", interfaceId,  profileNames.Count);
                if (wlanApiProvider.Loaded)
                    {
                    rc = wlanApiProvider.CliWlanSetProfileList(interfaceId, profileNames);
                    }
                ForceWlanConnectionProfilesUpdate();
                }
            finally
                {
                ExitLock();
                }
            return rc;
        }

        /// <summary>
        /// Deletes one profile on the current interface and forces a profile refresh whether or not
        /// the deletion succeeded. It returns only the API result.
        /// </summary>
        public bool DeleteWlanSystemProfile(string profileName)
        {
            if (!CheckLinked("DeleteWlanSystemProfile"))
                return false;
            // 1. profile deletion
            bool rc = false;
            EnterLock();
            try
                {
                Guid interfaceId = deviceHandling.CurrentWlanInterface.UniqueId;
                LogMessage(TraceLevel.Info, "system profile (id={0};name={1}) is being deleted", interfaceId, profileName);
                if (wlanApiProvider.Loaded)
                    {
                    rc = wlanApiProvider.CliWlanDeleteProfile(interfaceId, profileName);
                    }
                // 2. profiles update on L1 level (DLL => L1)
                ForceWlanConnectionProfilesUpdate();
                }
            finally
                {
                ExitLock();
                }
            return rc;
        }

        /// <summary>
        /// Pure delegation with no link check and no lock.
        /// </summary>
        public bool IsSupportedProfile(IL2WlanSystemProfile systemProfile)
        {
            return systemProfileHandling.IsSupportedProfile(systemProfile);
        }

        #endregion

        #region other members

        // this method should be called asynchronously
        // - it can block until timeout

        private void WlanConnectionUpdate(object notUsed)
        {
            // Updater callback that rebuilds wlanConnections from the API's available-network
            // list. It filters unusable entries, removes duplicates, drops profiled entries
            // unknown to the profile handler, reuses matching known connections or creates new
            // ones, removes vanished ones and raises the combined change. The whole pass runs
            // under the main lock.
            EnterLock();
            try
                {
                try
                    {
                    // initialization of local fields
                    var newProfilesFound = new List<string>();
                    // The list is reused between passes and cleared first. With no interface or no
                    // API, it stays empty, and every known connection is then removed in step 4.
                    wifiAvailableNetworks.Clear();
                    // 2. get a list of Win32 WLAN available networks
                    if (deviceHandling.CurrentWlanInterface.Exists && wlanApiProvider.Loaded)
                    {
                        wlanApiProvider.CliWlanGetAvailableNetworkList(deviceHandling.CurrentWlanInterface.UniqueId, true, true, wifiAvailableNetworks);
                    }
                    // 3. updating of L1 connections using results of API call
                    L2WlanManagerChange change = 0;
                    // Invariant during the loop: the first knownConnectionCount entries of
                    // wlanConnections are known connections not yet matched. Matched ones are
                    // moved behind them and new ones appended, so whatever remains at the front at
                    // the end has disappeared.
                    int knownConnectionCount = wlanConnections.Count;                               // local cache
                    int index = 0;
                    // index advances only when an entry is kept. A removal at index shifts the
                    // next entry into that slot, so it must not advance.
                    while (index < wifiAvailableNetworks.Count)
                        {
                        // 3.1. get own information about a visible connection
                        IWin32WlanAvailableNetwork wifiNetwork = wifiAvailableNetworks[index];
                        WifiNetworkInfo info = GetWifiNetworkInfo(wifiNetwork);
                        // Entries that are not connectable, or have neither a usable profile name
                        // nor a non-wildcard SSID, are discarded outright.
                        if (!info.Usable)
                        {
                            wifiAvailableNetworks.RemoveAt(index);
                        }
                        else
                        {
                            // 3.4. duplicity check
                            // - in case a candidate - later in the visible list - match with ours one, we skip it forever
                            bool restart = true;
                            // Compares the current winner against every later entry. When a later
                            // entry takes over as winner, scanning restarts from index + 1 so the
                            // new winner is also checked against entries already passed.
                            while (restart)
                            {
                                restart = false;
                                // The loop header has no increment. scan moves forward only for
                                // preference 1, because a removal at scan shifts the next entry
                                // into place.
                                for (int scan = index + 1; scan < wifiAvailableNetworks.Count; )
                                {
                                    IWin32WlanAvailableNetwork wifiNetworkSc = wifiAvailableNetworks[scan];
                                    WifiNetworkInfo infoSc = GetWifiNetworkInfo(wifiNetworkSc);
                                    // ReSharper disable InconsistentNaming
                                    if (!infoSc.Usable)
                                    {
                                        wifiAvailableNetworks.RemoveAt(scan);
                                    }
                                    else
                                    {
                                        // ReSharper restore InconsistentNaming
                                        bool sameProfile = info.HasProfile == infoSc.HasProfile;
                                        // ReSharper disable InconsistentNaming
                                        bool sameSsid = info.HasSsid == infoSc.HasSsid;
                                        // ReSharper restore InconsistentNaming
                                        bool sameConnected = wifiNetwork.Connected == wifiNetworkSc.Connected;
                                        // Preference 1 means the two entries are different
                                        // networks and both are kept. 2 means the later entry is a
                                        // duplicate and is dropped. 3 means the later entry
                                        // replaces the current winner.
                                        int preference = 0;
                                        // Both entries have profiles. Different profile names mean
                                        // different networks. For the same name, a connected entry
                                        // wins. Failing that, SSID presence breaks the tie in
                                        // favour of the current entry when both match or when it
                                        // has an SSID.
                                        if (sameProfile  &&  info.HasProfile)
                                        {
                                            if (wifiNetwork.ProfileName != wifiNetworkSc.ProfileName)
                                            {
                                                preference = 1;
                                            }
                                            else
                                            {
                                                if (!sameConnected)
                                                {
                                                    preference = wifiNetwork.Connected ? 2 : 3;
                                                }
                                                else
                                                {
                                                    if (sameSsid)
                                                    {
                                                        preference = 2;
                                                    }
                                                    else
                                                    {
                                                        // true -> profile; false -> ssid
                                                        if (info.HasSsid)
                                                        {
                                                            preference = 2;
                                                        }
                                                        else
                                                        {
                                                            preference = 3;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else    // at least one candidate has no profile
                                        {
                                            // At least one entry lacks a profile, so identity is
                                            // the SSID. Entries differ unless both have an SSID
                                            // and the SSIDs are equal. Among equals, connected
                                            // wins, then the current entry wins if profile
                                            // presence matches or if it has a profile.
                                            if (!sameSsid  ||  !info.HasSsid  ||  wifiNetwork.Ssid != wifiNetworkSc.Ssid)
                                            {
                                                preference = 1;
                                            }
                                            else
                                            {
                                                if (!sameConnected)
                                                {
                                                    preference = wifiNetwork.Connected ? 2 : 3;
                                                }
                                                else
                                                {
                                                    if (sameProfile)
                                                    {
                                                        preference = 2;
                                                    }
                                                    else
                                                    {
                                                        // true -> ssid; false -> profile
                                                        if (info.HasProfile)
                                                        {
                                                            preference = 2;
                                                        }
                                                        else
                                                        {
                                                            preference = 3;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // Example: the current entry has profile Home, SSID Net,
                                        // not connected, and the later one has the same profile
                                        // and is connected. The profile branch finds differing
                                        // Connected values with the current entry not connected,
                                        // so preference is 3 and the later one becomes the winner.
                                        switch (preference)
                                        {
                                            case 1:
                                                ++scan;
                                                break;
                                            case 2:
                                                wifiAvailableNetworks.RemoveAt(scan);
                                                break;
                                            case 3:
                                                // The winner's network data and info move to the
                                                // later entry. The list slot at index keeps the
                                                // earlier object, while the locals below use the
                                                // winner.
                                                wifiNetwork = wifiNetworkSc;
                                                info = infoSc;
                                                wifiAvailableNetworks.RemoveAt(scan);
                                                restart = true;
                                                break;
                                        }
                                        // Leaving the for loop here lets the outer while restart
                                        // the scan for the new winner.
                                        if (restart)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            // 3.5. syntax check
                            WlanConnectionProfile connectionProfile = null;
                            // The connection name is the profile name when a profile exists,
                            // otherwise the SSID.
                            string connectionName = wifiNetwork.Ssid;
                            if (wifiNetwork.HasProfile)
                            {
                                connectionName = wifiNetwork.ProfileName;
                                connectionProfile = profileHandling.GetConnectionProfile(connectionName);
                                // A profiled entry whose profile the handler does not know is
                                // removed without advancing index, so no connection is built for
                                // it.
                                if (connectionProfile == null)
                                {
                                    wifiAvailableNetworks.RemoveAt(index);
                                    continue;
                                }
                            }
                            // 3.6. existing connection check
                            WlanConnection connection = null;
                            // Only the unmatched front section is searched. A match needs the same
                            // name and either no profile on both sides or profiles comparing equal
                            // with ==. The matched connection is pulled out here and re-added at
                            // the end of this iteration.
                            for (int scan = 0; scan < knownConnectionCount; scan++)
                            {
                                WlanConnection knownConnection = wlanConnections[scan];
                                if (connectionName != knownConnection.Name ||
                                    !((connectionProfile == null && knownConnection.Profile == null) ||
                                      (connectionProfile != null && knownConnection.Profile != null && connectionProfile == knownConnection.Profile))
                                   )
                                {
                                    continue;
                                }
                                connection = knownConnection;
                                // Example: known [A, B, C] with B visible. B is found at scan 1
                                // and removed, leaving [A, C] with a count of 2, and is later
                                // appended as [A, C, B].
                                wlanConnections.RemoveAt(scan);
                                knownConnectionCount--;
                                break;
                            }
                            // 3.7. auxiliary code
                            ConnectionStatus status = ConnectionStatus.Disconnected;
                            // The API report only yields Connected or Disconnected here.
                            // Connecting and Disconnecting come from elsewhere and are handled by
                            // SetWlanConnectionStatus.
                            if (wifiNetwork.Connected)
                            {
                                status = ConnectionStatus.Connected;
                            }
                            int signalQuality = wifiNetwork.SignalQuality;
                            bool securityEnabled = wifiNetwork.SecurityEnabled;
                            L2WlanConnectionType connectionType;
                            // BSS types other than independent and infrastructure map to Any.
                            switch (wifiNetwork.BssType)
                            {
                                case Win32Dot11BssType.Independent:
                                    connectionType = L2WlanConnectionType.Independent;
                                    break;
                                case Win32Dot11BssType.Infrastructure:
                                    connectionType = L2WlanConnectionType.Infrastracture;
                                    break;
                                default:
                                    connectionType = L2WlanConnectionType.Any;
                                    break;
                            }
                            L2WlanAuthenticationType authenticationType;
                            // Both 802.1X and RSNA map to NoAuthOverEth. Unlisted algorithms map
                            // to Any.
                            switch (wifiNetwork.AuthAlgorithm)
                            {
                                case Win32Dot11AuthAlgorithm.Open:
                                    authenticationType = L2WlanAuthenticationType.Open;
                                    break;
                                case Win32Dot11AuthAlgorithm.SharedKey:
                                    authenticationType = L2WlanAuthenticationType.SharedKey;
                                    break;
                                case Win32Dot11AuthAlgorithm.Wpa:
                                    authenticationType = L2WlanAuthenticationType.Wpa;
                                    break;
                                case Win32Dot11AuthAlgorithm.RsnaPsk:
                                    authenticationType = L2WlanAuthenticationType.WpaPsk;
                                    break;
                                case Win32Dot11AuthAlgorithm.Ieee80211_1x:
                                case Win32Dot11AuthAlgorithm.Rsna:
                                    authenticationType = L2WlanAuthenticationType.NoAuthOverEth;
                                    break;
                                default:
                                    authenticationType = L2WlanAuthenticationType.Any;
                                    break;
                            }
                            L2WlanEncryptionType encryptionType;
                            // Unlisted cipher algorithms map to Any.
                            switch (wifiNetwork.CipherAlgorithm)
                            {
                                case Win32Dot11CipherAlgorithm.None:
                                    encryptionType = L2WlanEncryptionType.None;
                                    break;
                                case Win32Dot11CipherAlgorithm.Wep:
                                    encryptionType = L2WlanEncryptionType.Wep;
                                    break;
                                case Win32Dot11CipherAlgorithm.Tkip:
                                    encryptionType = L2WlanEncryptionType.Tkip;
                                    break;
                                case Win32Dot11CipherAlgorithm.Ccmp:
                                    encryptionType = L2WlanEncryptionType.Ccmp;
                                    break;
                                default:
                                    encryptionType = L2WlanEncryptionType.Any;
                                    break;
                            }
                            // 3.8. creation of a connection object
                            if (connection == null)
                            {
                                connection = CreateWlanConnection
                                    (
                                    connectionName,
                                    status, connectionProfile, signalQuality, securityEnabled,
                                    connectionType, authenticationType, encryptionType
                                    );
                                // When no object is produced, the entry stays in the available
                                // list and is skipped without joining wlanConnections.
                                if (connection == null)
                                {
                                    ++index;
                                    continue;
                                }
                                // A newly seen connection with no profile is remembered so step 6
                                // can try to install a profile for it.
                                change |= L2WlanManagerChange.Added;
                                LogMessage(TraceLevel.Info, "connection (name={0}) is added", connectionName);
                                if (null == connectionProfile)
                                {
                                    newProfilesFound.Add(connectionName);
                                }
                            }
                            // 3.9. data update
                            ConnectionStatus oldStatus = connection.Status;
                            int oldSignalQuality = connection.SignalQuality;
                            bool oldSecurityEnabled = connection.SecurityEnabled;
                            // Only fields whose reported value differs are written back, and each
                            // difference adds its own change flag to the combined result.
                            if (oldStatus != status)
                            {
                                SetWlanConnectionStatus(connection, status);
                                change |= L2WlanManagerChange.ConnectionStatusChanged;
                                LogMessage
                                    (
                                    TraceLevel.Info,
                                    "connection (name={0}) status is changed ({1} -> {2})",
                                    connectionName, oldStatus, status
                                    );
                            }
                            if (oldSignalQuality != signalQuality)
                            {
                                SetWlanConnectionSignalQuality(connection, signalQuality);
                                change |= L2WlanManagerChange.ConnectionSignalQualityChanged;
                            }
                            if (oldSecurityEnabled != securityEnabled)
                            {
                                SetWlanConnectionSecurityEnabled(connection, securityEnabled);
                                change |= L2WlanManagerChange.ConnectionSecurityChanged;
                                LogMessage
                                    (
                                    TraceLevel.Info,
                                    "connection (name={0}) security is changed ({1} -> {2})",
                                    connectionName, oldSecurityEnabled, securityEnabled
                                    );
                            }
                            // 3.10. post-processing
                            wlanConnections.Add(connection);
                            // The connection, whether reused or new, now sits after the unmatched
                            // known section, which keeps the front-section invariant.
                            ++index;
                        }
                    }
                    // 4. removal of disappeared connections
                    while (knownConnectionCount > 0)
                    {
                        // Continuing the example above: after the scan, the list is [A, C, B, D]
                        // with a count of 2, so A and C are invalidated and removed from index 0,
                        // leaving [B, D].
                        change |= L2WlanManagerChange.Removed;
                        LogMessage(TraceLevel.Info, "connection (name={0}) is removed", wlanConnections[0].Name);
                        wlanConnections[0].InvalidateObject();
                        wlanConnections.RemoveAt(0);
                        knownConnectionCount--;
                    }
                    // 5. call of event handlers
                    AsyncUpdate(change);
                    // 6. setting saved profiles
                    var missingProfiles = new List<string>();
                    // Each new unprofiled connection is looked up in the operator settings. Names
                    // with no configured profile are skipped, and the rest are handed to
                    // SetMissingConnectionProfiles.
                    foreach (string connectionName in newProfilesFound)
                        {
                        string profileName = OpcoSettings.GetWlanProfileFromOpcoFile(connectionName);
                        if (string.IsNullOrEmpty(profileName))
                            continue;
                        LogMessage
                            (
                            TraceLevel.Info,
                            "connection profile (name={0}) is missing", connectionName
                            );
                        missingProfiles.Add(profileName);
                        }
                    SetMissingConnectionProfiles(missingProfiles);
                    }
                    catch (Exception e)
                        {
                        // Any failure in the pass is logged and not passed on. The finally still
                        // releases the lock.
                        LogException(e);
                        }
            }
            finally
                {
                ExitLock();
                }
        }

        /// <summary>
        /// Installs each given profile on the current interface through the API. Only if at least
        /// one install succeeds are profiles and then connections refreshed, so a run where every
        /// install fails changes nothing.
        /// </summary>
        private void SetMissingConnectionProfiles(IEnumerable<string> missingProfiles)
        {
            if (!deviceHandling.CurrentWlanInterface.Exists)
                return;
            Guid interfaceId = deviceHandling.CurrentWlanInterface.UniqueId;
            bool someOkay = false;
            foreach (string profile in missingProfiles)
                {
                    LogMessage(TraceLevel.Info, "connection profile (id={0}) is being set", interfaceId);
                    bool okay = false;
                    if (wlanApiProvider.Loaded)
                        {
                        // Each string is passed in the same argument position that
                        // SaveWlanSystemProfile fills with profile XML.
                        okay = wlanApiProvider.CliWlanSetProfile(interfaceId, profile, true);
                        }
                    if (okay)
                    {
                        someOkay = true;
                    }
                }
            if (!someOkay)
            {
                return;
            }
            ForceWlanConnectionProfilesUpdate();
            ForceWlanConnectionsUpdate();
        }

        // this method should be called asynchronously
        // - it can block until timeout

        private void WlanConnectionProfileUpdate(object notUsed)
        {
            // Updater callback for profiles. The profile handler compares against the current
            // interface and returns what changed, and that result is raised through AsyncUpdate.
            EnterLock();
            try
                {
                try
                    {
                    L2WlanManagerChange change = profileHandling.WlanConnectionProfileUpdate(deviceHandling.CurrentWlanInterface);
                    AsyncUpdate(change);
                    }
                catch (Exception e)
                    {
                    LogException(e);
                    }
                }
            finally
                {
                ExitLock();
                }
        }

        /// <summary>
        /// Updater callback for throughput. It refreshes the handler's counters and, only while
        /// connected, pushes totals, duration and minimum and maximum speeds into WlanUsage.
        /// </summary>
        private void WlanThroughputUpdate(object notUsed)
        {
            EnterLock();
            try
                {
                try
                    {
                    bool initLogger, flushLogger;
                    throughputHandling.WlanThroughputUpdate(deviceHandling.CurrentWlanInterface, out initLogger, out flushLogger);
                    // When the handler reports no connection, usage is left as it is and nothing
                    // is raised.
                    if (!throughputHandling.CurrentConnected)
                        return;
                    long duration = GetCorrectDuration(throughputHandling.CurrentTicks);
                    long dataDown = throughputHandling.CurrentReceivedData;
                    long dataUp = throughputHandling.CurrentSentData;
                    long minDataDown = throughputHandling.MinimumReceivedSpeed;
                    long maxDataDown = throughputHandling.MaximumReceivedSpeed;
                    long minDataUp = throughputHandling.MinimumSentSpeed;
                    long maxDataUp = throughputHandling.MaximumSentSpeed;
                    // Argument order is received data, sent data, duration, then the maximum
                    // received and sent speeds, then the minimum ones; the values were read in a
                    // different order above.
                    WlanUsage.UpdateCurrentWlanUsage(dataDown, dataUp, duration, maxDataDown, maxDataUp, minDataDown, minDataUp);
                    }
                catch (Exception e)
                    {
                    LogException(e);
                    }
                }
            finally
                {
                ExitLock();
                }
        }

        /// <summary>
        /// Elapsed ticks since the handler's initial tick, never negative. Example: current 12000
        /// and initial 7000 give 5000, while current 5000 and initial 7000 give -2000, clamped to
        /// 0.
        /// </summary>
        private long GetCorrectDuration(long currentTicks)
        {
            long duration = currentTicks - throughputHandling.InitialTicks;
            if (duration < 0)
            {
                duration = 0;
            }
            return duration;
        }

        /// <summary>
        /// Classifies one API entry. It is usable only if connectable and it has either a profile
        /// with a non-empty name or a non-wildcard, non-empty SSID.
        /// </summary>
        private WifiNetworkInfo GetWifiNetworkInfo(IWin32WlanAvailableNetwork wifiNetwork)
        {
            WifiNetworkInfo info = default(WifiNetworkInfo);
            info.Usable = false;                            // mandatory (irrespective of option)
            info.HasProfile = false;
            info.HasSsid = false;
            // A non-connectable entry returns with every flag false, whatever its profile or SSID.
            if (!wifiNetwork.Connectable)                   // option
                {
                return info;
                }
            info.HasProfile = wifiNetwork.HasProfile && !string.Empty.Equals(wifiNetwork.ProfileName);
            info.HasSsid = !wifiNetwork.WildcardSsid && !string.Empty.Equals(wifiNetwork.Ssid);
            // Example: a connectable entry with an empty profile name and SSID Net that is not a
            // wildcard gives HasProfile false, HasSsid true, and Usable true.
            info.Usable = info.HasProfile || info.HasSsid;
            return info;
        }

        /// <summary>
        /// Logs the creation parameters, with the profile shown only as present or absent. It then
        /// builds a QosWlanConnection when the configured QoS algorithm is Win32Like, and a plain
        /// WlanConnection otherwise.
        /// </summary>
        private WlanConnection CreateWlanConnection(string name, ConnectionStatus status, WlanConnectionProfile profile, int signalQuality, bool securityEnabled, L2WlanConnectionType connectionType, L2WlanAuthenticationType authenticationType, L2WlanEncryptionType encryptionType)
        {
            LogMessage(TraceLevel.Info, "WC: created (name={0};status={1};profile={2};quality={3};security={4};type={5};auth={6};encr={7})",
                name, status, (profile == null) ? false : true,
                signalQuality, securityEnabled, connectionType, authenticationType, encryptionType);
            if (OpcoSettings.Profile.AlwaysBestConnected.Qos.Algorithm == L0QosAlgorithm.Win32Like)
                {
                return new QosWlanConnection
                    (
                    this,
                    globalWifi,
                    name, status, profile, signalQuality, securityEnabled,
                    connectionType, authenticationType, encryptionType
                    );
                }
            return new WlanConnection
                (
                this,
                globalWifi,
                name, status, profile, signalQuality, securityEnabled,
                connectionType, authenticationType, encryptionType
                );
        }

        private void SetWlanConnectionStatus(WlanConnection connection, ConnectionStatus status)
        {
            if (connection == null)
                {
                LogMessage(TraceLevel.Warning, "SetWlanConnectionStatus: wrong connection");
                return;
                }
            // Disconnecting is kept until Connected arrives. Example: a connection marked
            // Disconnecting that a scan reports Disconnected keeps Disconnecting, while a
            // Connecting one reported Disconnected becomes Disconnected.
            if (status == ConnectionStatus.Connected  ||  ConnectionStatus.Disconnecting != connection.Status)
                {
                connection.Status = status;
                }
        }

        private void SetWlanConnectionSignalQuality(WlanConnection connection, int signalQuality)
        {
            if (connection == null)
            {
                LogMessage(TraceLevel.Warning, "SetWlanConnectionStatus: wrong connection");
                return;
            }
            // Delegates to the connection's own setter. A null connection is only logged.
            connection.SetSignalQuality(signalQuality);
        }

        private void SetWlanConnectionSecurityEnabled(WlanConnection connection, bool securityEnabled)
        {
            if (connection == null)
            {
                LogMessage(TraceLevel.Warning, "SetWlanConnectionStatus: wrong connection");
                return;
            }
            connection.SetSecurityEnabled(securityEnabled);
        }

        /// <summary>
        /// Timer callback reached when the service did not report Running within the timeout. Under
        /// the shared lock it completes the pending check with false, unless CheckWlanServiceStatus
        /// already completed it.
        /// </summary>
        private void CheckWhetherWlanServiceIsRunning(object notUsed)
        {
            try
                {
                lock (checkingWhetherWlanServiceIsRunningLock)
                    {
                    if (!checkingWhetherWlanServiceIsRunning)
                        return;
                    
                    checkingWhetherWlanServiceIsRunning = false;
                    LogMessage(TraceLevel.Warning, "WLAN service is NOT in Running status.");
                    delegateHandler.AsyncInvoke(wlanServiceStartingFinished, false);
                    }
                }
            catch (Exception e)
                {
                LogException(e);
                }
        }

        /// <summary>
        /// Monitor locks are re-entrant, so a method holding the lock can call others that take it
        /// again on the same thread. Each EnterLock in this class is paired with ExitLock in a
        /// finally.
        /// </summary>
        private void EnterLock()
        {
            Monitor.Enter(wlanManagerLock);
        }

        private void ExitLock()
        {
            Monitor.Exit(wlanManagerLock);
        }

        /// <summary>
        /// None raises nothing. Any other value is delivered to Changed through the delegate
        /// handler's AsyncInvoke and logged only when it shares a bit with RelevantLogChange.
        /// </summary>
        internal void AsyncUpdate(L2WlanManagerChange change)
        {
            if (L2WlanManagerChange.None == change)
            {
                return;
            }
            delegateHandler.AsyncInvoke(changed, change);
            if (0 == (change & RelevantLogChange))
            {
                return;
            }
            LogMessage(TraceLevel.Info, "{0} is updated ({1}).", ModuleName, change);
        }

        // these methods allows for wrapper implementations of logging, tracing, debugging
        // - just replace the implementation by the desired one

        internal static void LogMessage(TraceLevel level, string lyric)
        {
            logger.Log(level, lyric);
        }

        internal static void LogMessage(TraceLevel level, string lyric, params object[] args)
        {
            logger.Log(level, lyric, args);
        }

        internal static void LogException(Exception ex)
        {
            logger.Log(TraceLevel.Error, ex);
        }

        /// <summary>
        /// Gate used by most public and internal operations. The name is only used in the error
        /// log, and callers fall back to a default result on false.
        /// </summary>
        protected virtual bool CheckLinked(string functionName)
        {
            if (Linked)
            {
                return true;
            }
            LogMessage(TraceLevel.Error, "{0}: not linked yet", functionName);
            return false;
        }

        #endregion

        #region constructors

        /// <summary>
        /// Collaborators stay null until LinkToObjects. The helper handlers and locks are created
        /// here, so they exist even before linking.
        /// </summary>
        internal WlanManager()
        {
            wlanConnectionsUpdater = null;
            wlanConnectionProfilesUpdater = null;
            wlanThroughputUpdater = null;
            delegateHandler = null;
            opcoSettingsForWlan = null;
            userSettingsForWlan = null;
            ipHelperApi = null;
            wlanApiProvider = null;
            prerequisiteTracking = null;
            communicator = null;
            wlanDeviceAccess = null;
            globalWifi = null;
            // The device, profile and throughput handlers receive this manager as a back
            // reference; the info and system-profile handlers take none.
            deviceHandling = new WlanDeviceHandling(this);
            profileHandling = new WlanProfileHandling(this);
            currentInfoHandling = new WlanCurrentInfoHandling();
            systemProfileHandling = new WlanSystemProfileHandling();
            throughputHandling = new WlanThroughputHandling(this);
            wlanManagerLock = new object();
            wlanConnections = new List<WlanConnection>();
            wifiAvailableNetworks = new List<IWin32WlanAvailableNetwork>();
            linkedLock = new object();
            linked = false;
            wlanDevicesAreBeingUpdated = false;
            // Created without a due time, so the timer stays idle until StartWlanService arms it.
            checkWhetherWlanServiceIsRunningTimer = new Timer(CheckWhetherWlanServiceIsRunning);
            checkingWhetherWlanServiceIsRunning = false;
            checkingWhetherWlanServiceIsRunningLock = new object();
            LogMessage(TraceLevel.Info, "{0} is created.", ModuleName);
        }

        #endregion

        #region fields

        internal const string ModuleName = "WLAN core";

        /// <summary>
        /// Bit mask for device-access changes. HandleChanges ignores any change that shares no bit
        /// with it.
        /// </summary>
        private const L1WlanDeviceAccessChange RelevantWlanChange = (L1WlanDeviceAccessChange)51;

        /// <summary>
        /// Bit mask for manager changes. AsyncUpdate writes a log line only for changes that share
        /// a bit with it.
        /// </summary>
        private const L2WlanManagerChange RelevantLogChange =
            L2WlanManagerChange.Added |
            L2WlanManagerChange.Removed |
            L2WlanManagerChange.ConnectionStatusChanged |
            L2WlanManagerChange.ConnectionSecurityChanged |
            (L2WlanManagerChange)0x17;

        /// <summary>
        /// Milliseconds, so 10 seconds, that StartWlanService waits for a Running status before
        /// reporting failure.
        /// </summary>
        private const int WlanServiceCheckingTimeout = 10000;

        /// <summary>
        /// Obtained in LinkToObjects, each bound to one update callback, and started, stopped and
        /// forced by the matching methods.
        /// </summary>
        private IL0SynchronizedUpdater wlanConnectionsUpdater;
        private IL0SynchronizedUpdater wlanConnectionProfilesUpdater;
        private IL0SynchronizedUpdater wlanThroughputUpdater;

        /// <summary>
        /// Used to raise every event asynchronously, so subscribers never run inside the locks held
        /// here.
        /// </summary>
        internal IL0DelegateHandler delegateHandler;
        private IL0OpcoSettingsForWlan opcoSettingsForWlan;
        internal IL0UserSettingsForWlan userSettingsForWlan;

        internal IWin32IphlpapiDll ipHelperApi;
        internal IWin32WlanapiDll wlanApiProvider;
        private IL0PrerequisiteTracking prerequisiteTracking;
        private IL0ProcessToServiceCommunicator communicator;
        internal IL1WlanDeviceAccess wlanDeviceAccess;
        private IGlobalWifi globalWifi;

        /// <summary>
        /// Readonly and created once in the constructor. Their state is cleared by
        /// CleanInternalInformation, not replaced.
        /// </summary>
        internal readonly WlanDeviceHandling deviceHandling;
        private readonly WlanProfileHandling profileHandling;
        private readonly WlanCurrentInfoHandling currentInfoHandling;
        internal readonly WlanSystemProfileHandling systemProfileHandling;
        private readonly WlanThroughputHandling throughputHandling;
        
        // ReSharper disable InconsistentNaming
        // to ensure atomicity of getting/updating of data about existing connections
        private readonly object wlanManagerLock;
        // the only abstraction behind whom the WLAN connections have been encapsulated
        private readonly List<WlanConnection> wlanConnections;
        // to avoid ever lasting new operators
        private readonly List<IWin32WlanAvailableNetwork> wifiAvailableNetworks;
        // ReSharper restore InconsistentNaming

        private readonly object linkedLock;     
        /// <summary>
        /// Written only inside LinkToObjects and read through Linked, both under linkedLock.
        /// </summary>
        private bool linked;

        /// <summary>
        /// Guarded by wlanManagerLock. It gates ForceWlanDevicesUpdate and is toggled by
        /// StartUpdatingWlanDevices and StopUpdatingWlanDevices.
        /// </summary>
        private bool wlanDevicesAreBeingUpdated;

        private readonly Timer checkWhetherWlanServiceIsRunningTimer;
        /// <summary>
        /// True while a start attempt waits for an outcome. It is read and written only under
        /// checkingWhetherWlanServiceIsRunningLock.
        /// </summary>
        private bool checkingWhetherWlanServiceIsRunning;
        private readonly object checkingWhetherWlanServiceIsRunningLock;

        /// <summary>
        /// Backing fields for the three events, replaced only by the compare-and-swap accessors
        /// above.
        /// </summary>
        private Action<L2WlanManagerChange> changed;
        private MisaliaAction wlanServiceStopped;
        private Action<bool> wlanServiceStartingFinished;
        /// <summary>
        /// Static, so every instance writes to the same Core logger named WLAN, including the
        /// static LogMessage and LogException helpers.
        /// </summary>
        private static readonly Logger logger =
            LoggerProvider.GetKnownLogger(KnownLoggerType.Core, "WLAN");

        #endregion
    }

    #endregion
}
