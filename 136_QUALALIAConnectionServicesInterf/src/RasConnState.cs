/*
 * Connection progress states, received by PPPStatus, fall into three numeric bands: 0 to 23 for
 * steps while a connection is built, 4096 (0x1000) to 4100 for states named for user action such
 * as Interactive or PasswordExpired, and 8192 (0x2000) and 8193 for Connected and Disconnected.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public enum RasConnState
    {
        Authenticate = 5,
        Disconnected = 8193,
        Connected = 8192,
        InvokeEapUI = 4100,
        PasswordExpired = 4099,
        CallbackSetByCaller = 4098,
        RetryAuthentication = 4097,
        Interactive = 4096,
        SubEntryDisconnected = 23,
        SubEntryConnected = 22,
        LogonNetwork = 21,
        CallbackComplete = 20,
        StartAuthentication = 19,
        Projected = 18,
        WaitForCallback = 17,
        WaitForModemReset = 16,
        PrepareForCallback = 15,
        Authenticated = 14,
        ReAuthenticate = 13,
        AuthAck = 12,
        AuthLinkSpeed = 11,
        AuthProject = 10,
        AuthChangePassword = 9,
        AuthCallback = 8,
        AuthRetry = 7,
        AuthNotify = 6,
        AllDevicesConnected = 4,
        DeviceConnected = 3,
        ConnectDevice = 2,
        PortOpened = 1,
        OpenPort = 0
    }
}
