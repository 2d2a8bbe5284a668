/*
 * Builds the data used when prompting about a connection. CreateObject checks both arguments, then
 * tests the connection for the LAN, WLAN and WWAN interfaces in that order, so a connection that
 * implements more than one gets the first match. SetNetwork prefers the connection's own name and
 * otherwise uses the radio service's network.
 */
using Galrotro.Contracts.Adapter;
using Galrotro.Core.Contracts;
using Galrotro.Data;

namespace QUALALIA.ApplicationHost.Impl
{
	internal class DataForPromptBase
	{
		internal RadioService Service { get; set; }
		internal string BearerString { get; set; }
		internal string Network { get; set; }
		internal RankModuleType TypeOfBearer { get; set; }
		internal bool WinConnectAutomatically { get; set; }

		internal static DataForPromptBase CreateObject(IL2Connection connection, IServiceManager serviceManager)
		{
			if (connection == null)
			{
				throw new System.ArgumentNullException("connection");
			}

			if (serviceManager == null)
			{
				throw new System.ArgumentNullException("serviceManager");
			}

			IL2LanConnection lan = connection as IL2LanConnection;
			if (lan != null)
			{
				return new DataForPromptLan(lan, serviceManager);
			}

			IL2WlanConnection wlan = connection as IL2WlanConnection;
			if (wlan != null)
			{
				return new DataForPromptWlan(wlan, serviceManager);
			}

			IL2WwanConnection wwan = connection as IL2WwanConnection;
			if (wwan != null)
			{
				return new DataForPromptWwan(wwan, serviceManager);
			}

			// A connection that is none of the three kinds ends here, and the message carries its
			// runtime type.
			System.Type type = connection.GetType();
			throw new System.ArgumentException(string.Format("connection type is invalid ({0})", type));
		}

		protected virtual void SetNetwork(IL2Connection connection)
		{
			if (connection == null)
			{
				return;
			}

			// An invalid connection or an empty name falls back to the service's network; with no
			// Service either, Network keeps its previous value.
			if (!connection.IsValidObject || string.IsNullOrEmpty(connection.Name))
			{
				if (Service != null)
				{
					Network = Service.Network;
				}
			}
			else
			{
				Network = connection.Name;
			}
		}
	}
}
