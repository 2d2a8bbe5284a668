/*
 * Reads the logged-on user and the machine's manufacturer from the WMI Win32_ComputerSystem class,
 * and passes network adapter queries and changes on to WmiNetworkAdapterConfigurationHandler.
 * GetObject creates one instance lazily under a lock and returns it. The two WMI reads return true
 * only when exactly one instance exists and the wanted property is present, and they log the
 * reason otherwise. Exceptions raised while reading the instance are logged and turned into a
 * false result. The static logging helpers are internal, so other types can write to the same core
 * logger.
 */
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;
using System;
using System.Management;
using System.Diagnostics;
using System.Collections.Generic;

namespace Galrotro.Base.Internals.WmiHandler
{
    internal class WmiHandler : IL0WmiHandler
    {
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.CoreLogger);

        private static WmiHandler singleton = null;
        private static readonly object singletonLock = new object();

        internal static WmiHandler GetObject()
        {
            // The lock keeps concurrent first calls from building two handlers.
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new WmiHandler();
                }

                return singleton;
            }
        }

        // ---------------------------------

        public bool GetLoggedOnUser(out string domain, out string user)
        {
            // On every false return the outs stay null, because they are assigned only on success.
            domain = null;
            user = null;

            // -----

            var bindPathName = "Win32_ComputerSystem";
            using (var computerSystem = new ManagementClass(bindPathName))
            using (var computerSystemInstances = computerSystem.GetInstances())
            {
                var count = computerSystemInstances.Count;
                // Any count other than one is logged and treated as failure rather than picking
                // one instance.
                if (count != 1)
                {
                    LogMessage(TraceLevel.Error, "GetLoggedOnUser: wrong collection count ({0})", count);

                    return false;
                }

                // The body returns on its first pass, so only one instance is read. The final
                // return false is reached only if enumeration yields nothing.
                foreach (var item in computerSystemInstances)
                {
                    try
                    {
                        // A missing or non-string UserName gives null and a false result.
                        var dom_user = item["UserName"] as string;
                        if (dom_user == null)
                        {
                            LogMessage(TraceLevel.Error, "GetLoggedOnUser: user name is null");

                            return false;
                        }

                        // The value is upper-cased before splitting, so domain and user come back
                        // in upper case. For example, CORP\USER1 splits into two parts. A leading
                        // backslash, as in \CORP\USER1, gives an empty first part and three parts,
                        // of which the last two are used. One part, or more than three, fails.
                        var dom_user_upper = dom_user.ToUpper();
                        var parts = dom_user_upper.Split('\\');
                        if (parts.Length == 2)
                        {
                            domain = parts[0];
                            user = parts[1];
                        }
                        else if (parts.Length == 3)
                        {
                            domain = parts[1];
                            user = parts[2];
                        }
                        else
                        {
                            LogMessage(TraceLevel.Error, "GetLoggedOnUser: domain and user ({0}) are invalid", dom_user_upper);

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
            }

            // -----

            return false;
        }

        public bool GetManufacturer(out string manufacturer)
        {
            manufacturer = null;

            // -----

            var bindPathName = "Win32_ComputerSystem";
            using (var computerSystem = new ManagementClass(bindPathName))
            using (var computerSystemInstances = computerSystem.GetInstances())
            {
                try
                {
                    var count = computerSystemInstances.Count;
                    if (count != 1)
                    {
                        LogMessage(TraceLevel.Error, "GetManufacturer: wrong collection count ({0})", count);

                        return false;
                    }

                    foreach (var item in computerSystemInstances)
                    {
                        // A missing or non-string Manufacturer becomes null and fails the call. A
                        // present value is returned as stored, without upper-casing.
                        manufacturer = item["Manufacturer"] as string;
                        if (manufacturer == null)
                        {
                            LogMessage(TraceLevel.Error, "GetManufacturer: manufacturer is null");

                            return false;
                        }

                        return true;
                    }

                    return false;
                }
                catch (Exception ex)
                {
                    LogException(ex);

                    return false;
                }
            }
        }

        public bool NetworkAdapterExists(System.Guid networkAdapterId)
        {
            return WmiNetworkAdapterConfigurationHandler.AdapterExists(networkAdapterId);
        }

        public void GetNetworkAdapterIpAddresses(System.Guid adapterId, IList<string> ipAddresses)
        {
            WmiNetworkAdapterConfigurationHandler.GetAdapterIpAddresses(adapterId, ipAddresses);
        }

        public void GetNetworkAdapterDnsServers(System.Guid adapterId, IList<string> dnsServers)
        {
            WmiNetworkAdapterConfigurationHandler.GetDnsServers(adapterId, dnsServers);
        }

        public void EnableNetworkAdapterDhcp(System.Guid adapterId)
        {
            WmiNetworkAdapterConfigurationHandler.SetDhcp(adapterId);
        }

        public void SetNetworkAdapterDnsSearchOrder(System.Guid networkAdapterId, string[] dnsServers)
        {
            WmiNetworkAdapterConfigurationHandler.SetDnsSearchOrder(networkAdapterId, dnsServers);
        }

        public void SetNetworkAdapterStaticIp(System.Guid adapterId, string ipAddresses, string subnetMask)
        {
            WmiNetworkAdapterConfigurationHandler.SetIp(adapterId, ipAddresses, subnetMask);
        }

        public string GetNetworkAdapterName(System.Guid adapterId)
        {
            return WmiNetworkAdapterConfigurationHandler.GetName(adapterId);
        }

        // ----- private -----

        private WmiHandler()
        {
            // Logged once, when GetObject first creates the single instance.
            LogMessage(TraceLevel.Info, "module created");
        }

        internal static void LogMessage(TraceLevel level, string lyric)
        {
            logger.Log(level, lyric);
        }

        /// <summary>
        /// GetLoggedOnUser and GetManufacturer use this overload to put the count or the user value
        /// into the message.
        /// </summary>
        internal static void LogMessage(TraceLevel level, string lyric, params object[] args)
        {
            logger.Log(level, lyric, args);
        }

        internal static void LogException(Exception ex)
        {
            // Passes the exception object itself, always at Error level.
            logger.Log(TraceLevel.Error, ex);
        }
    }
}
