namespace Galrotro.Core.Internals.ServiceManager
{
	using System;
	using System.Diagnostics;
	using System.ServiceProcess;

	using Galrotro.LogEngine;
	using Galrotro.Base.Contracts;

	/// <summary>
	/// Logging class for this business logic.
	/// </summary>
	internal static class BusinessLogicLogger
	{
		#region Public/internal methods

		/// <summary>
		/// Accepts the log lyric with the trace level.
		/// </summary>
		/// <param name="level">The event's trace level.</param>
		/// <param name="lyric">The event message.</param>
		internal static void LogMessage(TraceLevel level, string lyric)
		{
			// Forwards to the shared Core logger; every method here uses that same instance.
			logger.Log(level, lyric);
		}

		/// <summary>
		/// Accepts the format, log lyric arguments with the trace level.
		/// </summary>
		/// <param name="level">The event's trace level.</param>
		/// <param name="lyric">The event message.</param>
		/// <param name="args">The event lyric arguments.</param>
		internal static void LogMessage(TraceLevel level, string lyric, params object[] args)
		{
			logger.Log(level, lyric, args);
		}

		/// <summary>
		/// Logs the exception.
		/// </summary>
		/// <param name="ex">The exception to be logged.</param>
		internal static void LogException(Exception ex)
		{
			logger.Log(TraceLevel.Error, ex);
		}

		/// <summary>
		/// Logs the exception with a custom message.
		/// </summary>
		/// <param name="ex">The exception to be logged.</param>
		/// <param name="lyric">The message.</param>
		internal static void LogException(Exception ex, string lyric)
		{
			logger.Log(TraceLevel.Error, ex, lyric);
		}

		#endregion

		/// <summary>
		/// Gets the main logger.
		/// </summary>
		internal static Logger MainLogger
		{
			get
			{
				// The same instance the LogMessage and LogException methods use, so writing to it
				// directly goes to the same log.
				return logger;
			}
		}

		#region Private variables

		/// <summary>
		/// The main Core logger.
		/// </summary>
		private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Core);

		#endregion
	}
}
