/*
 * Keeps one process-wide object that works out whether IPv6 is available and which IPv6 addresses
 * the operating system holds. Each status property first calls UpdateIpStatus, which rebuilds the
 * status under a lock. It combines an operator feature flag, a registry value and the current
 * profile's EnableIpv6 flag, and the properties then map the result to their own true or false
 * rules. The address properties read a fresh list from the operating system and compare it with
 * the address stored in the current profile. IsValidGlobalIpv6Address checks a user-entered string
 * without touching any of this state.
 */
using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Platform;
using ApiPref = Galrotro.Data.ConnectionPreference;

namespace Galrotro.Core.Internals.IpConnection
{
    internal class IpConnection : IIpConnection
    {
        private readonly Logger logger;
        private readonly IOperatingSystemData opSys;
        private readonly object lockThis = new object();
        /// <summary>
        /// Holds the last computed status. It is rewritten only inside UpdateIpStatus under
        /// lockThis and is re-derived before every status read.
        /// </summary>
        private MisaliaIpStatus ipStatus;
        #region Singleton IpConection Code
        private static readonly object singletonLock = new object();
        private static IpConnection instance = null;
        /// <summary>
        /// Creates the instance lazily under singletonLock, so concurrent first callers all receive
        /// the same object.
        /// </summary>
        internal static IpConnection GetInstance()
        {
            lock(singletonLock)
            {
                if (instance == null)
                    instance = new IpConnection();
                return instance;
            }
        }
        #endregion
        /// <summary>
        /// Private, so GetInstance is the only way to build the object. The logger and the
        /// operating system accessor are fetched once here and reused by every later call.
        /// </summary>
        private IpConnection()
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.OS);
            opSys = EnvironmentData.GetInstance().OperatingSystem;
        }
        /// <summary>
        /// ipStatus is a class-private field.<br />
        /// MisaliaIpStatus.None is returned when protocol family is not IPv6.
        /// </summary>
        public MisaliaIpStatus Ip
        {
            get
            {
                // Because the status is recomputed on each read, the value reflects the registry
                // and profile as they are at the moment of the call, not at construction.
                UpdateIpStatus();
                return ipStatus;
            }
        }

        /// <summary>
        /// ipStatus is a class-private field.<br />
        /// To be compliant with ABC handling, this field will return true only for ipStatus = MisaliaIpStatus.Enabled.
        /// </summary>
        public bool AbcIp6Enabled
        {
            get
            {
                UpdateIpStatus();
                // Only Enabled yields true. Disabled, meaning IPv6 is possible but the current
                // profile has EnableIpv6 off, yields false, as do None and any other value.
                switch (ipStatus)
                {
                    case MisaliaIpStatus.None:
                        return false;

                    case MisaliaIpStatus.Enabled:
                        return true;

                    case MisaliaIpStatus.Disabled:
                        return false;

                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// ipStatus is a class-private field.<br />
        /// To be compliant with GUI handling, this field will return true for ipStatus = MisaliaIpStatus.Enabled|MisaliaIpStatus.Disabled.
        /// </summary>
        public bool GuiIp6Enabled
        {
            get
            {
                UpdateIpStatus();
                // Unlike AbcIp6Enabled, both Enabled and Disabled yield true here. Only None or an
                // unlisted value gives false.
                switch (ipStatus)
                {
                    case MisaliaIpStatus.None:
                        return false;

                    case MisaliaIpStatus.Enabled:
                        return true;

                    case MisaliaIpStatus.Disabled:
                        return true;

                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Harvests the currently registered IPv6 addresses from the OS but removes the IPv6 address acquired from a previous automatic establishment.<br />
        /// This property is used for the automatic establishment, but never for user displays.
        /// </summary>
        public List<string> AutoCurrentIp6Addresses
        {
            get
            {
                // A new list is read from the operating system on every access, so removing an
                // entry below changes only this returned copy.
                List<string> ipv6Addresses = opSys.ReadIpData(false, string.Empty).IPv6Addresses;

                ApiPref pref = ProfilesData.Current;
                // With no current profile nothing is filtered, and the full operating-system list
                // is returned.
                if (pref == null)
                {
                    logger.Log(System.Diagnostics.TraceLevel.Info, "No current ConnectionPreference");
                    return ipv6Addresses;
                }

                string lastTriedIpv6Address = pref.Ipv6Address;
                if (!String.IsNullOrEmpty(lastTriedIpv6Address))
                {
                    // At most one entry is removed. The break is required because changing a List
                    // during foreach would throw on the next iteration. Example: the OS lists [A,
                    // B] and the profile holds B, so the result is [A].
                    foreach (string ipv6Address in ipv6Addresses)
                    {
                        if (ipv6Address == lastTriedIpv6Address)
                        {
                            ipv6Addresses.Remove(ipv6Address);
                            break;
                        }
                    }
                }

                return ipv6Addresses;
            }
        }

        /// <summary>
        /// Harvests the currently registered IPv6 addresses from the OS.<br />
        /// This property is used for the automatic establishment, but never for user displays.
        /// </summary>
        public string ManualCurrentIp6Address
        {
            get
            {
                // The result is String.Empty when there is no profile, when the profile stores no
                // address, or when the stored address is not currently registered. Otherwise it is
                // that stored address. Example: the profile holds B and the OS lists [A, B], so B
                // is returned.
                string ipv6Address = String.Empty;

                List<string> ipv6Addresses = opSys.ReadIpData(false, string.Empty).IPv6Addresses;

                ApiPref pref = ProfilesData.Current;
                if (pref == null)
                {
                    logger.Log(System.Diagnostics.TraceLevel.Info, "No current ConnectionPreference");
                    return ipv6Address;
                }

                string lastTriedIpv6Address = pref.Ipv6Address;
                if (!String.IsNullOrEmpty(lastTriedIpv6Address))
                {
                    foreach (string currentIpv6Address in ipv6Addresses)
                    {
                        if (currentIpv6Address == lastTriedIpv6Address)
                        {
                            ipv6Address = currentIpv6Address;
                            break;
                        }
                    }
                }

                return ipv6Address;
            }
        }

        public IPv6AddressValidity IsValidGlobalIpv6Address(string ip6String, bool allowEmpty)
        {
            if (String.IsNullOrEmpty(ip6String))
            {
                if (allowEmpty)
                {
                    return IPv6AddressValidity.Valid;
                }
                else
                {
                    logger.Log(System.Diagnostics.TraceLevel.Info, "Reject empty IPv6 address");
                    return IPv6AddressValidity.Empty;
                }
            }
            int charNo = 0;
            if (ip6String[charNo] != '2' && ip6String[charNo] != '3')
            {
                logger.Log(System.Diagnostics.TraceLevel.Info, "Reject IPv6 address that doesn't start with 2 or 3");
                return IPv6AddressValidity.InvalidFormat;
            }
            System.Net.IPAddress ipAddress;
            if (!System.Net.IPAddress.TryParse(ip6String, out ipAddress)
                || ipAddress.AddressFamily != System.Net.Sockets.AddressFamily.InterNetworkV6)
            {
                logger.Log(System.Diagnostics.TraceLevel.Info, "Reject non-valid IPv6 address");
                return IPv6AddressValidity.Empty;
            }
            return IPv6AddressValidity.Valid;
        }

        /// <summary>
        /// Checks the global IPv6 allowed and the currently selected IPv6 allowed.
        /// </summary>
        private void UpdateIpStatus()
        {
            // The status is Enabled only when the operator profile's Ipv6 feature is on and
            // Tools.IsTrue accepts the registry value; otherwise it is None. An Enabled status is
            // then lowered to Disabled when a current profile exists with EnableIpv6 off. With no
            // profile it stays Enabled. A log entry is written only when the result differs from
            // the previous value.
            lock(lockThis)
            {
                MisaliaIpStatus ipStatusBefore = ipStatus;
                string ipV6MobileNetwork =
                    RegistryData.ReadRegistryEntry("HKEY_LOCAL_MACHINE\\SOFTWARE\\Galrotro\\MISALIA:IPv6MobileNetwork", true);
                if (String.IsNullOrEmpty(ipV6MobileNetwork))
                {
                    // A missing registry value is only logged here. The decision below still runs,
                    // and Tools.IsTrue receives the empty value.
                    logger.Log(System.Diagnostics.TraceLevel.Info, "getIp: Can't find Registry key IPv6MobileNetwork");
                }
                if (OpcoSettings.Profile.Features.Ipv6 && Tools.IsTrue(ipV6MobileNetwork))
                {
                    ipStatus = MisaliaIpStatus.Enabled;
                }
                else
                {
                    ipStatus = MisaliaIpStatus.None;
                }

                if (ipStatus == MisaliaIpStatus.Enabled)
                {
                    ApiPref currentProfile = ProfilesData.Current;
                    if (currentProfile == null)
                    {
                        logger.Log(System.Diagnostics.TraceLevel.Info, "No current device, can't take IPv6 user pref into account");
                    }
                    else if (!currentProfile.EnableIpv6)
                    {
                        ipStatus = MisaliaIpStatus.Disabled;
                    }
                }

                if (ipStatusBefore != ipStatus)
                    logger.Log
                        (System.Diagnostics.TraceLevel.Info,
                         "UpdateIpStatus:old status=" + ipStatusBefore.ToString() + ";new status=" +
                         ipStatus.ToString());
            }
        }
    }
}
