/*
 * Declares the managed side of Windows Mobile Broadband COM interfaces, enums, structs and a
 * creatable class so managed code can call the native service through COM interop.
 * MbnConnectionManagerClass is the object code instantiates. Its connection methods hand out
 * further COM interfaces, and its connection-point methods let a managed sink, such as an
 * IMbnVendorSpecificEvents implementation, be attached for callbacks. Structs cross the boundary
 * field by field, with strings as BSTRs, while the enums supply the integer values those structs
 * and calls carry. Each declaration mirrors a native layout, so member order, enum values and
 * field types must stay exactly as the native side expects.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MbnApi
{
  /// <summary>
  /// Bound by its IID to a native IUnknown-based interface, so the runtime calls the getters
  /// through vtable slots in declaration order; reordering or inserting members would call the
  /// wrong native slot. Each string getter returns a BSTR that the marshaler converts to a managed
  /// string.
  /// </summary>
  [ComImport, Guid("459ECC43-BCF5-11DC-A8A8-001321F1405F"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible), ComVisible(true)]
  public interface IMbnSubscriberInformation
  {
    [DispId(1294)]
    string SubscriberID { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }

    [DispId(1295)]
    string SimIccID { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }

    /// <summary>
    /// Arrives as a SAFEARRAY of BSTRs exposed as an untyped System.Array. Callers must cast or
    /// enumerate its elements as strings and should allow for an array with no elements.
    /// </summary>
    [DispId(1537)]
    Array TelephoneNumbers { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] get; }
  }

  /// <summary>
  /// The native side calls these methods, so a managed class implementing this interface is what
  /// gets registered through a connection point. Both methods receive the operation object and the
  /// payload as a SAFEARRAY of unsigned bytes, which arrives as an Array of byte.
  /// </summary>
  [ComImport, ComVisible(true), Guid("DCBBBAB6-201A-4BBB-AAEE-338E368AF6FA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible)]
  public interface IMbnVendorSpecificEvents
  {
    [MethodImpl(MethodImplOptions.InternalCall)]
    void OnEventNotification([In, MarshalAs(UnmanagedType.Interface)] IMbnVendorSpecificOperation vendorOperation, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] Array vendorSpecificData);

    /// <summary>
    /// Carries a uint requestID of the same type that SetVendorSpecific returns through its out
    /// parameter, so a handler can pair a completion with the request that started it.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    void OnSetVendorSpecificComplete([In, MarshalAs(UnmanagedType.Interface)] IMbnVendorSpecificOperation vendorOperation, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] Array vendorSpecificData, [In] uint requestID);
  }

  [ComImport, ComVisible(true), Guid("DCBBBAB6-2019-4BBB-AAEE-338E368AF6FA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FNonExtensible)]
  public interface IMbnVendorSpecificOperation
  {
    /// <summary>
    /// The payload is marshaled as a SAFEARRAY of VT_UI1, so the Array passed should be a byte
    /// array; the identifier for the request is written to requestID.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    void SetVendorSpecific([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] Array vendorSpecificData, out uint requestID);
  }

  /// <summary>
  /// Members without explicit values are numbered from zero in declaration order: NONE is 0 and
  /// DEACTIVATING is 4. Inserting or reordering members would shift every later value away from
  /// what the native side uses. The same holds for every implicitly numbered enum here.
  /// </summary>
  [Guid("EFB7C00D-BDCD-11DC-A8A8-001321F1405F"), ComVisible(true)]
  public enum MBN_ACTIVATION_STATE
  {
    MBN_ACTIVATION_STATE_NONE,
    MBN_ACTIVATION_STATE_ACTIVATED,
    MBN_ACTIVATION_STATE_ACTIVATING,
    MBN_ACTIVATION_STATE_DEACTIVATED,
    MBN_ACTIVATION_STATE_DEACTIVATING,
  }

  [Guid("E24B42EF-BDCD-11DC-A8A8-001321F1405F"), ComVisible(true)]
  public enum MBN_AUTH_PROTOCOL
  {
    MBN_AUTH_PROTOCOL_NONE,
    MBN_AUTH_PROTOCOL_PAP,
    MBN_AUTH_PROTOCOL_CHAP,
    MBN_AUTH_PROTOCOL_MSCHAPV2,
  }

  /// <summary>
  /// Each named band is a single bit, so values combine with bitwise OR. For example, BAND_CLASS_I
  /// | BAND_CLASS_II gives 6, and a combined value is tested with a mask such as (value &amp; 4) !=
  /// 0.
  /// </summary>
  [Guid("5DB6A98B-BDC5-11DC-A8A8-001321F1405F"), ComVisible(true)]
  public enum MBN_BAND_CLASS
  {
    MBN_BAND_CLASS_NONE = 0,
    MBN_BAND_CLASS_0 = 1,
    MBN_BAND_CLASS_I = 2,
    MBN_BAND_CLASS_II = 4,
    MBN_BAND_CLASS_III = 8,
    MBN_BAND_CLASS_IV = 16,
    MBN_BAND_CLASS_V = 32,
    MBN_BAND_CLASS_VI = 64,
    MBN_BAND_CLASS_VII = 128,
    MBN_BAND_CLASS_VIII = 256,
    MBN_BAND_CLASS_IX = 512,
    MBN_BAND_CLASS_X = 1024,
    MBN_BAND_CLASS_XI = 2048,
    MBN_BAND_CLASS_XII = 4096,
    MBN_BAND_CLASS_XIII = 8192,
    MBN_BAND_CLASS_XIV = 16384,
    MBN_BAND_CLASS_XV = 32768,
    MBN_BAND_CLASS_XVI = 65536,
    MBN_BAND_CLASS_XVII = 131072,
    /// <summary>
    /// int.MinValue has the bit pattern 0x80000000, the top bit of the 32-bit value. The literal
    /// 0x80000000 is a uint in C# and would not fit this int-based enum without an unchecked cast.
    /// </summary>
    MBN_BAND_CLASS_CUSTOM = int.MinValue,
  }

  [Guid("DCBBBAB6-6002-4BBB-AAEE-338E368AF6FA"), ComVisible(true)]
  public enum MBN_CELLULAR_CLASS
  {
    MBN_CELLULAR_CLASS_NONE = 0,
    MBN_CELLULAR_CLASS_GSM = 1,
    MBN_CELLULAR_CLASS_CDMA = 2,
  }

  [Guid("E6A360B9-BDCD-11DC-A8A8-001321F1405F"), ComVisible(true)]
  public enum MBN_COMPRESSION
  {
    MBN_COMPRESSION_NONE,
    MBN_COMPRESSION_ENABLE,
  }

  [Guid("F601E1EB-BDCD-11DC-A8A8-001321F1405F"), ComVisible(true)]
  public enum MBN_CONNECTION_MODE
  {
    MBN_CONNECTION_MODE_PROFILE,
    MBN_CONNECTION_MODE_TMP_PROFILE,
  }

  /// <summary>
  /// Sequential layout with 4-byte packing makes the managed field order and sizes define the
  /// native struct layout, so fields must not be reordered, retyped or removed. The three strings
  /// are marshaled as BSTR pointers, not inline character buffers.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 4), Guid("FE1F7B6F-BDCD-11DC-A8A8-001321F1405F"), ComVisible(true)]
  public struct MBN_CONTEXT
  {
    /// <summary>
    /// Unsigned 32-bit. A signed constant such as MBN_CONTEXT_ID_APPEND (-1) stored here needs an
    /// unchecked cast and reads back as 4294967295.
    /// </summary>
    public uint contextID;
    public MBN_CONTEXT_TYPE contextType;
    [MarshalAs(UnmanagedType.BStr)]
    public string accessString;
    [MarshalAs(UnmanagedType.BStr)]
    public string userName;
    [MarshalAs(UnmanagedType.BStr)]
    public string password;
    public MBN_COMPRESSION compression;
    public MBN_AUTH_PROTOCOL authType;
  }

  /// <summary>
  /// Nothing in these declarations ties these lengths to the BSTR fields of MBN_CONTEXT, so any
  /// limit must be checked by the code that fills them.
  /// </summary>
  [Guid("0E62803F-BDD0-11DC-A8A8-001321F1405F"), ComVisible(true)]
  public enum MBN_CONTEXT_CONSTANTS
  {
    MBN_ACCESSSTRING_LEN = 100,
    MBN_USERNAME_LEN = 255,
    MBN_PASSWORD_LEN = 255,
    MBN_CONTEXT_ID_APPEND = -1,
  }

  [Guid("EB4731EB-BDCD-11DC-A8A8-001321F1405F"), ComVisible(true)]
  public enum MBN_CONTEXT_TYPE
  {
    MBN_CONTEXT_TYPE_NONE,
    MBN_CONTEXT_TYPE_INTERNET,
    MBN_CONTEXT_TYPE_VPN,
    MBN_CONTEXT_TYPE_VOICE,
    MBN_CONTEXT_TYPE_VIDEO_SHARE,
    MBN_CONTEXT_TYPE_CUSTOM,
    MBN_CONTEXT_TYPE_PURCHASE,
  }

  [Guid("2308C1F7-BDC8-11DC-A8A8-001321F1405F"), ComVisible(true)]
  public enum MBN_CTRL_CAPS
  {
    MBN_CTRL_CAPS_NONE = 0,
    MBN_CTRL_CAPS_REG_MANUAL = 1,
    MBN_CTRL_CAPS_HW_RADIO_SWITCH = 2,
    MBN_CTRL_CAPS_CDMA_MOBILE_IP = 4,
    MBN_CTRL_CAPS_CDMA_SIMPLE_IP = 8,
    MBN_CTRL_CAPS_PROTECT_UNIQUEID = 16,
    MBN_CTRL_CAPS_MODEL_MULTI_CARRIER = 32,
    MBN_CTRL_CAPS_USSD = 64,
    MBN_CTRL_CAPS_MULTI_MODE = 128,
  }

  /// <summary>
  /// Bit flags. The first group uses bits 0 to 5 (values 1 to 32) and the second starts at bit 16
  /// (65536), leaving bits 6 to 15 unassigned. For example, GPRS | EDGE | UMTS is 7.
  /// </summary>
  [Guid("83A34F4C-BDC4-11DC-A8A8-001321F1405F"), ComVisible(true)]
  public enum MBN_DATA_CLASS
  {
    MBN_DATA_CLASS_NONE = 0,
    MBN_DATA_CLASS_GPRS = 1,
    MBN_DATA_CLASS_EDGE = 2,
    MBN_DATA_CLASS_UMTS = 4,
    MBN_DATA_CLASS_HSDPA = 8,
    MBN_DATA_CLASS_HSUPA = 16,
    MBN_DATA_CLASS_LTE = 32,
    MBN_DATA_CLASS_1XRTT = 65536,
    MBN_DATA_CLASS_1XEVDO = 131072,
    MBN_DATA_CLASS_1XEVDO_REVA = 262144,
    MBN_DATA_CLASS_1XEVDV = 524288,
    MBN_DATA_CLASS_3XRTT = 1048576,
    MBN_DATA_CLASS_1XEVDO_REVB = 2097152,
    MBN_DATA_CLASS_UMB = 4194304,
    MBN_DATA_CLASS_CUSTOM = int.MinValue,
  }

  /// <summary>
  /// The two trailing fields are 16-bit shorts rather than bool, so they take two bytes each. A
  /// bool field in a struct would marshal by default as a 4-byte Win32 BOOL and break the layout.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 4), Guid("60436154-3466-48A4-82E2-9A461527A8C5"), ComVisible(true)]
  public struct MBN_DEVICE_SERVICE
  {
    [MarshalAs(UnmanagedType.BStr)]
    public string DeviceServiceID;
    public short dataWriteSupported;
    public short dataReadSupported;
  }

  [Guid("386077A0-275B-45B6-9B32-C343A6749E86"), ComVisible(true)]
  public enum MBN_DEVICE_SERVICES_INTERFACE_STATE
  {
    MBN_DEVICE_SERVICES_CAPABLE_INTERFACE_ARRIVAL,
    MBN_DEVICE_SERVICES_CAPABLE_INTERFACE_REMOVAL,
  }

  [Guid("0D17D0A2-B2AA-4B34-8655-C2F7F9217473"), ComVisible(true)]
  public enum MBN_DEVICE_SERVICE_SESSIONS_STATE
  {
    MBN_DEVICE_SERVICE_SESSIONS_RESTORED,
  }

  /// <summary>
  /// Several capability fields are plain uint rather than enum-typed. A value with the top bit set
  /// reads as 2147483648, and converting it to an int-based enum such as MBN_DATA_CLASS needs an
  /// unchecked cast.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 4), Guid("CD1A4B17-BDC9-11DC-A8A8-001321F1405F"), ComVisible(true)]
  public struct MBN_INTERFACE_CAPS
  {
    public MBN_CELLULAR_CLASS cellularClass;
    public MBN_VOICE_CLASS voiceClass;
    public uint dataClass;
    [MarshalAs(UnmanagedType.BStr)]
    public string customDataClass;
    public uint gsmBandClass;
    public uint cdmaBandClass;
    [MarshalAs(UnmanagedType.BStr)]
    public string customBandClass;
    public uint smsCaps;
    public uint controlCaps;
    [MarshalAs(UnmanagedType.BStr)]
    public string deviceID;
    [MarshalAs(UnmanagedType.BStr)]
    public string manufacturer;
    [MarshalAs(UnmanagedType.BStr)]
    public string model;
    [MarshalAs(UnmanagedType.BStr)]
    public string firmwareInfo;
  }

  /// <summary>
  /// These limits are not applied to the BSTR fields of MBN_INTERFACE_CAPS by any declaration; they
  /// are plain integers for callers to check against.
  /// </summary>
  [Guid("59C235E7-BDC9-11DC-A8A8-001321F1405F"), ComVisible(true)]
  public enum MBN_INTERFACE_CAPS_CONSTANTS
  {
    MBN_DEVICEID_LEN = 18,
    MBN_MANUFACTURER_LEN = 32,
    MBN_MODEL_LEN = 32,
    MBN_FIRMWARE_LEN = 32,
  }

  [Guid("FC208FC1-BDE5-11DC-A8A8-001321F1405F"), ComVisible(true)]
  public enum MBN_MSG_STATUS
  {
    MBN_MSG_STATUS_NEW,
    MBN_MSG_STATUS_OLD,
    MBN_MSG_STATUS_DRAFT,
    MBN_MSG_STATUS_SENT,
  }

  /// <summary>
  /// Both members equal -1, so Enum.GetName or ToString on -1 may return either name; compare
  /// numeric values instead.
  /// </summary>
  [Guid("C75E76F5-BDCD-11DC-A8A8-001321F1405F"), ComVisible(true)]
  public enum MBN_PIN_CONSTANTS
  {
    MBN_ATTEMPTS_REMAINING_UNKNOWN = -1,
    MBN_PIN_LENGTH_UNKNOWN = -1,
  }

  [Guid("C2A93665-BDCD-11DC-A8A8-001321F1405F"), ComVisible(true)]
  public enum MBN_PIN_FORMAT
  {
    MBN_PIN_FORMAT_NONE,
    MBN_PIN_FORMAT_NUMERIC,
    MBN_PIN_FORMAT_ALPHANUMERIC,
  }

  /// <summary>
  /// attemptsRemaining is uint, so comparing it with MBN_ATTEMPTS_REMAINING_UNKNOWN (-1) needs an
  /// unchecked cast, and that sentinel appears as 4294967295.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 4), Guid("DCBBBAB6-9006-4BBB-AAEE-338E368AF6FA"), ComVisible(true)]
  public struct MBN_PIN_INFO
  {
    public MBN_PIN_STATE pinState;
    public MBN_PIN_TYPE pinType;
    public uint attemptsRemaining;
  }

  /// <summary>
  /// Values start at 1, so default(MBN_PIN_MODE) or a zeroed field of this type holds 0, which
  /// matches no named member.
  /// </summary>
  [Guid("BD8A2871-BDCD-11DC-A8A8-001321F1405F"), ComVisible(true)]
  public enum MBN_PIN_MODE
  {
    MBN_PIN_MODE_ENABLED = 1,
    MBN_PIN_MODE_DISABLED = 2,
  }

  [Guid("D11BD29D-BDCD-11DC-A8A8-001321F1405F"), ComVisible(true)]
  public enum MBN_PIN_STATE
  {
    MBN_PIN_STATE_NONE,
    MBN_PIN_STATE_ENTER,
    MBN_PIN_STATE_UNBLOCK,
  }

  [Guid("DCBBBAB6-6005-4BBB-AAEE-338E368AF6FA"), ComVisible(true)]
  public enum MBN_PIN_TYPE
  {
    MBN_PIN_TYPE_NONE,
    MBN_PIN_TYPE_CUSTOM,
    MBN_PIN_TYPE_PIN1,
    MBN_PIN_TYPE_PIN2,
    MBN_PIN_TYPE_DEVICE_SIM_PIN,
    MBN_PIN_TYPE_DEVICE_FIRST_SIM_PIN,
    MBN_PIN_TYPE_NETWORK_PIN,
    MBN_PIN_TYPE_NETWORK_SUBSET_PIN,
    MBN_PIN_TYPE_SVC_PROVIDER_PIN,
    MBN_PIN_TYPE_CORPORATE_PIN,
    MBN_PIN_TYPE_SUBSIDY_LOCK,
  }

  /// <summary>
  /// providerState and dataClass are uint, so a combination such as MBN_PROVIDER_STATE_HOME |
  /// MBN_PROVIDER_STATE_REGISTERED, which is 17, is stored as a single number.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 4), Guid("DCBBBAB6-9005-4BBB-AAEE-338E368AF6FA"), ComVisible(true)]
  public struct MBN_PROVIDER
  {
    [MarshalAs(UnmanagedType.BStr)]
    public string providerID;
    public uint providerState;
    [MarshalAs(UnmanagedType.BStr)]
    public string providerName;
    public uint dataClass;
  }

  /// <summary>
  /// Embeds a whole MBN_PROVIDER by value as its first field. Under sequential layout, the
  /// provider's four fields come first, followed by the three extra fields, and the embedded BSTRs
  /// are marshaled along with it.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 4), Guid("9AA005AE-540B-46F1-9244-8826D188F821"), ComVisible(true)]
  public struct MBN_PROVIDER2
  {
    public MBN_PROVIDER provider;
    public MBN_CELLULAR_CLASS cellularClass;
    public uint signalStrength;
    public uint signalError;
  }

  [Guid("934092FD-BDCB-11DC-A8A8-001321F1405F"), ComVisible(true)]
  public enum MBN_PROVIDER_CONSTANTS
  {
    MBN_PROVIDERNAME_LEN = 20,
    MBN_PROVIDERID_LEN = 6,
  }

  /// <summary>
  /// Bit flags that can be set together; for example, PREFERRED | VISIBLE is 12.
  /// </summary>
  [Guid("6E1348BB-BDCB-11DC-A8A8-001321F1405F"), ComVisible(true)]
  public enum MBN_PROVIDER_STATE
  {
    MBN_PROVIDER_STATE_NONE = 0,
    MBN_PROVIDER_STATE_HOME = 1,
    MBN_PROVIDER_STATE_FORBIDDEN = 2,
    MBN_PROVIDER_STATE_PREFERRED = 4,
    MBN_PROVIDER_STATE_VISIBLE = 8,
    MBN_PROVIDER_STATE_REGISTERED = 16,
    MBN_PROVIDER_STATE_PREFERRED_MULTICARRIER = 32,
  }

  [Guid("532A3FE4-BDE6-11DC-A8A8-001321F1405F"), ComVisible(true)]
  public enum MBN_RADIO
  {
    MBN_RADIO_OFF,
    MBN_RADIO_ON,
  }

  [Guid("DCBBBAB6-6003-4BBB-AAEE-338E368AF6FA"), ComVisible(true)]
  public enum MBN_READY_STATE
  {
    MBN_READY_STATE_OFF,
    MBN_READY_STATE_INITIALIZED,
    MBN_READY_STATE_SIM_NOT_INSERTED,
    MBN_READY_STATE_BAD_SIM,
    MBN_READY_STATE_FAILURE,
    MBN_READY_STATE_NOT_ACTIVATED,
    MBN_READY_STATE_DEVICE_LOCKED,
    MBN_READY_STATE_DEVICE_BLOCKED,
  }

  [Guid("D7F73F35-BDCD-11DC-A8A8-001321F1405F"), ComVisible(true)]
  public enum MBN_REGISTER_MODE
  {
    MBN_REGISTER_MODE_NONE,
    MBN_REGISTER_MODE_AUTOMATIC,
    MBN_REGISTER_MODE_MANUAL,
  }

  [Guid("DCBBBAB6-6009-4BBB-AAEE-338E368AF6FA"), ComVisible(true)]
  public enum MBN_REGISTER_STATE
  {
    MBN_REGISTER_STATE_NONE,
    MBN_REGISTER_STATE_DEREGISTERED,
    MBN_REGISTER_STATE_SEARCHING,
    MBN_REGISTER_STATE_HOME,
    MBN_REGISTER_STATE_ROAMING,
    MBN_REGISTER_STATE_PARTNER,
    MBN_REGISTER_STATE_DENIED,
  }

  [Guid("D5F1726B-BDCE-11DC-A8A8-001321F1405F"), ComVisible(true)]
  public enum MBN_REGISTRATION_CONSTANTS
  {
    MBN_ROAMTEXT_LEN = 64,
    MBN_CDMA_DEFAULT_PROVIDER_ID = 0,
  }

  /// <summary>
  /// Two names share the value 99, so Enum.GetName on 99 may return either one; compare numbers
  /// rather than names. DEFAULT is -1, which an unchecked cast into a uint field turns into
  /// 4294967295.
  /// </summary>
  [Guid("42FAAC0B-BDCC-11DC-A8A8-001321F1405F"), ComVisible(true)]
  public enum MBN_SIGNAL_CONSTANTS
  {
    MBN_RSSI_DEFAULT = -1,
    MBN_RSSI_DISABLE = 0,
    MBN_RSSI_UNKNOWN = 99,
    MBN_ERROR_RATE_UNKNOWN = 99,
  }

  [Guid("E4096459-BDC8-11DC-A8A8-001321F1405F"), ComVisible(true)]
  public enum MBN_SMS_CAPS
  {
    MBN_SMS_CAPS_NONE = 0,
    MBN_SMS_CAPS_PDU_RECEIVE = 1,
    MBN_SMS_CAPS_PDU_SEND = 2,
    MBN_SMS_CAPS_TEXT_RECEIVE = 4,
    MBN_SMS_CAPS_TEXT_SEND = 8,
  }

  [Guid("7F8E74CB-BDD4-11DC-A8A8-001321F1405F"), ComVisible(true)]
  public enum MBN_SMS_CDMA_ENCODING
  {
    MBN_SMS_CDMA_ENCODING_OCTET,
    MBN_SMS_CDMA_ENCODING_EPM,
    MBN_SMS_CDMA_ENCODING_7BIT_ASCII,
    MBN_SMS_CDMA_ENCODING_IA5,
    MBN_SMS_CDMA_ENCODING_UNICODE,
    MBN_SMS_CDMA_ENCODING_SHIFT_JIS,
    MBN_SMS_CDMA_ENCODING_KOREAN,
    MBN_SMS_CDMA_ENCODING_LATIN_HEBREW,
    MBN_SMS_CDMA_ENCODING_LATIN,
    MBN_SMS_CDMA_ENCODING_GSM_7BIT,
  }

  [Guid("29912B29-BDD4-11DC-A8A8-001321F1405F"), ComVisible(true)]
  public enum MBN_SMS_CDMA_LANG
  {
    MBN_SMS_CDMA_LANG_NONE,
    MBN_SMS_CDMA_LANG_ENGLISH,
    MBN_SMS_CDMA_LANG_FRENCH,
    MBN_SMS_CDMA_LANG_SPANISH,
    MBN_SMS_CDMA_LANG_JAPANESE,
    MBN_SMS_CDMA_LANG_KOREAN,
    MBN_SMS_CDMA_LANG_CHINESE,
    MBN_SMS_CDMA_LANG_HEBREW,
  }

  /// <summary>
  /// INDEX_NONE and SIZE_UNKNOWN are both 0, so a 0 alone does not show which meaning was intended,
  /// and name lookup on 0 is ambiguous.
  /// </summary>
  [ComVisible(true)]
  public enum MBN_SMS_CONSTANTS
  {
    MBN_MESSAGE_INDEX_NONE = 0,
    MBN_CDMA_SHORT_MSG_SIZE_UNKNOWN = 0,
    MBN_CDMA_SHORT_MSG_SIZE_MAX = 160,
  }

  /// <summary>
  /// Two 4-byte fields with no padding, so the marshaled struct is 8 bytes. Changing either field's
  /// type alters that size.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 4), Guid("406BFD60-BDDC-11DC-A8A8-001321F1405F"), ComVisible(true)]
  public struct MBN_SMS_FILTER
  {
    public MBN_SMS_FLAG flag;
    public uint messageIndex;
  }

  [Guid("0D42B514-BDDC-11DC-A8A8-001321F1405F"), ComVisible(true)]
  public enum MBN_SMS_FLAG
  {
    MBN_SMS_FLAG_ALL,
    MBN_SMS_FLAG_INDEX,
    MBN_SMS_FLAG_NEW,
    MBN_SMS_FLAG_OLD,
    MBN_SMS_FLAG_SENT,
    MBN_SMS_FLAG_DRAFT,
  }

  [Guid("4B0FE227-3709-41E2-8A78-E98C0CD0CB09"), ComVisible(true)]
  public enum MBN_SMS_FORMAT
  {
    MBN_SMS_FORMAT_NONE,
    MBN_SMS_FORMAT_PDU,
    MBN_SMS_FORMAT_TEXT,
  }

  [Guid("8098009D-BDDC-11DC-A8A8-001321F1405F"), ComVisible(true)]
  public enum MBN_SMS_STATUS_FLAG
  {
    MBN_SMS_FLAG_NONE,
    MBN_SMS_FLAG_MESSAGE_STORE_FULL,
    MBN_SMS_FLAG_NEW_MESSAGE,
  }

  /// <summary>
  /// flag is a plain uint rather than MBN_SMS_STATUS_FLAG, so turning it into that enum requires an
  /// explicit cast.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 4), Guid("1F6E9CA3-BDE6-11DC-A8A8-001321F1405F"), ComVisible(true)]
  public struct MBN_SMS_STATUS_INFO
  {
    public uint flag;
    public uint messageIndex;
  }

  [Guid("6D8846E5-BDD1-11DC-A8A8-001321F1405F"), ComVisible(true)]
  public enum MBN_VOICE_CALL_STATE
  {
    MBN_VOICE_CALL_STATE_NONE,
    MBN_VOICE_CALL_STATE_IN_PROGRESS,
    MBN_VOICE_CALL_STATE_HANGUP,
  }

  /// <summary>
  /// Explicit values 0 to 3 form a plain list, not bit flags. SIMULTANEOUS_VOICE_DATA (3) equals
  /// NO_VOICE | SEPARATE_VOICE_DATA numerically, so it must be compared with == rather than tested
  /// as a mask.
  /// </summary>
  [Guid("DCBBBAB6-6012-4BBB-AAEE-338E368AF6FA"), ComVisible(true)]
  public enum MBN_VOICE_CLASS
  {
    MBN_VOICE_CLASS_NONE = 0,
    MBN_VOICE_CLASS_NO_VOICE = 1,
    MBN_VOICE_CLASS_SEPARATE_VOICE_DATA = 2,
    MBN_VOICE_CLASS_SIMULTANEOUS_VOICE_DATA = 3,
  }

  /// <summary>
  /// ComImport class with its own CLSID and FCanCreate, so new MbnConnectionManagerClass() makes
  /// the runtime create the native COM object. The extern InternalCall methods are dispatched to
  /// that object and have no managed bodies. ClassInterfaceType.None means no class interface is
  /// generated, and members are reached through the implemented interfaces.
  /// </summary>
  [ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate), Guid("BDFEE05C-4418-11DD-90ED-001C257CCFF1"), ClassInterface(ClassInterfaceType.None), ComVisible(true)]
  public class MbnConnectionManagerClass : IConnectionPointContainer, MbnConnectionManager, IMbnConnectionManager
  {
    [MethodImpl(MethodImplOptions.InternalCall)]
    public virtual extern void EnumConnectionPoints([MarshalAs(UnmanagedType.Interface)] out IEnumConnectionPoints ppEnum);

    /// <summary>
    /// Looks up the connection point for the events interface whose IID is passed in riid. A
    /// managed sink is then attached through the returned IConnectionPoint, and callbacks arrive on
    /// that sink.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    public virtual extern void FindConnectionPoint([In] ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out IConnectionPoint ppCP);

    /// <summary>
    /// The ID is passed as a null-terminated UTF-16 LPWStr, not a BSTR.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.Interface)]
    public virtual extern IMbnConnection GetConnection([In, MarshalAs(UnmanagedType.LPWStr)] string ConnectionID);

    /// <summary>
    /// Returns a SAFEARRAY of IUnknown pointers, which the marshaler wraps as IMbnConnection
    /// objects inside an untyped Array; enumerate it and cast each element.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UNKNOWN, SafeArrayUserDefinedSubType = typeof(IMbnConnection))]
    public virtual extern Array GetConnections();
  }
}
