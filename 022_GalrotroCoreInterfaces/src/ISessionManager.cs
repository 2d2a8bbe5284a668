/*
 * A session manager that reports network connectivity, checks for sessions that match a caller's
 * predicate, and connects or disconnects WLAN connections with a reason.
 */
namespace Galrotro.Core.Interfaces
{
	using Galrotro.Core.Contracts;
	using Galrotro.Base.Contracts;


	/// <summary>
	/// A predicate that returns true for a session that matches.
	/// </summary>
	internal delegate bool SessionCriterion(ISession session);


	internal interface ISessionManager : IL2SessionManager
	{
		bool NetworkConnected { get; }

		bool DoesSessionExist(SessionCriterion criterion);
		ISession GetDefaultSession();

		bool IsSimValid();
		void SetReasonForDisconnecting(IConnection oldConnection, IConnection newConnection);
		void Connect(IWlanConnection wlanConnection, ConnectReason reason);
		void Disconnect(IWlanConnection wlanConnection, L0DisconnectReason reason);
	}
}
