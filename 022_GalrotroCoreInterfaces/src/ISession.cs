/*
 * A session exposes its name, state, activity and connection, the time each state was entered, and
 * corporate and VPN flags.
 */
namespace Galrotro.Core.Interfaces
{
	using System;


	internal enum SessionState
	{
		Unknown,
		Establishing,
		Established,
		Breaking,
		Broken,

		// Names the core uses
		Disconnected = Broken,
		Release = Breaking,
	}


	internal enum SessionActivity
	{
		Unknown,
		Idle,
		Busy,

		// Names the core uses
		Active = Busy,
	}
	

	internal interface ISession
	{
		string Name { get; }
		SessionState State { get; }
		SessionActivity Activity { get; }
		IConnection Connection { get; }
		DateTime Establishing { get; }
		DateTime Established { get; }
		DateTime Breaking { get; }
		DateTime Broken { get; }

		bool IsCorporate { get; }
		bool IsVpnSession { get; }
	}
}
