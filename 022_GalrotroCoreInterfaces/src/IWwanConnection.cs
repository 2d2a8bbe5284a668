/*
 * A WWAN connection with a profile, connect and disconnect calls that take a reason, and setters
 * for the reasons IConnection only reads.
 */
namespace Galrotro.Core.Interfaces
{
	using Galrotro.Core.Contracts;
	using Galrotro.Base.Contracts;


	internal interface IWwanConnection : IL2WwanConnection, IConnection
	{
		IWwanConnectionProfile Profile { get; }
		
		void Connect(ConnectReason reason);
		void Disconnect(L0DisconnectReason reason);

		void SetConnectReason(ConnectReason reason);
		void SetDisconnectReason(L0DisconnectReason reason);
	}
}
