/*
 * Runs the SDK's start, stop, device-select and device-description requests against one
 * RndisDeviceManager; each request arrives as an event from the ISdkHandling object. Each handler
 * checks and updates sdkStatus under informationLock, releases the lock for the device manager
 * calls that may block, and then locks again to set the final status and report the result through
 * a ManagerTriggerOn call on tempHandler. The status moves from Stopped through Starting to
 * Started, then through Stopping back to Stopped. A selection additionally needs Started and no
 * other selection in progress. A device-gone event from the manager clears the device information
 * but leaves the status unchanged. Every request handler catches its exceptions so they never
 * escape to the thread that raised the event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Quickstartsdk.Level1;
using CommonObjects.Level0;
using Galrotro.Jalnetia.Contracts;

namespace Quickstartsdk.Level2
{
    internal class SdkHandling
    {
        /// <summary>
        /// Held whenever sdkStatus, deviceIsBeingSelected or the contents of deviceInfoList are
        /// checked and changed together.
        /// </summary>
        private readonly Object informationLock;
        private readonly ISdkHandling tempHandler;
        private SdkHandlingStatus sdkStatus;
        private readonly RndisDeviceManager deviceManager;
        /// <summary>
        /// True while a selection is running; a second select request that arrives meanwhile is
        /// refused with WrongHandlerState.
        /// </summary>
        private bool deviceIsBeingSelected;
        /// <summary>
        /// Replaced by a new empty list on each start, then filled by start and by description
        /// requests; this same list object is passed to DeviceSetDescriptions.
        /// </summary>
        private List<DeviceDescription> deviceInfoList;
        private string selectedDeviceInstanceId;

        /// <summary>
        /// Subscribes to the four request events and to the device-gone event, so each request runs
        /// on whichever thread raises its event.
        /// </summary>
        internal SdkHandling(ISdkHandling tempHandler)
        {
            informationLock = new Object();
            deviceInfoList = new List<DeviceDescription>();
            this.tempHandler = tempHandler;
            this.tempHandler.ManagerStartCalled += new Action<Object>(StartingThread);
            this.tempHandler.ManagerStopCalled += new Action<Object>(StoppingThread);
            this.tempHandler.ManagerSelectDeviceCalled += new CommonObjects.Level0.Action<String, Object>(SelectingThread);
            this.tempHandler.ManagerGetDeviceDescriptionsCalled += new Action<Object>(GetDeviceDescriptionThread);
            sdkStatus = SdkHandlingStatus.Stopped;
            deviceManager = RndisDeviceManager.GetObject(tempHandler);
            deviceManager.DeviceIsGoneEvent += new EventHandler(DeviceIsGoneEventHandler);
        }
        
        // start all monitoring 
        private void StartingThread(Object parameter) 
        {
            try 
            {
                lock (informationLock)
                {
                    try
                    {
                        // Start is allowed only from Stopped; otherwise the current list is
                        // published again and the request is answered with WrongHandlerState.
                        if (sdkStatus != SdkHandlingStatus.Stopped)
                        {
                            LogWarning(String.Format("wrong status for start ({0})", sdkStatus));

                            // event
                            tempHandler.DeviceSetDescriptions(deviceInfoList);
                            tempHandler.ManagerTriggerOnStart(parameter, JalnetiaError.WrongHandlerState);
                            return;
                        }

                        // While the status is Starting, concurrent start, stop and select requests
                        // fail their status checks, even though the device manager runs without
                        // the lock.
                        sdkStatus = SdkHandlingStatus.Starting;
                        // list of all available devices (hopefully not empty)
                        deviceInfoList = new List<DeviceDescription>();
                        LogInfo("starting without selection");
                    }
                    catch (Exception ex)
                    {
                        LogError(ex.ToString());
                        return;
                    }
                }

                // isStarted is set after the device manager calls, so a failure in Start or
                // GetDeviceDescription leaves it false and the not-started branch below runs.
                bool isStarted = false;
                try
                {
                    selectedDeviceInstanceId = null;
                    // Start and GetDeviceDescription are called with false here; a null
                    // description still counts as a successful start and leaves the list empty.
                    deviceManager.Start(false);
                
                    DeviceDescription devDescr = deviceManager.GetDeviceDescription(false);
                    if (devDescr != null)
                    {
                        LogInfo(String.Format("JalnetiaManager.StartingThread(). Adding {0} to DeviceDescriptionList", devDescr.Model));
                        deviceInfoList.Add(devDescr);
                    }
                    isStarted = true;
                }
                catch (Exception ex)
                {
                    LogError(ex.ToString());
                }
                
                lock (informationLock)
                {
                    try
                    {
                        // After a failure the status goes back to Stopped so that another start
                        // can be tried; the list, possibly empty, is still published along with
                        // InternalError.
                        if (!isStarted)
                        {
                            LogError("not started - internal error in device manager");
                            sdkStatus = SdkHandlingStatus.Stopped;

                            tempHandler.DeviceSetDescriptions(deviceInfoList);
                            tempHandler.ManagerTriggerOnStart(parameter, JalnetiaError.InternalError);
                        }
                        else
                        {
                            sdkStatus = SdkHandlingStatus.Started;
                            LogInfo("started (not selected)");

                            // event
                            tempHandler.DeviceSetDescriptions(deviceInfoList);
                            tempHandler.ManagerTriggerOnStart(parameter, JalnetiaError.ErrorNone);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogError(ex.ToString());
                    }
                }
            }
            catch
            {
                // avoid exiting the application
                return;
            }
        }

        // stop all monitoring 
        private void StoppingThread(Object parameter) 
        {
            try
            {
                lock (informationLock)
                {
                    try
                    {
                        // Stop is accepted from Started or Paused; a request that arrives during
                        // Starting or Stopping is refused, not queued.
                        if (sdkStatus != SdkHandlingStatus.Started && sdkStatus != SdkHandlingStatus.Paused)
                        {
                            LogWarning(String.Format("wrong status for stop ({0})", sdkStatus));
                            tempHandler.ManagerTriggerOnStop(parameter, JalnetiaError.WrongHandlerState);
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

                // stop the device manager
                try
                {
                    // A failing Stop is only logged; the status still becomes Stopped and
                    // ErrorNone is reported below.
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

                        // event
                        tempHandler.ManagerTriggerOnStop(parameter, JalnetiaError.ErrorNone);
                    }
                    catch (Exception ex)
                    {
                        LogError(ex.ToString());
                    }
                }
            }
            catch
            {
                // avoid exiting the application
                return;
            }
        }

        // select a device that is needed for the jalnetia interface implementation
        // as most devices block during selecting, this process is hold in an own thread
        private void SelectingThread(String deviceInstanceId, Object state) 
        {
            try
            {
                GsmDevice gsmDevice = null;
                
                lock( informationLock )
                {
                    try
                    {
                        // Needs a started handler and no selection already running; when a select
                        // is refused, RemoveJalnetiaObject is also called on the manager.
                        if (sdkStatus != SdkHandlingStatus.Started || deviceIsBeingSelected)
                        {
                            LogWarning(String.Format("wrong status for select device ({0}, {1})", sdkStatus, deviceIsBeingSelected));
                            deviceManager.RemoveJalnetiaObject();
                            tempHandler.ManagerTriggerOnDeviceSelected(state, JalnetiaError.WrongHandlerState); 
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
                    // open communication channel to device
                    selectedDeviceInstanceId = deviceInstanceId;
                    // The manager's current description must carry the requested instance id. For
                    // example, requesting "A" while the manager reports "B" leaves gsmDevice null,
                    // clears selectedDeviceInstanceId and reports DeviceIsGone below.
                    DeviceDescription devDescr = deviceManager.GetDeviceDescription(false);
                    if (devDescr != null
                        && devDescr.DeviceInstanceId != null
                        && devDescr.DeviceInstanceId.Equals(selectedDeviceInstanceId))
                        gsmDevice = deviceManager.GetGsmDevice();
                    
                    // selectedDeviceInstanceId stays set, and polling starts, only when the
                    // manager supplied a device.
                    if (gsmDevice == null) 
                    {
                        selectedDeviceInstanceId = null;
                    }
                    else
                    {
                        // start the devicePoll thread
                        deviceManager.StartDevicePoll(true);
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged, and the outcome below depends on whether gsmDevice
                    // was obtained before the throw.
                    LogError(ex.ToString());
                }

                lock( informationLock )
                {
                    try
                    {
                        // Cleared first so that the next select can run, whatever the outcome of
                        // this one.
                        deviceIsBeingSelected = false;
                        // The status is checked again because a stop may have run while the lock
                        // was released; in that case even a device that was found is reported as
                        // WrongHandlerState.
                        if (sdkStatus != SdkHandlingStatus.Started)
                        {
                            LogWarning(String.Format("wrong status for selecting device ({0})", sdkStatus));
                            selectedDeviceInstanceId = null;
                            deviceManager.RemoveJalnetiaObject();
                            tempHandler.ManagerTriggerOnDeviceSelected(state, JalnetiaError.WrongHandlerState);
                        }
                        else if (gsmDevice == null) {
                            LogInfo("device not selected");
                            deviceManager.RemoveJalnetiaObject();
                            
                            // event- selection failed
                            tempHandler.ManagerTriggerOnDeviceSelected(state, JalnetiaError.DeviceIsGone);
                        }
                        else
                        {
                            LogInfo("JalnetiaManager.SelectingThread(). Device selected");
                            // event
                            tempHandler.ManagerTriggerOnDeviceSelected(state, JalnetiaError.ErrorNone);
                            // DeviceSelected is set on the manager only after the success trigger
                            // has been raised.
                            deviceManager.DeviceSelected = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogError(ex.ToString());
                    }
                }
            }
            catch
            {
                // avoid exiting the application
                return;
            }
        }

        private void GetDeviceDescriptionThread(Object state)
        {
            try 
            {
                LogInfo("JalnetiaManager.GetDeviceDescriptionThread(). Getting DeviceDescription.");
                // Unlike start and select, this call passes true, and this request runs in any
                // status.
                DeviceDescription devDescr = deviceManager.GetDeviceDescription(true);
                if (devDescr != null)
                {
                    lock( informationLock )
                    {
                        Boolean deviceFound = false;
                        //clumpsy, but also hard to find equality between device descriptions 
                        
                        foreach (DeviceDescription description in deviceInfoList) 
                        {
                            // make sure that we do not add the same description to the list twice
                            if ( description.DeviceInstanceId.Equals(devDescr.DeviceInstanceId))
                            {
                                deviceFound = true;
                                break;
                            }
                        }
                        
                        // A matching DeviceInstanceId keeps the stored entry, and the new
                        // description is dropped even if its other fields differ.
                        if ( deviceFound == false)
                        {
                            LogInfo(String.Format("JalnetiaManager.GetDeviceDescriptionThread(). Adding {0} to DeviceDescriptionList", devDescr.Model));
                            deviceInfoList.Add(devDescr);
                        }
                    }
                }
                
                // Reports ErrorNone even when no description came back; the list is then published
                // unchanged.
                LogInfo(String.Format("JalnetiaManager.GetDeviceDescriptionThread(). Firing event with list size {0}", deviceInfoList.Count));
                tempHandler.DeviceSetDescriptions(deviceInfoList);
                tempHandler.ManagerTriggerOnGetDeviceDescriptions(state, JalnetiaError.ErrorNone);
            }
            catch
            {
                // avoid exiting the application
                return;
            }
        }
        
        // sudden loss of a device - clear all information except overall statuses
        private void DeviceIsGoneEventHandler (Object sender, EventArgs args)
        {
            // Only the selection data and the list are reset; sdkStatus stays as it was, so after
            // a loss while Started a new select is still accepted.
            lock (informationLock)
            {
                selectedDeviceInstanceId = null;
                deviceIsBeingSelected = false;
                // Clear is called on the current list, which exists from construction on.
                deviceInfoList.Clear();
            }
            // Manager cleanup and the trigger run after the lock is released; the trigger gets a
            // null state because no request started it.
            deviceManager.RemoveJalnetiaObject();

            // event - selection failed
            tempHandler.ManagerTriggerOnDeviceSelected(null, JalnetiaError.DeviceIsGone);
        }

        // some logging functions
        internal static void LogError(String message)
        {
            Log(TraceLevel.Error, message);
        }
        internal static void LogWarning(String message)
        {
            Log(TraceLevel.Warning, message);
        }
        internal static void LogInfo(String message)
        {
            Log(TraceLevel.Info, message);
        }
        internal static void LogVerbose(String message)
        {
            Log(TraceLevel.Verbose, message);
        }
        // sends logging messages to the configured logging objects
        internal static void Log(TraceLevel level, String message)
        {
            // Every message gets the "JalnetiaManager: " prefix, including messages that already
            // name a JalnetiaManager method.
            Logger.Log(level, String.Format("JalnetiaManager: {0}", message));
        }
    }
}
