namespace Galrotro.Core.Interfaces
{
	/// <summary>
	/// A session over a LAN connection.
	/// </summary>
	internal interface ILanSession : ISession
	{
	}
}
