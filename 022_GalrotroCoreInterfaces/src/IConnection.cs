/*
 * A connection exposes its status, latest throughput sample, and connect and disconnect reasons,
 * and its Changed event passes the connection itself to handlers.
 */
namespace Galrotro.Core.Interfaces
{
	using Galrotro.Core.Contracts;
	using Galrotro.Base.Contracts;
	using Galrotro.DeviceAccess.Contracts;
	using System;


	internal interface IConnection : IL2Connection
	{
		ConnectionStatus Status { get; }
		ThroughputSample Throughput { get; }

		ConnectReason ConnectReason { get; }
		L0DisconnectReason DisconnectReason { get; }

		event Action<IConnection> Changed;

		IPVersionSupport IPVersionSupport { get; set; }
	}
}
