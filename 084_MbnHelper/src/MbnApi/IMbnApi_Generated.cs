/*
 * Declares managed views of native COM interfaces for a mobile broadband device, covering signal,
 * radio, PIN, registration, SMS and service activation, most of them with a matching events
 * interface. Calls go from the caller into the native object through its vtable. Commands that
 * take time return only a requestID, and their outcome arrives later as a call on the matching
 * events interface, carrying that same requestID and an HRESULT status. Every events method starts
 * with On and receives the native object as its first argument, so the handler can read fresh
 * state from it. Member order is binding, because the runtime maps each member to a vtable slot by
 * position.
 */
namespace MbnApi
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    
    
    /// <summary>
    /// ComImport with the Guid binds this type to the existing native interface of that IID instead
    /// of a managed implementation. InterfaceType 1 is InterfaceIsIUnknown, so calls go straight
    /// through the vtable and the DispId attributes further down play no part in dispatch.
    /// PreserveSig is not set, so a failing native HRESULT is thrown as an exception, and the C#
    /// return value is the native out parameter. Every interface in this namespace repeats this
    /// same attribute set.
    /// </summary>
    [ComImport, Guid("DCBBBAB6-2003-4BBB-AAEE-338E368AF6FA"), TypeLibType(((short)(384))), ComVisible(true), InterfaceType(((short)(1)))]
    public interface IMbnSignal
    {
        /// <summary>
        /// Slot order matters here. Inserting or reordering any member in these interfaces shifts
        /// every later call onto the wrong native method.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        uint GetSignalStrength();

        [MethodImpl(MethodImplOptions.InternalCall)]
        uint GetSignalError();
    }
    
    /// <summary>
    /// Property accessors also take vtable slots in the order they are declared, so both getters
    /// sit before SetSoftwareRadioState.
    /// </summary>
    [ComImport, Guid("DCCCCAB6-201F-4BBB-AAEE-338E368AF6FA"), TypeLibType(((short)(384))), ComVisible(true), InterfaceType(((short)(1)))]
    public interface IMbnRadio
    {
        /// <summary>
        /// Only a getter is declared, so there is no native setter slot, and the software state is
        /// changed through SetSoftwareRadioState instead.
        /// </summary>
        [DispId(((int)(5379)))]
        MBN_RADIO SoftwareRadioState
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [DispId(((int)(5380)))]
        MBN_RADIO HardwareRadioState
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// The call returns once the request is issued, not when the radio has switched. The
        /// requestID is matched by the one passed to
        /// IMbnRadioEvents.OnSetSoftwareRadioStateComplete, whose status reports the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetSoftwareRadioState([In()] MBN_RADIO radioState, out uint requestID);
    }
    
    /// <summary>
    /// This is a callback interface implemented by the code that receives notifications. The
    /// argument is the IMbnSignal to read the current values from.
    /// </summary>
    [ComImport, Guid("DCBBBAB6-2004-4BBB-AAEE-338E368AF6FA"), TypeLibType(((short)(384))), ComVisible(true), InterfaceType(((short)(1)))]
    public interface IMbnSignalEvents
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnSignalStateChange([MarshalAs(UnmanagedType.Interface), In()] IMbnSignal newInterface);
    }
    
    [ComImport, Guid("DCDDDAB6-201F-4BBB-AAEE-338E368AF6FA"), TypeLibType(((short)(384))), ComVisible(true), InterfaceType(((short)(1)))]
    public interface IMbnRadioEvents
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnRadioStateChange([MarshalAs(UnmanagedType.Interface), In()] IMbnRadio newInterface);

        /// <summary>
        /// status is an HRESULT delivered as a plain int (UnmanagedType.Error), so a failure
        /// appears as a negative number rather than as an exception. requestID tells overlapping
        /// SetSoftwareRadioState calls apart.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnSetSoftwareRadioStateComplete([MarshalAs(UnmanagedType.Interface), In()] IMbnRadio newInterface, [In()] uint requestID, [MarshalAs(UnmanagedType.Error), In()] int status);
    }
    
    [ComImport, Guid("DCBBBAB6-2005-4BBB-AAEE-338E368AF6FA"), TypeLibType(((short)(384))), ComVisible(true), InterfaceType(((short)(1)))]
    public interface IMbnPinManager
    {
        /// <summary>
        /// The native SAFEARRAY of IUnknown pointers arrives as an untyped System.Array. Each
        /// element has to be cast to IMbnPin before use.
        /// </summary>
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UNKNOWN, SafeArrayUserDefinedSubType=typeof(IMbnPin))]
        [MethodImpl(MethodImplOptions.InternalCall)]
        Array GetPinList();

        /// <summary>
        /// This is a synchronous lookup of one PIN object by type, and unlike GetPinState it needs
        /// no event.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        IMbnPin GetPin([In()] MBN_PIN_TYPE pinType);

        /// <summary>
        /// The result is delivered only through IMbnPinManagerEvents.OnGetPinStateComplete, which
        /// carries the MBN_PIN_INFO together with this requestID.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetPinState(out uint requestID);
    }
    
    [ComImport, Guid("DCBBBAB6-2006-4BBB-AAEE-338E368AF6FA"), TypeLibType(((short)(384))), ComVisible(true), InterfaceType(((short)(1)))]
    public interface IMbnPinManagerEvents
    {
        /// <summary>
        /// The manager itself is passed in, so the handler can call GetPinList on it directly.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnPinListAvailable([MarshalAs(UnmanagedType.Interface), In()] IMbnPinManager pinManager);

        /// <summary>
        /// MBN_PIN_INFO comes by value here, while IMbnPinEvents receives it by ref. Each form
        /// decides whether the struct crosses as a copy or as a pointer, so both must stay as
        /// declared to match their native signatures.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnGetPinStateComplete([MarshalAs(UnmanagedType.Interface), In()] IMbnPinManager pinManager, [In()] MBN_PIN_INFO pinInfo, [In()] uint requestID, [MarshalAs(UnmanagedType.Error), In()] int status);
    }
    
    /// <summary>
    /// The getters are synchronous reads, and only SetRegisterMode is asynchronous.
    /// </summary>
    [ComImport, Guid("DCBBBAB6-2009-4BBB-AAEE-338E368AF6FA"), TypeLibType(((short)(384))), ComVisible(true), InterfaceType(((short)(1)))]
    public interface IMbnRegistration
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        MBN_REGISTER_STATE GetRegisterState();

        [MethodImpl(MethodImplOptions.InternalCall)]
        MBN_REGISTER_MODE GetRegisterMode();

        /// <summary>
        /// Each BStr return is turned into a managed string and the native BSTR is freed by the
        /// marshaler, so callers hold no native memory.
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        string GetProviderID();

        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        string GetProviderName();

        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        string GetRoamingText();

        [MethodImpl(MethodImplOptions.InternalCall)]
        uint GetAvailableDataClasses();

        [MethodImpl(MethodImplOptions.InternalCall)]
        uint GetCurrentDataClass();

        [MethodImpl(MethodImplOptions.InternalCall)]
        uint GetRegistrationNetworkError();

        [MethodImpl(MethodImplOptions.InternalCall)]
        uint GetPacketAttachNetworkError();

        /// <summary>
        /// providerID is passed as a null-terminated UTF-16 pointer (LPWStr), not a BSTR. The
        /// outcome arrives in IMbnRegistrationEvents.OnSetRegisterModeComplete with the same
        /// requestID.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetRegisterMode([In()] MBN_REGISTER_MODE registerMode, [In(), MarshalAs(UnmanagedType.LPWStr)] string providerID, [In()] uint dataClass, out uint requestID);
    }
    
    /// <summary>
    /// Three of the four callbacks only hand over the IMbnRegistration to re-read.
    /// OnSetRegisterModeComplete alone carries a requestID and status.
    /// </summary>
    [ComImport, Guid("DCBBBAB6-200A-4BBB-AAEE-338E368AF6FA"), TypeLibType(((short)(384))), ComVisible(true), InterfaceType(((short)(1)))]
    public interface IMbnRegistrationEvents
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnRegisterModeAvailable([MarshalAs(UnmanagedType.Interface), In()] IMbnRegistration newInterface);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnRegisterStateChange([MarshalAs(UnmanagedType.Interface), In()] IMbnRegistration newInterface);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnPacketServiceStateChange([MarshalAs(UnmanagedType.Interface), In()] IMbnRegistration newInterface);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnSetRegisterModeComplete([MarshalAs(UnmanagedType.Interface), In()] IMbnRegistration newInterface, [In()] uint requestID, [MarshalAs(UnmanagedType.Error), In()] int status);
    }
    
    /// <summary>
    /// This object is obtained from IMbnSms.GetSmsConfiguration and accepted as input by
    /// IMbnSms.SetSmsConfiguration.
    /// </summary>
    [ComImport, Guid("DCBBBAB6-2012-4BBB-AAEE-338E368AF6FA"), TypeLibType(((short)(384))), ComVisible(true), InterfaceType(((short)(1)))]
    public interface IMbnSmsConfiguration
    {
        /// <summary>
        /// The DispIds here are not ascending (2052, 2054, 2055, 2053). Only declaration order
        /// decides the vtable slots, so SmsFormat stays last even though its DispId is lower.
        /// </summary>
        [DispId(((int)(2052)))]
        string ServiceCenterAddress
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;

            // The getter returns a BSTR but the setter takes an LPWStr. Each accessor marshals
            // according to its own native parameter.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In(), MarshalAs(UnmanagedType.LPWStr)]
            set;
        }

        [DispId(((int)(2054)))]
        uint MaxMessageIndex
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [DispId(((int)(2055)))]
        uint CdmaShortMsgSize
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [DispId(((int)(2053)))]
        MBN_SMS_FORMAT SmsFormat
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;

            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In()]
            set;
        }
    }
    
    /// <summary>
    /// This shares DispIds 2056, 2057 and 2311 with IMbnSmsReadMsgTextCdma for index, status and
    /// Message. The two are still separate interfaces with different GUIDs, so an object is read
    /// through whichever one it supports.
    /// </summary>
    [ComImport, Guid("DCBBBAB6-2013-4BBB-AAEE-338E368AF6FA"), TypeLibType(((short)(384))), ComVisible(true), InterfaceType(((short)(1)))]
    public interface IMbnSmsReadMsgPdu
    {
        [DispId(((int)(2056)))]
        uint index
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [DispId(((int)(2057)))]
        MBN_MSG_STATUS status
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [DispId(((int)(2307)))]
        string PduData
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// The VT_UI1 SAFEARRAY arrives as a System.Array whose elements are bytes.
        /// </summary>
        [DispId(((int)(2311)))]
        Array Message
        {
            [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
    }
    
    [ComImport, Guid("DCBBBAB6-2014-4BBB-AAEE-338E368AF6FA"), TypeLibType(((short)(384))), ComVisible(true), InterfaceType(((short)(1)))]
    public interface IMbnSmsReadMsgTextCdma
    {
        [DispId(((int)(2056)))]
        uint index
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [DispId(((int)(2057)))]
        MBN_MSG_STATUS status
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [DispId(((int)(2309)))]
        string Address
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [DispId(((int)(2310)))]
        string Timestamp
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [DispId(((int)(2312)))]
        MBN_SMS_CDMA_ENCODING EncodingID
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [DispId(((int)(2313)))]
        MBN_SMS_CDMA_LANG LanguageID
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [DispId(((int)(4097)))]
        uint SizeInCharacters
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [DispId(((int)(2311)))]
        Array Message
        {
            [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
    }
    
    /// <summary>
    /// Every method here except GetSmsConfiguration and GetSmsStatus returns a requestID and
    /// completes through a callback on IMbnSmsEvents.
    /// </summary>
    [ComImport, Guid("DCBBBAB6-2015-4BBB-AAEE-338E368AF6FA"), TypeLibType(((short)(384))), ComVisible(true), InterfaceType(((short)(1)))]
    public interface IMbnSms
    {
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        IMbnSmsConfiguration GetSmsConfiguration();

        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetSmsConfiguration([MarshalAs(UnmanagedType.Interface), In()] IMbnSmsConfiguration smsConfiguration, out uint requestID);

        /// <summary>
        /// size is a byte, so at most 255 can be passed. An unchecked cast of 300 to byte silently
        /// becomes 44.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SmsSendPdu([In(), MarshalAs(UnmanagedType.LPWStr)] string PduData, [In()] byte size, out uint requestID);

        /// <summary>
        /// SmsSendPdu, SmsSendCdma and SmsSendCdmaPdu all complete through the single
        /// OnSmsSendComplete callback. The requestID is therefore the only way to tell which send
        /// finished.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SmsSendCdma([In(), MarshalAs(UnmanagedType.LPWStr)] string Address, [In()] MBN_SMS_CDMA_ENCODING encoding, [In()] MBN_SMS_CDMA_LANG language, [In()] uint SizeInCharacters, [In(), MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] Array Message, out uint requestID);

        /// <summary>
        /// Unlike SmsSendPdu, the data goes as a byte SAFEARRAY with no separate size argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SmsSendCdmaPdu([In(), MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] Array Message, out uint requestID);

        /// <summary>
        /// The filter is passed by reference, which means as a pointer to the caller's struct.
        /// Results arrive through OnSmsReadComplete together with this requestID and a moreMsgs
        /// flag.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SmsRead([In()] ref MBN_SMS_FILTER smsFilter, [In()] MBN_SMS_FORMAT SmsFormat, out uint requestID);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void SmsDelete([In()] ref MBN_SMS_FILTER smsFilter, out uint requestID);

        /// <summary>
        /// This is synchronous: the struct is filled through the out pointer in the same call, with
        /// no requestID or event.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetSmsStatus(out MBN_SMS_STATUS_INFO smsStatusInfo);
    }
    
    /// <summary>
    /// Four of these seven callbacks carry a requestID and an HRESULT status.
    /// OnSmsConfigurationChange, OnSmsNewClass0Message and OnSmsStatusChange carry neither.
    /// </summary>
    [ComImport, Guid("DCBBBAB6-2016-4BBB-AAEE-338E368AF6FA"), TypeLibType(((short)(384))), ComVisible(true), InterfaceType(((short)(1)))]
    public interface IMbnSmsEvents
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnSmsConfigurationChange([MarshalAs(UnmanagedType.Interface), In()] IMbnSms sms);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnSetSmsConfigurationComplete([MarshalAs(UnmanagedType.Interface), In()] IMbnSms sms, [In()] uint requestID, [MarshalAs(UnmanagedType.Error), In()] int status);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnSmsSendComplete([MarshalAs(UnmanagedType.Interface), In()] IMbnSms sms, [In()] uint requestID, [MarshalAs(UnmanagedType.Error), In()] int status);

        /// <summary>
        /// readMsgs is a SAFEARRAY of IUnknown pointers. Each element is cast to one of the
        /// read-message interfaces above, a cast that queries the native object and throws
        /// InvalidCastException if the interface is not supported.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnSmsReadComplete([MarshalAs(UnmanagedType.Interface), In()] IMbnSms sms, [In()] MBN_SMS_FORMAT SmsFormat, [In(), MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UNKNOWN)] Array readMsgs, [In()] bool moreMsgs, [In()] uint requestID, [MarshalAs(UnmanagedType.Error), In()] int status);

        /// <summary>
        /// The array has the same layout as in OnSmsReadComplete, but there is no requestID or
        /// status to match against an earlier call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnSmsNewClass0Message([MarshalAs(UnmanagedType.Interface), In()] IMbnSms sms, [In()] MBN_SMS_FORMAT SmsFormat, [In(), MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UNKNOWN)] Array readMsgs);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnSmsDeleteComplete([MarshalAs(UnmanagedType.Interface), In()] IMbnSms sms, [In()] uint requestID, [MarshalAs(UnmanagedType.Error), In()] int status);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnSmsStatusChange([MarshalAs(UnmanagedType.Interface), In()] IMbnSms sms);
    }
    
    [ComImport, Guid("DCBBBAB6-2017-4BBB-AAEE-338E368AF6FA"), TypeLibType(((short)(384))), ComVisible(true), InterfaceType(((short)(1)))]
    public interface IMbnServiceActivation
    {
        /// <summary>
        /// vendorSpecificData is passed as a byte SAFEARRAY and no code here interprets it. The
        /// outcome comes back in IMbnServiceActivationEvents.OnActivationComplete with the same
        /// requestID.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Activate([In(), MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] Array vendorSpecificData, out uint requestID);
    }
    
    [ComImport, Guid("DCBBBAB6-2018-4BBB-AAEE-338E368AF6FA"), TypeLibType(((short)(384))), ComVisible(true), InterfaceType(((short)(1)))]
    public interface IMbnServiceActivationEvents
    {
        /// <summary>
        /// Two error values arrive: status is the HRESULT of the operation, while networkError is a
        /// separate uint. Vendor data can also come back in its own byte SAFEARRAY.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnActivationComplete([MarshalAs(UnmanagedType.Interface), In()] IMbnServiceActivation serviceActivation, [In(), MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UI1)] Array vendorSpecificData, [In()] uint requestID, [MarshalAs(UnmanagedType.Error), In()] int status, [In()] uint networkError);
    }
    
    /// <summary>
    /// All five callbacks share one shape: the IMbnPin acted on, its MBN_PIN_INFO by reference, the
    /// requestID and an HRESULT status. Only which method is called tells which operation finished.
    /// </summary>
    [ComImport, Guid("DCBBBAB6-2008-4BBB-AAEE-338E368AF6FA"), TypeLibType(((short)(384))), ComVisible(true), InterfaceType(((short)(1)))]
    public interface IMbnPinEvents
    {
        /// <summary>
        /// [In] ref means the native side passes a pointer to the struct, and the attribute marks
        /// it as input only to the handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnEnableComplete([MarshalAs(UnmanagedType.Interface), In()] IMbnPin pin, [In()] ref MBN_PIN_INFO pinInfo, [In()] uint requestID, [MarshalAs(UnmanagedType.Error), In()] int status);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnDisableComplete([MarshalAs(UnmanagedType.Interface), In()] IMbnPin pin, [In()] ref MBN_PIN_INFO pinInfo, [In()] uint requestID, [MarshalAs(UnmanagedType.Error), In()] int status);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnEnterComplete([MarshalAs(UnmanagedType.Interface), In()] IMbnPin pin, [In()] ref MBN_PIN_INFO pinInfo, [In()] uint requestID, [MarshalAs(UnmanagedType.Error), In()] int status);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnChangeComplete([MarshalAs(UnmanagedType.Interface), In()] IMbnPin pin, [In()] ref MBN_PIN_INFO pinInfo, [In()] uint requestID, [MarshalAs(UnmanagedType.Error), In()] int status);

        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnUnblockComplete([MarshalAs(UnmanagedType.Interface), In()] IMbnPin pin, [In()] ref MBN_PIN_INFO pinInfo, [In()] uint requestID, [MarshalAs(UnmanagedType.Error), In()] int status);
    }
}
