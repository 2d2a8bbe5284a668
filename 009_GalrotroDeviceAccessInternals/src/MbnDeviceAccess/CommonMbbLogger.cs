using System.Diagnostics;
using Galrotro.LogEngine;
using Galrotro.MbbManagement;

namespace Galrotro.DeviceAccess.Internals.MbnDeviceAccess
{
    /// <summary>
    /// Writes the messages of the MBB management library (MbbManager and its objects) to the
    /// device-access log. One instance per process, handed to MbbManager.GetObject by every user of
    /// the manager.
    /// </summary>
    internal class CommonMbbLogger : IMbbLogger
    {
        private static readonly object singletonLock = new object();
        private static CommonMbbLogger singleton = null;

        private readonly Logger logger;

        private CommonMbbLogger()
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.MbnDeviceAccess, "MBN Mgr");
        }

        /// <summary>
        /// Returns the one shared instance.
        /// </summary>
        internal static CommonMbbLogger GetObject()
        {
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new CommonMbbLogger();
                }

                return singleton;
            }
        }

        /// <summary>
        /// Logs the message as it stands; it is not used as a format string.
        /// </summary>
        public void Log(TraceLevel level, string message)
        {
            logger.Log(level, message);
        }
    }
}
