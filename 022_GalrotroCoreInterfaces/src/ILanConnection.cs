namespace Galrotro.Core.Interfaces
{
	using Galrotro.Core.Contracts;


	/// <summary>
	/// The wired connection as the core handles it: LanManager hands these out and the sessions
	/// and ABC tell LAN sessions apart by this type.
	/// </summary>
	internal interface ILanConnection : IL2LanConnection, IConnection
	{
	}
}
