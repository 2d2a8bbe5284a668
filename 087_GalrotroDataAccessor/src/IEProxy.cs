using System;
using System.Text;
using Microsoft.Win32;

namespace Galrotro.DataAccessor
{
    /// <summary>
    /// The Internet Explorer proxy settings of the current user, for the diagnostic information.
    /// </summary>
    internal static class IEProxy
    {
        private const string InternetSettings = @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Internet Settings";

        /// <summary>
        /// Lists the proxy values of the Internet Settings key; a missing value is shown empty.
        /// </summary>
        /// <returns>the proxy settings, one value a line</returns>
        public static new string ToString()
        {
            StringBuilder sb = new StringBuilder(">>>IE Proxy").AppendLine();
            foreach (string name in new string[] { "ProxyEnable", "ProxyServer", "ProxyOverride", "AutoConfigURL" })
            {
                sb.Append(name).Append('=').AppendLine(Convert.ToString(Registry.GetValue(InternetSettings, name, null)));
            }
            return sb.ToString();
        }
    }
}
