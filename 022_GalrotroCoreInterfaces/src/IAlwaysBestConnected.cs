/*
 * A component reports its method, switching mode, roaming state and QoS handling flag. It raises
 * events that ask for decisions, send notifications, and request that an IConnection be connected
 * or disconnected with a reason.
 */
namespace Galrotro.Core.Interfaces
{
	using System;
	using Galrotro.Core.Contracts;
	using Galrotro.Base.Contracts;
	using Galrotro.Data;


	internal enum AbcMethodType
	{
		Unknown,
		Off,
		AlwaysBestConnected,

		// Names the core uses
		IcmpAbc = AlwaysBestConnected,
	}


	internal interface IAlwaysBestConnected
	{
		AbcMethodType AbcMethod { get; }
		SwitchingBehaviourMode SwitchingMode { get; }
		bool? IsRoaming { get; }
		bool SpecialQosHandling { get; }

		event Action<IL2AbcDecisionRequestInfo> DecisionRequest;
		event Action<IL2AbcNotificationInfo> Notification;
		event Action<IConnection, ConnectReason> AbcConnect;
		event Action<IConnection, L0DisconnectReason> AbcDisconnect;

		bool DecideAboutOldAction(bool actionConfirmed, bool suspend, int actionId);
		bool IsOutdatedAction(int actionId);
	}
}
