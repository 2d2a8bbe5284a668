namespace Galrotro.Core.Internals.RemotingDataManager
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Galrotro.Core.Contracts;
	using Galrotro.Core.Interfaces;
	using Galrotro.Data;

	/// <summary>
	/// This class is normally called from IMobileCore and modifies data before sending it to the GUI.
	/// This is done to hide certain details of the underlying background implementation or add additional information.
	/// </summary>
	internal class RemotingDataManager : IRemotingDataManager
	{
		#region Fields

		/// <summary>
		/// All exceptions that are collected via EventData messages.
		/// </summary>
		private readonly List<Exception> eventDataExceptions;

		/// <summary>
		/// Synchronization object for eventDataExceptions.  
		/// </summary>
		private readonly object eventDataExceptionsLock;

		/// <summary>
		/// The variable to work with the speed calculator.
		/// </summary>
		private TransferAndThroughputUpdater throughputUpdater;

		#endregion

		#region Methods

		/// <summary>
		/// Add more exceptions, which should be send to GUI in EventData messages. You can access those exceptions in the <see cref="Galrotro.Data.EventData.Errors"/> property.
		/// </summary>
		/// <param name="extraException">The exception to add.</param>
		public void AddExtraException(Exception extraException)
		{
			// Rejected here so a null never reaches the Errors collection.
			if (extraException == null)
			{
				throw new ArgumentNullException("extraException");
			}

			lock (this.eventDataExceptionsLock)
			{
				this.eventDataExceptions.Add(extraException);
			}
		}

		/// <summary>
		/// Added data to a connection message
		/// </summary>
		/// <param name="data">ConnectionData to modify</param>
		public void ManipulateData(ConnectionData data)
		{
			if (data == null)
			{
				// Null data is ignored rather than thrown, unlike AddExtraException.
				return;
			}

			// The bearer is mapped before the throughput update, and the update writes its totals
			// and speeds into the same object.
			UpdateBearer(data);
			this.throughputUpdater.UpdateThroughputValues(data);
		}

		/// <summary>
		/// Added data to an event message
		/// </summary>
		/// <param name="data">EventData to modify.</param>
		public void ManipulateData(EventData data)
		{
			if (data == null)
			{
				return;
			}

			UpdateEventDataExceptions(data);
		}

		/// <summary>
		/// Changes the radio access tech to GUI type.
		/// </summary>
		/// <param name="data">The connection data.</param>
		private void UpdateBearer(ConnectionData data)
		{
			data.Bearer = RadioAccessTech.SendToGui(data.Bearer);
		}

		/// <summary>
		/// Updates the event data exceptions.
		/// </summary>
		/// <param name="data">The event data to modify.</param>
		private void UpdateEventDataExceptions(EventData data)
		{
			lock (this.eventDataExceptionsLock)
			{
				// With nothing queued, the errors and the state of the event are left exactly as
				// they came in.
				if (this.eventDataExceptions.Count < 1)
				{
					return;
				}

				if (data.Errors != null)
				{
					// The event's own errors are merged into the queue so that both sets reach the
					// GUI together.
					this.eventDataExceptions.AddRange(data.Errors);
				}

				// A read-only copy is made before the queue is cleared, so clearing does not empty
				// what was sent.
				data.Errors = EventData.CreateReadOnlyCollection(this.eventDataExceptions);
				this.eventDataExceptions.Clear();
				// The Error flag is added to the state, and the flags already set are kept.
				data.EventState |= EventType.Error;
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="RemotingDataManager"/> class.
		/// </summary>
		/// <param name="mobileCore">The current mobile core instance.</param>
		/// <param name="vpnHandler">The current vpn handler instance.</param>
		internal RemotingDataManager(IMobileCore mobileCore, IVpnHandler vpnHandler)
		{
			if (mobileCore == null)
			{
				throw new ArgumentNullException("mobileCore");
			}

			if (vpnHandler == null)
			{
				throw new ArgumentNullException("vpnHandler");
			}

			this.eventDataExceptions = new List<Exception>();
			this.eventDataExceptionsLock = new object();

			// The updater subscribes to device changes in its constructor, so it is ready before
			// any data arrives.
			this.throughputUpdater = new TransferAndThroughputUpdater(mobileCore, vpnHandler);
		}

		#endregion
	}
}
