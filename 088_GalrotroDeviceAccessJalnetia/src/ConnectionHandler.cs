/*
 * Keeps one process-wide snapshot of the attached Jalnetia connection's traffic counters and
 * state, and reports what changed on each refresh as a set of flags. The public
 * UpdateConnectionInfo reads the attached connection from JalnetiaConnectionWrapper. It hands the
 * values to a private overload, which compares them with the stored MobileConnectionInfo under
 * informationLock, updates it, logs the before and after text, and returns the combined flags. The
 * Information getter reads the same field under the same lock. GetObject lazily creates the single
 * instance under a separate lock.
 */
using System;
using System.Diagnostics;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Jalnetia.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Jalnetia
{
	internal class ConnectionHandler
	{
		private const string ConnectionIsChanged = "SdkHandler.ConnectionInfo is changed: {0} -> {1}";
		private const string NoCurrentConnection = "There is no current connection, but event has arrived!";
		private const string DataTransferInWrongState = "ConnectionUpdate -> dataDownload ({0}) or dataUpload ({1}) in wrong state ({2})";
		private const string DataDownloadIsDecreased = "ConnectionUpdate -> dataDownload ({0}) is lower than previous one ({1})";
		private const string DataUploadIsDecreased = "ConnectionUpdate -> dataUpload ({0}) is lower than previous one ({1})";

		private static ConnectionHandler singleton = null;
		private static readonly object singletonLock = new object();
		private readonly Logger logger;

		private MobileConnectionInfo information;
		private readonly object informationLock;

		/// <summary>
		/// The lock ensures concurrent first callers all receive the same instance.
		/// </summary>
		internal static ConnectionHandler GetObject()
		{
			lock (singletonLock)
			{
				if (singleton == null)
				{
					singleton = new ConnectionHandler();
				}
				return singleton;
			}
		}

		internal MobileConnectionInfo Information
		{
			get
			{
				lock (informationLock)
				{
					return information;
				}
			}
		}

		/// <summary>
		/// When mustExist is true, finding no attached connection is logged as an SDK error. The
		/// ticks value stamps whichever change timestamps are updated.
		/// </summary>
		internal L1MobileDeviceAccessChange UpdateConnectionInfo(bool mustExist, long ticks)
		{
			long dataDownload = 0;
			long dataUpload = 0;
			L1ConnectionState state = L1ConnectionState.Unknown;
			// The connection is read once, so the existence check and the counter reads use the
			// same object.
			IJalnetiaConnection currentConnection = JalnetiaConnectionWrapper.AttachedConnection;
			if (currentConnection != null)
			{
				dataDownload = (long)currentConnection.DataDownload;
				dataUpload = (long)currentConnection.DataUpload;
				state = SdkConvert.ToState(currentConnection.State);
			}
			// With no connection, the zero counters and Unknown state are passed but ignored,
			// because exists is false.
			return UpdateConnectionInfo(mustExist, currentConnection != null, dataDownload, dataUpload, state, ticks);
		}

		/// <summary>
		/// Returns 0 when nothing changed. Otherwise it returns the union of every flag set during
		/// this call.
		/// </summary>
		private L1MobileDeviceAccessChange UpdateConnectionInfo(bool mustExist, bool exists, long dataDownload, long dataUpload, L1ConnectionState state, long ticks)
		{
			lock (informationLock)
			{
				L1MobileDeviceAccessChange change = 0;
				if (exists == false)
				{
					if (mustExist)
					{
						CallbackParameterChecker.LogJalnetiaSdkError(NoCurrentConnection);
					}
					// Removal is reported once. Later calls without a connection find information
					// already null and return 0.
					if (information != null)
					{
						string oldKeyCode = information.ToString();
						information = null;
						change |= L1MobileDeviceAccessChange.ConnectionRemoved;
						logger.Log(TraceLevel.Info, ConnectionIsChanged, oldKeyCode, "null");
					}
				}
				else if (information == null)
				{
					// A first connection reports only ConnectionAdded, with both tick fields
					// set to the same ticks.
					information = new MobileConnectionInfo();
					information.DataDownload = dataDownload;
					information.DataUpload = dataUpload;
					information.DataChangeTicks = ticks;
					information.State = state;
					information.StateChangeTicks = ticks;
					string newKeyCode = information.ToString();
					change |= L1MobileDeviceAccessChange.ConnectionAdded;
					logger.Log(TraceLevel.Info, ConnectionIsChanged, "null", newKeyCode);
				}
				else
				{
					// Captured before any mutation so the log line shows the old snapshot next to
					// the new one.
					string oldKeyCode = information.ToString();
					switch (state)
					{
						// Any state other than Connected must carry no traffic, so
						// nonzero incoming counters are only logged and the stored counters are
						// forced to zero.
						default:
							if (dataDownload > 0 || dataUpload > 0)
							{
								string logMessage = String.Format(DataTransferInWrongState, dataDownload.ToString(),
									dataUpload.ToString(), state.ToString());
								CallbackParameterChecker.LogJalnetiaSdkError(logMessage);
							}
							// Example: stored download 500 and a new Disconnected state set
							// download to 0 and stamp DataChangeTicks. The state check below then
							// also adds ConnectionStateChanged.
							if (information.DataDownload > 0)
							{
								information.DataDownload = 0;
								information.DataChangeTicks = ticks;
								change |= L1MobileDeviceAccessChange.ConnectionDataChanged;
							}
							if (information.DataUpload > 0)
							{
								information.DataUpload = 0;
								information.DataChangeTicks = ticks;
								change |= L1MobileDeviceAccessChange.ConnectionDataChanged;
							}
							break;
						case L1ConnectionState.Connected:
							// Stored counters only move upward. Example: stored 1000 and incoming
							// 800 is logged and the stored 1000 is kept, with no flag. Incoming
							// 1200 stores 1200 and flags ConnectionDataChanged. An equal value
							// does nothing.
							if (information.DataDownload > dataDownload)
							{
								string logMessage = String.Format(DataDownloadIsDecreased, dataDownload.ToString(),
									information.DataDownload.ToString());
								CallbackParameterChecker.LogJalnetiaSdkError(logMessage);
							}
							else if (information.DataDownload < dataDownload)
							{
								information.DataDownload = dataDownload;
								information.DataChangeTicks = ticks;
								change |= L1MobileDeviceAccessChange.ConnectionDataChanged;
							}
							if (information.DataUpload > dataUpload)
							{
								string logMessage = String.Format(DataUploadIsDecreased, dataUpload.ToString(),
									information.DataUpload.ToString());
								CallbackParameterChecker.LogJalnetiaSdkError(logMessage);
							}
							else if (information.DataUpload < dataUpload)
							{
								information.DataUpload = dataUpload;
								information.DataChangeTicks = ticks;
								change |= L1MobileDeviceAccessChange.ConnectionDataChanged;
							}
							break;
					}
					// The state is compared after the counters, so one call can report both
					// ConnectionDataChanged and ConnectionStateChanged.
					if (information.State != state)
					{
						information.State = state;
						information.StateChangeTicks = ticks;
						change |= L1MobileDeviceAccessChange.ConnectionStateChanged;
					}
					// Logging only on change keeps unchanged refreshes silent.
					if (change != 0)
					{
						string newKeyCode = information.ToString();
						logger.Log(TraceLevel.Info, ConnectionIsChanged, oldKeyCode, newKeyCode);
					}
				}
				return change;
			}
		}

		private ConnectionHandler()
		{
			// The logger is fetched once here because the constructor runs only through GetObject.
			logger = LoggerProvider.GetKnownLogger(KnownLoggerType.MobileGatewayWrapperService, "JalnetiaClient");
			information = null;
			informationLock = new object();
		}
	}
}
