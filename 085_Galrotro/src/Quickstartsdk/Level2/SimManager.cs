/*
 * Tracks the SIM card of the parent's GSM device through one shared instance. It polls the
 * device's SIM data into a Sim snapshot and publishes each new snapshot to an ISdkHandling handler
 * through SimSetObject. UpdateSim builds a fresh snapshot from a copy of the previous one via
 * UpdateSimInformation, replaces MySim, and raises the status, PIN-attempt and PUK-attempt events
 * only for fields that changed. The constructor subscribes to the handler's four SIM request
 * events, whose handlers run one at a time under informationLock, call the parent's SimHandler and
 * report a JalnetiaError back through the handler. Fixed sleeps mean callers block from a fraction
 * of a second up to several seconds.
 */
using System;
using System.Diagnostics;
using System.Threading;
using CommonObjects.Level0;
using Quickstartsdk.Level0;
using Galrotro.Jalnetia.Contracts;
using Galrotro.Jalnetia.Quickstartsdk;

namespace Quickstartsdk.Level2
{
    internal class SimManager
    {
        /// <summary>
        /// Makes the check-then-create in GetObject atomic; it is created by the static constructor
        /// before any call can use it.
        /// </summary>
        private static readonly object singletonLock;
        private static SimManager singleton;

        private readonly RndisDeviceManager parent;
        /// <summary>
        /// Serializes the PIN, PUK and PIN-requirement request handlers so only one SIM operation
        /// runs on this instance at a time.
        /// </summary>
        private readonly object informationLock;
        /// <summary>
        /// Receives every published snapshot and raises the SIM events; it also supplies the
        /// request events subscribed in the constructor.
        /// </summary>
        private readonly ISdkHandling tempHandler;
        /// <summary>
        /// Latch: RequiresPin is copied from device data only on the first UpdateSimInformation
        /// call that gets data. Later calls keep the value already carried in the snapshot, copied
        /// from MySim or set by OnSetIsPinRequestedCalled.
        /// </summary>
        private bool simLockChecked;

        /// <summary>
        /// Last published snapshot; null until a SIM is first found, and set back to null by
        /// RemoveJalnetiaObject.
        /// </summary>
        internal Sim MySim { get; private set; }

        /// <summary>
        /// Set the first time the SIM is seen Accessible, so the log line is written once; this
        /// class never resets it.
        /// </summary>
        internal bool SimAccessibleReported { get; private set; }

        /// <summary>
        /// Only the first call's parent and handler are used; later calls return the existing
        /// instance and ignore their arguments.
        /// </summary>
        internal static SimManager GetObject(RndisDeviceManager parent, ISdkHandling tempHandler)
        {
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new SimManager(parent, tempHandler);
                }

                return singleton;
            }
        }

        /// <summary>
        /// The constructor calls this so the handler starts with no SIM; afterwards the next
        /// successful UpdateSim takes the new-SIM path and returns true.
        /// </summary>
        internal void RemoveJalnetiaObject()
        {
            MySim = null;
            tempHandler.SimSetObject(null);
        }

        /// <summary>
        /// Returns true only when a SIM appears while MySim is null. Updating an existing snapshot,
        /// a device that is not Ready, no SIM, or a failed read all return false, so the result
        /// cannot be used to detect changes.
        /// </summary>
        internal bool UpdateSim()
        {
            GsmDevice gsmDevice = parent.GetGsmDevice();

            if (gsmDevice.Status == JalnetiaDeviceStatus.Ready)
            {
                Sim newSim = null;

                Sim simInformation;

                try
                {
                    // This read only decides whether a SIM is present; UpdateSimInformation reads
                    // again for the values it stores.
                    simInformation = parent.SimHandler.GetSimData();
                }
                catch 
                {
                    return false;
                }

                // Null data or NoSim leaves newSim null, which ends in a false return below
                // without clearing MySim.
                if ((simInformation != null) && (simInformation.Status != JalnetiaSimStatus.NoSim))
                {
                    Thread.Sleep(200);
                    
                    // Starting from a copy keeps the identity fields when UpdateSimInformation
                    // returns before reading them, and leaves MySim untouched until the comparison
                    // below.
                    var tempSim = new Sim();

                    if (MySim == null)
                    {
                        // Wait to check the real and complete initialization of relation DialledMsisdn - Sim
                        Thread.Sleep(500);
                    }
                    else
                    {
                        tempSim.HomeOpId = MySim.HomeOpId;
                        tempSim.IccId = MySim.IccId;
                        tempSim.Imsi = MySim.Imsi;
                        tempSim.Msisdn = MySim.Msisdn;
                        tempSim.PinAttemptsRemaining = MySim.PinAttemptsRemaining;
                        tempSim.PukAttemptsRemaining = MySim.PukAttemptsRemaining;
                        tempSim.RequiresPin = MySim.RequiresPin;
                        tempSim.Status = MySim.Status;
                    }

                    newSim = UpdateSimInformation(tempSim);
                }
                
                if ((MySim == null) && (newSim == null))
                {
                    return false;
                }

                // A failed or NoSim update keeps the old snapshot, so a removed SIM is not
                // reflected by this method.
                if ((MySim != null) && (newSim == null))
                {
                    return false;
                }

                if ((MySim == null) && (newSim != null))
                {
                    MySim = newSim;
                    tempHandler.SimSetObject(MySim);
                    Logger.Log(TraceLevel.Info, "JalnetiaGsmDevice.UpdateSim(). A new SIM found !!!");

                    return true;
                }

                // Flags are computed before MySim is replaced because the comparison needs the old
                // values. Events are raised after SimSetObject so listeners see the new snapshot.
                // Example: PinAttemptsRemaining going from 3 to 2 with unchanged status and PUK
                // count raises only the PIN-attempts event.
                bool mustLaunchStatusSimEvent = false;
                bool mustLaunchPinAttemptsSimEvent = false;
                bool mustLaunchPukAttemptsSimEvent = false;

                if (MySim.Status != newSim.Status)
                {
                    mustLaunchStatusSimEvent = true;
                }

                if (MySim.PinAttemptsRemaining != newSim.PinAttemptsRemaining)
                {
                    mustLaunchPinAttemptsSimEvent = true;
                }

                if (MySim.PukAttemptsRemaining != newSim.PukAttemptsRemaining)
                {
                    mustLaunchPukAttemptsSimEvent = true;
                }

                MySim = newSim;
                tempHandler.SimSetObject(MySim);

                if (mustLaunchStatusSimEvent)
                {                    
                    tempHandler.SimTriggerOnStatus();
                }

                if (mustLaunchPinAttemptsSimEvent)
                {                    
                    tempHandler.SimTriggerOnPinAttemptsRemaining();
                }

                if (mustLaunchPukAttemptsSimEvent)
                {                    
                    tempHandler.SimTriggerOnPukAttemptsRemaining();
                }
            }

            // Also reached after an existing snapshot was updated and its events raised.
            return false;
        }

        /// <summary>
        /// Fills currentSim in place and returns it. It returns null when a read throws or gives
        /// null, or when the status is NoSim. A device that is not Ready returns currentSim
        /// unchanged.
        /// </summary>
        private Sim UpdateSimInformation(Sim currentSim)
        {
            GsmDevice gsmDevice = parent.GetGsmDevice();

            if (gsmDevice.Status == JalnetiaDeviceStatus.Ready)
            {
                Sim simInformation = null;

                try
                {
                    simInformation = parent.SimHandler.GetSimData();
                }
                catch 
                {
                    return null;
                }

                if (simInformation == null)
                {
                    return null;
                }

                if (simLockChecked == false)
                {
                    simLockChecked = true;
                    currentSim.RequiresPin = simInformation.RequiresPin;
                }

                currentSim.Status = simInformation.Status;
                currentSim.PinAttemptsRemaining = simInformation.PinAttemptsRemaining;
                currentSim.PukAttemptsRemaining = simInformation.PukAttemptsRemaining;

                // Every status other than Accessible marks the parent's card locked and returns
                // before the identity poll. MSISDN, ICCID, IMSI and HomeOpId then keep the values
                // copied from the previous snapshot.
                if (simInformation.Status != JalnetiaSimStatus.Accessible)
                {
                    parent.SimcardUnlocked = false;

                    if (simInformation.Status == JalnetiaSimStatus.NoSim)
                    {
                        return null;
                    }
                    
                    return currentSim;
                }

                parent.SimcardUnlocked = true;
                
                if (SimAccessibleReported == false)
                {
                    Logger.Log(TraceLevel.Info, "JalnetiaGsmDevice.UpdateSimInformation(). SIM state is Accessible!");
                    SimAccessibleReported = true;                    
                }

                // Polls up to 120 times at 100 ms, about 12 seconds, until HomeOpId is non-empty,
                // and only then copies the four identity fields. If it never fills, the snapshot
                // is still returned with the old identity values. Any failed or null read during
                // the poll discards the whole update by returning null.
                for (int i = 0; i < 120; i++)
                {
                    Thread.Sleep(100);

                    try
                    {
                        simInformation = parent.SimHandler.GetSimData();
                    }
                    catch 
                    {
                        return null;
                    }

                    if (simInformation == null)
                    {
                        return null;
                    }

                    if (string.IsNullOrEmpty(simInformation.HomeOpId) == false)
                    {
                        currentSim.Msisdn = simInformation.Msisdn;
                        currentSim.IccId = simInformation.IccId;
                        currentSim.Imsi = simInformation.Imsi;
                        currentSim.HomeOpId = simInformation.HomeOpId;

                        break;
                    }
                }
            }

            return currentSim;
        }

        /// <summary>
        /// Reports Success only when SimHandler accepts the PinModification, otherwise
        /// GeneralError. It waits 5 seconds before reporting, whatever the outcome. An exception is
        /// only logged, and no completion event is raised.
        /// </summary>
        private void OnChangePinCalled(string currentPin, string newPin, object state)
        {
            lock (informationLock)
            {
                try
                {
                    var result = JalnetiaError.GeneralError;

                    if (parent.SimHandler.ExecutePinOperation(PinOperationType.PinModification, currentPin, newPin, string.Empty))
                    {
                        result = JalnetiaError.Success;
                    }

                    Thread.Sleep(5000);

                    tempHandler.SimTriggerOnChangePin(state, result);
                }
                catch (Exception ex)
                {
                    JalnetiaManager.LogError(ex.Message);
                }
            }
        }

        /// <summary>
        /// On success it waits for the validation result, then refreshes the snapshot through
        /// UpdateSim while still holding the lock. The caller's completion event therefore follows
        /// the snapshot update.
        /// </summary>
        private void OnEnterPinCalled(string currentPin, object state)
        {
            lock (informationLock)
            {
                try
                {
                    var result = JalnetiaError.GeneralError;

                    if (parent.SimHandler.ExecutePinOperation(PinOperationType.PinValidation, currentPin, string.Empty, string.Empty))
                    {
                        parent.SimHandler.WaitingForResultExecutingOperation(PinOperationType.PinValidation);

                        result = JalnetiaError.Success;
                        Logger.Log(TraceLevel.Info, "JalnetiaSim.EnterPinThread(). Enter PIN successfull !");

                        UpdateSim();
                    }
                    else
                    {
                        Logger.Log(TraceLevel.Info, "JalnetiaSim.EnterPinThread(). Enter PIN failed !");
                    }

                    tempHandler.SimTriggerOnEnterPin(state, result);
                }
                catch (Exception ex)
                {
                    JalnetiaManager.LogError(ex.Message);
                }
            }
        }

        /// <summary>
        /// The PIN goes in the second argument and the PUK in the fourth. Unlike entering a PIN,
        /// success here does not refresh the snapshot.
        /// </summary>
        private void OnEnterPukCalled(string puk, string pin, object state)
        {
            lock (informationLock)
            {
                try
                {
                    var result = JalnetiaError.GeneralError;

                    if (parent.SimHandler.ExecutePinOperation(PinOperationType.PukUnlock, pin, string.Empty, puk))
                    {
                        result = JalnetiaError.Success;
                        Logger.Log(TraceLevel.Info, "JalnetiaSim.EnterPinThread(). Enter PUK successfull !");
                    }
                    else
                    {
                        Logger.Log(TraceLevel.Info, "JalnetiaSim.EnterPinThread(). Enter PUK failed !");
                    }

                    tempHandler.SimTriggerOnEnterPuk(state, result);
                }
                catch (Exception ex)
                {
                    JalnetiaManager.LogError(ex.Message);
                }
            }
        }

        /// <summary>
        /// Publishes the requested RequiresPin before the device call and restores the previous
        /// value if the operation fails. MySim must be non-null: otherwise the exception is only
        /// logged and no completion event is raised.
        /// </summary>
        private void OnSetIsPinRequestedCalled(string pin, bool request, object state)
        {
            lock (informationLock)
            {
                try
                {
                    var result = JalnetiaError.GeneralError;

                    bool previousRequiresPin = MySim.RequiresPin;
                    MySim.RequiresPin = request;
                    tempHandler.SimSetObject(MySim);

                    if (request)
                    {
                        // The same PIN is passed as both the current and the new value.
                        if (parent.SimHandler.ExecutePinOperation(PinOperationType.PinEnable, pin, pin, string.Empty))
                        {
                            result = JalnetiaError.Success;

                            MySim.RequiresPin = true;
                            tempHandler.SimSetObject(MySim);
                        }                        
                    }
                    else
                    {
                        if (parent.SimHandler.ExecutePinOperation(PinOperationType.PinDisable, pin, pin, string.Empty))
                        {
                            result = JalnetiaError.Success;

                            MySim.RequiresPin = false;
                            tempHandler.SimSetObject(MySim);
                        }
                    }

                    if (result != JalnetiaError.Success)
                    {
                        MySim.RequiresPin = previousRequiresPin;
                        tempHandler.SimSetObject(MySim);
                    }

                    // Wait due to delay in Set operation
                    Thread.Sleep(5000);

                    tempHandler.SimTriggerOnIsPinRequestedChange(state, result);
                }
                catch (Exception ex)
                {
                    JalnetiaManager.LogError(ex.Message);
                }
            }
        }

        static SimManager()
        {
            singleton = null;
            singletonLock = new object();
        }

        /// <summary>
        /// Subscribes to the request events before clearing the snapshot, so requests can reach
        /// this instance from construction on.
        /// </summary>
        private SimManager(RndisDeviceManager parent, ISdkHandling tempHandler)
        {
            this.parent = parent;
            informationLock = new object();

            this.tempHandler = tempHandler;
            this.tempHandler.SimChangePinCalled += OnChangePinCalled;
            this.tempHandler.SimEnterPinCalled += OnEnterPinCalled;
            this.tempHandler.SimEnterPukCalled += OnEnterPukCalled;
            this.tempHandler.SimSetIsPinRequestedCalled += OnSetIsPinRequestedCalled;

            RemoveJalnetiaObject();
        }

    }
}
