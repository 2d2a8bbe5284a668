/*
 * Wraps the Windows Mobile Broadband API for one device at a time. Each operation takes a device
 * ID and resolves it to an IMbnInterface through GetMbnInterface. It then casts that interface to
 * the service it needs, such as radio, PIN manager, SMS, signal, registration or vendor-specific.
 * From there it either reads values into a helper object or starts an asynchronous request and
 * returns its request ID. Exceptions raised inside the try blocks are caught and logged, then
 * turned into null, a default value, 0, or an object flagged invalid that carries the COM HRESULT
 * cast to MbnError. Nothing is cached between calls, so every operation fetches a fresh interface,
 * and the only shared state is the interface manager and the MbbManager handed to the connection
 * and registration wrappers.
 */
#region using statements
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using MbnApi;

#endregion

namespace MbnHelper
{
    // internal class that wirte all function implements 
    // people do not need to know the detail
    internal class MbbFunctionLib
    {
        #region private members
        /// <summary>
        /// Used only by GetMbnInterface to turn a device ID into its IMbnInterface, so every
        /// operation in this class depends on it.
        /// </summary>
        private IMbnInterfaceManager m_mbnInterfaceManager = null;
        /// <summary>
        /// Not called directly here; it is handed to each MbbConnection and MbbRegistration this
        /// class builds.
        /// </summary>
        private MbbManager m_mbbManager = null;

        #endregion

        #region constructor and destructor
        /// <summary>
        /// Both references are stored as given, with no null check. If the interface manager is
        /// null, GetMbnInterface catches the resulting exception and returns null, so each
        /// operation then behaves as if the device were unknown.
        /// </summary>
        public MbbFunctionLib(IMbnInterfaceManager mbnInterfaceManager, MbbManager mbbManager)
        {
            m_mbnInterfaceManager = mbnInterfaceManager;
            m_mbbManager = mbbManager;
        }

        #endregion
        /// <summary>
        /// There are three outcomes. The method returns null when the device ID doesn't resolve. It
        /// returns a valid MbbConnection when the connection and its state can be read. Otherwise
        /// it returns an MbbConnection with IsValid false, so the caller still gets an object that
        /// carries the failure.
        /// </summary>
        internal MbbConnection GetConnection(string deviceId)
        {
            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface != null)
            {
                try
                {
                    IMbnConnection mbnConnection = mbnInterface.GetConnection();
                    string profileName;
                    MBN_ACTIVATION_STATE activationState;
                    // The activation state and profile name read here feed only the log line
                    // below; they are not stored in the wrapper by this method.
                    mbnConnection.GetConnectionState(out activationState, out profileName);
                    MbnHelperLogger.Log(TraceLevel.Info, "INC: IMbnConnection:GetInterfaceId={0};ProfileName={1};ActivationState={2}", mbnConnection.InterfaceID, profileName, activationState.ToString());

                    // don't dispose mbnConnection, because it is trucked by MbbManager                    
                    MbbConnection connection = new MbbConnection(m_mbbManager);
                    // The COM connection is attached before State is checked below, and IsValid
                    // and Error are then set to mark a successful read.
                    connection.SetMbnConnection(mbnConnection);
                    connection.IsValid = true;
                    connection.Error = MbnError.E_MBN_OK;

                    // if device is deactivated, GetActivationNetworkError() provide information on did 
                    // the failed activation want to be automatically retried
                    if (connection.State == MbnApiActivationState.Deactivated)
                    {
                        // The network error code is stored as its decimal text, so a returned code
                        // of 33 becomes "33" in LastError.
                        connection.LastError = mbnConnection.GetActivationNetworkError().ToString();
                        MbnHelperLogger.Log(TraceLevel.Info, "GetActivationNetworkError:{0}", connection.LastError);
                    }

                    return connection;
                }
                catch (Exception ex)
                {
                    // PIN required, pending, bad SIM and SIM not inserted are treated as ordinary
                    // device conditions and logged at Info with only the code name. Any other COM
                    // error, and any non-COM exception, is logged in full at Error.
                    if (ex is COMException)
                    {
                        // ErrorCode is the HRESULT as a signed int, and the cast maps it directly
                        // onto the matching MbnError value.
                        MbnError error = (MbnError)(((COMException)ex).ErrorCode);
                        if ((error == MbnError.E_MBN_PIN_REQUIRED) || (error == MbnError.E_PENDING) || (error == MbnError.E_MBN_BAD_SIM) || (error == MbnError.E_MBN_SIM_NOT_INSERTED))
                        {
                            MbnHelperLogger.Log(TraceLevel.Info, "GetConnection :" + error.ToString());
                        }
                        else
                        {
                            MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
                        }
                    }
                    else
                    {
                        MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
                    }

                    // A fresh wrapper is returned instead of null, so a caller can tell a failed
                    // read on a known device from an unknown device ID, which gives null.
                    MbbConnection conn = new MbbConnection(m_mbbManager);
                    conn.IsValid = false;
                    if (ex is COMException)
                    {
                        // Only COM failures carry an error code; for any other exception, Error
                        // keeps whatever the MbbConnection constructor set.
                        conn.Error = (MbnError)(((COMException)ex).ErrorCode);
                    }

                    ex.GetBaseException();
                    return conn;
                }
            }

            return null;
        }

        /// <summary>
        /// Fetches the connection again and returns the network error of the last activation
        /// attempt. It returns 0 both when the device doesn't resolve and when the call fails, so a
        /// 0 result alone doesn't show that the read succeeded.
        /// </summary>
        internal UInt32 GetActivationNetworkError(string deviceId)
        {
            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface != null)
            {
                try
                {
                    IMbnConnection mbnConnection = mbnInterface.GetConnection();
                    UInt32 errorCode = mbnConnection.GetActivationNetworkError();
                    MbnHelperLogger.Log(TraceLevel.Info, "INC: IMbnConnection:GetActivationNetworkError returned {0}", errorCode.ToString());
                    return errorCode;
                }
                catch (Exception ex)
                {
                    if (ex is COMException)
                    {
                        MbnError error = (MbnError)(((COMException)ex).ErrorCode);
                        if ((error == MbnError.E_MBN_PIN_REQUIRED) || (error == MbnError.E_PENDING) || (error == MbnError.E_MBN_BAD_SIM) || (error == MbnError.E_MBN_SIM_NOT_INSERTED))
                        {
                            MbnHelperLogger.Log(TraceLevel.Info, "GetConnection :" + error.ToString());
                        }
                        else
                        {
                            MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
                        }
                    }
                    else
                    {
                        MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
                    }

                    ex.GetBaseException();
                    return 0;
                }
            }

            return 0;
        }
        /// <summary>
        /// Returns null when the device doesn't resolve or the capability read throws. Otherwise it
        /// returns a wrapper filled from MBN_INTERFACE_CAPS.
        /// </summary>
        internal MbbDeviceCapabilities GetDeviceCapabilities(string deviceId)
        {
            MbbDeviceCapabilities capabilities = null;

            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface != null)
            {
                capabilities = new MbbDeviceCapabilities();
                try
                {
                    MBN_INTERFACE_CAPS mbnInterfaceCapability = mbnInterface.GetInterfaceCapability();
                    MbnHelperLogger.Log(TraceLevel.Info, "INC: MBN_INTERFACE_CAPS:DeviceId={0};Model={1};Manufacturer={2};Firmware={3}", mbnInterfaceCapability.deviceID, mbnInterfaceCapability.model, mbnInterfaceCapability.manufacturer, mbnInterfaceCapability.firmwareInfo);

                    // Filling the wrapper happens inside the try block, so a failure here also
                    // gives null rather than a half-filled object.
                    capabilities.SetMbnInterfaceCapabilities(mbnInterfaceCapability);
                }
                catch (Exception ex)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
                    ex.GetBaseException();
                    return null;
                }
            }

            return capabilities;
        }

        /// <summary>
        /// Unlike GetDeviceCapabilities, this returns a non-null object whenever the device
        /// resolves. On a COM failure IsValid is false and Error holds the HRESULT. Other
        /// exceptions leave both fields as the MbbSmsConfiguration constructor set them.
        /// </summary>
        internal MbbSmsConfiguration GetSmsConfiguration(string deviceId)
        {
            MbbSmsConfiguration smsConfiguration = null;

            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface != null)
            {
                smsConfiguration = new MbbSmsConfiguration(deviceId);
                try
                {
                    // The SMS service is reached by casting the same interface object to IMbnSms.
                    // If that cast fails, it throws InvalidCastException, which is handled by the
                    // non-COM branch below.
                    IMbnSmsConfiguration mbnSmsConfiguration = ((IMbnSms)mbnInterface).GetSmsConfiguration();
                    MbnHelperLogger.Log(TraceLevel.Info, "INC: IMbnSmsConfiguration:MaxMessageIndex={0};ServiceCentreAddress={1};SmsFormat={2}", mbnSmsConfiguration.MaxMessageIndex.ToString(), mbnSmsConfiguration.ServiceCenterAddress, mbnSmsConfiguration.SmsFormat.ToString());

                    smsConfiguration.SetMbnSMSConfiguration(mbnSmsConfiguration);
                    smsConfiguration.IsValid = true;
                    smsConfiguration.Error = MbnError.E_MBN_OK;
                }
                catch (Exception ex)
                {
                    if (ex is COMException)
                    {
                        smsConfiguration.IsValid = false;
                        MbnError error = (MbnError)(((COMException)ex).ErrorCode);
                        smsConfiguration.Error = error;
                        if ((error == MbnError.E_MBN_PIN_REQUIRED) || (error == MbnError.E_PENDING) || (error == MbnError.E_MBN_BAD_SIM) || (error == MbnError.E_MBN_SIM_NOT_INSERTED))
                        {
                            MbnHelperLogger.Log(TraceLevel.Info, "GetSMSConfiguration: " + error.ToString());
                        }
                        else
                        {
                            MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
                        }
                    }
                    else
                    {
                        MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
                    }

                    ex.GetBaseException();
                }
            }

            return smsConfiguration;
        }

        /// <summary>
        /// error starts at E_MBN_OK and changes only on a COM failure, so callers should check it
        /// even when a non-null provider comes back. Null is returned only when the device ID
        /// doesn't resolve.
        /// </summary>
        internal MbbProvider GetHomeProvider(string deviceId, out MbnError error)
        {
            error = MbnError.E_MBN_OK;
            MbbProvider homeProvider = null;

            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface != null)
            {
                homeProvider = new MbbProvider();
                try
                {
                    MBN_PROVIDER Provider = mbnInterface.GetHomeProvider();
                    MbnHelperLogger.Log(TraceLevel.Info, "INC: GetHomeProvider:MBN_PROVIDER dataClass={0};provId={1};provName={2};provState={3}", Provider.dataClass.ToString(), Provider.providerID, Provider.providerName, Provider.providerState.ToString());

                    homeProvider.SetMbnProvider(Provider);
                }
                catch (Exception ex)
                {
                    if (ex is COMException)
                    {
                        // The provider object is still returned after a failure, marked invalid
                        // with the same code that goes out through error.
                        homeProvider.IsValid = false;
                        error = (MbnError)(((COMException)ex).ErrorCode);
                        homeProvider.Error = error;
                        if ((error == MbnError.E_MBN_PIN_REQUIRED) || (error == MbnError.E_PENDING) || (error == MbnError.E_MBN_BAD_SIM) || (error == MbnError.E_MBN_SIM_NOT_INSERTED))
                        {
                            MbnHelperLogger.Log(TraceLevel.Info, "GetHomeProvider: " + error.ToString());
                        }
                        else
                        {
                            MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
                        }
                    }
                    else
                    {
                        MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
                    }

                    ex.GetBaseException();
                }
            }

            return homeProvider;
        }

        /// <summary>
        /// Passes the library itself to MbbRadio and builds the wrapper from the IMbnRadio view of
        /// the interface. It returns null for an unresolved device or for any exception during that
        /// setup, including a failed cast.
        /// </summary>
        internal MbbRadio GetRadio(string deviceId)
        {
            MbbRadio radio = null;

            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface != null)
            {
                try
                {
                    radio = new MbbRadio(this);
                    radio.SetRadio((IMbnRadio)mbnInterface);
                    return radio;
                }
                catch (Exception ex)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
                    ex.GetBaseException();
                }
            }

            return null;
        }

        /// <summary>
        /// Converts the API ready state through MbnApiConverter. The Unknown value returned at the
        /// end covers both an unresolved device and a failed read.
        /// </summary>
        internal MbnApiReadyState GetReadyState(string deviceId)
        {
            MbnHelperLogger.Log(TraceLevel.Verbose, "GetReadyState");

            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface != null)
            {
                try
                {
                    MBN_READY_STATE readyState = mbnInterface.GetReadyState();
                    MbnHelperLogger.Log(TraceLevel.Info, "INC: MBN_READY_STATE={0}", readyState.ToString());

                    // convert to MbnApiReadyState
                    MbnApiReadyState state = MbnApiConverter.ReadyStateFromApi(readyState);
                    return state;
                }
                catch (Exception ex)
                {
                    if (ex is COMException)
                    {
                        MbnError error = (MbnError)(((COMException)ex).ErrorCode);
                        if ((error == MbnError.E_MBN_PIN_REQUIRED) || (error == MbnError.E_PENDING) || (error == MbnError.E_MBN_BAD_SIM) || (error == MbnError.E_MBN_SIM_NOT_INSERTED))
                        {
                            MbnHelperLogger.Log(TraceLevel.Info, "GetReadyState: " + error.ToString());
                        }
                        else
                        {
                            MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
                        }
                    }
                    else
                    {
                        MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
                    }

                    ex.GetBaseException();
                }
            }

            return MbnApiReadyState.Unknown;
        }

        /// <summary>
        /// Returns the registration wrapper, or null when the device doesn't resolve or setup
        /// throws. Unlike most reads here, every failure, including the four expected SIM and PIN
        /// codes, is logged at Error level.
        /// </summary>
        internal MbbRegistration GetRegistration(string deviceId)
        {
            MbbRegistration registration = null;
            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface != null)
            {
                registration = new MbbRegistration(m_mbbManager);
                try
                {
                    registration.SetMbnRegistration((IMbnRegistration)mbnInterface);
                    return registration;
                }
                catch (Exception ex)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
                    if (ex is COMException)
                    {
                        registration.Error = (MbnError)(((COMException)ex).ErrorCode);
                    }

                    ex.GetBaseException();
                }
            }

            return null;
        }

        /// <summary>
        /// The MbbSignal is created before the try block, so a failure in SetSignal still returns
        /// that same non-null object. Only an unresolved device gives null.
        /// </summary>
        internal MbbSignal GetSignal(string deviceId)
        {
            MbbSignal signal = null;

            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface != null)
            {
                signal = new MbbSignal();
                try
                {
                    signal.SetSignal((IMbnSignal)mbnInterface);
                    return signal;
                }
                catch (Exception ex)
                {
                    if (ex is COMException)
                    {
                        MbnError error = (MbnError)(((COMException)ex).ErrorCode);
                        if ((error == MbnError.E_MBN_PIN_REQUIRED) || (error == MbnError.E_PENDING) || (error == MbnError.E_MBN_BAD_SIM) || (error == MbnError.E_MBN_SIM_NOT_INSERTED))
                        {
                            MbnHelperLogger.Log(TraceLevel.Info, "GetSignal: " + error.ToString());
                        }
                        else
                        {
                            MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
                        }
                    }
                    else
                    {
                        MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
                    }

                    ex.GetBaseException();
                }
            }

            return signal;
        }
        /// <summary>
        /// Returns null on every failure. COM errors are caught first so the four expected SIM and
        /// PIN codes are logged at Info; any other exception goes to the general handler.
        /// </summary>
        internal MbbSubscriberInformation GetSubscriberInformation(string deviceId)
        {
            MbbSubscriberInformation subscriberInformation = null;

            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface != null)
            {
                subscriberInformation = new MbbSubscriberInformation();
                try
                {
                    IMbnSubscriberInformation info = mbnInterface.GetSubscriberInformation();
                    MbnHelperLogger.Log(TraceLevel.Info, "INC: IccId={0};SubscriberId={1}", info.SimIccID, info.SubscriberID);

                    subscriberInformation.SetSubscriberInformation(info);
                    return subscriberInformation;
                }
                catch (COMException ex)
                {
                    MbnError error = (MbnError)(ex.ErrorCode);
                    if ((error == MbnError.E_MBN_PIN_REQUIRED) || (error == MbnError.E_PENDING) || (error == MbnError.E_MBN_BAD_SIM) || (error == MbnError.E_MBN_SIM_NOT_INSERTED))
                    {
                        MbnHelperLogger.Log(TraceLevel.Info, "GetSubscriberInformation: " + error.ToString());
                    }
                    else
                    {
                        MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
                    }
                }
                catch (Exception ex)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
                    ex.GetBaseException();
                }
            }

            return null;
        }

        /// <summary>
        /// Always returns a read-only collection, empty when the device doesn't resolve or the API
        /// call throws. In those cases age stays 0.
        /// </summary>
        internal ReadOnlyCollection<MbbProvider> GetVisibleProviders(string deviceId, out int age)
        {
            UInt32 age2 = 0;
            List<MbbProvider> providers = new List<MbbProvider>();

            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface != null)
            {
                try
                {
                    // The API hands back the list as an untyped array, so it is cast to
                    // MBN_PROVIDER[]; a mismatched element type throws and lands in the catch.
                    MBN_PROVIDER[] visibleproviders = (MBN_PROVIDER[])mbnInterface.GetVisibleProviders(out age2);

                    // Each entry gets its own MbbProvider. The list is returned after the catch,
                    // so if a later entry fails, the providers added before it are kept.
                    foreach (MBN_PROVIDER provider in visibleproviders)
                    {
                        MbbProvider item = new MbbProvider();
                        item.SetMbnProvider(provider);
                        providers.Add(item);
                    }
                }
                catch (Exception ex)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
                    ex.GetBaseException();
                }
            }

            // The unsigned age is narrowed to int. In the default unchecked context a value above
            // Int32.MaxValue wraps around, so 4294967295 becomes -1.
            age = (int)age2;
            return new ReadOnlyCollection<MbbProvider>(providers);
        }

        /// <summary>
        /// The method returns false both for an unresolved device and for any failure. A false
        /// result therefore doesn't by itself show that the device is outside emergency mode.
        /// </summary>
        internal bool InEmergencyMode(string deviceId)
        {
            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface != null)
            {
                try
                {
                    bool ret = mbnInterface.InEmergencyMode();
                    return ret;
                }
                catch (COMException ex)
                {
                    MbnError error = (MbnError)(ex.ErrorCode);
                    if ((error == MbnError.E_MBN_PIN_REQUIRED) || (error == MbnError.E_PENDING) || (error == MbnError.E_MBN_BAD_SIM) || (error == MbnError.E_MBN_SIM_NOT_INSERTED))
                    {
                        MbnHelperLogger.Log(TraceLevel.Info, "InEmergencyMode :" + error.ToString());
                    }
                }
                catch (Exception ex)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
                    ex.GetBaseException();
                }
            }

            return false;
        }
        /// <summary>
        /// Starts an asynchronous network scan and returns the request ID widened to UInt64. It
        /// returns 0 if the device doesn't resolve or the call throws, because requestId keeps its
        /// initial value.
        /// </summary>
        internal UInt64 ScanNetwork(string deviceId)
        {
            uint requestId = 0;

            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface != null)
            {
                try
                {
                    mbnInterface.ScanNetwork(out requestId);
                    MbnHelperLogger.Log(TraceLevel.Info, "Call ScanNetwork - DeviceID: " + deviceId + " - ReqID: " + requestId.ToString());
                }
                catch (Exception exception)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, exception.ToString());
                    exception.GetBaseException();
                    MbnHelperLogger.Log(TraceLevel.Error, exception.ToString());
                }
            }

            return requestId;
        }
        /// <summary>
        /// Reads both current radio states for the log, converts the requested state through
        /// MbnApiConverter, then issues the change. If any of these steps throws, including the
        /// cast to IMbnRadio, the method returns 0.
        /// </summary>
        internal UInt64 SetSoftwareRadioState(string deviceId, MbnApiRadio newState)
        {
            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface != null)
            {
                try
                {
                    IMbnRadio radio = (IMbnRadio)mbnInterface;
                    MbnHelperLogger.Log(TraceLevel.Info, "INC: IMbnRadio:HardwareRadioState={0};SoftwareRadioState={1}", radio.HardwareRadioState.ToString(), radio.SoftwareRadioState.ToString());

                    // MbnApiRadio values must go through the converter because the API call takes
                    // its own MBN_RADIO type.
                    MBN_RADIO value = MbnApiConverter.RadioToApi(newState);

                    uint requestId;
                    radio.SetSoftwareRadioState(value, out requestId);
                    MbnHelperLogger.Log(TraceLevel.Info, "OUT: SetSoftwareRadioState:DeviceID={0};ReqID={1};newState={2}", deviceId, requestId.ToString(), value.ToString());

                    return requestId;
                }
                catch (Exception exception)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, exception.ToString());
                    exception.GetBaseException();
                    MbnHelperLogger.Log(TraceLevel.Error, exception.ToString());
                }
            }

            return 0;
        }

        /// <summary>
        /// Reads the software radio setting from the IMbnRadio view of the interface. Unknown means
        /// either an unresolved device or a failed read.
        /// </summary>
        internal MbnApiRadio GetSoftwareRadioState(string deviceId)
        {
            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface != null)
            {
                try
                {
                    IMbnRadio radio = (IMbnRadio)(mbnInterface);
                    MbnApiRadio state = MbnApiConverter.RadioFromApi(radio.SoftwareRadioState);
                    MbnHelperLogger.Log(TraceLevel.Info, "INC: SoftwareRadioState={0};DeviceID={1}", state.ToString(), deviceId);

                    return state;
                }
                catch (Exception exception)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, exception.ToString());
                    exception.GetBaseException();
                    MbnHelperLogger.Log(TraceLevel.Error, exception.ToString());
                }
            }

            return MbnApiRadio.Unknown;
        }

        /// <summary>
        /// Follows the same path as GetSoftwareRadioState but reads HardwareRadioState, which is a
        /// separate value from the software setting.
        /// </summary>
        internal MbnApiRadio GetHardwareRadioState(string deviceId)
        {
            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface != null)
            {
                try
                {
                    IMbnRadio radio = (IMbnRadio)mbnInterface;
                    MbnApiRadio state = MbnApiConverter.RadioFromApi(radio.HardwareRadioState);
                    MbnHelperLogger.Log(TraceLevel.Info, "INC: HardwareRadioState={0};DeviceID={1}", state.ToString(), deviceId);

                    return state;
                }
                catch (Exception exception)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, exception.ToString());
                    exception.GetBaseException();
                    MbnHelperLogger.Log(TraceLevel.Error, exception.ToString());
                }
            }

            return MbnApiRadio.Unknown;
        }

        /// <summary>
        /// Passes the caller's vendor data to the API unchanged and returns the request ID. The
        /// result is 0 when the device doesn't resolve or the call throws.
        /// </summary>
        internal UInt64 SetVendorSpecific(string deviceId, Array vendorSpecificData)
        {
            uint requestId = 0;

            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);

            if (mbnInterface != null)
            {
                IMbnVendorSpecificOperation vendorSpecificInterface = (IMbnVendorSpecificOperation)mbnInterface;
                if (vendorSpecificInterface != null)
                {
                    try
                    {
                        vendorSpecificInterface.SetVendorSpecific(vendorSpecificData, out requestId);
                        MbnHelperLogger.Log(TraceLevel.Info, "OUT: SetVendorSpecific:vendorSpecificData={0};requestId={1}", ArrayToString(vendorSpecificData), requestId.ToString());
                    }
                    catch (Exception exception)
                    {
                        exception.GetBaseException();
                    }
                }
            }

            return requestId;
        }

        /// <summary>
        /// All PIN operations in this class act on PIN1 only. Each one starts an asynchronous
        /// request and returns its ID, or 0 if the device doesn't resolve or the request throws.
        /// </summary>
        internal UInt64 PinEnter(string pin, string deviceId)
        {
            uint requestId = 0;

            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface != null)
            {
                IMbnPinManager pinmanager = (IMbnPinManager)mbnInterface;
                try
                {
                    IMbnPin mbnpin = pinmanager.GetPin(MBN_PIN_TYPE.MBN_PIN_TYPE_PIN1);
                    // Only the PIN mode and type, and later the request ID, are written to the
                    // log; the PIN text passed in is not.
                    MbnHelperLogger.Log(TraceLevel.Info, "INC: PinEnter:IMbnPin:PinMode={0};PinType={1}", mbnpin.PinMode.ToString(), mbnpin.pinType.ToString());

                    mbnpin.Enter(pin, out requestId);
                    MbnHelperLogger.Log(TraceLevel.Info, "Call PINEnter - DeviceID: " + deviceId + " - ReqID: " + requestId.ToString());
                }
                catch (Exception exception)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, exception.ToString());
                    exception.GetBaseException();
                    MbnHelperLogger.Log(TraceLevel.Error, exception.ToString());
                }
            }
            return requestId;
        }
        /// <summary>
        /// Changes PIN1 from pinCurrent to pinNew. Both strings go to the API as given, with no
        /// format or length check here.
        /// </summary>
        internal UInt64 PinChange(string pinCurrent, string pinNew, string deviceId)
        {
            uint requestId = 0;
            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface != null)
            {
                IMbnPinManager pinmanager = (IMbnPinManager)mbnInterface;
                try
                {
                    IMbnPin mbnpin = pinmanager.GetPin(MBN_PIN_TYPE.MBN_PIN_TYPE_PIN1);
                    MbnHelperLogger.Log(TraceLevel.Info, "INC: PinChange:IMbnPin:PinMode={0};PinType={1}", mbnpin.PinMode.ToString(), mbnpin.pinType.ToString());

                    mbnpin.Change(pinCurrent, pinNew, out requestId);
                    MbnHelperLogger.Log(TraceLevel.Info, "Call PINChange - DeviceID: " + deviceId + " - ReqID: " + requestId.ToString());
                }
                catch (Exception exception)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, exception.ToString());
                    exception.GetBaseException();
                }
            }

            return requestId;
        }

        /// <summary>
        /// Turns on the PIN1 requirement, authorised by the current PIN, and follows the same
        /// request-ID and 0 rules as PinEnter.
        /// </summary>
        internal UInt64 PinEnable(string pinCurrent, string deviceId)
        {
            uint requestId = 0;
            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface != null)
            {
                IMbnPinManager pinmanager = (IMbnPinManager)mbnInterface;
                try
                {
                    IMbnPin mbnpin = pinmanager.GetPin(MBN_PIN_TYPE.MBN_PIN_TYPE_PIN1);
                    MbnHelperLogger.Log(TraceLevel.Info, "INC: PinEnable:IMbnPin:PinMode={0};PinType={1}", mbnpin.PinMode.ToString(), mbnpin.pinType.ToString());

                    mbnpin.Enable(pinCurrent, out requestId);
                    MbnHelperLogger.Log(TraceLevel.Info, "Call PINEnable - DeviceID: " + deviceId + " - ReqID: " + requestId.ToString());
                }
                catch (Exception exception)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, exception.ToString());
                    exception.GetBaseException();
                    MbnHelperLogger.Log(TraceLevel.Error, exception.ToString());
                }
            }

            return requestId;
        }

        /// <summary>
        /// Turns off the PIN1 requirement using the current PIN, with the same request-ID and 0
        /// rules as PinEnable.
        /// </summary>
        internal UInt64 PinDisable(string pinCurrent, string deviceId)
        {
            uint requestId = 0;

            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface != null)
            {
                IMbnPinManager pinmanager = (IMbnPinManager)mbnInterface;
                try
                {
                    IMbnPin mbnpin = pinmanager.GetPin(MBN_PIN_TYPE.MBN_PIN_TYPE_PIN1);
                    MbnHelperLogger.Log(TraceLevel.Info, "INC: PinDisable:IMbnPin:PinMode={0};PinType={1}", mbnpin.PinMode.ToString(), mbnpin.pinType.ToString());

                    mbnpin.Disable(pinCurrent, out requestId);
                    MbnHelperLogger.Log(TraceLevel.Info, "Call PINDisable - DeviceID: " + deviceId + " - ReqID: " + requestId.ToString());
                }
                catch (Exception exception)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, exception.ToString());
                    exception.GetBaseException();
                }
            }
            return requestId;
        }

        /// <summary>
        /// Never returns null: the result always carries the device ID and is marked valid only
        /// once PIN1 data has been loaded. For an unresolved device it comes back with IsValid and
        /// Error as the MbbPin constructor left them.
        /// </summary>
        internal MbbPin GetPin(string deviceId)
        {
            MbbPin result = new MbbPin();
            result.DeviceId = deviceId;

            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);

            if (mbnInterface != null)
            {
                try
                {
                    IMbnPinManager pinmanager = (IMbnPinManager)mbnInterface;
                    if (pinmanager == null)
                    {
                        // This is the only place in the class that substitutes its own error code
                        // rather than one taken from a COM exception.
                        result.Error = MbnError.E_MBN_SERVICE_NOT_ACTIVATED;
                        return result;
                    }

                    IMbnPin mbnpin = pinmanager.GetPin(MBN_PIN_TYPE.MBN_PIN_TYPE_PIN1);
                    MbnHelperLogger.Log(TraceLevel.Info, "INC: IMbnPin:PinMode={0};PinType={1}", mbnpin.PinMode.ToString(), mbnpin.pinType.ToString());

                    result.LoadValuesFromInterface(mbnpin);

                    result.Error = MbnError.E_MBN_OK;
                    result.IsValid = true;
                    return result;
                }
                catch (Exception ex)
                {
                    result.IsValid = false;
                    if (ex is COMException)
                    {
                        MbnError error = (MbnError)(((COMException)ex).ErrorCode);
                        if ((error == MbnError.E_MBN_PIN_REQUIRED) || (error == MbnError.E_PENDING) || (error == MbnError.E_MBN_BAD_SIM) || (error == MbnError.E_MBN_SIM_NOT_INSERTED))
                        {
                            MbnHelperLogger.Log(TraceLevel.Info, "GetPIN: " + error.ToString());
                        }
                        else
                        {
                            MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
                        }

                        // Error is set only for COM failures; other exceptions leave IsValid false
                        // and Error unchanged.
                        result.Error = error;
                    }
                    else
                    {
                        MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
                    }

                    ex.GetBaseException();
                }
            }

            return result;
        }

        /// <summary>
        /// Asks the PIN manager to report the PIN state asynchronously and returns that request ID,
        /// not the state itself. It returns 0 when no request could be made.
        /// </summary>
        internal UInt64 GetPinState(string deviceId)
        {
            uint requestId = 0;
            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);

            if (mbnInterface != null)
            {
                IMbnPinManager pinmanager = (IMbnPinManager)mbnInterface;
                if (pinmanager != null)
                {
                    try
                    {
                        pinmanager.GetPinState(out requestId);
                        MbnHelperLogger.Log(TraceLevel.Info, "Call GetPinState - DeviceID: " + deviceId + " - ReqID: " + requestId.ToString());
                    }
                    catch (Exception ex)
                    {
                        MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
                        ex.GetBaseException();
                    }
                }
            }

            return requestId;
        }

        /// <summary>
        /// Unblocks PIN1 with the PUK and sets pinNew as the new PIN. Failures are logged with the
        /// *PIN/PUK* tag and return 0.
        /// </summary>
        internal UInt64 PinUnblock(string puk, string pinNew, string deviceId)
        {
            MbnHelperLogger.Log(TraceLevel.Verbose, "*PIN/PUK* MBN PINUnblock() Enter");

            uint requestId = 0;

            IMbnInterface mbnInterface = this.GetMbnInterface(deviceId);
            if (mbnInterface != null)
            {
                IMbnPinManager pinmanager = (IMbnPinManager)mbnInterface;
                try
                {
                    IMbnPin mbnpin = pinmanager.GetPin(MBN_PIN_TYPE.MBN_PIN_TYPE_PIN1);
                    MbnHelperLogger.Log(TraceLevel.Info, "INC: PinUnblock:IMbnPin:PinMode={0};PinType={1}", mbnpin.PinMode.ToString(), mbnpin.pinType.ToString());

                    mbnpin.Unblock(puk, pinNew, out requestId);
                    MbnHelperLogger.Log(TraceLevel.Info, "*PIN/PUK* Call PINUnblock - DeviceID: " + deviceId + " - ReqID: " + requestId.ToString());
                }
                catch (Exception ex)
                {
                    MbnHelperLogger.Log(TraceLevel.Error, "*PIN/PUK* " + ex.ToString());
                }
            }
            return requestId;
        }
        // below is private or internal function
        internal IMbnInterface GetMbnInterface(string interfaceId)
        {
            // A null or empty ID is logged with the current stack trace to show which caller
            // passed it. The lookup is still attempted, and any failure it raises is handled
            // below.
            if (String.IsNullOrEmpty(interfaceId))
            {
                MbnHelperLogger.Log(TraceLevel.Error, "IMbnInterface GetMbnInterface: interfaceId is null or empty." + Environment.NewLine + Environment.StackTrace);
            }

            try
            {
                // Every operation in this class resolves its device here. A lookup that throws
                // gives null, which each caller treats as no device.
                return m_mbnInterfaceManager.GetInterface(interfaceId);
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Error, ex.ToString() + ", interfaceId=" + interfaceId);
                ex.GetBaseException();
            }

            return null;
        }
        /// <summary>
        /// Joins the element values with commas and no spaces, so {1, 2, 3} gives "1,2,3" and an
        /// empty array gives an empty string. A null array or a null element throws.
        /// </summary>
        internal string ArrayToString(Array array)
        {
            string convString = string.Empty;
            for (int i = 0; i < array.Length; i++)
            {
                convString += array.GetValue(i).ToString();

                // The comma is skipped after the last element so the text has no trailing
                // separator.
                if (i < (array.Length - 1))
                {
                    convString += ",";
                }
            }

            return convString;
        }
    }
}
