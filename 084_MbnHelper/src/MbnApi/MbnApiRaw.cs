/*
 * Declares managed bindings for the Windows Mobile Broadband COM interfaces: interface managers,
 * per-interface objects, multi-carrier views, PINs, device services and their event callbacks.
 * Each interface is IUnknown-based, so the runtime binds each member to a native vtable slot by
 * its position in the declaration, not by its name. Reordering, inserting or removing a member
 * makes calls reach the wrong native function without any error. No method has a managed body, so
 * every call crosses into native code. Request-style methods hand back a request ID at once, and
 * completion callbacks such as OnScanNetworkComplete carry a request ID and a status so each
 * result can be paired with its call.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace MbnApi
{
    /// <summary>
    /// Callback interface for device-service work. Native code calls it on whatever managed object
    /// implements it. The Complete methods report an earlier request identified by requestID.
    /// OnEventNotification, OnReadData and OnInterfaceStateChange carry no request ID.
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("0A900C19-6824-4E97-B76E-CF239D0CA642")]
    [ComVisible(true)]
    public interface IMbnDeviceServicesEvents
    {
        /// <summary>
        /// status is marshalled as UnmanagedType.Error, so the native HRESULT arrives as a plain
        /// int and no exception is raised; under HRESULT rules a negative value means failure.
        /// commandIDList is a safe array of 32-bit unsigned IDs.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnQuerySupportedCommandsComplete([In, MarshalAs(UnmanagedType.Interface)] IMbnDeviceService deviceService, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI4)] Array commandIDList, [In, MarshalAs(UnmanagedType.Error)] int status, [In] uint requestID);
        /// <summary>
        /// In this interface status comes before requestID, which is the reverse of the order in
        /// IMbnInterfaceEvents. The order must match the native signature, or the two values arrive
        /// swapped.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnOpenCommandSessionComplete([In, MarshalAs(UnmanagedType.Interface)] IMbnDeviceService deviceService, [In, MarshalAs(UnmanagedType.Error)] int status, [In] uint requestID);
        /// <summary>
        /// Same shape as OnOpenCommandSessionComplete, with the same status-then-requestID order.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnCloseCommandSessionComplete([In, MarshalAs(UnmanagedType.Interface)] IMbnDeviceService deviceService, [In, MarshalAs(UnmanagedType.Error)] int status, [In] uint requestID);
        /// <summary>
        /// The response carries a responseID and a byte safe array (VT_UI1) that callers decode
        /// themselves, followed by the raw HRESULT and the request ID.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnSetCommandComplete([In, MarshalAs(UnmanagedType.Interface)] IMbnDeviceService deviceService, [In] uint responseID, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] Array deviceServiceData, [In, MarshalAs(UnmanagedType.Error)] int status, [In] uint requestID);
        /// <summary>
        /// Same parameter layout as OnSetCommandComplete. A swapped slot order between the two
        /// would deliver query results to the set handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnQueryCommandComplete([In, MarshalAs(UnmanagedType.Interface)] IMbnDeviceService deviceService, [In] uint responseID, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] Array deviceServiceData, [In, MarshalAs(UnmanagedType.Error)] int status, [In] uint requestID);
        /// <summary>
        /// eventID names the notification and deviceServiceData holds its bytes. With no request ID
        /// or status, this call cannot be tied back to any earlier request.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnEventNotification([In, MarshalAs(UnmanagedType.Interface)] IMbnDeviceService deviceService, [In] uint eventID, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] Array deviceServiceData);
        /// <summary>
        /// Data-session callbacks follow the command-session pattern: the service object, a raw
        /// HRESULT, then the request ID.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnOpenDataSessionComplete([In, MarshalAs(UnmanagedType.Interface)] IMbnDeviceService deviceService, [In, MarshalAs(UnmanagedType.Error)] int status, [In] uint requestID);
        /// <summary>
        /// Same layout as OnOpenDataSessionComplete.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnCloseDataSessionComplete([In, MarshalAs(UnmanagedType.Interface)] IMbnDeviceService deviceService, [In, MarshalAs(UnmanagedType.Error)] int status, [In] uint requestID);
        /// <summary>
        /// Reports only the status of a write; no data comes back with it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnWriteDataComplete([In, MarshalAs(UnmanagedType.Interface)] IMbnDeviceService deviceService, [In, MarshalAs(UnmanagedType.Error)] int status, [In] uint requestID);
        /// <summary>
        /// Incoming data is a byte safe array with no request ID or status attached.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnReadData([In, MarshalAs(UnmanagedType.Interface)] IMbnDeviceService deviceService, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] Array deviceServiceData);
        /// <summary>
        /// Identifies the interface by a BStr string rather than by a service object, which is the
        /// same string kind GetDeviceServicesContext accepts.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnInterfaceStateChange([In, MarshalAs(UnmanagedType.BStr)] string InterfaceID, [In] MBN_DEVICE_SERVICES_INTERFACE_STATE stateChange);
    }
    /// <summary>
    /// Entry point to device services: a network interface ID string yields the context used to
    /// enumerate and open services.
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("20A26258-6811-4478-AC1D-13324E45E41C")]
    [ComVisible(true)]
    public interface IMbnDeviceServicesManager
    {
        /// <summary>
        /// The method does not use PreserveSig, so a failing native HRESULT surfaces as a
        /// COMException, and the native out pointer becomes the return value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IMbnDeviceServicesContext GetDeviceServicesContext([In, MarshalAs(UnmanagedType.BStr)] string networkInterfaceID);
    }
    /// <summary>
    /// Callbacks for a single mobile broadband interface. The change notifications pass the
    /// interface object itself, so the receiver reads the new values back through the IMbnInterface
    /// getters.
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("DCBBBAB6-2002-4BBB-AAEE-338E368AF6FA")]
    [ComVisible(true)]
    public interface IMbnInterfaceEvents
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnInterfaceCapabilityAvailable([In, MarshalAs(UnmanagedType.Interface)] IMbnInterface newInterface);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnSubscriberInformationChange([In, MarshalAs(UnmanagedType.Interface)] IMbnInterface newInterface);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnReadyStateChange([In, MarshalAs(UnmanagedType.Interface)] IMbnInterface newInterface);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnEmergencyModeChange([In, MarshalAs(UnmanagedType.Interface)] IMbnInterface newInterface);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnHomeProviderAvailable([In, MarshalAs(UnmanagedType.Interface)] IMbnInterface newInterface);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnPreferredProvidersChange([In, MarshalAs(UnmanagedType.Interface)] IMbnInterface newInterface);
        /// <summary>
        /// Completion for IMbnInterface.SetPreferredProviders, paired by the requestID that call
        /// returned. In this interface requestID comes before status.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnSetPreferredProvidersComplete([In, MarshalAs(UnmanagedType.Interface)] IMbnInterface newInterface, [In] uint requestID, [In, MarshalAs(UnmanagedType.Error)] int status);
        /// <summary>
        /// Completion for IMbnInterface.ScanNetwork, paired by requestID; status is the raw HRESULT
        /// as an int.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnScanNetworkComplete([In, MarshalAs(UnmanagedType.Interface)] IMbnInterface newInterface, [In] uint requestID, [In, MarshalAs(UnmanagedType.Error)] int status);
    }
    /// <summary>
    /// Callbacks for the multi-carrier view. OnPreferredProvidersChange and OnScanNetworkComplete
    /// share names with IMbnInterfaceEvents, but they occupy slots on a separate interface with a
    /// different parameter type.
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("DCDDDAB6-2021-4BBB-AAEE-338E368AF6FA")]
    [ComVisible(true)]
    public interface IMbnMultiCarrierEvents
    {
        /// <summary>
        /// Completion for IMbnMultiCarrier.SetHomeProvider, paired by requestID, with requestID
        /// before status.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnSetHomeProviderComplete([In, MarshalAs(UnmanagedType.Interface)] IMbnMultiCarrier mbnInterface, [In] uint requestID, [In, MarshalAs(UnmanagedType.Error)] int status);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnCurrentCellularClassChange([In, MarshalAs(UnmanagedType.Interface)] IMbnMultiCarrier mbnInterface);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnPreferredProvidersChange([In, MarshalAs(UnmanagedType.Interface)] IMbnMultiCarrier mbnInterface);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnScanNetworkComplete([In, MarshalAs(UnmanagedType.Interface)] IMbnMultiCarrier mbnInterface, [In] uint requestID, [In, MarshalAs(UnmanagedType.Error)] int status);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnInterfaceCapabilityChange([In, MarshalAs(UnmanagedType.Interface)] IMbnMultiCarrier mbnInterface);
    }
    /// <summary>
    /// Arrival and removal notifications. Each passes the affected IMbnInterface, so a handler can
    /// read its InterfaceID to match it against interfaces it already holds.
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("DCBBBAB6-201C-4BBB-AAEE-338E368AF6FA")]
    [ComVisible(true)]
    public interface IMbnInterfaceManagerEvents
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnInterfaceArrival([In, MarshalAs(UnmanagedType.Interface)] IMbnInterface newInterface);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void OnInterfaceRemoval([In, MarshalAs(UnmanagedType.Interface)] IMbnInterface oldInterface);
    }
    /// <summary>
    /// Per-interface object returned by IMbnInterfaceManager. Its getters return values directly,
    /// while ScanNetwork and SetPreferredProviders only return a request ID and report their
    /// outcome through IMbnInterfaceEvents.
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("DCBBBAB6-2001-4BBB-AAEE-338E368AF6FA")]
    [ComVisible(true)]
    public interface IMbnInterface
    {
        /// <summary>
        /// DispId is used only by IDispatch callers; for this IUnknown interface the property
        /// getter's position in the declaration is what binds it. The ID comes back as a BStr.
        /// </summary>
        [DispId(5134)]
        string InterfaceID { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        MBN_INTERFACE_CAPS GetInterfaceCapability();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IMbnSubscriberInformation GetSubscriberInformation();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        MBN_READY_STATE GetReadyState();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool InEmergencyMode();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        MBN_PROVIDER GetHomeProvider();
        /// <summary>
        /// Returns a safe array of MBN_PROVIDER records. The runtime converts each record, so the
        /// elements of the Array are MBN_PROVIDER values that callers cast.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_RECORD, SafeArrayUserDefinedSubType = typeof(MBN_PROVIDER))]
        Array GetPreferredProviders();
        /// <summary>
        /// Sends the list as the same MBN_PROVIDER record array and returns a requestID
        /// immediately; OnSetPreferredProvidersComplete reports the outcome.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void SetPreferredProviders([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_RECORD, SafeArrayUserDefinedSubType = typeof(MBN_PROVIDER))] Array preferredProviders, out uint requestID);
        /// <summary>
        /// Besides the MBN_PROVIDER record array, it returns an unsigned value through the out
        /// parameter age.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_RECORD, SafeArrayUserDefinedSubType = typeof(MBN_PROVIDER))]
        Array GetVisibleProviders(out uint age);
        /// <summary>
        /// Starts a scan and returns only a request ID; OnScanNetworkComplete later reports the
        /// status.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void ScanNetwork(out uint requestID);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IMbnConnection GetConnection();
    }
    /// <summary>
    /// Mirrors parts of IMbnInterface but uses MBN_PROVIDER2 records, so arrays from it must be
    /// cast to MBN_PROVIDER2, not MBN_PROVIDER.
    /// </summary>
    [ComImport]
    [Guid("DCBBBAB6-2020-4BBB-AAEE-338E368AF6FA")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    public interface IMbnMultiCarrier
    {
        /// <summary>
        /// The provider is passed by reference and marked In, so native code reads the struct
        /// through a pointer. The request ID pairs with OnSetHomeProviderComplete.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void SetHomeProvider([In] ref MBN_PROVIDER2 homeProvider, out uint requestID);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_RECORD, SafeArrayUserDefinedSubType = typeof(MBN_PROVIDER2))]
        Array GetPreferredProviders();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_RECORD, SafeArrayUserDefinedSubType = typeof(MBN_PROVIDER2))]
        Array GetVisibleProviders(out uint age);
        /// <summary>
        /// Unlike its neighbours, this Array return carries no MarshalAs element subtype, so
        /// callers should check element types at runtime before casting.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        Array GetSupportedCellularClasses();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        MBN_CELLULAR_CLASS GetCurrentCellularClass();
        /// <summary>
        /// Completion arrives on IMbnMultiCarrierEvents.OnScanNetworkComplete with the same
        /// requestID.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void ScanNetwork(out uint requestID);
    }
    /// <summary>
    /// Describes a single PIN through read-only properties. Every operation passes its strings as
    /// LPWStr and returns a request ID instead of a result.
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("DCBBBAB6-2007-4BBB-AAEE-338E368AF6FA")]
    [ComVisible(true)]
    public interface IMbnPin
    {
        /// <summary>
        /// The DispIds here are not in member order; as with the rest of this interface, binding
        /// follows declaration position.
        /// </summary>
        [DispId(1032)]
        MBN_PIN_TYPE pinType { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; }
        [DispId(782)]
        MBN_PIN_FORMAT PinFormat { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; }
        /// <summary>
        /// PinLengthMin and PinLengthMax are unsigned counts that the native object reports.
        /// </summary>
        [DispId(1027)]
        uint PinLengthMin { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; }
        [DispId(1026)]
        uint PinLengthMax { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; }
        [DispId(1030)]
        MBN_PIN_MODE PinMode { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; }
        /// <summary>
        /// Enable, Disable and Enter each take the current PIN string and return a request ID
        /// without waiting for the outcome.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Enable([In, MarshalAs(UnmanagedType.LPWStr)] string pin, out uint requestID);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Disable([In, MarshalAs(UnmanagedType.LPWStr)] string pin, out uint requestID);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Enter([In, MarshalAs(UnmanagedType.LPWStr)] string pin, out uint requestID);
        /// <summary>
        /// Change needs both the current PIN and the new one.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Change([In, MarshalAs(UnmanagedType.LPWStr)] string pin, [In, MarshalAs(UnmanagedType.LPWStr)] string newPin, out uint requestID);
        /// <summary>
        /// Unblock takes the puk string followed by the new PIN, in that parameter order.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Unblock([In, MarshalAs(UnmanagedType.LPWStr)] string puk, [In, MarshalAs(UnmanagedType.LPWStr)] string newPin, out uint requestID);
        /// <summary>
        /// Returns the IMbnPinManager this PIN belongs to.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IMbnPinManager GetPinManager();
    }
    /// <summary>
    /// Device-services context for a single network interface, obtained from
    /// IMbnDeviceServicesManager.
    /// </summary>
    [ComImport]
    [Guid("FC5AC347-1592-4068-80BB-6A57580150D8")]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    public interface IMbnDeviceServicesContext
    {
        /// <summary>
        /// Returns a safe array of MBN_DEVICE_SERVICE records that callers cast element by element.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_RECORD, SafeArrayUserDefinedSubType = typeof(MBN_DEVICE_SERVICE))]
        Array EnumerateDeviceServices();
        /// <summary>
        /// The service ID is passed as a BStr. The returned object is the same IMbnDeviceService
        /// type that the IMbnDeviceServicesEvents callbacks receive.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IMbnDeviceService GetDeviceService([In, MarshalAs(UnmanagedType.BStr)] string DeviceServiceID);
        /// <summary>
        /// MaxCommandSize and MaxDataSize are unsigned sizes that the native context reports as
        /// read-only properties.
        /// </summary>
        [DispId(8196)]
        uint MaxCommandSize { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; }
        [DispId(8197)]
        uint MaxDataSize { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; }
    }
    /// <summary>
    /// Top-level manager for mobile broadband interfaces. GetInterface looks up one interface,
    /// while GetInterfaces returns every interface the native side reports.
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FOleAutomation)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("DCBBBAB6-201B-4BBB-AAEE-338E368AF6FA")]
    [ComVisible(true)]
    public interface IMbnInterfaceManager
    {
        /// <summary>
        /// Takes the ID as LPWStr, while IMbnDeviceServicesManager takes a BStr. Each marshalling
        /// kind must match its native parameter, or the string is read with the wrong layout.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IMbnInterface GetInterface([In, MarshalAs(UnmanagedType.LPWStr)] string InterfaceID);
        /// <summary>
        /// Returns a safe array of IUnknown pointers (VT_UNKNOWN). Each element comes back as a
        /// runtime wrapper object that callers cast to IMbnInterface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UNKNOWN, SafeArrayUserDefinedSubType = typeof(IMbnInterface))]
        Array GetInterfaces();
    }
}
