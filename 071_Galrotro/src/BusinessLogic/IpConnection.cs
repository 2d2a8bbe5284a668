using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;

namespace Galrotro.BusinessLogic
{
    // singleton begins
    // see http://msdn.microsoft.com/en-us/library/ff650316.aspx
    public class IpConnection : IIpConnection
    {
        private readonly object lockThis = new object();
        
        // We need to synchronise the creation of objects
        static readonly object singletonLock = new object();
        static IpConnection instance = null;
        
        static IpConnection()
        {
        }

        /// <summary>
        /// The lock makes creation happen only once even when several threads ask at the same time.
        /// </summary>
        internal static IpConnection GetInstance()
        {
            // Simple critical section:
            lock (singletonLock)
            {
                if (instance == null)
                { instance = new IpConnection(); }
                return instance;
            }
        }

        private readonly Logger logger;
        private readonly IOperatingSystemData opSys;

        // These values are used to determine whether the GUI is IPv6 or not.
        private MisaliaIpStatus ipStatus;

        private IpConnection()
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.A2);
            opSys = EnvironmentData.GetInstance().OperatingSystem;
        }
        // singleton ends

        public MisaliaIpStatus Ip
        {
            // Each read re-evaluates registry, operator settings and the user preference, so the
            // value can change between calls.
            get
            {
                UpdateIpStatus();
                return ipStatus;
            }
        }

        // This returns whether the ABC is also IPv6 or not.  '
        public bool AbcIp6Enabled
        {
            // Only Ip6Possible enables IPv6 here; a user-disabled profile (Ip6Disabled) reports
            // false.
            get
            {
                UpdateIpStatus();
                switch (ipStatus)
                {
                    case MisaliaIpStatus.NoIp6:
                        return false;
                    case MisaliaIpStatus.Ip6Possible:
                        return true;
                    case MisaliaIpStatus.Ip6Disabled:
                        return false;
                    default:
                        return false;
                }
            }
        }

        // This returns whether the GUI is also IPv6 or not.  Note this is also different from 
        // whether IPv6 is possible.
        public bool GuiIp6Enabled
        {
            // Unlike AbcIp6Enabled, Ip6Disabled still returns true, so the GUI keeps its IPv6
            // controls when the user has only switched IPv6 off.
            get
            {
                UpdateIpStatus();
                switch (ipStatus)
                {
                    case MisaliaIpStatus.NoIp6:
                        return false;
                    case MisaliaIpStatus.Ip6Possible:
                        return true;
                    case MisaliaIpStatus.Ip6Disabled:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Get the list of IPv6 address decrerned on the device and remove
        /// the 'manual' address is any.
        /// </summary>
        public List<string> AutoCurrentIp6Addresses
        {
            get
            {
                List<string> addresses = opSys.ReadIpData(false, string.Empty).IPv6Addresses;
                ConnectionPreference conn = ProfilesData.Current;
                if (conn == null)
                {
                    logger.Log(TraceLevel.Info, "No current ConnectionPreference");
                    return addresses;
                }
                // Only the first address equal to the manual one is removed; the loop stops right
                // after Remove, so changing the list during the foreach does not throw.
                string ip6 = conn.Ipv6Address;
                if (!string.IsNullOrEmpty(ip6))
                {
                    foreach (string addr in addresses)
                    {
                        if (addr == ip6)
                        {
                            addresses.Remove(addr);
                            break;
                        }
                    }
                }
                return addresses;
            }
        }

        /// The manual (user defined) address of the current device from the config .ini file.  
        /// <remarks>Will be empty if the current device is in auto mode.</remarks>
        public string ManualCurrentIp6Address
        {
            get
            {
                // Empty is returned when there is no current profile, no manual address is set, or
                // the manual address is not among the current ones.
                string addr = string.Empty;
                List<string> addresses = opSys.ReadIpData(false, string.Empty).IPv6Addresses;
                ConnectionPreference conn = ProfilesData.Current;
                if (conn == null)
                {
                    logger.Log(TraceLevel.Info, "No current ConnectionPreference");
                    return addr;
                }
                string ip6 = conn.Ipv6Address;
                if (!string.IsNullOrEmpty(ip6))
                {
                    foreach (string iStr in addresses)
                    {
                        if (iStr == ip6)
                        {
                            addr = iStr;
                            break;
                        }
                    }
                }
                return addr;
            }
        }

        public IPv6AddressValidity IsValidGlobalIpv6Address(string ip6String, bool allowEmpty)
        {
            if (string.IsNullOrEmpty(ip6String))
            {
                if (!allowEmpty)
                {
                    logger.Log(TraceLevel.Info, "Reject empty IPv6 address");
                    return IPv6AddressValidity.RejectedValidation;
                }
                return IPv6AddressValidity.Valid;
            }

            // A global unicast address must fall in 2000::/3, so its first hex digit is 2 or 3;
            // for example "2001:db8::1" passes and "fe80::1" is rejected here.
            if (ip6String[0] != '2' && ip6String[0] != '3')
            {
                logger.Log(TraceLevel.Info, "Reject IPv6 address that doesn't start with 2 or 3");
                return IPv6AddressValidity.MustStartWith2or3;
            }

            IPAddress addr;
            if (!IPAddress.TryParse(ip6String, out addr) || addr.AddressFamily != AddressFamily.InterNetworkV6)
            {
                logger.Log(TraceLevel.Info, "Reject non-valid IPv6 address");
                return IPv6AddressValidity.RejectedValidation;
            }

            return IPv6AddressValidity.Valid;
        }

        private void UpdateIpStatus()
        {
            lock (lockThis)
            {
                MisaliaIpStatus oldV = ipStatus;
                // Start with whether IPv6 is possible on the PC.
                const string keyName = @"HKEY_LOCAL_MACHINE\SOFTWARE\Galrotro\MISALIA:IPv6MobileNetwork";
                string ipV6Pres = RegistryData.ReadRegistryEntry(keyName);
                // A missing or empty registry value falls back to the operator setting alone; a
                // present value must be "true" (any case) and the operator setting must also be
                // on.
                if (string.IsNullOrEmpty(ipV6Pres))
                {
                    // If the key is not given in the registry check if the flag is set
                    // in mobilebroadband-opcos.xml alternatively.
                    // Precedence of the registry key over the OPCo XML setting exists.
                    logger.Log(TraceLevel.Info, "getIp: Can't find Registry key IPv6MobileNetwork");
                    if (OpcoSettings.Profile.Features.Ipv6)
                    {
                        ipStatus = MisaliaIpStatus.Ip6Possible;
                    }
                    else
                    {
                        ipStatus = MisaliaIpStatus.NoIp6;
                    }
                }
                // Tweaks: If XML setting is true and Registry setting true as well, IPv6 is possible.
                else if (OpcoSettings.Profile.Features.Ipv6 && ipV6Pres.Equals("true", StringComparison.OrdinalIgnoreCase))
                {
                    ipStatus = MisaliaIpStatus.Ip6Possible;
                }
                else
                {
                    ipStatus = MisaliaIpStatus.NoIp6;
                }

                // The user preference can only lower Ip6Possible to Ip6Disabled; it never turns
                // IPv6 on.
                if (ipStatus == MisaliaIpStatus.Ip6Possible)
                {
                    // Setting is possible, but does the user want this?
                    ConnectionPreference conn = ProfilesData.Current;

                    // With no current profile the status stays Ip6Possible.
                    if (conn == null)
                    {
                        // No current device, can't take IPv6 user pref into account
                        logger.Log(TraceLevel.Info, "No current device, can't take IPv6 user pref into account");
                    }
                    else if (!conn.EnableIpv6)
                    {
                        ipStatus = MisaliaIpStatus.Ip6Disabled;
                    }
                }

                // Only changes are logged, since this runs on every property read.
                if (oldV != ipStatus)
                {
                    logger.Log(TraceLevel.Info, "UpdateIpStatus:old status=" + oldV.ToString() + ";new status="
                               + ipStatus.ToString());
                }
            }

        }
    }
}
