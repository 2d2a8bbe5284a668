/*
 * Connect and Disconnect take no reason, so the reason reaches the manager separately through
 * BeforeConnect, BeforeDisconnect or SetDisconnectReason. AfterDisconnect follows the same
 * pattern. The manager also fills a caller's list with its connections.
 */
namespace Galrotro.Core.Interfaces
{
	using System.Collections.Generic;
    using Galrotro.Core.Contracts;
	using Galrotro.Base.Contracts;
	using Galrotro.Data;


	internal interface IWlanManager : IL2WlanManager
	{
		void BeforeConnect(IWlanConnection connection, ConnectReason connectReason);
		bool Connect(IWlanConnection connection);
		void BeforeDisconnect(IWlanConnection connection, L0DisconnectReason disconnectReason);
		bool Disconnect(IWlanConnection connection);
		void AfterDisconnect(IWlanConnection connection);
		void SetDisconnectReason(IWlanConnection connection, L0DisconnectReason reason);

		void GetConnections(IList<IWlanConnection> connections);
		IWlanInterface GetCurrentInterface();
    }
}
