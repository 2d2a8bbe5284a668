/*
 * Carries out the SDK's start, stop, device-select and device-list requests on a device manager,
 * and reports each outcome back through the ISdkHandling object passed in. The constructor
 * subscribes to that object's request events and to the manager's device-gone event. Each request
 * handler checks sdkStatus, does the manager work, and answers with the matching ManagerTriggerOn*
 * call and a JalnetiaError. The status moves from Stopped to Starting, Started, Stopping and back
 * to Stopped, and selection is accepted only while Started. informationLock guards status changes
 * and the description list, but manager calls run outside it, so SelectingThread checks the status
 * again after its work. The four request handlers catch exceptions and log or swallow them rather
 * than rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Management;
using System.Threading;
using Microsoft.Win32;
using Galrotro.Jalnetia.Contracts;
using CommonObjects.Level0;


namespace Galrotro.Jalnetia.Quickstartsdk.Internal
{ 
    internal class SdkHandling
    {
      
        /// <summary>
        /// Also guards deviceIsBeingSelected and the replacement or clearing of deviceInfoList. It
        /// is not held during the manager's Start, Stop, GetDeviceDescription or GetGsmDevice
        /// calls.
        /// </summary>
        private readonly object informationLock; // Lock for informations
        private readonly ISdkHandling tempHandler;

        private SdkHandlingStatus sdkStatus;
        private readonly RndisDeviceManager deviceManager;
        

        /// <summary>
        /// True from an accepted select until that select's final locked block; any select that
        /// arrives in between is answered with ApiUsage.
        /// </summary>
        private bool deviceIsBeingSelected;

        /// <summary>
        /// A new list is created on each accepted start and cleared when the device goes away. This
        /// same instance is passed to DeviceSetDescriptions.
        /// </summary>
        private List<DeviceDescription> deviceInfoList;
        /// <summary>
        /// Written outside informationLock. It holds the requested id during selection and is reset
        /// to null on start, on a failed selection and when the device goes away.
        /// </summary>
        private string selectedDeviceInstanceId;

        /// <summary>
        /// Subscribes to the handler's four request events and then gets the manager with the same
        /// handler. The status starts as Stopped, so the first start is accepted, while stop and
        /// select are answered with ApiUsage.
        /// </summary>
        internal SdkHandling(ISdkHandling tempHandler)
        {
            informationLock = new object();
            deviceInfoList = new List<DeviceDescription>();
            this.tempHandler = tempHandler;

            this.tempHandler.ManagerStartCalled += StartingThread;
            this.tempHandler.ManagerStopCalled += StoppingThread;
            this.tempHandler.ManagerSelectDeviceCalled += SelectingThread;
            this.tempHandler.ManagerGetDeviceDescriptionsCalled += GetDeviceDescriptionThread;

         

            sdkStatus = SdkHandlingStatus.Stopped;

            deviceManager = RndisDeviceManager.GetObject(this.tempHandler);
            deviceManager.DeviceIsGoneEvent += DeviceIsGoneEventHandler;
          
        }

        #region Interface events

        /// <summary>
        /// Each start request gets one DeviceSetDescriptions followed by one ManagerTriggerOnStart,
        /// unless an exception reaches the outer catch, which only logs it.
        /// </summary>
        private void StartingThread(object parameter)
        {
            
                try
                {
                    lock (informationLock)
                    {
                        // A start while Starting, Started, Stopping or Paused leaves the status
                        // and the list unchanged, and reports the current list with ApiUsage.
                        if (sdkStatus != SdkHandlingStatus.Stopped)
                        {
                            // Panic caller must make sure that Start is not called unless Stopped
                            LogWarning(string.Format("wrong status for start ({0})", sdkStatus));
                            tempHandler.DeviceSetDescriptions(deviceInfoList);
                            tempHandler.ManagerTriggerOnStart(parameter, JalnetiaError.JalnetiaErrorApiUsage);
                            return;
                        }

                        sdkStatus = SdkHandlingStatus.Starting;
                        // A new list is created only for a start that is accepted.
                        deviceInfoList = new List<DeviceDescription>();
                        LogInfo("starting without selection");
                    }

                    var started = false;

                    try
                    {
                        // Set after the calls below, so an exception in Start or
                        // GetDeviceDescription ends in Stopped with an internal error.
                        selectedDeviceInstanceId = null;
                        deviceManager.Start();
                        var newDeviceDescription = deviceManager.GetDeviceDescription();
                        if (newDeviceDescription != null)
                        {
                            LogInfo(string.Format("JalnetiaManager.StartingThread(). Adding {0} to DeviceDescriptionList", newDeviceDescription.Model));
                            deviceInfoList.Add(newDeviceDescription);
                        }
                        started = true;
                    }
                    catch (Exception ex)
                    {
                        LogError(ex.ToString());
                    }

                    lock (informationLock)
                    {
                        // On failure the status goes back to Stopped, so a later start request is
                        // accepted again.
                        if (started == false)
                        {
                            LogError("not started - internal error in device manager");
                            sdkStatus = SdkHandlingStatus.Stopped;
                            tempHandler.DeviceSetDescriptions(deviceInfoList);
                            tempHandler.ManagerTriggerOnStart(parameter, JalnetiaError.JalnetiaErrorInternalSdkError);
                            return;
                        }

                        sdkStatus = SdkHandlingStatus.Started;

                        LogInfo("started (not selected)");
                        
                        tempHandler.DeviceSetDescriptions(deviceInfoList);
                        tempHandler.ManagerTriggerOnStart(parameter, JalnetiaError.JalnetiaErrorNone);
                    }
                }
                catch (Exception ex)
                {
                    LogError(ex.ToString());
                }
        }

        /// <summary>
        /// Started and Paused may stop; any other state gets ApiUsage and keeps its status. Unlike
        /// start, no description list is sent with the result.
        /// </summary>
        private void StoppingThread(object parameter)
        {

            try
            {
                lock (informationLock)
                {
                    try
                    {
                        if (sdkStatus != SdkHandlingStatus.Started && sdkStatus != SdkHandlingStatus.Paused)
                        {
                            // Panic caller must make sure that Stop is not called unless Started
                            LogWarning(string.Format("wrong status for stop ({0})", sdkStatus));
                            tempHandler.ManagerTriggerOnStop(parameter, JalnetiaError.JalnetiaErrorApiUsage);
                            return;
                        }

                        sdkStatus = SdkHandlingStatus.Stopping;

                        LogInfo("stopping");
                    }
                    catch (Exception ex)
                    {
                        LogError(ex.ToString());
                        return;
                    }
                }

                try
                {
                    // Errors from Stop are only logged. The status still ends as Stopped and
                    // success is reported.
                    deviceManager.Stop();
                }
                catch (Exception ex)
                {
                    LogError(ex.ToString());
                }

                lock (informationLock)
                {
                    try
                    {
                        sdkStatus = SdkHandlingStatus.Stopped;

                        LogInfo("stopped");
                        tempHandler.ManagerTriggerOnStop(parameter, JalnetiaError.JalnetiaErrorNone);
                    }
                    catch (Exception ex)
                    {
                        LogError(ex.ToString());
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Works in three phases. Under the lock it claims the selection flag; outside the lock it
        /// compares the requested id with the manager's current description and fetches the GSM
        /// device; under the lock again it decides the result. Only the device the manager
        /// currently describes can be selected: asking for "A" while the description's id is "B"
        /// leaves gsmDevice null and ends with CouldNotSelectDevice.
        /// </summary>
        private void SelectingThread(string deviceInstanceId, object state)
        {
            try
            {
                GsmDevice gsmDevice = null;
                lock (informationLock)
                {
                    try
                    {
                        // Rejected when not Started or when another select is still running. This
                        // path calls RemoveJalnetiaObject before reporting ApiUsage.
                        if (sdkStatus != SdkHandlingStatus.Started || deviceIsBeingSelected)
                        {
                            // Panic caller must make sure that SelectDevice is not called unless Started
                            LogWarning(string.Format("wrong status for select device ({0}, {1})", sdkStatus, deviceIsBeingSelected));
                            deviceManager.RemoveJalnetiaObject();
                            tempHandler.ManagerTriggerOnDeviceSelected(state, JalnetiaError.JalnetiaErrorApiUsage);
                            return;
                        }

                        deviceIsBeingSelected = true;

                        LogInfo("selecting device");
                    }
                    catch (Exception ex)
                    {
                        LogError(ex.ToString());
                        return;
                    }
                }

                try
                {
                    selectedDeviceInstanceId = deviceInstanceId;

                    var deviceDescription = deviceManager.GetDeviceDescription();

                    if (deviceDescription != null && deviceDescription.DeviceInstanceId != null && deviceDescription.DeviceInstanceId.Equals(selectedDeviceInstanceId))
                    {
                        gsmDevice = deviceManager.GetGsmDevice();
                    }

                    if (gsmDevice == null)
                    {
                        selectedDeviceInstanceId = null;
                    }
                    else
                    {
                        // Polling starts before the final status check, so a stop that arrives
                        // meanwhile still leads to RemoveJalnetiaObject below.
                        deviceManager.StartDevicePoll(true);
                    }
                }
                catch (Exception ex)
                {
                    LogError(ex.ToString());
                }

                lock (informationLock)
                {
                    try
                    {
                        deviceIsBeingSelected = false;
                        // Checked again because a stop may have run while the lock was released.
                        // In that case the selection is undone and ApiUsage is reported, even if a
                        // device was found.
                        if (sdkStatus != SdkHandlingStatus.Started)
                        {
                            LogWarning(string.Format("wrong status for selecting device ({0})", sdkStatus));
                            selectedDeviceInstanceId = null;
                            deviceManager.RemoveJalnetiaObject();
                            tempHandler.ManagerTriggerOnDeviceSelected(state, JalnetiaError.JalnetiaErrorApiUsage);
                            return;
                        }
                        if (gsmDevice == null)
                        {
                            LogInfo("device not selected");
                            deviceManager.RemoveJalnetiaObject();
                            tempHandler.ManagerTriggerOnDeviceSelected(state, JalnetiaError.JalnetiaErrorDeviceCatalogCouldNotSelectDevice);
                            return;
                        }

                        LogInfo("JalnetiaManager.SelectingThread(). Device selected");

                        // DeviceSelected is set only after the success callback returns. If the
                        // callback throws, the catch below logs the error and DeviceSelected is
                        // not set.
                        tempHandler.ManagerTriggerOnDeviceSelected(state, JalnetiaError.JalnetiaErrorNone);
                        deviceManager.DeviceSelected = true;
                    }
                    catch (Exception ex)
                    {
                        LogError(ex.ToString());
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Has no status check, so it runs in any state. It adds the manager's current description
        /// only when no listed entry has the same DeviceInstanceId, so repeated calls don't create
        /// duplicates, and then reports the whole list with JalnetiaErrorNone. A null description
        /// just reports the existing list again. If an exception occurs before the triggers, it is
        /// swallowed and no callback is made.
        /// </summary>
        private void GetDeviceDescriptionThread(object state)
        {

            try
            {
                LogInfo("JalnetiaManager.GetDeviceDescriptionThread(). Getting DeviceDescription.");
                var deviceDescription = deviceManager.GetDeviceDescription();
              
                if (deviceDescription != null)
                {
                    lock (informationLock)
                    {
                        bool exists = false;
                        foreach (DeviceDescription device in deviceInfoList)
                        {
                            if (device.DeviceInstanceId.Equals(deviceDescription.DeviceInstanceId))
                            {
                                exists = true;
                                break;
                            }
                        }

                        if (!exists)
                        {
                            LogInfo(string.Format("JalnetiaManager.GetDeviceDescriptionThread(). Adding {0} to DeviceDescriptionList", deviceDescription.Model));
                            deviceInfoList.Add(deviceDescription);
                        }
                    }
                }

                LogInfo(string.Format("JalnetiaManager.GetDeviceDescriptionThread(). Firing event with list size {0}", deviceInfoList.Count));

                //Fire Event
                tempHandler.DeviceSetDescriptions(deviceInfoList);
                tempHandler.ManagerTriggerOnGetDeviceDescriptions(state, JalnetiaError.JalnetiaErrorNone);
            }
            catch
            {
            }
        }

       
        /// <summary>
        /// Runs on the manager's DeviceIsGoneEvent. It clears the selected id and the list, removes
        /// the manager's object, and reports a failed selection with a null state. sdkStatus is
        /// left unchanged.
        /// </summary>
        private void DeviceIsGoneEventHandler(object sender, EventArgs args)
        {
            selectedDeviceInstanceId = null;
            lock (informationLock)
            {
                deviceInfoList.Clear();
            }
            deviceManager.RemoveJalnetiaObject();
            tempHandler.ManagerTriggerOnDeviceSelected(null, JalnetiaError.JalnetiaErrorDeviceCatalogCouldNotSelectDevice);
        }

        #endregion Interface events

        #region Internal Logging

        /// <summary>
        /// This and the next three helpers only fix the TraceLevel passed to Log.
        /// </summary>
        internal static void LogError(string message)
        {
            Log(TraceLevel.Error, message);
       
        }

        internal static void LogWarning(string message)
        {
            Log(TraceLevel.Warning, message);
        }

        internal static void LogInfo(string message)
        {
            Log(TraceLevel.Info, message);
        }

        internal static void LogVerbose(string message)
        {
            Log(TraceLevel.Verbose, message);
        }

        /// <summary>
        /// Prefixes each message with "JalnetiaManager: " so these entries can be told apart in the
        /// shared log.
        /// </summary>
        internal static void Log(TraceLevel level, string message)
        {
           Logger.Log(level, string.Format("JalnetiaManager: {0}", message));
        }

        
        #endregion Internal Logging

    }
    

}
