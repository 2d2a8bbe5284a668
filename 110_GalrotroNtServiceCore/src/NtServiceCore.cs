/*
 * Starts and stops the service's subsystems in a fixed order and gives them a shared event log
 * writer. OnStart creates the log, the client database, the conflict manager, the modem converter,
 * the device manager, routing and then process communication. OnStop tears them down in a
 * different order, starting with the device manager, and closes the log last.
 */
using System.Diagnostics;


namespace Galrotro.NtService.Core
{
	public static class NtServiceCore
	{
		private static EventLog serviceLog;

		// The device manager hands a device that needs converting to it.
		internal static ConverterToModem converterToModem;

		public static void OnStart()
		{
			Initialize();
		}

		public static void OnStop()
		{
			Deinitialize();
		}

		/// <summary>
		/// Does nothing before Initialize or after Deinitialize, and swallows any failure to write
		/// the entry, so callers never see a logging exception.
		/// </summary>
		internal static void WriteInfoMessage(string message)
		{
			if (serviceLog == null)
			{
				return;
			}
			try
			{
				serviceLog.WriteEntry(message);
			}
			catch
			{
			}
		}

		internal static void WriteErrorMessage(string message)
		{
			if (serviceLog == null)
			{
				return;
			}
			try
			{
				serviceLog.WriteEntry(message, EventLogEntryType.Error);
			}
			catch
			{
			}
		}
		
		private static void Initialize()
		{
			serviceLog = new EventLog(Galrotro.Base.Contracts.CommonStrings.ApplicationEventLogName,
				".",
				Galrotro.Base.Contracts.CommonStrings.NtServiceEventSourceName);

			ClientDatabase.CurrentDatabase = new ClientDatabase();

			ConflictManager.Initialize();

			converterToModem = new ConverterToModem();
			DeviceManager.Initialize();

			RoutingManager.Initialize();

			ProcessCommunication.Initialize();
		}

		private static void Deinitialize()
		{
			DeviceManager.Deinitialize();

			ProcessCommunication.Deinitialize();

			ConflictManager.Deinitialize();

			RoutingManager.Deinitialize();

			ClientDatabase.CurrentDatabase = null;

			serviceLog.Close();
			serviceLog = null;
		}
	}
}
