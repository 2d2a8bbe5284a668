namespace Galrotro.Core.Interfaces
{
	/// <summary>
	/// A session over a WLAN connection.
	/// </summary>
	internal interface IWlanSession : ISession
	{
	}
}
