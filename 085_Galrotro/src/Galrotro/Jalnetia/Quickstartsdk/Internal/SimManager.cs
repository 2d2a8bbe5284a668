/*
 * Keeps the process-wide view of a GSM device's SIM card and answers PIN requests. One instance,
 * created on first request, polls the device through parent.SimHandler in UpdateSim, builds a Sim
 * from the data, publishes it through tempHandler.SimSetObject, and raises status and
 * attempt-count events when those values change. The same instance subscribes to the handler's
 * change-PIN, enter-PIN, enter-PUK and PIN-request events, runs each operation on the device under
 * informationLock, and reports the outcome through the matching trigger. All calls block, and
 * polling and the handlers sleep for seconds at a time.
 */
using Galrotro.Jalnetia.Contracts;
using CommonObjects.Level0;
using System.Threading;
using Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi;

namespace Galrotro.Jalnetia.Quickstartsdk.Internal
{
    internal class SimManager
    {
        /// <summary>
        /// Guards the lazy creation in GetObject; the static constructor sets it before any use.
        /// </summary>
        private static readonly object singletonLock;
        private static SimManager singleton;

        private readonly RndisDeviceManager parent;
        private readonly object informationLock;
        private readonly ISdkHandling tempHandler;

        /// <summary>
        /// Set after the first successful read in UpdateSimInformation and never cleared, so
        /// RequiresPin is taken from the device only once per instance. After that it is carried
        /// over from MySim, which keeps the value the PIN handlers set.
        /// </summary>
        private bool simLockChecked;

        internal Sim MySim { get; private set; }
        /// <summary>
        /// This class only ever sets it to true, so the Accessible message is logged once for the
        /// life of the instance.
        /// </summary>
        internal bool SimAccessibleReported { get; private set; }

        static SimManager()
        {
            singleton = null;
            singletonLock = new object();
        }

        /// <summary>
        /// Only the first call creates the instance. The parent and tempHandler passed to later
        /// calls are ignored, and the first pair stays in use.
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
        /// Subscribes to the four SIM events and then clears MySim, so the handler holds a null SIM
        /// object from the start.
        /// </summary>
        private SimManager(RndisDeviceManager parent, ISdkHandling tempHandler)
        {
            this.parent               = parent;
            this.informationLock      = new object();
            this.tempHandler          = tempHandler;
            this.tempHandler.SimChangePinCalled          += OnChangePinCalled;
            this.tempHandler.SimEnterPinCalled           += OnEnterPinCalled;
            this.tempHandler.SimEnterPukCalled           += OnEnterPukCalled;
            this.tempHandler.SimSetIsPinRequestedCalled  += OnSetIsPinRequestedCalled;
            RemoveJalnetiaObject();
        }

        internal void RemoveJalnetiaObject()
        {
            MySim                     = null;
            tempHandler.SimSetObject(null);
        }

        /// <summary>
        /// Returns true only when a SIM appears for the first time. A changed SIM is still stored
        /// and published and its events raised, but the call returns false, as it also does when
        /// the device is not Ready, the read fails or no SIM data arrives. Example: MySim has 3 PIN
        /// attempts left and the device now reports 2; MySim is replaced,
        /// SimTriggerOnPinAttemptsRemaining fires, and the result is false.
        /// </summary>
        internal bool UpdateSim()
        {
            GsmDevice device    = parent.GetGsmDevice();
            if (device.Status == JalnetiaDeviceStatus.Ready)
            {
                Sim tempSim                 = null;
                QsSimData simData           = null;
                try
                {
                    // This first read only decides whether a SIM is present; UpdateSimInformation
                    // reads again for the values that are actually stored.
                    simData                 = parent.SimHandler.GetSimData();
                }
                catch
                {
                    return false;
                }

                if ((simData != null) && (simData.State != JalnetiaSimStatus.None))
                {
                    Thread.Sleep(200);
                    Sim inputSim            = new Sim();
                    // With no earlier SIM, the new object starts empty. Otherwise it starts as a
                    // copy of MySim, so fields the next step does not refresh keep their old
                    // values.
                    if(MySim == null)
                    {
                        Thread.Sleep(500);
                    }
                    else
                    {
                        inputSim.HomeOpId               = MySim.HomeOpId;
                        inputSim.IccId                  = MySim.IccId;
                        inputSim.Imsi                   = MySim.Imsi;
                        inputSim.Msisdn                 = MySim.Msisdn;
                        inputSim.PinAttemptsRemaining   = MySim.PinAttemptsRemaining;
                        inputSim.PukAttemptsRemaining   = MySim.PukAttemptsRemaining;
                        inputSim.RequiresPin            = MySim.RequiresPin;
                        inputSim.Status                 = MySim.Status;
                    }
                    tempSim                 = UpdateSimInformation(inputSim);
                }
                if ((MySim == null) && (tempSim == null))
                {
                    return false;
                }
                // A failed refresh leaves the old SIM published; only RemoveJalnetiaObject clears
                // it.
                if ((MySim != null) && (tempSim == null))
                {
                    return false;
                }
                if ((MySim == null) && (tempSim != null))
                {
                    MySim                   = tempSim;
                    tempHandler.SimSetObject(MySim);
                    Logger.Log(System.Diagnostics.TraceLevel.Info, "JalnetiaGsmDevice.UpdateSim(). A new SIM found !!!");
                    return true;
                }

                bool statusChange           = false;
                bool pinAttemptChange       = false;
                bool pukAttemptChange       = false;

                if (MySim.Status != tempSim.Status)
                {
                    statusChange            = true;
                }
                if (MySim.PinAttemptsRemaining != tempSim.PinAttemptsRemaining)
                {
                    pinAttemptChange        = true;
                }
                if(MySim.PukAttemptsRemaining != tempSim.PukAttemptsRemaining)
                {
                    pukAttemptChange        = true;
                }
                // MySim is replaced and published before the events fire, so listeners that read
                // the SIM object see the new values.
                MySim                       = tempSim;
                tempHandler.SimSetObject(MySim);
                if(statusChange)
                {
                    tempHandler.SimTriggerOnStatus();
                }
                if(pinAttemptChange)
                {
                    tempHandler.SimTriggerOnPinAttemptsRemaining();
                }
                if(pukAttemptChange)
                {
                    tempHandler.SimTriggerOnPukAttemptsRemaining();
                }
            }
            return false;
        }

        /// <summary>
        /// Fills currentSim in place and returns it. It returns null when the read throws, gives no
        /// data or reports state None, and returns currentSim unchanged if the device is not Ready.
        /// </summary>
        private Sim UpdateSimInformation(Sim currentSim)
        {
            Sim updateSim = currentSim;

            GsmDevice device = parent.GetGsmDevice();
            if (device.Status == JalnetiaDeviceStatus.Ready)
            {
                QsSimData simData   = null;
                try
                {
                    simData         = parent.SimHandler.GetSimData();
                }
                catch
                {
                    return null;
                }
                if (simData == null)
                {
                    return null;
                }
                if (!simLockChecked)
                {
                    simLockChecked  = true;
                    updateSim.RequiresPin = simData.RequiresPin;
                }
                // Status and attempt counts come from this first read; the later reads in the wait
                // loop supply only identity fields.
                updateSim.Status = simData.State;
                updateSim.PinAttemptsRemaining = simData.PinAttemptsRemaining;
                updateSim.PukAttemptsRemaining = simData.PukAttemptsRemaining;

                if (simData.State == JalnetiaSimStatus.Accessible)
                {
                    parent.SimcardUnlocked = true;
                    
                    if (!SimAccessibleReported)
                    {
                        Logger.Log(System.Diagnostics.TraceLevel.Info, "JalnetiaGsmDevice.UpdateSimInformation(). SIM state is Accessible!");
                        SimAccessibleReported = true;
                    }
                    // Polls up to 120 times with 100 ms sleeps, about 12 seconds in all, until
                    // HomeOperatorID is non-empty, then copies MSISDN, ICCID, IMSI and operator ID
                    // together. If the ID stays empty, those fields keep the values copied from
                    // the previous SIM. A failed read inside the loop discards the whole update by
                    // returning null.
                    for (int connectDelay = 0; connectDelay < 120; connectDelay++)
                    {
                        Thread.Sleep(100);
                        try
                        {
                            simData = parent.SimHandler.GetSimData();
                        }
                        catch
                        {
                            return null;
                        }
                        if (simData == null)
                        {
                            return null;
                        }
                        if (!string.IsNullOrEmpty(simData.HomeOperatorID))
                        {
                            updateSim.Msisdn = simData.MSISDN;
                            updateSim.IccId = simData.Iccid;
                            updateSim.Imsi = simData.Imsi;
                            updateSim.HomeOpId = simData.HomeOperatorID;
                            break;
                        }
                    }
                }
                else
                {
                    // Any state other than Accessible marks the card as locked on the parent;
                    // state None also means there is no SIM.
                    parent.SimcardUnlocked = false;
                    if (simData.State == JalnetiaSimStatus.None)
                    {
                        return null;
                    }
                }
            }  
            return updateSim;
        }

        /// <summary>
        /// Each PIN handler takes informationLock, so only one PIN operation runs at a time. An
        /// exception is logged with its message only, and the completion trigger is then not
        /// raised. Here the result is reported after a fixed 5000 ms sleep, whether or not the
        /// change succeeded.
        /// </summary>
        private void OnChangePinCalled(string currentPin, string newPin, object state)
        {
            lock (informationLock)
            {
                try
                {
                    JalnetiaError temp = JalnetiaError.OtherError;
                    if (parent.SimHandler.ExecutePinOperation(PinOperationType.PinModification, currentPin, newPin, string.Empty))
                    {
                        temp = JalnetiaError.None;
                    }
                    Thread.Sleep(5000);
                    tempHandler.SimTriggerOnChangePin(state, temp);
                }
                catch (System.Exception exc)
                {
                    JalnetiaManager.LogError(exc.Message);
                }
            }            
        }

        private void OnEnterPinCalled(string currentPin, object state)
        {
            lock (informationLock)
            {
                try
                {
                    JalnetiaError error = JalnetiaError.OtherError;
                    if (parent.SimHandler.ExecutePinOperation(PinOperationType.PinValidation, currentPin, string.Empty, string.Empty))
                    {
                        // Waits for the device to finish validating, then refreshes the SIM before
                        // the caller's trigger fires. The refresh may spend up to about 12 seconds
                        // waiting for operator data, all while informationLock is held.
                        parent.SimHandler.WaitingForResultExecutingOperation(PinOperationType.PinValidation);
                        error = JalnetiaError.None;
                        Logger.Log(System.Diagnostics.TraceLevel.Info, "JalnetiaSim.EnterPinThread(). Enter PIN successfull !");
                        UpdateSim(); 
                    }
                    else
                    {
                        Logger.Log(System.Diagnostics.TraceLevel.Info, "JalnetiaSim.EnterPinThread(). Enter PIN failed !");
                    }
                    tempHandler.SimTriggerOnEnterPin(state, error);
                }
                catch (System.Exception exc)
                {
                    JalnetiaManager.LogError(exc.Message);
                }
            }
        }

        private void OnEnterPukCalled(string puk, string pin, object state)
        {
            lock (informationLock)
            {
                try
                {
                    JalnetiaError error = JalnetiaError.OtherError;
                    // The PIN goes in the current-PIN argument and the PUK in the last one. Unlike
                    // PIN entry, no SIM refresh follows, so MySim reflects the unlock only after
                    // the next UpdateSim.
                    if (parent.SimHandler.ExecutePinOperation(PinOperationType.PukUnlock, pin, string.Empty, puk))
                    {
                        error = JalnetiaError.None;
                        Logger.Log(System.Diagnostics.TraceLevel.Info, "JalnetiaSim.EnterPinThread(). Enter PUK successfull !");
                    }
                    else
                    {
                        Logger.Log(System.Diagnostics.TraceLevel.Info, "JalnetiaSim.EnterPinThread(). Enter PUK failed !");
                    }
                    tempHandler.SimTriggerOnEnterPuk(state, error);
                }
                catch (System.Exception exc)
                {
                    JalnetiaManager.LogError(exc.Message);
                }
            }
        }

        /// <summary>
        /// A null MySim makes the first access throw; the exception is logged and the caller gets
        /// no completion trigger. Both PinEnable and PinDisable pass the PIN as the current and the
        /// new value.
        /// </summary>
        private void OnSetIsPinRequestedCalled(string pin, bool request, object state)
        {
            lock (informationLock)
            {
                try
                {
                    JalnetiaError error = JalnetiaError.OtherError;
                    // RequiresPin is published as requested before the device answers; on failure
                    // the previous value is restored.
                    bool previousRequiresPin = MySim.RequiresPin;
                    MySim.RequiresPin = request;
                    tempHandler.SimSetObject(MySim);
                    if (request)
                    {
                        if (parent.SimHandler.ExecutePinOperation(PinOperationType.PinEnable, pin, pin, string.Empty))
                        {
                            error = JalnetiaError.None;
                            MySim.RequiresPin = true;
                            tempHandler.SimSetObject(MySim);
                        }
                    }
                    else
                    {
                        if (parent.SimHandler.ExecutePinOperation(PinOperationType.PinDisable, pin, pin, string.Empty))
                        {
                            error = JalnetiaError.None;
                            MySim.RequiresPin = false;
                            tempHandler.SimSetObject(MySim);
                        }
                    }
                    // Example: request is true, RequiresPin was false, and the device refuses.
                    // RequiresPin is published as true, restored to false here, and OtherError is
                    // reported.
                    if (error != JalnetiaError.None)
                    {
                        MySim.RequiresPin = previousRequiresPin;
                        tempHandler.SimSetObject(MySim);
                    }
                    Thread.Sleep(5000);
                    tempHandler.SimTriggerOnIsPinRequestedChange(state, error);
                }
                catch (System.Exception exc)
                {
                    JalnetiaManager.LogError(exc.Message);
                }
            }
        }
    }
}
