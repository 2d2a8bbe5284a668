/*
 * Wraps one shared mobile core logger in static methods. Messages are forwarded at a level the
 * caller chooses, exceptions are always logged at Error, and MainLogger hands out the logger
 * itself for direct use.
 */
using System;
using System.Diagnostics;

using Galrotro.LogEngine;

namespace Galrotro.Core.Internals.ServiceManager
{
	static class BusinessLogicLogger
	{
		static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.MobileCore);

		internal static void LogMessage(TraceLevel level, string lyric)
		{
			logger.Log(level, lyric);
		}

		internal static void LogMessage(TraceLevel level, string lyric, params object[] args)
		{
			logger.Log(level, lyric, args);
		}

		internal static void LogException(Exception ex)
		{
			logger.Log(TraceLevel.Error, ex);
		}

		internal static void LogException(Exception ex, string lyric)
		{
			logger.Log(TraceLevel.Error, ex, lyric);
		}

		internal static Logger MainLogger
		{
			get
			{
				return logger;
			}
		}
	}
}
