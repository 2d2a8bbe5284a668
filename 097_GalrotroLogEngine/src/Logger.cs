using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Galrotro.LogEngine
{
    /// <summary>
    /// Wrapper class for System.Diagnostics.Trace.
    /// </summary>
    public sealed class Logger
    {
        /// <summary>
        /// Object used for synchronisation of debug GUI.
        /// </summary>
        private static readonly object threadNameDatabaseLock = new object();

        /// <summary>
        /// hashtable with known threads.
        /// </summary>
        private static readonly Dictionary<int, string> threadNameDatabase = new Dictionary<int, string>(29);

        /// <summary>
        ///  int counter while cleanup.
        /// </summary>
        private static int threadNameDatabaseCleanup = 0;

        /// <summary>
        /// Prefix written for every error event into log file.
        /// </summary>
        private const string ErrorPrefix = "E ";

        /// <summary>
        /// Prefix written for every warning event into log file.
        /// </summary>
        private const string WarningPrefix = "W ";

        /// <summary>
        /// Prefix written for every information message into log file.
        /// </summary>
        private const string InfoPrefix = "I ";

        /// <summary>
        /// Prefix written for every verbose message into log file.
        /// </summary>
        private const string VerbosePrefix = "V ";

        /// <summary>
        /// Prefix written for every unknown event into log file.
        /// </summary>
        private const string UnknownPrefix = "? ";

        /// <summary>
        /// An empty prefix for every event into log file.
        /// </summary>
        private const string EmptyPrefix = "  ";

        /// <summary>
        /// The trace switch.
        /// </summary>
        private readonly TraceLevel tracingLevel;

        /// <summary>
        /// Reference to one of the <see cref="PhysicalLogger"/> objects.
        /// </summary>
        private readonly PhysicalLogger physicalLogger;

        /// <summary>
        /// prefix to write at every entry.
        /// </summary>
        private readonly string loggerPrefix;

        /// <summary>
        /// Gets the logger of this name and prefix, writing to the default log file.
        /// </summary>
        public static Logger GetLogger(string loggerName, string loggerPrefix)
        {
            return LoggerProvider.GetLogger(loggerName, loggerPrefix);
        }

        /// <summary>
        /// Log a trace message.
        /// </summary>
        /// <param name="level">
        /// Level.
        /// </param>
        /// <param name="logMessage">
        /// Message to be logged.
        /// </param>
        [DebuggerStepThrough]
        public void Log(TraceLevel level, string logMessage)
        {
            // The level filter runs before any formatting so that disabled levels cost no string
            // work.
            if (!this.IsLogLevelEnabled(level))
            {
                return;
            }

            // Empty or null messages get a marker so the line still shows that a call was made.
            if (String.IsNullOrEmpty(logMessage))
            {
                logMessage = "* IsNullOrEmpty *";
            }

            string message = this.GetMessageHeader(level) + logMessage;
            this.physicalLogger.WriteLog(level, message);
        }

        /// <summary>
        /// Log a trace message.
        /// </summary>
        /// <param name="level">
        /// Level.
        /// </param>
        /// <param name="logMessage">
        /// Message to be logged.
        /// </param>
        [DebuggerStepThrough]
        public void Log(TraceLevel level, object logMessage)
        {
            if (!this.IsLogLevelEnabled(level))
            {
                return;
            }

            // A null object is logged as a marker rather than skipped.
            string logMsg = "* object *";

            if (logMessage != null)
            {
                logMsg = logMessage.ToString();
            }

            this.Log(level, logMsg);
        }

        /// <summary>
        /// Log a Exception.
        /// </summary>
        /// <param name="level">
        /// Level.
        /// </param>
        /// <param name="exception">
        /// Exception to be logged.
        /// </param>
        [DebuggerStepThrough]
        public void Log(TraceLevel level, Exception exception)
        {
            // This overload does no level check of its own; the string overload called below
            // filters.
            string logMsg = "* exception *";
            if (exception != null)
            {
                logMsg = exception.ToString();
            }

            this.Log(level, logMsg);
        }

        /// <summary>
        /// Log a message together with a exception.
        /// </summary>
        /// <param name="level">
        /// Level.
        /// </param>
        /// <param name="exception">
        /// Exception to be logged.
        /// </param>
        /// <param name="logMessage">
        /// Message to be logged.
        /// </param>
        [DebuggerStepThrough]
        public void Log(TraceLevel level, Exception exception, string logMessage)
        {
            // If the exception is null, ToString throws and a fixed marker is logged instead.
            try
            {
                this.Log(level, exception.ToString() + Environment.NewLine + logMessage);
            }
            catch
            {
                this.Log(level, "* exception / string *");
            }
        }

        /// <summary>
        /// Log a trace message with detail information based on <see cref="IFormatProvider"/>.
        /// </summary>
        /// <param name="level">
        /// Level.
        /// </param>
        /// <param name="formatProvider">
        ///  An object that supplies format information about the formatted string object.
        /// </param>
        /// <param name="logMessage">
        /// Message to be logged.
        /// </param>
        /// <param name="args">
        /// One or more objects to format.
        /// </param>
        [DebuggerStepThrough]
        public void Log(TraceLevel level, IFormatProvider formatProvider, string logMessage, params object[] args)
        {
            if (!this.IsLogLevelEnabled(level))
            {
                return;
            }

            try
            {
                // Bad format strings or arguments never throw to the caller; a marker line is
                // logged instead.
                this.Log(level, string.Format(formatProvider, logMessage, args));
            }
            catch
            {
                this.Log(level, "* invalid format provider *");
            }
        }

        /// <summary>
        /// Log a trace message with detail information.
        /// </summary>
        /// <param name="level">
        /// Level.
        /// </param>
        /// <param name="logMessage">
        /// Message to be logged.
        /// </param>
        /// <param name="args">
        /// Arguments.
        /// </param>
        [DebuggerStepThrough]
        public void Log(TraceLevel level, string logMessage, params object[] args)
        {
            if (!this.IsLogLevelEnabled(level))
            {
                return;
            }

            try
            {
                // Same rule as the provider overload: a FormatException becomes a marker line.
                this.Log(level, string.Format(logMessage, args));
            }
            catch
            {
                this.Log(level, "* invalid format *");
            }
        }

        /// <summary>
        /// Checks if a traces level is enabled.
        /// </summary>
        /// <param name="desiredLevel">
        /// traces level to check.
        /// </param>
        /// <returns>true if a trace shoud be written otherwise false.</returns>
        [DebuggerStepThrough]
        public bool IsLogLevelEnabled(TraceLevel desiredLevel)
        {
            // TraceLevel runs from Off (0) to Verbose (4), so a switch set to Warning lets Error
            // and Warning through and blocks Info and Verbose.
            return this.tracingLevel >= desiredLevel;
        }

        /// <summary>
        /// Common exception problems.
        /// </summary>
        /// <param name="ex">The exception.</param>
        public static void Exception(Exception ex)
        {
            // Errors while logging are swallowed so that reporting an exception can never raise a
            // new one.
            try
            {
                Logger logger =
                    LoggerProvider.GetKnownLogger(KnownLoggerType.GenericLogger);
                logger.Log(TraceLevel.Error, ex);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Format time stamp HH:mm:ss.fff.
        /// </summary>
        /// <param name="time">
        /// DateTime.
        /// </param>
        /// <returns>
        /// <see langword="string"/>.
        /// </returns>
        [DebuggerStepThrough]
        public static string FormatHHmmssfff(DateTime time)
        {
            // The time of day is built by hand into a fixed 12-character "HH:mm:ss.fff" buffer.
            // Example: 13:05:09.042 gives hh=13, mm=5, ss=9, fff=42, so the text is
            // "13:05:09.042".
            var sb = new char[12];
            long t = time.Ticks / TimeSpan.TicksPerMillisecond;
            int fff = (int)(t % 1000);
            t /= 1000;
            int ss = (int)(t % 60);
            t /= 60;
            int mm = (int)(t % 60);
            t /= 60;
            // Taking total ticks modulo 24 hours drops the date part.
            int hh = (int)(t % 24);
            sb[2] = sb[5] = ':';
            sb[8] = '.';
            sb[0] = (char)('0' + (hh / 10));
            sb[1] = (char)('0' + (hh % 10));
            sb[3] = (char)('0' + (mm / 10));
            sb[4] = (char)('0' + (mm % 10));
            sb[6] = (char)('0' + (ss / 10));
            sb[7] = (char)('0' + (ss % 10));
            sb[9] = (char)('0' + (fff / 100));
            sb[10] = (char)('0' + ((fff % 100) / 10));
            sb[11] = (char)('0' + (fff % 10));
            return new string(sb);
        }

        /// <summary>
        /// Write message to log.
        /// </summary>
        /// <param name="level">
        /// TraceLevel.
        /// </param>
        /// <param name="messagePrefix">
        /// String (optional).
        /// </param>
        /// <param name="logMessage">
        /// String.
        /// </param>
        [DebuggerStepThrough]
        internal void WriteToLog(TraceLevel level, string messagePrefix, string logMessage)
        {
            if (!this.IsLogLevelEnabled(level))
            {
                return;
            }

            // A two-blank prefix keeps the columns aligned with the one-letter level prefixes.
            if (String.IsNullOrEmpty(messagePrefix))
            {
                messagePrefix = EmptyPrefix;
            }

            if (String.IsNullOrEmpty(logMessage))
            {
                logMessage = "* IsNullOrEmpty *";
            }

            // The caller's prefix replaces the level letter, but the line is still filtered and
            // written at the given level.
            string message = this.GetMessageHeader(messagePrefix) + logMessage;
            this.physicalLogger.WriteLog(level, message);
        }

        /// <summary>
        /// Obtains a string to be used as the first part of a trace line.
        /// </summary>
        /// <param name="level">
        /// The severity of the trace line.
        /// </param>
        /// <returns>
        /// A string starting with trace line severity indicator.
        /// </returns>
        [DebuggerStepThrough]
        private string GetMessageHeader(TraceLevel level)
        {
            string prefix;
            switch (level)
            {
                case TraceLevel.Error:
                    prefix = ErrorPrefix;
                    break;
                case TraceLevel.Info:
                    prefix = InfoPrefix;
                    break;
                case TraceLevel.Verbose:
                    prefix = VerbosePrefix;
                    break;
                case TraceLevel.Warning:
                    prefix = WarningPrefix;
                    break;
                default:
                    prefix = UnknownPrefix;
                    break;
            }

            // All level prefixes are two characters wide, so the header columns line up.
            return this.GetMessageHeader(prefix);
        }

        /// <summary>
        /// Obtains a string to be used as the first part of a trace line.
        /// </summary>
        /// <param name="prefix">
        /// Prefix to start the header with.
        /// </param>
        /// <returns>
        /// Header of a trace line.
        /// </returns>
        [DebuggerStepThrough]
        private string GetMessageHeader(string prefix)
        {
            try
            {
                // Header layout: prefix, thread name, time, logger prefix, each separated by one
                // blank.
                string messageHeader =
                    prefix + " " + 
                    this.GetCurrentThreadName() + " " +
                    Logger.FormatHHmmssfff(DateTime.Now) + " " +
                    this.loggerPrefix + " ";
            
                return messageHeader;
            }
            catch (Exception)
            {
                // If header building fails, a visible marker is returned so the message is still
                // written.
                return "!!!!!! ";
            }
        }

        /// <summary>
        /// Returns the name of a thread.
        /// </summary>
        /// <returns>
        /// Name of thread.
        /// </returns>
        [DebuggerStepThrough]
        private string GetCurrentThreadName()
        {
            // The OS thread id is used rather than the managed id so log lines match native tools.
            int tid = OsSpecific.GetCurrentThreadId();
            Thread currentThread = Thread.CurrentThread;

            // if the thread is a ThreadPool thread, return a "P"-prefixed tid
            if (currentThread.IsThreadPoolThread)
            {
                // Pool threads are never put in the name table; they are tagged with "P" and the
                // id, e.g. "P4512".
                return "P" + tid;
            }

            string threadName = string.Empty;

            // TID or Managed Thread ID = OS thread ID
            lock (threadNameDatabaseLock)
            {
                string tname;

                // if no particular name is set, use thread's ID
                tname = currentThread.Name;
                if (string.IsNullOrEmpty(tname))
                {
                    tname = tid.ToString();
                }

                // add new item to the database, if has no entry available
                if (!threadNameDatabase.TryGetValue(tid, out threadName))
                {
                    // Cleanup runs only when a new id is about to be added, which keeps the table
                    // bounded as threads die and ids are reused.
                    CleanupThreadNameDatabase();

                    threadName = tname;
                    threadNameDatabase[tid] = threadName;
                    // A mapping line is written once per new id, and again whenever the thread's
                    // name changes.
                    this.physicalLogger.WriteLog(
                        TraceLevel.Info,
                        string.Format("=> TID: {0} = {1}, isBackground={2}", tid.ToString(), threadName, currentThread.IsBackground.ToString()));
                }
                else if (threadName != tname)
                {
                    // if found a modified name, modify the name in database
                    threadName = tname;
                    threadNameDatabase[tid] = threadName;
                    this.physicalLogger.WriteLog(
                        TraceLevel.Info,
                        string.Format("=> TID: {0} = {1}, isBackground={2}", tid.ToString(), threadName, currentThread.IsBackground.ToString()));
                }
            }

            return threadName;
        }

        /// <summary>
        /// Removes old entries from the hashtable containing TIDs (thread id's).
        /// </summary>
        private static void CleanupThreadNameDatabase()
        {
            // Only every eighth call does the expensive process thread scan: bits 0 to 2 of the
            // counter must all be zero, i.e. counts 8, 16, 24 and so on.
            threadNameDatabaseCleanup++;
            if ((threadNameDatabaseCleanup & 0x07) != 0)
            {
                return;
            }

            try
            {
                Dictionary<int, int> activeThreads;

                using (Process cp = Process.GetCurrentProcess())
                {
                    // enumerate native thread id's
                    ProcessThreadCollection threads = cp.Threads;

                    // prepare a new hashtable
                    activeThreads = new Dictionary<int, int>(threads.Count);
                    // Native thread ids of the live process form the set of entries that may stay;
                    // each ProcessThread is disposed once read.
                    foreach (ProcessThread thread in threads)
                    {
                        activeThreads.Add(thread.Id, 1);
                        thread.Dispose();
                    }
                }

                // The keys are copied first because the dictionary cannot be changed while it is
                // being enumerated.
                List<int> keyCollection = new List<int>(threadNameDatabase.Keys);
                foreach (int tid in keyCollection)
                {
                    int dummy;
                    if (!activeThreads.TryGetValue(tid, out dummy))
                    {
                        threadNameDatabase.Remove(tid);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        [DebuggerStepThrough]
        internal Logger(string loggerName, string loggerPrefix, PhysicalLogger physicalLogger)
        {
            this.loggerPrefix = loggerPrefix;
            this.physicalLogger = physicalLogger;

            // The level comes from a configured switch with the logger's name; without
            // configuration the switch level is Off, so nothing passes the filter.
            TraceSwitch traceSwitch = new TraceSwitch(loggerName, "MISALIA");
            this.tracingLevel = traceSwitch.Level;

            // Each new logger writes a banner line with its name, prefix, creation time and
            // effective level.
            this.physicalLogger.WriteLine(
                "Logger: " + loggerName + "(" + loggerPrefix + ") " +
                DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") +
                "(" + this.tracingLevel.ToString() + ")",
                true);
        }
    }
}
