/*
 * Configures and runs SMS on a WWAN device: it waits for the card, device info and SDK to become
 * SMS-ready, then sets up SMS parameters, evaluates and sends messages, and reads, forwards, hands
 * on and deletes incoming ones. A chain of MWan event handlers armed by ResetSmsReadyListeners
 * decides when SetupSmsParams first runs. Failed setups are retried through SY.RequestSync.
 * SetupSmsParams builds an AdditionalSmsSettings from operator and user settings, and every later
 * send, read and clear reads that object. Incoming-message events are also queued through SY, so
 * NewSmsArrived runs from the synchronizer rather than inside the event. The singleton's readiness
 * flags, retry counter and settings object are the state these paths share.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text;
using Galrotro.SettingsManager;
using Galrotro.Platform;
using Galrotro.DataAccessor;
using Galrotro.Base.Contracts;
using QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper;

namespace Galrotro.DeviceAccess.Obridex
{
    // Using WWAN PCTEL to provide SMS operations
    internal class SmsManager : SmsPbHelper
    {
        #region SMS numbers private data and properties
        /// <summary>
        /// Upper bound on queued setup retries; SyncSetupSmsParams gives up on the call that pushes
        /// retrySmsPar past this value, so at most 36 retries are queued in a row.
        /// </summary>
        private const int maxSmsPar = 36;

        /// <summary>
        /// Shared services come from ObraTo on every access, so these properties
        /// never cache them and any replacement there is seen at once.
        /// </summary>
        private static ObraTo CS
        {
            get { return ObraTo.CS; }
        }
        private static Synchronizer SY
        {
            get { return ObraTo.SY; }
        }
        private static DeviceManager DM
        {
            get { return ObraTo.DM; }
        }
        private static MWan MWan
        {
            get { return ObraTo.MWan; }
        }
        private static LogEngine.Logger LG
        {
            get { return ObraTo.logger; }
        }
        #endregion

        #region SmsManager construction
        /// <summary>
        /// Single shared instance, created lazily by GetSmsManager.
        /// </summary>
        private static SmsManager smsManager;

        /// <summary>
        /// Counts consecutive queued retries of SetupSmsParams; a non-retrying call to
        /// SyncSetupSmsParams resets it to zero.
        /// </summary>
        private int retrySmsPar;
        /// <summary>
        /// Set when the SDK reports kWanEvSmsReady; SetupSmsParamsOnSmsReady runs setup only once
        /// this is true.
        /// </summary>
        private bool sdkSmsReady;
        /// <summary>
        /// Records an incoming message that arrived before setup finished, so CheckSmsOnSmsReady
        /// can replay it with one NewSmsArrived call.
        /// </summary>
        private bool newSmsBeforeSdkReady;
        /// <summary>
        /// Refreshed from SMSInfo.SendSmsSupportsUnicode each time the SmsInfo property is read.
        /// </summary>
        private bool sendSmsSupportsUnicode;

        /// <summary>
        /// Private so that instances come only from GetSmsManager.
        /// </summary>
        private SmsManager()
        {
        }
        /// <summary>
        /// Returns the one shared instance, creating it on first call; the lock stops two threads
        /// from each creating one.
        /// </summary>
        internal static SmsManager GetSmsManager()
        {
            // Locks on the type object, so every call takes the lock even after the instance
            // exists.
            lock (typeof(SmsManager))
            {
                if (smsManager == null)
                {
                    smsManager = new SmsManager();
                }
            }

            return smsManager;
        }
        /// <summary>
        /// Subscribes the handlers for incoming messages and SMS errors; these are separate from
        /// the readiness handlers managed by ResetSmsReadyListeners. Calling this twice without
        /// DeregisterListeners in between subscribes each handler twice, so each incoming message
        /// would be queued twice.
        /// </summary>
        internal void RegisterListeners()
        {
            MWan.SmsEvent += NewSmsArrivedOnSmsEvent;
            MWan.SmsErrorEvent += OnSmsErrorEvent;
        }
        /// <summary>
        /// Removes the handlers added by RegisterListeners; removing a handler that is not
        /// subscribed has no effect.
        /// </summary>
        internal void DeregisterListeners()
        {
            MWan.SmsEvent -= NewSmsArrivedOnSmsEvent;
            MWan.SmsErrorEvent -= OnSmsErrorEvent;
        }

        #endregion


        #region Class private methods

        /// <summary>
        /// Builds the SMS settings and pushes changed parameters to the device. It returns true
        /// only when settings were fully applied, and callers then run CheckSmsOnSmsReady. It
        /// returns false when the request's tick is outdated, when a retry was queued, when SMS was
        /// found unsupported after retries ran out, or when any exception occurred. In the
        /// exception case SmsSettings is left as it was.
        /// </summary>
        private bool SetupSmsParams(long tickRegistered)
        {
            using (LogEngine.Tracer t = new LogEngine.Tracer())
            {
                try
                {
                    // tickRegistered is the tick at which this request was made; an outdated tick
                    // means the device changed since then, so the stale setup is dropped.
                    if (DM.IsOutdated(tickRegistered))
                        return false;

                    Data.OPCO opco = OpcoSettings.Profile;
                    bool opcoSelected = Data.EnvironmentData.GetInstance().Opco.IsOpcoSelected();

                    // SMS counts as allowed only if an operator profile is selected and the user
                    // setting permits it; this flag later decides where messages are stored.
                    bool smsAllowed = opcoSelected && DataAccessor.SmsSettings.SmsAllowed;
                    string smsc = opco.OpcoData.SmsC;
                    int maxMsgVal = opco.SmsData.MaximumMessageValidity;

                    LG.Log(TraceLevel.Verbose,
                        "SetupSmsParams: SmsAllowed={0}, smscNum={1}, maxMsgVal={2}", smsAllowed, smsc, maxMsgVal);

                    AdditionalSmsSettings tmpSmsSettings = new AdditionalSmsSettings();
                    // Device parameters are fetched only when an operator is selected, so with no
                    // operator selected the code always goes down the not-ready branch.
                    MWanSmsParams smsParams = opcoSelected ? SmsParams : null;
                    // SMS is usable when the device reports at least one receive memory and an
                    // SMSC number is known, either from the operator file or from the device.
                    // Either source is enough.
                    if (smsParams != null && smsParams.SupportedReceiveMems > 0 &&
                               (!String.IsNullOrEmpty(smsc) || !String.IsNullOrEmpty(smsParams.SmscAddress)))
                    {
                        tmpSmsSettings.smsSupported = true;
                    }
                    else
                    {
                        // Asking for a retry queues another setup through the synchronizer;
                        // retrying comes back true while retries remain and false once the limit
                        // is passed.
                        bool retrying = true;
                        SyncSetupSmsParams(ref retrying);
                        // A retry is pending, so nothing is marked unsupported yet; the queued run
                        // will decide.
                        if (retrying)
                        {
                            return false;
                        }

                        if (null == smsParams)
                        {
                            LG.Log(TraceLevel.Warning,
                                "SetupSmsParams: SMS not supported");
                        }
                        else
                        {
                            LG.Log(TraceLevel.Warning,
                                "SetupSmsParams: No SupportedReceiveMems");
                        }
                        // Retries are exhausted, so SMS is stored as unsupported; NewSmsArrived,
                        // ClearSmsMemory and SMSInfo all check this flag and do nothing.
                        tmpSmsSettings.smsSupported = false;

                        // Make the override take effect.
                        SmsSettings = tmpSmsSettings;

                        return false;
                    }

                    // Save original PCTEL values for SmsParams.
                    string pctelSmsc = smsParams.SmscAddress;
                    // The device's original SMSC and receive memory are kept so the parameters are
                    // written back only when something actually differs.
                    WanDevMem pctelReceiveMem = smsParams.ReceiveMem;

                    // The operator-file SMSC replaces the device SMSC only when the home operator
                    // of the current SIM resolves to a partner name other than the empty string.
                    string operatorName = Data.Opcos.List.GetPartnerName(System.Convert.ToInt32(DM.CurSim.HomeOpId));
                    // If there is an opco file defined smsc, set it in smsParams with it.
                    if (!String.IsNullOrEmpty(smsc) && operatorName != String.Empty)
                    {
                        LG.Log(TraceLevel.Info, "Set SMSC from current SIM's OpCo file.");
                        smsParams.SmscAddress = smsc;
                    }
                    // The operator's maximum validity is a count of hours; for example 24 gives a
                    // one-day validity span on each sent message.
                    tmpSmsSettings.validitySpan = new TimeSpan(maxMsgVal, 0, 0);

                    // Set some new values for SmsParams and call SmsIntfc.SmsParams = smsParams.
                    SmsProfileManager.SmsProfile smsProfile = DataAccessor.SmsSettings.Read();
                    // Inbox options decide the receive memory, whether copies stay stored and
                    // auto-forwarding.
                    SmsProfileManager.Inbox smsData = smsProfile.SmsInbox;

                    // SupportedReceiveMems is a bit set: bit 0 (value 1) is tested as SIM, bit 1
                    // (value 2) as device, and bit 14 (value 16384) as any memory.
                    uint supportedMems = smsParams.SupportedReceiveMems;
                    bool supportSim = (supportedMems & 1) != 0;
                    bool supportDevice = (supportedMems & 2) != 0;
                    bool supportAny = (supportedMems & 16384) != 0;

                    // Unless SMSAllowed and LeaveCopyOnSIM are both enabled
                    // (so not in any LauSendCop state),
                    // set smsParams.ReceiveMem to either SIM, device or any (if supported);
                    // If both, set smsParams.ReceiveMem to the correct one based on the setting.

                    if (!smsAllowed || smsData.LeaveCopyOnSIM)
                    {
                        // SIM is preferred here, then device, then any; if none is reported, the
                        // memory becomes 0. The same value goes to both the device parameters and
                        // the stored settings.
                        tmpSmsSettings.receiveMem = smsParams.ReceiveMem =
                            supportSim ? WanDevMem.kWanSIM :
                            supportDevice ? WanDevMem.kWanEquipment :
                            supportAny ? WanDevMem.kWanSIMOrEquipment : 0;
                        // Copies stay stored when SMS is not allowed, or when the chosen memory
                        // can be the SIM. Example: with SMS allowed, LeaveCopyOnSIM on and only
                        // device memory (mask 2), receiveMem becomes equipment and leaveCopy
                        // becomes false, so read messages are deleted.
                        tmpSmsSettings.leaveCopy = !smsAllowed || supportSim || supportAny;
                    }
                    else
                    { // smsAllowed && !smsData.LeaveCopyOnSIM
                        // With SMS allowed and no copy wanted on the SIM, device memory is
                        // preferred, and copies are never left, so each handled message is
                        // deleted.
                        tmpSmsSettings.receiveMem = smsParams.ReceiveMem =
                            supportDevice ? WanDevMem.kWanEquipment :
                            supportSim ? WanDevMem.kWanSIM :
                            supportAny ? WanDevMem.kWanSIMOrEquipment : 0;
                        tmpSmsSettings.leaveCopy = false;
                    }

                    StringBuilder sb = new StringBuilder();
                    sb.Append("Supported receiveMem: ");
                    if (supportSim) sb.Append("SIM, ");
                    if (supportDevice) sb.Append("DEVICE, ");
                    if (supportAny) sb.Append("ANY, ");
                    if (!supportDevice && !supportSim && !supportAny)
                    {
                        sb.Append("NONE;");
                    }
                    else
                    {
                        // Drops the trailing ", " left by the last name appended; for example SIM
                        // and DEVICE gives "Supported receiveMem: SIM, DEVICE;".
                        sb.Length -= 2;
                        sb.Append(";");
                    }

                    LG.Log(TraceLevel.Verbose, "SetupSmsParams: {0} chosen receiveMem: {1}", sb.ToString(), tmpSmsSettings.receiveMem);

                    tmpSmsSettings.autoForward = smsData.AutoForward;
                    tmpSmsSettings.autoForwardNum = smsData.AutoForwardPhone;

                    SmsProfileManager.Messages smsMsgs = smsProfile.SmsMessages;

                    // Maps the user's message class to the SDK class used on every outgoing
                    // header; any other value sends with no class.
                    switch (smsMsgs.MessageClass)
                    {
                        case Data.MessageClass.Flash:
                            tmpSmsSettings.msgClass = WanSmsClass.kWanSMSClass0;
                            break;
                        case Data.MessageClass.Intern:
                            tmpSmsSettings.msgClass = WanSmsClass.kWanSMSClass1;
                            break;
                        case Data.MessageClass.ME:
                            tmpSmsSettings.msgClass = WanSmsClass.kWanSMSClass2;
                            break;
                        default:
                            tmpSmsSettings.msgClass = WanSmsClass.kWanSMSClassNone;
                            break;
                    }
                    tmpSmsSettings.replyTo = smsMsgs.ReplyTo;
                    tmpSmsSettings.replyToNum = smsMsgs.ReplyToNumber;
                    tmpSmsSettings.replyUsingSameSmsc = smsMsgs.UseSameSMSC;

                    // A non-empty SMSC from the user's SMS settings overrides both the device and
                    // operator-file values; the variable is reused, so the log line shows this
                    // user value.
                    smsc = DataAccessor.SmsSettings.SMSC;
                    if (!string.IsNullOrEmpty(smsc))
                    {
                        smsParams.SmscAddress = smsc;
                    }

                    LG.Log(TraceLevel.Verbose, "SetupSmsParams: {0}; SMSC={1}", smsProfile.SmsToString(), smsc);

                    try
                    {
                        // An SMSC equal to the original is cleared to null so it is not sent
                        // again; the write below then happens only when the SMSC or the receive
                        // memory changed.
                        if (smsParams.SmscAddress == pctelSmsc)
                        {
                            smsParams.SmscAddress = null;
                        }
                        if (smsParams.SmscAddress != null || smsParams.ReceiveMem != pctelReceiveMem)
                        {
                            SmsParams = smsParams;
                        }
                    }
                    catch (SmsParamsException e)
                    {
                        // A device that refuses the parameters is treated as having no SMS, but
                        // the rest of the built settings are still stored and the method still
                        // returns true.
                        LG.Log(TraceLevel.Warning, e,
                            "SetupSmsParams: Could not set SmsParams. Treat as SMS is not being supported.");
                        tmpSmsSettings.smsSupported = false;
                    }

                    // Make the new values take effect.
                    SmsSettings = tmpSmsSettings;

                    // Reached only after SmsSettings was replaced; callers use true to replay a
                    // message that came in during setup.
                    return true;
                }
                catch (Exception e)
                {
                    // Any unexpected failure leaves the previous settings in place and reports
                    // false, so no replay of pending messages takes place.
                    LG.Log(TraceLevel.Error, e, "SetupSmsParams");
                    return false;
                }
            }
        }

        /// <summary>
        /// Clears the SMS settings so every guarded operation treats SMS as unsupported until
        /// SetupSmsParams runs again.
        /// </summary>
        private void UndoSmsSetup()
        {
            using (LogEngine.Tracer t = new LogEngine.Tracer("Caller=" + Common.StackHandler.GetCaller()))
            {
                try
                {
                    // With null settings, NewSmsArrived and ClearSmsMemory return early and
                    // SMSInfo reports not supported. EvaluateSms and SendSms read fields of this
                    // object directly.
                    SmsSettings = null;
                }
                catch (Exception e)
                {
                    LG.Log(TraceLevel.Error, e);
                }
            }
        }

        /// <summary>
        /// Runs setup now when retrying is false, or queues it through the synchronizer when true.
        /// For a retry, retrying is set to false once retrySmsPar exceeds maxSmsPar. Example: the
        /// counter goes 1, 2 and so on up to 36 with a queued retry each time; the 37th call gives
        /// up and the caller marks SMS unsupported.
        /// </summary>
        private void SyncSetupSmsParams(ref bool retrying)
        {
            LG.Log(TraceLevel.Verbose, "SyncSetupSmsParams: {0}; retrying={1}; retrySmsPar={2}",
                Common.StackHandler.GetCaller(), retrying, retrySmsPar);

            // A fresh request restarts the retry count.
            if (!retrying)
            {
                retrySmsPar = 0;
            }
            else if (++retrySmsPar > maxSmsPar)
            {
                // The limit is reached: nothing is queued, and the caller sees retrying false and
                // stores the unsupported result.
                retrying = false;
                return;
            }

            // A fresh request runs at once with the current tick, and on success replays any
            // message that arrived early.
            if (!retrying)
            {
                bool retval = SetupSmsParams(TickProvider.GetTickCount());
                if (retval)
                {
                    CheckSmsOnSmsReady();
                }
            }
            else
            {
                // Queued runs happen later on the synchronizer, each with the tick at which it was
                // queued.
                SY.RequestSync(this, new SetupSmsParamsSyncEventArgs());
            }
        }

        /// <summary>
        /// Synchronizer work item that repeats SetupSmsParams for a SmsManager passed as sender;
        /// the cast throws if the sender is any other type.
        /// </summary>
        private class SetupSmsParamsSyncEventArgs : SyncEventArgs
        {
            private long tickRegistered;

            internal SetupSmsParamsSyncEventArgs()
            {
                // The tick is captured when the retry is queued, so SetupSmsParams can drop it if
                // the device was changed in the meantime.
                tickRegistered = TickProvider.GetTickCount();
            }

            /// <summary>
            /// Performs the same success follow-up as a direct setup: on true, the early-arrival
            /// handler is removed and a pending incoming message is read.
            /// </summary>
            public override void Execute(object sender)
            {
                SmsManager sm = (SmsManager)sender;
                bool retval = sm.SetupSmsParams(tickRegistered);
                if (retval)
                {
                    sm.CheckSmsOnSmsReady();
                }
            }
        }

        /// <summary>
        /// Forces a fresh setup with the retry count reset, for example after SMS-related settings
        /// change.
        /// </summary>
        internal void ResetSmsParams()
        {
            bool retrying = false;
            SyncSetupSmsParams(ref retrying);
        }

        /// <summary>
        /// Ends the pre-ready phase: the flag-recording handler is removed, and one NewSmsArrived
        /// covers any messages that came in before setup, since that call reads every changed
        /// message.
        /// </summary>
        private void CheckSmsOnSmsReady()
        {
            MWan.SmsEvent -= SetupSmsParamsOnSmsEvent;

            if (newSmsBeforeSdkReady)
            {
                newSmsBeforeSdkReady = false;
                NewSmsArrived();
            }
        }

        /// <summary>
        /// Runs once both card unlock and device info have been seen, whichever came second. It
        /// starts setup if the SDK already reported SMS ready; otherwise it re-subscribes to
        /// SmsEvent and checks again on each later SMS event.
        /// </summary>
        private void SetupSmsParamsOnSmsReady(object sender, WanEventArgs e)
        {
            // Events stamped with an outdated tick belong to an earlier device and are ignored
            // without touching subscriptions.
            if (DM.IsOutdated(e.TickCount))
                return;

            // All three possible subscriptions are removed first, so this handler never stays
            // attached twice whichever event invoked it.
            MWan.CardUnlocked -= SetupSmsParamsOnSmsReady;
            MWan.DeviceInfoReady -= SetupSmsParamsOnSmsReady;
            MWan.SmsEvent -= SetupSmsParamsOnSmsReady;

            // sdkSmsReady is set by SetupSmsParamsOnSmsEvent, which was subscribed to SmsEvent
            // before this handler. For an ordinary multicast event, the kWanEvSmsReady event
            // therefore sets the flag before this check runs.
            if (sdkSmsReady)
            {
                bool retrying = false;
                SyncSetupSmsParams(ref retrying);
            }
            else
            {
                // Any later SMS event, such as an incoming message, brings the check back here
                // until the SDK has reported ready.
                MWan.SmsEvent += SetupSmsParamsOnSmsReady;
            }
        }

        /// <summary>
        /// Records SDK-level SMS events during the pre-ready phase; it stays subscribed until
        /// CheckSmsOnSmsReady or ClearSmsReadyListeners removes it.
        /// </summary>
        private void SetupSmsParamsOnSmsEvent(object sender, SmsEventEventArgs e)
        {
            if (DM.IsOutdated(e.TickCount))
                return;

            switch (e.Event)
            {
                case WanSmsEvent.kWanEvIncomingMesg:
                    LG.Log(TraceLevel.Info,
                        "SetupSmsParamsOnSmsEvent: New SMS before SDK or device ready for SMS!");
                    // The message is not read yet because settings may not exist;
                    // CheckSmsOnSmsReady reads it after setup succeeds.
                    newSmsBeforeSdkReady = true;
                    break;
                case WanSmsEvent.kWanEvSmsReady:
                    LG.Log(TraceLevel.Info,
                        "SetupSmsParamsOnSmsEvent: SDK ready for SMS!");
                    // Only records readiness; SetupSmsParamsOnSmsReady acts on it.
                    sdkSmsReady = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// First half of the two-event wait when the card unlocks first: both first-stage handlers
        /// are removed and the next DeviceInfoReady goes straight to the readiness check.
        /// </summary>
        private void SetupSmsParamsOnCardUnlocked(object sender, WanEventArgs e)
        {
            if (DM.IsOutdated(e.TickCount))
                return;

            MWan.CardUnlocked -= SetupSmsParamsOnCardUnlocked;
            MWan.DeviceInfoReady -= SetupSmsParamsOnDeviceInfoReady;

            // Mirror of SetupSmsParamsOnDeviceInfoReady, so card unlock and device info can arrive
            // in either order.
            MWan.DeviceInfoReady += SetupSmsParamsOnSmsReady;
        }

        /// <summary>
        /// First half of the two-event wait when device info comes first: the next CardUnlocked
        /// then goes to the readiness check.
        /// </summary>
        private void SetupSmsParamsOnDeviceInfoReady(object sender, DeviceInfoReadyEventArgs e)
        {
            if (DM.IsOutdated(e.TickCount))
                return;

            MWan.DeviceInfoReady -= SetupSmsParamsOnDeviceInfoReady;
            MWan.CardUnlocked -= SetupSmsParamsOnCardUnlocked;

            MWan.CardUnlocked += SetupSmsParamsOnSmsReady;
        }

        /// <summary>
        /// Adapter overloads let the reset be attached directly to events with WanEventArgs and
        /// TickCountEventArgs signatures.
        /// </summary>
        internal void ResetSmsReadyListeners(object sender, WanEventArgs e)
        {
            ResetSmsReadyListeners();
        }
        internal void ResetSmsReadyListeners(object sender, Galrotro.DeviceAccess.Contracts.TickCountEventArgs e)
        {
            ResetSmsReadyListeners();
        }
        /// <summary>
        /// Restarts the readiness sequence: settings are cleared, and the waits for card unlock,
        /// device info and SDK SMS events are armed again. It also attaches itself to
        /// card-not-detected, close and device-deselect, so losing the device re-arms the sequence.
        /// </summary>
        internal void ResetSmsReadyListeners()
        {
            // Clearing first removes every earlier subscription, so repeated resets never stack
            // duplicate handlers.
            ClearSmsReadyListeners();

            MWan.CardUnlocked += SetupSmsParamsOnCardUnlocked;
            MWan.DeviceInfoReady += SetupSmsParamsOnDeviceInfoReady;
            MWan.SmsEvent += SetupSmsParamsOnSmsEvent;

            MWan.CardNotDetected += ResetSmsReadyListeners;
            MWan.Closed += ResetSmsReadyListeners;
            DM.DeviceDeselected += ResetSmsReadyListeners;
        }

        /// <summary>
        /// Removes every readiness subscription, resets both readiness flags and drops the current
        /// settings. Removing handlers that are not attached has no effect, so this can be called
        /// in any state.
        /// </summary>
        internal void ClearSmsReadyListeners()
        {
            // Settings go to null before the flags are reset, so from here on all guarded SMS
            // operations return early.
            UndoSmsSetup();

            sdkSmsReady = false;
            newSmsBeforeSdkReady = false;

            MWan.CardUnlocked -= SetupSmsParamsOnSmsReady;
            MWan.DeviceInfoReady -= SetupSmsParamsOnSmsReady;
            MWan.SmsEvent -= SetupSmsParamsOnSmsEvent;

            MWan.SmsEvent -= SetupSmsParamsOnSmsReady;
            MWan.CardUnlocked -= SetupSmsParamsOnCardUnlocked;
            MWan.DeviceInfoReady -= SetupSmsParamsOnDeviceInfoReady;

            MWan.CardNotDetected -= ResetSmsReadyListeners;
            MWan.Closed -= ResetSmsReadyListeners;
            DM.DeviceDeselected -= ResetSmsReadyListeners;
        }
        #endregion

        #region SMS properties

        /// <summary>
        /// Reaches the SMS interface by casting MWan to MWanImplementation; any other MWan
        /// implementation makes this throw InvalidCastException.
        /// </summary>
        private static MWanSmsInterface SmsIntfc
        {
            get { return ((MWanImplementation)MWan).SmsInterface; }
        }

        /// <summary>
        /// Reads and writes go straight to the device interface each time, with no copy kept here.
        /// </summary>
        private static MWanSmsParams SmsParams
        {
            get
            {
                return SmsIntfc.SmsParams;
            }
            set
            {
                SmsIntfc.SmsParams = value;
            }
        }

        /// <summary>
        /// Starts as a default object with smsSupported false, so messages arriving before the
        /// first setup are ignored by NewSmsArrived.
        /// </summary>
        private AdditionalSmsSettings smsSettings = new AdditionalSmsSettings();
        /// <summary>
        /// Settings built by SetupSmsParams and read by sending, reading and clearing;
        /// SetupSmsParams builds a new object each time and swaps it in as a whole.
        /// </summary>
        internal class AdditionalSmsSettings
        {
            internal bool smsSupported;
            internal bool autoForward;
            internal string autoForwardNum;
            internal WanDevMem receiveMem;
            internal bool leaveCopy;
            internal bool replyTo;
            internal string replyToNum;
            internal bool replyUsingSameSmsc;
            internal TimeSpan validitySpan;
            internal WanSmsClass msgClass;
            /// <summary>
            /// False until the first NewSmsArrived read; after that, reads are limited to the
            /// configured receive memory.
            /// </summary>
            private bool hasRead;
            internal bool HasRead
            {
                get
                {
                    return hasRead;
                }
                set
                {
                    hasRead = value;
                }
            }
        }

        /// <summary>
        /// Replacing the object is how SetupSmsParams makes new values take effect, and how
        /// UndoSmsSetup disables SMS by setting it to null.
        /// </summary>
        internal AdditionalSmsSettings SmsSettings
        {
            get
            {
                return smsSettings;
            }
            set
            {
                smsSettings = value;
            }
        }

        /// <summary>
        /// Builds a fresh snapshot on every read, querying the device each time, and stores its
        /// Unicode support in sendSmsSupportsUnicode as a side effect.
        /// </summary>
        internal SMSInfo SmsInfo
        {
            get
            {
                SMSInfo info = new SMSInfo();
                sendSmsSupportsUnicode = info.SendSmsSupportsUnicode;
                return info;
            }
        }

        /// <summary>
        /// Snapshot of SMS capabilities and free storage taken when constructed. When SMS is
        /// unsupported, par stays null, so every property reports no support, zero slots or
        /// RequestError.
        /// </summary>
        internal class SMSInfo
        {
            private MWanSmsParams par;
            private MWanSmsStatus simStat;
            private MWanSmsStatus devStat;
            private bool freeSlotsInvalid;

            private static SmsManager SMS
            {
                get { return ObraTo.SMS; }
            }
            private static LogEngine.Logger LG
            {
                get { return ObraTo.logger; }
            }

            /// <summary>
            /// Queries the device only when settings mark SMS as supported; otherwise all fields
            /// keep their defaults.
            /// </summary>
            internal SMSInfo()
            {
                MWanSmsInterface intf = SmsIntfc;

                // SMS.SmsSettings is read through ObraTo.SMS rather than this instance, so it
                // reflects whichever manager ObraTo holds.
                if (SMS.SmsSettings == null || !SMS.SmsSettings.smsSupported)
                {
                    LG.Log(TraceLevel.Warning, "SMSInfo: Not supported!");
                    return;
                }
                par = SmsParams;
                DeviceInfoCache cache = DeviceInfoCache.GetDeviceInfoCache();
                // For the kWWanFIHers interface type, one combined status is read from
                // SIM-or-equipment and the free-slot count is marked unreliable. Other interfaces
                // get separate SIM and device status.
                if (cache.WWanInterfaceType == WWanInterface.kWWanFIHers)
                {
                    // Only SIM is read/written on Silvertalk.
                    simStat = intf.GetSmsStatus(WanDevMem.kWanSIMOrEquipment);
                    devStat = null;
                    freeSlotsInvalid = true;
                }
                else
                {
                    // Both SIM and DEV for PCTEL.
                    simStat = intf.GetSmsStatus(WanDevMem.kWanSIM);
                    devStat = intf.GetSmsStatus(WanDevMem.kWanEquipment);
                    freeSlotsInvalid = false;
                }
            }

            /// <summary>
            /// Bit value 4 of SupportedEncoding is tested as Unicode support for sending.
            /// </summary>
            internal bool SendSmsSupportsUnicode
            {
                get
                {
                    if (null == par)
                        return false;
                    else
                        return (par.SupportedEncoding & 4) != 0;
                }
            }

            /// <summary>
            /// Receiving counts as supported when any receive memory is reported; the device bit is
            /// tested on its own.
            /// </summary>
            internal bool SupportsReceivingSms
            {
                get
                {
                    if (null == par)
                        return false;
                    else
                    {
                        uint supportedMems = par.SupportedReceiveMems;
                        // The mask 16385 is 16384 plus 1, so it accepts either the any-memory bit
                        // or the SIM bit.
                        bool supportSim = (supportedMems & 16385) != 0;
                        bool supportDevice = (supportedMems & 2) != 0;

                        if (supportSim || supportDevice)
                            return true;

                        return false;
                    }
                }
            }

            internal bool SupportsSendingSms
            {
                get
                {
                    return (null != par);
                }
            }

            /// <summary>
            /// These test the configured receive memory as bit flags; they dereference par and are
            /// used only after FreeSmsSlots has checked it for null.
            /// </summary>
            private bool ReceivedSmsOnSim
            {
                get
                {
                    return ((par.ReceiveMem & WanDevMem.kWanSIM) != 0);
                }
            }
            private bool ReceivedSmsOnDevice
            {
                get
                {
                    return ((par.ReceiveMem & WanDevMem.kWanEquipment) != 0);
                }
            }

            /// <summary>
            /// A missing status, such as devStat on the combined interface, counts as zero free
            /// slots.
            /// </summary>
            private uint FreeSmsSimSlots
            {
                get
                {
                    return (null != simStat) ? simStat.FreeSlots : 0;
                }
            }
            private uint FreeSmsDevSlots
            {
                get
                {
                    return (null != devStat) ? devStat.FreeSlots : 0;
                }
            }

            /// <summary>
            /// True for the combined-memory interface, where callers should not rely on the slot
            /// count.
            /// </summary>
            internal bool FreeSlotsInvalid
            {
                get
                {
                    return freeSlotsInvalid;
                }
            }

            /// <summary>
            /// Free slots are taken from the memory messages are received into, with SIM checked
            /// before device; if neither bit is set, the result is 0.
            /// </summary>
            internal uint FreeSmsSlots
            {
                get
                {
                    if (null == par)
                        return 0;
                    else
                    {
                        // When the receive memory tests positive for both SIM and device, the SIM
                        // count is the one returned.
                        if (ReceivedSmsOnSim)
                            return FreeSmsSimSlots;
                        else if (ReceivedSmsOnDevice)
                            return FreeSmsDevSlots;
                        else
                            return 0;
                    }
                }
            }

            /// <summary>
            /// Ready means only that device parameters were obtained, which happens only when
            /// settings mark SMS as supported.
            /// </summary>
            internal Data.InfoMode IsReady
            {
                get
                {
                    Data.InfoMode retEval;
                    if (null == par)
                        retEval = Data.InfoMode.RequestError;
                    else
                        retEval = Data.InfoMode.Ok;
                    return retEval;
                }
            }
        }
        #endregion

        /// <summary>
        /// Asks the device how a message would be sized and segmented, trying the encodings in the
        /// order of codings. Result example: if 7-bit returns kWanNotSupported and 16-bit returns
        /// OK, smsInfo gets the 16-bit encoding and its segment counts. If every encoding is
        /// unsupported, the result is false with errmsg still null.
        /// </summary>
        internal bool EvaluateSms(string address, string text,
            out Data.SmsInfo smsInfo, out string errmsg)
        {
            errmsg = null;
            smsInfo = new Data.SmsInfo();

            // text.Length is evaluated before the try block, so a null text throws to the caller
            // instead of being reported through errmsg.
            using (LogEngine.Tracer t = new LogEngine.Tracer(text.Length))
            {
                try
                {
                    WanResult retval = WanResult.kWanOK;
                    MWanSmsHeader hdr = new MWanSmsHeader();
                    hdr.Type = WanMesgType.kWanMesgSms;
                    hdr.ToAddress = address;
                    hdr.Mesg = text;
                    hdr.Class = smsSettings.msgClass;
                    hdr.ValiditySpan = smsSettings.validitySpan;
                    if (smsSettings.replyTo)
                    {
                        hdr.ReplyToAddress = smsSettings.replyToNum;
                    }

                    // Loops over codings and stops at the first answer that is not
                    // kWanNotSupported.
                    foreach (WanSmsCoding coding in codings)
                    {
                        uint uintCoding = (uint)coding;
                        hdr.Encoding = uintCoding;

                        MWanSmsMesgInfo mesgInfo;

                        retval = SmsIntfc.EvaluateSms(hdr, out mesgInfo);
                        // Only kWanNotSupported moves on to the next encoding; any other error
                        // stops the loop at once.
                        if (retval == WanResult.kWanNotSupported)
                        {
                            // Encoding not supported; try the next one
                            continue;
                        }
                        else if (retval == WanResult.kWanOK)
                        {
                            smsInfo.ActualSize = mesgInfo.ActualSize;
                            smsInfo.Encoding = (int)hdr.Encoding;
                            smsInfo.Estimated = mesgInfo.Estimated;
                            smsInfo.NumSegments = mesgInfo.NumSegments;
                            smsInfo.RemainSegment = mesgInfo.RemainSegment;
                            LG.Log(TraceLevel.Info, "EvaluateSms: " + smsInfo.ToString());
                        }
                        else
                        {
                            errmsg = "EvaluateSms: " + retval.ToString()
                                + ", encoding=" + hdr.Encoding;
                            LG.Log(TraceLevel.Error, errmsg);
                        }
                        // Leaves after the first definite answer, whether success or error.
                        break;
                    }

                    // retval holds the last encoding's result, so running out of encodings yields
                    // false.
                    return retval == WanResult.kWanOK;
                }
                catch (Exception e)
                {
                    LG.Log(TraceLevel.Error, e);
                    errmsg = e.Message;
                    return false;
                }
            }
        }


        /// <summary>
        /// Sends with the encoding chosen by EvaluateSms and the current settings' class, validity
        /// and reply-to number.
        /// </summary>
        private bool SendSms(string address, string text, Data.SmsInfo smsInfo, out string errmsg)
        {
            errmsg = null;

            using (LogEngine.Tracer t = new LogEngine.Tracer(address))
            {
                try
                {
                    WanResult retval = WanResult.kWanOK;
                    MWanSmsHeader hdr = new MWanSmsHeader();
                    hdr.Type = WanMesgType.kWanMesgSms;
                    hdr.ToAddress = address;
                    hdr.Mesg = text;
                    hdr.Class = smsSettings.msgClass;
                    hdr.ValiditySpan = smsSettings.validitySpan;
                    // Uses the encoding already found to work, so no second search over encodings
                    // is done.
                    hdr.Encoding = (uint)smsInfo.Encoding;
                    if (smsSettings.replyTo)
                    {
                        t.WriteTraceLine("ReplyTo=" + smsSettings.replyTo);
                        hdr.ReplyToAddress = smsSettings.replyToNum;
                    }

                    MWanSmsMesgInfo mesgInfo;

                    retval = SmsIntfc.SendSms(hdr, out mesgInfo);

                    // On kWanDevcomFailed with a non-zero validity, the send is repeated once with
                    // zero validity; any other error, or a failure of the second try, is reported
                    // as it is.
                    if (retval == WanResult.kWanDevcomFailed && smsSettings.validitySpan != TimeSpan.Zero)
                    {
                        LG.Log(TraceLevel.Error,
                            "SendSms error: DevcomFailed; ignored to work around validity problem.");
                        hdr.ValiditySpan = TimeSpan.Zero;
                        retval = SmsIntfc.SendSms(hdr, out mesgInfo);
                    }
                    if (retval != WanResult.kWanOK)
                    {
                        // The error text includes the address and the full message text.
                        errmsg = "SendSms error: " + retval.ToString() + " (address: " + address + ", text: " + text + ")";
                        LG.Log(TraceLevel.Error, errmsg);
                    }
                    else
                    {
                        LG.Log(TraceLevel.Info, "SendSms {0}: {1}", retval.ToString(), mesgInfo.ToString());
                    }

                    return retval == WanResult.kWanOK;
                }
                catch (Exception e)
                {
                    LG.Log(TraceLevel.Error, e);
                    errmsg = e.Message;
                    return false;
                }
            }
        }

        /// <summary>
        /// Public send: it evaluates first and sends only when evaluation succeeded, thanks to
        /// short-circuit evaluation. errmsg comes from whichever step failed.
        /// </summary>
        internal bool SendSms(string address, string text, out string errmsg)
        {
            errmsg = null;

            using (LogEngine.Tracer t = new LogEngine.Tracer(address))
            {
                try
                {
                    Data.SmsInfo smsInfo;
                    // smsInfo carries the encoding chosen by EvaluateSms into the private SendSms.
                    if (EvaluateSms(address, text, out smsInfo, out errmsg) && SendSms(address, text, smsInfo, out errmsg))
                    {
                        return true;
                    }
                    return false;
                }
                catch (Exception e)
                {
                    LG.Log(TraceLevel.Error, e);
                    errmsg = e.Message;
                    return false;
                }
            }
        }

        /// <summary>
        /// Work item that lets NewSmsArrived run from the synchronizer rather than inside the
        /// device event.
        /// </summary>
        private class NewSmsArrivedSyncEventArgs : SyncEventArgs
        {
            public override void Execute(object sender)
            {
                SmsManager sm = (SmsManager)sender;
                sm.NewSmsArrived();
            }
        }
        /// <summary>
        /// Reads changed SMS messages from the device and handles each one. It may auto-forward it,
        /// then publishes it, gives special messages to the operator profile (which can remove
        /// them) and passes the rest to the contact server. Afterwards it deletes the message
        /// unless a copy is to be left in the configured memory.
        /// </summary>
        internal void NewSmsArrived()
        {
            using (LogEngine.Tracer t = new LogEngine.Tracer())
            {
                try
                {
                    // Before a successful setup, or after settings were cleared, messages are left
                    // on the device untouched.
                    if (smsSettings == null || !smsSettings.smsSupported)
                    {
                        LG.Log(TraceLevel.Verbose, "NewSmsArrived: called before SetupSmsParams()");
                        return;
                    }

                    MWanSmsInterface intf = SmsIntfc;
                    MWanSmsHeader hdr = new MWanSmsHeader();
                    hdr.Type = WanMesgType.kWanMesgSms;
                    // The first read after setup uses the header's default memory, and later reads
                    // are limited to the configured memory. No memory filter is set when that
                    // memory is SIM-or-equipment.
                    if (smsSettings.HasRead)
                    {
                        LG.Log(TraceLevel.Verbose, "NewSmsArrived: Memory={0}", hdr.Memory);
                        if (WanDevMem.kWanSIMOrEquipment != smsSettings.receiveMem)
                        {
                            hdr.Memory = (uint)smsSettings.receiveMem;
                        }
                    }
                    // Asks only for messages marked as changed.
                    hdr.MesgChanged = true;
                    LG.Log(TraceLevel.Verbose, "NewSmsArrived: calling PCTEL ReadSms");
                    MWanSmsHeaderList hdrlist = intf.ReadSms(hdr);
                    // Set after the read call returns; an exception from ReadSms leaves it false,
                    // so the next read again uses the default memory.
                    smsSettings.HasRead = true;

                    // Forwarding is active only with the option on and a non-empty number.
                    string forwardNum = (smsSettings.autoForward
                        && !String.IsNullOrEmpty(smsSettings.autoForwardNum)) ?
                        smsSettings.autoForwardNum : null;

                    for (uint i = 0; i < hdrlist.NumHeaders; i++)
                    {
                        // Reset for each message, because a message in a memory other than the
                        // configured one is always deleted after handling.
                        bool leavingCopy = smsSettings.leaveCopy;
                        MWanSmsHeader h = hdrlist[i];
                        LG.Log(TraceLevel.Verbose, "NewSmsArrived: Type={0}; Status={1}; Memory={2}", h.Type, h.Status, h.Memory);
                        // Only SMS entries not marked as processing are handled; other entries are
                        // neither handled nor deleted.
                        if (h.Type == WanMesgType.kWanMesgSms &&
                            (h.Status & WanSmsStatus.kWanSMSProcessing) == 0)
                        {
                            // Example: with receiveMem set to equipment, a message found on the
                            // SIM is deleted after handling even when leaveCopy is true.
                            if (h.Memory != (uint)smsSettings.receiveMem)
                            {
                                leavingCopy = false;
                            }
                            String from = h.FromAddress;
                            String msg = h.Mesg;
                            String repTo = h.ReplyToAddress;
                            uint reference = h.Reference;
                            WanSmsStatus stat = h.Status;
                            WanSmsClass smsClass = h.Class;
                            Guid callingGuid = Guid.NewGuid();
                            DateTime timestamp;
                            // A timestamp the device cannot turn into a DateTime is replaced by
                            // the local current time so the message is still handled.
                            try
                            {
                                timestamp = h.Timestamp;
                            }
                            catch (ArgumentOutOfRangeException e)
                            {
                                LG.Log(TraceLevel.Warning, "NewSmsArrived: {0}", e.Message);
                                timestamp = DateTime.Now;
                            }

                            // When forwarding, empty, incomplete and already-read messages are
                            // skipped completely; the rest are forwarded and then still go through
                            // the normal handling below.
                            if (forwardNum != null)
                            {
                                string errmsg = null;

                                LG.Log(TraceLevel.Verbose, "NewSmsArrived: forwardNum={0}", forwardNum);

                                // Skipped messages stay in device memory, since the delete calls
                                // below are never reached.
                                if (((stat & WanSmsStatus.kWanSMSEmpty) != 0) ||
                                    ((stat & WanSmsStatus.kWanSMSIncomplete) != 0) ||
                                    ((stat & WanSmsStatus.kWanSMSRead) != 0))
                                {
                                    continue;
                                }
                                else
                                {
                                    SendSms(forwardNum, h.Mesg, out errmsg);
                                }
                            }
                            else
                            {
                                // Without forwarding, incomplete and empty messages are logged and
                                // skipped, while read messages are still handled.
                                if ((stat & WanSmsStatus.kWanSMSIncomplete) != 0)
                                {
                                    LG.Log(TraceLevel.Verbose, "NewSmsArrived: Incomplete SMS: from={0}, time={1}, msg={2}",
                                        from, timestamp, msg);
                                    continue;
                                }
                                else if ((stat & WanSmsStatus.kWanSMSEmpty) != 0)
                                {
                                    LG.Log(TraceLevel.Verbose, "NewSmsArrived: Error detected in message; skipped: from={0}, time={1}, msg={2}",
                                        from, timestamp, msg);
                                    continue;
                                }
                            }

                            string sendStatusReport = string.Empty;
                            bool removed = false;
                            // Class 0 messages are passed on as Flash and all others as MESPaaS.
                            Data.MessageClass mc = Data.MessageClass.MESPaaS;
                            if (smsClass == WanSmsClass.kWanSMSClass0)
                            {
                                mc = Data.MessageClass.Flash;
                            }
                            try
                            {
                                Customization.Publisher.Publish(Data.Hotspot.SmsIn, from, msg);

                                t.WriteTraceLine("WanSmsClass=" + smsClass);
                                // The operator profile decides whether this is a special message
                                // to consume; sendStatusReport is also passed to the contact
                                // server when it is not removed.
                                removed = OpcoSettings.Profile.RemoveSpecialIncomingSMS(from, msg, timestamp, MisaliaSettings.Profile,
                                    mc, out sendStatusReport);
                            }
                            catch (Data.QualaliaException e)
                            {
                                // A QualaliaException from publishing or from the special-message
                                // check is recorded, and the message then goes through the
                                // non-removed path.
                                ObraTo.RM.AddException(e);
                            }

                            // Removed messages are always deleted from the device, whatever the
                            // leave-copy setting.
                            if (removed)
                            {
                                LG.Log(TraceLevel.Verbose, "NewSmsArrived: Delete special or class 0 SMS");
                                intf.DeleteSms(reference);
                            }
                            else
                            {
                                SmsContactManager.SmsContactServer.NewSms(callingGuid, from, msg, timestamp, repTo, sendStatusReport);

                                // Ordinary messages are kept on the device only when a copy is
                                // wanted and they sit in the configured memory.
                                if (!leavingCopy)
                                {
                                    LG.Log(TraceLevel.Verbose, "NewSmsArrived: DeleteSms; leaveStored={0}", leavingCopy);
                                    intf.DeleteSms(reference);
                                }
                            }
                        }
                    }

                    hdrlist.Dispose();
                }
                catch (Exception e)
                {
                    LG.Log(TraceLevel.Error, e);
                }
            }
        }

        /// <summary>
        /// Deletes SMS from the configured memory. If either flag is set, only read messages are
        /// requested. With onlyUnchanged, messages marked changed are kept. Example: onlyRead true
        /// and onlyUnchanged false deletes every read message returned.
        /// </summary>
        internal void ClearSmsMemory(bool onlyRead, bool onlyUnchanged)
        {
            if (smsSettings == null || !smsSettings.smsSupported)
            {
                LG.Log(TraceLevel.Verbose, "ClearSmsMemory: called before SetupSmsParams()");
                return;
            }

            MWanSmsInterface intf = SmsIntfc;
            MWanSmsHeader hdr = new MWanSmsHeader();
            hdr.Type = WanMesgType.kWanMesgSms;
            // A SIM-or-equipment setting leaves the memory filter unset, as in NewSmsArrived.
            if (WanDevMem.kWanSIMOrEquipment != smsSettings.receiveMem)
            {
                hdr.Memory = (uint)smsSettings.receiveMem;
            }
            // Either flag filters the read to messages with Read status.
            if (onlyRead || onlyUnchanged)
            {
                hdr.Status = WanSmsStatus.kWanSMSRead;
            }
            MWanSmsHeaderList hdrlist = intf.ReadSms(hdr);

            for (uint i = 0; i < hdrlist.NumHeaders; i++)
            {
                MWanSmsHeader h = hdrlist[i];
                if (h.Type == WanMesgType.kWanMesgSms)
                {
                    // Without onlyUnchanged, every returned SMS is deleted.
                    if (!onlyUnchanged || !h.MesgChanged)
                    {
                        intf.DeleteSms(h.Reference);
                    }
                }
            }

            hdrlist.Dispose();
        }

        /// <summary>
        /// Only incoming-message events trigger a read; other SMS events are ignored here.
        /// </summary>
        private void NewSmsArrivedOnSmsEvent(object sender, SmsEventEventArgs e)
        {
            if (e.Event != WanSmsEvent.kWanEvIncomingMesg)
                return;

            // Reading is queued so it runs on the synchronizer rather than in the device's event
            // callback.
            SY.RequestSync(this, new NewSmsArrivedSyncEventArgs());
        }



        /// <summary>
        /// SMS error events are only logged; no state is changed.
        /// </summary>
        private void OnSmsErrorEvent(object sender, SmsErrorEventEventArgs e)
        {
            WanResult err = e.Error;
            using (new LogEngine.Tracer(err))
            {
                String text = "SmsErrorEvent: " + err.ToString();
                LG.Log(TraceLevel.Error, text);
            }
        }

        /// <summary>
        /// Order of encodings tried by EvaluateSms: 7-bit first, then 16-bit, then binary. The
        /// first one the device does not reject as unsupported is used for sending.
        /// </summary>
        private static WanSmsCoding[] codings =
        {
            WanSmsCoding.kWanSMSCoding7bit,
            WanSmsCoding.kWanSMSCoding16bit,
            WanSmsCoding.kWanSMSCodingBinary
        };
    }
}
