using System;


/*
 * Wan SDK C#-Wrapper
 * Definition der Event Argument Klassen
 */

namespace Galrotro.DeviceAccess.LegacyWrapper
{
	/// Base of all event arguments in MWanSdk
	public class WwanWrapperEventArgs : EventArgs
	{
		public WwanWrapperEventArgs() : base() {}
	}

	
	/// TraceFilterSmsEvtEventArgs - delegate args for TraceFilterSmsEvt
	/// TraceFilterSmsEvt - Called by the SDK to get a filter setting for SmsEvent( WanSmsEvent )
	public class TraceFilterSmsEvtEventArgs : WwanWrapperEventArgs
	{
		public TraceFilterSmsEvtEventArgs( WanSmsEvent e ) : base() { _event = e; }
		public WanSmsEvent Event { get { return _event; } }
		
		/// C++ parameter: _event
		private WanSmsEvent _event;
	}
	
	
	/// TraceFilterPbEvtEventArgs - delegate args for TraceFilterPbEvt
	/// TraceFilterPbEvt - Called by the SDK to get a filter setting for PhonebookEvent( WanPbEvents )
	public class TraceFilterPbEvtEventArgs : WwanWrapperEventArgs
	{
		public TraceFilterPbEvtEventArgs( WanPbEvents e ) : base() { _event = e; }
		public WanPbEvents Event { get { return _event; } }
		
		/// C++ parameter: _event
		private WanPbEvents _event;
	}
	
	
	/// TraceFilterDevMonEventArgs - delegate args for TraceFilterDevMon
	/// TraceFilterDevMon - Called by the SDK to get a filter setting for DeviceMonitor( unsigned char*, DevMonDataType )
	public class TraceFilterDevMonEventArgs : WwanWrapperEventArgs
	{
		public TraceFilterDevMonEventArgs( DevMonDataType t ) : base() { type = t; }
		public DevMonDataType Type { get { return type; } }
		
		/// C++ parameter: type
		private DevMonDataType type;
	}
	
	
	/// TraceFilterDataTxEventArgs - delegate args for TraceFilterDataTx
	/// TraceFilterDataTx - Called by the SDK to get a filter setting for DeviceMonitorTx( const char* )
	public class TraceFilterDataTxEventArgs : WwanWrapperEventArgs
	{
		public TraceFilterDataTxEventArgs( string c ) : base() { command = c; }
		public string Command { get { return command; } }
		
		/// C++ parameter: command
		private string command;
	}
	
	
	/// TraceFilterDataRxEventArgs - delegate args for TraceFilterDataRx
	/// TraceFilterDataRx - Called by the SDK to get a filter setting for DeviceMonitorRx( const char* )
	public class TraceFilterDataRxEventArgs : WwanWrapperEventArgs
	{
		/// <summary>
		/// The filter handler may set IsErrResponse; only the wrapper reads it back, through the
		/// internal getter.
		/// </summary>
		public TraceFilterDataRxEventArgs( string r, bool i ) : base() {
			response = r;
			isErrResponse = i;
		}
		
		public string Response { get { return response; } }
		
		/// <summary>
		/// The public setter carries a handler's answer back to the SDK; the internal getter keeps
		/// other code from reading it.
		/// </summary>
		public bool IsErrResponse { internal get { return isErrResponse; } set { isErrResponse = value; } }
		
		/// C++ parameter: response
		private string response;
		
		/// C++ parameter: isErrResponse
		private bool isErrResponse;
	}
	
	
	/// TraceFilterUpdEvtEventArgs - delegate args for TraceFilterUpdEvt
	/// TraceFilterUpdEvt - Called by the SDK to get a filter setting for UpdTxRxBytesEx( QWORD, QWORD )
	public class TraceFilterUpdEvtEventArgs : WwanWrapperEventArgs
	{
		public TraceFilterUpdEvtEventArgs( UpdateEvents e ) : base() { _event = e; }
		public UpdateEvents Event { get { return _event; } }
		
		/// C++ parameter: _event
		private UpdateEvents _event;
	}

	
	/// WanEventArgs - base class for common event data and structures
	/// contains tick count and Wan SDK event code
	/// TickCount is raised via static delegate TickCountProvider
	/// MWanEvent is agreed upon with consumers of this class
	public class WanEventArgs : WwanWrapperEventArgs
	{
		/// public static WanEventTickCount TickCountProvider { set; }
		public static WanEventTickCount TickCountProvider { set { tickCountProvider = value; } }
		
		/// TickCount property
		public long TickCount { get { return tickCount; } }
		
		/// MWanEvent property
		public MWanEvent WanEvent { get { return wanEvent; } }
		
		public WanEventArgs( MWanEvent ev ) : base()
		{
			wanEvent = ev;
			// With no provider set, every event is stamped 0; the provider is static, so it
			// applies to all event args created afterwards.
			if (tickCountProvider == null)
				tickCount = 0;
			else
				tickCount = tickCountProvider();
		}
		
		/// long tickCount
		private long tickCount;
		
		/// MWanEvent enum MWE
		private MWanEvent wanEvent;
		
		/// WanEventTickCount tickCountProvider (delegate)
		private static WanEventTickCount tickCountProvider;
	}
	
	
	/// FakeableWanEventArgs is a base class for event args classes that
	/// can be faked. Fakeing updates some state but is not reported as 
	/// a full event
	public class FakeableWanEventArgs : WanEventArgs
	{
		/// <summary>
		/// A faked event updates state but is not reported as a full event.
		/// </summary>
		public FakeableWanEventArgs( MWanEvent ev, bool faked ) : base(ev) { isFaked = faked; }
		public FakeableWanEventArgs( MWanEvent ev ) : base(ev) { isFaked = false; }
		
		public bool IsFaked { get { return isFaked; } }
		
		private bool isFaked;
	}


	/// PortBlockedEventArgs - delagate args for PortBlocked
	/// PortBlocked - Wan manager failed to connect via network
	///   due to blocked port(s)
	public class PortBlockedEventArgs : WanEventArgs
	{
		/// PortBlocked ctor
		public PortBlockedEventArgs( MWanEvent ev, string p ) : base(ev) { port = p; }
		
		/// public string Port { get; }
		public string Port { get { return port; } }
		
		/// string port - C++ parameter
		private string port;
	}


	/// RawServiceEventArgs - delegate args for RawService
	public class RawServiceEventArgs : WanEventArgs
	{
		/// RawService ctor
		public RawServiceEventArgs( MWanEvent ev, WanRawService c, WanRawService p ):base(ev)
		{
			circuitService = c;
			packetService = p;
		}
		
		/// public WanRawService CircuitService { get; }
		public WanRawService CircuitService { get { return circuitService; } }
		
		/// public WanRawService PacketService { get; }
		public WanRawService PacketService { get { return packetService; } }
		
		/// WanRawService circuitService - C++ parameter
		private WanRawService circuitService;
		
		/// WanRawService packetService - C++ parameter
		private WanRawService packetService;
	}

	
	/// DeviceDetectedEventArgs - delegate args for DeviceDetected
	/// DeviceDetected - Wan Manager discovered one or more Wan Carrier Profiles
	public class DeviceDetectedEventArgs : WanEventArgs
	{
		/// DeviceDetected ctor
		public DeviceDetectedEventArgs( MWanEvent ev, string d ) : base(ev) { description = d; }
		
		/// public string Description { get; }
		public string Description { get { return description; } }

		/// string description - C++ parameter
		private string description;
	}


	/// CardDetectedEventArgs - delegate args for CardDetected event
	/// CardDetected - The card has been detected, the open process initiated
	public class CardDetectedEventArgs : WanEventArgs
	{
		/// CardDetected() ctor
		public CardDetectedEventArgs( MWanEvent ev, string t ) : base(ev) { technology = t; }
		
		/// public string Technology { get; }
		public string Technology { get { return technology; } }
		
		/// string technology - C++ parameter
		private string technology;
	}


	/// SearchingForCarrierEventArgs - delegate args for SearchingForCarrier
	/// SearchingForCarrier - Request if wan driver is authenticated healthy and
	///   ready to connect
	public class SearchingForCarrierEventArgs : WanEventArgs
	{
		/// SearchingForCarrier() ctor
		public SearchingForCarrierEventArgs( MWanEvent ev, bool s ) : base(ev) { simPinChecked = s; }
		
		/// public bool SimPinChecked { get; }
		public bool SimPinChecked { get { return simPinChecked; } }

		/// bool simPinChecked - C++ parameter
		bool simPinChecked;
	}


	/// NetworkAvailableEventArgs - delegate args for NetworkAvailable
	/// NetworkAvailable - Wan Manager got a carrier and is good to connect
	public class NetworkAvailableEventArgs : WanEventArgs
	{
		/// NetworkAvailable ctor
		public NetworkAvailableEventArgs( MWanEvent ev, bool r, ServiceType s ) : base(ev) { roaming = r; serviceType = s; }
		
		/// public bool Roaming { get; }
		public bool Roaming { get { return roaming; } }
		
		/// public ServiceType ServiceType { get; }
		public ServiceType ServiceType { get { return serviceType; } }

		/// bool roaming - C++ parameter
		bool roaming;
		
		/// ServiceType serviceType - C++ parameter
		ServiceType serviceType;
	}


	/// OperatorInfoArrayEventArgs - delegate args for OperatorInfoReady
	/// OperatorInfoReady - Requested Operator Information is ready
	public class OperatorInfoArrayEventArgs : WanEventArgs
	{
		/// OperatorInfoReady() ctor
		public OperatorInfoArrayEventArgs( MWanEvent ev, MOperatorInfo[] o ) : base(ev) { opInfo = o; }
		
		/// MOperatorInfo[] OpInfo { get; }
		public MOperatorInfo[] OpInfo { get { return opInfo; } }

		/// MOperatorInfo[] opInfo - C++ parameter
		MOperatorInfo[] opInfo;
	}


	/// SmsErrorEventEventArgs - delegate args for SmsErrorEvent
	/// SmsErrorEvent - triggered when the phone has sent an error message
	public class SmsErrorEventEventArgs : WanEventArgs
	{
		/// SmsErrorEvent ctor
		public SmsErrorEventEventArgs( MWanEvent ev, WanResult e ) : base(ev) { error = e; }
		
		/// WanResult Error { get; }
		public WanResult Error { get { return error; } }
		
		/// WanResult error - C++ parameter
		WanResult error;
	}


	/// SmsStatusEventEventArgs - delegate args for SmsStatusEvent
	/// SmsStatusEvent - triggered for sms send operation progress
	public class SmsStatusEventEventArgs : WanEventArgs
	{
		/// SmsStatusEvent ctor
		public SmsStatusEventEventArgs( MWanEvent ev, MWanSmsStatus s ) : base(ev) { status = s; }
		
		/// MWanSmsStatus Status { get; }
		public MWanSmsStatus Status { get { return status; } }
		
		/// MWanSmsStatus status - C++ parameter
		MWanSmsStatus status;
	}


	/// SmsEventEventArgs - delegate args for SmsEvent
	/// SmsEvent - event not covered by SmsStatusEvent
	public class SmsEventEventArgs : WanEventArgs
	{
		/// SmsEventEvent ctor
		public SmsEventEventArgs( MWanEvent ev, WanSmsEvent e ) : base(ev) { _event = e; }
		
		/// WanSmsEvent Event { get; }
		public WanSmsEvent Event { get { return _event; } }
		
		/// WanSmsEvent _event - C++ parameter
		WanSmsEvent _event;
	}


	/// PhonebookErrorEventEventArgs - delegate args for PhonebookErrorEvent
	/// PhonebookErrorEvent - Wan Manager is syncing phonebook and the phone sent
	///   an error message
	public class PhonebookErrorEventEventArgs : WanEventArgs
	{
		/// PhonebookErrorEvent ctor
		public PhonebookErrorEventEventArgs( MWanEvent ev, WanResult e ) : base(ev) { error = e; }
		
		/// WanResult Error { get; }
		public WanResult Error { get { return error; } }
		
		/// WanResult error - C++ parameter
		WanResult error;
	}

	
	/// PhonebookEventEventArgs - delegate args for PhonebookEvent
	/// PhonebookEvent - any event not covered by PhonebookErrorEvent
	public class PhonebookEventEventArgs : WanEventArgs
	{
		/// PhonebookEvent ctor
		public PhonebookEventEventArgs( MWanEvent ev, WanPbEvents e ) : base(ev) { _event = e; }
		
		/// WanPbEvents Event { get; }
		public WanPbEvents Event { get { return _event; } }

		/// WanPbEvents _event - C++ parameter
		WanPbEvents _event;
	}


	/// TripletResponseEventArgs - delegate args for TripletResponse
	/// TripletResponse - The modem response to the host triplet request with Kc, and Sres values
	public class TripletResponseEventArgs : WanEventArgs
	{
		/// TripletResponse ctor
		public TripletResponseEventArgs( MWanEvent ev, WanTripletResponse r, string k, string s) : base(ev) { response = r; kc = k; sres = s; }
		
		/// WanTripletResponse Response { get; }
		public WanTripletResponse Response { get { return response; } }
		
		/// Kc property (kc)
		public string Kc { get { return kc; } }
		
		/// Sres property (sres)
		public string Sres { get { return sres; } }

		/// WanTripletResponse response - C++ parameter		
		WanTripletResponse response;
		
		/// string kc - C++ parameter
		string kc;
		
		/// string sres - C++ parameter
		string sres;
	}


	/// UssdMessageEventArgs - delegate args for UssdMessage
	/// UssdMessage - The unstructured supplementary service data defined by the wcdma
	///   standards
	public class UssdMessageEventArgs : WanEventArgs
	{
		/// UssdMessage ctor
		public UssdMessageEventArgs( MWanEvent ev, WanUssdStatus s, byte[] b, int l, byte c ) : base(ev) { status = s; byteArray = b; length = l; cbsDcs = c; }
		
		/// WanUssdStatus Status { get; }
		public WanUssdStatus Status { get { return status; } }
		
		/// Un-decoded Ussd string { get; }
		public byte[] ByteArray { get { return byteArray; } }
		
		/// Length of the un-decoded Ussd string { get; }
		public int Length { get { return length; } }
		
		/// Cbs data coding scheme { get; }
		public byte CbsDcs { get { return cbsDcs; } }

		/// WanUssdStatus status - C++ parameter
		WanUssdStatus status;
		
		/// byte[] byteArray - C++ parameter
		byte[] byteArray;
		
		/// int length - C++ parameter
		int length;
		
		/// byte cbsDcs - C++ parameter
		byte cbsDcs;
	}


	/// DeviceMonitorEventArgs - delegate args for DeviceMonitor
	/// DeviceMonitor - Raw transmit and receive data seen by Wan Manager
	public class DeviceMonitorEventArgs : WanEventArgs
	{
		/// DeviceMonitor ctor
		public DeviceMonitorEventArgs( MWanEvent ev, byte[] b, DevMonDataType t, uint s) : base(ev) { byteArray = b; type = t; timestamp = s; }
		
		/// byte[] ByteArray { get; }
		public byte[] ByteArray { get { return byteArray; } }
		
		/// DevMonDataType Type { get; }
		public DevMonDataType Type { get { return type; } }
		
		/// uint Timestamp { get; }
		public uint Timestamp { get { return timestamp; } }

		/// byte[] byteArray - C++ parameter
		byte[] byteArray;
		
		/// DevMonDataType type - C++ parameter
		DevMonDataType type;
		
		/// uint timestamp - C++ parameter
		uint timestamp;
	}


	/// DeviceMonitorRxEventArgs - delegate args for DeviceMonitorRx
	/// DeviceMonitorRx - Raw ascii receive data seen by Wan Manager
	public class DeviceMonitorRxEventArgs : WanEventArgs
	{
		/// DeviceMonitorRx ctor
		public DeviceMonitorRxEventArgs( MWanEvent ev, string r, uint t ) : base(ev) { received = r; timestamp = t; }
		
		/// string Received { get; }
		public string Received { get { return received; } }
		
		/// uint Timestamp { get; }
		public uint Timestamp { get { return timestamp; } }

		/// string received - C++ parameter		
		string received;
		
		/// uint timestamp - C++ parameter
		uint timestamp;
	}


	/// DeviceMonitorTxEventArgs - delegate args for DeviceMonitorTx
	/// DeviceMonitorTx - Raw ascii transmit data seen by Wan Manager
	public class DeviceMonitorTxEventArgs : WanEventArgs
	{
		/// DeviceMonitorTx ctor
		public DeviceMonitorTxEventArgs( MWanEvent ev, string t, uint s ) : base(ev) { transmitted = t; timestamp = s; }
		
		/// string Transmitted
		public string Transmitted { get { return transmitted; } }
		
		/// uint Timestamp
		public uint Timestamp { get { return timestamp; } }

		/// string transmitted - C++ parameter		
		string transmitted;
		
		/// uint timestamp - C++ parameter
		uint timestamp;
	}


	/// PowerChangeEventArgs - delegate args for PowerChange
	/// PowerChange - Either the device did a power change on its own, or the result
	///   of a user request to change the operating power state of the device
	public class PowerChangeEventArgs : WanEventArgs
	{
		/// PowerChange ctor
		public PowerChangeEventArgs( MWanEvent ev, WanResult r, WanDevPowerLevel n ) : base(ev) { result = r; newLevel = n; }
		
		/// WanResult Result { get; }
		public WanResult Result { get { return result; } }
		
		/// WanDevPowerLevel NewLevel { get; }
		public WanDevPowerLevel NewLevel { get { return newLevel; } }

		/// WanResult result - C++ parameter
		WanResult result;
		
		/// WanDevPowerLevel newLevel - C++ parameter
		WanDevPowerLevel newLevel;
	}


	/// RequestedPowerChangeEventArgs - delegate args for RequestedPowerChange
	/// RequestedPowerChange - Result of a request to change device operating power level
	public class RequestedPowerChangeEventArgs : WanEventArgs
	{
		/// RequestedPowerChange ctor
		public RequestedPowerChangeEventArgs( MWanEvent ev, WanResult r, WanDevPowerLevel n ) : base(ev) { result = r; newLevel = n; }
		
		/// WanResult Result { get; }
		public WanResult Result { get { return result; } }
		
		/// WanDevPowerLevel NewLevel { get; }
		public WanDevPowerLevel NewLevel { get { return newLevel; } }

		/// WanResult result - C++ parameter
		WanResult result;
		
		/// WanDevPowerLevel newLevel - C++ parameter
		WanDevPowerLevel newLevel;
	}


	/// DevicePowerChangeEventArgs - To generated PowerChange Event; when device power is changed
	///     through other means such as an OEM tool.
	public class DevicePowerChangeEventArgs : WanEventArgs
	{
		/// DevicePowerChange ctor
		public DevicePowerChangeEventArgs( MWanEvent ev, WanDevPowerLevel n ) : base(ev) { newLevel = n; }
		
		/// WanDevPowerLevel NewLevel { get; }
		public WanDevPowerLevel NewLevel { get { return newLevel; } }

		/// WanDevPowerLevel newLevel - C++ parameter
		WanDevPowerLevel newLevel;
	}


	/// ConnectedEventArgs - delegate args for Connected
	/// Connected - Wan Manager has successfully connected
	public class ConnectedEventArgs : WanEventArgs
	{
		/// Connected ctor
		public ConnectedEventArgs( MWanEvent ev, string c, ServiceType s ) : base(ev) { carrierDescription = c; serviceType = s; }
		
		/// string CarrierDescription { get; }
		public string CarrierDescription { get { return carrierDescription; } }
		
		/// ServiceType ServiceType { get; }
		public ServiceType ServiceType { get { return serviceType; } }

		/// string carrierDescription - C++ parameter
		string carrierDescription;
		
		/// ServiceType serviceType - C++ parameter
		ServiceType serviceType;
	}


	/// DisconnectFailedEventArgs - delegate args for DisconnectFailed
	/// DisconnectFailed - Wan Manager was unable to successfully terminate or abort
	///   a connection attempt
	public class DisconnectFailedEventArgs : WanEventArgs
	{
		/// DisconnectFailed ctor
		public DisconnectFailedEventArgs( MWanEvent ev, WanResult s ) : base(ev) { reason = s; }

		/// WanResult Reason
		public WanResult Reason { get { return reason; } }
		
		/// WanResult reason - C++ parameter
		WanResult reason;
	}


	/// UpdateRssiEventArgs - delegate args for UpdateRssi
	/// UpdateRssi - App should update RSSI state
	public class UpdateRssiEventArgs : WanEventArgs
	{
		/// UpdateRssi ctor
		public UpdateRssiEventArgs( MWanEvent ev, int v, int p ) : base(ev) { value = v; percent = p; }

		/// int Value
		public int Value { get { return value; } }
		
		/// int Percent
		public int Percent { get { return percent; } }

		/// int value - C++ parameter
		int value;
		
		/// int percent - C++ parameter
		int percent;
	}


	/// UpdateBatteryEventArgs - delegate args for UpdateBattery
	public class UpdateBatteryEventArgs : WanEventArgs
	{
		/// UpdateBattery ctor
		public UpdateBatteryEventArgs( MWanEvent ev, int l ) : base(ev) { level = l; }
		
		/// int Level
		public int Level { get { return level; } }

		/// int level - C++ parameter
		int level;
	}


	/// SetRoamingEventArgs - delegate args for SetRoaming
	/// SetRoaming - App should update the roaming state
	public class SetRoamingEventArgs : WanEventArgs
	{
		/// SetRoaming ctor
		public SetRoamingEventArgs( MWanEvent ev, bool r ) : base(ev) { roaming = r; }
		
		/// bool Roaming
		public bool Roaming { get { return roaming; } }

		/// bool roaming - C++ parameter
		bool roaming;
	}


	/// IsRoamingAllowedEventArgs - delegate args for IsRoamingAllowed
	public class IsRoamingAllowedEventArgs : WanEventArgs
	{
		/// IsRoamingAllowed ctor
		public IsRoamingAllowedEventArgs( MWanEvent ev, int v ) : base(ev) { i=v; }
		
		/// int I
		public int I { get { return i; } }
		
		/// bool Result
		public bool Result { internal get { return result; } set { result = value; } }

		/// int i - C++ parameter
		int i;
		
		/// bool result - C++ return value
		bool result;
	}

	
	/// PPPStatusEventArgs - delegate args for PPPStatus
	/// PPPStatus - Wan Manager needs the app to update the ras connection state with
	///   respect to what the UI reports as the ras connection state
	public class PPPStatusEventArgs : WanEventArgs
	{
		/// PPPStatus ctor
		public PPPStatusEventArgs( MWanEvent ev, uint e, RasConnState r ) : base(ev) { error = e; rasStatus = r; }
		
		/// uint Error
		public uint Error { get { return error; } }
		
		/// RasConnState RasStatus
		public RasConnState RasStatus { get { return rasStatus; } }

		/// uint error - C++ parameter
		uint error;
		
		/// RasConnState rasStatus - C++ parameter
		RasConnState rasStatus;
	}


	/// RawInfoEventArgs - delegate args for RawInfo
	public class RawInfoEventArgs : WanEventArgs
	{
		/// RawInfo ctor
		public RawInfoEventArgs( MWanEvent ev, bool s ) : base(ev) { supported = s; }
		
		/// bool Supported
		public bool Supported { get { return supported; } }

		/// bool supported - C++ parameter
		bool supported;
	}


	/// RawErrorEventArgs - delegate args for RawError
	public class RawErrorEventArgs : WanEventArgs
	{
		/// RawError ctor
		public RawErrorEventArgs( MWanEvent ev, MWanRawError r ) : base(ev) { rawError = r; }
		
		/// MWanRawError RawError { get; }
		public MWanRawError RawError { get { return rawError; } }

		/// MWanRawError rawError - C++ parameter
		MWanRawError rawError;
	}


	/// UpdTxRxBytesExEventArgs - delegate args for UpdTxRxBytesEx
	public class UpdTxRxBytesExEventArgs : WanEventArgs
	{
		/// Ctor
		public UpdTxRxBytesExEventArgs( MWanEvent ev, ulong t, ulong r ) : base(ev) { txBytes = t; rxBytes = r; }

		/// Tx Bytes
		public ulong TxBytes { get { return txBytes; } }

		/// Rx Bytes
		public ulong RxBytes { get { return rxBytes; } }

		/// ulong txBytes - C++ parameter
		ulong txBytes;
		
		/// ulong rxBytes - C++ parameter
		ulong rxBytes;
	}


	/// IotaStatusEventArgs - delegate args for IotaStatus
	public class IotaStatusEventArgs : WanEventArgs
	{
		/// IotaStatus ctor
		public IotaStatusEventArgs( MWanEvent ev, IotaStatus i ) : base(ev) { iotaStatus = i; }
		
		/// IotaStatus
		public IotaStatus IotaStatus { get { return iotaStatus; } }
		
		/// IotaStatus iotaStatus - C++ parameter
		IotaStatus iotaStatus;
	}
	
	
	/// DeviceInfoReadyEventArgs - device query got all the device information
	public class DeviceInfoReadyEventArgs : WanEventArgs
	{
		/// DeviceInfoReady ctor
		public DeviceInfoReadyEventArgs( MWanEvent ev, MWanDeviceData d ) : base(ev) { deviceData = d; }
		
		/// MWanDeviceData DeviceData { get; }
		public MWanDeviceData DeviceData { get { return deviceData; } }
		
		/// MWanDeviceData deviceData - C++ parameter
		MWanDeviceData deviceData;
	}


	/// LocationUpdateEventArgs - delegate args for LocationUpdate
	public class LocationUpdateEventArgs : WanEventArgs
	{
		/// LocationUpdate ctor
		public LocationUpdateEventArgs( MWanEvent ev, uint c, uint l ) : base(ev) { cellId = c; lac = l; }
		
		/// uint CellId { get; }
		public uint CellId { get { return cellId; } }
		
		/// uint Lac { get; }
		public uint Lac { get { return lac; } }
		
		/// uint cellId - C++ parameter
		uint cellId;
		
		/// uint lac - C++ parameter
		uint lac;
	}


	/// DeviceDataReadyEventArgs - integrated device data received after a query
	public class DeviceDataReadyEventArgs : WanEventArgs
	{
		/// <summary>
		/// The count is stored as uint and cast to int in Count, so values above int.MaxValue come
		/// out negative.
		/// </summary>
		public DeviceDataReadyEventArgs( MWanEvent ev, int[] r, uint c ) : base(ev) { ready = r; count = c; }
		
		/// int[] Ready { get; }
		public int[] Ready { get { return ready; } }
		
		/// int Count { get; }
		public int Count { get { return (int)count; } }
		
		/// int[] ready
		int[] ready;
		
		/// uint count
		uint count;
	}

	/// InheritedConnectionDetectedEventArgs - delegate args for InheritedConnectionDetected
	public class InheritedConnectionDetectedEventArgs : WanEventArgs
	{
		/// InheritedConnectionDetected ctor
		public InheritedConnectionDetectedEventArgs( MWanEvent ev, WanInheritFlags i ) : base(ev) { inheritFlags = i; }
		
		/// WanInheritFlags InheritFlags
		public WanInheritFlags InheritFlags { get { return inheritFlags; } }
		
		/// WanInheritFlags inheritFlags - C++ parameter
		WanInheritFlags inheritFlags;
	}
}
