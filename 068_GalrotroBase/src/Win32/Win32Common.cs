using Galrotro.LogEngine;
using System.Diagnostics;

namespace Galrotro.Base.Win32
{
    /// <summary>
    /// Shared home for Win32 message, power and broadcast constants and for the single logger used
    /// by the native wrappers. Each constant keeps the Win32 name with a CLI_ prefix and the same
    /// value.
    /// </summary>
    public class Win32Common
    {
        /*
         * Common constants
         */
        public const uint CLI_PBT_APMQUERYSUSPEND = 0;
        public const uint CLI_PBT_APMQUERYSTANDBY = 1;
        public const uint CLI_PBT_APMQUERYSUSPENDFAILED = 2;
        public const uint CLI_PBT_APMQUERYSTANDBYFAILED = 3;
        public const uint CLI_PBT_APMSUSPEND = 4;
        public const uint CLI_PBT_APMSTANDBY = 5;
        public const uint CLI_PBT_APMRESUMECRITICAL = 6;
        public const uint CLI_PBT_APMRESUMESUSPEND = 7;
        public const uint CLI_PBT_APMRESUMESTANDBY = 8;
        public const uint CLI_PBT_APMBATTERYLOW = 9;
        public const uint CLI_PBT_APMPOWERSTATUSCHANGE = 10;
        public const uint CLI_PBT_APMOEMEVENT = 11;
        public const uint CLI_PBT_APMRESUMEAUTOMATIC = 18;

        public const uint CLI_WM_ENDSESSION = 0x0016;
        public const uint CLI_WM_NCHITTEST = 0x0084;
        public const uint CLI_WM_NCLBUTTONDOWN = 0x00A1;
        public const uint CLI_WM_NCLBUTTONDBLCLK = 0x00A3;
        public const uint CLI_WM_SYSCOMMAND = 0x0112;
        public const uint CLI_WM_POWERBROADCAST = 0x0218;

        /// <summary>
        /// A handler returns this value to refuse a power query.
        /// </summary>
        public const uint CLI_BROADCAST_QUERY_DENY = 0x424D5144;

        public const uint CLI_SC_MINIMIZE = 0xF020;
        public const uint CLI_SC_MAXIMIZE = 0xF030;
        public const uint CLI_SC_CLOSE = 0xF060;
        public const uint CLI_SC_RESTORE = 0xF120;

        /// <summary>
        /// Hit-test result that marks the point as the caption, so the window can be dragged like a
        /// title bar.
        /// </summary>
        public const uint CLI_HTCAPTION = 0x0002;

        public const uint CLI_BSF_QUERY = 0x00000001;
        public const uint CLI_BSF_IGNORECURRENTTASK = 0x00000002;
        public const uint CLI_BSF_FLUSHDISK = 0x00000004;
        public const uint CLI_BSF_NOHANG = 0x00000008;
        public const uint CLI_BSF_POSTMESSAGE = 0x00000010;
        public const uint CLI_BSF_FORCEIFHUNG = 0x00000020;
        public const uint CLI_BSF_NOTIMEOUTIFNOTHUNG = 0x00000040;
        public const uint CLI_BSF_ALLOWSFW	= 0x00000080;
        public const uint CLI_BSF_SENDNOTIFYMESSAGE = 0x00000100;
        public const uint CLI_BSF_RETURNHDESK = 0x00000200;
        public const uint CLI_BSF_LUID = 0x00000400;

        public const uint CLI_BSM_ALLCOMPONENTS	         = 0x00000000;
        public const uint CLI_BSM_VXDS = 0x00000001;
        public const uint CLI_BSM_NETDRIVER = 0x00000002;
        public const uint CLI_BSM_INSTALLABLEDRIVERS = 0x00000004;
        public const uint CLI_BSM_APPLICATIONS = 0x00000008;
        public const uint CLI_BSM_ALLDESKTOPS = 0x00000010;

        public const uint CLI_MF_BYCOMMAND = 0x00000000;
        public const uint CLI_MF_GRAYED = 0x00000001;

        public const uint CLI_MB_OK = 0x00000000;

        private static object win32LoggerLock = new object();
        private static Logger win32Logger = null;

        /*
         * Logging methods
         */
        internal static void Log(TraceLevel traceLevel, string message)
        {
            // The lock serialises both the lazy creation of the logger and every write, so callers
            // on different threads never create two loggers.
            lock (win32LoggerLock)
            {
                // The logger is fetched on first use, not at type load. If the provider returns
                // null, the message is dropped and the next call tries again.
                if (win32Logger == null)
                {
                    win32Logger = LoggerProvider.GetKnownLogger(KnownLoggerType.KLT_File, "WIN32");
                    if (win32Logger == null)
                    {
                        return;
                    }
                }

                win32Logger.Log(traceLevel, message);
            }
        }

        internal static void LogError(string error)
        {
            Log(TraceLevel.Error, error);
        }

        internal static void LogFunctionAndLastError(string cliFunctionName, string win32FunctionName)
        {
            LogFunctionAndError(cliFunctionName, win32FunctionName, (uint)System.Runtime.InteropServices.Marshal.GetLastWin32Error());
        }

        /// <summary>
        /// Shows the error in both decimal and eight-digit hex. For example, errorValue 5 gives
        /// "error 5 (0x00000005)", and 2147942405 gives "error 2147942405 (0x80070005)".
        /// </summary>
        internal static void LogFunctionAndError(string cliFunctionName, string win32FunctionName, uint errorValue)
        {
            string tmpString = string.Format("{0}: {1} fails - error {2} (0x{2:X8})", cliFunctionName, win32FunctionName, errorValue);
            Log(TraceLevel.Error, tmpString);
        }
    }
}
