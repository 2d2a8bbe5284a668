/*
 * Runs as a Windows service whose start and stop hand off to NtServiceCore, timing each step and
 * writing the elapsed milliseconds through NtServiceLogger. Main calls
 * LoggerProvider.OpenAllLoggers before handing control to the service runtime. OnStart registers
 * the event sources and creates the logger that the write helpers call through. OnStop and
 * OnShutdown later close that logger.
 */
using System.Diagnostics;
using System.ServiceProcess;
using System.Configuration.Install;
using Galrotro.LogEngine;
using Galrotro.Base.Contracts;
using Galrotro.NtService.Core;

namespace Galrotro.NtService
{
    public class NtService : ServiceBase
    {
        /// <summary>
        /// Created in OnStart and set back to null after closing in OnStop or OnShutdown; every
        /// write helper calls through it.
        /// </summary>
        private NtServiceLogger ntServiceLogger;

        public NtService()
        {           
            // These flags make the service manager deliver OnShutdown and OnStop to this service.
            CanShutdown        = true;
            CanStop            = true;
            ServiceName        = CommonStrings.NtServiceProcessName;
        }

        protected override void OnStart(string[] args)
        {
            Stopwatch stopWatch = Stopwatch.StartNew();

            // Creating an event source that already exists throws, so each source is registered
            // only when the check finds it missing.
            if (!EventLog.SourceExists(CommonStrings.MainApplicationEventSourceName))
            {
                EventLog.CreateEventSource(CommonStrings.MainApplicationEventSourceName, CommonStrings.ApplicationEventLogName);
            }

            if (!EventLog.SourceExists(CommonStrings.NtServiceEventSourceName))
            {
                EventLog.CreateEventSource(CommonStrings.NtServiceEventSourceName, CommonStrings.ApplicationEventLogName);
            }

            ntServiceLogger = new NtServiceLogger();

            stopWatch.Stop();
            WriteFunctionAndElapsedTime("CreateEventSource", stopWatch.ElapsedMilliseconds);
            // Reset then Start zeroes the watch, so the second figure covers only
            // NtServiceCore.OnStart and not the event source setup.
            stopWatch.Reset();
            stopWatch.Start();

            NtServiceCore.OnStart();

            stopWatch.Stop();
            WriteFunctionAndElapsedTime("OnStart", stopWatch.ElapsedMilliseconds);
        }

        protected override void OnStop()
        {
            Stopwatch stopWatch = Stopwatch.StartNew();

            NtServiceCore.OnStop();

            stopWatch.Stop();
            WriteFunctionAndElapsedTime("OnStop", stopWatch.ElapsedMilliseconds);

            // Closing goes through LoggerProvider and shuts its loggers, so the elapsed-time line
            // above has to be written first.
            ntServiceLogger.Close();
            ntServiceLogger = null;
        }

        protected override void OnShutdown()
        {
            Stopwatch stopWatch = Stopwatch.StartNew();

            ntServiceLogger.Close();
            ntServiceLogger = null;

            stopWatch.Stop();
            WriteFunctionAndElapsedTime("OnShutdown", stopWatch.ElapsedMilliseconds);
        }

        /// <summary>
        /// Loggers are opened before Run so they are available by the time any service handler
        /// executes.
        /// </summary>
        static void Main()
        {
            LoggerProvider.OpenAllLoggers();

            Run(new NtService());
        }

        private void WriteFunctionAndElapsedTime(string function, long elapsedMilliseconds)
        {
            // For example, a call with "OnStop" and 42 logs "OnStop -> 42 ms" at Info level.
            WriteInfoMessage(string.Format("{0} -> {1} ms",
                                           function,
                                           elapsedMilliseconds.ToString()));
        }

        private void WriteInfoMessage(string message)
        {
            // Any exception from logging is swallowed, so a logging failure never escapes into the
            // service lifecycle handlers.
            try
            {
                ntServiceLogger.Log(TraceLevel.Info, message);
            }
            catch
            {
            }
        }        

        private void WriteErrorMessage(string message)
        {
            try
            {
                ntServiceLogger.Log(TraceLevel.Error, message);
            }
            catch
            {
            }
        }
    }
}
