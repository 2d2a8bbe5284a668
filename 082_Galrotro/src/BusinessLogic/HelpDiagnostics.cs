/*
 * Collects a diagnostics snapshot of the modem, the SIM and the current connection settings. The
 * constructor sets every string to empty and every flag to false. Initialize then puts the
 * caller's notAvailable text into the device and SIM fields and layers real values over the
 * defaults in three passes: device and SIM info, then the current connection profile, then the IP
 * data Windows reports. The Windows data wins wherever it is non-empty. ToString joins a subset of
 * the values into a three-line trace string.
 */
using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Platform;

namespace Galrotro.BusinessLogic
{
    public sealed class HelpDiagnostics : IL2Diagnostics
    {
        public bool ManualWNS { get; private set; }

        public bool ManualIp6DNS { get; private set; }

        public bool ManualDNS { get; private set; }

        public bool ManualIp6Adress { get; private set; }

        public bool ManualIpAdress { get; private set; }

        public string Apn { get; private set; }

        public string UserName { get; private set; }

        public string Password { get; private set; }

        public bool RequestAuthenticationDetails { get; private set; }

        public bool UseAuthentication { get; private set; }

        public string PrimaryDSN { get; private set; }

        public string SecondaryDSN { get; private set; }

        public string PrimaryIp6DSN { get; private set; }

        public string SecondaryIp6DSN { get; private set; }

        public string PrimaryWINS { get; private set; }

        public string SecondaryWINS { get; private set; }

        public string IpAdress { get; private set; }

        public List<string> Ip6Adresses { get; private set; }

        public bool EnableIpv6 { get; private set; }

        public string SimID { get; private set; }

        public string Make { get; private set; }

        public string Model { get; private set; }

        public string Revision { get; private set; }

        public string IMEI { get; private set; }

        public string IMSI { 
            get; 
            private set; 
        }

        public string OwnNumber { get; private set; }

        /// <summary>
        /// Gives every property a non-null default before Initialize runs, so readers see empty
        /// strings, an empty IPv6 list and false flags if Initialize is never called.
        /// </summary>
        public HelpDiagnostics()
        {
            Make = string.Empty;
            Model = string.Empty;
            Revision = string.Empty;
            IMEI = string.Empty;
            IMSI = string.Empty;
            SimID = string.Empty;
            OwnNumber = string.Empty;
            Apn = string.Empty;
            UserName = string.Empty;
            Password = string.Empty;
            PrimaryDSN = string.Empty;
            SecondaryDSN = string.Empty;
            PrimaryWINS = string.Empty;
            SecondaryWINS = string.Empty;
            IpAdress = string.Empty;
            Ip6Adresses = new List<string>();
            PrimaryIp6DSN = string.Empty;
            SecondaryIp6DSN = string.Empty;
            RequestAuthenticationDetails = false;
            UseAuthentication = false; 
            ManualIpAdress = false;
            ManualIp6Adress = false;
            ManualDNS = false;
            ManualIp6DNS = false;
            ManualWNS = false;
            EnableIpv6 = false;

        }

        public void Initialize(string notAvailable, IL2CoreDeviceInfo device, IL2CoreSimInfo sim)
        {

            // Any exception in the gathering steps is logged and swallowed, and the properties
            // keep whatever values they had reached. For example, a failure while reading Windows
            // IP data keeps the profile values already set.
            using (var t = new Tracer("Caller=" + StackHandler.GetCaller()))
            {
                try
                {
                    // Only the device and SIM identity fields start as notAvailable. Apn and the
                    // DNS, WINS and address fields keep their empty defaults unless the device is
                    // missing.
                    Make = notAvailable;
                    Model = notAvailable;
                    Revision = notAvailable;
                    IMEI = notAvailable;
                    IMSI = notAvailable;
                    SimID = notAvailable;
                    OwnNumber = notAvailable;

                    // Without a device, every network field is marked notAvailable and nothing
                    // more is read. User name, password and all flags stay at their constructor
                    // defaults.
                    if (device == null)
                    {
                        Apn = notAvailable;
                        PrimaryDSN = notAvailable;
                        SecondaryDSN = notAvailable;
                        PrimaryWINS = notAvailable;
                        SecondaryWINS = notAvailable;
                        IpAdress = notAvailable;
                        PrimaryIp6DSN = notAvailable;
                        SecondaryIp6DSN = notAvailable;
                        Ip6Adresses.Add(notAvailable);

                        return;
                    }

                    // The current profile may be null. In that case only device, SIM and Windows
                    // data are applied.
                    ConnectionPreference connection = ProfilesData.Current;
                    
                    t.WriteTraceLine(device.ToString());
                    // Each device value replaces notAvailable only when it is non-empty, and it is
                    // trimmed first.
                    if (!string.IsNullOrEmpty(device.Manufacturer)) Make = device.Manufacturer.Trim();
                    if (!string.IsNullOrEmpty(device.Model)) Model = device.Model.Trim();
                    if (!string.IsNullOrEmpty(device.FirmwareVersion)) Revision = device.FirmwareVersion.Trim();
                    if (!string.IsNullOrEmpty(device.Imei)) IMEI = device.Imei.Trim();

                    if (sim != null)
                    {
                        if (!string.IsNullOrEmpty(sim.Imsi)) IMSI = sim.Imsi.Trim();
                        if (!string.IsNullOrEmpty(sim.IccId)) SimID = sim.IccId.Trim();
                        // The own number is taken only from a verified SIM, so an unverified SIM
                        // that has a number still reports notAvailable.
                        if (sim.Verified && !string.IsNullOrEmpty(sim.Msisdn)) OwnNumber = sim.Msisdn.Trim();
                    }

                    if (connection != null)
                    {
                        if (!string.IsNullOrEmpty(connection.ApnName)) Apn = connection.ApnName.Trim();

                        // DNS, WINS and address values are copied untrimmed, unlike the identity
                        // fields, and each one is written to the trace.
                        if (!string.IsNullOrEmpty(connection.PrimaryDNS))
                        {
                            t.WriteTraceLine("device.PrimaryDNS: " + connection.PrimaryDNS);
                            PrimaryDSN = connection.PrimaryDNS;
                        }

                        if (!string.IsNullOrEmpty(connection.SecondaryDNS))
                        {
                            t.WriteTraceLine("device.SecondaryDNS: " + connection.SecondaryDNS);
                            SecondaryDSN = connection.SecondaryDNS;
                        }

                        if (!string.IsNullOrEmpty(connection.PrimaryWINS))
                        {
                            t.WriteTraceLine("device.PrimaryWINS: " + connection.PrimaryWINS);
                            PrimaryWINS = connection.PrimaryWINS;
                        }

                        if (!string.IsNullOrEmpty(connection.SecondaryWINS))
                        {
                            t.WriteTraceLine("device.SecondaryWINS: " + connection.SecondaryWINS);
                            SecondaryWINS = connection.SecondaryWINS;
                        }

                        if (!string.IsNullOrEmpty(connection.IpAddress))
                        {
                            t.WriteTraceLine("device.SetIPaddr: " + connection.IpAddress);
                            IpAdress = connection.IpAddress;
                        }

                        if (!string.IsNullOrEmpty(connection.Ipv6Address))
                        {
                            t.WriteTraceLine("device.Ipv6Address: " + connection.Ipv6Address);
                            // The profile's IPv6 address is appended to the list rather than
                            // assigned.
                            Ip6Adresses.Add(connection.Ipv6Address);
                        }

                        if (!string.IsNullOrEmpty(connection.PrimaryDNSv6))
                        {
                            t.WriteTraceLine("device.PrimaryDNSv6: " + connection.PrimaryDNSv6);
                            PrimaryIp6DSN = connection.PrimaryDNSv6;
                        }

                        if (!string.IsNullOrEmpty(connection.SecondaryDNSv6))
                        {
                            t.WriteTraceLine("device.SecondaryDNSv6: " + connection.SecondaryDNSv6);
                            SecondaryIp6DSN = connection.SecondaryDNSv6;
                        }

                        // Which credential pair is shown depends on RequestAuthentDetails. When it
                        // is set, the interactive user and password are used; otherwise the stored
                        // User and Pass are used. RequestAuthenticationDetails records which pair
                        // was taken.
                        if (connection.RequestAuthentDetails)
                        {
                            if (!string.IsNullOrEmpty(connection.InteractiveUser)) UserName = connection.InteractiveUser.Trim();
                            if (!string.IsNullOrEmpty(connection.InteractivePass)) Password = connection.InteractivePass.Trim();
                        }else
                        {
                            if (!string.IsNullOrEmpty(connection.User)) UserName = connection.User.Trim();
                            if (!string.IsNullOrEmpty(connection.Pass)) Password = connection.Pass.Trim();
                        }
                        
                        // Flags are copied as they are only when a profile exists; otherwise they
                        // stay false.
                        RequestAuthenticationDetails = connection.RequestAuthentDetails;
                        UseAuthentication = connection.UseAuthentication;
                        ManualIpAdress = connection.UseManualIpAddress;
                        ManualIp6Adress = connection.UseManualIpv6Address;
                        ManualDNS = connection.UseManualDNS;
                        ManualIp6DNS = connection.UseManualDNSv6;
                        ManualWNS = connection.UseManualWINS;
                        EnableIpv6 = connection.EnableIpv6;
                    }

                    MobileConnectProfile s = MisaliaSettings.Profile;
                    IOperatingSystemData windows = EnvironmentData.GetInstance().OperatingSystem;
                    // ReadIpData receives the settings' UseMsVPN flag and MsVpnName. Its non-empty
                    // values then override the profile values. For example, if the profile has a
                    // PrimaryDNS and Windows reports an empty primary DNS, the profile value
                    // stays.
                    IpData data = windows.ReadIpData(s.VPN.UseMsVPN, s.VPN.MsVpnName);

                    if (!string.IsNullOrEmpty(data.PrimaryDSN)) PrimaryDSN = data.PrimaryDSN;
                    if (!string.IsNullOrEmpty(data.SecondaryDSN)) SecondaryDSN = data.SecondaryDSN;

                    if (!string.IsNullOrEmpty(data.PrimaryWins)) PrimaryWINS = data.PrimaryWins;
                    if (!string.IsNullOrEmpty(data.SecondaryWins)) SecondaryWINS = data.SecondaryWins;

                    if (!string.IsNullOrEmpty(data.IPv4Address)) IpAdress = data.IPv4Address;

                    // The Windows IPv6 list replaces the whole collection rather than merging with
                    // it. A profile IPv6 address is therefore dropped whenever Windows reports any
                    // address, and the property then refers to the list returned by ReadIpData.
                    if (data.IPv6Addresses.Count > 0)
                    {
                        Ip6Adresses = data.IPv6Addresses;
                    }

                    if (!string.IsNullOrEmpty(data.PrimaryDSNv6)) PrimaryIp6DSN = data.PrimaryDSNv6;
                    if (!string.IsNullOrEmpty(data.SecondaryDSNv6)) SecondaryIp6DSN = data.SecondaryDSNv6;
                }

                catch (Exception error)
                {
                    LoggerProvider.GetKnownLogger(KnownLoggerType.Common).Log(System.Diagnostics.TraceLevel.Error, error, "Initialize");
                }
            }
        }

        public override string ToString()
        {
            // Password, APN, the IPv6 values and the flags are left out of this string.
            return
            "Model=" + Model + ";Rev=" + Revision + ";IMEI=" + IMEI + Environment.NewLine +
            "  IMSI=" + IMSI + ";OwnNumber=" + OwnNumber + ";Username=" + UserName + Environment.NewLine +
            " DSN1=" + PrimaryDSN + ";DSN2=" + SecondaryDSN + ";WINS1=" + PrimaryWINS + ";WINS2=" + SecondaryWINS +
            ";IPv4Address=" +IpAdress;
        }
    }
}
