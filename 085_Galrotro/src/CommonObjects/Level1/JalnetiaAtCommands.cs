using System;
using Galrotro.Jalnetia.Contracts;

namespace CommonObjects.Level1
{
	/// <summary>
	/// This class implements all JalnetiaAtCommands callbacks.
	/// </summary>
	internal class JalnetiaAtCommands : IJalnetiaAtCommands
	{
		#region Members

		// The parent wrapper for all function calls.
		private readonly SdkHandling parent;

		#endregion

		#region IJalnetiaAtCommands Members

		/// <summary>
		/// Will be called to start the AT command monitoring.
		/// </summary>
		/// <param name="state">A state object to get with the response.</param>
		public void StartAtMonitoring(object state)
		{
			// Passes this instance so the parent can send the completion back to the same object
			// through TriggerOnStartAtMonitoring.
			this.parent.AtCommandsStartAtMonitoring(this, state);
		}

		/// <summary>
		/// Will be called to stop the AT command monitoring.
		/// </summary>
		/// <param name="state">A state object to get with the response.</param>
		public void StopAtMonitoring(object state)
		{
			this.parent.AtCommandsStopAtMonitoring(this, state);
		}

		/// <summary>
		/// Will be called to send an AT command to the SDK.
		/// </summary>
		/// <param name="atCommand">The AT command to send.</param>
		/// <param name="state">A state object to get with the response.</param>
		public void SendAtCommand(string atCommand, object state)
		{
			// The command string goes on to the parent without any checks here, so a null or empty
			// command is handled by the parent.
			this.parent.AtCommandsSendAtCommand(this, atCommand, state);
		}

		/// <summary>
		/// Will be called if a start AT monitoring command has been completed.
		/// </summary>
		public event JalnetiaActionWithResult OnStartAtMonitoring;

		/// <summary>
		/// Will be called if a stop AT monitoring command has been completed.
		/// </summary>
		public event JalnetiaActionWithResult OnStopAtMonitoring;

		/// <summary>
		/// Will be called if an AT response was received.
		/// </summary>
		public event JalnetiaActionWithTicks<string> OnAtMonitor;

		#endregion

		#region Callback handling methods

		/// <summary>
		/// Triggers an OnStartAtMonitoring callback with the provided information and the JalnetiaAtCommands.
		/// </summary>
		/// <param name="result">The information left over from the server.</param>
		internal void TriggerOnStartAtMonitoring(IJalnetiaRequestResult result)
		{
			// Raised asynchronously, so subscribers run outside the caller's thread and the call
			// returns before the handlers finish.
			DelegateHandler.AsyncInvoke(this.OnStartAtMonitoring, result);
		}

		/// <summary>
		/// Triggers an OnStopAtMonitoring callback with the provided information and the JalnetiaAtCommands.
		/// </summary>
		/// <param name="result">The information left over from the server.</param>
		internal void TriggerOnStopAtMonitoring(IJalnetiaRequestResult result)
		{
			DelegateHandler.AsyncInvoke(this.OnStopAtMonitoring, result);
		}

		/// <summary>
		/// Triggers an OnAtMonitor callback with the provided information and the JalnetiaAtCommands.
		/// </summary>
		/// <param name="atResponse">The response received by the server.</param>
		/// <param name="ticks">The tick count for the event.</param>
		internal void TriggerOnAtMonitor(string atResponse, long ticks)
		{
			// The ticks come from the caller, so the event keeps the time of the response instead
			// of the time of delivery.
			DelegateHandler.AsyncInvoke(this.OnAtMonitor, atResponse, ticks);
		}

		#endregion

		#region Constructors

		/// <summary>
		/// This constructor initializes the class.
		/// </summary>
		internal JalnetiaAtCommands(SdkHandling parent)
		{
			if (parent == null)
			{
				throw new ArgumentNullException("parent");
			}

			this.parent = parent;
		}

		#endregion
	}
}
