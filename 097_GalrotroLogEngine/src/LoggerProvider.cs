using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace Galrotro.LogEngine
{
    /// <summary>
    /// Logger provider.
    /// </summary>
    public static class LoggerProvider
    {
        /// <summary>
        /// Information of the global physical logger file.
        /// </summary>
        private static readonly string defaultPhysicalName =
            LogEngineUtility.GetAppDomainName();

        /// <summary>
        /// Information of the global physical logger file.
        /// </summary>
        private static PhysicalLogger defaultPhysicalLogger = null;

        /// <summary>
        /// Known Logical logger names.
        /// </summary>
        private const string BaseLoggerName = "BaseLogger";

        /// <summary>
        /// Known Logical logger name.
        /// </summary>
        private const string BaseLoggerDefaultPrefix = "BAS";

        /// <summary>
        /// Known Logical logger name.
        /// </summary>
        private const string DeviceAccessLoggerName = "DeviceAccessLogger";

        /// <summary>
        /// Known Logical logger name.
        /// </summary>
        private const string DeviceAccessLoggerDefaultPrefix = "DEV";

        /// <summary>
        /// Known Logical logger name.
        /// </summary>
        private const string CoreLoggerName = "CoreLogger";

        /// <summary>
        /// Known Logical logger name.
        /// </summary>
        private const string CoreLoggerDefaultPrefix = "COR";

        /// <summary>
        /// Known Logical logger name.
        /// </summary>
        private const string GuiLoggerName = "GuiLogger";

        /// <summary>
        /// Known Logical logger name.
        /// </summary>
        private const string GuiLoggerDefaultPrefix = "GUI";

        /// <summary>
        /// Known Logical logger name.
        /// </summary>
        private const string ControlLoggerName = "ControlLogger";

        /// <summary>
        /// Known Logical logger name.
        /// </summary>
        private const string ControlLoggerDefaultPrefix = "CTL";

        /// <summary>
        /// Known Logical logger name.
        /// </summary>
        private const string JalnetiaLoggerName = "JalnetiaLogger";

        /// <summary>
        /// Known Logical logger name.
        /// </summary>
        private const string JalnetiaLoggerDefaultPrefix = "DAL";

        /// <summary>
        /// Trace utility logical logger name
        /// </summary>
        private const string TracerName = "Tracer";

        /// <summary>
        /// Trace utility logical logger prefix
        /// </summary>
        private const string TracerDefaultPrefix = "TRC";

        /// <summary>
        /// StatusLogger logical logger name
        /// </summary>
        private const string StatusLoggerName = "StatusLogger";

        /// <summary>
        /// StatusLogger logical logger prefix
        /// </summary>
        private const string StatusLoggerDefaultPrefix = "STATUS";

        /// <summary>
        /// pre-allocated logical Loggers.
        /// </summary>
        private static readonly Dictionary<string, Logger> logicalLoggers = new Dictionary<string, Logger>(128);

        /// <summary>
        /// Object used for synchronisation of logger provider.
        /// </summary>
        private static readonly object logicalLoggersLock = new object();

        /// <summary>
        /// List of Physical loggers.
        /// </summary>
        private static readonly Dictionary<string, PhysicalLogger> physicalLoggers = new Dictionary<string, PhysicalLogger>(4);

        /// <summary>
        /// Object used for synchronisation of the physical loggers.
        /// </summary>
        private static readonly object physicalLoggersLock = new object();

        /// <summary>
        /// logical logger instance for the StatusLog.
        /// </summary>
        private static Logger statusLogger = null;

        /// <summary>
        /// Object used for synchronisation of debug GUI.
        /// </summary>
        private static readonly object statusLoggerLock = new object();

        /// <summary>
        /// true if to remove physical log file or not.
        /// </summary>
        private static bool removeLogFile = false;

        /// <summary>
        /// true if to remove physical log file if error are present.
        /// </summary>
        private static bool removeLogFileIfNoErrors = false;

        /// <summary>
        /// last date & time to calculate the timing.
        /// </summary>
        private static DateTime lastDateTime = DateTime.MinValue;

        /// <summary>
        /// gets a naming string.
        /// </summary>
        /// <returns>with the name.</returns>
        public static string GetDefaultLogFileName()
        {
            // This throws if no logger has yet been created for the default physical name, because
            // the default logger is only set in GetPhysicalLogger.
            return defaultPhysicalLogger.CurrentLogFile;
        }

        /// <summary>
        /// Gets a known logger.
        /// </summary>
        /// <param name="loggerType">known logger type.</param>
        /// <returns>a <see cref="Logger"/>.</returns>
        public static Logger GetKnownLogger(KnownLoggerType loggerType)
        {
            // Loggers fetched without a name write to the file named after the app domain.
            return GetKnownLogger(loggerType, null, defaultPhysicalName);
        }

        /// <summary>
        /// Gets a known logger.
        /// </summary>
        /// <param name="loggerType">known logger type.</param>
        /// <param name="loggerPrefix">prefix string.</param>
        /// <returns>a <see cref="Logger"/>.</returns>
        public static Logger GetKnownLogger(KnownLoggerType loggerType, string loggerPrefix)
        {
            return GetKnownLogger(loggerType, loggerPrefix, defaultPhysicalName);
        }

        /// <summary>
        /// Gets a known logger.
        /// </summary>
        /// <param name="loggerType">known logger type.</param>
        /// <param name="loggerPrefix">prefix string.</param>
        /// <param name="physicalName">name of the physical log file.</param>
        /// <returns>a <see cref="Logger"/>.</returns>
        public static Logger GetKnownLogger(
                KnownLoggerType loggerType,
                string loggerPrefix,
                string physicalName)
        {
            string loggerName;
            string defaultPrefix;

            switch (loggerType)
            {
                case KnownLoggerType.GenericLogger:
                    loggerName = "GenericLogger";
                    defaultPrefix = "GEN";
                    break;

                case KnownLoggerType.BaseLogger:
                    loggerName = BaseLoggerName;
                    defaultPrefix = BaseLoggerDefaultPrefix;
                    break;

                case KnownLoggerType.DeviceAccessLogger:
                    loggerName = DeviceAccessLoggerName;
                    defaultPrefix = DeviceAccessLoggerDefaultPrefix;
                    break;

                case KnownLoggerType.CoreLogger:
                    loggerName = CoreLoggerName;
                    defaultPrefix = CoreLoggerDefaultPrefix;
                    break;

                case KnownLoggerType.GuiLogger:
                    loggerName = GuiLoggerName;
                    defaultPrefix = GuiLoggerDefaultPrefix;
                    break;

                case KnownLoggerType.ControlLogger:
                    loggerName = ControlLoggerName;
                    defaultPrefix = ControlLoggerDefaultPrefix;
                    break;

                case KnownLoggerType.JalnetiaLogger:
                    loggerName = JalnetiaLoggerName;
                    defaultPrefix = JalnetiaLoggerDefaultPrefix;
                    break;

                default:
                    // Only the listed types are accepted; any other value throws.
                    throw new ArgumentException(string.Format("Logger type is wrong ({0})", loggerType));
            }

            // for instance "ID1" + "-" + "CLD1" = "ID1-CLD1"
            // for instance "ID2" + "-" + "CLD1" = "ID2-CLD1"
            if (string.IsNullOrEmpty(loggerPrefix))
            {
                // The default prefix is always first, and a custom prefix is appended after a
                // blank, e.g. "COR" plus "ID1" gives "COR ID1".
                loggerPrefix = defaultPrefix;
            }
            else
            {
                loggerPrefix = string.Format("{0} {1}", defaultPrefix, loggerPrefix);
            }

            // The same type with different custom prefixes gives separate logger instances that
            // share one physical file.
            return GetLogger(loggerName, loggerPrefix, physicalName);
        }

        /// <summary>
        /// Write to special logger.
        /// </summary>
        /// <param name="format">
        /// format string.
        /// </param>
        /// <param name="arguments">
        /// argument array.
        /// </param>
        public static void LogStatus(string format, params object[] arguments)
        {
            // The lock only guards lazy creation; writing happens outside it.
            lock (statusLoggerLock)
            {
                if (statusLogger == null)
                {
                    // The status logger writes to its own physical file named "STATUS", not the
                    // default file.
                    statusLogger = GetLogger(StatusLoggerName, StatusLoggerDefaultPrefix, StatusLoggerDefaultPrefix);
                }
            }

            statusLogger.Log(TraceLevel.Info, format, arguments);
        }

        /// <summary>
        /// Opens all tracing/debug streams.
        /// </summary>
        public static void OpenAllLoggers()
        {
            try
            {
                lock (physicalLoggersLock)
                {
                    foreach (PhysicalLogger pl in physicalLoggers.Values)
                    {
                        pl.Open();
                    }

                    // The static flag is set after the loggers known now are opened; exceptions
                    // are swallowed, so a failing open leaves the flag unset.
                    PhysicalLogger.OpenFiles = true;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Closes all tracing/debug streams.
        /// </summary>
        public static void CloseAllLoggers()
        {
            try
            {
                lock (physicalLoggersLock)
                {
                    foreach (PhysicalLogger pl in physicalLoggers.Values)
                    {
                        // Both remove flags apply to every physical logger, not only to the
                        // default one.
                        pl.Close(removeLogFile, removeLogFileIfNoErrors);
                    }

                    // After clearing, later GetPhysicalLogger calls create fresh physical loggers,
                    // but cached logical loggers still hold the old ones.
                    physicalLoggers.Clear();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// if default log file shall be destroyed in <see cref="CloseAllLoggers"/> method.
        /// </summary>
        /// <param name="alsoWhenItContainsErrors">also if it contains errors.</param>
        public static void MarkDefaultLogFileForRemoving(bool alsoWhenItContainsErrors)
        {
            // true sets unconditional removal; false sets removal only when the file has no
            // errors. Flags are never reset.
            if (alsoWhenItContainsErrors)
            {
                removeLogFile = true;
            }
            else
            {
                removeLogFileIfNoErrors = true;
            }
        }

        /// <summary>
        /// Writes a first 250 byte to log for csharp based executables.
        /// </summary>
        /// <returns>string of bytes.</returns>
        public static string GetFirst250ErrorBytesFromDefaultLogFile()
        {
            try
            {
                string value = defaultPhysicalLogger.ConvertErrorsToString(" ");
                int max = value.Length;

                StringBuilder sb = new StringBuilder(400);
                // Angle brackets, ampersands and German umlauts and ß are dropped, and all
                // whitespace becomes a blank, so the text stays one plain line.
                for (int i = 0; i < max; i++)
                {
                    char c = value[i];
                    switch (c)
                    {
                        case '<':
                            break;
                        case '>':
                            break;
                        case 'ü':
                            break;
                        case 'Ü':
                            break;
                        case 'ß':
                            break;
                        case 'ä':
                            break;
                        case 'Ä':
                            break;
                        case 'ö':
                            break;
                        case 'Ö':
                            break;
                        case '&':
                            break;
                        default:
                            {
                                if (char.IsWhiteSpace(c))
                                {
                                    sb.Append(' ');
                                }
                                else
                                {
                                    sb.Append(c);
                                }
                            }

                            break;
                    }
                }

                // One Replace pass halves runs of blanks but does not fully collapse them, e.g.
                // four blanks become two.
                value = sb.ToString().Replace("  ", " ");
                // The cut is 250 characters, not bytes.
                if (value.Length > 250)
                {
                    return value.Substring(0, 250);
                }
                else
                {
                    return value;
                }
            }
            catch (Exception ex)
            {
                // Failures such as a missing default logger return the exception message instead
                // of throwing.
                return ex.Message;
            }
        }

        /// <summary>
        /// Get a unique log file base on CoreName.
        /// The log file must be in the APP DATA directory
        /// </summary>
        /// <param name="coreName">
        /// Core Name of the log file
        /// </param>
        /// <returns>
        /// A unique log file path.
        /// </returns>
        public static string GetUniqueLogFilePath(string coreName)
        {
            // Created inactive, and the same file object is reused for repeated calls with one
            // name.
            PhysicalLogger pl = GetPhysicalLogger(coreName, false);
            return pl.CurrentLogFile;
        }

        /// <summary>
        /// Writes a time stamp in the default log file.
        /// </summary>
        /// <param name="phaseId">
        /// method/task description.
        /// </param>
        [DebuggerStepThrough]
        public static void WriteElapsedTimeToDefaultLogFile(string phaseId)
        {
            // Measures from the previous call's exit time; the first call measures from
            // DateTime.MinValue.
            WriteElapsedTimeToDefaultLogFile(phaseId, lastDateTime);
        }

        /// <summary>
        /// Writes a time stamp in the default log file.
        /// </summary>
        /// <param name="phaseId">
        /// method/task description.
        /// </param>
        /// <param name="startTime">
        /// starting time.
        /// </param>
        [DebuggerStepThrough]
        public static void WriteElapsedTimeToDefaultLogFile(string phaseId, DateTime startTime)
        {
            DateTime exitTime = DateTime.Now;
            // DateTime.Now is local time, so a clock change between calls skews the elapsed value.
            TimeSpan elapsedTime = exitTime - startTime;

            defaultPhysicalLogger.WriteLine(
                "######## " + phaseId.PadRight(32) +
                "Start: " + Logger.FormatHHmmssfff(startTime) +
                "; Exit: " + Logger.FormatHHmmssfff(exitTime) +
                "; Elapsed: " + elapsedTime,
                true);

            defaultPhysicalLogger.WriteLine(OsSpecific.GetPerformanceData(true), true);

            // Each call resets the start point for the next phaseless call.
            lastDateTime = exitTime;
        }

        /// <summary>
        /// Adds an entry to the default with
        /// summary of the errors in the log file.
        /// </summary>
        [DebuggerStepThrough]
        public static void WriteErrorSummaryToDefaultLogFile()
        {
            try
            {
                // The header is written with false, so it is handled differently from the timing
                // lines, which pass true.
                defaultPhysicalLogger.WriteLine(
                    Environment.NewLine +
                    new string('*', 40) +
                    "Errors(" +
                    defaultPhysicalLogger.NumberOfErrors +
                    ")" +
                    Environment.NewLine,
                    false);
                defaultPhysicalLogger.WriteErrors();
            }
            catch (Exception ex)
            {
                Trace.WriteLine("LogErrorSummary:" + ex);
            }
        }

        /// <summary>
        /// Form log lines as remoting server and then adds it to the log file.
        /// Log is just a single line
        /// </summary>
        /// <param name="logMessage">
        /// Line to log
        /// </param>
        [DebuggerStepThrough]
        [Obsolete("Only allowed if caller is a remoting client!")]
        public static void WriteApiMessageToDefaultLogFile(string logMessage)
        {
            if (String.IsNullOrEmpty(logMessage))
            {
                logMessage = "* IsNullOrEmpty *";
            }
            else
            {
                // Only one trailing newline is removed; blank lines inside are collapsed by one
                // Replace pass.
                if (logMessage.EndsWith(Environment.NewLine, StringComparison.Ordinal))
                {
                    logMessage = logMessage.Substring(
                            0,
                            logMessage.Length - Environment.NewLine.Length);
                }
            }

            // Continuation lines are indented by five blanks so they sit under the message and not
            // the header.
            logMessage = logMessage
                .Replace(
                    Environment.NewLine + Environment.NewLine,
                    Environment.NewLine)
                .Replace(Environment.NewLine, Environment.NewLine + "     "); // 5 blanks

            string message;

            message =
                "--" +
                OsSpecific.GetCurrentThreadId().ToString("D4") +   // thread id
                " " +
                Logger.FormatHHmmssfff(DateTime.Now) +  // time-stamp
                " " +
                logMessage;

            // write the log in a physical logger...
            defaultPhysicalLogger.WriteLog(TraceLevel.Info, message);
        }

        /// <summary>
        /// Gets trace utility logger instance
        /// </summary>
        /// <returns>tracer logger instance</returns>
        internal static Logger GetTracerLogger()
        {
            return GetLogger(TracerName, TracerDefaultPrefix, defaultPhysicalName);
        }

        /// <summary>
        /// Gets a logger.
        /// </summary>
        /// <param name="loggerName">
        /// logger name.
        /// </param>
        /// <param name="loggerPrefix">
        /// prefix string for messages.
        /// </param>
        /// <param name="physicalName">
        /// physical objec name.
        /// </param>
        /// <returns>
        /// <see cref="Logger"/>.
        /// </returns>
        private static Logger GetLogger(string loggerName, string loggerPrefix, string physicalName)
        {
            if (loggerName == null)
            {
                throw new ArgumentNullException("loggerName");
            }

            if (loggerPrefix == null)
            {
                throw new ArgumentNullException("loggerPrefix");
            }

            if (physicalName == null)
            {
                throw new ArgumentNullException("physicalName");
            }

            // Check if logger has previously been allocated
            lock (logicalLoggersLock)
            {
                // The cache key joins name and final prefix, e.g. "CoreLogger:COR ID1"; the
                // physical name is not part of the key, so a second request with another file
                // returns the first logger.
                string key = loggerName + ":" + loggerPrefix;
                Logger logger;
                if (logicalLoggers.TryGetValue(key, out logger))
                {
                    return logger;
                }

                // Get physical logger
                PhysicalLogger physicalLogger = GetPhysicalLogger(physicalName, true);
                // The logger is built under the lock, so its banner write also happens while the
                // lock is held.
                Logger newLogger = new Logger(loggerName, loggerPrefix, physicalLogger);

                logicalLoggers.Add(key, newLogger);
                return newLogger;
            }
        }

        /// <summary>
        /// Gets reference to an object of <see cref="PhysicalLogger"/>.
        /// </summary>
        /// <param name="physicalName">
        /// name of the physical log file.
        /// </param>
        /// <param name="isActive">
        /// true if is active or inactive at startup.
        /// </param>
        /// <returns>
        /// reference to a <see cref="PhysicalLogger"/>.
        /// </returns>
        private static PhysicalLogger GetPhysicalLogger(string physicalName, bool isActive)
        {
            PhysicalLogger pl;
            lock (physicalLoggersLock)
            {
                if (!physicalLoggers.TryGetValue(physicalName, out pl))
                {
                    // The isActive argument only matters for the first request of a name; later
                    // requests get the existing object unchanged.
                    pl = new PhysicalLogger(physicalName, isActive);
                    physicalLoggers.Add(physicalName, pl);

                    // The default logger is tracked when its file is first created, through
                    // whichever path comes first.
                    if (physicalName == defaultPhysicalName)
                    {
                        defaultPhysicalLogger = pl;
                    }
                }
            }

            return pl;
        }
    }
}
