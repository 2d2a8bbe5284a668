/*
 * Wraps one MbbDevice and exposes its SIM identity (home provider, ICCID, IMSI, MSISDN) together
 * with PIN/PUK state through IJalnetiaSim. Client requests such as entering a PIN or PUK, changing
 * the PIN or toggling the PIN request are checked and passed to the MbnWrapper along with the
 * device and the caller's state. The wrapper reports results back through the internal FireOn
 * methods, which log them, recompute the attempt counters and raise the public events through
 * DelegateHandler.AsyncInvoke. Status comes from the device ready state or its pin info, and
 * neither path moves it back from PukRequired to PinRequired. The attempt counters are derived
 * from the current Status, so Status has to be refreshed before them, as InitAttempts does.
 */
using System;
using System.Diagnostics;
using System.Text;
using Galrotro.Jalnetia.Contracts;
using MbbDevice = MbnHelper.MbbDevice;
using MbbPinInfo = MbnHelper.MbbPinInfo;
using MbbPinType = MbnHelper.MbbPinType;
using MbnApiPinMode = MbnHelper.MbnApiPinMode;
using MbnApiPinState = MbnHelper.MbnApiPinState;
using MbnApiReadyState = MbnHelper.MbnApiReadyState;

namespace Galrotro.Jalnetia.Mbnsdk
{
    /// <summary>
    /// Status and the two attempt counters are the mutable state shared by the request callbacks
    /// and the refresh methods. Disposal only sets m_disposed, and the internal FireOn methods
    /// check that flag before raising anything.
    /// </summary>
    internal class JalnetiaSim : IJalnetiaSim, IDisposable
    {
        /// <summary>
        /// PIN counter value used when the SIM is accessible, when a request succeeds or when no
        /// device count applies.
        /// </summary>
        private const int MaxPinAttemptsRemaining = 3;
        /// <summary>
        /// PUK counter value used in the same cases. GenerateStateAndAttemptsFromPininfo also uses
        /// it as a marker: a failed PIN operation whose reported remaining count equals exactly
        /// this value switches Status to PukRequired.
        /// </summary>
        private const int MaxPukAttemptsRemaining = 10;

        private readonly MbbDevice m_mbbDevice;
        /// <summary>
        /// Not readonly because AttachMbnWrapper and DetachMbnWrapper replace it. While it is null,
        /// every client request is dropped without an error or a callback.
        /// </summary>
        private MbnWrapper m_mbnWrapper;
        /// <summary>
        /// Set once by Dispose and never cleared.
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// Both counters start at their maxima and are then corrected from the device by
        /// InitAttempts.
        /// </summary>
        internal JalnetiaSim(
                        MbbDevice mbbDevice,
                        MbnWrapper mbnWrapper,
                        SimAccessibleHandler simAccessibleHandler)
        {
            // Unknown is the starting value that the first status refresh compares against, so any
            // known device state counts as a change and raises OnStatus.
            Status = JalnetiaSimStatus.Unknown;
            m_mbbDevice = mbbDevice;
            m_mbnWrapper = mbnWrapper;

            m_disposed = false;
            PinAttemptsRemaining = MaxPinAttemptsRemaining;
            PukAttemptsRemaining = MaxPukAttemptsRemaining;

            // The handler is subscribed before InitAttempts. If the device is already Initialized,
            // SetSimAccessible runs during construction and this handler receives SimAccessible
            // straight away.
            SimAccessible += simAccessibleHandler;

            // Reads the device status first and then the attempt counts, because the counts depend
            // on the Status just set.
            InitAttempts();
        }

        #region IJalnetiaSim Members

        /// <summary>
        /// Returns the SIM status. A JalneTia-client should register
        /// for an OnStatus callback to be notified of device status changes.
        /// </summary>
        public JalnetiaSimStatus Status { get; private set; }

        /// <summary>
        /// Returns the home network for the SIM.
        /// </summary>
        public string HomeOpId
        {
            get
            {
                // Gives the provider id only when the provider exists, the id is non-empty and the
                // provider reports IsValid; otherwise it gives an empty string, never null.
                return ((m_mbbDevice != null)
                            && (m_mbbDevice.HomeProvider != null)
                            && (!string.IsNullOrEmpty(m_mbbDevice.HomeProvider.ProviderId))
                            && (m_mbbDevice.HomeProvider.IsValid))
                        ? m_mbbDevice.HomeProvider.ProviderId
                        : string.Empty;
            }
        }

        /// <summary>
        /// Returns the IccId for the SIM.
        /// </summary>
        public string IccId
        {
            get
            {
                // Strips every trailing 'F' or 'f' from the stored ICCID. For example "1234FF"
                // becomes "1234"; an 'F' in the middle is kept.
                return ((m_mbbDevice != null)
                        && (m_mbbDevice.SubscriberInformation != null)
                        && (!string.IsNullOrEmpty(m_mbbDevice.SubscriberInformation.SimIccId)))
                    ? m_mbbDevice.SubscriberInformation.SimIccId.TrimEnd(new[] { 'F', 'f' })
                    : string.Empty;
            }
        }

        /// <summary>
        /// Returns the SubscriberId for the SIM.
        /// </summary>
        public string Imsi
        {
            get
            {
                return ((m_mbbDevice != null)
                        && (m_mbbDevice.SubscriberInformation != null)
                        && (!string.IsNullOrEmpty(m_mbbDevice.SubscriberInformation.SubscriberId)))
                    ? m_mbbDevice.SubscriberInformation.SubscriberId
                    : string.Empty;
            }
        }

        /// <summary>
        /// Returns the Msisdn of the SIM.
        /// </summary>
        public string Msisdn
        {
            get
            {
                // Only the first telephone number is exposed; an empty or missing array gives an
                // empty string.
                return ((m_mbbDevice != null)
                            && (m_mbbDevice.SubscriberInformation != null)
                            && (m_mbbDevice.SubscriberInformation.TelephoneNumbers != null)
                            && (m_mbbDevice.SubscriberInformation.TelephoneNumbers.Length > 0))
                    ? m_mbbDevice.SubscriberInformation.TelephoneNumbers[0]
                    : string.Empty;
            }
        }

        /// <summary>
        /// Indicates if the SIM requires a PIN to be entered.
        /// </summary>
        public bool RequiresPin
        {
            get
            {
                // A missing device or missing pin data counts as "PIN required". False comes back
                // only when the pin mode is known to be Disabled.
                if (m_mbbDevice == null)
                {
                    return true;
                }
                if (m_mbbDevice.Pin == null)
                {
                    return true;
                }

                return m_mbbDevice.Pin.PinMode != MbnApiPinMode.Disabled;
            }
        }

        /// <summary>
        /// Returns the number of remaining PIN attempts before
        /// the SIM requires a PUK code to be entered.
        /// </summary>
        public int PinAttemptsRemaining { get; private set; }

        /// <summary>
        /// Returns the number of remaining PUK attempts before
        /// the SIM card is rendered invalid.
        /// </summary>
        public int PukAttemptsRemaining { get; private set; }

        /// <summary>
        /// Both pin and state must be non-null and pin must be non-empty. FireOnPinEnter only
        /// forwards results that carry a non-null State to OnEnterPin.
        /// </summary>
        public void EnterPin(string pin, object state)
        {
            if ((pin == null) || (state == null))
            {
                throw new ArgumentNullException();
            }

            if (pin.Length == 0)
            {
                throw new ArgumentException();
            }

            // Returns without calling the wrapper, so the caller receives no OnEnterPin callback
            // for this request.
            if (m_mbbDevice == null)
            {
                return; // should never happen, but anyway silently fail
            }

            // If the wrapper is detached, the request is dropped and no callback follows.
            if (m_mbnWrapper != null)
            {
                m_mbnWrapper.EnterPin(m_mbbDevice, pin, state);
            }
        }

        /// <summary>
        /// Validates the same way as EnterPin. The arguments go on to the wrapper in puk, pin
        /// order.
        /// </summary>
        public void EnterPuk(string puk, string pin, object state)
        {
            if ((pin == null) || (puk == null) || (state == null))
            {
                throw new ArgumentNullException();
            }

            if (pin.Length == 0 || puk.Length == 0)
            {
                throw new ArgumentException();
            }

            if (m_mbbDevice == null)
            {
                return; // should never happen, but anyway silently fail
            }

            if (m_mbnWrapper != null)
            {
                m_mbnWrapper.EnterPuk(m_mbbDevice, puk, pin, state);
            }
        }

        /// <summary>
        /// Unlike the other requests, this one does not validate its arguments: a null pin or state
        /// goes to the wrapper unchanged.
        /// </summary>
        public void SetIsPinRequested(string pin, bool request, object state)
        {
            if (m_mbbDevice == null)
            {
                return; // should never happen, but anyway silently fail
            }

            if (m_mbnWrapper != null)
            {
                m_mbnWrapper.SetIsPinRequested(m_mbbDevice, pin, request, state);
            }
        }

        /// <summary>
        /// Both PINs must be non-null and non-empty and state must be non-null. The result arrives
        /// later through FireOnPinChange.
        /// </summary>
        public void ChangePin(string oldPin, string newPin, object state)
        {
            if ((oldPin == null) || (newPin == null) || (state == null))
            {
                throw new ArgumentNullException();
            }

            if (oldPin.Length == 0 || newPin.Length == 0)
            {
                throw new ArgumentException();
            }

            if (m_mbbDevice == null)
            {
                return;
            }

            if (m_mbnWrapper != null)
            {
                m_mbnWrapper.ChangePin(m_mbbDevice, oldPin, newPin, state);
            }
        }

        /// <summary>
        /// The public events are raised through DelegateHandler.AsyncInvoke, never invoked
        /// directly. OnPinAttemptsRemaining only fires from the failed-PIN branch of
        /// GenerateStateAndAttemptsFromPininfo.
        /// </summary>
        public event Action<int> OnPinAttemptsRemaining;
        public event Action<int> OnPukAttemptsRemaining;
        public event Action<IJalnetiaRequestResult> OnIsPinRequestedChange;
        public event Action<IJalnetiaRequestResult> OnChangePin;
        public event Action<IJalnetiaRequestResult> OnEnterPin;
        public event Action<IJalnetiaRequestResult> OnEnterPuk;
        /// <summary>
        /// Carries the Status value read at the moment FireOnStatus runs.
        /// </summary>
        public event Action<JalnetiaSimStatus> OnStatus;
        #endregion

        /// <summary>
        /// Unlike the other result handlers, this one does not recompute the attempt counters. A
        /// result with a null State is logged but not forwarded.
        /// </summary>
        internal void FireOnPinEnter(IJalnetiaRequestResult result)
        {
            if (m_disposed)
            {
                return;
            }

            JalnetiaLogger.Log(
                TraceLevel.Info, 
                "JALNETIA OUT:OnPinEnter {0},{1}", 
                result.Error, 
                PrintState(result.State));
            if (result.State != null)
            {
                DelegateHandler.AsyncInvoke(OnEnterPin, result);
            }
        }

        internal void FireOnPinChange(IJalnetiaRequestResult result)
        {
            if (m_disposed)
            {
                return;
            }

            
            JalnetiaLogger.Log(
                TraceLevel.Info, 
                "JALNETIA OUT:OnPinChange {0},{1}", 
                result.Error, 
                PrintState(result.State));
            // The counters (and possibly Status) are updated before OnChangePin is queued, so a
            // handler that reads PinAttemptsRemaining sees the post-failure value.
            GenerateStateAndAttemptsFromPininfo(
                SimOperationType.PinOperation, 
                result.Error);
            if (result.State != null)
            {
                DelegateHandler.AsyncInvoke(OnChangePin, result);
            }
        }

        internal void FireOnIsPinRequestedChange(IJalnetiaRequestResult result)
        {
            if (m_disposed)
            {
                return;
            }

            JalnetiaLogger.Log(
                TraceLevel.Info, 
                "JALNETIA OUT:OnIsPinRequestedChange {0},{1}", 
                result.Error, 
                PrintState(result.State));
            // Toggling the PIN request consumes PIN attempts in the same way as a PIN change, so
            // it is recomputed as a PinOperation.
            GenerateStateAndAttemptsFromPininfo(
                SimOperationType.PinOperation, 
                result.Error);
            if (result.State != null)
            {
                DelegateHandler.AsyncInvoke(OnIsPinRequestedChange, result);
            }
        }

        internal void FireOnPukEnter(IJalnetiaRequestResult result)
        {
            if (m_disposed)
            {
                return;
            }

            JalnetiaLogger.Log(
                    TraceLevel.Info,
                    "JALNETIA OUT: OnPukEnter {0},{1}",
                    result.Error,
                    PrintState(result.State));
            // As a PukOperation, a failure sets the PIN count to 0 and takes the PUK count from
            // the device, with no separate attempts event.
            GenerateStateAndAttemptsFromPininfo(
                SimOperationType.PukOperation,
                result.Error);
            if (result.State != null)
            {
                DelegateHandler.AsyncInvoke(OnEnterPuk, result);
            }
        }

        /// <summary>
        /// Forwards the given number as it is and leaves PukAttemptsRemaining unchanged.
        /// </summary>
        internal void FireOnPukAttempts(int attempts)
        {
            if (m_disposed)
            {
                return;
            }

            JalnetiaLogger.Log(
                    TraceLevel.Info,
                    "JALNETIA OUT: OnPukAttempts {0} attempts",
                    attempts.ToString());
            DelegateHandler.AsyncInvoke(OnPukAttemptsRemaining, attempts);
        }

        internal void FireOnStatus()
        {
            if (m_disposed)
            {
                return;
            }

            // Status is read when the event is queued, so a later change does not alter what this
            // call sends.
            JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:OnSimStatus {0}", Status);
            DelegateHandler.AsyncInvoke(OnStatus, Status);  
        }
        
        /// <summary>
        /// The order matters: GetAttemptsFromDevice switches on Status and would otherwise work
        /// from a stale value.
        /// </summary>
        internal void InitAttempts()
        {
            using (new MbnTracer())
            {
                GetStatusFromDevice();
                GetAttemptsFromDevice();
            }
        }

        /// <summary>
        /// Makes a null caller state print as "null" instead of failing inside the log call.
        /// </summary>
        private string PrintState(object state)
        {
            return ((state == null)
                        ? "null"
                        : state.ToString());
        }

        /// <summary>
        /// Maps the device ready state to a SIM status. For example DeviceBlocked gives
        /// PukRequired, DeviceLocked gives PinRequired and NotActivated gives SimBlocked. Off keeps
        /// the current Status, so it never raises an event.
        /// </summary>
        internal void GetStatusFromDevice()
        {
            MbnTracer mbnTracer = new MbnTracer();
            try
            {
                if (m_mbbDevice == null)
                {
                    mbnTracer.Info("m_mbbDevice is null");
                    return;
                }
                JalnetiaSimStatus newSimStatus;
                switch (m_mbbDevice.State)
                {
                    case MbnApiReadyState.DeviceBlocked: 
                        newSimStatus = JalnetiaSimStatus.PukRequired; 
                        break;
                    case MbnApiReadyState.DeviceLocked: 
                        newSimStatus = JalnetiaSimStatus.PinRequired; 
                        break;
                    case MbnApiReadyState.Initialized: 
                        // Initialized skips the comparison below, so every refresh of an
                        // initialized device raises SimAccessible and OnStatus again, even when
                        // Status is already Accessible.
                        SetSimAccessible();
                        return; 
                    case MbnApiReadyState.NotActivated: 
                        newSimStatus = JalnetiaSimStatus.SimBlocked; 
                        break;
                    case MbnApiReadyState.Off:
                        newSimStatus = Status;
                        break;
                    case MbnApiReadyState.Unknown: 
                    default: 
                        newSimStatus = JalnetiaSimStatus.Unknown; break;
                }

                mbnTracer.Info("m_mbbDevice.State=" + m_mbbDevice.State
                    + ", newSimStatus=" + newSimStatus
                    + ", DeviceId=" + m_mbbDevice.DeviceId);

                // An event fires only on a real change. For example, with Status at PukRequired
                // and the device reporting DeviceLocked, the mapped PinRequired is dropped and
                // Status stays PukRequired.
                if (Status != newSimStatus)
                {
                    if ((Status == JalnetiaSimStatus.PukRequired)
                        && (newSimStatus == JalnetiaSimStatus.PinRequired))
                    {
                        //we do not want JalnetiaSimStatus switching backwards from PUK to PIN
                        return;
                    }
                    Status = newSimStatus;
                    FireOnStatus();
                }
            }
            finally
            {
                mbnTracer.Dispose();
            }
        }

        /// <summary>
        /// m_mbbDevice must be non-null, because the log line reads its State and DeviceId. Status
        /// is set before SimAccessible is raised so handlers already see Accessible. After that
        /// come OnStatus and the wrapper's network notification.
        /// </summary>
        internal void SetSimAccessible()
        {
            JalnetiaLogger.Log(
                            TraceLevel.Info,
                            "m_mbbDevice.State=" + m_mbbDevice.State
                                + ", newSimStatus=" + "Accessible"
                                + ", DeviceId=" + m_mbbDevice.DeviceId);

            Status = JalnetiaSimStatus.Accessible;
            EventArgs e = new EventArgs();
            if (SimAccessible != null)
            {
                JalnetiaLogger.Log(TraceLevel.Info,"Send SimAccessible event1");
                SimAccessible(this, e);
            }
            
            FireOnStatus();

            // Without a wrapper, Status and the events are still updated, but the network
            // notification is skipped.
            if (m_mbnWrapper == null)
            {
                JalnetiaLogger.Log(TraceLevel.Error,"MbnWrapper is null, can't callFireOnNetwork");
                return;
            }
            m_mbnWrapper.CallFireOnNetwork();
        }

        /// <summary>
        /// Derives the status from the device's pin info and falls back to the ready state when
        /// there is none. The pin type is checked first: PIN1 with PinState Enter gives
        /// PinRequired, None with Unblock gives PukRequired, other PIN1 or None cases go by device
        /// state, NetworkPIN gives DeviceLocked and anything else gives Unknown.
        /// </summary>
        internal void GetStatusFromDevicePinInfo()
        {
            var mbnTracer = new MbnTracer();
            try
            {
                if (m_mbbDevice == null)
                {
                    mbnTracer.Info("m_mbbDevice is null");
                    return;
                }
                MbbPinInfo pinInfo = m_mbbDevice.PinInfo;
                if (pinInfo == null)
                {
                    mbnTracer.Info("JalnetiaSim:PinInfo is null");
                    GetStatusFromDevice();
                    return;
                }

                JalnetiaLogger.Log(TraceLevel.Info, 
                   "GetStatusFromDevicePinInfo: m_mbbDevice.State={0};pinInfo.State={1};pinInfo.PinType={2}",
                   m_mbbDevice.State,
                   pinInfo.PinState,
                   pinInfo.PinType);
                //Is pinwindow not opened already with PIN request
                if (pinInfo.PinType == MbbPinType.PIN2)
                {
                    // Update PinType as per device state, if device is Locked and it's not triggered through EnterPin
                    if (m_mbbDevice.State == MbnApiReadyState.DeviceLocked
                        && !m_mbbDevice.OnEnterPinSuccess)
                    {
                        JalnetiaLogger.Log(TraceLevel.Info, "Device locked so convert PIN1 -> PIN2");
                        m_mbbDevice.UpdatePinType(MbbPinType.PIN1);
                    }
                    else
                    {
                        m_mbbDevice.UpdatePinType(MbbPinType.None);
                    }
                }
                {
                    JalnetiaSimStatus newSimStatus;
                    if ((pinInfo.PinType == MbbPinType.PIN1) 
                        && (pinInfo.PinState == MbnApiPinState.Enter))
                    {
                        JalnetiaLogger.Log(
                            TraceLevel.Verbose,
                            "Decide SIM status from PinState");
                        newSimStatus = JalnetiaSimStatus.PinRequired;
                    }
                    else if ((pinInfo.PinType == MbbPinType.None)
                             && (pinInfo.PinState == MbnApiPinState.Unblock))
                    {
                        newSimStatus = JalnetiaSimStatus.PukRequired;
                    }
                    else if ((pinInfo.PinType == MbbPinType.PIN1)
                        || (pinInfo.PinType == MbbPinType.None))
                    {
                        JalnetiaLogger.Log(
                            TraceLevel.Verbose,
                            "Decide SIM status from Device ReadyState");

                        switch (m_mbbDevice.State)
                        {
                            case MbnApiReadyState.DeviceBlocked:
                                if (pinInfo.PinState == MbnApiPinState.None)
                                {
                                    //might be in accessible state but box
                                    //isn't letting to finish home network registering
                                    //continue to PinUnknown, and eventually operator selection
                                    newSimStatus = JalnetiaSimStatus.Unknown;
                                }
                                else
                                {
                                    newSimStatus = JalnetiaSimStatus.PukRequired;
                                }
                                break;
                            case MbnApiReadyState.DeviceLocked:
                                newSimStatus = JalnetiaSimStatus.PinRequired;
                                break;
                            case MbnApiReadyState.Initialized:
                                newSimStatus = JalnetiaSimStatus.Accessible;
                                // Unlike SetSimAccessible, SimAccessible is raised here before
                                // Status is assigned below, so handlers still see the previous
                                // Status. The wrapper's network notification is not called on this
                                // path.
                                var e = new EventArgs();
                                if (SimAccessible != null)
                                {
                                    JalnetiaLogger.Log(TraceLevel.Info,"Send SimAccessible event2");
                                    SimAccessible(this, e);
                                }
                                break;
                            case MbnApiReadyState.NotActivated:
                                newSimStatus = JalnetiaSimStatus.SimBlocked;
                                break;
                            case MbnApiReadyState.Unknown:
                            default:
                                newSimStatus = JalnetiaSimStatus.Unknown;
                                break;
                        }
                    }
                    else if (pinInfo.PinType == MbbPinType.NetworkPIN)
                    {
                        newSimStatus = JalnetiaSimStatus.DeviceLocked;
                    }
                    else
                    {
                        JalnetiaLogger.Log(
                            TraceLevel.Info,
                            "Unknown PIN type:{0}",
                            pinInfo.PinType);
                        newSimStatus = JalnetiaSimStatus.Unknown;
                    }
                    mbnTracer.Info(
                        "m_mbbDevice.State=" + m_mbbDevice.State
                        + ", newSimStatus=" + newSimStatus);
                    // The same one-way rule applies here: a PukRequired status is never replaced
                    // by PinRequired.
                    if (Status != newSimStatus)
                    {
                        if ((Status == JalnetiaSimStatus.PukRequired)
                            && (newSimStatus == JalnetiaSimStatus.PinRequired))
                        {
                            //we do not want JalnetiaSimStatus switching backwards from PUK to PIN
                            return;
                        }
                        Status = newSimStatus;
                        FireOnStatus();
                    }
                }
            }
            finally
            {
                mbnTracer.Dispose();
            }
        }

        /// <summary>
        /// Requests made after this are silently dropped until a wrapper is attached again.
        /// </summary>
        internal void DetachMbnWrapper()
        {
            m_mbnWrapper = null;
        }

        /// <summary>
        /// The parameter has the same name as the field, so the field is reached through this.
        /// </summary>
        internal void AttachMbnWrapper(MbnWrapper m_mbnWrapper)
        {
            this.m_mbnWrapper = m_mbnWrapper;
        }

        /// <summary>
        /// Raised by SetSimAccessible and by the Initialized branch of GetStatusFromDevicePinInfo,
        /// neither of which checks m_disposed.
        /// </summary>
        public event SimAccessibleHandler SimAccessible;
        public delegate void SimAccessibleHandler(object sender, EventArgs e);

        /// <summary>
        /// Builds a one-line summary from the properties, so it reads live device data each time.
        /// The 480 is only the builder's starting capacity.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder(480);
            sb.Append("Status:").Append(Status);
            sb.Append(";HomeOpId:").Append(HomeOpId);
            sb.Append(";IccId:").Append(IccId);
            sb.Append(";Imsi:").Append(Imsi);
            sb.Append(";Msisdn:").Append(Msisdn);
            sb.Append(";RequestPinEnabled:").Append(RequiresPin);
            sb.Append(";PinRemaining:").Append(PinAttemptsRemaining);
            sb.Append(";PukRemaining:").Append(PukAttemptsRemaining);
           
            return sb.ToString();            
        }

        /// <summary>
        /// m_mbbDevice and its PinInfo must be non-null, because the first log line reads them.
        /// Counters are set from Status. For example, PinRequired with 2 reported gives PIN 2 and
        /// PUK 10. Any unlisted status, including Unknown, sets both to -1.
        /// </summary>
        internal void UpdateAttemptsFromPinInfo()
        {
            JalnetiaLogger.Log(
                            TraceLevel.Info,
                            "UpdateAttemptsFromPinInfo:this.Status={0};mbbDevice.PI.AttemptsRemaining={1}",
                            Status,
                            m_mbbDevice.PinInfo.AttemptsRemaining);
            JalnetiaLogger.Log(
                            TraceLevel.Info,
                            "UpdateAttemptsFromPinInfo:old pinAttemptsRemaining={0};old PukAttemptsRemaining={1}",
                            PinAttemptsRemaining,
                            PukAttemptsRemaining);
            switch (Status)
            {
                case JalnetiaSimStatus.Accessible:
                    PinAttemptsRemaining = MaxPinAttemptsRemaining;
                    PukAttemptsRemaining = MaxPukAttemptsRemaining;
                    break;
          
                case JalnetiaSimStatus.PukRequired:
                    PukAttemptsRemaining = (int)m_mbbDevice.PinInfo.AttemptsRemaining;
                    PinAttemptsRemaining = 0;
                    break;
                case JalnetiaSimStatus.PinRequired:
                case JalnetiaSimStatus.DeviceLocked:
                    PinAttemptsRemaining = (int)m_mbbDevice.PinInfo.AttemptsRemaining;
                    PukAttemptsRemaining = MaxPukAttemptsRemaining;
                    break;
                case JalnetiaSimStatus.SimBlocked:
                    PukAttemptsRemaining = (int)m_mbbDevice.PinInfo.AttemptsRemaining;
                    PinAttemptsRemaining = 0;
                    break;
                default:
                    PinAttemptsRemaining = -1;
                    PukAttemptsRemaining = -1;
                    break;
            }
             
            JalnetiaLogger.Log(
                TraceLevel.Info,
                "UpdateAttemptsFromPinInfo:this.PukAttemptsRemaining={0};this.PinAttemptsRemaining={1}",
                PukAttemptsRemaining,
                PinAttemptsRemaining);
        }

        /// <summary>
        /// Recomputes the counters after a request result. Success resets both counters to their
        /// maxima and raises nothing. A failed PUK operation sets the PIN count to 0 and takes the
        /// PUK count from the device. A failed PIN operation picks one of three branches below.
        /// </summary>
        internal void GenerateStateAndAttemptsFromPininfo(
                                                    SimOperationType operationType, JalnetiaError dErr)
        {
            var mbnTracer = new MbnTracer("operationType=" + operationType);
            try
            {
                bool fireEnterPin = false;
                bool fireEnterPuk = false;
                bool changeToPukRequiredStatus = false;

                // Without pin info, or with PinState None, the counters are left unchanged, even
                // after a successful request.
                if ((m_mbbDevice == null)
                   || (m_mbbDevice.PinInfo == null)               
                    || (m_mbbDevice.PinInfo.PinState == MbnApiPinState.None))
                {   
                    return;
                }

                if (dErr == JalnetiaError.None)
                {
                    mbnTracer.Info("No Error => assume Sim Accessible, set max attemptsRemaining");
                    PinAttemptsRemaining = MaxPinAttemptsRemaining;
                    PukAttemptsRemaining = MaxPukAttemptsRemaining;
                    return;
                }

                mbnTracer.Info(
                    "operationType=" + operationType
                    + ";oldPinAttempts=" + PinAttemptsRemaining
                    + ";oldPukAttempts=" + PukAttemptsRemaining
                    + ";reported AttemptsRemaining=" + m_mbbDevice.PinInfo.AttemptsRemaining);
                if (operationType == SimOperationType.PinOperation)
                {
                    // For example, a failed ChangePin with 10 reported remaining attempts is read
                    // as the switch to PUK entry: the PIN count goes to 0, the PUK count to 10 and
                    // Status to PukRequired.
                    if ((int)m_mbbDevice.PinInfo.AttemptsRemaining == MaxPukAttemptsRemaining)
                    {
                        changeToPukRequiredStatus = true;
                        PinAttemptsRemaining = 0;
                        PukAttemptsRemaining = MaxPukAttemptsRemaining;
                    }
                    else if (PinAttemptsRemaining == 0)
                    {
                        //PUK operation result (attempts left) can be reported through Pin handler
                        fireEnterPuk = true;
                        PukAttemptsRemaining = (int)m_mbbDevice.PinInfo.AttemptsRemaining;
                    }
                    else
                    {
                        //anyway pin attempts should be > 0, or we would not be here
                        fireEnterPin = true;
                        PinAttemptsRemaining = (int)m_mbbDevice.PinInfo.AttemptsRemaining;
                    }
                }
                else //operationType == SimOperationType.PukOperation
                {
                    PinAttemptsRemaining = 0;
                    PukAttemptsRemaining = (int)m_mbbDevice.PinInfo.AttemptsRemaining;
                }

                // The status change is announced before any attempts event. The branch that
                // changes Status raises no attempts event.
                if (changeToPukRequiredStatus)
                {
                    Status = JalnetiaSimStatus.PukRequired;
                    FireOnStatus();
                }

                if (fireEnterPin)
                {
                    FireOnPinAttemptsRemaining();
                }
                if (fireEnterPuk)
                {
                    FireOnPukAttemptsRemaining();
                }
                mbnTracer.Info(
                    "PIN operation Error=" + dErr
                    + ";new PinAttemptsRemaining=" + PinAttemptsRemaining
                    + ";new PukAttemptsRemaining=" + PukAttemptsRemaining
                    + ";changeToPukRequired=" + changeToPukRequiredStatus
                    + ";SIM status=" + Status);
            }
            finally
            {
                mbnTracer.Dispose();
            }
        }

        /// <summary>
        /// Does not check m_disposed and sends the counter value current at the time of the call.
        /// </summary>
        private void FireOnPinAttemptsRemaining()
        {
            int attempts = PinAttemptsRemaining;
            JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT: OnPinAttemptsRemaining {0}", attempts);
            DelegateHandler.AsyncInvoke(OnPinAttemptsRemaining, attempts);
        }

        private void FireOnPukAttemptsRemaining()
        {
            int attempts = PukAttemptsRemaining;
            JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:OnPukAttemptsRemaining {0}", attempts);
            DelegateHandler.AsyncInvoke(OnPukAttemptsRemaining, attempts);
        }

        /// <summary>
        /// Sets the counters from Status and the device's reported count. For example, PukRequired
        /// with 7 reported gives PIN 0 and PUK 7. SimBlocked gives 0 and 0. DeviceLocked, Unknown
        /// and any other status, including Accessible, give the maxima. No event is raised.
        /// </summary>
        internal void GetAttemptsFromDevice()
        {
            MbnTracer mbnTracer = new MbnTracer();
            try
            {
                // With no pin info, or with PinState None, the counters keep their current values.
                if ((m_mbbDevice == null)
                    || (m_mbbDevice.PinInfo == null) 
                    || (m_mbbDevice.PinInfo.PinState == MbnApiPinState.None))
                {
                    return;
                }

                MbbPinInfo mbbPinInfo = m_mbbDevice.PinInfo;
                int attemptsRemaining = (int)mbbPinInfo.AttemptsRemaining;

                var updatedPinAttempts = 0;
                int updatedPukAttempts = 0;
                switch (Status)
                {
                    case JalnetiaSimStatus.PinRequired:
                        updatedPinAttempts = attemptsRemaining;
                        updatedPukAttempts = MaxPukAttemptsRemaining;
                        break;
                    case JalnetiaSimStatus.PukRequired:
                        updatedPinAttempts = 0;
                        updatedPukAttempts = attemptsRemaining;
                        break;
                    case JalnetiaSimStatus.SimBlocked:
                        updatedPinAttempts = 0;
                        updatedPukAttempts = 0;
                        break;
                    case JalnetiaSimStatus.DeviceLocked:
                    case JalnetiaSimStatus.Unknown:
                    default:
                        updatedPinAttempts = MaxPinAttemptsRemaining;
                        updatedPukAttempts = MaxPukAttemptsRemaining;
                        break;
                }
                mbnTracer.Info("PinState=" + mbbPinInfo.PinState
                    + ", updatedPinAttempts=" + updatedPinAttempts
                    + ", updatedPukAttempts=" + updatedPukAttempts
                    + ", DeviceId=" + m_mbbDevice.DeviceId);
                if (PukAttemptsRemaining != updatedPukAttempts)
                {
                    PukAttemptsRemaining = updatedPukAttempts;
                }
                if (PinAttemptsRemaining != updatedPinAttempts)
                {
                    PinAttemptsRemaining = updatedPinAttempts;
                }
            }
            finally
            {
                mbnTracer.Dispose();
            }
        }

        /// <summary>
        /// Removes a handler added through the constructor. Removing one that was never added has
        /// no effect.
        /// </summary>
        public void DetachEvent(SimAccessibleHandler simAccessibleHandler)
        {
            SimAccessible -= simAccessibleHandler;
        }

        /// <summary>
        /// Calling it twice is harmless. It keeps the device, the wrapper and the event
        /// subscriptions and only stops the internal FireOn methods from raising events.
        /// </summary>
        public void Dispose()
        {
            if (m_disposed)
            {
                return;
            }
            m_disposed = true;
        }
    }
}
