/*
 * Declares COM interop types: three manager classes whose extern methods the runtime forwards to
 * the COM object registered under each class GUID, an SMS constants enum, two hidden structs and
 * the record that COM connection points use. Callers create a manager, query its interfaces or
 * profiles, and subscribe to events by passing an event interface IID to FindConnectionPoint, then
 * advising a sink on the connection point it returns.
 */
namespace MbnApi
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// Creating this class with new activates the COM object registered under the GUID;
    /// ClassInterfaceType.None exposes no generated class interface, so calls go through the listed
    /// interfaces.
    /// </summary>
    [ComImport, Guid("BDFEE05A-4418-11DD-90ED-001C257CCFF1"), TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None), ComVisible(true)]
    public class MbnConnectionProfileManagerClass : IConnectionPointContainer, MbnConnectionProfileManager, IMbnConnectionProfileManager
    {
        /// <summary>
        /// InternalCall with MethodCodeType.Runtime gives these methods no managed body; the
        /// runtime dispatches each call to the matching COM interface method.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void EnumConnectionPoints([Out, MarshalAs(UnmanagedType.Interface)] out IEnumConnectionPoints ppEnum);
        /// <summary>
        /// riid is the IID of the event sink interface; ppCP receives that interface's connection
        /// point, on which a sink is then advised.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void FindConnectionPoint([In] ref Guid riid, [Out, MarshalAs(UnmanagedType.Interface)] out IConnectionPoint ppCP);
        /// <summary>
        /// The native SAFEARRAY of IUnknown pointers arrives as a plain Array, so each element must
        /// be cast to IMbnConnectionProfile before use.
        /// </summary>
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UNKNOWN, SafeArrayUserDefinedSubType=typeof(IMbnConnectionProfile))]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern Array GetConnectionProfiles([MarshalAs(UnmanagedType.Interface), In] IMbnInterface mbnInterface);
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern IMbnConnectionProfile GetConnectionProfile([In, MarshalAs(UnmanagedType.Interface)] IMbnInterface mbnInterface, [In, MarshalAs(UnmanagedType.LPWStr)] string ProfileName);
        /// <summary>
        /// xmlProfile is passed as a null-terminated UTF-16 string (LPWStr) for the duration of the
        /// call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void CreateConnectionProfile([In, MarshalAs(UnmanagedType.LPWStr)] string xmlProfile);
    }
    
    [ComImport, Guid("2269DAA3-2A9F-4165-A501-CE00A6F7A75B"), TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None), ComVisible(true)]
    public class MbnDeviceServicesManagerClass : IConnectionPointContainer, MbnDeviceServicesManager, IMbnDeviceServicesManager
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void EnumConnectionPoints([MarshalAs(UnmanagedType.Interface), Out] out IEnumConnectionPoints ppEnum);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void FindConnectionPoint([In] ref Guid riid, [Out, MarshalAs(UnmanagedType.Interface)] out IConnectionPoint ppCP);
        /// <summary>
        /// Unlike the other string parameters in these classes, networkInterfaceID is marshaled as
        /// a BSTR, a length-prefixed string the marshaler allocates and frees around the call.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern IMbnDeviceServicesContext GetDeviceServicesContext([In, MarshalAs(UnmanagedType.BStr)] string networkInterfaceID);
    }
    
    [ComImport, Guid("BDFEE05B-4418-11DD-90ED-001C257CCFF1"), TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None), ComVisible(true)]
    public class MbnInterfaceManagerClass : IConnectionPointContainer, MbnInterfaceManager, IMbnInterfaceManager
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void EnumConnectionPoints([MarshalAs(UnmanagedType.Interface), Out] out IEnumConnectionPoints ppEnum);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void FindConnectionPoint([In] ref Guid riid, [Out, MarshalAs(UnmanagedType.Interface)] out IConnectionPoint ppCP);
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern IMbnInterface GetInterface([MarshalAs(UnmanagedType.LPWStr), In] string InterfaceID);
        /// <summary>
        /// Same SAFEARRAY handling as GetConnectionProfiles: elements come back untyped and must be
        /// cast to IMbnInterface.
        /// </summary>
        [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_UNKNOWN, SafeArrayUserDefinedSubType=typeof(IMbnInterface))]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern Array GetInterfaces();
    }
    
    [ComVisible(true), Guid("130C65D3-BDD3-11DC-A8A8-001321F1405F")]
    public enum WWAEXT_SMS_CONSTANTS
    {
        /// <summary>
        /// MBN_MESSAGE_INDEX_NONE and MBN_CDMA_SHORT_MSG_SIZE_UNKNOWN share 0, so ToString on a
        /// zero value may give either name; compare numerically instead.
        /// </summary>
        MBN_MESSAGE_INDEX_NONE = 0,
        MBN_CDMA_SHORT_MSG_SIZE_UNKNOWN = 0,
        MBN_CDMA_SHORT_MSG_SIZE_MAX = 160,
    }

    /// <summary>
    /// Pack=4 caps field alignment at four bytes; FHidden keeps the type out of type-library
    /// browsing.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden), StructLayout(LayoutKind.Sequential, Pack=4), ComVisible(true)]
    public struct __DummyPinType__
    {
        public uint pinType;
    }

    /// <summary>
    /// Every field here names one enum type and nothing else; the struct is hidden and packed like
    /// the one above.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4), ComVisible(true), TypeLibType(TypeLibTypeFlags.FHidden)]
    public struct __mbnapi_ReferenceRemainingTypes__
    {
        public MBN_BAND_CLASS bandClass;
        public MBN_CONTEXT_CONSTANTS contextConstants;
        public MBN_CTRL_CAPS ctrlCaps;
        public MBN_DATA_CLASS dataClass;
        public MBN_INTERFACE_CAPS_CONSTANTS interfaceCapsConstants;
        public MBN_PIN_CONSTANTS pinConstants;
        public MBN_PROVIDER_CONSTANTS providerConstants;
        public MBN_PROVIDER_STATE providerState;
        public MBN_REGISTRATION_CONSTANTS registrationConstants;
        public MBN_SIGNAL_CONSTANTS signalConstants;
        public MBN_SMS_CAPS smsCaps;
        public MBN_SMS_CONSTANTS smsConstants;
        /// <summary>
        /// ComAliasName records that this field's type maps to the type-library alias
        /// MbnApi.WWAEXT_SMS_CONSTANTS.
        /// </summary>
        [ComAliasName("MbnApi.WWAEXT_SMS_CONSTANTS")]
        public WWAEXT_SMS_CONSTANTS wwaextSmsConstants;
        public MBN_SMS_STATUS_FLAG smsStatusFlag;
    }

    /// <summary>
    /// Mirrors the COM CONNECTDATA record: pUnk is an advised sink and dwCookie the token Advise
    /// returned for it, which Unadvise needs to detach that sink.
    /// </summary>
    [ComVisible(true), StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct tagCONNECTDATA
    {
        [MarshalAs(UnmanagedType.IUnknown)]
        public object pUnk;
        public uint dwCookie;
    }
}
