/*
 * Collects usage data for reporting: SMS events, network-availability delays and connection
 * sessions, each kept in a list that XmlSerializer writes as short elements and attributes. A
 * Connection moves through ConnectionState values as callers report connect, connected,
 * disconnecting and disconnected steps, and turns pairs of tick counts into durations through
 * Utilities.Duration100Millisecond. Each Connection owns a ConnectionEventList with a back
 * reference to it, so UpdateUsage can subtract the connection's LastDuration, LastDown and LastUp
 * baselines and store per-event deltas. IMSI values are passed through Tools.GetHash before they
 * reach any serialized attribute; the unhashed value is kept only in the XmlIgnore property
 * IMSI_NH.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Platform;
using AccountType = Galrotro.Data.AccountType;

namespace Galrotro.ReportingManager
{
	/// <summary>
	/// Root of the report; NetworkAvailables is XmlIgnore, so only the SMS and ConnectionsV2
	/// elements reach the XML.
	/// </summary>
	[Serializable]
	public sealed class ReportingUsage
	{
		/// <summary>
		/// Numbering starts at 1, so the members run 1 to 6 and a Connection built by the
		/// parameterless constructor keeps State at 0, which matches no member.
		/// </summary>
		public enum ConnectionState
		{
			UI_Connecting = 1,
			Connected,
			UI_Connected,
			UI_Disconnecting,
			UI_Disconnected,
			Disconnected
		}

		#region zoomable entries
		[XmlElement("SMS")]
		public SMSList SmsData { get; set; }

		[XmlIgnore]
		public NetworkAvailableList NetworkAvailables { get; set; }

		[XmlElement("ConnectionsV2")]
		public ConnectionList Connections { get; set; }
		#endregion

		/// <summary>
		/// Every list starts empty rather than null, so Add callers need no null checks;
		/// XmlSerializer also needs this public parameterless constructor.
		/// </summary>
		public ReportingUsage()
		{
			SmsData = new SMSList();
			NetworkAvailables = new NetworkAvailableList();
			Connections = new ConnectionList();
		}

		/// <summary>
		/// A section is appended only when its list has entries; the SMS section uses AppendLine,
		/// so one extra blank line follows its own lines.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder(800);
			if ((SmsData != null) && (SmsData.List.Count >0))
				sb.AppendLine(SmsData.ToString());
			if ((NetworkAvailables != null) && (NetworkAvailables.List.Count >0))
				sb.Append(NetworkAvailables);
			if ((Connections != null) && (Connections.List.Count >0))
				sb.Append(Connections);
			return sb.ToString();
		}

		[Serializable]
		public sealed class SMSList
		{
			private const string SENT = "S";
			private const string RECEIVED = "R";

			[XmlElement("E", typeof (SmsEntry))]
			public List<SmsEntry> List { get; set; }

			public SMSList()
			{
				List = new List<SmsEntry>();
			}

			/// <summary>
			/// Sent entries are tagged with type "S" and received ones with "R".
			/// </summary>
			public SmsEntry AddSent(DateTime start, string imsi, Guid dev)
			{
				return Add(start, SENT, imsi, dev);
			}

			public SmsEntry AddReceived(DateTime start, string imsi, Guid dev)
			{
				return Add(start, RECEIVED, imsi, dev);
			}

			/// <summary>
			/// The IMSI is hashed before it is stored; the new entry is appended and also returned
			/// so the caller can adjust it.
			/// </summary>
			private SmsEntry Add(DateTime start, string type, string imsi, Guid dev)
			{
				SmsEntry info = new SmsEntry();
				info.Start = start;
				info.Type = type;
				info.IMSI = Tools.GetHash(imsi);
				info.Dev = dev;

				List.Add(info);
				return info;
			}
			public override string ToString()
			{
				StringBuilder sb = new StringBuilder(100);
				foreach (SmsEntry sa in List)
				{
					sb.AppendLine(sa.ToString());
				}
				return sb.ToString();
			}
		}
		/// <summary>
		/// Serialized with one-letter or short attribute names: S for start, T for type.
		/// </summary>
		[Serializable]
		public class SmsEntry
		{
			public SmsEntry()
			{
			}

			[XmlAttribute("S")]
			public DateTime Start { get; set; }

			[XmlAttribute("T")]
			public string Type { get; set; }

			[XmlAttribute("IMSI")]
			public string IMSI { get; set; }

			[XmlAttribute("Dev")]
			public Guid Dev { get; set; }

			public override string ToString()
			{
				return "Start=" + Start + ";T=" + Type + ";IMSI=" + IMSI + ";Dev=" + Dev;
			}
		}

		/// <summary>
		/// The backing field is readonly and the internal List property has no setter and is
		/// XmlIgnore, so this list is never read back from XML.
		/// </summary>
		[Serializable]
		public sealed class NetworkAvailableList
		{
			private readonly List<NetworkAvailable> networkAvailableList;

			[XmlIgnore]
			internal List<NetworkAvailable> List { get { return networkAvailableList; } }

			public NetworkAvailableList()
			{
				networkAvailableList = new List<NetworkAvailable>();
			}

			/// <summary>
			/// Start is the wall-clock time the SIM became accessible, while the duration is
			/// derived only from the two tick counts; DurationDisconnect stays 0.
			/// </summary>
			public NetworkAvailable Add(DateTime timeWhenSimIsChangedToAccessible, long ticksWhenSimIsChangedToAccessible, long ticksWhenNetworkIsFoundFirstTime)
			{
				long duration = Utilities.Duration100Millisecond(ticksWhenSimIsChangedToAccessible, ticksWhenNetworkIsFoundFirstTime);
				NetworkAvailable netAv = new NetworkAvailable();
				netAv.Start = timeWhenSimIsChangedToAccessible;
				netAv.DurationConnect = duration;
				networkAvailableList.Add(netAv);
				return netAv;
			}
			public override string ToString()
			{
				StringBuilder sb = new StringBuilder(100);
				foreach (NetworkAvailable na in networkAvailableList)
				{
					sb.AppendLine(na.ToString());
				}
				return sb.ToString();
			}
		}

		[Serializable]
		public sealed class ConnectionList
		{
			[XmlElement("Connection", typeof(Connection))]
			public List<Connection> List { get; set; }
			public ConnectionList()
			{
				List = new List<Connection>();
			}
			/// <summary>
			/// Null is rejected with ArgumentNullException, but nothing stops the same Connection
			/// instance from being added twice.
			/// </summary>
			internal void AddSession(Connection session)
			{
				if (session == null)
					throw new ArgumentNullException("session");
				List.Add(session);
			}
			public override string ToString()
			{
				StringBuilder sb = new StringBuilder(1400);
				foreach (Connection c in List)
				{
					sb.AppendLine(c.ToString());
				}
				return sb.ToString();
			}
		}

		/// <summary>
		/// Holds the S, C and D attributes shared by NetworkAvailable and Connection.
		/// </summary>
		[Serializable]
		public class UsageBase
		{
			public UsageBase()
			{
			}

			public UsageBase(DateTime start, long durationConnect)
			{
				Start = start;
				DurationConnect = durationConnect;
			}

			[XmlAttribute("S")]
			public DateTime Start { get; set; }

			[XmlAttribute("C")]
			public long DurationConnect { get; set; }

			[XmlAttribute("D")]
			public long DurationDisconnect { get; set; }

			public override string ToString()
			{
				return "Start=" + Start + ";C=" + DurationConnect + ";D=" + DurationDisconnect;
			}
		}

		[Serializable]
		public sealed class NetworkAvailable : UsageBase
		{
			public NetworkAvailable()
			{
			}

			public override string ToString()
			{
				return "NetworkAvailable: " + base.ToString();
			}
		}

		[Serializable]
		public sealed class Connection : UsageBase
		{
			/// <summary>
			/// These click values are set only by the two-argument constructor; after the
			/// parameterless one they stay at their defaults, so durations measured from
			/// userClickedConnectTicks then start from 0.
			/// </summary>
			private readonly DateTime userClickedConnect;
			private readonly long userClickedConnectTicks;
			private long userClickedDisconnectTicks;
			private DateTime userClickedDisconnect;

			public ConnectionEventList EvList { get; set; }

			public Connection()
			{
				Init();
			}

			/// <summary>
			/// A session begins in UI_Connecting with DurationConnect 0 until UI_Connected or
			/// SetConnectedWlan measures it from tickCount.
			/// </summary>
			public Connection(DateTime started, long tickCount)
				: base(started, 0)
			{
				Init();
				ReportingManager.Logger.Log(TraceLevel.Info, "*REP* UI_Connecting:" + started.ToString("dd/MM/yyyy HH:mm:ss.fff"));
				State = ConnectionState.UI_Connecting;
				userClickedConnect = started;
				userClickedConnectTicks = tickCount;
			}

			/// <summary>
			/// Strings start empty rather than null so ToString and the setters of later steps work
			/// on a known value; EvList gets a back link to this connection for UpdateUsage.
			/// </summary>
			private void Init()
			{
				Account = 0;
				APN = String.Empty;
				DeviceId = String.Empty;
				IMSI = String.Empty;
				DisconnectReason = String.Empty;
				ErrorCode = String.Empty;
				IMEI = String.Empty;
				EvList = new ConnectionEventList();
				EvList.CurrentConnection = this;
				HomeOpId = string.Empty;
			}

			/// <summary>
			/// Restarts Start at the current time and stores ConnectedTicks, which
			/// TimeSinceConnected measures from; a later UI_Connected call overwrites the
			/// DurationConnect reset here.
			/// </summary>
			internal void SetConnected(WanDevice dev, SimCard sim, AccountType account, string apn)
			{
				Start = DateTime.Now;
				DurationConnect = 0;
				State = ConnectionState.Connected;
				SetDevSIM(dev, sim, account, apn);
				ConnectedTicks = TickProvider.GetTickCount();
			}

			/// <summary>
			/// State is left unchanged; the connect duration runs from the user's click ticks to
			/// the given ticks.
			/// </summary>
			internal void SetConnectedWlan(DateTime timeWhenConnected, long ticksWhenConnected)
			{
				Start = timeWhenConnected;
				DurationConnect = Utilities.Duration100Millisecond(userClickedConnectTicks, ticksWhenConnected);
				ConnectedTicks = ticksWhenConnected;
			}

			/// <summary>
			/// dev and sim are dereferenced directly, so either being null throws a
			/// NullReferenceException; NetworkAvailable is reset to 0 for the new device.
			/// </summary>
			internal void SetDevSIM(WanDevice dev, SimCard sim, AccountType account, string apn)
			{
				Account = (int)account;
				APN = apn;
				DeviceId = dev.Id.ToString();
				IMSI = Tools.GetHash(sim.IMSI);
				IMSI_NH = sim.IMSI;
				IMEI = dev.IMEI;
				NetworkAvailable = 0;
				HomeOpId = sim.HomeOpId;
			}

			/// <summary>
			/// Measures from the click ticks to the current tick count and logs the state it
			/// replaced.
			/// </summary>
			internal void UI_Connected()
			{
				ConnectionState oldState = State;
				DurationConnect = Utilities.Duration100Millisecond(userClickedConnectTicks, TickProvider.GetTickCount());
				State = ConnectionState.UI_Connected;
				ReportingManager.Logger.Log(TraceLevel.Info, "*REP* UI_Connected:" + userClickedConnect.ToString("dd/MM/yyyy HH:mm:ss.fff") + ";C=" + DurationConnect.ToString() +"; OldState=" + oldState);
			}

			/// <summary>
			/// The ticks saved here are the start point UI_Disconnected measures DurationDisconnect
			/// from.
			/// </summary>
			internal void UI_Disconnecting(DateTime timeWhenDisconnectingIsStarted, long ticksWhenDisconnectingIsStarted)
			{
				ConnectionState oldState = State;
				State = ConnectionState.UI_Disconnecting;
				userClickedDisconnectTicks = ticksWhenDisconnectingIsStarted;
				userClickedDisconnect = timeWhenDisconnectingIsStarted;
				ReportingManager.Logger.Log(TraceLevel.Info, "*REP* UI_Disconnecting connection started " + userClickedConnect.ToString("dd/MM/yyyy HH:mm:ss.fff") + "; OldState=" + oldState);
			}

			/// <summary>
			/// When no disconnecting step was reported (state Connected or UI_Connected),
			/// UI_Disconnecting is called with the same ticks, so both ends of the measurement are
			/// equal; the log still shows the state held before that nested call.
			/// </summary>
			internal void UI_Disconnected(DateTime timeWhenDisconnected, long ticksWhenDisconnected)
			{
				ConnectionState oldState = State;
				if ((oldState == ConnectionState.UI_Connected) || (oldState == ConnectionState.Connected))
				{
					UI_Disconnecting(timeWhenDisconnected, ticksWhenDisconnected);
				}
				State = ConnectionState.UI_Disconnected;
				long duration = Utilities.Duration100Millisecond(userClickedDisconnectTicks, ticksWhenDisconnected);
				ReportingManager.Logger.Log(TraceLevel.Info, "*REP* UI_Disconnected started " + userClickedDisconnect.ToString("dd/MM/yyyy HH:mm:ss.fff") + ";D=" + duration + "; OldState=" + oldState);
				DurationDisconnect = duration;
			}

			/// <summary>
			/// The reason is mapped to a reporting code and stored as its decimal string alongside
			/// the raw error text.
			/// </summary>
			internal void SetError(L0DisconnectReason reason, string error)
			{
				int reportingReason = DisconnectReason2ReportingReason(reason);
				DisconnectReason = reportingReason.ToString();
				ErrorCode = error;
			}

			[XmlAttribute("Dev")]
			public string DeviceId { get; set; }

			[XmlAttribute("IMSI")]
			public string IMSI { get; set; }

			/// <summary>
			/// The disconnected flag is tested first: 0x1005 maps to 1000 + 5 = 1005, 0x2003 to
			/// 2000 + 3 = 2003, and a value with both flags such as 0x3002 keeps the 0x2000 bit,
			/// giving 1000 + 8194 = 9194; unmatched reasons log an error and return 0.
			/// </summary>
			private static int DisconnectReason2ReportingReason(L0DisconnectReason dr)
			{
				const int disconnectedFlag = 0x1000;
				const int failedFlag = 0x2000;
				int reportingReason = 0;
				if (((int)dr & disconnectedFlag) != 0) {
					reportingReason = 1000 + ((int)dr & ~disconnectedFlag);
				} else if (((int)dr & failedFlag) != 0) {
					reportingReason = 2000 + ((int)dr & ~failedFlag);
				} else if (dr == L0DisconnectReason.ManuallDisconnect) {
					reportingReason = 1;
				}
				else
				{
					ReportingManager.Logger.Log(TraceLevel.Error, "DisconnectReason2ReportingReason(" + dr + ") unknown");
				}
				return reportingReason;
			}

			[XmlAttribute("Discon")]
			public string DisconnectReason { get; set; }

			[XmlAttribute("Err")]
			public string ErrorCode { get; set; }

			[XmlAttribute("Acc")]
			public int Account { get; set; }

			[XmlAttribute("APN")]
			public string APN { get; set; }

			[XmlAttribute("N")]
			public long NetworkAvailable { get; set; }

			/// <summary>
			/// Measured from ConnectedTicks, which is 0 until SetConnected or SetConnectedWlan sets
			/// it.
			/// </summary>
			[XmlIgnore]
			internal long TimeSinceConnected
			{
				get
				{
					return Utilities.Duration100Millisecond(ConnectedTicks, TickProvider.GetTickCount());
				}
			}

			[XmlIgnore]
			internal long ConnectedTicks { get; set; }

			[XmlIgnore]
			public string IMEI { get; private set; }

			[XmlIgnore]
			internal ConnectionType CurrentBearer { get; set; }

			[XmlIgnore]
			public int CurrentNetworkId { get; private set; }

			[XmlIgnore]
			internal bool CurrentIsRoaming { get; private set; }

			[XmlIgnore]
			public string HomeOpId { get; private set; }

			/// <summary>
			/// Baselines that UpdateUsage subtracts from running totals; callers set them, and they
			/// are not serialized.
			/// </summary>
			[XmlIgnore]
			internal long LastDuration { get; set; }

			[XmlIgnore]
			public long LastDown { get; set; }

			[XmlIgnore]
			internal long LastUp { get; set; }

			[XmlIgnore]
			public string CurrentLAC { get; private set; }

			[XmlIgnore]
			internal string CurrentCellId { get; private set; }
			[XmlIgnore]
			public ConnectionState State { get; private set; }

			[XmlIgnore]
			internal string IMSI_NH { get; private set; }

			/// <summary>
			/// The event list follows on its own line, each event on its own lines.
			/// </summary>
			public override string ToString()
			{
				return base.ToString() + ";State=" + State + ";N=" + NetworkAvailable + ";Dev=" + DeviceId + ";IMSI=" + IMSI + ";Acc=" + Account
					+ Environment.NewLine + "-APN=" + APN + ";IMEI=" + IMEI + ";Disc=" + DisconnectReason + ":" + ErrorCode
					+ ";Last Dur=" + LastDuration + ";Down|Up=" + LastDown + "|" + LastUp + Environment.NewLine + EvList;
			}

			/// <summary>
			/// Besides appending, the event's network, roaming, bearer and location values become
			/// the connection's Current* values.
			/// </summary>
			internal void AddConnectionEvent(ConnectionEvent ev)
			{
				EvList.EventList.Add(ev);
				CurrentNetworkId = ev.NetworkId;
				CurrentIsRoaming = ev.IsRoaming;
				CurrentBearer = ev.CurrentBearer;
				CurrentLAC = ev.LAC;
				CurrentCellId = ev.Cell;
			}

			/// <summary>
			/// A WLAN event carries zero counters, bearer CT_WIFI and empty location fields.
			/// </summary>
			internal void AddWlanConnectionEvent()
			{
				long duration = 0;
				int networkId = 0;
				bool isRoaming = false;
				ConnectionType currentBearer = ConnectionType.CT_WIFI;
				long down = 0;
				long up = 0;
				string lac = String.Empty;
				string cell = String.Empty;

				ConnectionEvent ev = new ConnectionEvent(duration, networkId, isRoaming, currentBearer, down, up, lac, cell);

				AddConnectionEvent(ev);
			}
		}

		[Serializable]
		public sealed class ConnectionEventList
		{
			[XmlIgnore]
			public Connection CurrentConnection { get; set; }

			/// <summary>
			/// Never returns null: on an empty list a default event is created and appended, so a
			/// read can grow the list.
			/// </summary>
			public ConnectionEvent	LastConnectionEvent()
			{
				if (EventList.Count > 0)
				{
					return EventList[EventList.Count - 1];
				}
				else
				{
					ReportingManager.Logger.Log(TraceLevel.Verbose, "GetLastEntry: empty EvList! Caller=" + StackHandler.GetCaller());
					ConnectionEvent ev = new ConnectionEvent();
					EventList.Add(ev);
					return ev;
				}
			}

			internal void Update(ConnectionType bearer, long duration, long down, long up)
			{
				UpdateUsage(bearer, duration, down, up);
			}

			/// <summary>
			/// Values below 0 or above int.MaxValue are only logged with a stack trace; they are
			/// still stored on the event.
			/// </summary>
			internal void Update(ConnectionType bearer, long duration, long down, long up,
					long maxDown, long maxUp, long minDown, long minUp)
			{
				if (maxDown < 0 || maxDown > int.MaxValue || maxUp < 0 || maxUp > int.MaxValue
						|| minDown < 0 || minDown > int.MaxValue || minUp < 0 || minUp > int.MaxValue)
				{
					StackTrace stackTrace = new StackTrace();
					ReportingManager.Logger.Log(TraceLevel.Error, "Update(bearer={0}, {1}/{2}/{3}/{4}) {5}", bearer, maxDown, maxUp, minDown, minUp, stackTrace.ToString());
				}

				ConnectionEvent lastConnEv = UpdateUsage(bearer, duration, down, up);

				lastConnEv.MaxDown = maxDown;
				lastConnEv.MaxUp = maxUp;
				lastConnEv.MinDown = minDown;
				lastConnEv.MinUp = minUp;
			}

			/// <summary>
			/// CurrentConnection must be set, or the baseline reads throw; for example a running
			/// duration of 600 with LastDuration 400 stores 200 on the last event. Bearer is
			/// written directly, so it can differ from that event's CurrentBearer.
			/// </summary>
			private ConnectionEvent UpdateUsage(ConnectionType bearer, long duration, long down, long up)
			{
				int iBearer = (int)bearer;
				ConnectionEvent lastConnEv = LastConnectionEvent();
				lastConnEv.Bearer = iBearer.ToString();
				lastConnEv.Duration = duration - CurrentConnection.LastDuration;
				lastConnEv.Down = down - CurrentConnection.LastDown;
				lastConnEv.Up = up - CurrentConnection.LastUp;
				return lastConnEv; //for transfer update
			}

			[XmlElement("E", typeof(ConnectionEvent))]
			public List<ConnectionEvent> EventList { get; set; }

			public ConnectionEventList()
			{
				EventList = new List<ConnectionEvent>();
			}

			public override string ToString()
			{
				StringBuilder sb = new StringBuilder(800);
				foreach (ConnectionEvent ce in EventList)
				{
					sb.AppendLine(ce.ToString());
				}
				return sb.ToString();
			}
		}

		/// <summary>
		/// Kept through the Rx and Tx properties, which are XmlIgnore, so these attributes do not
		/// reach the report XML through ConnectionEvent.
		/// </summary>
		[Serializable]
		public class ConnectionTransfer
		{
			[XmlAttribute("Load")]
			public long Load { get; set; }

			[XmlAttribute("IdleTime")]
			public long IdleTime { get; set; }

			[XmlAttribute("Quantiles")]
			public string Quantiles { get; set; }

			[XmlAttribute("MinLoad")]
			public long MinLoad { get; set; }

			[XmlAttribute("MaxLoad")]
			public long MaxLoad { get; set; }

			public override string ToString()
			{
				return "Load=" +  Load + ", IdleTime=" + IdleTime + ", Quantiles=" + Quantiles
					+ ", MinLoad=" + MinLoad + ", MaxLoad=" + MaxLoad;
			}
		}

		[Serializable]
		public class ConnectionEvent
		{
			/// <summary>
			/// Count of comma-separated zeros in the initial QDown and QUp strings.
			/// </summary>
			private const int NumberQuantiles = 5;

			private readonly DateTime created;

			private ConnectionType currentBearer;
			private readonly ConnectionTransfer rx;
			private readonly ConnectionTransfer tx;

			/// <summary>
			/// Chains to the full constructor with zero counters, default bearer and empty
			/// location.
			/// </summary>
			public ConnectionEvent()
				: this(0, 0, false, default(ConnectionType), 0, 0, string.Empty, string.Empty)
			{
			}

			/// <summary>
			/// created is a private field, so it is not serialized and shows up only in ToString.
			/// </summary>
			public ConnectionEvent(long duration, int networkId, bool isRoaming, ConnectionType currentBearer, long down, long up, string lac, string cell)
			{
				created = DateTime.Now;
				Duration = duration;
				NetworkId = networkId;
				IsRoaming = isRoaming;
				CurrentBearer = currentBearer;
				Down = down;
				Up = up;
				LAC = lac;
				Cell = cell;
				QDown = String.Empty;
				QUp = String.Empty;
				rx = new ConnectionTransfer();
				tx = new ConnectionTransfer();

				// Five "0," pieces with the trailing comma trimmed give "0,0,0,0,0"; QUp gets the
				// same string.
				StringBuilder sb = new StringBuilder(16);
				for (int i = 0; i < NumberQuantiles; i++)
				{
					sb.Append("0,");
				}
				sb.Length -= 1;
				QDown = sb.ToString();
				QUp = QDown;
			}

			[XmlAttribute("Net")]
			public int NetworkId { get; set; }

			[XmlAttribute("R")]
			public bool IsRoaming { get; set; }

			[XmlAttribute("LAC")]
			public string LAC { get; set; }

			[XmlAttribute("Cell")]
			public string Cell { get; set; }

			[XmlAttribute("Bearer")]
			public string Bearer { get; set; }

			[XmlAttribute("D")]
			public long Duration { get; set; }

			[XmlAttribute("Down")]
			public long Down { get; set; }

			[XmlAttribute("Up")]
			public long Up { get; set; }

			[XmlAttribute("DIdleDown")]
			public long DIdleDown { get; set; }

			[XmlAttribute("QDown")]
			public string QDown { get; set; }

			[XmlAttribute("MinDown")]
			public long MinDown { get; set; }

			[XmlAttribute("MaxDown")]
			public long MaxDown { get; set; }

			[XmlAttribute("DIdleUp")]
			public long DIdleUp { get; set; }

			[XmlAttribute("QUp")]
			public string QUp { get; set; }

			[XmlAttribute("MinUp")]
			public long MinUp { get; set; }

			[XmlAttribute("MaxUp")]
			public long MaxUp { get; set; }


			/// <summary>
			/// Setting the bearer also updates the serialized Bearer attribute to its numeric
			/// string.
			/// </summary>
			[XmlIgnore]
			public ConnectionType CurrentBearer { get { return currentBearer; }
				set {
						currentBearer = value;
						Bearer = GetBearer(currentBearer);
					}
			}

			[XmlIgnore]
			public ConnectionTransfer Rx { get { return rx; } }

			[XmlIgnore]
			public ConnectionTransfer Tx { get { return tx; } }

			public override string ToString()
			{
				return " +"+ created.ToString("HH:mm:ss") + " D=" + Duration + ";B=" + Bearer + "(" + currentBearer + ");N=" + NetworkId + "(" + IsRoaming + ");Loc=" + LAC + "|" + Cell
					+ Environment.NewLine + "  *Down=" + Down + " / Idle=" + DIdleDown + " / Q=" + QDown + " / MinMax="+ MinDown + "|" + MaxDown
					+ Environment.NewLine + "  *Up=  " + Up + " / Idle=" + DIdleUp + " / Q=" + QUp + " / MinMax=" + MinUp + "|" + MaxUp;
			}

			/// <summary>
			/// Returns the enum's integer value as a decimal string, for example 3 becomes "3".
			/// </summary>
			private static string GetBearer(ConnectionType ct)
			{
				int index = (int)ct;
				return index.ToString();
			}
		}
	}
}
