/*
 * Stands in for a real IL2Connection: it reports a fixed name, a disconnected status, no connect
 * permission and default values, ignores every setter, and never raises Changed itself.
 */
using System;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;

namespace Galrotro.BusinessLogic
{
	/// <summary>
	/// NullObject for IConnection
	/// </summary>
	internal class NullConnection : IL2Connection
	{ 
		#region IL2Connection Members
		public string Name
		{
			get { return @"NULL"; }
		}

		public bool IsValidObject
		{
			get { return true; }
		}

		public ConnectionStatus Status
		{
			get { return ConnectionStatus.Disconnected; }
		}

		public ThroughputSample Throughput
		{
			get { return throughput; }
		}

		public ConnectReason ConnectReason
		{
			get { return ConnectReason.UserRequest; }
			set { } // nothing
		}

		public L0DisconnectReason DisconnectReason
		{
			get { return default(L0DisconnectReason); }
			set { } // nothing
		}

		public bool IsConnectAllowed
		{
			get { return false; }
			set { } // nothing
		}

		public IPVersionSupport IPVersionSupport
		{
			get { return default(IPVersionSupport); }
			set { } // nothing
		}

		/// <summary>
		/// Created once per instance, so Throughput returns the same sample object on every call.
		/// </summary>
		private ThroughputSample throughput = new ThroughputSample();

	    #region Changed
		public event EventHandler<ConnectionEventArgs> Changed;
		#endregion
		#endregion
	}
}
