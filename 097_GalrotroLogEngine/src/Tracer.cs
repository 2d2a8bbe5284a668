/*
 * Times and indents a traced scope: constructing a Tracer at method entry raises a per-thread
 * nesting depth, records a start tick count and, at Verbose level, logs a "->" line with one '|'
 * per depth level and the caller's class and method name. WriteTraceLine and WriteErrorLine log
 * Info and Error lines with the same bars and name. Dispose logs a "<-" line with the elapsed
 * seconds and lowers the depth, so each instance is meant to be disposed on the thread that
 * created it, in reverse order of creation. Errors while formatting or logging are caught rather
 * than thrown to the caller.
 */
using System;
using System.Diagnostics;

namespace Galrotro.LogEngine
{
    public sealed class Tracer : IDisposable
    {
        private const int ClassNameMethodNameWidth = 32;
        private const int MaxNesting = 20;
        private const string StartTitle = "->";
        private const string EndTitle = "<-";
        private const string MessageHeader = "  ";
        private const string ErrorHeader = "E ";
        private const string StarNullStar = "* null *";
        private const string StarInvalidFormatStar = "* invalid format *";

        /// <summary>
        /// Shared by every instance on every thread; fetched on the first construction and reused
        /// afterwards.
        /// </summary>
        private static Logger logger;

        /// <summary>
        /// Each thread keeps its own depth, starting at zero, so nested tracers on different
        /// threads do not shift each other's bars.
        /// </summary>
        [ThreadStatic]
        private static int indent;

        private bool tracerDisposed = false;
        private long tracingStartTicks;
        private string methodName;

        [DebuggerStepThrough]
        public Tracer()
        {
            Initialize(string.Empty);
        }

        [DebuggerStepThrough]
        public Tracer(object message)
        {
            // A null message fails the ToString call with an exception; the catch turns that, and
            // any other ToString failure, into "* null *".
            string tmp = message as string;

            if (tmp == null)
            {
                try
                {
                    tmp = message.ToString();
                }
                catch
                {
                    tmp = StarNullStar;
                }
            }

            Initialize(tmp);
        }

        /// <summary>
        /// Finalizer.
        /// </summary>
        [DebuggerStepThrough]
        ~Tracer()
        {
            // Dispose(false) does nothing, so the end line and the depth decrement happen only
            // through an explicit Dispose.
            Dispose(false);
        }

        /// <summary>
        /// Pubic Dispose method from IDisposable.
        /// </summary>
        [DebuggerStepThrough]
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        [DebuggerStepThrough]
        public void WriteTraceLine(object message)
        {
            try
            {
                if (message == null)
                {
                    message = StarNullStar;
                }

                logger.WriteToLog(TraceLevel.Info,
                                  MessageHeader,
                                  FormatMessage(message.ToString()));
            }
            catch
            {
                // This string argument selects the params overload, whose own inner catch stops
                // the fallback from recursing.
                WriteTraceLine(StarInvalidFormatStar);
            }
        }

        [DebuggerStepThrough]
        public void WriteTraceLine(string logMessage, params object[] args)
        {
            try
            {
                string message = StarNullStar;

                if (logMessage != null)
                {
                    // Without arguments the text is used as is, so braces in it are not read as
                    // format items; a bad format string with arguments throws FormatException and
                    // ends in "* invalid format *".
                    if ((args == null) || (args.Length < 1))
                    {
                        message = logMessage;
                    }
                    else
                    {
                        message = string.Format(logMessage, args);
                    }
                }

                logger.WriteToLog(TraceLevel.Info, MessageHeader,
                                  FormatMessage(message));
            }
            catch
            {
                try
                {
                    logger.WriteToLog(TraceLevel.Info, MessageHeader,
                                      FormatMessage(StarInvalidFormatStar));
                }
                catch
                {
                }
            }
        }

        [DebuggerStepThrough]
        public void WriteErrorLine(object message)
        {
            try
            {
                if (message == null)
                {
                    message = StarNullStar;
                }

                logger.WriteToLog(TraceLevel.Error, ErrorHeader,
                                  FormatMessage(message.ToString()));
            }
            catch
            {
                // The error fallback is written at Info level with the message header, not as an
                // error line.
                WriteTraceLine(StarInvalidFormatStar);
            }
        }

        [DebuggerStepThrough]
        public void WriteErrorLine(string logMessage, params object[] args)
        {
            try
            {
                string message = StarNullStar;

                if (logMessage != null)
                {
                    if ((args == null) || (args.Length < 1))
                    {
                        message = logMessage;
                    }
                    else
                    {
                        message = string.Format(logMessage, args);
                    }
                }

                logger.WriteToLog(TraceLevel.Error, ErrorHeader,
                                  FormatMessage(message));
            }
            catch
            {
                try
                {
                    logger.WriteToLog(TraceLevel.Error, ErrorHeader,
                                      FormatMessage(StarInvalidFormatStar));
                }
                catch
                {
                }
            }
        }

        #region Implementation

        [DebuggerStepThrough]
        private void Dispose(bool disposing)
        {
            // Repeated Dispose calls write only one end line and decrement the depth only once.
            if (disposing)
                if (!this.tracerDisposed)
                {
                    WriteTraceEndMessage();

                    // Keeps the depth from going below zero.
                    if (indent > 0)
                    {
                        indent--;
                    }

                    this.tracerDisposed = true;
                }
        }

        [DebuggerStepThrough]
        private void Initialize(string message)
        {
            if (logger == null)
            {
                logger = LoggerProvider.GetTracerLogger();
            }

            // Raised before the method name is computed, so this tracer's bars include itself.
            indent++;

            tracingStartTicks = OsSpecific.QueryPerformanceCounter();

            WriteTraceStartMessage(message);
        }

        [DebuggerStepThrough]
        private void WriteTraceStartMessage(string message)
        {
            // The stack walk runs only when a level that uses the name is enabled; with Info alone
            // the name is still needed for the message lines.
            if (logger.IsLogLevelEnabled(TraceLevel.Verbose))
            {
                int indentTmp = SetMethodName();

                logger.WriteToLog(TraceLevel.Verbose, StartTitle, 
                    String.Format("{0}{1} {2}", new string('|', indentTmp), methodName, message));
            }
            else if (logger.IsLogLevelEnabled(TraceLevel.Info))
            {
                SetMethodName();
            }
            else
            {
                methodName = string.Empty;
            }
        }

        [DebuggerStepThrough]
        private int SetMethodName()
        {
            int result = GetIndent();

            // Pads so bars plus name fill 32 characters: at depth 3 the name is padded to 29.
            // Longer names are not cut.
            methodName = GetExecutingMethodName().PadRight(ClassNameMethodNameWidth - result);

            return result;
        }

        [DebuggerStepThrough]
        private static int GetIndent()
        {
            // Caps the bars at 20, which also keeps the padding width at 12 or more.
            if (indent > MaxNesting)
            {
                return MaxNesting;
            }

            return indent;
        }

        [DebuggerStepThrough]
        private string FormatMessage(string message)
        {
            // Uses the depth at write time, so while a nested tracer is alive this tracer's lines
            // show the deeper bar count.
            return (String.Format("{0}{1} {2}", new string('|', GetIndent()), methodName, message));
        }

        [DebuggerStepThrough]
        private void WriteTraceEndMessage()
        {
            if (logger.IsLogLevelEnabled(TraceLevel.Verbose))
            {
                long tracingFinishTicks = OsSpecific.QueryPerformanceCounter();
                long frequency = OsSpecific.QueryPerformanceFrequency();
                // Adds half a microsecond's worth of ticks before dividing, so the six-decimal
                // value is rounded to the nearest microsecond; at 10,000,000 ticks per second that
                // is 5 ticks.
                double durationSec = (double)(tracingFinishTicks - tracingStartTicks + frequency/2000000L) / frequency;

                logger.WriteToLog(TraceLevel.Verbose, EndTitle, String.Format("{0}{1} {2}",
                                  new string('|', GetIndent()), methodName,
                                  durationSec.ToString("0.000000")));
            }
        }

        [DebuggerStepThrough]
        private string GetExecutingMethodName()
        {

            string executingMethodName = "?";
            string executingClassName = "?";

            try
            {
                // Frames declared by this class are skipped, so the first remaining frame is the
                // code that created or called the tracer.
                Type currentType = GetType();

                // create a stacktrace for this point
                StackTrace trace = new StackTrace(false);

                // check each level in order, but skip the entries for this class,
                // so we get to the FIRST trace entry that is NOT for this
                // class. This is our caller.  Use this class info for message logging
                for (int i = 0; i < trace.FrameCount; i++)
                {
                    System.Reflection.MethodBase methodFrame = trace.GetFrame(i).GetMethod();

                    if (methodFrame.DeclaringType != currentType)
                    {
                        executingMethodName = methodFrame.Name;
                        // If a frame has no declaring type, the exception is caught after the
                        // method name was set, giving "?:Name".
                        executingClassName = methodFrame.DeclaringType.FullName;
                        // Remove namespaces
                        var tmp = executingClassName.Split(new char[] {'.'});
                        var n = tmp.Length;
                        // Both branches stop the loop; a name without dots is kept whole. Nested
                        // types keep their '+' separator, since only dots are split.
                        if (n > 1)
                        {
                            executingClassName = tmp[n-1];
                        } else
                        {
                            break;
                        }
                        break;
                    }
                }
            }
            catch
            {
            }

            // For example, "Worker:Run", or "?:?" if the walk found nothing.
            return executingClassName + ":" + executingMethodName;
        }
        #endregion
    }
}
