/*
 * Joins both connection contracts and adds login state, checks for WISPr and for changes outside
 * Misalia, and setters for the throughput and connect reason that IConnection only reads.
 */
namespace Galrotro.Core.Interfaces
{
	using Galrotro.Core.Contracts;
	using Galrotro.DeviceAccess.Contracts;


	internal interface IWlanConnection : IL2WlanConnection, IConnection
	{
		bool IsLoggedIn { get; set; }
		bool IsWisprConnection();
		bool IsDisconnectedOutsideMisalia();
		bool IsConnectedOutsideMisalia();

		void SetThroughput(ThroughputSample throughput);
		void SetConnectReason(ConnectReason reason);
	}
}
