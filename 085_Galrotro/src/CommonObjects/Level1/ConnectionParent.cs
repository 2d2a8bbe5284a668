using System;
using Galrotro.Jalnetia.Contracts;
using CommonObjects.Level0;

namespace CommonObjects.Level1
{
	/// <summary>
	/// This class implements the basic functionality for the connection related callbacks.
	/// </summary>
	internal class ConnectionParent
	{
		#region Constants

		// The module name used in the log.
		private const string ModuleName = "JalnetiaConnection";

		#endregion

		#region Members

		// The parent wrapper for all function calls.
		private readonly SdkHandling parent;

		// The object used for locking the information.
		private readonly object informationLock;

		// The JalnetiaConnection used by the external application.
		private JalnetiaConnection jalnetiaConnection;

		// The connection used by the internal code.
		private Connection connection;

		#endregion

		#region Callback handling methods

		/// <summary>
		/// Triggers an OnDataTransferred callback with data transition information with
		/// the JalnetiaConnection.
		/// </summary>
		internal void TriggerOnDataTransferred()
		{
			this.TriggerCallbackWithDataUploadAndDataDownloadAndTicks("OnDataTransferred",
				CallbackType.ConnectionOnDataTransferred);
		}

		/// <summary>
		/// Triggers an OnStateChange callback with connection state information with
		/// the JalnetiaConnection.
		/// </summary>
		internal void TriggerOnStateChange()
		{
			this.TriggerCallbackWithStateAndTicks("OnStateChange", CallbackType.ConnectionOnStateChange);
		}

		#endregion

		#region Connection handling methods

		/// <summary>
		/// Sets the provided object pointer to all JalnetiaConnection callbacks
		/// </summary>
		/// <param name="connection">the pointer to the new connection</param>
		internal void SetObject(Connection connection)
		{
			lock (this.informationLock)
			{
				this.connection = connection;
				// Creates the wrapper only on the first non-null connection, so subscribers keep
				// the same JalnetiaConnection across later updates instead of losing their event
				// handlers.
				if (!this.IsCorrectJalnetiaObject() && (this.connection != null))
				{
					this.jalnetiaConnection = new JalnetiaConnection(this.parent, this.connection);
				}
				else if (this.IsCorrectJalnetiaObject() && (this.connection == null))
				{
					// A null connection drops the wrapper, so GetObject returns null and triggers
					// log an invalid object until a new connection is set.
					this.jalnetiaConnection = null;
				}
				else if (this.connection != null)
				{
					// Reached only when both the wrapper and the connection exist; the wrapper is
					// repointed, not replaced, to keep existing subscriptions.
					this.jalnetiaConnection.Update(this.connection);
				}
			}
		}

		/// <summary>
		/// Returns the JalnetiaConnection that was set before.
		/// </summary>
		internal JalnetiaConnection GetObject()
		{
			lock (this.informationLock)
			{
				return this.jalnetiaConnection;
			}
		}

		#endregion

		#region Private callback triggering methods

		/// <summary>
		/// Triggers a callback with Jalnetia object with information about the data transferred for upload and download.
		/// </summary>
		/// <param name="functionName">The name of the calling function.</param>
		/// <param name="callbackType">The type of callback to use for the call.</param>
		private void TriggerCallbackWithDataUploadAndDataDownloadAndTicks(
			string functionName, CallbackType callbackType)
		{
			// The tick count is taken before waiting on the lock, so it marks when the trigger was
			// requested rather than when the lock was acquired.
			long ticks = TickProvider.GetTickCount();
			lock (this.informationLock)
			{
				// Both the wrapper and the connection must be set; otherwise the call is logged
				// and no event is raised.
				if (!this.IsCorrectJalnetiaObjectAndInfoExists())
				{
					ParentFunctions.LogInvalidObject(ModuleName, functionName);
					return;
				}

				// Upload and download are read under the same lock as SetObject, so both values
				// come from the same connection.
				ulong dataUpload = this.connection.DataUpload;
				ulong dataDownload = this.connection.DataDownload;
				bool correctUpdate =
				CallbackParameterChecker.AreCorrectUploadedBytes(dataUpload)
					&& CallbackParameterChecker.AreCorrectDownloadedBytes(dataDownload)
					&& CallbackParameterChecker.AreCorrectTicks(ticks);
				// Invalid values are not raised to subscribers; any logging of them is left to
				// CallbackParameterChecker.
				if (!correctUpdate)
				{
					return;
				}

				ParentFunctions.LogParameters(ModuleName, functionName,
					"dataUpload={0}; dataDownload={1}; ticks={2}", dataUpload, dataDownload, ticks);
				switch (callbackType)
				{
					case CallbackType.ConnectionOnDataTransferred:
						this.jalnetiaConnection.TriggerOnDataTransferred(dataUpload, dataDownload, ticks);
						break;
					// Only ConnectionOnDataTransferred is handled here; any other type is logged
					// and ignored.
					default:
						ParentFunctions.LogInvalidCallbackType(ModuleName, functionName, callbackType);
						break;
				}
			}
		}

		/// <summary>
		/// Triggers a callback with Jalnetia object with information about the provided state.
		/// </summary>
		/// <param name="functionName">The name of the calling function.</param>
		/// <param name="callbackType">The type of callback to use for the call.</param>
		private void TriggerCallbackWithStateAndTicks(string functionName, CallbackType callbackType)
		{
			long ticks = TickProvider.GetTickCount();
			lock (this.informationLock)
			{
				if (!this.IsCorrectJalnetiaObjectAndInfoExists())
				{
					ParentFunctions.LogInvalidObject(ModuleName, functionName);
					return;
				}

				// The state is read from the connection at trigger time, not passed in by the
				// caller.
				JalnetiaConnectionState state = this.connection.State;
				bool correctUpdate = CallbackParameterChecker.IsCorrectState(state)
					&& CallbackParameterChecker.AreCorrectTicks(ticks);
				if (!correctUpdate)
				{
					return;
				}

				ParentFunctions.LogParameters(ModuleName, functionName, "state={0}; ticks={1}", state, ticks);
				switch (callbackType)
				{
					case CallbackType.ConnectionOnStateChange:
						this.jalnetiaConnection.TriggerOnStateChange(state, ticks);
						break;
					// Only ConnectionOnStateChange is handled here; any other type is logged and
					// ignored.
					default:
						ParentFunctions.LogInvalidCallbackType(ModuleName, functionName, callbackType);
						break;
				}
			}
		}

		#endregion

		#region Private helper methods

		/// <summary>
		/// Checks if the current JalnetiaConnection is valid.
		/// </summary>
		private bool IsCorrectJalnetiaObject()
		{
			return this.jalnetiaConnection != null;
		}

		/// <summary>
		/// Checks if the current JalnetiaConnection and JalnetiaConnection information is valid.
		/// </summary>
		private bool IsCorrectJalnetiaObjectAndInfoExists()
		{
			return this.IsCorrectJalnetiaObject() && (this.connection != null);
		}

		/// <summary>
		/// Checks if the provided JalnetiaConnection is correct.
		/// </summary>
		/// <param name="child">The JalnetiaConnection for the check.</param>
		private bool IsCorrectChild(JalnetiaConnection child)
		{
			// Matches only the exact wrapper instance currently held, by reference, so a wrapper
			// replaced by SetObject no longer counts.
			if ((child == null) || !this.IsCorrectJalnetiaObject())
			{
				return false;
			}

			return this.jalnetiaConnection == child;
		}

		#endregion

		#region Constructors

		/// <summary>
		/// This constructor initializes all local variables.
		/// </summary>
		internal ConnectionParent(SdkHandling parent)
		{
			if (parent == null)
			{
				throw new ArgumentNullException("parent");
			}

			this.parent = parent;
			this.informationLock = new object();
			this.jalnetiaConnection = null;
			this.connection = null;
		}

		#endregion
	}
}
