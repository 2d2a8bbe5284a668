/*
 * Defines a log sink keyed by TraceLevel, taking a plain message or one with params arguments and
 * an optional IFormatProvider.
 */
using System;
using System.Diagnostics;

namespace Galrotro.Jalnetia.Contracts
{
    public interface IJalnetiaLogger
    {
        //Methods

        void Log(TraceLevel level, string message);

        void Log(TraceLevel level, IFormatProvider formatProvider, string message, params object[] args);

        void Log(TraceLevel level, string message, params object[] args);
    }
}
