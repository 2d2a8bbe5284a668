/*
 * Static logging front that passes every message to one IJalnetiaLogger installed by SetLogger.
 * Any Log call made before installation throws InvalidOperationException. One lock guards both
 * installing the sink and every call into it.
 */
using System;
using System.Diagnostics;
using Galrotro.Jalnetia.Contracts;

namespace CommonObjects.Level0
{
	internal static class Logger
	{
		private static IJalnetiaLogger logger = null;
		private static readonly Object loggerLock = new Object();

		internal static void SetLogger(IJalnetiaLogger logger)
		{
			if (logger == null)
			{
				throw new ArgumentNullException("logger");
			}

			lock (loggerLock)
			{
				// A second SetLogger throws instead of replacing the sink, so the first logger
				// stays in place for the life of the static class.
				if (Logger.logger != null)
				{
					throw new InvalidOperationException("logger is already set");
				}

				Logger.logger = logger;
			}
		}

		internal static void LogError(String message)
		{
			Logger.Log(TraceLevel.Error, message);
		}

		internal static void LogWarning(String message)
		{
			Logger.Log(TraceLevel.Warning, message);
		}

		internal static void LogInfo(String message)
		{
			Logger.Log(TraceLevel.Info, message);
		}

		internal static void LogVerbose(String message)
		{
			Logger.Log(TraceLevel.Verbose, message);
		}

		internal static void LogException(Exception ex)
		{
			Logger.Log(TraceLevel.Error, ex.ToString());
		}

		internal static void Log(TraceLevel level, String message)
		{
			if (message == null)
			{
				throw new ArgumentNullException("message");
			}

			lock (loggerLock)
			{
				if (logger == null)
				{
					throw new InvalidOperationException("logger is not set");
				}

				// The sink is called while the lock is held, so concurrent log calls wait for each
				// other and reach it one at a time.
				logger.Log(level, message);
			}
		}
	}
}
