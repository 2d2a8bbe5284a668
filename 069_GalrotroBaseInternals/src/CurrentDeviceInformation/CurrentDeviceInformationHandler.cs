using System;
using System.Diagnostics;
using System.IO;
using Galrotro.Base.Contracts;
using Galrotro.Base.Interfaces;
using Galrotro.LogEngine;

namespace Galrotro.Base.Internals.CurrentDeviceInformation
{
    /// <summary>
    /// implements the store and load to and from handler for device enumeration
    /// </summary>
    internal class CurrentDeviceInformationHandler : ICurrentDeviceInformationHandler
    {
        /// <summary>
        /// log output
        /// </summary>
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Device, "DEVICE");

        /// <summary>
        /// ICurrentDeviceInformationHandler.ConvertFromString
        /// build class properties from given string, usually called after XML file is loaded
        /// </summary>
        /// <param name="serialized">XML document as string</param>
        /// <param name="deviceInformation">IL0CurrentDeviceInformation interface to be filled</param>
        /// <returns>success</returns>
        public Boolean ConvertFromString(String serialized, out IL0CurrentDeviceInformation deviceInformation)
        {
            // The out value is cleared first so that every failure path returns null.
            deviceInformation = null;
            if (serialized == null)
            {
                throw new ArgumentNullException("serialized");
            }
            try
            {
                var serializer = new CurrentDeviceInformationSerializer();
                using (var reader = new StringReader(serialized))
                {
                    // The cast with as turns a root of the wrong type into null, which is reported
                    // below as a format error.
                    deviceInformation = serializer.Deserialize(reader) as CurrentDeviceInformation;
                }
                if (deviceInformation == null)
                {
                    LogMessage(TraceLevel.Error,
                        "current device information has wrong format: {0}",
                        serialized);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Parse and XML errors are logged and reported as false; only a null argument
                // throws.
                LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// ICurrentDeviceInformationHandler.ConvertToString
        /// produce XML document as string, usually called before XML file is stored
        /// </summary>
        /// <param name="deviceInformation">IL0CurrentDeviceInformation interface to be output</param>
        /// <returns>success</returns>
        public Boolean ConvertToString(IL0CurrentDeviceInformation deviceInformation, out String serialized)
        {
            serialized = null;
            if (deviceInformation == null)
            {
                throw new ArgumentNullException("deviceInformation");
            }
            try
            {
                var serializer = new CurrentDeviceInformationSerializer();
                // The interface is copied into the serializable class, because the serializer
                // writes only that type.
                var device = new CurrentDeviceInformation(deviceInformation);
                using (var writer = new StringWriter())
                {
                    serializer.Serialize(writer, device);
                    serialized = writer.ToString();
                }
                // StringWriter.ToString does not return null, so failures show up only as
                // exceptions caught below.
                if (serialized == null)
                {
                    LogMessage(TraceLevel.Error, "ConvertToString: current device information has wrong format");
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                LogException(ex);
                return false;
            }
        }

        #region logging convenience methods
        /// <summary>
        /// short form to unconditional traces
        /// </summary>
        /// <param name="level">TraceLevel</param>
        /// <param name="lyric">log entry string</param>
        internal static void LogMessage(TraceLevel level, String lyric)
        {
            logger.Log(level, lyric);
        }

        /// <summary>
        /// short form to unconditional traces
        /// </summary>
        /// <param name="level">TraceLevel</param>
        /// <param name="lyric">log entry string</param>
        internal static void LogMessage(TraceLevel level, String lyric, params Object[] args)
        {
            logger.Log(level, lyric, args);
        }

        /// <summary>
        /// logs an exception
        /// </summary>
        /// <param name="ex">Exception object to be dumped</param>
        internal static void LogException(Exception ex)
        {
            logger.Log(TraceLevel.Error, ex);
        }
        #endregion

        /// <summary>
        /// internal constructor to preserve interface usage
        /// </summary>
        internal CurrentDeviceInformationHandler()
        {
            LogMessage(TraceLevel.Info, "module created");
        }
    }
}
