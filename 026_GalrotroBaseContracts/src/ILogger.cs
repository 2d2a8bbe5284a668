/*
 * Logging contract in which every call carries a TraceLevel severity, with a message, an
 * exception, or a composite format string and its arguments.
 */
using System;
using System.Diagnostics;

namespace Galrotro.Base.Contracts
{
    public interface ILogger
    {
        void Log(TraceLevel level, string message);
        void Log(TraceLevel level, Exception exception);
        void Log(TraceLevel level, string format, params object[] args);
    }
}
