/*
 * Tracks the operating-system network interface whose Id equals a device id and caches its
 * description, status, speed and IPv4 byte counts. ReadInformation finds the interface, searching
 * again while none is held or it is marked obsolete, and takes a snapshot of its values. Most
 * getters re-read the live interface when one is held, but byte counts come only from the last
 * ReadInformation. Reset marks the counters so that the next positive reading becomes a new
 * baseline, and SentBytes and ReceivedBytes then report traffic since that baseline.
 */
namespace MbnHelper {
	using System;
	using System.Diagnostics;
	using System.Net;
	using System.Net.Sockets;
	using System.Net.NetworkInformation;
	using System.Text;

	internal class MbbNetwork {
		private NetworkInterface m_Network = null;
		private OperationalStatus m_OperationalStatus;
		private long m_Speed;
		private long m_BytesSent;
		private long m_BytesReceived;
		/// <summary>
		/// Baselines that are subtracted from the snapshot counts.
		/// </summary>
		private long m_BytesSentOffset = 0;
		private long m_BytesReceivedOffset = 0;

		private String m_DeviceID = String.Empty;
		private String m_Description = String.Empty;
		private String m_Id = String.Empty;
		private String m_Name = String.Empty;

		/// <summary>
		/// Starts as true so the first ReadInformation searches; a caller can set IsObsolete to
		/// force a new search.
		/// </summary>
		private bool m_IsObsolete = true;
		/// <summary>
		/// True means the next positive snapshot read by the getter becomes the baseline.
		/// </summary>
		private bool m_BytesSentReset = true;
		private bool m_BytesReceivedReset = true;

		//For debugging/trace purposes
		static int objId = 0;
		/// <summary>
		/// Copied from a static counter that the constructor increments, so instances are numbered
		/// in creation order for log lines.
		/// </summary>
		public int ObjId = 0;

		public MbbNetwork() {
			objId++;
			ObjId = objId;
			MbnHelperLogger.Log(TraceLevel.Info, "MbbNetwork CTOR ObjId=" + ObjId);
		}

		internal void ReadInformation(String DeviceID) {
			// If no interface matches, m_Network keeps its previous value and the obsolete flag
			// stays set, so the next call searches again; a match clears the flag and stops
			// further searches.
			if (this.m_Network == null || this.m_IsObsolete) {
				m_DeviceID = DeviceID;
				NetworkInterface[] allInterfaces = NetworkInterface.GetAllNetworkInterfaces();
				if (allInterfaces != null) {
					for (int i = 0; i < allInterfaces.Length; i++) {
						if (allInterfaces[i].Id == DeviceID) {
							this.m_IsObsolete = false;
							this.m_Network = allInterfaces[i];
							break;
						}
					}
				}
			}
			if (this.m_Network != null) {
				this.m_Description = this.m_Network.Description;
				this.m_Id = this.m_Network.Id;
				this.m_Name = this.m_Network.Name;
				this.m_OperationalStatus = this.m_Network.OperationalStatus;
				this.m_Speed = this.m_Network.Speed;
				// These counts are snapshots, so SentBytes and ReceivedBytes do not change until
				// the next call here.
				IPv4InterfaceStatistics statistics = this.m_Network.GetIPv4Statistics();
				this.m_BytesSent = statistics.BytesSent;
				this.m_BytesReceived = statistics.BytesReceived;
			}
		}

		public String Description {
			get {
				if (this.m_Network != null)
					this.m_Description = this.m_Network.Description;
				return this.m_Description;
			}
		}

		public String Id {
			get {
				if (this.m_Network != null)
					this.m_Id = this.m_Network.Id;
				return this.m_Id;
			}
		}

		public String Name {
			get {
				if (this.m_Network != null)
					this.m_Name = this.m_Network.Name;
				return this.m_Name;
			}
		}

		public NetworkInterfaceType Type {
			get {
				if (this.m_Network != null)
					return this.m_Network.NetworkInterfaceType;
				return NetworkInterfaceType.Unknown;
			}
		}

		public OperationalStatus OperationalStatus {
			get {
				if (this.m_Network != null)
					this.m_OperationalStatus = this.m_Network.OperationalStatus;
				return this.m_OperationalStatus;
			}
		}

		public long Speed {
			get {
				if (this.m_Network != null)
					this.m_Speed = this.m_Network.Speed;
				return this.m_Speed;
			}
		}

		/// <summary>
		/// The baseline is taken at the first read after Reset that sees a positive snapshot. For
		/// example, a snapshot of 5000 gives 0 and sets the baseline to 5000, and a later
		/// ReadInformation reading 7000 gives 2000. With no interface, the raw snapshot is
		/// returned.
		/// </summary>
		public long SentBytes {
			get {
				if (this.m_Network != null) {
					if (this.m_BytesSentReset && this.m_BytesSent > 0) {
						this.m_BytesSentOffset = this.m_BytesSent;
						this.m_BytesSentReset = false;
					}
					return this.m_BytesSent - this.m_BytesSentOffset;
				}
				return this.m_BytesSent;
			}
		}

		/// <summary>
		/// Uses the same baseline scheme as SentBytes, applied to received bytes.
		/// </summary>
		public long ReceivedBytes {
			get {
				if (this.m_Network != null) {
					if (this.m_BytesReceivedReset && this.m_BytesReceived > 0) {
						this.m_BytesReceivedOffset = this.m_BytesReceived;
						this.m_BytesReceivedReset = false;
					}
					return this.m_BytesReceived - this.m_BytesReceivedOffset;
				}
				return this.m_BytesReceived;
			}
		}

		/// <summary>
		/// Returns the first IPv4 unicast address in the interface's list, or null when no
		/// interface is held or none is IPv4.
		/// </summary>
		public IPAddress IP4Address {
			get {
				if (this.m_Network != null)
					foreach (UnicastIPAddressInformation ip in this.m_Network.GetIPProperties().UnicastAddresses) {
						if (ip.Address.AddressFamily == AddressFamily.InterNetwork) {
							return ip.Address;
						}
					}
				return null;
			}
		}

		public bool IsObsolete {
			get { return m_IsObsolete; }
			internal set { m_IsObsolete = value; }
		}

		/// <summary>
		/// Returns the IPv4 interface index, or 0 when no interface is held.
		/// </summary>
		public uint InterfaceIndex {
			get {
				if (this.m_Network != null)
					return (uint)this.m_Network.GetIPProperties().GetIPv4Properties().Index;
				return 0;
			}
		}

		/// <summary>
		/// Only sets the flags; the baselines move at the next getter read that sees a positive
		/// count, not now.
		/// </summary>
		public void Reset() {
			TrafficReset();
		}

		// reset traffic status
		private void TrafficReset() {
			m_BytesReceivedReset = true;
			m_BytesSentReset = true;
		}

		public override String ToString() {
			StringBuilder sb = new StringBuilder();
			sb.Append(String.Format("Description: {0}", this.Description));
			sb.Append(String.Format(" | Id: {0}", this.Id));
			sb.Append(String.Format(" | Name: {0}", this.Name));
			sb.Append(String.Format(" | Type: {0}", this.Type));
			sb.Append(String.Format(" | OperationalStatus: {0}", this.OperationalStatus));
			sb.Append(String.Format(" | Speed: {0}", this.Speed));
			sb.Append(String.Format(" | BytesSent: {0}", this.SentBytes));
			sb.Append(String.Format(" | BytesReceived: {0}", this.ReceivedBytes));
			sb.Append(String.Format(" | InterfaceIndex: {0}", this.InterfaceIndex));
			sb.Append(String.Format(" | IP4Address: {0}", this.IP4Address));
			sb.Append(String.Format(" | DHCP: {0}", this.DHCP_ToString()));
			sb.Append(String.Format(" | DNS: {0}", this.DNS_ToString()));
			sb.Append(String.Format(" | IsObsolet: {0}", this.IsObsolete));
			return sb.ToString();
		}

		private string DNS_ToString() {
			if (this.m_Network != null)
				return ToString(this.m_Network.GetIPProperties().DnsAddresses);
			return string.Empty;
		}

		private string DHCP_ToString() {
			if (this.m_Network != null)
				return ToString(this.m_Network.GetIPProperties().DhcpServerAddresses);
			return string.Empty;
		}

		/// <summary>
		/// Joins addresses with ", " and returns the text "null" when the collection is empty.
		/// </summary>
		private string ToString(System.Net.NetworkInformation.IPAddressCollection sddresses) {
			String addr = "null";
			foreach (IPAddress address in sddresses) {
				if (addr == "null")
					addr = address.ToString();
				else
					addr += ", " + address.ToString();
			}
			return addr;
		}
	}
}
