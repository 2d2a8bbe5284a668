namespace Galrotro.Core.Contracts
{
	/// <summary>
	/// Identifies the VPN client a message or prompt belongs to.
	/// </summary>
	public enum ClientType
	{
		Common,
		CiscoAnyConnect,
		Fortinet,
		Cisco,

		// Names the shortcut model (057) uses
		Nokia,
		Pulse,
	}
}
