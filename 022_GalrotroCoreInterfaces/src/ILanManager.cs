/*
 * A LAN manager that fills a list supplied by the caller with its connections and reports the
 * current interface.
 */
namespace Galrotro.Core.Interfaces
{
	using System.Collections.Generic;
	using Galrotro.Core.Contracts;


	internal interface ILanManager : IL2LanManager
	{
		void GetConnections(IList<ILanConnection> connections);
		ILanInterface GetCurrentInterface();
	}
}
