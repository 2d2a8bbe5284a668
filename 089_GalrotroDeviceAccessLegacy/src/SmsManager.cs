/*
 * Configures SMS on a WAN device and carries out SMS operations through the MWan SMS interface. A
 * chain of event handlers waits for the card unlock, for device info and for the SDK's SMS
 * registration. Then SetupSmsParams builds AdditionalSmsSettings from the operator profile and the
 * stored SMS profile, and writes only changed parameters back to the device. Those settings are
 * the shared state that the info, evaluate, send, read and clear operations check first; while the
 * settings are null or mark SMS unsupported, these operations return early. New-message events are
 * queued on the synchronizer and handled by NewSmsArrived, which reads changed messages, filters
 * special ones, may forward them, hands them to the contact server and deletes them unless a copy
 * should stay stored. One instance is created lazily and shared.
 */
namespace Galrotro.DeviceAccess.Legacy
{
    using System;
    using System.Diagnostics;
    using System.Text;
    using Galrotro.Base.Contracts;
    using Galrotro.Common;
    using Galrotro.DataAccessor;
    using Galrotro.DataAccessor.Customization;
    using Galrotro.Data;
    using Galrotro.DeviceAccess.Contracts;
    using Galrotro.DeviceAccess.LegacyWrapper;
    using Galrotro.LogEngine;
    using Galrotro.SmsContactManager;
    using Galrotro.SmsProfileManager;

    /// <summary>
    /// Holds the per-device SMS state: the derived settings, the retry counter and the two
    /// readiness flags filled in by the event handlers below.
    /// </summary>
    internal class SmsManager : SmsPbHelper
    {
        #region constants

        /// <summary>
        /// Retry cap for SyncSetupSmsParams: the counter is incremented before the comparison, so
        /// 36 retries are queued and the 37th call ends retrying.
        /// </summary>
        private const int maxSmsPar = 36;

        /// <summary>
        /// Tested against MWanSmsParams.SupportedEncoding in SmsInfo to set SendSmsSupportsUnicode.
        /// </summary>
        private const uint UnicodeEncodingMask = 4u;

        #endregion

        #region private members

        /// <summary>
        /// Lazily created by GetSmsManager; the constructor is private, so that method is the only
        /// way to obtain an instance.
        /// </summary>
        private static SmsManager smsManager = null;
        /// <summary>
        /// The default instance has smsSupported false, so every operation that checks SmsSettings
        /// returns early until SetupSmsParams replaces it.
        /// </summary>
        private SmsManager.AdditionalSmsSettings smsSettings = new SmsManager.AdditionalSmsSettings();
        /// <summary>
        /// Number of queued setup retries since the last non-retrying call to SyncSetupSmsParams,
        /// which resets it to zero.
        /// </summary>
        private int retrySmsPar;
        /// <summary>
        /// Set when the SDK reports WAN_SMS_EVENT_REGISTERED; SetupSmsParamsOnSmsReady reads it to
        /// decide whether setup can run now or must wait for another SMS event.
        /// </summary>
        private bool sdkSmsReady;
        /// <summary>
        /// Remembers a new message that arrived before setup finished, so CheckSmsOnSmsReady can
        /// read it once the parameters are in place.
        /// </summary>
        private bool newSmsBeforeSdkReady;

        /// <summary>
        /// These shortcuts read ObraTo on every access, so they return whatever ObraTo holds at
        /// call time, not a value captured when the instance was created.
        /// </summary>
        private static ObraTo CS
        {
            get
            {
                return ObraTo.CS;
            }
        }

        private static Synchronizer SY
        {
            get
            {
                return ObraTo.SY;
            }
        }

        private static DeviceManager DM
        {
            get
            {
                return ObraTo.DM;
            }
        }

        private static Galrotro.DeviceAccess.LegacyWrapper.MWan MWan
        {
            get
            {
                return ObraTo.MWan;
            }
        }

        private static Galrotro.LogEngine.Logger LG
        {
            get
            {
                return ObraTo.logger;
            }
        }

        private SmsManager()
        {
        }

        internal static SmsManager GetSmsManager()
        {
            // Locking on the type object makes the null check and the creation one step, so
            // concurrent first calls still get the same instance.
            lock (typeof(SmsManager))
            {
                if (smsManager == null)
                {
                    smsManager = new SmsManager();
                }

                return smsManager;
            }
        }

        /// <summary>
        /// Pairs with DeregisterListeners. Removal with a new delegate works because delegates
        /// compare equal by target and method.
        /// </summary>
        internal void RegisterListeners()
        {
            MWan.SmsEvent += new EventHandler<SmsEventEventArgs>(this.NewSmsArrivedOnSmsEvent);
            MWan.SmsErrorEvent += new EventHandler<SmsErrorEventEventArgs>(this.OnSmsErrorEvent);
        }

        internal void DeregisterListeners()
        {
            // Unsubscribes the same two handlers that RegisterListeners added, so after this call
            // no new-message work is queued.
            MWan.SmsEvent -= new EventHandler<SmsEventEventArgs>(this.NewSmsArrivedOnSmsEvent);
            MWan.SmsErrorEvent -= new EventHandler<SmsErrorEventEventArgs>(this.OnSmsErrorEvent);
        }

        /// <summary>
        /// Derives AdditionalSmsSettings and may write SMSC and receive memory to the device. It
        /// returns true only when settings were stored in a usable state; callers then run
        /// CheckSmsOnSmsReady. It returns false when the tick is outdated, while a retry is still
        /// pending, when SMS ends up unsupported, or on any exception, in which case SmsSettings is
        /// left unchanged.
        /// </summary>
        private bool SetupSmsParams(long tickRegistered)
        {
            Tracer tracer = new Tracer();

            try
            {
                // The tick passed in is the time the request was made (for a queued retry, the
                // time it was queued), so DM.IsOutdated judges that time rather than the current
                // one.
                if (DM.IsOutdated(tickRegistered))
                {
                    return false;
                }

                // get values
                OPCO opco = OpcoSettings.Profile;
                // SMS counts as allowed only when an operator is selected and the stored SMS
                // setting also allows it; receive-memory selection and leaveCopy further down
                // depend on this value.
                bool opcoDetected = EnvironmentData.GetInstance().Opco.IsOpcoSelected();
                bool smsAllowed = opcoDetected && Galrotro.DataAccessor.SmsSettings.SmsAllowed;
                string smsc = opco.OpcoData.SmsC;
                int maxMsgVal = opco.SmsData.MaximumMessageValidity;
                LG.Log(TraceLevel.Verbose, "SetupSmsParams: SmsAllowed={0}, smscNum={1}, maxMsgVal={2}", smsAllowed.ToString(), smsc, maxMsgVal.ToString());

                // initialize and prepare (unsupported)
                AdditionalSmsSettings additionalSms = new AdditionalSmsSettings();
                // Without a detected operator the device parameters are not even read, which
                // forces the unsupported branch below.
                MWanSmsParams additionalSmsParams = (opcoDetected) ? SmsParams : null;
                // SMS is treated as unavailable when there are no device parameters, when the
                // device reports no receive memory, or when neither the operator profile nor the
                // device supplies an SMSC.
                if ((null == additionalSmsParams) || (0 == additionalSmsParams.SupportedReceiveMems)
                    || ((String.IsNullOrEmpty(smsc)) && (String.IsNullOrEmpty(additionalSmsParams.SmscAddress))))
                {
                    bool stillRetrying = true;
                    // Passing true makes this a retry: while the cap is not reached, a new setup
                    // is queued and this call gives up. Only when SyncSetupSmsParams clears the
                    // flag does the code fall through and store an unsupported state.
                    this.SyncSetupSmsParams(ref stillRetrying);
                    if (stillRetrying)
                    {
                        return false;
                    }

                    if (null == additionalSmsParams)
                    {
                        LG.Log(TraceLevel.Warning, "SetupSmsParams: SMS not supported");
                    }
                    else
                    {
                        LG.Log(TraceLevel.Warning, "SetupSmsParams: No SupportedReceiveMems");
                    }

                    // Storing settings with smsSupported false, rather than null, makes later
                    // operations return early while still keeping a settings object.
                    additionalSms.smsSupported = false;
                    SmsSettings = additionalSms;
                    return false;
                }
                else
                {
                    additionalSms.smsSupported = true;
                }

                // The device's current SMSC and receive memory are captured before any change, so
                // the write near the end can skip values that did not change.
                string oldSmsc = additionalSmsParams.SmscAddress;
                WanDevMem oldReceiveMem = additionalSmsParams.ReceiveMem;

                // this workaround is necessary to support partner specific OpCo files as smsc could already be set
                // - do not change the order, or you will break the logic - partner information is covered by the
                //      opco operator's code
                string partnerName = Galrotro.Data.Opcos.List.GetPartnerName(Convert.ToInt32(DM.CurSim.HomeOpId));
                if (!string.IsNullOrEmpty(smsc) && partnerName != string.Empty)
                {
                    // update SMSC only for OpCo with partner specific OpCo file 
                    LG.Log(TraceLevel.Info, "Set SMSC from current SIM's OpCo file.");
                    // This SMSC can still be replaced by SmsSettings.SMSC below when that value is
                    // non-empty, so the stored setting takes precedence over the operator's value.
                    additionalSmsParams.SmscAddress = smsc;
                }

                // prepare and set additional params for SMS functionality
                additionalSms.validitySpan = new TimeSpan(maxMsgVal, 0, 0);

                // get settings
                SmsProfile settings = Galrotro.DataAccessor.SmsSettings.Read();
                Inbox inbox = settings.SmsInbox;
                uint receiveMemFromSDK = additionalSmsParams.SupportedReceiveMems;
                // SupportedReceiveMems is a bit mask; each flag is tested separately because a
                // device can report several memories at once.
                bool supportedSimMemory = ((receiveMemFromSDK & (uint)WanDevMem.WAN_DEV_MEM_SIM) != 0);
                bool supportedDeviceMemory = ((receiveMemFromSDK & (uint)WanDevMem.WAN_DEV_MEM_DEVICE) != 0);
                bool supportedAnyMemory = ((receiveMemFromSDK & (uint)WanDevMem.WAN_DEV_MEM_ANY) != 0);

                // When SMS is not allowed or the inbox keeps copies on the SIM, the preference
                // order is SIM, DEVICE, ANY, NONE. Example: a mask with SIM and DEVICE, smsAllowed
                // true and LeaveCopyOnSIM true selects SIM with leaveCopy true; the same mask with
                // LeaveCopyOnSIM false takes the else branch and selects DEVICE.
                if ((!smsAllowed) || (inbox.LeaveCopyOnSIM))
                {
                    // prefer SIM, SMS access always from SIM
                    additionalSms.receiveMem = additionalSmsParams.ReceiveMem =
                        (supportedSimMemory) ? WanDevMem.WAN_DEV_MEM_SIM :
                        ((supportedDeviceMemory) ? WanDevMem.WAN_DEV_MEM_DEVICE :
                        ((supportedAnyMemory) ? WanDevMem.WAN_DEV_MEM_ANY :
                        WanDevMem.WAN_DEV_MEM_NONE));
                    // Copies are always kept when SMS is not allowed or the SIM is usable.
                    // Example: only DEVICE supported, SMS allowed, LeaveCopyOnSIM set gives
                    // receiveMem DEVICE and leaveCopy false, because ANY is not in the mask.
                    additionalSms.leaveCopy = (!smsAllowed || supportedSimMemory) ? true : supportedAnyMemory;
                }
                else
                {
                    // prefer DEVICE, SMS access always from preferred one, delete from this one only
                    additionalSms.receiveMem = additionalSmsParams.ReceiveMem =
                        (supportedDeviceMemory) ? WanDevMem.WAN_DEV_MEM_DEVICE :
                        ((supportedSimMemory) ? WanDevMem.WAN_DEV_MEM_SIM :
                        ((supportedAnyMemory) ? WanDevMem.WAN_DEV_MEM_ANY :
                        WanDevMem.WAN_DEV_MEM_NONE));
                    // In the device-first mode messages are always deleted after NewSmsArrived
                    // delivers them.
                    additionalSms.leaveCopy = false;
                }

                // Builds a log line such as "Supported receiveMem: SIM, DEVICE;". Each entry adds
                // ", ", so the last two characters are cut before ";" is appended.
                StringBuilder sbSupported = new StringBuilder();
                sbSupported.Append("Supported receiveMem: ");
                if (supportedSimMemory)
                {
                    sbSupported.Append("SIM, ");
                }

                if (supportedDeviceMemory)
                {
                    sbSupported.Append("DEVICE, ");
                }

                if (supportedAnyMemory)
                {
                    sbSupported.Append("ANY, ");
                }

                if (!supportedDeviceMemory && !supportedSimMemory && !supportedAnyMemory)
                {
                    sbSupported.Append("NONE;");
                }
                else
                {
                    // remove last two characters and add ';' to complete the message
                    sbSupported.Length -= 2;
                    sbSupported.Append(";");
                }

                LG.Log(TraceLevel.Verbose, "SetupSmsParams: {0} chosen receiveMem: {1}", sbSupported.ToString(), additionalSms.receiveMem);
                
                // always write autoforward settings - it is part of the eventing mechanism
                additionalSms.autoForward = inbox.AutoForward;
                // NewSmsArrived forwards only when autoForward is set and this number is
                // non-empty.
                additionalSms.autoForwardNum = inbox.AutoForwardPhone;

                Messages msgs = settings.SmsMessages;
                // set msgClass
                switch(msgs.MessageClass)
                {
                    // Maps the profile's message class to the SDK class used in every outgoing
                    // header: Immediate to class 0, Private to class 1, Flashing to ME. Normal and
                    // any unknown value map to UNKNOWN.
                    case MessageClass.Normal:
                        additionalSms.msgClass = WanSmsClass.WAN_SMS_CLASS_UNKNOWN;
                        break;
                    case MessageClass.Immediate:
                        additionalSms.msgClass = WanSmsClass.WAN_SMS_CLASS_0;
                        break;
                    case MessageClass.Private:
                        additionalSms.msgClass = WanSmsClass.WAN_SMS_CLASS_1;
                        break;
                    case MessageClass.Flashing:
                        additionalSms.msgClass = WanSmsClass.WAN_SMS_CLASS_ME;
                        break;
                    default:
                        additionalSms.msgClass = WanSmsClass.WAN_SMS_CLASS_UNKNOWN;
                        break;
                }

                // EvaluateSms and SendSms put replyToNum into the header only when replyTo is
                // true.
                additionalSms.replyTo = msgs.ReplyTo;
                additionalSms.replyToNum = msgs.ReplyToNumber;
                additionalSms.replyUsingSameSmsc = msgs.UseSameSMSC;

                // SmsC from the operator profile was already applied above; this second lookup
                // reads the stored SMS setting, and the value is logged even when it is not
                // applied.
                smsc = Galrotro.DataAccessor.SmsSettings.SMSC;

                // this workaround is necessary to support partner specific OpCo files as smsc could already be set
                // - do not change the order, or you will break the logic - partner information is covered by the
                //      opco operator's code
                if (!string.IsNullOrEmpty(smsc) && partnerName != string.Empty)
                {
                    // update SMSC only for OpCo with partner specific OpCo file 
                    additionalSmsParams.SmscAddress = smsc;
                }

                LG.Log(TraceLevel.Verbose, "SetupSmsParams: {0}; SMSC={1}", settings.SmsToString(), smsc);

                try
                {
                    // An SMSC equal to the device's current one is set to null so it is not
                    // written again; a non-null SMSC after this step means a real change.
                    if (additionalSmsParams.SmscAddress == oldSmsc)
                    {
                        // clear again - do not overwrite SMSC on device
                        additionalSmsParams.SmscAddress = null;
                    }

                    // Parameters are written only on a change. Example: SMSC unchanged (now null)
                    // and receive memory still SIM means no write; a switch from SIM to DEVICE
                    // triggers a write.
                    if ((additionalSmsParams.SmscAddress != null)
                        || (additionalSmsParams.ReceiveMem != oldReceiveMem))
                    {
                        SmsParams = additionalSmsParams;
                    }
                }
                catch (SmsParamsException ex)
                {
                    // A rejected write still counts as a completed setup: the settings are stored
                    // as unsupported and the method returns true.
                    LG.Log(TraceLevel.Warning, ex, "SetupSmsParams: Could not set SmsParams. Treat as SMS is not being supported.");
                    additionalSms.smsSupported = false;
                }

                // Replaces the shared settings in one assignment, so readers see either the old
                // object or the fully built new one.
                SmsSettings = additionalSms;
                return true;
            }
            catch (Exception ex)
            {
                // Any other failure returns false without touching SmsSettings, so earlier
                // settings remain in effect.
                LG.Log(TraceLevel.Error, ex, "SetupSmsParams");
                return false;
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// Setting SmsSettings to null makes all SMS operations return early until the next
        /// successful SetupSmsParams.
        /// </summary>
        private void UndoSmsSetup()
        {
            Tracer tracer = new Tracer("Caller=" + StackHandler.GetCaller());

            try
            {
                this.SmsSettings = null;
            }
            catch (Exception e)
            {
                LG.Log(TraceLevel.Error, e);
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// With retrying false it resets the counter, runs SetupSmsParams at once with the current
        /// tick and, on success, runs CheckSmsOnSmsReady. With retrying true it counts the retry
        /// and queues a SetupSmsParamsSyncEventArgs; once the count passes maxSmsPar it sets
        /// retrying to false and returns without queuing, which is how SetupSmsParams knows to
        /// store an unsupported state.
        /// </summary>
        private void SyncSetupSmsParams(ref bool retrying)
        {
            LG.Log(TraceLevel.Verbose, "SyncSetupSmsParams: {0}; retrying={1}; retrySmsPar={2}", StackHandler.GetCaller(), retrying.ToString(), this.retrySmsPar.ToString());
            if (!retrying)
            {
                this.retrySmsPar = 0;
            }
            else if (++this.retrySmsPar > maxSmsPar)
            {
                retrying = false;
                return;
            }

            if (!retrying)
            {
                bool success = this.SetupSmsParams(TickProvider.GetTickCount());
                if (success)
                {
                    this.CheckSmsOnSmsReady();
                }
            }
            else
            {
                // The queued args carry their own creation tick and call SetupSmsParams and
                // CheckSmsOnSmsReady from their Execute method.
                SY.RequestSync(this, new SetupSmsParamsSyncEventArgs(), 5000);
            }
        }

        /// <summary>
        /// Public entry point for a fresh setup: the false flag resets the retry counter before
        /// SetupSmsParams runs.
        /// </summary>
        internal void ResetSmsParams()
        {
            bool initialTry = false;
            this.SyncSetupSmsParams(ref initialTry);
        }

        /// <summary>
        /// Once setup has succeeded, SetupSmsParamsOnSmsEvent no longer needs to track events, and
        /// a message noted earlier is read now instead of being missed.
        /// </summary>
        private void CheckSmsOnSmsReady()
        {
            MWan.SmsEvent -= new EventHandler<SmsEventEventArgs>(this.SetupSmsParamsOnSmsEvent);
            if (this.newSmsBeforeSdkReady)
            {
                this.newSmsBeforeSdkReady = false;
                this.NewSmsArrived();
            }
        }

        /// <summary>
        /// Runs after both CardUnlocked and DeviceInfoReady have fired, in either order, or again
        /// on a later SMS event. It unhooks itself from all three events first, because it may be
        /// subscribed to any of them, and then either starts setup or waits.
        /// </summary>
        private void SetupSmsParamsOnSmsReady(object sender, WanEventArgs e)
        {
            if (DM.IsOutdated(e.TickCount))
            {
                return;
            }

            MWan.CardUnlocked -= new EventHandler<FakeableWanEventArgs>(this.SetupSmsParamsOnSmsReady);
            MWan.DeviceInfoReady -= new EventHandler<DeviceInfoReadyEventArgs>(this.SetupSmsParamsOnSmsReady);
            MWan.SmsEvent -= new EventHandler<SmsEventEventArgs>(this.SetupSmsParamsOnSmsReady);

            // SDK could have been already ready for SMS before the request for registration
            if (sdkSmsReady)
            {
                // False makes this an initial attempt: the retry counter is reset and setup runs
                // at once.
                bool stillRetrying = false;
                this.SyncSetupSmsParams(ref stillRetrying);
            }
            else
            {
                // The SDK has not registered for SMS yet, so the next SMS event calls this handler
                // again to re-check sdkSmsReady.
                MWan.SmsEvent += new EventHandler<SmsEventEventArgs>(this.SetupSmsParamsOnSmsReady);
            }
        }

        /// <summary>
        /// Only records state: it notes a new message that arrived before setup, and the SDK's SMS
        /// registration. The actual work is done by SetupSmsParamsOnSmsReady and
        /// CheckSmsOnSmsReady.
        /// </summary>
        private void SetupSmsParamsOnSmsEvent(object sender, SmsEventEventArgs e)
        {
            if (DM.IsOutdated(e.TickCount))
            {
                return;
            }

            switch (e.Event)
            {
                case WanSmsEvent.WAN_SMS_EVENT_NEW_MESSAGE:
                    LG.Log(TraceLevel.Info, "SetupSmsParamsOnSmsEvent: New SMS before SDK or device ready for SMS!");
                    newSmsBeforeSdkReady = true;
                    break;
                case WanSmsEvent.WAN_SMS_EVENT_REGISTERED:
                    LG.Log(TraceLevel.Info, "SetupSmsParamsOnSmsEvent: SDK ready for SMS!");
                    sdkSmsReady = true;
                    break;
            }
        }

        /// <summary>
        /// First of the two readiness steps: after the unlock, both first-stage handlers are
        /// removed and DeviceInfoReady is pointed at SetupSmsParamsOnSmsReady, so setup waits for
        /// the remaining event.
        /// </summary>
        private void SetupSmsParamsOnCardUnlocked(object sender, WanEventArgs e)
        {
            if (DM.IsOutdated(e.TickCount))
            {
                return;
            }

            MWan.CardUnlocked -= new EventHandler<FakeableWanEventArgs>(this.SetupSmsParamsOnCardUnlocked);
            MWan.DeviceInfoReady -= new EventHandler<DeviceInfoReadyEventArgs>(this.SetupSmsParamsOnDeviceInfoReady);
            MWan.DeviceInfoReady += new EventHandler<DeviceInfoReadyEventArgs>(this.SetupSmsParamsOnSmsReady);
        }


        /// <summary>
        /// Mirror of SetupSmsParamsOnCardUnlocked for when device info arrives first: the unlock
        /// then becomes the last step that leads to SetupSmsParamsOnSmsReady.
        /// </summary>
        private void SetupSmsParamsOnDeviceInfoReady(object sender, DeviceInfoReadyEventArgs e)
        {
            if (DM.IsOutdated(e.TickCount))
            {
                return;
            }

            MWan.DeviceInfoReady -= new EventHandler<DeviceInfoReadyEventArgs>(this.SetupSmsParamsOnDeviceInfoReady);
            MWan.CardUnlocked -= new EventHandler<FakeableWanEventArgs>(this.SetupSmsParamsOnCardUnlocked);
            MWan.CardUnlocked += new EventHandler<FakeableWanEventArgs>(this.SetupSmsParamsOnSmsReady);
        }


        /// <summary>
        /// These overloads let the same reset run from MWan events and from DeviceDeselected, whose
        /// argument types differ.
        /// </summary>
        internal void ResetSmsReadyListeners(object sender, WanEventArgs e)
        {
            ResetSmsReadyListeners();
        }

        internal void ResetSmsReadyListeners(object sender, TickCountEventArgs e)
        {
            ResetSmsReadyListeners();
        }

        /// <summary>
        /// Clearing first keeps handlers from being added twice when a reset happens while a chain
        /// is already in progress. The three device-gone events are wired back to this method, so
        /// removal or closing restarts the whole readiness chain.
        /// </summary>
        internal void ResetSmsReadyListeners()
        {
            ClearSmsReadyListeners();
            MWan.CardUnlocked += new EventHandler<FakeableWanEventArgs>(this.SetupSmsParamsOnCardUnlocked);
            MWan.DeviceInfoReady += new EventHandler<DeviceInfoReadyEventArgs>(this.SetupSmsParamsOnDeviceInfoReady);
            MWan.SmsEvent += new EventHandler<SmsEventEventArgs>(this.SetupSmsParamsOnSmsEvent);
            // these events need to be cleared in case of device removal
            MWan.CardNotDetected += new EventHandler<WanEventArgs>(this.ResetSmsReadyListeners);
            MWan.Closed += new EventHandler<WanEventArgs>(this.ResetSmsReadyListeners);
            DM.DeviceDeselected += new EventHandler<TickCountEventArgs>(this.ResetSmsReadyListeners);
        }

        /// <summary>
        /// Drops the settings and both flags, then unhooks every handler this class may have added
        /// for the readiness chain. Removing a handler that is not subscribed has no effect, so
        /// this can run at any stage of the chain.
        /// </summary>
        internal void ClearSmsReadyListeners()
        {
            UndoSmsSetup();
            sdkSmsReady = false;
            newSmsBeforeSdkReady = false;

            MWan.CardUnlocked -= new EventHandler<FakeableWanEventArgs>(this.SetupSmsParamsOnSmsReady);
            MWan.DeviceInfoReady -= new EventHandler<DeviceInfoReadyEventArgs>(this.SetupSmsParamsOnSmsReady);
            MWan.SmsEvent -= new EventHandler<SmsEventEventArgs>(this.SetupSmsParamsOnSmsEvent);
            MWan.SmsEvent -= new EventHandler<SmsEventEventArgs>(this.SetupSmsParamsOnSmsReady);
            MWan.CardUnlocked -= new EventHandler<FakeableWanEventArgs>(this.SetupSmsParamsOnCardUnlocked);
            MWan.DeviceInfoReady -= new EventHandler<DeviceInfoReadyEventArgs>(this.SetupSmsParamsOnDeviceInfoReady);
            MWan.CardNotDetected -= new EventHandler<WanEventArgs>(this.ResetSmsReadyListeners);
            MWan.Closed -= new EventHandler<WanEventArgs>(this.ResetSmsReadyListeners);
            DM.DeviceDeselected -= new EventHandler<TickCountEventArgs>(this.ResetSmsReadyListeners);
        }

        #endregion

        #region private static members

        /// <summary>
        /// EvaluateSms tries the encodings in this order: Unicode first, then 8-bit, then normal.
        /// </summary>
        private static WanSmsCoding[] codings = new WanSmsCoding[] { WanSmsCoding.WAN_SMS_CODING_UNICODE, WanSmsCoding.WAN_SMS_CODING_8, WanSmsCoding.WAN_SMS_CODING_NORMAL };

        //
        // convenience methods
        //
        private static MWanSmsInterface SmsIntfc
        {
            get
            {
                // The cast requires MWan to be an MWanImplementation; any other implementation
                // throws InvalidCastException on every use of SmsIntfc.
                return ((MWanImplementation)MWan).SmsInterface;
            }
        }

        /// <summary>
        /// Each get and set goes to the SMS interface, so SetupSmsParams reads the device's
        /// parameters once, changes that object and assigns it back only when something changed.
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

        internal SmsManager.AdditionalSmsSettings SmsSettings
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

        #endregion

        #region SMS operation: Info

        /// <summary>
        /// Builds a fresh SmsData on each read. When SMS is unsupported or not set up, the default
        /// SmsData is returned; Status is set to READY only when device parameters exist.
        /// </summary>
        internal SmsData SmsInfo
        {
            get
            {
                // SMS data
                SmsData l1SmsInfo = new SmsData();

                MWanSmsInterface intfc = SmsIntfc;
                if ((null == SmsSettings) || (!SmsSettings.smsSupported))
                {
                    LG.Log(TraceLevel.Warning, "SMSInfo: Not supported!");
                    return l1SmsInfo;
                }

                MWanSmsParams ptrParams = SmsParams;

                // find out interface type to get number of syndiant messages
                DeviceInfoCache devInfoCache = DeviceInfoCache.GetDeviceInfoCache();
                MWanSmsStatus simStatus = null;
                MWanSmsStatus deviceStatus = null;

                // For this interface type the status of memory ANY stands in for the SIM status,
                // no device status is queried, and the free-slot count is flagged invalid.
                if (devInfoCache.WWanInterfaceType == WWanInterface.WAN_INTERFACE_KYNDI)
                {
                    // Kyndi devices always use the device memory
                    simStatus = intfc.GetSmsStatus(WanDevMem.WAN_DEV_MEM_ANY);
                    deviceStatus = null;
                    l1SmsInfo.FreeSlotsInvalid = true;
                }
                else
                {
                    simStatus = intfc.GetSmsStatus(WanDevMem.WAN_DEV_MEM_SIM);
                    deviceStatus = intfc.GetSmsStatus(WanDevMem.WAN_DEV_MEM_DEVICE);
                }

                if (null != ptrParams)
                {
                    l1SmsInfo.SendSmsSupportsUnicode = ((ptrParams.SupportedEncoding & UnicodeEncodingMask) != 0);

                    // SIM and ANY are tested in one mask; SupportsSms is true if either of them or
                    // DEVICE is reported.
                    bool supportAny = ((ptrParams.SupportedReceiveMems & (uint)(WanDevMem.WAN_DEV_MEM_ANY | WanDevMem.WAN_DEV_MEM_SIM)) != 0);
                    bool supportDevice = ((ptrParams.SupportedReceiveMems & (uint)WanDevMem.WAN_DEV_MEM_DEVICE) != 0);
                    l1SmsInfo.SupportsSms = supportAny || supportDevice;

                    l1SmsInfo.SendSmsAllowed = true;

                    bool receiveFromSim = ((ptrParams.ReceiveMem & WanDevMem.WAN_DEV_MEM_SIM) != 0);
                    bool receiveFromDevice = ((ptrParams.ReceiveMem & WanDevMem.WAN_DEV_MEM_DEVICE) != 0);

                    // Free capacity follows the receive memory actually in use: SIM is checked
                    // before DEVICE. A missing status gives 0, so with the interface type above
                    // and DEVICE memory the capacity is 0.
                    if (receiveFromSim)
                    {
                        l1SmsInfo.FreeSmsCapacity = (null != simStatus) ? (int)simStatus.FreeSlots : 0;
                    }
                    else if (receiveFromDevice)
                    {
                        l1SmsInfo.FreeSmsCapacity = (null != deviceStatus) ? (int)deviceStatus.FreeSlots : 0;
                    }

                    l1SmsInfo.Status = L1SmsStatus.READY;
                }

                return l1SmsInfo;
            }
        }

        /// <summary>
        /// Asks the device how the text would be sent and reports size and segments in smsInfo,
        /// along with the encoding that SendSms must reuse. It returns true only on
        /// WAN_RESULT_SUCCESS; errmsg is set only when a call fails with some other result or an
        /// exception occurs.
        /// </summary>
        internal bool EvaluateSms(string address, string text, out Galrotro.Data.SmsInfo smsInfo, out string errmsg)
        {
            smsInfo = new Galrotro.Data.SmsInfo();
            errmsg = null;
            // text.Length is read before the try block, so a null text throws to the caller
            // instead of returning false.
            Tracer tracer = new Tracer(text.Length);
            try
            {
                if ((null == this.SmsSettings) || (false == this.SmsSettings.smsSupported))
                {
                    tracer.WriteErrorLine("smsSupported=false");
                    return false;
                }

                WanResult wanResult = WanResult.WAN_RESULT_SUCCESS;
                MWanSmsHeader header = new MWanSmsHeader();
                header.Type = WanMesgType.WAN_MESG_TYPE_SMS;
                header.ToAddress = address;
                header.Mesg = text;
                header.Class = this.SmsSettings.msgClass;
                header.ValiditySpan = this.SmsSettings.validitySpan;

                if (this.SmsSettings.replyTo)
                {
                    header.ReplyToAddress = this.SmsSettings.replyToNum;
                }

                uint i;
                // Example: Unicode returns WAN_RESULT_ERROR_PCT_PARAM_RANGE, so the loop
                // continues; 8-bit succeeds and smsInfo.Encoding becomes the 8-bit value. If all
                // three return the range error, the method returns false with errmsg still null.
                foreach (WanSmsCoding encoding in codings)
                {
                    // find a supported encoding
                    i = (uint)encoding;
                    header.Encoding = i;

                    MWanSmsMesgInfo info;
                    wanResult = SmsIntfc.EvaluateSms(header, out info);

                    if (WanResult.WAN_RESULT_ERROR_PCT_PARAM_RANGE == wanResult)
                    {
                        continue;
                    }

                    if (WanResult.WAN_RESULT_SUCCESS == wanResult)
                    {
                        smsInfo.ActualSize = info.ActualSize;
                        smsInfo.Encoding = (int)header.Encoding;
                        smsInfo.Estimated = info.Estimated;
                        smsInfo.NumSegments = info.NumSegments;
                        smsInfo.RemainSegment = info.RemainSegment;

                        LG.Log(TraceLevel.Info, "EvaluateSms: " + smsInfo);
                    }
                    else
                    {
                        errmsg = "EvaluateSms: " + wanResult + ", encoding=" + header.Encoding;
                        LG.Log(TraceLevel.Error, errmsg);
                    }

                    // Any result other than the range error ends the search, so a different
                    // failure is never retried with another encoding.
                    break;
                }

                return (wanResult == WanResult.WAN_RESULT_SUCCESS);
            }
            catch (Exception e)
            {
                LG.Log(TraceLevel.Error, e);
                errmsg = e.Message;
                return false;
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// Sends with the encoding chosen by EvaluateSms and the class, validity and reply-to
        /// values from the current settings. The caller must pass the smsInfo filled by a
        /// successful EvaluateSms.
        /// </summary>
        private bool SendSms(string address, string text, Galrotro.Data.SmsInfo smsInfo, out string errmsg)
        {
            errmsg = null;
            Tracer tracer = new Tracer(address);
            try
            {
                if ((null == this.SmsSettings) || (this.SmsSettings.smsSupported == false))
                {
                    tracer.WriteErrorLine("smsSupported=false");
                    return false;
                }

                WanResult wanResult = WanResult.WAN_RESULT_SUCCESS;
                MWanSmsHeader header = new MWanSmsHeader();
                header.Type = WanMesgType.WAN_MESG_TYPE_SMS;
                header.ToAddress = address;
                header.Mesg = text;
                header.Class = this.SmsSettings.msgClass;
                header.ValiditySpan = this.SmsSettings.validitySpan;
                header.Encoding = (uint)smsInfo.Encoding;

                if (this.SmsSettings.replyTo)
                {
                    tracer.WriteTraceLine("ReplyTo=" + this.SmsSettings.replyTo);
                    header.ReplyToAddress = this.SmsSettings.replyToNum;
                }

                MWanSmsMesgInfo info;
                wanResult = SmsIntfc.SendSms(header, out info);

                // A DEVCOM failure with a non-zero validity leads to exactly one more attempt with
                // zero validity; the result of that second attempt decides success.
                if (WanResult.WAN_RESULT_ERROR_DEVCOM_FAILED == wanResult && this.SmsSettings.validitySpan != TimeSpan.Zero)
                {
                    LG.Log(TraceLevel.Error, "SendSms error: DevcomFailed; ignored to work around validity problem.");

                    header.ValiditySpan = TimeSpan.Zero;
                    wanResult = SmsIntfc.SendSms(header, out info);
                }

                if (WanResult.WAN_RESULT_SUCCESS != wanResult)
                {
                    // The error text includes the address and the full message text.
                    errmsg = "SendSms error: " + wanResult + " (address: " + address + ", text: " + text + ")";
                    LG.Log(TraceLevel.Error, errmsg);
                }
                else
                {
                    LG.Log(TraceLevel.Info, "SendSms {0}: {1}", wanResult, info);
                }

                return wanResult == WanResult.WAN_RESULT_SUCCESS;
            }
            catch (Exception e)
            {
                LG.Log(TraceLevel.Error, e);
                errmsg = e.Message;
                return false;
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// Evaluates, then sends. Both steps write errmsg, so after a failed send it holds the send
        /// error rather than anything from the evaluation.
        /// </summary>
        internal bool SendSms(string address, string text, out string errmsg)
        {
            errmsg = null;
            Tracer tracer = new Tracer(address);
            try
            {
                Galrotro.Data.SmsInfo smsInfo;
                if (EvaluateSms(address, text, out smsInfo, out errmsg))
                {
                    if (SendSms(address, text, smsInfo, out errmsg))
                    {
                        return true;
                    }
                }

                return false;
            }
            catch (Exception e)
            {
                LG.Log(TraceLevel.Error, e);
                errmsg = e.Message;
                return false;
            }
            finally
            {
                tracer.Dispose();
            }
        }

        #endregion

        #region SMS read section

        /// <summary>
        /// Settings derived by SetupSmsParams. The field defaults describe SMS as unsupported, with
        /// no forwarding, no reply-to, memory NONE and zero validity.
        /// </summary>
        internal class AdditionalSmsSettings
        {
            internal bool smsSupported = false;
            internal bool autoForward = false;
            internal string autoForwardNum = null;
            internal WanDevMem receiveMem = WanDevMem.WAN_DEV_MEM_NONE;
            internal bool leaveCopy = false;
            internal bool replyTo = false;
            internal string replyToNum = null;
            internal bool replyUsingSameSmsc = false;
            internal TimeSpan validitySpan = TimeSpan.Zero;
            internal WanSmsClass msgClass = WanSmsClass.WAN_SMS_CLASS_UNKNOWN;
            /// <summary>
            /// False until the first ReadSms in NewSmsArrived. That first read uses no memory
            /// filter, and later reads are limited to receiveMem.
            /// </summary>
            internal bool HasRead { get; set; }
        }

        /// <summary>
        /// Reads messages flagged as changed and, for each incoming one, publishes it, applies the
        /// operator's special-message filter, may forward it, hands it to SmsContactServer and then
        /// deletes it when it should not stay stored. It returns early before setup and logs any
        /// exception instead of throwing.
        /// </summary>
        internal void NewSmsArrived()
        {
            Tracer tracer = new Tracer();

            try
            {
                if ((null == this.SmsSettings) || (false == this.SmsSettings.smsSupported))
                {
                    LG.Log(TraceLevel.Verbose, "NewSmsArrived: called before SetupSmsParams()");
                    return;
                }

                MWanSmsInterface intfc = SmsIntfc;
                MWanSmsHeader filter = new MWanSmsHeader();
                filter.Type = WanMesgType.WAN_MESG_TYPE_SMS;
                // The memory filter is set only after a first read and only when receiveMem is not
                // ANY, so the first pass also reaches messages kept in other memories.
                if (this.SmsSettings.HasRead)
                {
                    LG.Log(TraceLevel.Verbose, "NewSmsArrived: Memory={0}", filter.Memory.ToString());
                    if (this.SmsSettings.receiveMem != WanDevMem.WAN_DEV_MEM_ANY)
                    {
                        filter.Memory = (uint)this.SmsSettings.receiveMem;
                    }
                }

                // Only messages the SDK flags as changed are returned, so messages already handled
                // are not delivered again.
                filter.MesgChanged = true;

                LG.Log(TraceLevel.Verbose, "NewSmsArrived: calling PCTEL ReadSms");
                MWanSmsHeaderList list = intfc.ReadSms(filter);
                this.SmsSettings.HasRead = true;

                // Computed once per pass: forwarding needs both the flag and a non-empty number.
                string forwardNum = (this.SmsSettings.autoForward && !string.IsNullOrEmpty(this.SmsSettings.autoForwardNum)) ?
                    this.SmsSettings.autoForwardNum : null;

                for (uint i = 0; i < list.NumHeaders; i++)
                {
                    bool leaveStored = this.SmsSettings.leaveCopy;
                    MWanSmsHeader header = list[i];
                    LG.Log(TraceLevel.Verbose, "NewSmsArrived: Type={0}; Status={1}; Memory={2}", header.Type, header.Status, header.Memory.ToString());

                    // Entries with the SENT or UNSENT status bit are outgoing messages and are
                    // skipped.
                    if ((header.Type == WanMesgType.WAN_MESG_TYPE_SMS) 
                        && (((int)header.Status & (int)(WanSmsStatus.WAN_SMS_STATUS_SENT | WanSmsStatus.WAN_SMS_STATUS_UNSENT)) == 0))
                    {
                        // A message found outside the chosen receive memory (possible on the
                        // unfiltered first pass) is always deleted after delivery, even when
                        // leaveCopy is set.
                        if (header.Memory != (uint)this.SmsSettings.receiveMem)
                        {
                            leaveStored = false;
                        }

                        string from = header.FromAddress;
                        string msg = header.Mesg;
                        string replyToAddr = header.ReplyToAddress;
                        uint refer = header.Reference;
                        WanSmsStatus status = header.Status;
                        WanSmsClass smsClass = header.Class;
                        Guid messageID = Guid.NewGuid();
                        DateTime currTime;
                        // The header's timestamp can throw ArgumentOutOfRangeException; the local
                        // time is used instead so the message is still delivered.
                        try
                        {
                            currTime = header.Timestamp;
                        }
                        catch (ArgumentOutOfRangeException argex)
                        {
                            LG.Log(TraceLevel.Warning, "NewSmsArrived: {0}", argex.Message);
                            currTime = DateTime.Now;
                        }

                        // Incomplete or erroneous messages are only logged; they are neither
                        // delivered nor deleted.
                        if (((int)status & (int)WanSmsStatus.WAN_SMS_STATUS_INCOMPLETE) != 0)
                        {
                            LG.Log(TraceLevel.Verbose, "NewSmsArrived: Incomplete SMS: from={0}, time={1}, msg={2}", from, currTime, msg);
                        }
                        else if (((int)status & (int)WanSmsStatus.WAN_SMS_STATUS_ERROR) != 0)
                        {
                             LG.Log(TraceLevel.Verbose, "NewSmsArrived: Error detected in message; skipped: from={0}, time={1}, msg={2}", from, currTime, msg);
                        }
                        else
                        {
                            string smsType = string.Empty;
                            bool hidden = false;
                            MessageClass mclass = MessageClass.Normal;
                            // Only class 0 maps to Immediate for the filter below; every other
                            // class is passed as Normal.
                            if (smsClass == WanSmsClass.WAN_SMS_CLASS_0)
                            {
                                mclass = MessageClass.Immediate;
                            }

                            try
                            {
                                // The message is published before the special-message check, so
                                // subscribers see it even when it is then hidden and deleted.
                                Publisher.Publish(Hotspot.ON_RECEIVE_SMS, from, msg);
                                tracer.WriteTraceLine("WanSmsClass=" + smsClass);
                                // A message flagged hidden by the operator profile is deleted and
                                // never delivered. If a QualaliaException occurs here, hidden stays
                                // false and the message is treated as normal.
                                hidden = OpcoSettings.Profile.RemoveSpecialIncomingSMS(from, msg, currTime, MisaliaSettings.Profile, mclass, out smsType);
                            }
                            catch (QualaliaException qualaliaExcept)
                            {
                                ObraTo.RM.AddException(qualaliaExcept);
                            }

                            // A hidden message is deleted from the device and never delivered,
                            // whatever leaveCopy says.
                            if (hidden)
                            {
                                LG.Log(TraceLevel.Verbose, "NewSmsArrived: Delete special or class 0 SMS");
                                intfc.DeleteSms(refer);
                            }
                            else
                            {
                                if (null != forwardNum)
                                {
                                    LG.Log(TraceLevel.Verbose, "NewSmsArrived: forwardNum={0}", forwardNum);
                                    // With forwarding on, a message already flagged READ is
                                    // skipped completely: it is not forwarded, not delivered and
                                    // not deleted.
                                    if (((int)status & (int)WanSmsStatus.WAN_SMS_STATUS_READ) != 0)
                                    {
                                        continue;
                                    }
                                    string err;
                                    SendSms(forwardNum, header.Mesg, out err);
                                }

                                // Each delivery gets a new Guid, so the contact server sees a
                                // distinct id even if the same message is read again.
                                SmsContactServer.NewSms(messageID, from, msg, currTime, replyToAddr, smsType);
                                
                                // Deletion happens only after delivery, so a message is never
                                // removed before the contact server has received it.
                                if (!leaveStored)
                                {
                                    LG.Log(TraceLevel.Verbose, "NewSmsArrived: DeleteSms; leaveStored={0}", leaveStored.ToString());
                                    intfc.DeleteSms(refer);
                                }
                            }
                        }
                    }
                }

                list.Dispose();
            }
            catch (Exception e)
            {
                LG.Log(TraceLevel.Error, e);
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// Deletes SMS from the receive memory, or from every memory when receiveMem is ANY. With
        /// both flags false every message found is deleted; onlyRead limits the read to READ
        /// messages; onlyUnchanged also limits it to READ messages and in addition skips messages
        /// whose MesgChanged flag is set.
        /// </summary>
        internal void ClearSmsMemory(bool onlyRead, bool onlyUnchanged)
        {
            if ((null == this.SmsSettings) || (false == this.SmsSettings.smsSupported))
            {
                LG.Log(TraceLevel.Verbose, "ClearSmsMemory: called before SetupSmsParams()");
                return;
            }

            MWanSmsInterface intfc = SmsIntfc;
            MWanSmsHeader filter = new MWanSmsHeader();
            filter.Type = WanMesgType.WAN_MESG_TYPE_SMS;

            if (this.SmsSettings.receiveMem != WanDevMem.WAN_DEV_MEM_ANY)
            {
                filter.Memory = (uint)this.SmsSettings.receiveMem;
            }

            // Setting either flag restricts the read to READ status, so onlyUnchanged alone never
            // deletes unread messages.
            if (onlyRead || onlyUnchanged)
            {
                // Note: requirement is not to delete unread messages, even if caller says "only read" - PCTEL
                // defines READ less strict than this - read flag could be read= set or delivery acknowledged (!)
                filter.Status = (WanSmsStatus.WAN_SMS_STATUS_READ);
            }

            MWanSmsHeaderList list = intfc.ReadSms(filter);
            for (uint i = 0; i < list.NumHeaders; i++)
            {
                MWanSmsHeader header = list[i];
                if (header.Type == WanMesgType.WAN_MESG_TYPE_SMS)
                {
                    // Example: onlyUnchanged true and MesgChanged true keeps the message; with
                    // onlyUnchanged false the change flag is ignored.
                    if (onlyUnchanged == false || header.MesgChanged == false)
                    {
                        intfc.DeleteSms(header.Reference);
                    }
                }
            }

            list.Dispose();
        }

        #endregion

        #region private static event handler

        /// <summary>
        /// Only WAN_SMS_EVENT_NEW_MESSAGE is handled; the reading itself is queued instead of
        /// running inside the event.
        /// </summary>
        private void NewSmsArrivedOnSmsEvent(object sender, SmsEventEventArgs e)
        {
            if (WanSmsEvent.WAN_SMS_EVENT_NEW_MESSAGE != e.Event)
            {
                return;
            }

            // NewSmsArrivedSyncEventArgs casts its sender back to SmsManager, so this instance
            // must be passed as the first argument.
            SY.RequestSync(this, new NewSmsArrivedSyncEventArgs());
        }

        /// <summary>
        /// Only logs the error result; settings and listeners stay as they are.
        /// </summary>
        private void OnSmsErrorEvent(object sender, SmsErrorEventEventArgs e)
        {
            WanResult error = e.Error;

            using (new Tracer(error))
            {
                string msg = "SmsErrorEvent: " + error;
                LG.Log(TraceLevel.Error, msg);
            }
        }

        /// <summary>
        /// A queued setup retry that carries the tick of its creation into SetupSmsParams.
        /// </summary>
        private class SetupSmsParamsSyncEventArgs : SyncEventArgs
        {
            private long tickRegistered;

            internal SetupSmsParamsSyncEventArgs()
            {
                // The tick is taken when the retry is queued, not when it runs, so DM.IsOutdated
                // judges the moment of the request.
                this.tickRegistered = TickProvider.GetTickCount();
            }

            /// <summary>
            /// Repeats the success path of SyncSetupSmsParams: a stored setup is followed by
            /// CheckSmsOnSmsReady. A failed attempt may already have queued the next retry from
            /// inside SetupSmsParams.
            /// </summary>
            public override void Execute(object sender)
            {
                SmsManager smsmanager = (SmsManager)sender;
                bool success = smsmanager.SetupSmsParams(this.tickRegistered);
                if (success)
                {
                    smsmanager.CheckSmsOnSmsReady();
                }
            }
        }

        /// <summary>
        /// Queued by NewSmsArrivedOnSmsEvent; its Execute method runs NewSmsArrived on the manager
        /// passed as sender.
        /// </summary>
        private class NewSmsArrivedSyncEventArgs : SyncEventArgs
        {
            public override void Execute(object sender)
            {
                SmsManager smsmanager = (SmsManager)sender;
                smsmanager.NewSmsArrived();
            }
        }

        #endregion
    }
}
