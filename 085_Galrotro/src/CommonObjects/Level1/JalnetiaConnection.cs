using System;
using Galrotro.Jalnetia.Contracts;
using CommonObjects.Level0;

namespace CommonObjects.Level1
{
	/// <summary>
	/// This class implements all the callbacks for an connection check and sending.
	/// </summary>
	internal class JalnetiaConnection : IJalnetiaConnection
	{
		#region Members

		// The parent wrapper for all function calls.
		private readonly SdkHandling parent;

		// The content used for the event triggering.
		private Connection connection;

		#endregion

		#region IJalnetiaConnection Members

		/// <summary>
		/// Returns the current state of the connection.
		/// </summary>
		/// <value>returns the current state of the connection.</value>
		public JalnetiaConnectionState State { get { return this.connection.State; } }

		/// <summary>
		/// Returns the currently transferred data for upload.
		/// </summary>
		/// <value>returns the currently transferred data for upload.</value>
		public ulong DataUpload { get { return this.connection.DataUpload; } }

		/// <summary>
		/// Returns the currently transferred data for download.
		/// </summary>
		/// <value>returns the currently transferred data for download.</value>
		public ulong DataDownload { get { return this.connection.DataDownload; } }

		/// <summary>
		/// Will be called if additional data was transferred.
		/// </summary>
		public event JalnetiaActionWithTicks<ulong, ulong> OnDataTransferred;

		/// <summary>
		/// Will be called if the connection state has changed.
		/// </summary>
		public event JalnetiaActionWithTicks<JalnetiaConnectionState> OnStateChange;

		#endregion

		#region Callback update and handling methods

		/// <summary>
		/// Updates the pointer of the used Connection.
		/// </summary>
		/// <param name="connection">The new Connection to use.</param>
		internal void Update(Connection connection)
		{
			// A wrapper must always have a connection; ConnectionParent drops the wrapper instead
			// of passing null.
			if (connection == null)
			{
				throw new ArgumentNullException("connection");
			}

			this.connection = connection;
		}

		/// <summary>
		/// Triggers an OnDataTransferred callback with the provided information and the JalnetiaConnection.
		/// </summary>
		/// <param name="dataUpload">The number of uploaded bytes.</param>
		/// <param name="dataDownload">The number of downloaded bytes.</param>
		/// <param name="ticks">The tick count for the event.</param>
		internal void TriggerOnDataTransferred(ulong dataUpload, ulong dataDownload, long ticks)
		{
			// The values are passed as captured by the caller, so handlers get the numbers that
			// passed the checks even if the connection changes later.
			DelegateHandler.AsyncInvoke(this.OnDataTransferred, dataUpload, dataDownload, ticks);
		}

		/// <summary>
		/// Triggers an OnStateChange callback with the provided information and the JalnetiaConnection.
		/// </summary>
		/// <param name="state">The new state of the connection</param>
		/// <param name="ticks">The tick count for the event.</param>
		internal void TriggerOnStateChange(JalnetiaConnectionState state, long ticks)
		{
			DelegateHandler.AsyncInvoke(this.OnStateChange, state, ticks);
		}

		#endregion

		#region Constructors

		/// <summary>
		/// This constructor initializes the class.
		/// </summary>
		internal JalnetiaConnection(SdkHandling parent, Connection connection)
		{
			if (parent == null)
			{
				throw new ArgumentNullException("parent");
			}

			this.parent = parent;
			// The constructor goes through Update so the same null check applies when the object
			// is first built.
			this.Update(connection);
		}

		#endregion
	}
}
