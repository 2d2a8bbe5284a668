using System;

using Galrotro.Base.Win32;

namespace Galrotro.Base.Win32
{
    public class WininetDll
    {
        /// <summary>
        /// Bit flags that can be combined. For example, Lan | Proxy equals 0x06.
        /// </summary>
        [Flags]
        public enum InternetConnectionState
        {
            //Use of modem to connect to the Internet.
            Modem       = 0x01,
            
            //Local area network is used to connect to the Internet.
            Lan         = 0x02,

            //Proxy server is used to connect to the Internet.
            Proxy       = 0x04,
            
            //Modem is being configured.
            ModemBusy   = 0x08,

            //Remote Access Service installed.
            RasInstalled= 0x10,
            
            /// <summary>
            /// Offline and Configured are separate bits, so one state value can carry them together
            /// with the connection-type bits.
            /// </summary>
            Offline     = 0x20,
            
            Configured  = 0x40

        }

        private static void LogError(string error)
        {
            Win32Common.LogError(error);
        }
    }
}
