/*
 * Wraps the per-device calls of the mobile broadband COM API behind device-id strings. Every
 * method first resolves the id to an IMbnInterface through GetMbnInterface. It then reads a value
 * into a wrapper object, returns a plain value, or starts a request whose id it returns. The same
 * COM object is cast to IMbnSms, IMbnRadio, IMbnRegistration, IMbnSignal or IMbnPinManager as each
 * call needs. Every failure goes through LogError, which turns the exception into an MbnError that
 * readers store on their result. The PIN requests share CallPin1, so each one differs only in the
 * IMbnPin method it invokes.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using MbnApi;

namespace Galrotro.MbbManagement
{
    /// <summary>
    /// The calls on the devices' COM interfaces. Each call looks the device's IMbnInterface up by
    /// id; an unknown device gives null (or 0 for a request id), a failed read gives an object
    /// with IsValid false and the error, and a failed request gives the request id 0.
    /// </summary>
    internal class MbbFunctionLib
    {
        private readonly IMbnInterfaceManager m_mbnInterfaceManager;
        /// <summary>
        /// Handed to the connection and registration wrappers built here.
        /// </summary>
        private readonly MbbManager m_mbbManager;

        public MbbFunctionLib(IMbnInterfaceManager mbnInterfaceManager, MbbManager mbbManager)
        {
            this.m_mbnInterfaceManager = mbnInterfaceManager;
            this.m_mbbManager = mbbManager;
        }

        /// <summary>
        /// Any exception from GetInterface, such as one for an id the manager does not know, is
        /// turned into null. Every other method relies on that null to detect an unknown device.
        /// </summary>
        internal IMbnInterface GetMbnInterface(string interfaceId)
        {
            try
            {
                return this.m_mbnInterfaceManager.GetInterface(interfaceId);
            }
            catch (Exception ex)
            {
                // The id is logged so a failed lookup can be traced to its device; callers only
                // see the null.
                MbbLogger.LogException(ex, "GetMbnInterface: interfaceId=" + interfaceId);
            }

            return null;
        }

        internal MbbConnection GetConnection(string deviceId)
        {
            // A null lookup gives null rather than an invalid object, so null and IsValid false
            // are two different outcomes for the caller.
            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface == null)
            {
                return null;
            }

            MbbConnection connection = new MbbConnection(this.m_mbbManager);
            try
            {
                connection.SetMbnConnection(mbnInterface.GetConnection());
                // Set only after SetMbnConnection has returned, so a throw from GetConnection or
                // from the wrapper leaves IsValid false.
                connection.IsValid = true;
            }
            catch (Exception ex)
            {
                connection.IsValid = false;
                connection.Error = LogError("GetConnection", ex);
            }

            return connection;
        }

        internal MbbDeviceCapabilities GetDeviceCapabilities(string deviceId)
        {
            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface == null)
            {
                return null;
            }

            try
            {
                // Unlike most readers here, a failed read also gives null, so a caller cannot tell
                // an unknown device from a failed capability read.
                MbbDeviceCapabilities capabilities = new MbbDeviceCapabilities();
                capabilities.SetMbnInterfaceCapabilities(mbnInterface.GetInterfaceCapability());
                return capabilities;
            }
            catch (Exception ex)
            {
                LogError("GetDeviceCapabilities", ex);
            }

            return null;
        }

        internal MbbSmsConfiguration GetSmsConfiguration(string deviceId)
        {
            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface == null)
            {
                return null;
            }

            MbbSmsConfiguration configuration = new MbbSmsConfiguration(deviceId);
            try
            {
                // The cast asks the COM object for its SMS interface. A device without it throws
                // InvalidCastException, which LogError reports as ERROR_NOT_FOUND.
                configuration.SetMbnSmsConfiguration(((IMbnSms)mbnInterface).GetSmsConfiguration());
                configuration.IsValid = true;
            }
            catch (Exception ex)
            {
                configuration.IsValid = false;
                configuration.Error = LogError("GetSmsConfiguration", ex);
            }

            return configuration;
        }

        internal MbbProvider GetHomeProvider(string deviceId)
        {
            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface == null)
            {
                return null;
            }

            MbbProvider provider = new MbbProvider();
            try
            {
                // Only the failure path sets IsValid and Error here; on success they stay as the
                // constructor and SetMbnProvider leave them.
                provider.SetMbnProvider(mbnInterface.GetHomeProvider());
            }
            catch (Exception ex)
            {
                provider.IsValid = false;
                provider.Error = LogError("GetHomeProvider", ex);
            }

            return provider;
        }

        internal MbbRadio GetRadio(string deviceId)
        {
            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface == null)
            {
                return null;
            }

            MbbRadio radio = new MbbRadio(this);
            try
            {
                // The whole interface is handed over as IMbnRadio, so a failed cast lands in the
                // catch below like a failed read.
                radio.SetRadio((IMbnRadio)mbnInterface);
            }
            catch (Exception ex)
            {
                radio.IsValid = false;
                radio.Error = LogError("GetRadio", ex);
            }

            return radio;
        }

        /// <summary> An unknown device or a failed read gives Off. </summary>
        internal MbbDeviceState GetReadyState(string deviceId)
        {
            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface != null)
            {
                try
                {
                    MBN_READY_STATE readyState = mbnInterface.GetReadyState();
                    MbbLogger.LogMessage(TraceLevel.Verbose, "GetReadyState: " + readyState);
                    // A numeric cast: it holds only while MbbDeviceState keeps the same values as
                    // MBN_READY_STATE, so both enums must change together.
                    return (MbbDeviceState)readyState;
                }
                catch (Exception ex)
                {
                    LogError("GetReadyState", ex);
                }
            }

            // Off also stands for an unknown device or a failed read, so a caller cannot tell
            // those cases from a device that is really off.
            return MbbDeviceState.Off;
        }

        internal bool InEmergencyMode(string deviceId)
        {
            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface != null)
            {
                try
                {
                    return mbnInterface.InEmergencyMode();
                }
                catch (Exception ex)
                {
                    LogError("InEmergencyMode", ex);
                }
            }

            // False also covers an unknown device or a failed call.
            return false;
        }

        internal MbbRegistration GetRegistration(string deviceId)
        {
            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface == null)
            {
                return null;
            }

            MbbRegistration registration = new MbbRegistration(this.m_mbbManager);
            try
            {
                // A device without IMbnRegistration fails the cast and ends here with IsValid
                // false and ERROR_NOT_FOUND.
                registration.SetMbnRegistration((IMbnRegistration)mbnInterface);
            }
            catch (Exception ex)
            {
                registration.IsValid = false;
                registration.Error = LogError("GetRegistration", ex);
            }

            return registration;
        }

        internal MbbSignal GetSignal(string deviceId)
        {
            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface == null)
            {
                return null;
            }

            MbbSignal signal = new MbbSignal();
            try
            {
                signal.SetSignal((IMbnSignal)mbnInterface);
            }
            catch (Exception ex)
            {
                // Only logged: the signal object is returned as it stands, with no error or
                // validity set here.
                LogError("GetSignal", ex);
            }

            return signal;
        }

        /// <summary> Null while the SIM cannot be read (no SIM, PIN required). </summary>
        internal MbbSubscriberInformation GetSubscriberInformation(string deviceId)
        {
            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface != null)
            {
                try
                {
                    MbbSubscriberInformation information = new MbbSubscriberInformation();
                    information.SetSubscriberInformation(mbnInterface.GetSubscriberInformation());
                    // Any failure gives null, expected SIM states included; LogError keeps those
                    // expected states at Verbose.
                    return information;
                }
                catch (Exception ex)
                {
                    LogError("GetSubscriberInformation", ex);
                }
            }

            return null;
        }

        internal ulong ScanNetwork(string deviceId)
        {
            // Stays 0 unless ScanNetwork returns, so 0 tells the caller no scan was started;
            // otherwise the id is the only handle on the request.
            uint requestId = 0;
            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface != null)
            {
                try
                {
                    mbnInterface.ScanNetwork(out requestId);
                    MbbLogger.LogMessage(TraceLevel.Verbose, "Call ScanNetwork - DeviceID: " + deviceId + " - ReqID: " + requestId);
                }
                catch (Exception ex)
                {
                    LogError("ScanNetwork", ex);
                }
            }

            // The uint id is widened to ulong without changing its value.
            return requestId;
        }

        internal ulong SetSoftwareRadioState(string deviceId, MbbRadioState radioState)
        {
            uint requestId = 0;
            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface != null)
            {
                // The numeric cast to MBN_RADIO requires MbbRadioState to keep MBN_RADIO's values.
                // A device without IMbnRadio fails the cast and gets 0.
                try
                {
                    ((IMbnRadio)mbnInterface).SetSoftwareRadioState((MBN_RADIO)radioState, out requestId);
                    MbbLogger.LogMessage(TraceLevel.Verbose, "Call SetSoftwareRadioState(" + radioState + ") - DeviceID: " + deviceId + " - ReqID: " + requestId);
                }
                catch (Exception ex)
                {
                    LogError("SetSoftwareRadioState", ex);
                }
            }

            return requestId;
        }

        internal ulong SetRegisterMode(string deviceId, MbbRegisterMode registerMode, string providerId, MbbDataClass dataClass)
        {
            uint requestId = 0;
            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface != null)
            {
                // registerMode is cast to MBN_REGISTER_MODE and dataClass to its raw uint flags,
                // so both enums must keep the API's values. providerId is passed through as given.
                try
                {
                    ((IMbnRegistration)mbnInterface).SetRegisterMode((MBN_REGISTER_MODE)registerMode, providerId, (uint)dataClass, out requestId);
                    MbbLogger.LogMessage(TraceLevel.Verbose, "Call SetRegisterMode(" + registerMode + ", " + providerId + ", " + dataClass + ") - DeviceID: " + deviceId + " - ReqID: " + requestId);
                }
                catch (Exception ex)
                {
                    LogError("SetRegisterMode", ex);
                }
            }

            return requestId;
        }

        internal MbbPin GetPin(string deviceId)
        {
            // Unlike the other readers, an unknown device still gives an object, with only
            // DeviceId set and IsValid and Error left as the constructor leaves them.
            MbbPin pin = new MbbPin();
            pin.DeviceId = deviceId;
            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface != null)
            {
                try
                {
                    pin.SetPIN(((IMbnPinManager)mbnInterface).GetPin(MBN_PIN_TYPE.MBN_PIN_TYPE_PIN1));
                    pin.IsValid = true;
                    // A successful read carries E_MBN_OK explicitly, so no error from an earlier
                    // state can linger.
                    pin.Error = MbnError.E_MBN_OK;
                }
                catch (Exception ex)
                {
                    pin.IsValid = false;
                    pin.Error = LogError("GetPin", ex);
                }
            }

            return pin;
        }

        /// <summary> Asks for the PIN state; it comes with OnGetPinStateComplete. </summary>
        internal ulong GetPinState(string deviceId)
        {
            // 0 means the request was not started.
            uint requestId = 0;
            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface != null)
            {
                try
                {
                    ((IMbnPinManager)mbnInterface).GetPinState(out requestId);
                    MbbLogger.LogMessage(TraceLevel.Verbose, "Call GetPinState - DeviceID: " + deviceId + " - ReqID: " + requestId);
                }
                catch (Exception ex)
                {
                    LogError("GetPinState", ex);
                }
            }

            return requestId;
        }

        internal ulong PinEnter(string pin, string deviceId)
        {
            // The lambda captures the PIN, so CallPin1 never sees or logs it. For example,
            // PinEnter("1234", id) runs mbnPin.Enter("1234", out requestId) on PIN1.
            return this.CallPin1("PinEnter", deviceId, (IMbnPin mbnPin, out uint requestId) => mbnPin.Enter(pin, out requestId));
        }

        internal ulong PinChange(string pinCurrent, string pinNew, string deviceId)
        {
            return this.CallPin1("PinChange", deviceId, (IMbnPin mbnPin, out uint requestId) => mbnPin.Change(pinCurrent, pinNew, out requestId));
        }

        internal ulong PinEnable(string pinCurrent, string deviceId)
        {
            return this.CallPin1("PinEnable", deviceId, (IMbnPin mbnPin, out uint requestId) => mbnPin.Enable(pinCurrent, out requestId));
        }

        internal ulong PinDisable(string pinCurrent, string deviceId)
        {
            return this.CallPin1("PinDisable", deviceId, (IMbnPin mbnPin, out uint requestId) => mbnPin.Disable(pinCurrent, out requestId));
        }

        internal ulong PinUnblock(string puk, string pinNew, string deviceId)
        {
            return this.CallPin1("PinUnblock", deviceId, (IMbnPin mbnPin, out uint requestId) => mbnPin.Unblock(puk, pinNew, out requestId));
        }

        /// <summary>
        /// A custom delegate is needed because Func and Action cannot declare out parameters, and
        /// the request id must come back through one.
        /// </summary>
        private delegate void PinCall(IMbnPin mbnPin, out uint requestId);

        /// <summary>
        /// Runs a request on the device's PIN1 and returns its request id, 0 when it was not
        /// started. The PIN values are not logged.
        /// </summary>
        private ulong CallPin1(string function, string deviceId, PinCall call)
        {
            uint requestId = 0;
            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface != null)
            {
                try
                {
                    // PIN1 is fetched anew for each request. A failure here or in the call leaves
                    // requestId at 0.
                    IMbnPin mbnPin = ((IMbnPinManager)mbnInterface).GetPin(MBN_PIN_TYPE.MBN_PIN_TYPE_PIN1);
                    call(mbnPin, out requestId);
                    // Only the function name, the device and the request id are logged, which
                    // keeps PIN and PUK values out of the log.
                    MbbLogger.LogMessage(TraceLevel.Verbose, "Call " + function + " - DeviceID: " + deviceId + " - ReqID: " + requestId);
                }
                catch (Exception ex)
                {
                    LogError(function, ex);
                }
            }

            return requestId;
        }

        /// <summary>
        /// Logs a failed call and gives its error. A locked, missing or bad SIM and a pending
        /// device are expected states and are logged at Verbose without the exception.
        /// </summary>
        private static MbnError LogError(string function, Exception ex)
        {
            // Anything that is not a COMException, such as a failed cast, has no HRESULT and is
            // reported as ERROR_NOT_FOUND.
            COMException comException = ex as COMException;
            if (comException == null)
            {
                MbbLogger.LogException(ex, function);
                return MbnError.ERROR_NOT_FOUND;
            }

            // ErrorCode is the HRESULT as a signed int. Going through uint keeps its bits, so
            // failure codes with the high bit set match MbnError's values.
            MbnError error = (MbnError)(uint)comException.ErrorCode;
            // These four are states a device passes through in normal use, so they are kept out of
            // the exception log.
            if (error == MbnError.E_MBN_PIN_REQUIRED || error == MbnError.E_PENDING || error == MbnError.E_MBN_BAD_SIM || error == MbnError.E_MBN_SIM_NOT_INSERTED)
            {
                MbbLogger.LogMessage(TraceLevel.Verbose, function + ": " + error);
            }
            else
            {
                MbbLogger.LogException(ex, function + " => " + error);
            }

            return error;
        }
    }
}
