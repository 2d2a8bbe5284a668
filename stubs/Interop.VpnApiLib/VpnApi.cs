// Stand-in for the part of Cisco AnyConnect's COM type library (Interop.VpnApiLib.dll) that
// 082's VpnAnyConnectWrapper uses and 082's VpnApiLib/IVpnApi.cs lacks, written from the callers:
// the VpnApi coclass interface, its event interface and delegates, and ConnectPromptType. Like
// IVpnApi.cs these are embedded (TypeIdentifier) interop types, which must be compiled into the
// assembly that uses them, so 082_Galrotro.csproj compiles this file. The wrapper creates VpnApi by
// CLSID; under Mono it takes the class as not registered before activating it (see README's "Mends
// for Mono") and reports AnyConnect as not available.
using System.Runtime.InteropServices;

namespace VpnApiLib
{
    [ComImport]
    [Guid("027E04AD-347B-4E63-9E10-00BACB3970C8")]
    [TypeIdentifier]
    public interface VpnApi : IVpnApi, IVpnApiEvents_Event
    {
    }

    [TypeIdentifier("c15c09ae-fcce-9221-ffa2-7465feaae55a", "VpnApiLib.IVpnApiEvents_Event")]
    [ComVisible(false)]
    public interface IVpnApiEvents_Event
    {
        event IVpnApiEvents_VpnBannerNotificationEventHandler VpnBannerNotification;
        event IVpnApiEvents_VpnExitNotificationEventHandler VpnExitNotification;
        event IVpnApiEvents_VpnNoticeNotificationEventHandler VpnNoticeNotification;
        event IVpnApiEvents_VpnServiceReadyNotificationEventHandler VpnServiceReadyNotification;
        event IVpnApiEvents_VpnStateNotificationEventHandler VpnStateNotification;
        event IVpnApiEvents_VpnUserPromptNotificationEventHandler VpnUserPromptNotification;
        event IVpnApiEvents_VpnWebLaunchHostNotificationEventHandler VpnWebLaunchHostNotification;
        event IVpnApiEvents_VpnWMHintNotificationEventHandler VpnWMHintNotification;
    }

    [TypeIdentifier("c15c09ae-fcce-9221-ffa2-7465feaae55a", "VpnApiLib.IVpnApiEvents_VpnBannerNotificationEventHandler")]
    public delegate void IVpnApiEvents_VpnBannerNotificationEventHandler([In][MarshalAs(UnmanagedType.BStr)] string strBannerMessage);

    [TypeIdentifier("c15c09ae-fcce-9221-ffa2-7465feaae55a", "VpnApiLib.IVpnApiEvents_VpnExitNotificationEventHandler")]
    public delegate void IVpnApiEvents_VpnExitNotificationEventHandler([In][MarshalAs(UnmanagedType.BStr)] string strExitMessage, [In] int exitCode);

    [TypeIdentifier("c15c09ae-fcce-9221-ffa2-7465feaae55a", "VpnApiLib.IVpnApiEvents_VpnNoticeNotificationEventHandler")]
    public delegate void IVpnApiEvents_VpnNoticeNotificationEventHandler([In][MarshalAs(UnmanagedType.BStr)] string strNoticeMessage, [In] MessageType eMessageType);

    [TypeIdentifier("c15c09ae-fcce-9221-ffa2-7465feaae55a", "VpnApiLib.IVpnApiEvents_VpnStateNotificationEventHandler")]
    public delegate void IVpnApiEvents_VpnStateNotificationEventHandler([In] VPNState eState, [In][MarshalAs(UnmanagedType.BStr)] string strStateMessage);

    [TypeIdentifier("c15c09ae-fcce-9221-ffa2-7465feaae55a", "VpnApiLib.IVpnApiEvents_VpnWebLaunchHostNotificationEventHandler")]
    public delegate void IVpnApiEvents_VpnWebLaunchHostNotificationEventHandler([In][MarshalAs(UnmanagedType.BStr)] string strActiveHost);

    [TypeIdentifier("c15c09ae-fcce-9221-ffa2-7465feaae55a", "VpnApiLib.ConnectPromptType")]
    public enum ConnectPromptType
    {
        CERTIFICATE,
        CREDENTIALS,
        PROXY
    }
}
