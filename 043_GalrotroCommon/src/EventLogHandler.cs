using System;
using System.Diagnostics;

using Galrotro.Base.Contracts;

namespace Galrotro.Common
{
	/// <summary>
	/// Writes entries of the main application to the Windows event log.
	/// </summary>
	public static class EventLogHandler
	{
		#region Membermethods
		/// <summary>
		/// Writes an entry under the main application's event source. The source is made by
		/// the setup and the service; when it is missing or the event log can't be written,
		/// the entry is dropped, so callers in error paths never get an exception from here.
		/// </summary>
		/// <param name="message">text of the entry</param>
		/// <param name="writeToLog">true to write the message to the Common log as well</param>
		/// <param name="entryType">type of the entry</param>
		public static void Write(string message, bool writeToLog, EventLogEntryType entryType)
		{
			if (writeToLog)
			{
				CommonLogger.CL.Log(ToTraceLevel(entryType), "EventLog: " + message);
			}

			try
			{
				EventLog.WriteEntry(CommonStrings.MainApplicationEventSourceName, message, entryType);
			}
			catch (Exception e)
			{
				if (writeToLog)
				{
					CommonLogger.CL.Log(TraceLevel.Warning, "EventLog not written: " + e.Message);
				}
			}
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Log level that fits an event log entry type.
		/// </summary>
		private static TraceLevel ToTraceLevel(EventLogEntryType entryType)
		{
			switch (entryType)
			{
				case EventLogEntryType.Error:
				case EventLogEntryType.FailureAudit:
					return TraceLevel.Error;
				case EventLogEntryType.Warning:
					return TraceLevel.Warning;
				default:
					return TraceLevel.Info;
			}
		}
		#endregion
	}
}
