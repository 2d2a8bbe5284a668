/*
 * Connects to a WLAN by connection name, and disconnects from the current one.
 */
namespace Galrotro.Core.Contracts
{
	public interface IL2WlanService
	{
		#region methods

		void ConnectToWlanConnection(string connectionName);

		void DisconnectFromCurrentWlanConnection();

		#endregion
	}
}
