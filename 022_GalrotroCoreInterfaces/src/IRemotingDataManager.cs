/*
 * A public contract that accepts extra exceptions and changes the connection or event data passed
 * to it.
 */
namespace Galrotro.Core.Interfaces
{
	using System;
	using Galrotro.Data;

	public interface IRemotingDataManager
	{
		void AddExtraException(Exception extraException);
		void ManipulateData(ConnectionData data);
		void ManipulateData(EventData data);
	}
}
