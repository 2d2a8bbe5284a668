/*
 * Logs method entry and exit around a using block. The constructor takes the caller's method name
 * from the stack and writes a "->" line, and disposing writes the matching "<-" line once. If the
 * tracer is never disposed, the finalizer writes the exit line marked delayed. Error, Warning,
 * Info and Verbose add lines tagged with the same method name only while the tracer is still open.
 * Each logging call is wrapped in a try with an empty catch, so a logging failure does not reach
 * the traced code.
 */
using System;
using System.Diagnostics;

namespace Galrotro.Jalnetia.Mbnsdk
{
    /// <summary>
    /// MbnTracer
    /// </summary>
    internal class MbnTracer : IDisposable
    {
        /// <summary>
        /// Set by the first exit log. This keeps the exit line to one write, and afterwards Error,
        /// Warning, Info and Verbose write nothing.
        /// </summary>
        private bool disposed;

        private string method = String.Empty;

        internal MbnTracer()
        {
            try
            {
                // Frame 1 is the method that constructed the tracer, such as mbnCall. If this
                // fails, method stays empty and nothing is logged.
                StackFrame frame = new StackFrame(1);
                method = frame.GetMethod().Name;
                JalnetiaLogger.Log(TraceLevel.Verbose, "-> {0}", method);
            }
            catch { }
        }
        internal MbnTracer(string msg)
        {
            try
            {
                StackFrame frame = new StackFrame(1);
                method = frame.GetMethod().Name;
                JalnetiaLogger.Log(TraceLevel.Verbose, "-> {0}: {1}", method, msg);
            }
            catch { }
        }

        /// <summary>
        /// Runs only when Dispose() was never called, because Dispose() suppresses finalization. It
        /// logs "&lt;- name: (delayed)".
        /// </summary>
        ~MbnTracer()
        {
            Dispose("(delayed)");
        }

        public void Dispose()
        {
            try
            {
                if (!disposed)
                {
                    disposed = true;
                    JalnetiaLogger.Log(TraceLevel.Verbose, "<- {0}", method);
                }
                // This sits outside the disposed check, so the finalizer is suppressed even when
                // Dispose(string) already wrote the exit line.
                GC.SuppressFinalize(this);
            }
            catch { }
        }

        /// <summary>
        /// Writes the exit line with a message but leaves finalization on. A later finalizer run
        /// sees disposed and writes nothing.
        /// </summary>
        internal void Dispose(string msg)
        {
            try
            {
                if (!disposed)
                {
                    disposed = true;
                    JalnetiaLogger.Log(TraceLevel.Verbose, "<- {0}: {1}", method, msg);
                }
            }
            catch { }
        }

        internal void Error(string msg)
        {
            if (!disposed)
            {
                try
                {
                    JalnetiaLogger.Log(TraceLevel.Error, "-- {0}: {1}", method, msg);
                }
                catch { }
            }
        }

        internal void Warning(string msg)
        {
            if (!disposed)
            {
                try
                {
                    JalnetiaLogger.Log(TraceLevel.Warning, "-- {0}: {1}", method, msg);
                }
                catch { }
            }
        }

        internal void Info(string msg)
        {
            if (!disposed)
            {
                try
                {
                    JalnetiaLogger.Log(TraceLevel.Info, "-- {0}: {1}", method, msg);
                }
                catch { }
            }
        }

        internal void Verbose(string msg)
        {
            if (!disposed)
            {
                try
                {
                    JalnetiaLogger.Log(TraceLevel.Verbose, "-- {0}: {1}", method, msg);
                }
                catch { }
            }
        }
    }
}
