/*
 * Works out which IP mode the connection may use, and which IPv6 addresses belong to the current
 * profile. It draws on a registry value, the IPv6 feature flag in OpcoSettings and the current
 * ConnectionPreference. One shared instance comes from GetInstance. Each status property calls
 * UpdateIpStatus before it reads, so the status is recomputed on every read rather than kept from
 * an earlier one. The address properties split the system's IPv6 addresses into the profile's
 * manual address and the rest, and IsValidGlobalIpv6Address checks a typed address.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Galrotro.DataAccessor;


namespace Galrotro.Core.Internals.IpConnection
{
    /// <summary>
    /// Represents the user profile connection preferences.
    /// </summary>
    internal class IpConnection : IIpConnection
    {
        readonly Logger logger;
        readonly IOperatingSystemData opSys;

        // All members will be protected by the lock (locked after the singleton lock is released!).
        readonly object lockThis = new object();
        /// <summary>
        /// Last computed status; only UpdateIpStatus writes it, and it does so while holding
        /// lockThis.
        /// </summary>
        MisaliaIpStatus ipStatus;

        #region Singleton

        // Singleton pattern
        static readonly object singletonLock = new object();
        static IpConnection instance = null;

        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call;
        /// the check and the creation share one lock, so two threads cannot each build one.
        /// </summary>
        internal static IpConnection GetInstance()
        {
            lock (singletonLock)
            {
                if (instance == null)
                {
                    instance = new IpConnection();                    
                }
                return instance;
            }
        }

        /// <summary>
        /// Private, so GetInstance is the only way to get an instance.
        /// </summary>
        IpConnection()
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.GeneralAndDeviceMonitoring);
            opSys = EnvironmentData.GetInstance().OperatingSystem;
        }

        #endregion Singleton
            
        public MisaliaIpStatus Ip
        {
            get
            {
                // Refreshes from registry and profile first, so the value reflects settings at the
                // moment of the read.
                UpdateIpStatus();
                return ipStatus;
            }
        }

        /// <summary>
        /// Maps the status to a flag: true only for Unknown, where IPv6 has not yet been ruled out;
        /// IPv4 and Forbidden give false, as does any other enum value.
        /// </summary>
        public bool AbcIp6Enabled
        {
            get
            {
                UpdateIpStatus();
                switch(ipStatus)
                {
                    case MisaliaIpStatus.IPv4:
                        return false;
                    case MisaliaIpStatus.Unknown:
                        return true;
                    case MisaliaIpStatus.Forbidden:
                        return false;
                }
                return false; // Safe default!
            }
        }

        /// <summary>
        /// Differs from AbcIp6Enabled only for Forbidden, which gives true here, so the user can
        /// still see and change the IPv6 preference after turning it off.
        /// </summary>
        public bool GuiIp6Enabled
        {
            get
            {
                UpdateIpStatus();
                switch(ipStatus)
                {
                    case MisaliaIpStatus.IPv4:
                        return false;
                    case MisaliaIpStatus.Unknown:
                        // Currently unknown if an IPv6 connection works of not
                        // Allow IPv6 pref handling in the GUI...
                        // In addition ABC might pick up the correct connection mode 
                        // later and a v6-only connection is possible...
                        return true;
                    case MisaliaIpStatus.Forbidden:
                        return true;
                }
                return false; // Safe default...?
            }
        }

        /// <summary>
        /// Returns the system's IPv6 addresses minus the current profile's manual address, leaving
        /// the automatically assigned ones; with no current profile, every address is returned.
        /// </summary>
        public List<string> AutoCurrentIp6Addresses
        {
            get
            {               
                // All IPv6 addresses...
                List<string> ipv6Addresses = opSys.ReadIpData(false, string.Empty).IPv6Addresses;

                // Manual...
                ConnectionPreference currentDevice = ProfilesData.Current;
                if (null==currentDevice)
                {
                    logger.Log(TraceLevel.Info, "No current ConnectionPreference");
                    return ipv6Addresses;
                }
                
                // The manual IPv6 address of the current device is removed
                string manualIp6Addr = currentDevice.Ipv6Address;
                if (!string.IsNullOrEmpty(manualIp6Addr))
                {
                    // Removes at most the first matching entry; the break ends the loop straight
                    // after the Remove, before the enumerator would move on over the changed list.
                    foreach (string ip6Addr in ipv6Addresses)
                    {
                        if (ip6Addr == manualIp6Addr)
                        {
                            // Remove manual ip6 address...
                            ipv6Addresses.Remove(ip6Addr);
                            break;
                        }
                    }
                }

                // Auto...
                return ipv6Addresses;
            }
        }

        /// <summary>
        /// Returns the profile's manual IPv6 address only if the system currently reports that
        /// exact string; otherwise, or with no profile or no manual address, it returns an empty
        /// string.
        /// </summary>
        public string ManualCurrentIp6Address
        {
            get
            {
                string retStr = string.Empty;

                // All IPv6 addresses...
                List<string> ipv6Addresses = opSys.ReadIpData(false, string.Empty).IPv6Addresses;

                // Manual...
                ConnectionPreference currentDevice = ProfilesData.Current;
                if (null==currentDevice)
                {
                    logger.Log(TraceLevel.Info, "No current ConnectionPreference");
                    return retStr;
                }

                string manualIp6Addr = currentDevice.Ipv6Address;
                if (!string.IsNullOrEmpty(manualIp6Addr))
                {
                    foreach (string ip6Addr in ipv6Addresses)
                    {
                        if (ip6Addr == manualIp6Addr)
                        {
                            retStr = ip6Addr;
                            break;
                        }
                    }
                }

                return retStr;
            }
        }

        public IPv6AddressValidity IsValidGlobalIpv6Address(string ip6String, bool allowEmpty)
        {
            // Null and empty count as Valid only when allowEmpty is set, so a caller can let the
            // field stay blank.
            if (string.IsNullOrEmpty(ip6String))
            {
                if (!allowEmpty)
                {
                    logger.Log(TraceLevel.Info, "Reject empty IPv6 address");
                    return IPv6AddressValidity.InValidFormat;
                }
                else
                {
                    return IPv6AddressValidity.Valid;
                }
            }

            if (ip6String[0] != '2' && ip6String[0] != '3')
            {
                logger.Log(TraceLevel.Info, "Reject IPv6 address that doesn't start with 2 or 3");
                return IPv6AddressValidity.InValidRangeForGlobalAddress;
            }

            IPAddress ipV6;
            // The family test is needed because TryParse also accepts IPv4 text.
            if (!IPAddress.TryParse(ip6String, out ipV6) || ipV6.AddressFamily != AddressFamily.InterNetworkV6)
            {
                logger.Log(TraceLevel.Info, "Reject non-valid IPv6 address");
                return IPv6AddressValidity.InValidFormat;
            }

            return IPv6AddressValidity.Valid;
        }

        /// <summary>
        /// Sets ipStatus to IPv4 unless the IPv6 feature is on and Tools.IsTrue accepts the
        /// registry value; in that case it is Unknown, and it becomes Forbidden if the current
        /// profile has EnableIpv6 off. With no current profile it stays Unknown. A change is
        /// logged.
        /// </summary>
        void UpdateIpStatus()
        {
            lock (lockThis)
            {
                MisaliaIpStatus oldStatus = ipStatus;

                #region Check current settings

                // The value is read on every call, so edits to it take effect on the next property
                // read.
                string ipStatusConfigStr = RegistryData.ReadRegistryEntry("HKEY_LOCAL_MACHINE\\SOFTWARE\\Galrotro\\MISALIA:IPv6MobileNetwork", true);
                if (string.IsNullOrEmpty(ipStatusConfigStr))
                {
                    logger.Log(TraceLevel.Info, "getIp: Can't find Registry key IPv6MobileNetwork");
                    if (OpcoSettings.Profile.Features.Ipv6)
                    {
                        // IP v4 & v6 support; go with default setting...
                        ipStatus = MisaliaIpStatus.Unknown; // On connect it'll be verified
                    }
                    // Default to IPv4 only...
                    ipStatus = MisaliaIpStatus.IPv4;
                }

                // Check if IPv6 is needed...
                if (OpcoSettings.Profile.Features.Ipv6
                    && Tools.IsTrue(ipStatusConfigStr))
                {
                    ipStatus = MisaliaIpStatus.Unknown; // On connect it'll be verified
                }
                else
                {
                    ipStatus = MisaliaIpStatus.IPv4;
                }

                // If unknown check user preferences...
                if (MisaliaIpStatus.Unknown == ipStatus)
                {
                    // A profile preference can only narrow Unknown to Forbidden; it never turns
                    // IPv4 on for IPv6.
                    ConnectionPreference currentDevice = ProfilesData.Current;
                    if (null==currentDevice)
                    {
                        logger.Log(TraceLevel.Info, "No current device, can't take IPv6 user pref into account");
                    }
                    else
                    {
                        if (!currentDevice.EnableIpv6)
                        {
                            // User pref says IPv4
                            ipStatus = MisaliaIpStatus.Forbidden;
                        }
                    }
                }

                #endregion Check current settings

                // Logs only transitions, so frequent reads do not flood the log.
                if (oldStatus != ipStatus)
                {
                    logger.Log(TraceLevel.Info, "UpdateIpStatus:old status=" + oldStatus.ToString() + ";new status=" + ipStatus.ToString());
                }
            }
        }
    }
}
