/*
 * Adapts the LogEngine Logger to the IJalnetiaLogger interface. Each of the three Log overloads
 * forwards its level, format provider, message and arguments unchanged to one logger. That logger
 * is obtained once in the constructor and never replaced.
 */
using System;
using System.Diagnostics;

using Galrotro.Jalnetia.Contracts;
using Galrotro.LogEngine;




namespace Galrotro.DeviceAccess.Jalnetia
{

    internal class JalnetiaLogger : IJalnetiaLogger
    {


        readonly Logger logger;



        public void Log(TraceLevel level, string message)
        {

            logger.Log(level, message);

        }



        public void Log(TraceLevel level, IFormatProvider formatProvider, string logMessage, params object[] args)
        {

            logger.Log(level, formatProvider, logMessage, args);

        }



        public void Log(TraceLevel level, string logMessage, params object[] args)
        {

            logger.Log(level, logMessage, args);

        }



        internal JalnetiaLogger(string loggerPrefix)
        {

            // The prefix is supplied as both the second and the third argument when the logger is
            // requested.
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.JalnetiaClientFactory, loggerPrefix, loggerPrefix);

        }


    }
}
