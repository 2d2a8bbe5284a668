/*
 * Bridges an MbbManager mobile broadband layer to the Jalnetia device model. Jalnetia requests go
 * to MbbManager, and its completion and state events become Fire calls on the selected
 * JalnetiaDevice. The constructor stores shared selection, retry and WinRT objects, subscribes all
 * handlers once, then clears the selection and rebuilds the device list. A nonzero request id is
 * registered with MbnCallsManager together with the caller's state, and the completion handler
 * fetches that state back by the same id. Most handlers act only when the event's device id equals
 * deviceSelection.SelectedDeviceId. Several events call CheckSelectAfterReset to restore the last
 * selected device.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using MbnHelper;
using Galrotro.Jalnetia.Contracts;

namespace Galrotro.Jalnetia.Mbnsdk
{
    /// <summary>
    /// This class should be cleansed from all Mbn data types, because in
    /// the not-CE-environment the mbbdriver.dll delivers a special implementation
    /// of microsoft.mbn.dll, which should deliver a proxy to the real
    /// microsoft.mbn.dll (which is part of the MMPC application).
    /// Unfortunately this proxy is not able to deliver anything, not even 
    /// events if no device is connected.
    /// Additionally it is not able to provide us a device presence status,
    /// because this is part of WMI. Therfore mbn.dll cannot described using
    /// interfaces (at least not without lots of effort) and COM.
    /// </summary>
    internal class MbnWrapper
    {
        //JalnetiaManager can be accessed from WLNotify, that means we should provide 
        //a central instance
        internal static JalnetiaManager DM { get; set; }

        // Jalnetia callbacks
        internal event EventHandler OnPinInfoReady;
        /// <summary>
        /// Raised with a null sender and null args by the subscriber-information handler and by the
        /// SendDeviceReadyStateChanged handler, for any device. OnPinInfoReady above is raised the
        /// same way, but only after a PIN state query completes for the selected device with a
        /// usable SIM object.
        /// </summary>
        internal event EventHandler OnSubscriberInfoChange;

        /// <summary>
        /// Pairs request ids with caller state. mbnCall stores the state under an id cast to int,
        /// and the completion handlers call mbnCallback with the event's RequestId cast the same
        /// way, so both sides use the same key.
        /// </summary>
        private MbnCallsManager mbnCallsManager;

        //Unmanaged MbnWrapper
        private MbbManager m_mbbManager;

        //data to switch devices
        private DeviceSelectionData deviceSelection;

        //to configure connect retry
        private ConnectRetry connectRetry;

        //to remember the last ID of a pending SMS read request
        private ulong m_SmsRead_ReqId = 0;
        /// <summary>
        /// Together with m_SmsRead_ReqId this tracks one SMS read that may arrive in several pages.
        /// signalNewSms collects whether any page reported a new message, and both fields are reset
        /// after NewMessageAvailable has been fired.
        /// </summary>
        private bool signalNewSms = false;

        //Need WinRT wrapper for Mobility
        private WinRtApisWrapper winRtWrapper;

        //Constructor
        internal MbnWrapper(DeviceSelectionData deviceSelection, ConnectRetry connectRetry, WinRtApisWrapper winRtWrapper)
        {
            // The tracer lives for the using block and is disposed when the constructor body ends,
            // also when an exception leaves it; every traced method below follows the same
            // pattern.
            using (new MbnTracer())
            {
                //device selection data
                this.deviceSelection = deviceSelection;
                // Subscribed before any device is selected, so every later change of the selected
                // device passes through HandleUpdateSelectedDev and updates the manager's
                // IgnoreSms flag.
                this.deviceSelection.UpdateSelectedDev += HandleUpdateSelectedDev;

                //connect retry data
                this.connectRetry = connectRetry;

                //WinRT wrapper for Mobility
                this.winRtWrapper = winRtWrapper;

                //(Re-)Init Mbn stuff
                InitOneTime();
                // Order matters: InitEveryTime reads m_mbbManager.CurrentDevice, so InitOneTime
                // must already have stored the manager, or the first dereference would throw.
                InitEveryTime();
            }
        }

        /// <summary>
        /// the one timers, like init functions
        /// </summary>
        private void InitOneTime()
        {
            using (new MbnTracer())
            {
                // Both managers come from static GetObject calls and are kept in fields.
                // InitMbbEvents relies on m_mbbManager already being set, which is why it runs
                // last.
                mbnCallsManager = MbnCallsManager.GetObject();
                m_mbbManager = MbbManager.GetObject();
                InitMbbEvents();
            }
        }

        /// <summary>
        /// init mbn stuff
        /// </summary>
        internal void InitEveryTime()
        {
            // Can be called again after construction to reset. It clears the manager's current
            // device and the wrapper's selection together, so neither side keeps a device the
            // other has dropped, and then rebuilds the JalnetiaDevice list from the manager's
            // device list.
            using (new MbnTracer())
            {
                //if there was a device selected, then no longer select it
                if (m_mbbManager.CurrentDevice != null || deviceSelection.Selected != null)
                {
                    // Either side being non-null is enough to reset both, so a selection that
                    // exists on one side only is also cleared.
                    JalnetiaLogger.Log(TraceLevel.Info, "Setting current dev to null");
                    m_mbbManager.CurrentDevice = null;
                    deviceSelection.Selected = null;
                }
                //init device descriptions
                UpdateDeviceDescriptions();
            }
        }

        /// <summary>
        /// Register all relevant Mbn event handler.
        /// </summary>
        private void InitMbbEvents()
        {
            // Called once from InitOneTime. A second call would attach every handler again, and
            // each MbbManager event would then be handled twice.
            using (new MbnTracer())
            {
                // handling of status arrival and removal
                this.m_mbbManager.OnDeviceArrival += m_mbbManager_OnDeviceArrival;
                this.m_mbbManager.OnDeviceRemoval += m_mbbManager_OnDeviceRemoval;
                this.m_mbbManager.OnRadioStateChange += m_mbbManager_OnRadioStateChange;

                // handling of software radio enablig / disabling
                this.m_mbbManager.OnScanNetworkComplete += m_mbbManager_OnScanNetworkComplete;
                this.m_mbbManager.OnSetSoftwareRadioStateComplete += m_mbbManager_OnSetSoftwareRadioStateComplete;

                // handling signal stuff
                this.m_mbbManager.OnSignalStateChanged += m_mbbManager_OnSignalStateChanged;

                // handling device initialization (after SIM pin entering)
                this.m_mbbManager.OnDeviceReadyStateChanged += m_mbbManager_OnDeviceReadyStateChanged;
                this.m_mbbManager.OnDeviceHomeProviderAvailable += m_mbbManager_OnDeviceHomeProviderAvailable;
                this.m_mbbManager.OnDeviceCurrentProviderIdAvailable += m_mbbManager_OnDeviceCurrentProviderIdAvailable;
                this.m_mbbManager.OnSubscriberInformationChange += m_mbbManager_OnSubscriberInformationChange;

                // network connection status change
                this.m_mbbManager.OnConnectionStateChanged += m_mbbManager_OnConnectionStateChanged;
                this.m_mbbManager.OnConnectionComplete += m_mbbManager_OnConnectionComplete;
                this.m_mbbManager.OnDisconnectComplete += m_mbbManager_OnDisconnectComplete;
                this.m_mbbManager.OnConnectionArrival += m_mbbManager_OnConnectionArrival;
                this.m_mbbManager.OnConnectionRemoval += m_mbbManager_OnConnectionRemoval;

                // handling pin and puk
                this.m_mbbManager.OnPinEnterComplete += m_mbbManager_OnPINEnterComplete;
                this.m_mbbManager.OnPinChangeComplete += m_mbbManager_OnPINChangeComplete;
                this.m_mbbManager.OnPinEnableComplete += m_mbbManager_OnPINEnableComplete;
                this.m_mbbManager.OnPinDisableComplete += m_mbbManager_OnPINDisableComplete;
                // puk is also handled as unblock
                this.m_mbbManager.OnPinUnblockComplete += m_mbbManager_OnUnblockComplete;
                this.m_mbbManager.OnGetPinStateComplete += m_mbbManager_OnGetPinStateComplete;

                // handling sms
                this.m_mbbManager.OnSmsSendComplete += m_mbbManager_OnSmsSendComplete;
                this.m_mbbManager.OnSmsStatusChange += m_mbbManager_OnSmsStatusChange;
                this.m_mbbManager.OnSmsDeleteComplete += m_mbbManager_OnSmsDeleteComplete;
                this.m_mbbManager.OnSmsReadComplete += m_mbbManager_OnSmsReadComplete;

                //For raising events in Jalnetia module
                this.m_mbbManager.OnUpdateReadSmsHandler += m_mbbManager_OnUpdateReadSmsHandler;

                // handling packet service status
                this.m_mbbManager.OnPacketServiceStateChange += m_mbbManager_OnPacketServiceStateChange;

                //register mode
                this.m_mbbManager.OnSetRegisterModeComplete += m_mbbManager_OnSetRegisterModeComplete;
                this.m_mbbManager.OnRegisterModeAvailable += m_mbbManager_OnRegisterModeAvailable;
                this.m_mbbManager.OnRegisterStateChange += m_mbbManager_OnRegisterStateChange;

                //Mobility changes
                this.m_mbbManager.SendDeviceReadyStateChanged += m_mbbManager_SendDeviceReadyStateChanged;
            }
        }

        /// <summary>
        /// Currently used only to ignore Mbn SMS
        /// </summary>
        internal bool IsExecuteable
        {
            get
            {
                // Read from the manager on every access; nothing is cached here.
                return m_mbbManager.IsExecutable;
            }
        }

        //always load all device info from the list of connected devices in MbnWrapper
        internal List<IJalnetiaDeviceDescription> GetDeviceDescriptions()
        {
            // Unlike UpdateDeviceDescriptions, which walks m_mbbManager.Devices, this reads the
            // devices fresh with ImmediateReadDevices on every call. It returns an empty list when
            // the manager is null, and otherwise one description per device in the order the
            // manager returns them, so two devices give two descriptions.
            using (new MbnTracer())
            {

                List<IJalnetiaDeviceDescription> ret = new List<IJalnetiaDeviceDescription>();
                List<MbbDevice> myMbbDevices = new List<MbbDevice>();

                if (m_mbbManager != null)
                {
                    // Replaces the empty placeholder list with the manager's result; only that
                    // result is used.
                    myMbbDevices = m_mbbManager.ImmediateReadDevices();

                    //generate IJalnetiaDeviceDescriptions
                    foreach (MbbDevice mbbDev in myMbbDevices)
                    {
                        JalnetiaDeviceDescription dddesc = new JalnetiaDeviceDescription(mbbDev);
                        ret.Add(dddesc);
                        MbnHelperLogger.Log(TraceLevel.Info, "JalnetiaDevDescription Id:{0}", new object[] 
                        { 
                            dddesc.DeviceInstanceId
                        });
                    }
                }
                return ret;
            }
        }

        internal JalnetiaDevice SelectDevice(string deviceInstanceId)
        {
            // Maps a device instance id to the manager's device id, makes that device current on
            // the manager, and returns the matching JalnetiaDevice. Null is returned when the
            // manager is missing, the id has no match, the current device could not be set, or an
            // exception occurs. SelectedDeviceId is set only on success, and the event handlers
            // filter on it.
            using (new MbnTracer(deviceInstanceId))
            {
                try
                {
                    JalnetiaLogger.Log(TraceLevel.Info,
                                   "MbnWrapper SelectDevice DII: {0}",
                                   new object[] { deviceInstanceId });

                    if (m_mbbManager == null)
                    {
                        JalnetiaLogger.Log(TraceLevel.Info, "m_mbbManager is null, returning");
                        return null;
                    }

                    //update devices
                    UpdateDeviceDescriptions();
                    JalnetiaLogger.Log(TraceLevel.Info,
                                   "Updated device descriptions at MbnWrapper.SelectDevice");

                    //get Mbn id of device
                    string mbnDeviceId = GetMbnDeviceId(deviceInstanceId);

                    //if mbn id empty, device not found -> unselect at least and return
                    if (mbnDeviceId.Length <= 0)
                    {
                        // Both the manager's device list and the JalnetiaDevice list are refreshed
                        // before returning null, so a later call works on current data.
                        JalnetiaLogger.Log(TraceLevel.Info, "Couldn't get mbbDeviceId, returning");

                        // called to push last know cache into MbnDevices list
                        m_mbbManager.ReadDevices();

                        // called to push last know cache into DeviceDescription list
                        UpdateDeviceDescriptions();
                        return null;
                    }

                    //set current device
                    if (m_mbbManager.CurrentDevice != null
                        &&
                        m_mbbManager.CurrentDevice.DeviceId == mbnDeviceId)
                    {
                        // SetCurrentDevice is skipped when the device is already current, so the
                        // existing current device object is kept.
                        JalnetiaLogger.Log(TraceLevel.Info, "Device already selected as current device");
                    }
                    else
                    {
                        m_mbbManager.SetCurrentDevice(mbnDeviceId);
                    }

                    //some final checks
                    if (m_mbbManager.CurrentDevice == null
                        ||
                        m_mbbManager.CurrentDevice.DeviceId != mbnDeviceId)
                    {
                        JalnetiaLogger.Log(TraceLevel.Info, "Failed to set current device, exiting");
                        return null;
                    }

                    // Recorded only after the check above succeeds, so a failed selection leaves
                    // the last selected device on the manager unchanged.
                    m_mbbManager.SetLastSelectedDevice(mbnDeviceId);

                    //existing or new selction data
                    JalnetiaDevice ret = deviceSelection.SelectDevice(deviceInstanceId, m_mbbManager.MbbDevServicesManager);

                    // The selected id is stored only when Jalnetia produced a device, so the event
                    // handlers never match a device that has no JalnetiaDevice.
                    if (ret != null)
                    {
                        deviceSelection.SelectedDeviceId = m_mbbManager.CurrentDevice.DeviceId;
                    }

                    return ret;
                }
                catch (Exception ex)
                {
                    // Exceptions are logged, and the caller gets null just as for an unknown
                    // device.
                    MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
                    return null;
                }
            }
        }

        /// <summary>
        /// Plain string equality on the stored id. After a removal the stored id is String.Empty,
        /// so only an empty deviceId would match then; two nulls also compare equal.
        /// </summary>
        internal bool IsSelectedDevice(string deviceId)
        {
            if (deviceSelection.SelectedDeviceId == deviceId)
            {
                return true;
            }

            return false;
        }

        internal bool HasSelectedDeviceGotPinInfo()
        {
            // Returns true once PIN state is known or cannot come. With no current device, or when
            // a PIN query is still needed, it returns false. In the last case it starts
            // GetPinInfo, whose completion arrives in m_mbbManager_OnGetPinStateComplete and
            // raises OnPinInfoReady.
            using (new MbnTracer())
            {
                if (m_mbbManager.CurrentDevice != null)
                {
                    MbnHelperLogger.Log(TraceLevel.Info,
                                 "Mbn IsSelectedDI:PinInfo=" + ((m_mbbManager.CurrentDevice.PinInfo == null) ? "NULL" : "NOT NULL"));
                    // PinInfo with PinState None counts as no information, just like a null
                    // PinInfo.
                    if (m_mbbManager.CurrentDevice.PinInfo != null
                        &&
                        m_mbbManager.CurrentDevice.PinInfo.PinState != MbnApiPinState.None)
                    {
                        JalnetiaLogger.Log(TraceLevel.Info, "Mbn IsSelectedDeviceInitialized True: " +
                                    m_mbbManager.CurrentDevice.PinInfo.AttemptsRemaining);
                        return true;
                    }
                    else
                    {
                        MbnApiReadyState readyState = m_mbbManager.CurrentDevice.State;
                        // These ready states mean no PIN exchange will follow, so the device
                        // counts as settled without PIN information.
                        if (readyState == MbnApiReadyState.SimNotInserted ||
                               readyState == MbnApiReadyState.BadSim ||
                               readyState == MbnApiReadyState.DeviceBlocked ||
                               readyState == MbnApiReadyState.Failure ||
                               readyState == MbnApiReadyState.NotActivated)
                        {
                            JalnetiaLogger.Log(TraceLevel.Info, "Mbn IsSelectedDeviceInitialized:State:{0}",
                           new object[] {
                            readyState.ToString()});
                            return true;
                        }
                        else if (m_mbbManager.CurrentDevice.Connection != null &&
                            m_mbbManager.CurrentDevice.Connection.State == MbnApiActivationState.Activated)
                        {
                            // An activated connection implies a usable device, so the stored ready
                            // state is raised to Initialized when it says otherwise.
                            if (readyState != MbnApiReadyState.Initialized)
                            {
                                JalnetiaLogger.Log(TraceLevel.Info, "Connection.State==Activated, Device.State should be initialised. Fix this.");
                                m_mbbManager.CurrentDevice.State = MbnApiReadyState.Initialized;
                            }
                            //Create dummy pininfo to ensure event is triggered
                            MbbPinInfo info = new MbbPinInfo();

                            m_mbbManager.CurrentDevice.SetPinInfo(info);

                            JalnetiaLogger.Log(TraceLevel.Info, "Mbn IsSelectedDeviceInitialized:State:{0};ConnectionState={1}",
                                new object[] {
                            readyState.ToString(),
                            m_mbbManager.CurrentDevice.Connection.State.ToString()});
                            return true;
                        }
                        else
                        {
                            JalnetiaLogger.Log(TraceLevel.Info, "Mbn IsSelectedDeviceInitialized false");
                            // Asynchronous request. This call still returns false, and the answer
                            // is delivered later through OnPinInfoReady.
                            m_mbbManager.GetPinInfo(m_mbbManager.CurrentDevice.DeviceId);
                        }
                    }
                }
                return false;
            }
        }

        internal void CallFireOnNetwork()
        {
            // Does nothing when no device is selected.
            if (deviceSelection.Selected != null)
            {
                deviceSelection.Selected.FireOnNetwork();
            }
        }

        internal void EnterPin(MbbDevice mbbDevice, string pin, Object state)
        {
            // Requests the PIN entry and keeps the caller's state until
            // m_mbbManager_OnPINEnterComplete reports the result. A zero request id means nothing
            // was issued, and a failure with JalnetiaError.Other is then fired at once, so the
            // caller still gets a result.
            using (new MbnTracer("mbbDevice=" + mbbDevice.ToString() + ", PIN, state=" + ((state == null ? "NULL" : state.ToString()))))
            {
                ulong reqId = m_mbbManager.PinEnter(pin, mbbDevice.DeviceId);
                if (reqId != 0)
                {
                    mbnCallsManager.mbnCall((int)reqId, MbnCallsManager.RequestName.Unknown, state);
                }
                else
                {
                    if (deviceSelection.Selected != null)
                    {
                        // Only the PIN entry failure path refreshes SIM state and attempts before
                        // firing; the PUK, change and enable/disable paths fire the result only.
                        deviceSelection.Selected.InternalSim.GenerateStateAndAttemptsFromPininfo(SimOperationType.PinOperation, JalnetiaError.Other);
                        JalnetiaRequestResult requestResult = new JalnetiaRequestResult(state, JalnetiaError.Other);
                        deviceSelection.Selected.InternalSim.FireOnPinEnter(requestResult);
                        JalnetiaLogger.Log(TraceLevel.Warning, "EnterPin: return JalnetiaError.Other");
                    }
                    else
                    {
                        // With no selected device there is nowhere to report to, so the caller
                        // gets no result at all.
                        JalnetiaLogger.Log(TraceLevel.Warning, "EnterPin: totaly ignored");
                    }
                }
            }
        }

        internal void EnterPuk(MbbDevice mbbDevice, string puk, string pin, Object state)
        {
            // The PUK is sent as an unblock together with the new PIN. Its completion arrives in
            // m_mbbManager_OnUnblockComplete, and a zero request id gives an immediate Other
            // failure through FireOnPukEnter.
            using (new MbnTracer("mbbDevice=" + mbbDevice.ToString() + ", PUK, state=" + ((state == null ? "NULL" : state.ToString()))))
            {
                ulong reqId = m_mbbManager.PinUnblock(puk, pin, mbbDevice.DeviceId);
                if (reqId != 0)
                {
                    mbnCallsManager.mbnCall((int)reqId, MbnCallsManager.RequestName.Unknown, state);
                }
                else
                {
                    if (deviceSelection.Selected != null)
                    {
                        JalnetiaRequestResult requestResult = new JalnetiaRequestResult(state, JalnetiaError.Other);
                        deviceSelection.Selected.InternalSim.FireOnPukEnter(requestResult);
                        JalnetiaLogger.Log(TraceLevel.Warning, "EnterPuk: return JalnetiaError.Other");
                    }
                    else
                    {
                        JalnetiaLogger.Log(TraceLevel.Warning, "EnterPuk: totaly ignored");
                    }
                }
            }
        }

        internal void ChangePin(MbbDevice mbbDevice, string oldPin, string newPin, Object state)
        {
            // Completion arrives in m_mbbManager_OnPINChangeComplete. A zero request id gives an
            // immediate Other failure through FireOnPinChange when a device is selected.
            using (new MbnTracer("mbbDevice=" + mbbDevice.ToString() + ", OLD, NEW, state=" + ((state == null ? "NULL" : state.ToString()))))
            {
                ulong reqId = m_mbbManager.PinChange(oldPin, newPin, mbbDevice.DeviceId);
                if (reqId != 0)
                {
                    mbnCallsManager.mbnCall((int)reqId, MbnCallsManager.RequestName.Unknown, state);
                }
                else
                {
                    if (deviceSelection.Selected != null)
                    {
                        JalnetiaRequestResult requestResult = new JalnetiaRequestResult(state, JalnetiaError.Other);
                        deviceSelection.Selected.InternalSim.FireOnPinChange(requestResult);
                        JalnetiaLogger.Log(TraceLevel.Warning, "ChangePin: return JalnetiaError.Other");
                    }
                    else
                    {
                        JalnetiaLogger.Log(TraceLevel.Warning, "ChangePin: totally ignored");
                    }
                }
            }

        }

        /// <summary>
        /// Request or block the PIN
        /// </summary>
        internal void SetIsPinRequested(MbbDevice mbbDevice, string pin, bool request, Object state)
        {
            // request true enables the PIN requirement and false disables it. Both completions,
            // m_mbbManager_OnPINEnableComplete and m_mbbManager_OnPINDisableComplete, answer
            // through FireOnIsPinRequestedChange.
            using (new MbnTracer("mbbDevice=" + mbbDevice.ToString() + ", PIN, " + request + ", state=" + ((state == null ? "NULL" : state.ToString()))))
            {
                // Starts at zero, so the check below treats the request as not issued unless
                // PinEnable or PinDisable returned an id.
                ulong reqId = 0;
                if (request)
                {
                    reqId = m_mbbManager.PinEnable(pin, mbbDevice.DeviceId);
                }
                else
                {
                    reqId = m_mbbManager.PinDisable(pin, mbbDevice.DeviceId);
                }

                if (reqId != 0)
                {
                    mbnCallsManager.mbnCall((int)reqId, MbnCallsManager.RequestName.Unknown, state);
                }
                else
                {
                    if (deviceSelection.Selected != null)
                    {
                        JalnetiaRequestResult requestResult = new JalnetiaRequestResult(state, JalnetiaError.Other);
                        deviceSelection.Selected.InternalSim.FireOnIsPinRequestedChange(requestResult);
                        JalnetiaLogger.Log(TraceLevel.Warning, "SetIsPinRequested: return JalnetiaError.Other");
                    }
                    else
                    {
                        JalnetiaLogger.Log(TraceLevel.Warning, "SetIsPinRequested: totaly ignored");
                    }
                }
            }
        }

        internal List<IJalnetiaIncomingSms> GetSmsList(MbbDevice mbbDevice, JalnetiaSmsAttribute selected)
        {
            // Synchronous: reads the device's stored messages through the translated filter and
            // copies each into a JalnetiaIncomingSms. No request id or callback is involved.
            using (new MbnTracer("mbbDevice=" + mbbDevice.ToString() + ", selected=" + selected.ToString()))
            {
                MbbSmsMessageFilter filter = TranslateSmsAttribute(selected);
                IEnumerable<MbbSmsIn> mbbSmsInEnum = mbbDevice.GetSmsMsgs(filter);

                List<IJalnetiaIncomingSms> retList = new List<IJalnetiaIncomingSms>();
                foreach (MbbSmsIn mbbSmsIn in mbbSmsInEnum)
                {
                    JalnetiaIncomingSms din = new JalnetiaIncomingSms();
                    // Statuses without a mapping come back as JalnetiaSmsAttribute.None.
                    din.Attribute = TranslateMbbSmsStatus(mbbSmsIn.Status);
                    // DeviceIndex is narrowed to int, and that value is what DeleteSms(mbbDevice,
                    // index, state) expects back.
                    din.Index = (int)mbbSmsIn.DeviceIndex;
                    din.PduString = mbbSmsIn.PduData;
                    JalnetiaLogger.Log(TraceLevel.Info,
                       "PduData={0}",
                       new object[] { 
                        din.PduString
                    });

                    retList.Add(din);
                }

                return retList;
            }
        }

        internal void SendSms(MbbDevice mbbDevice, IJalnetiaOutgoingSms sms, Object state)
        {
            // The outgoing message is built from the PDU string and length and is marked
            // ReadyToSend. A nonzero id is completed by m_mbbManager_OnSmsSendComplete; zero fires
            // an Other failure through the selected device's SMS handler.
            using (new MbnTracer())
            {
                MbbPduData[] myPduDatas = new MbbPduData[1];
                myPduDatas[0] = new MbbPduData(sms.PduString, sms.Length, MbbSmsSendStatus.ReadyToSend);
                MbbSmsOut mbbSmsOut = new MbbSmsOut(sms.PduString, sms.Length, MbbSmsSendStatus.ReadyToSend);
                ulong reqId = mbbDevice.SendSmsMsg(mbbSmsOut);
                if (reqId != 0)
                {
                    mbnCallsManager.mbnCall((int)reqId, MbnCallsManager.RequestName.Unknown, state);
                }
                else
                {
                    JalnetiaRequestResult requestResult = new JalnetiaRequestResult(state, JalnetiaError.Other);
                    deviceSelection.Selected.InternalSmsHandler.FireOnSendSms(requestResult);
                    JalnetiaLogger.Log(TraceLevel.Warning, "SendSms: return JalnetiaError.Other");
                }
            }
        }

        internal void DeleteSms(MbbDevice mbbDevice, JalnetiaSmsAttribute select, Object state)
        {
            // Deletes every message matching the filter; None maps to ALL. Unlike the index
            // overload, the request id is registered whatever its value, and completion arrives in
            // m_mbbManager_OnSmsDeleteComplete.
            using (new MbnTracer("mbbDevice=" + mbbDevice + ", select=" + select))
            {
                MbbSmsMessageFilter mbbSmsMessageFilter = TranslateSmsAttribute(select);
                ulong reqId = m_mbbManager.SmsManager.DeleteSmsMsgs(mbbDevice, mbbSmsMessageFilter, 0);
                mbnCallsManager.mbnCall((int)reqId, MbnCallsManager.RequestName.Unknown, state);
            }
        }

        internal void DeleteSms(MbbDevice mbbDevice, int index, Object state)
        {
            // Deletes one message by device index. The state is registered only for a nonzero id,
            // and the request is logged in both cases.
            using (new MbnTracer("mbbDevice=" + mbbDevice + ", index=" + index))
            {
                ulong reqId = m_mbbManager.SmsManager.DeleteSingleSms(mbbDevice.DeviceId, index);
                if (reqId != 0)
                {
                    mbnCallsManager.mbnCall((int)reqId, MbnCallsManager.RequestName.Unknown, state);
                }
                JalnetiaLogger.Log(TraceLevel.Info, "DeleteSms: " + reqId + " | " + state);
            }
        }

        /// <summary>
        /// Request sms status
        /// </summary>
        internal JalnetiaSmsStatus GetSmsStatus(MbbDevice mbbDevice)
        {
            // Maps the device's storage flags to a JalnetiaSmsStatus, and in most paths starts an
            // SMS read whose completion decides whether NewMessageAvailable is reported.
            using (new MbnTracer())
            {
                JalnetiaLogger.Log(TraceLevel.Info, "GetSmsStatus:");

                // A selected SIM that is not Accessible stops the query. When Selected or its SIM
                // is null, the query still goes ahead.
                if (deviceSelection.Selected != null
                    && deviceSelection.Selected.InternalSim != null
                    && deviceSelection.Selected.InternalSim.Status != JalnetiaSimStatus.Accessible)
                {
                    JalnetiaLogger.Log(TraceLevel.Info, "Can't get SMS status, wrong SIM status");

                    return JalnetiaSmsStatus.NotSupported;
                }

                MbbSmsStorageStatusInfo mbbSmsStorageStatusInfo;
                // Synchronous query; the storage info comes back through the out parameter.
                MbnError mbnError = m_mbbManager.SmsManager.GetSmsStatus(mbbDevice, out mbbSmsStorageStatusInfo);
                JalnetiaSmsStatus jalnetiaSmsStatus;

                if (mbnError == MbnError.E_MBN_OK)
                {
                    //0x1 == MBN_SMS_STORAGE_STATUS_NEW
                    //0x2 == MBN_SMS_STORAGE_STATUS_STORE_FULL
                    if ((mbbSmsStorageStatusInfo.status & MbbSmsStorageStatus.NEW_MESSAGE) != 0)
                    {
                        // A new message is reported as NoMessage for now. The read started below
                        // ends in m_mbbManager_OnSmsReadComplete, which fires NewMessageAvailable.
                        // Since the NEW bit is tested first, flags with both NEW and STORE_FULL
                        // set give NoMessage plus a read rather than StorageFull.
                        JalnetiaLogger.Log(TraceLevel.Info, "GetSmsStatus:NewMessage, set dummy value NoMessage");
                        jalnetiaSmsStatus = JalnetiaSmsStatus.NoMessage;

                        // The id is kept so the read completion only signals a new message while a
                        // read is pending.
                        m_SmsRead_ReqId = mbbDevice.ReadSmsMsgs();
                    }
                    else if ((mbbSmsStorageStatusInfo.status & MbbSmsStorageStatus.MESSAGE_STORE_FULL) != 0)
                    {
                        jalnetiaSmsStatus = JalnetiaSmsStatus.StorageFull;
                    }
                    else
                    {
                        jalnetiaSmsStatus = JalnetiaSmsStatus.NoMessage;
                    }

                    if (mbbDevice.SmsStatus != mbbSmsStorageStatusInfo.status)
                    {
                        // Caches the latest storage flags on the device object and writes only
                        // when they changed.
                        mbbDevice.SmsStatus = mbbSmsStorageStatusInfo.status;
                    }
                }
                else if (mbnError == MbnError.E_PENDING
                    && MbnUtilities.IsWin8PointOneOrHigher())
                {
                    //special case.. Device takes long to respond to SMS message queue request
                    // Jalnetia can wait, by responding to success with pending status 
                    jalnetiaSmsStatus = JalnetiaSmsStatus.NotSupported;

                    //then tell Jalnetia to wait
                    jalnetiaSmsStatus = JalnetiaSmsStatus.NoMessage;

                    // On a pending result the caller is told NoMessage, so it does not treat SMS
                    // as unsupported, and a read is started to pick up any messages.
                    m_SmsRead_ReqId = mbbDevice.ReadSmsMsgs();
                }
                else
                {
                    jalnetiaSmsStatus = JalnetiaSmsStatus.NotSupported;

                    jalnetiaSmsStatus = JalnetiaSmsStatus.NoMessage;
                    // Any other error also ends as NoMessage with a read started, the same as the
                    // pending case.
                    m_SmsRead_ReqId = mbbDevice.ReadSmsMsgs();
                }
                // On the error paths the logged storage fields are whatever the out parameter was
                // given by GetSmsStatus.
                JalnetiaLogger.Log(TraceLevel.Info, "status=" + mbbSmsStorageStatusInfo.status +
                    ";lastRecdMessageIndex=" + mbbSmsStorageStatusInfo.messageIndex +
                    "; JALNETIA OUT: jalnetiaSmsStatus=" + jalnetiaSmsStatus);

                return jalnetiaSmsStatus;
            }
        }

        /// <summary>
        /// Prefer Mobility internet connection
        /// When the newly selected device is a Mobility
        /// device, this event is captured, and the events 
        /// are forwarded through WinRT.
        /// </summary>
        public void HandleUpdateSelectedDev(object sender, string deviceId)
        {
            // Expects a non-null Selected when the event fires. A selected device without a WinRT
            // SMS handler uses SMS from the manager; one with such a handler makes the manager
            // ignore its own SMS, so messages come through one path only.
            if (deviceSelection.Selected.InternalRtSmsHandler == null)
            {
                m_mbbManager.IgnoreSms = false;
                JalnetiaLogger.Log(TraceLevel.Info, "SelectedDev uses MbnSms");
            }
            else
            {
                m_mbbManager.IgnoreSms = true;
                JalnetiaLogger.Log(TraceLevel.Info, "SelectedDev uses WinRtSms");
            }
        }

        #region Mbn Events

        #region handling of status arrival and removal

        /// <summary>
        /// called when a new mbn device arrived
        /// </summary>
        void m_mbbManager_OnDeviceArrival(object sender, MbbDevice device)
        {
            // Rebuilds the JalnetiaDevice list first, so a reselection in CheckSelectAfterReset
            // works on the new list.
            using (new MbnTracer())
            {
                try
                {
                    JalnetiaLogger.Log(TraceLevel.Info, "Mbn OnDeviceArrival (!!!): " + device.DeviceId);

                    //update devices
                    UpdateDeviceDescriptions();

                    //select on arrival
                    CheckSelectAfterReset();
                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                }
            }
        }

        /// <summary>
        /// called when an mbn device was removed from Windows
        /// </summary>
        void m_mbbManager_OnDeviceRemoval(object sender, MbbDevice device)
        {
            // Only the removal of the selected device changes selection. In that case the stored
            // id is cleared, the device object is cleared and disposed, and listeners get a
            // device-selected event with a null device and JalnetiaError.Other.
            using (new MbnTracer())
            {
                try
                {
                    JalnetiaLogger.Log(TraceLevel.Info, "Mbn OnDeviceRemoval: " + device.DeviceId);

                    //update devices
                    UpdateDeviceDescriptions();

                    if (deviceSelection.SelectedDeviceId == device.DeviceId)
                    {
                        // Inform of only a return of invalid device
                        DM.StopPortWrapper();
                        // Cleared before the device object is torn down, so events still arriving
                        // for this id no longer match.
                        deviceSelection.SelectedDeviceId = String.Empty;
                        if (deviceSelection.Selected != null)
                        {
                            // ClearOnRemoval runs before Dispose, and Selected is nulled last. A
                            // null Selected is what CheckSelectAfterReset looks for when the
                            // device returns.
                            deviceSelection.Selected.ClearOnRemoval();
                            deviceSelection.Selected.Dispose();
                            deviceSelection.Selected = null;
                        }
                        JalnetiaRequestResult requestResult = new JalnetiaRequestResult(null, JalnetiaError.Other);
                        JalnetiaLogger.Log(TraceLevel.Info, "FODS: ThreadSelectDevice(device removed)");
                        // A null device with an Other error tells listeners that the selection is
                        // gone.
                        DM.FireOnDeviceSelected(null, requestResult);
                    }
                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                }
            }
        }
        #endregion

        #region handling of software radio enablig / disabling

        /// <summary>
        /// called when a network scan completed
        /// </summary>
        void m_mbbManager_OnScanNetworkComplete(object sender, MbbDevice device, MbbEventExArgs eventExArgs)
        {
            // Builds the list of visible networks for the selected device and returns it with the
            // caller's stored state. Events for other devices, or while nothing is selected, are
            // ignored.
            using (new MbnTracer())
            {
                try
                {
                    JalnetiaLogger.Log(TraceLevel.Info, "Mbn OnScanNetworkCompelete: " + device.DeviceId);

                    //important, because when no active device selected, selectedDev.Network==null
                    if (deviceSelection.SelectedDeviceId == device.DeviceId
                        && deviceSelection.Selected != null)
                    {

                        //pass error
                        JalnetiaError dError = TranslateError((MbnError)eventExArgs.Status);

                        // Fetches the state saved under this request id, so the query answer
                        // reaches the caller that started the scan.
                        object state = mbnCallsManager.mbnCallback((int)eventExArgs.RequestId,
                                            MbnCallsManager.RequestName.Unknown);

                        JalnetiaRequestResult requestResult = new JalnetiaRequestResult(state, dError);
                        IList<IJalnetiaNetworkDescription> networks =
                            new List<IJalnetiaNetworkDescription>();
                        int providerCount;
                        // Each provider is expanded into up to three entries, one per radio
                        // family: i 0 is GSM, 1 is 3G, 2 is LTE. For example, a provider with Gprs
                        // and Lte data classes gives two entries, Gsm and LteCat1, with the same
                        // name, id and status.
                        foreach (MbbProvider prov in device.GetVisibleProviders(out providerCount))
                        {
                            for (int i = 0; i < 3; i++)
                            {
                                JalnetiaNetworkDescription nwDesc = new JalnetiaNetworkDescription();
                                nwDesc.CarrierId = prov.ProviderId;
                                nwDesc.Name = prov.ProviderName;
                                nwDesc.Status = JalnetiaNetworkStatus.Unknown;
                                // The status checks run in order and the later ones assign rather
                                // than OR. As a result Registered overrides NotAllowed, and
                                // NotAllowed overrides Available. A visible and registered provider
                                // ends as Current.
                                if ((prov.State & MbnApiProviderState.Visible)
                                    == MbnApiProviderState.Visible)
                                {
                                    // Available is ORed onto Unknown, while the later checks
                                    // assign over it.
                                    nwDesc.Status |= JalnetiaNetworkStatus.Available;
                                }
                                if ((prov.State & MbnApiProviderState.Forbidden)
                                    == MbnApiProviderState.Forbidden)
                                {
                                    nwDesc.Status = JalnetiaNetworkStatus.NotAllowed;
                                }
                                if ((prov.State & MbnApiProviderState.Registered)
                                    == MbnApiProviderState.Registered)
                                {
                                    nwDesc.Status = JalnetiaNetworkStatus.Current;
                                }
                                // An entry is kept only when the provider's data class includes
                                // that family, so a provider with no matching class adds nothing.
                                bool bAdd = false;
                                switch (i)
                                {
                                    case 0:
                                        if ((prov.DataClass & MbnApiDataClass.Edge)
                                                != 0
                                            || (prov.DataClass & MbnApiDataClass.Gprs)
                                                != 0)
                                        {
                                            nwDesc.RadioAccessTechnology =
                                                JalnetiaRadioAccessTechnology.Gsm;
                                            bAdd = true;
                                        }
                                        break;
                                    case 1:
                                        if ((prov.DataClass & MbnApiDataClass.Umts)
                                                != 0
                                            || (prov.DataClass & MbnApiDataClass.Hsdpa)
                                                != 0
                                            || (prov.DataClass & MbnApiDataClass.HspaPlus)
                                                != 0
                                            || (prov.DataClass & MbnApiDataClass.Hsupa)
                                                != 0)
                                        {
                                            nwDesc.RadioAccessTechnology =
                                                JalnetiaRadioAccessTechnology.G3;
                                            bAdd = true;
                                        }
                                        break;
                                    case 2:
                                        if ((prov.DataClass & MbnApiDataClass.Lte)
                                            != 0)
                                        {
                                            nwDesc.RadioAccessTechnology =
                                                JalnetiaRadioAccessTechnology.LteCat1;
                                            bAdd = true;
                                        }
                                        break;
                                }

                                if (bAdd)
                                {
                                    networks.Add(nwDesc);
                                }

                                // Logged for each of the three candidates, whether or not it was
                                // added.
                                JalnetiaLogger.Log(TraceLevel.Info, "Added:{0},{1},{2},{3}", new object[] 
                                { 
                                    nwDesc.Name, 
                                    nwDesc.CarrierId, 
                                    nwDesc.Status, 
                                    nwDesc.RadioAccessTechnology 
                                });
                            }
                        }

                        // The list is passed by ref, so the selected device can filter it or
                        // replace it before it is fired.
                        deviceSelection.Selected.FilterAvailableNetworks(ref networks);
                        deviceSelection.Selected.FireOnQueryAvailableNetworks(networks, requestResult);
                    }

                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                }
            }
        }

        void m_mbbManager_OnSetSoftwareRadioStateComplete(object sender, MbbDevice device, MbbEventExArgs eventExArgs)
        {
            // Reports the end of a software radio on/off request to the selected device with the
            // caller's state and the translated status.
            using (new MbnTracer())
            {
                try
                {
                    JalnetiaLogger.Log(TraceLevel.Info, "Mbn OnSetSoftwareRadioStateComplete: " + device.DeviceId);

                    if (deviceSelection.SelectedDeviceId == device.DeviceId
                        && deviceSelection.Selected != null)
                    {

                        JalnetiaError dError = TranslateError((MbnError)eventExArgs.Status);

                        object state = mbnCallsManager.mbnCallback((int)eventExArgs.RequestId,
                                            MbnCallsManager.RequestName.Unknown);

                        JalnetiaRequestResult requestResult = new JalnetiaRequestResult(state, dError);

                        deviceSelection.Selected.FireOnSetSoftwareEnabled(requestResult);
                    }

                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                }
            }
        }

        void m_mbbManager_OnRadioStateChange(object sender, MbbDevice device)
        {
            // Also handles radio changes that no tracked request ids. The new state is read from
            // the device, and the pending state is looked up by request name with id -1 instead of
            // by request id.
            using (new MbnTracer())
            {
                try
                {
                    MbnHelperLogger.Log(TraceLevel.Info, "MbnWrapper OnRadioStateChange");

                    if (deviceSelection.SelectedDeviceId == device.DeviceId
                        && deviceSelection.Selected != null)
                    {
                        // Try to get the state from the device, since we receive this event also on a device removal
                        MbnApiRadio radio = m_mbbManager.GetSoftwareRadioState(device.DeviceId);

                        MbnCallsManager.RequestName requestName;
                        // Off and On pick the disable or enable request name. Unknown and any
                        // other value return without firing anything.
                        switch (radio)
                        {
                            case MbnApiRadio.Off:
                                requestName = MbnCallsManager.RequestName.SetSoftwareRadioStateDisable;
                                break;
                            case MbnApiRadio.On:
                                requestName = MbnCallsManager.RequestName.SetSoftwareRadioStateEnable;
                                break;
                            case MbnApiRadio.Unknown:
                                // In this case we have a pure device removal, so we can't invoke a call back and are complete
                                return;
                            default:
                                return;
                        }

                        object state = mbnCallsManager.mbnCallback(-1, requestName);
                        JalnetiaRequestResult requestResult;

                        // With no pending request of that name, a default JalnetiaRequestResult is
                        // fired, which is how an unrequested radio change is reported.
                        if (state != null)
                        {
                            requestResult = new JalnetiaRequestResult(state, JalnetiaError.None);
                        }
                        else
                        {
                            requestResult = new JalnetiaRequestResult();
                        }

                        deviceSelection.Selected.FireOnSetSoftwareEnabled(requestResult);
                    }

                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                }
            }
        }

        #endregion

        #region handling signal stuff

        void m_mbbManager_OnSignalStateChanged(object sender, MbbDevice device)
        {
            // Forwards the current signal strength only while the selected device has a valid
            // network object.
            using (new MbnTracer())
            {
                try
                {
                    JalnetiaLogger.Log(TraceLevel.Info, "Mbn OnSignalStateChanged: " + device.DeviceId);

                    if (deviceSelection.SelectedDeviceId == device.DeviceId
                        && deviceSelection.Selected != null
                        && deviceSelection.Selected.InternalNetwork != null
                        && deviceSelection.Selected.InternalNetwork.IsValid())
                    {

                        int info = device.Signal.GetSignalStrength();
                        deviceSelection.Selected.InternalNetwork.FireOnSignalStrength(info);
                    }
                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                }
            }
        }

        #endregion

        #region handling device initialization (after SIM pin entering)

        /// <summary>
        /// automatic connection (depending on SIM card) - this call is an indication for a device change
        /// </summary>
        void m_mbbManager_OnDeviceReadyStateChanged(object sender, MbbDevice device)
        {
            // CheckSelectAfterReset runs first, so a device reselected here has its SIM status
            // read from the device in the same call.
            using (new MbnTracer())
            {
                try
                {
                    JalnetiaLogger.Log(TraceLevel.Info, "Mbn OnDeviceReadyStateChanged: " + device.DeviceId);

                    CheckSelectAfterReset();

                    //refresh status
                    if (deviceSelection.SelectedDeviceId == device.DeviceId
                        && deviceSelection.Selected != null
                        && deviceSelection.Selected.InternalSim != null)
                    {

                        deviceSelection.Selected.InternalSim.GetStatusFromDevice();
                    }
                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                }
            }
        }

        /// <summary>
        /// this call is an indication for a device change
        /// </summary>
        void m_mbbManager_OnDeviceHomeProviderAvailable(object sender, MbbDevice device)
        {
            // May reselect the device first. For the selected device a non-Accessible SIM is
            // marked Accessible, and the SIM status is then fired.
            using (new MbnTracer())
            {
                try
                {
                    JalnetiaLogger.Log(TraceLevel.Info, "Mbn OnDeviceHomeProviderAvailable: " + device.DeviceId);

                    CheckSelectAfterReset();

                    // Without a selected device or SIM object there is nothing to update or
                    // notify.
                    if (deviceSelection.Selected == null
                        || deviceSelection.Selected.InternalSim == null)
                    {
                        JalnetiaLogger.Log(TraceLevel.Info, "Don't report OnDeviceHomeProviderAvailable due no valid SIM");
                        return;
                    }

                    //refresh status
                    if (deviceSelection.SelectedDeviceId == device.DeviceId)
                    {
                        if (deviceSelection.Selected.InternalSim.Status != JalnetiaSimStatus.Accessible)
                        {
                            deviceSelection.Selected.InternalSim.SetSimAccessible();
                        }
                        deviceSelection.Selected.InternalSim.FireOnStatus();
                    }
                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                }
            }
        }

        /// <summary>
        /// this call is an indication for a device change
        /// </summary>
        void m_mbbManager_OnDeviceCurrentProviderIdAvailable(object sender, MbbDevice device)
        {
            // A new provider id for the selected device is passed on as a network change.
            using (new MbnTracer())
            {
                try
                {
                    JalnetiaLogger.Log(TraceLevel.Info, "Mbn OnDeviceCurrentProviderIdAvailable:" + device.DeviceId + ": " + device.Registration.ProviderId);

                    if (deviceSelection.SelectedDeviceId == device.DeviceId
                        && deviceSelection.Selected != null)
                    {
                        deviceSelection.Selected.FireOnNetwork();
                    }
                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                }
            }
        }

        void m_mbbManager_OnSubscriberInformationChange(object sender, MbbDevice device, bool iccIdChanged, MbbEventExArgs eventExArgs)
        {
            // The SIM status is fired whenever the ICC id changed and a SIM object exists, with no
            // check of which device sent the event. OnSubscriberInfoChange is raised for every
            // device.
            using (new MbnTracer())
            {
                try
                {
                    JalnetiaLogger.Log(TraceLevel.Info, "Mbn OnSubscriberInformationChange: " + device.DeviceId);

                    //was added for porting from tao version
                    CheckSelectAfterReset();

                    if (iccIdChanged
                        && deviceSelection.Selected != null && deviceSelection.Selected.InternalSim != null)
                    {
                        JalnetiaLogger.Log(TraceLevel.Info, "IccId changed, send OnStatus");
                        deviceSelection.Selected.InternalSim.FireOnStatus();
                    }

                    EventHandler sub = OnSubscriberInfoChange;
                    if (sub != null)
                    {
                        sub(null, null);
                    }
                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                }
            }
        }

        #endregion


        #region handling pin and puk

        /// <summary>
        /// The sender is cast to MbbDevice to get the device id; the pinInfo argument is only
        /// logged. SIM state and attempts are rebuilt from the device, and the caller's stored
        /// state is returned with the translated error.
        /// </summary>
        void m_mbbManager_OnPINEnterComplete(object sender, MbbPinInfo pinInfo, MbbEventExArgs eventExArgs)
        {
            using (new MbnTracer())
            {
                try
                {
                    JalnetiaLogger.Log(TraceLevel.Info, "Mbn OnPINEnterComplete: " + ((MbbDevice)sender).DeviceId +
                        ";ReadyState: " + ((MbbDevice)sender).State +
                        ";PinInfo=" + pinInfo.ToString());

                    if (deviceSelection.SelectedDeviceId == ((MbbDevice)sender).DeviceId)
                    {
                        JalnetiaError dError = TranslateError((MbnError)eventExArgs.Status);
                        JalnetiaLogger.Log(TraceLevel.Info, "OnEnterPinComplete:dErr=" + dError);

                        // Needed for failed pin entry on registration
                        if (dError == JalnetiaError.None && !deviceSelection.Selected.OnEnterPinSuccess)
                        {
                            // Set once, on the first successful entry; later results never reset
                            // it to false.
                            deviceSelection.Selected.OnEnterPinSuccess = true;
                        }

                        //Changes made as pinInfo being not null for a Bad Sim insertion
                        deviceSelection.Selected.InternalSim.GenerateStateAndAttemptsFromPininfo(SimOperationType.PinOperation, dError);

                        //Need to continue with existing else block, for both success and error responses from MBN
                        //As for failure, plugin is expected to display Enter PIN page again with appropriate error message.

                        deviceSelection.Selected.InternalSim.FireOnPinEnter(new JalnetiaRequestResult(mbnCallsManager.mbnCallback((int)eventExArgs.RequestId, MbnCallsManager.RequestName.Unknown),
                                                dError));
                    }

                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                }
            }
        }

        void m_mbbManager_OnPINDisableComplete(object sender, MbbPinInfo pinInfo, MbbEventExArgs eventExArgs)
        {
            using (new MbnTracer())
            {
                try
                {
                    // The result is returned through FireOnIsPinRequestedChange with the caller's
                    // stored state, the same as for the enable completion.
                    JalnetiaLogger.Log(TraceLevel.Info, "Mbn OnPINDisableComplete: " + ((MbbDevice)sender).DeviceId);

                    if (deviceSelection.SelectedDeviceId == ((MbbDevice)sender).DeviceId
                        && deviceSelection.Selected.InternalSim != null
                        && deviceSelection.Selected != null)
                    {
                        JalnetiaError dError = TranslateError((MbnError)eventExArgs.Status);
                        //No need to generate state and attempt from pinInfo.

                        deviceSelection.Selected.InternalSim.FireOnIsPinRequestedChange(
                            new JalnetiaRequestResult(mbnCallsManager.mbnCallback((int)eventExArgs.RequestId, MbnCallsManager.RequestName.Unknown),
                                                  dError));
                    }
                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                }
            }
        }

        void m_mbbManager_OnPINEnableComplete(object sender, MbbPinInfo pinInfo, MbbEventExArgs eventExArgs)
        {
            using (new MbnTracer())
            {
                try
                {
                    // Same handling as the disable completion: translate the status, fetch the
                    // stored state, and fire FireOnIsPinRequestedChange.
                    JalnetiaLogger.Log(TraceLevel.Info, "Mbn OnPINEnableComplete: " + ((MbbDevice)sender).DeviceId);

                    if (deviceSelection.SelectedDeviceId == ((MbbDevice)sender).DeviceId
                        && deviceSelection.Selected.InternalSim != null)
                    {
                        JalnetiaError dError = TranslateError((MbnError)eventExArgs.Status);
                        //No need to generate state and attempt from pinInfo

                        deviceSelection.Selected.InternalSim.FireOnIsPinRequestedChange(
                            new JalnetiaRequestResult(mbnCallsManager.mbnCallback((int)eventExArgs.RequestId, MbnCallsManager.RequestName.Unknown),
                                        dError));
                    }
                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                }
            }
        }

        void m_mbbManager_OnPINChangeComplete(object sender, MbbPinInfo pinInfo, MbbEventExArgs eventExArgs)
        {
            using (new MbnTracer())
            {
                try
                {
                    // Answers ChangePin for the selected device with the stored state and the
                    // translated error; SIM state is not refreshed here.
                    JalnetiaLogger.Log(TraceLevel.Info, "Mbn OnPINChangeComplete: " + ((MbbDevice)sender).DeviceId);

                    if (deviceSelection.SelectedDeviceId == ((MbbDevice)sender).DeviceId
                        && deviceSelection.Selected.InternalSim != null)
                    {
                        JalnetiaError dError = TranslateError((MbnError)eventExArgs.Status);

                        //No need to generate state and attempt from pinInfo

                        deviceSelection.Selected.InternalSim.FireOnPinChange(
                            new JalnetiaRequestResult(mbnCallsManager.mbnCallback((int)eventExArgs.RequestId, MbnCallsManager.RequestName.Unknown),
                                        dError));
                    }
                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                }
            }
        }

        void m_mbbManager_OnUnblockComplete(object sender, MbbPinInfo pinInfo, MbbEventExArgs eventExArgs)
        {
            using (new MbnTracer())
            {
                try
                {
                    // Answers EnterPuk. SIM status is read back from the device's PIN info before
                    // the result is fired, so listeners already see the post-unblock state.
                    JalnetiaLogger.Log(TraceLevel.Info, "Mbn OnUnblockComplete");
                    JalnetiaLogger.Log(TraceLevel.Info, "MbnWrapper, OnUnblockComplete:Trying to access sender: " + ((MbbDevice)sender).DeviceId);

                    if (deviceSelection.SelectedDeviceId == ((MbbDevice)sender).DeviceId
                        && deviceSelection.Selected.InternalSim != null)
                    {
                        JalnetiaSim inSim = deviceSelection.Selected.InternalSim;

                        inSim.GetStatusFromDevicePinInfo();

                        // Failure is judged by a raw non-zero status. In that case the remaining
                        // PUK attempts are also reported. The result always goes to the caller
                        // with its stored state for this request.
                        JalnetiaError dError = TranslateError((MbnError)eventExArgs.Status);
                        if (eventExArgs.Status != 0)
                        {
                            // AttemptsRemaining is taken from the event's pinInfo and narrowed to
                            // int.
                            deviceSelection.Selected.InternalSim.FireOnPukAttempts((int)(pinInfo.AttemptsRemaining));
                        }
                        inSim.FireOnPukEnter(new JalnetiaRequestResult(mbnCallsManager.mbnCallback((int)eventExArgs.RequestId, MbnCallsManager.RequestName.Unknown),
                                                    dError));
                    }
                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                }
            }
        }

        /// <summary>
        /// PinRequired, DeviceLocked and Accessible are accepted after an unblock completes. Unknown and
        /// SimBlocked are rejected, and so is any status not listed.
        /// </summary>
        private bool IsStatusValidAfterUnblockComplete(JalnetiaSimStatus status)
        {
            switch (status)
            {
                case JalnetiaSimStatus.PinRequired:
                case JalnetiaSimStatus.DeviceLocked:
                case JalnetiaSimStatus.Accessible:
                    return true;
                case JalnetiaSimStatus.SimBlocked:
                case JalnetiaSimStatus.Unknown:
                default:
                    return false;
            }
        }

        /// <summary>
        /// this call is an indication for a device change
        /// </summary>
        void m_mbbManager_OnGetPinStateComplete(object sender, MbbDevice device, MbbPinInfo pinInfo, MbbEventExArgs eventExArgs)
        {
            // Ends the asynchronous path started by HasSelectedDeviceGotPinInfo. Events with null
            // pinInfo, for another device, or without a selected SIM object are dropped.
            using (new MbnTracer())
            {
                try
                {
                    if (pinInfo == null)
                    {
                        JalnetiaLogger.Log(TraceLevel.Info, "MbnWrapper:PinInfo is null");
                        return;
                    }
                    JalnetiaLogger.Log(TraceLevel.Info,
                        "Mbn OnGetPINStateComplete: " +
                        device.DeviceId +
                        " Attempts: " + pinInfo.AttemptsRemaining +
                        ";pinState=" + pinInfo.PinState +
                        ";pinType=" + pinInfo.PinType);

                    if (deviceSelection.SelectedDeviceId != device.DeviceId)
                    {
                        JalnetiaLogger.Log(TraceLevel.Info,
                            "Mbn OnGetPINStateCompl:SelectedGuid'{0}'!=DeviceId,return",
                            new object[] { deviceSelection.SelectedDeviceId });
                        return;
                    }

                    if (deviceSelection.Selected == null
                        || deviceSelection.Selected.InternalSim == null)
                    {
                        JalnetiaLogger.Log(TraceLevel.Error, "Mbn OnGetPINStateComplete:selectedDev.Sim null,return");
                        return;
                    }

                    // SIM status is refreshed before attempts, and OnPinInfoReady is raised after
                    // both, so its subscribers read updated values.
                    deviceSelection.Selected.InternalSim.GetStatusFromDevicePinInfo();
                    deviceSelection.Selected.InternalSim.GetAttemptsFromDevice();

                    EventHandler sub = OnPinInfoReady;
                    if (sub != null)
                    {
                         sub(null, null);
                    }
                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                }
            }
        }

        #endregion

        #region handling network connection

        void m_mbbManager_OnDisconnectComplete(object sender, MbbConnection connection, MbbEventExArgs eventExArgs)
        {
            using (new MbnTracer())
            {
                try
                {
                    // Reports the end of a disconnect to the selected device; completions for
                    // other devices are dropped.
                    JalnetiaLogger.Log(TraceLevel.Info, "Mbn OnDisconnectComplete: " + connection.DeviceId);

                    if (deviceSelection.Selected == null) //Activation/Deactivation complete events, does not wanr us
                    {
                        JalnetiaLogger.Log(TraceLevel.Info, "null selected device, return");
                        return;
                    }

                    if (deviceSelection.SelectedDeviceId == connection.DeviceId)
                    {
                        // The translated error is then replaced: a raw status of 0 gives None, and
                        // any other value gives DisconnectFailed.
                        JalnetiaError dError = TranslateError((MbnError)eventExArgs.Status);

                        //Assumption is that no error description for Disconnect success
                        if (eventExArgs.Status == 0)
                        {
                            dError = JalnetiaError.None;
                        }
                        else
                        {
                            dError = JalnetiaError.DisconnectFailed;
                        }

                        deviceSelection.Selected.FireOnDisconnect(new JalnetiaRequestResult(mbnCallsManager.mbnCallback((int)eventExArgs.RequestId, MbnCallsManager.RequestName.Unknown),
                                               dError));
                    }
                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                }
            }
        }


        void m_mbbManager_OnConnectionComplete(object sender, MbbConnection connection, MbbEventExArgs eventExArgs)
        {
            using (new MbnTracer())
            {
                try
                {
                    // Events for other devices, or while nothing is selected, return before the
                    // retry policy is consulted.
                    JalnetiaLogger.Log(TraceLevel.Info, "Mbn OnConnectComplete: " + connection.DeviceId);

                    if (deviceSelection.SelectedDeviceId != connection.DeviceId
                        || deviceSelection.Selected == null)
                    {
                        JalnetiaLogger.Log(TraceLevel.Info, "OnConnectComplete: device not selected");
                        return;
                    }

                    JalnetiaError dError = TranslateError((MbnError)eventExArgs.Status);

                    if (eventExArgs.Status == 0)
                    {
                        dError = JalnetiaError.None;
                        // A success resets the retry bookkeeping, so the next failed connect
                        // starts a fresh chain.
                        connectRetry.ClearConnectRetry();
                    }
                    else
                    {
                        // The retry policy decides per device whether another attempt is allowed.
                        // On retry the completion is not reported to Jalnetia, so the caller sees only
                        // the final outcome of the whole chain.
                        if (connectRetry.Retry(connection.DeviceId))
                        {
                            // Thread.Sleep blocks the thread that delivered this event for one
                            // second before the retry.
                            Thread.Sleep(1000);
                            // The original caller state is fetched and passed into Connect, so it
                            // travels with the new attempt; the attempt counter is raised after
                            // Connect returns.
                            object state = mbnCallsManager.mbnCallback((int)eventExArgs.RequestId, MbnCallsManager.RequestName.Unknown);
                            deviceSelection.Selected.Connect(state);
                            connectRetry.IncrementNumAttempts();
                            return;
                        }
                        // Once retries are exhausted, every connect failure is reported as
                        // ConnectFailed regardless of the translated MBN error. The specific
                        // cause is carried only in ErrorDescription.
                        dError = JalnetiaError.ConnectFailed;
                    }

                    JalnetiaRequestResult requestResult = new JalnetiaRequestResult(mbnCallsManager.mbnCallback((int)eventExArgs.RequestId, MbnCallsManager.RequestName.Unknown), dError);
                    // The description is derived from the connection's last error text rather than
                    // from the event status alone. This is how an invalid access string becomes
                    // ApnInvalid.
                    requestResult.ErrorDescription = GetErrorDescription(connection, (MbnError)eventExArgs.Status);

                    //Connection details not filled while firing OnConnect.

                    if (deviceSelection.Selected != null)
                    {
                        deviceSelection.Selected.FireOnConnect(requestResult);
                    }

                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                }
            }
        }

        void m_mbbManager_OnConnectionStateChanged(object sender, MbbConnection connection)
        {
            // The marker string does two jobs: it labels the trace for a null connection and, when
            // non-empty, makes the handler exit straight away.
            string strIfExitMethod = connection == null ? "NULL Connection" : String.Empty;
            using (new MbnTracer(strIfExitMethod))
            {
                try
                {
                    if(String.Empty != strIfExitMethod)
                    {
                        JalnetiaLogger.Log(TraceLevel.Info, "Exiting, Null Connection");
                        return;
                    }

                    // Each guard below logs its own reason and returns, so the log shows which
                    // condition stopped the state change from being forwarded.
                    if (connection.DeviceId == null)
                    {
                        JalnetiaLogger.Log(TraceLevel.Info, "Exiting, Null DeviceId");
                        return;
                    }

                    if (deviceSelection.Selected == null)
                    {
                        JalnetiaLogger.Log(TraceLevel.Info, "Exiting, Null selectedDevice");
                        return;
                    }

                    if ((deviceSelection.Selected.InternalNetwork == null) 
                        || !deviceSelection.Selected.InternalNetwork.IsValid())
                    {
                        JalnetiaLogger.Log(TraceLevel.Info, "Exiting, Null or Invalid Network");
                        return;
                    }

                    if (deviceSelection.SelectedDeviceId == null)
                    {
                        JalnetiaLogger.Log(TraceLevel.Info, "Exiting, Null selectedGuid");
                        return;
                    }

                    if (deviceSelection.SelectedDeviceId == connection.DeviceId)
                    {
                        JalnetiaLogger.Log(TraceLevel.Info, "Mbn OnConnectionStateChanged: " + connection.DeviceId);
                        // Only the selected device's connection object is told; other devices are
                        // just logged with both ids.
                        deviceSelection.Selected.InternalNetwork.InternalConnection.FireOnStateChange();
                    }
                    else
                    {
                        JalnetiaLogger.Log(TraceLevel.Info, "m_SelectedGuid={0},DeviceId={1}",
                            new object[] { deviceSelection.SelectedDeviceId.ToString(), connection.DeviceId });
                    }
                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                }
            }
        }


        void m_mbbManager_OnConnectionRemoval(object sender, MbbConnection connection)
        {
            using (new MbnTracer())
            {
                try
                {
                    // Removal is only logged; no state changes here.
                    JalnetiaLogger.Log(TraceLevel.Info, "Mbn OnConnectionRemoval: " + connection.DeviceId);
                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                }
            }
        }

        void m_mbbManager_OnConnectionArrival(object sender, MbbConnection connection)
        {
            using (new MbnTracer())
            {
                try
                {
                    // May reselect the device first. The match below uses the connection's
                    // ConnectionId against the selected device id, and on a match the network
                    // change is fired.
                    JalnetiaLogger.Log(TraceLevel.Info, "m_mbbManager_OnConnectionArrival");

                    //was added for consistency with tao code
                    CheckSelectAfterReset();

                    if (deviceSelection.SelectedDeviceId == connection.ConnectionId
                        && deviceSelection.Selected != null
                        && deviceSelection.Selected.InternalNetwork != null)
                    {
                        deviceSelection.Selected.FireOnNetwork();
                    }
                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                }
            }
        }

        #endregion

        #region handling sms

        void m_mbbManager_OnSmsSendComplete(object sender, MbbDevice device, MbbEventExArgs eventExArgs, MbbSmsEventExArgs smsEventExArgs)
        {
            using (new MbnTracer())
            {
                try
                {
                    // Answers SendSms for the selected device with its stored state and the
                    // translated error.
                    JalnetiaLogger.Log(TraceLevel.Info, "Mbn OnSmsSendComplete: " + device.DeviceId);

                    if (device.DeviceId == deviceSelection.SelectedDeviceId)
                    {
                        JalnetiaError dError = TranslateError((MbnError)eventExArgs.Status);
                        object state = mbnCallsManager.mbnCallback((int)eventExArgs.RequestId, MbnCallsManager.RequestName.Unknown);
                        JalnetiaRequestResult requestResult = new JalnetiaRequestResult(state, dError);
                        deviceSelection.Selected.InternalSmsHandler.FireOnSendSms(requestResult);
                    }
                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                }
            }
        }

        void m_mbbManager_OnSmsStatusChange(object sender, MbbDevice device)
        {
            using (new MbnTracer())
            {
                try
                {
                    // For the selected device, GetSmsStatus runs again. It may already have
                    // started a read itself, and its result is then passed to the SMS handler.
                    JalnetiaLogger.Log(TraceLevel.Info, "Mbn OnSmsStatusChange: " + device.DeviceId);

                    if (device.DeviceId == deviceSelection.SelectedDeviceId)
                    {
                        JalnetiaSmsStatus status = GetSmsStatus(device);

                        if (status == JalnetiaSmsStatus.NewMessageAvailable)
                        {
                            m_SmsRead_ReqId = device.ReadSmsMsgs();
                        }
                        else
                        {
                            // Statuses other than NewMessageAvailable go straight to the SMS handler. A new
                            // message, if any, is signalled later by the read completion.
                            deviceSelection.Selected.InternalSmsHandler.FireOnStatus(status);
                        }
                    }
                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                }
            }
        }

        void m_mbbManager_OnSmsDeleteComplete(object sender, MbbDevice device, MbbEventExArgs eventExArgs, MbbSmsEventExArgs smsEventExArgs)
        {
            using (new MbnTracer())
            {
                try
                {
                    // Answers DeleteSms for the selected device. The log shows whether any state
                    // was stored for this request id.
                    JalnetiaLogger.Log(TraceLevel.Info, "Mbn OnSmsDeleteComplete: " + device.DeviceId);

                    if (device.DeviceId == deviceSelection.SelectedDeviceId)
                    {
                        JalnetiaError dError = TranslateError((MbnError)eventExArgs.Status);
                        object state = mbnCallsManager.mbnCallback((int)eventExArgs.RequestId, MbnCallsManager.RequestName.Unknown);
                        JalnetiaLogger.Log(TraceLevel.Info, "OnSmsDeleteComplete: " + eventExArgs.RequestId + " | " + (state == null));

                        JalnetiaRequestResult requestResult = new JalnetiaRequestResult(state, dError);
                        deviceSelection.Selected.InternalSmsHandler.FireOnDeleteSms(requestResult);
                    }
                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                }
            }
        }

        void m_mbbManager_OnSmsReadComplete(object sender, MbbDevice device, MbbEventExArgs eventExArgs, MbbSmsEventExArgs smsEventExArgs)
        {
            using (new MbnTracer())
            {
                try
                {
                    // Builds up across pages of one read and decides when the SMS handler learns
                    // of a new message.
                    JalnetiaLogger.Log(TraceLevel.Info, "Mbn OnSmsReadComplete: " + device.DeviceId);

                    // Reads for other devices and failed reads return here, leaving the pending id
                    // and signalNewSms as they are.
                    if (device.DeviceId != deviceSelection.SelectedDeviceId
                        || eventExArgs.Status != (int)MbnError.E_MBN_OK)
                    {
                        JalnetiaLogger.Log(TraceLevel.Info,
                            "device.Id=" + device.DeviceId + ";selectedDeviceId=" + 
                            ((deviceSelection.SelectedDeviceId == null) ? "NULL" : deviceSelection.SelectedDeviceId));
                        return;
                    }

                    // ORs in each page's result. For example, pages reporting false, true, false
                    // leave signalNewSms true when the last page arrives.
                    signalNewSms = smsEventExArgs.IsNewSmsOnList() | signalNewSms;
                    // More pages will follow, so nothing is fired until the last one.
                    if (smsEventExArgs.MoreMsgs)
                    {
                        return;
                    }

                    // Fired only while a read id is pending, set by GetSmsStatus or
                    // OnUpdateReadSmsHandler. Both fields are then reset for the next read.
                    if (signalNewSms && (m_SmsRead_ReqId != 0))
                    {
                        deviceSelection.Selected.InternalSmsHandler.FireOnStatus(JalnetiaSmsStatus.NewMessageAvailable);
                        m_SmsRead_ReqId = 0;
                        signalNewSms = false;
                        return;
                    }
                    
                    if (eventExArgs.Status != (int)MbnError.E_MBN_OK)
                    {
                        /*SMS reading was not successful.
                         * A new SMS message can try to overwrite a message that is 
                         * currently locked by this app. Let the file cache handle locks
                         * and delays.
                        */
                        return;
                    }


                    // Without a new message, the pending id is cleared only when this completion
                    // belongs to it.
                    if (eventExArgs.RequestId == m_SmsRead_ReqId)
                    {
                        m_SmsRead_ReqId = 0;
                    }
                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                }
            }
        }

        void m_mbbManager_OnUpdateReadSmsHandler(object sender, string deviceId, uint requestId)
        {
            using (new MbnTracer())
            {
                try
                {
                    // Adopts the id of a read that the manager started, so the next read
                    // completion for the selected device can signal NewMessageAvailable.
                    JalnetiaLogger.Log(TraceLevel.Info, "Mbn OnUpdateReadSmsReadHandler:{0};m_SmsRead_ReqId={1};reqId={2}", new object[] 
                        { 
                            deviceId, m_SmsRead_ReqId, requestId
                        });

                    if (deviceId != deviceSelection.SelectedDeviceId)
                    {
                        JalnetiaLogger.Log(TraceLevel.Info, "Returning, as selectedDeviceId=" + 
                            ((deviceSelection.SelectedDeviceId == null) ? "NULL" : deviceSelection.SelectedDeviceId));
                        return;
                    }

                    m_SmsRead_ReqId = requestId;
                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                }
            }
        }

        #endregion

        #region handling packet service status

        void m_mbbManager_OnPacketServiceStateChange(object sender, MbbDevice device)
        {
            using (new MbnTracer())
            {
                try
                {
                    // A packet service change on the selected device with a valid network is
                    // reported as a change of radio access technology.
                    JalnetiaLogger.Log(TraceLevel.Info, "Mbn OnPacketServiceState: " + device.DeviceId);

                    if (deviceSelection.SelectedDeviceId == device.DeviceId
                        && deviceSelection.Selected != null
                        && deviceSelection.Selected.InternalNetwork != null
                        && deviceSelection.Selected.InternalNetwork.IsValid())
                    {
                        deviceSelection.Selected.InternalNetwork.FireOnRadioAccessTechnologyChanged();
                    }
                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                }
            }
        }

        #endregion

        #region handling register mode

        void m_mbbManager_OnSetRegisterModeComplete(object sender, MbbDevice device, MbbEventExArgs eventExArgs)
        {
            using (new MbnTracer())
            {
                try
                {
                    // Besides the result, the request id itself is passed on to the selected
                    // device.
                    JalnetiaLogger.Log(TraceLevel.Info, "Mbn SetRegsterModeComplete: " + device.DeviceId);

                    if (deviceSelection.SelectedDeviceId == device.DeviceId)
                    {
                        JalnetiaError dError = TranslateError((MbnError)eventExArgs.Status);
                        object state = mbnCallsManager.mbnCallback((int)eventExArgs.RequestId, MbnCallsManager.RequestName.Unknown);
                        JalnetiaRequestResult requestResult = new JalnetiaRequestResult(state, dError);

                        deviceSelection.Selected.FireOnSetRegisterModeComplete(requestResult, (int)eventExArgs.RequestId);
                    }
                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                }
            }
        }

        void m_mbbManager_OnRegisterModeAvailable(object sender, MbbDevice device)
        {
            using (new MbnTracer())
            {
                try
                {
                    // A register mode that becomes available on the selected device is reported as
                    // a network change.
                    JalnetiaLogger.Log(TraceLevel.Info, "Mbn OnRegisterModeAvailable: " + device.Registration.RegisterMode);

                    if (device.DeviceId == deviceSelection.SelectedDeviceId)
                    {
                        deviceSelection.Selected.FireOnNetwork();
                    }
                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                }
            }
        }

        void m_mbbManager_OnRegisterStateChange(object sender, MbbDevice device)
        {
            using (new MbnTracer())
            {
                try
                {
                    // Deregistered and Searching clear the cached registration before anything is
                    // fired, so listeners do not read the old provider data. The registration
                    // status is fired before the general network change.
                    MbnApiRegisterState registerState = device.Registration.RegisterState;
                    JalnetiaLogger.Log(TraceLevel.Info, "Mbn OnRegisterStateChange: " + registerState);

                    if (device.DeviceId == deviceSelection.SelectedDeviceId)
                    {
                        if (registerState == MbnApiRegisterState.Deregistered
                            || registerState == MbnApiRegisterState.Searching)
                        {
                            device.Registration.ClearMbnRegistration();
                        }

                        deviceSelection.Selected.FireOnNetworkRegistrationStatus();
                        deviceSelection.Selected.FireOnNetwork();
                    }
                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                }
            }
        }

        #endregion

        #region handling stuff refactoring for Mobility

        void m_mbbManager_SendDeviceReadyStateChanged(object sender, MbbDevice device)
        {
            using (new MbnTracer())
            {
                try
                {
                    // Forwards to whatever device is selected without comparing ids, then raises
                    // OnSubscriberInfoChange.
                    JalnetiaLogger.Log(TraceLevel.Info, "Mbn SendDeviceReadyStateChanged: " + device.DeviceId);
                    deviceSelection.Selected.FireOnStatusChange();

                    EventHandler sub = OnSubscriberInfoChange;
                    if (sub != null)
                    {
                        sub(null, null);
                    }
                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                }
            }
        }

        #endregion
#endregion

        #region private

        /// <summary>
        /// Helper funcion used for device removal and connect failure cases
        /// </summary>
        private void CheckSelectAfterReset()
        {
            // Restores a selection lost by removal or reset. It acts only when nothing is
            // selected, the manager has a current device, and that device's id equals
            // LastSelectedDeviceId. For example, when the removed device comes back as the current
            // device, it is selected again.
            try
            {
                MbnHelperLogger.Log(TraceLevel.Info,
                    "Selected={0},CurrentDevice={1},lastSelected={2}",
                    new object[]
                    {
                        ((deviceSelection.Selected == null) ? "NULL" : "NOT NULL"),
                        ((m_mbbManager.CurrentDevice == null) ? "NULL" : "NOT NULL"),
                        deviceSelection.LastSelectedDeviceId
                    });
                
                //to port last selected behaviour from TAO and also not breaking TAI
                if (null == deviceSelection.Selected
                    && (null != m_mbbManager.CurrentDevice)
                    && (deviceSelection.LastSelectedDeviceId == m_mbbManager.CurrentDevice.DeviceId))
                {
                    MbnHelperLogger.Log(TraceLevel.Info, "Calling SelectAfterReset");
                    SelectAfterReset();
                }
            }
            catch (Exception ex)
            {
                JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }
        
        /// <summary>
        /// Builds a new JalnetiaDevice for the manager's current device directly, without
        /// deviceSelection.SelectDevice. The object is created before its id is stored, the port
        /// wrapper starts before listeners are told, and PIN attempts are initialised only after
        /// the device-selected event.
        /// </summary>
        private void SelectAfterReset()
        {
            try
            {
                if (m_mbbManager == null
                    || m_mbbManager.CurrentDevice == null
                    || m_mbbManager.CurrentDevice.DeviceId == null)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, "SelectAfterReset, failed null check, exiting");
                    return;
                }
                JalnetiaLogger.Log(TraceLevel.Info, "MbbManager.Current device NOT NULL, MbnWrapper.SelectedDevice is null");

                //Local variable assignments and initialisations of old
                deviceSelection.Selected = new JalnetiaDevice(m_mbbManager.CurrentDevice, this, winRtWrapper, connectRetry);
                deviceSelection.SelectedDeviceId = m_mbbManager.CurrentDevice.DeviceId;

                //This is required in ConnectionManager
                DeviceRecognition.StartPortWrapper(deviceSelection.Selected);

                JalnetiaRequestResult requestResult = new JalnetiaRequestResult(null, JalnetiaError.None);
                JalnetiaLogger.Log(TraceLevel.Info, "FODS: ThreadSelectDevice(selectAfterReset)");
                // A None error tells listeners that a device is selected again, unlike the
                // null-device Other event sent on removal.
                DM.FireOnDeviceSelected(deviceSelection.Selected, requestResult);
                deviceSelection.Selected.InternalSim.InitAttempts();
            }
            catch (Exception ex)
            {
                JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
            }
        }

        private JalnetiaErrorDescription GetErrorDescription(MbbConnection connection, MbnError error)
        {
            // Unknown unless an invalid access string is shown. When LastError is "0", the event
            // status decides, and only E_MBN_INVALID_ACCESS_STRING gives ApnInvalid; every listed
            // error and every unlisted one stays Unknown. Otherwise LastError must equal that enum
            // member's name as text.
            JalnetiaErrorDescription dErrorDescription = JalnetiaErrorDescription.Unknown;
            try
            {
                //MAP WM ERRORS TO Jalnetia
                if (connection.LastError == "0")
                {
                    switch (error)
                    {
                        case MbnError.E_MBN_OK:           /* no error */
                        case MbnError.E_PENDING:
                        case MbnError.E_FAIL:           /* general failure , external error reported by microsoft.mbn.dll on connectm_last_error_report*/
                        case MbnError.E_ACCESSDENIED:
                        case MbnError.ERROR_READ_FAULT:
                        case MbnError.ERROR_BUSY:
                        case MbnError.ERROR_SERVICE_NOT_ACTIVE:
                        case MbnError.ERROR_NOT_FOUND:
                        case MbnError.E_MBN_CONTEXT_NOT_ACTIVATED:
                        case MbnError.E_MBN_BAD_SIM:
                        case MbnError.E_MBN_DATA_CLASS_NOT_AVAILABLE:
                        case MbnError.E_MBN_MAX_ACTIVATED_CONTEXTS:
                        case MbnError.E_MBN_PACKET_SVC_DETACHED:
                        case MbnError.E_MBN_PROVIDER_NOT_VISIBLE:
                        case MbnError.E_MBN_RADIO_POWER_OFF:
                        case MbnError.E_MBN_SERVICE_NOT_ACTIVATED:
                        case MbnError.E_MBN_SIM_NOT_INSERTED:
                        case MbnError.E_MBN_VOICE_CALL_IN_PROGRESS:
                        case MbnError.E_MBN_INVALID_CACHE:
                        case MbnError.E_MBN_NOT_REGISTERED:
                        case MbnError.E_MBN_PROVIDERS_NOT_FOUND:
                        case MbnError.E_MBN_PIN_NOT_SUPPORTED:
                        case MbnError.E_MBN_PIN_REQUIRED:
                        case MbnError.E_MBN_PIN_DISABLED:
                        case MbnError.E_MBN_FAILURE:
                        case MbnError.E_MBN_INVALID_PROFILE:
                        case MbnError.E_MBN_DEFAULT_PROFILE_EXIST:
                        case MbnError.E_MBN_SMS_ENCODING_NOT_SUPPORTED:
                        case MbnError.E_MBN_SMS_FILTER_NOT_SUPPORTED:
                        case MbnError.E_MBN_SMS_INVALID_MEMORY_INDEX:
                        case MbnError.E_MBN_SMS_LANG_NOT_SUPPORTED:
                        case MbnError.E_MBN_SMS_MEMORY_FAILURE:
                        case MbnError.E_MBN_SMS_NETWORK_TIMEOUT:
                        case MbnError.E_MBN_SMS_UNKNOWN_SMSC_ADDRESS:
                        case MbnError.E_MBN_SMS_FORMAT_NOT_SUPPORTED:
                        case MbnError.E_MBN_SMS_OPERATION_NOT_ALLOWED:
                        case MbnError.E_MBN_SMS_MEMORY_FULL:
                            break;
                        case MbnError.E_MBN_INVALID_ACCESS_STRING:
                            // return error to smartdialer
                            dErrorDescription = JalnetiaErrorDescription.ApnInvalid;
                            break;
                    }
                }
                else if (connection.LastError == MbnError.E_MBN_INVALID_ACCESS_STRING.ToString())
                {
                    // return error to smartdialer
                    dErrorDescription = JalnetiaErrorDescription.ApnInvalid;
                }

            }
            catch (Exception ex)
            {
                JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
            }
            return dErrorDescription;
        }

        private void UpdateDeviceDescriptions()
        {
            // Rebuilds the JalnetiaDevice list from the manager's cached Devices list, with one
            // new object per device. With a null manager the old list stays as it is.
            using (new MbnTracer())
            {
                try
                {
                    //reset
                    if (m_mbbManager == null)
                    {
                        JalnetiaLogger.Log(TraceLevel.Error, "Cannot UpdateDeviceDescriptions, mbbManager null");
                        return;
                    }
                    // The list is cleared and rebuilt with new JalnetiaDevice objects each time.
                    // References to earlier instances therefore no longer appear in it.
                    deviceSelection.ClearDevices();

                    //update
                    foreach (MbbDevice device in m_mbbManager.Devices)
                    {
                        // Each entry gets this wrapper plus the shared WinRT wrapper and retry
                        // policy, the same arguments SelectAfterReset uses.
                        JalnetiaDevice newInfo = 
                            new JalnetiaDevice(device, this, winRtWrapper, connectRetry);
                        deviceSelection.AddDevice(newInfo);
                    }
                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                }
            }
        }


        /// <summary>
        /// This method filters the Mbn device ID (IMEI) corresponding to
        /// the first device with the matching device instance ID
        /// </summary>
        /// <param name="deviceInstanceId">required Mbn device's instance ID</param>
        /// <returns>Mbn device's IMEI</returns>
        private string GetMbnDeviceId(string deviceInstanceId)
        {
            // Returns the first device whose device id gives the wanted adapter instance id. Null
            // manager, no match and exception all return String.Empty.
            using (new MbnTracer(deviceInstanceId))
            {
                try
                {
                    if (m_mbbManager == null)
                    {
                        MbnHelperLogger.Log(TraceLevel.Info, "MbbManager is null; cannot match device id");
                        return String.Empty;
                    }

                    MbnHelperLogger.Log(TraceLevel.Info, "{0} devices in MbbManager list", 
                        new object[] 
                        { 
                            m_mbbManager.Devices.Count
                        });
                    
                    //actual select logic
                    foreach (MbbDevice device in m_mbbManager.Devices)
                    {
                        MbnHelperLogger.Log(TraceLevel.Info,
                            "m_mbbManager.Devices: Id=" + device.DeviceId);
                        if (JalnetiaDeviceDescription.GetAdapterDeviceInstanceId(device.DeviceId) ==
                            deviceInstanceId)
                        {
                            MbnHelperLogger.Log(TraceLevel.Info, "Matched device with deviceInstanceId");
                            return device.DeviceId;
                        }
                    }
                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                }
                return String.Empty;
            }
        }

        #region "Enum translations"
        
        private JalnetiaError TranslateError(MbnError mbnError)
        {
            // Three values are mapped explicitly: E_MBN_PIN_REQUIRED to PinRequired, ERROR_BUSY to
            // Busy, and E_MBN_OK to None. Anything else, E_MBN_BAD_SIM for example, becomes Other.
            // Callers cast the raw int status to MbnError first.
            using (new MbnTracer(mbnError.ToString()))
            {
                JalnetiaError jalnetiaError = JalnetiaError.None;
                try
                {
                    if (mbnError == MbnError.E_MBN_PIN_REQUIRED)
                    {
                        jalnetiaError = JalnetiaError.PinRequired;
                    }
                    else if (mbnError == MbnError.ERROR_BUSY)
                    {
                        jalnetiaError = JalnetiaError.Busy;
                    }
                    else if (mbnError != MbnError.E_MBN_OK)
                    {
                        jalnetiaError = JalnetiaError.Other;
                    }
                }
                catch (Exception ex)
                {
                    JalnetiaLogger.Log(TraceLevel.Error, ex.ToString());
                }
                return jalnetiaError;
            }
        }

        private MbbSmsMessageFilter TranslateSmsAttribute(JalnetiaSmsAttribute selected)
        {
            // The tracer is disposed in the finally block with the chosen filter's name, so the
            // exit trace carries the result. None returns ALL early, and unknown values also map
            // to ALL.
            MbnTracer tracer = new MbnTracer(selected.ToString());
            MbbSmsMessageFilter filter = MbbSmsMessageFilter.ALL;
            try
            {
                switch (selected)
                {
                    case JalnetiaSmsAttribute.None:
                        return filter;
                    case JalnetiaSmsAttribute.All:
                        filter = MbbSmsMessageFilter.ALL;
                        break;
                    case JalnetiaSmsAttribute.New:
                        filter = MbbSmsMessageFilter.NEW;
                        break;
                    case JalnetiaSmsAttribute.Old:
                        filter = MbbSmsMessageFilter.OLD;
                        break;
                    case JalnetiaSmsAttribute.Sent:
                        filter = MbbSmsMessageFilter.SENT;
                        break;
                    case JalnetiaSmsAttribute.Draft:
                        filter = MbbSmsMessageFilter.DRAFT;
                        break;
                    default:
                        filter = MbbSmsMessageFilter.ALL;
                        break;
                }
                return filter;
            }
            finally
            {
                tracer.Dispose(filter.ToString());
            }
        }

        private JalnetiaSmsAttribute TranslateMbbSmsStatus(MbbSmsStatus mbbSmsStatus)
        {
            // Same tracer pattern as above: statuses with no mapping become None, and the result
            // name is passed to Dispose in the finally block.
            MbnTracer tracer = new MbnTracer(mbbSmsStatus.ToString());
            MbnHelperLogger.Log(TraceLevel.Info, "TranslateMbbSmsStatus:MbbSmsStatus={0}", 
                            new object[] { mbbSmsStatus });

            JalnetiaSmsAttribute jalnetiaSmsAttr = JalnetiaSmsAttribute.None;
            try
            {
                switch (mbbSmsStatus)
                {
                    case MbbSmsStatus.DRAFT:
                        jalnetiaSmsAttr = JalnetiaSmsAttribute.Draft;
                        break;
                    case MbbSmsStatus.NEW:
                        jalnetiaSmsAttr = JalnetiaSmsAttribute.New;
                        break;
                    case MbbSmsStatus.OLD:
                        jalnetiaSmsAttr = JalnetiaSmsAttribute.Old;
                        break;
                    case MbbSmsStatus.SENT:
                        jalnetiaSmsAttr = JalnetiaSmsAttribute.Sent;
                        break;
                    default:
                        jalnetiaSmsAttr = JalnetiaSmsAttribute.None;
                        break;
                }
                return jalnetiaSmsAttr;
            }
            finally
            {
                tracer.Dispose(jalnetiaSmsAttr.ToString());
            }
        }
        #endregion
        #endregion
    }
}
