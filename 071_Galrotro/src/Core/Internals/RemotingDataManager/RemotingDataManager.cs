namespace Galrotro.Core.Internals.RemotingDataManager
{
	using System;
	using System.Collections.Generic;

	using Galrotro.LogEngine;
	using Galrotro.Core.Interfaces;
	using Galrotro.Core.Contracts;
	using Galrotro.Data;

	/// <summary>
	/// Manipulates the data that is send to the application before delivering it.
	/// It does implement <see cref="T:Galrotro.Core.Contracts.IL2RemotingDataManager"/>.
	/// </summary>
	/// <remarks>
	/// <list type="bullet">
	///		<item><description>
	///			This data manager manipulates the eventdata and connectiondata.
	///		</description></item>
	/// </list>
	/// </remarks>
	internal class RemotingDataManager : IL2RemotingDataManager
	{
		private readonly Logger logger;
		/// <summary>
		/// Errors queued by AddExtraException wait here until the next EventData passes through;
		/// access only under eventDataExceptionsLock.
		/// </summary>
		private readonly List<Exception> eventDataExceptions;
		private readonly object eventDataExceptionsLock;
		private TransferAndThroughputUpdater throughputUpdater;

		/// <exception cref="T:System.ArgumentNullException">
		/// extraException parameter is null
		/// </exception>
		public void AddExtraException(Exception extraException)
		{
			if (extraException == null)
			{
				throw new ArgumentNullException("extraException");
			}

			// AddExtraException and UpdateEventDataExceptions may run on different threads, so
			// both touch the list only under this lock.
			lock (eventDataExceptionsLock)
			{
				eventDataExceptions.Add(extraException);
			}
		}

		/// <summary>
		/// Manipulates the connection data.
		///  Modifies the parameter.
		/// </summary>
		public void ManipulateData(ConnectionData data)
		{
			// A null ConnectionData is silently ignored rather than rejected, unlike
			// AddExtraException.
			if (data == null)
			{
				return;
			}
			UpdateBearer(data);
			throughputUpdater.UpdateThroughputValues(data);
		}

		public void ManipulateData(EventData data)
		{
			if (data == null)
			{
				return;
			}
			UpdateEventDataExceptions(data);
		}

		private void UpdateBearer(ConnectionData data)
		{
			data.Bearer = RadioAccessTech.SendToGui(data.Bearer);
		}

		private void UpdateEventDataExceptions(EventData data)
		{
			lock(eventDataExceptionsLock)
			{
				// With nothing queued, data.Errors is left as it came in and StatusExtraErrors is
				// not set.
				if (eventDataExceptions.Count < 1)
				{
					return;
				}
				if (data.Errors != null)
				{
					// Errors already on the event are merged into the queue so none are lost when
					// Errors is replaced.
					eventDataExceptions.AddRange(data.Errors);
				}
				// The read-only collection is built before Clear so the errors just delivered are
				// not emptied out of the event.
				data.Errors = EventData.CreateReadOnlyCollection(eventDataExceptions);
				eventDataExceptions.Clear();
				// The flag is OR-ed in so the event types already set are kept.
				data.EventState |= EventType.StatusExtraErrors;
			}
		}

		internal RemotingDataManager(IMobileCore mobileCore, IVpnHandler vpnHandler)
		{
			if (mobileCore == null)
			{
				throw new ArgumentNullException("mobileCore");
			}
			if(vpnHandler == null)
			{
				throw new ArgumentNullException("vpnHandler");
			}

			logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Gui);
			eventDataExceptions = new List<Exception>();
			eventDataExceptionsLock = new object();

			throughputUpdater = new TransferAndThroughputUpdater(mobileCore, vpnHandler);
		}
	}
}
