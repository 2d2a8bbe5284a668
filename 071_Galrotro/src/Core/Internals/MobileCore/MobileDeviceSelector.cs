/*
 * Decides when the mobile core re-selects a device from the composite devices currently plugged
 * in. Selection always runs under deviceInfoLock. It clears the parent's plugged-device flag,
 * gives up if the settings profile has no WAN device list, and otherwise hands the master device
 * manager's composite devices to the provider selector. Device-manager changes trigger selection
 * only after Start or SetActive(true). During the first run they instead wake the FrstRnChkDv
 * thread, which waits up to 100 s for a device and falls back to the default library. Thread-pool
 * entry points log exceptions instead of letting them escape.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Core.Internals.MobileCore
{
    internal class MobileDeviceSelector : IL2MobileDeviceSelector
    {
        /// <summary>
        /// Only these change flags lead to re-selection; a change with none of them set is dropped
        /// by the handler.
        /// </summary>
        private const L1MasterDeviceManagerChange RelevantCompositeDeviceChange =
            L1MasterDeviceManagerChange.DeviceInserted |
            L1MasterDeviceManagerChange.DeviceRemoved |
            L1MasterDeviceManagerChange.DeviceUpdated;

        /// <summary>
        /// 100 × 1000 ms = 100 s, the longest the first-run thread waits for a device to appear.
        /// </summary>
        private const int CheckDeviceLoopTimeoutInMsec = 100*1000;

        private readonly Logger logger;
        /// <summary>
        /// Serializes every call of SelectDeviceFromPluggedList and the first-run flag changes
        /// around it.
        /// </summary>
        private readonly object deviceInfoLock;
        /// <summary>
        /// Created set. CheckPluggedDevicesInLoop resets it before starting the first-run thread,
        /// and ReleaseCheckPluggedDeviceThread sets it to end that thread's wait early.
        /// </summary>
        private readonly ManualResetEvent checkWaitHandle;
        private readonly MobileCore parent;
        /// <summary>
        /// Gate for device changes and provider check requests; set by Start and SetActive(true),
        /// cleared by SetActive(false).
        /// </summary>
        private bool started;
        /// <summary>
        /// True while the first-run thread owns selection; device changes then only wake that
        /// thread.
        /// </summary>
        private bool specialHandlingForFirstRun;
        private bool internalDeviceCheckingActivated;

        public bool HasPluggedDevice
        {
            get { return parent.providerSelector.HasPluggedDeviceAndProvider; }
        }

        public event MisaliaAction SdkChangedBetweenQuickstartAndNonQuickstart;

        /// <summary>
        /// Runs a check only when started is set and internal checking was activated.
        /// </summary>
        internal void ProviderSelector_CheckDevices()
        {
            if (started && internalDeviceCheckingActivated)
            {
                CheckDevices();
            }
        }

        internal void ProviderSelector_RestartRequired()
        {
            // Copies the event to a local so a handler removed between the null check and the call
            // cannot cause a null invocation.
            var handler = SdkChangedBetweenQuickstartAndNonQuickstart;

            if (handler != null)
            {
                handler();
            }
        }

        internal void MasterDeviceManager_Changed(L1MasterDeviceManagerChange externalChange)
        {
            if (!started)
            {
                return;
            }

            // Example: a change carrying only a flag outside the mask ANDs to 0 and is ignored,
            // while one including DeviceRemoved passes.
            if ((externalChange & RelevantCompositeDeviceChange) == 0)
            {
                return;
            }

            logger.Log(
                TraceLevel.Info,
                "MasterDeviceManager_Changed: {0}",
                externalChange);

            if (specialHandlingForFirstRun)
            {
                ReleaseCheckPluggedDeviceThread();
                return;
            }

            LockedCallSelectDeviceFromPluggedList();
        }

        public void ActivateInternalDeviceChecking()
        {
            internalDeviceCheckingActivated = true;
        }

        /// <summary>
        /// Queued on the thread pool so the caller does not wait for SDK preparation; the work runs
        /// without deviceInfoLock.
        /// </summary>
        public void CheckDevices()
        {
            ThreadPool.QueueUserWorkItem(
                delegate
                    {
                        CheckDevicesInThreadPool();
                    });
        }

        private void CheckDevicesInThreadPool()
        {
            // SDK preparation runs before the parent's device check on every queued call.
            // Exceptions are logged here because an unhandled exception on a pool thread would end
            // the process.
            try
            {
                parent.providerSelector.PrepareSdkBeforeFirstStart();
                parent.CheckDevices();
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        public void Start()
        {
            logger.Log(TraceLevel.Info, "Start");
            started = true;
        }

        internal void SetActive(bool active)
        {
            // Repeated calls with the current state only log.
            if (started == active)
            {
                logger.Log(TraceLevel.Info, "SetActive: already set {0}", active.ToString());
                return;
            }

            if (active)
            {
                logger.Log(TraceLevel.Info, "Resume");
                // started becomes true only after the resume selection has returned.
                LockedCallSelectDeviceFromPluggedList();
                started = true;
                return;
            }

            logger.Log(TraceLevel.Info, "Pause");
            started = false;
        }

        public void SetDefaultLibrary()
        {
            parent.providerSelector.SetDefaultLibrary();
        }

        private void LockedCallSelectDeviceFromPluggedList()
        {
            lock (deviceInfoLock)
            {
                SelectDeviceFromPluggedList();
            }
        }

        /// <summary>
        /// Every caller holds deviceInfoLock. The plugged flag is cleared first, so an early return
        /// for a missing profile or WAN list leaves HasPluggedDevice false.
        /// </summary>
        private void SelectDeviceFromPluggedList()
        {
            parent.providerSelector.HasPluggedDeviceAndProvider = false;

            logger.Log(TraceLevel.Verbose, "SelectDevice: enter;");

            if ((MisaliaSettings.Profile == null) ||
                (MisaliaSettings.Profile.Wans == null) ||
                (MisaliaSettings.Profile.Wans.WanDeviceList == null))
            {
                logger.Log(TraceLevel.Error, "SelectDevice: exit => No Profile or Wans;");
                return;
            }

            var deviceList = new List<IL1CompositeDevice>();

            parent.masterDeviceManager.GetCompositeDevices(deviceList);

            parent.providerSelector.SelectDeviceFromPluggedList(deviceList);
        }

        /// <summary>
        /// Queues a locked re-selection on the thread pool and returns at once.
        /// </summary>
        internal void UpdateIndices()
        {
            ThreadPool.QueueUserWorkItem(
                delegate
                    {
                        CheckPluggedDevicesInThreadPool();
                    });
        }

        public void CheckPluggedDevices()
        {
            try
            {
                lock (deviceInfoLock)
                {
                    SelectDeviceFromPluggedList();
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Blocks the caller with Join until the first-run thread finishes, which can take about
        /// 100 s when no device is present at first.
        /// </summary>
        public void CheckPluggedDevicesInLoop()
        {
            checkWaitHandle.Reset();

            var thread = new Thread(SelectDeviceLoop)
                             {
                                 Name = "FrstRnChkDv"
                             };

            thread.Start();
            
            thread.Join();
        }

        private void CheckPluggedDevicesInThreadPool()
        {
            try
            {
                CheckPluggedDevices();
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        

        /// <summary>
        /// Selects once with specialHandlingForFirstRun set and stops if a device was found.
        /// Otherwise it waits for the timeout or a relevant device change that sets
        /// checkWaitHandle, then selects again and clears the flag. If there is still no device, it
        /// applies the default library.
        /// </summary>
        private void SelectDeviceLoop()
        {
            using (var tracer = new Tracer())
            {
                try
                {
                    lock (deviceInfoLock)
                    {
                        specialHandlingForFirstRun = true;
                        SelectDeviceFromPluggedList();
                    }

                    if (HasPluggedDevice)
                    {
                        specialHandlingForFirstRun = false;
                        return;
                    }

                    checkWaitHandle.WaitOne(CheckDeviceLoopTimeoutInMsec, false);
                    logger.Log(TraceLevel.Info, "SelectDeviceLoop thread timeout");

                    lock (deviceInfoLock)
                    {
                        SelectDeviceFromPluggedList();
                        specialHandlingForFirstRun = false;

                        if (!HasPluggedDevice)
                        {
                            SetDefaultLibrary();
                        }
                    }
                }

                catch (Exception ex)
                {
                    tracer.WriteTraceLine(ex);
                    // Clearing the flag on failure lets later device changes select directly
                    // again.
                    specialHandlingForFirstRun = false;
                }
            }
        }

        private void ReleaseCheckPluggedDeviceThread()
        {
            // Taking the lock first means the wake-up is sent only after any selection in progress
            // has finished.
            lock (deviceInfoLock)
            {
                logger.Log(
                    TraceLevel.Info,
                    "Got SelectDevice lock. Going to release FrstRnChkDv thread");
            }

            checkWaitHandle.Set();
        }

        internal MobileDeviceSelector(MobileCore parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            logger = LoggerProvider.GetKnownLogger(
                KnownLoggerType.MOBILE, "MOBILE");
            this.parent = parent;
            deviceInfoLock = new object();

            started = false;
            internalDeviceCheckingActivated = false;

            // Starts set, so a wait before CheckPluggedDevicesInLoop resets it returns at once.
            checkWaitHandle = new ManualResetEvent(true);
            specialHandlingForFirstRun = false;
        }
    }
}
