/*
 * Declares the managed view of a COM VPN automation library. IVpnApi covers attaching to the VPN
 * service, reading host names and connection state, connecting, disconnecting and submitting user
 * input. IConnectPromptInfo and IPromptEntry describe a connection prompt and its fields, and the
 * two collection interfaces index and enumerate returned strings and objects. The enums and
 * delegates give the values and callback signatures the COM side passes back. Each type carries a
 * GUID or TypeIdentifier, so the runtime can match it to the same type declared elsewhere.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Reflection;
namespace VpnApiLib
{
        /// <summary>
        /// TypeIdentifier with the GUID marks this interface for type equivalence, so instances
        /// from other assemblies that embed the same GUID are treated as this type; changing the
        /// GUID breaks that match and calls into the COM object.
        /// </summary>
        [Guid("811A60FE-D3E0-4FE6-B627-30723A93554C")]
        [DefaultMember("PromptEntry")]
        [ComImport]
        [TypeIdentifier]
        public interface IConnectPromptInfo
        {
        ConnectPromptType ConnectPromptType
        {
            [DispId(200)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;

        }
        uint CountPromptEntry
        {
            [DispId(201)]
            get;
        }

        /// <summary>
        /// The BStr return attribute makes the runtime convert the COM string into a .NET string
        /// and free the native copy.
        /// </summary>
        string Message
        {
            [DispId(202)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;

        }
        /// <summary>
        /// The collection's indexer returns untyped objects, so callers cast each entry to the
        /// interface they need before reading it.
        /// </summary>
        IInterfaceCollection PromptEntries
        {
            [DispId(205)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// In a ComImport interface the order of members fixes their vtable slots, so reordering or
    /// inserting members makes calls land on the wrong native method.
    /// </summary>
    [Guid("027E04AD-347B-4E63-9E10-00BACB3970C8")]
    [ComImport]
    [TypeIdentifier]
    public interface IVpnApi
    {
        /// <summary>
        /// The Optional and DefaultParameterValue pairs let C# callers omit arguments: Attach() is
        /// sent as (false, true, true, true).
        /// </summary>
        [DispId(3)]
        void Attach([In] [Optional] [DefaultParameterValue(false)] bool bIsSBL,
                                                        [In] [Optional] [DefaultParameterValue(true)] bool bIsPrimaryGUI,
                                                        [In] [Optional] [DefaultParameterValue(true)] bool bRequestFullCapabilities,
                                                        [In] [Optional] [DefaultParameterValue(true)] bool bSuppressAutoConnect);

        [DispId(4)]
        void Detach();

        bool IsConnected
        {
            [DispId(10)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }

        IStringCollection HostNames
        {
            [DispId(12)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        string DefaultHostName
        {
            [DispId(13)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// The host name or address is marshalled as a BSTR for the duration of the call.
        /// </summary>
        [DispId(14)]
        void ConnectVpn([In][MarshalAs(UnmanagedType.BStr)] string strHostNameOrAddress);

        [DispId(15)]
        void DisconnectVpn();

        [DispId(20)]
        void UserSubmit();
    }

    [Guid("E0854B5E-16D3-46B5-8767-420EB1F48041")]
    [TypeIdentifier]
    [ComImport]
    public interface IInterfaceCollection: IEnumerable
    {
        /// <summary>
        /// DispId 0 is the COM default-value member, so late-bound callers reach the indexer
        /// without naming it; items are returned as IUnknown and arrive as plain object.
        /// </summary>
        object this[[In] int nIndex]
        {
            [DispId(0)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.IUnknown)]
            get;
        }
    }

    [ComImport]
    [TypeIdentifier]
    [Guid("548A1F06-AECE-4506-8ABB-5E3D3A99B67B")]
    public interface IPromptEntry
    {
        /// <summary>
        /// The getter and setter share DispId 301 because COM exposes a property's get and put
        /// under one dispatch id, distinguished by the call kind.
        /// </summary>
        string Value
        {
            [DispId(301)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(301)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;

        }

        PromptType PromptType
        {
            [DispId(304)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
    }
    #region COM Types
    [ComImport]
    [Guid("6292ECAC-42CD-43EA-A96C-0C072772B4BE")]
    [TypeIdentifier]
    public interface IStringCollection: IEnumerable
    {
        /// <summary>
        /// The indexer again uses the default-value DispId 0, and Count (DispId 1) gives the upper
        /// bound, so valid indexes here are 0 to Count - 1.
        /// </summary>
        string this[[In] int nIndex]
        {
            [DispId(0)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        int Count
        {
            [DispId(1)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
    }

    /// <summary>
    /// Values are implicit and start at zero, Prompt_Input = 0 through Prompt_CheckBox = 6, and
    /// must line up with the numbers the COM side sends, so members must not be reordered.
    /// </summary>
    [TypeIdentifier("c15c09ae-fcce-9221-ffa2-7465feaae55a", "VpnApiLib.PromptType")]
    public enum PromptType
    {
        Prompt_Input,
        Prompt_Password,
        Prompt_Banner,
        Prompt_Combo,
        Prompt_Header,
        Prompt_Hidden,
        Prompt_CheckBox
    }
    #endregion
}
namespace VpnApiLib
{
    [TypeIdentifier("c15c09ae-fcce-9221-ffa2-7465feaae55a", "VpnApiLib.WMHintReason")]
    public enum WMHintReason
    {
        SECONDGUISTART,
        PROXYREQUEST,
        SERVICEFAILURE,
        DISCONNECT,
        SERVICESTOPPED,
        CONNECT,
        REASONUNKNOWN
    }
}
namespace VpnApiLib
{
    [TypeIdentifier("c15c09ae-fcce-9221-ffa2-7465feaae55a", "VpnApiLib.WMHint")]
    public enum WMHint
    {
        MINIMIZE,
        OPEN,
        QUIT
    }
}
namespace VpnApiLib
{
    /// <summary>
    /// Values are explicit because declaration order differs from the numbers: CONNECTING is 0,
    /// CONNECTED 1, and UNKNOWN is -1 outside the 0 to 6 range of the rest.
    /// </summary>
    [TypeIdentifier("c15c09ae-fcce-9221-ffa2-7465feaae55a", "VpnApiLib.VPNState")]
    public enum VPNState
    {
        CONNECTED = 1,
        DISCONNECTED = 4,
        CONNECTING = 0,
        DISCONNECTING = 3,
        RECONNECTING = 2,
        PAUSING = 5,
        OPENPAUSED = 6,
        UNKNOWN = -1
    }
}
namespace VpnApiLib
{
    [TypeIdentifier("c15c09ae-fcce-9221-ffa2-7465feaae55a", "VpnApiLib.MessageType")]
    public enum MessageType
    {
        MsgType_Error,
        MsgType_Warn,
        MsgType_Info,
        MsgType_Status
    }
}
namespace VpnApiLib
{
    /// <summary>
    /// Callback signature for window hints: a WMHint value such as OPEN, paired with the
    /// WMHintReason that caused it.
    /// </summary>
    [TypeIdentifier("c15c09ae-fcce-9221-ffa2-7465feaae55a", "VpnApiLib.IVpnApiEvents_VpnWMHintNotificationEventHandler")]
    public delegate void IVpnApiEvents_VpnWMHintNotificationEventHandler([In] WMHint eHint, [In] WMHintReason eReason);
}
namespace VpnApiLib
{
    /// <summary>
    /// The prompt object is marshalled as a COM interface, so the handler receives a runtime
    /// wrapper around the native object.
    /// </summary>
    [TypeIdentifier("c15c09ae-fcce-9221-ffa2-7465feaae55a", "VpnApiLib.IVpnApiEvents_VpnUserPromptNotificationEventHandler")]
    public delegate void IVpnApiEvents_VpnUserPromptNotificationEventHandler([In] [MarshalAs(UnmanagedType.Interface)] IConnectPromptInfo pConnectPromptInfo);
}
namespace VpnApiLib
{
    /// <summary>
    /// Takes no arguments: the callback only signals that the service is ready.
    /// </summary>
    [TypeIdentifier("c15c09ae-fcce-9221-ffa2-7465feaae55a", "VpnApiLib.IVpnApiEvents_VpnServiceReadyNotificationEventHandler")]
    public delegate void IVpnApiEvents_VpnServiceReadyNotificationEventHandler();
}
