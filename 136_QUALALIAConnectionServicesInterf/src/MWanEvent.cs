/*
 * Numbers each event kind from None = 0 up to RawError = 47, and each value in that range is used
 * exactly once, though the members are declared out of numeric order. Most names match a callback
 * in IMWanUiInterface. SmsErrorEvent, SmsStatusEvent and PhonebookErrorEvent have no callback of
 * that name, and the interface's trace-filter members have no value here.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public enum MWanEvent
    {
        RawError = 47,
        InheritedConnectionDetected = 45,
        MediaDisconnected = 44,
        DeviceDataReady = 43,
        LocationUpdate = 42,
        Disabled = 3,
        PortBlocked = 2,
        DeviceInfoReady = 41,
        IotaStatus = 40,
        UpdateConnectionStatsEx = 39,
        UpdTxRxBytesEx = 38,
        Closed = 37,
        PPPStatus = 36,
        IsRoamingAllowed = 35,
        SetRoaming = 34,
        UpdateBattery = 33,
        UpdateRssi = 32,
        DisconnectFailed = 31,
        Disconnecting = 30,
        Connecting = 29,
        Disconnected = 28,
        Connected = 27,
        PowerChange = 24,
        DeviceMonitor = 21,
        UssdMessage = 20,
        TripletResponse = 19,
        PhonebookEvent = 18,
        SmsEvent = 16,
        OperatorInfoReady = 13,
        NoSimDetected = 12,
        NoService = 11,
        NetworkAvailable = 10,
        SearchingForCarrier = 9,
        CardUnlocked = 8,
        CardLocked = 7,
        CardNotDetected = 6,
        CardDetected = 5,
        DeviceDetected = 4,
        Initializing = 1,
        /// <summary>
        /// None is zero, so a default MWanEvent names no event.
        /// </summary>
        None = 0,
        RawInfo = 46,
        DevicePowerChange = 26,
        RequestedPowerChange = 25,
        DeviceMonitorTx = 23,
        DeviceMonitorRx = 22,
        PhonebookErrorEvent = 17,
        SmsStatusEvent = 15,
        SmsErrorEvent = 14,
    }
}
