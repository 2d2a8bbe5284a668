/*
 * Callback contract that a UI-side object implements to hear about one wireless WAN device:
 * startup, SIM and PIN state, network search, connection progress, power, signal and traffic
 * updates, SMS, phonebook, USSD and raw trace data. Void members report events. Members that
 * return bool are either trace filters or questions such as IsRoamingAllowed and
 * SpecialPasswordRequired, and their answer goes back to the caller. Most members share a name
 * with an MWanEvent value.
 */
using System;
using System.Runtime.InteropServices;

namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    internal interface IMWanUiInterface
    {
        void Initializing();
        void PortBlocked(string port);
        void Disabled();
        void DeviceDetected(string description);
        void CardDetected(string technology);
        void CardNotDetected();
        void CardLocked();
        void CardUnlocked();
        /// <summary>
        /// U1 marshals the bool as a single byte instead of the default four-byte Windows BOOL.
        /// </summary>
        void SearchingForCarrier([MarshalAs(UnmanagedType.U1)] bool simPinChecked);
        void NetworkAvailable([MarshalAs(UnmanagedType.U1)] bool roaming, ServiceType serviceType);
        void NoService();
        void NoSimDetected();
        void OperatorInfoReady(MOperatorInfo[] OpInfo);
        void SmsEvent(WanSmsEvent @event, object data);
        void PhonebookEvent(WanPbEvents @event, object data);
        /// <summary>
        /// The return attribute applies the same one-byte bool marshalling to the filter's answer.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool TraceFilterSmsEvt(WanSmsEvent @event);
        [return: MarshalAs(UnmanagedType.U1)]
        bool TraceFilterPbEvt(WanPbEvents @event);
        void TripletResponse(WanTripletResponse response, string kc, string sres);
        [return: MarshalAs(UnmanagedType.U1)]
        bool SpecialPasswordRequired(int eventHandle);
        /// <summary>
        /// The payload length arrives separately from the array, and cbsDcs arrives as a single raw
        /// byte.
        /// </summary>
        void UssdMessage(WanUssdStatus status, byte[] byteArray, int length, byte cbsDcs);
        void DeviceMonitor(byte[] byteArray, DevMonDataType Type, uint timestamp);
        void DeviceMonitorRx(string received, uint timestamp);
        void DeviceMonitorTx(string transmitted, uint timestamp);
        [return: MarshalAs(UnmanagedType.U1)]
        bool TraceFilterDevMon(DevMonDataType p0);
        [return: MarshalAs(UnmanagedType.U1)]
        bool TraceFilterDataTx(string command);
        /// <summary>
        /// Besides returning the filter result, an implementation must assign isErrResponse,
        /// because C# requires every out parameter to be set before return.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool TraceFilterDataRx(string response, out bool isErrResponse);
        /// <summary>
        /// PowerChange and RequestedPowerChange carry a WanResult with the new level, while
        /// DevicePowerChange carries the level alone.
        /// </summary>
        void PowerChange(WanResult result, WanDevPowerLevel newLevel);
        void RequestedPowerChange(WanResult result, WanDevPowerLevel newLevel);
        void DevicePowerChange(WanDevPowerLevel newLevel);
        void Connected(string carrierDescription, ServiceType serviceType);
        void Disconnected();
        void Connecting();
        void Disconnecting();
        void DisconnectFailed(WanResult eReason);
        void UpdateRssi(int value, int percent);
        void UpdateBattery(int nLevel);
        void SetRoaming([MarshalAs(UnmanagedType.U1)] bool roaming);
        [return: MarshalAs(UnmanagedType.U1)]
        bool IsRoamingAllowed(int p0);
        void PPPStatus(uint dwError, RasConnState tRasStatus);
        void Closed();
        /// <summary>
        /// Both counters are 64-bit unsigned, like the byte totals in ConnectStatsEx.
        /// </summary>
        void UpdTxRxBytesEx(ulong qwTxBytes, ulong qwRxBytes);
        void UpdateConnectionStatsEx(ConnectStatsEx connectStatsEx);
        [return: MarshalAs(UnmanagedType.U1)]
        bool TraceFilterUpdEvt(UpdateEvents updEvt);
        void IotaStatus(IotaStatus iotaStatus);
        void DeviceInfoReady(MWanDeviceData deviceData);
        void LocationUpdate(uint cellId, uint lac);
        /// <summary>
        /// count is passed next to the ready array rather than taken from its length.
        /// </summary>
        void DeviceDataReady(int[] ready, uint count);
        void MediaDisconnected();
        void InheritedConnectionDetected(uint dwFlags);
        void RawInfo([MarshalAs(UnmanagedType.U1)] bool supported);
        void RawError(MWanRawError error);
    }
}
