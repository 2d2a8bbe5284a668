namespace Galrotro.BusinessLogic
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;

    using Galrotro.Common;
    using Galrotro.Core.Contracts;
    using Galrotro.Data;
    using Galrotro.DataAccessor;
    using Galrotro.LogEngine;
    using Galrotro.Platform;

    /// <summary>
    /// Provides diagnostic details about the MBB device.
    /// </summary>
    public sealed class HelpDiagnostics : IL2Diagnostics
    {
        #region Fields

        /// <summary>
        /// The make of the device.
        /// </summary>
        private string make;

        /// <summary>
        /// The model of the device.
        /// </summary>
        private string model;

        /// <summary>
        /// The firmware version.
        /// </summary>
        private string revision;

        /// <summary>
        /// The international mobile equipment identity.
        /// </summary>
        private string imei;

        /// <summary>
        /// The international mobile subscriber identity.
        /// </summary>
        private string imsi;

        /// <summary>
        /// The sim ID.
        /// </summary>
        private string simID;

        /// <summary>
        /// The own number.
        /// </summary>
        private string ownNumber;

        /// <summary>
        /// The APN.
        /// </summary>
        private string apn;

        /// <summary>
        /// The user name.
        /// </summary>
        private string username;

        /// <summary>
        /// The password.
        /// </summary>
        private string password;

        /// <summary>
        /// The primary DSN.
        /// </summary>
        private string primaryDSN;

        /// <summary>
        /// The secondary DSN.
        /// </summary>
        private string secondaryDSN;

        /// <summary>
        /// The primary WINS.
        /// </summary>
        private string primaryWINS;

        /// <summary>
        /// The secondary WINS.
        /// </summary>
        private string secondaryWINS;

        /// <summary>
        /// The IP adress.
        /// </summary>
        private string address;

        /// <summary>
        /// The Ipv6 addresses.
        /// </summary>
        private List<string> ip6addresses;

        /// <summary>
        /// The IPv6 primary DSN.
        /// </summary>
        private string primaryIp6DSN;

        /// <summary>
        /// The IPv6 secondary DSN.
        /// </summary>
        private string secondaryIp6DSN;

        /// <summary>
        /// Determines whether authentication should be used.
        /// </summary>
        private bool useAuthentication;

        /// <summary>
        /// Determines whether should use interactive authentication.
        /// </summary>
        private bool requestAuthenticationDetails;

        /// <summary>
        /// Determines whether should use manual IP adress.
        /// </summary>
        private bool useManualIpAdress;

        /// <summary>
        /// Determines whether should use manual IPv6 adress.
        /// </summary>
        private bool useManualIp6Adress;

        /// <summary>
        /// Determines whether should use manual DNS.
        /// </summary>
        private bool useManualDNS;

        /// <summary>
        /// Determines whether should use manual IPv6 DNS.
        /// </summary>
        private bool useManualIp6DNS;

        /// <summary>
        /// Determines whether should use manual WNS.
        /// </summary>
        private bool useManualWNS;

        /// <summary>
        /// Determines whether IPv6 is enabled on the device.
        /// </summary>
        private bool enableIpv6;
        #endregion

        #region Properties

        /// <summary>
        ///  Returns whether should use manual WNS.
        /// </summary>
        public bool ManualWNS
        {
            get
            {
                return this.useManualWNS;
            }

            set
            {
                this.useManualWNS = value;
            }
        }

        /// <summary>
        /// Returns whether should use manual IPv6 DNS.
        /// </summary>
        public bool ManualIp6DNS
        {
            get
            {
                return this.useManualIp6DNS;
            }

            set
            {
                this.useManualIp6DNS = value;
            }
        }

        /// <summary>
        /// Returns whether should use manual DNS.
        /// </summary>
        public bool ManualDNS
        {
            get
            {
                return this.useManualDNS;
            }

            set
            {
                this.useManualDNS = value;
            }
        }

        /// <summary>
        /// Returns whether should use manual IPv6 address.
        /// </summary>
        public bool ManualIp6Adress
        {
            get
            {
                return this.useManualIp6Adress;
            }

            set
            {
                this.useManualIp6Adress = value;
            }
        }

        /// <summary>
        /// Returns whether should use manual IP address.
        /// </summary>
        public bool ManualIpAdress
        {
            get
            {
                return this.useManualIpAdress;
            }

            set
            {
                this.useManualIpAdress = value;
            }
        }

        /// <summary>
        /// Gets or sets the APN.
        /// </summary>
        public string Apn
        {
            get
            {
                return this.apn;
            }

            set
            {
                this.apn = value;
            }
        }

        /// <summary>
        /// Gets or sets the user name.
        /// </summary>
        public string UserName
        {
            get
            {
                return this.username;
            }

            set
            {
                this.username = value;
            }
        }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        public string Password
        {
            get
            {
                return this.password;
            }

            set
            {
                this.password = value;
            }
        }

        /// <summary>
        /// Returns whether should use interactive authentication.
        /// </summary>
        public bool RequestAuthenticationDetails
        {
            get
            {
                return this.requestAuthenticationDetails;
            }

            set
            {
                this.requestAuthenticationDetails = value;
            }
        }

        /// <summary>
        /// Returns whether the authentication should be used.
        /// </summary>
        public bool UseAuthentication
        {
            get
            {
                return this.useAuthentication;
            }

            set
            {
                this.useAuthentication = value;
            }
        }

        /// <summary>
        /// Gets or sets the primary DSN.
        /// </summary>
        public string PrimaryDSN
        {
            get
            {
                return this.primaryDSN;
            }

            set
            {
                this.primaryDSN = value;
            }
        }

        /// <summary>
        /// Gets or sets the secondary DSN.
        /// </summary>
        public string SecondaryDSN
        {
            get
            {
                return this.secondaryDSN;
            }

            set
            {
                this.secondaryDSN = value;
            }
        }

        /// <summary>
        /// Gets or sets the primary IPv6 DSN.
        /// </summary>
        public string PrimaryIp6DSN
        {
            get
            {
                return this.primaryIp6DSN;
            }

            set
            {
                this.primaryIp6DSN = value;
            }
        }

        /// <summary>
        /// Gets or sets the secondary IPv6 DSN.
        /// </summary>
        public string SecondaryIp6DSN
        {
            get
            {
                return this.secondaryIp6DSN;
            }

            set
            {
                this.secondaryIp6DSN = value;
            }
        }

        /// <summary>
        /// Gets or sets the primary WINS.
        /// </summary>
        public string PrimaryWINS
        {
            get
            {
                return this.primaryWINS;
            }

            set
            {
                this.primaryWINS = value;
            }
        }

        /// <summary>
        /// Gets or sets the secondary WINS.
        /// </summary>
        public string SecondaryWINS
        {
            get
            {
                return this.secondaryWINS;
            }

            set
            {
                this.secondaryWINS = value;
            }
        }

        /// <summary>
        /// Gets or sets the IP address.
        /// </summary>
        public string IpAdress
        {
            get
            {
                return this.address;
            }

            set
            {
                this.address = value;
            }
        }

        /// <summary>
        /// Gets the IPv6 addresses.
        /// </summary>
        public List<string> Ip6Adresses
        {
            get
            {
               return this.ip6addresses;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether IPv6 is enabled on the device.
        /// </summary>
        public bool EnableIpv6
        {
            get
            {
                return this.enableIpv6;
            }

            set
            {
                this.enableIpv6 = value;
            }
        }

        /// <summary>
        /// Gets or sets the sim ID.
        /// </summary>
        public string SimID
        {
            get
            {
                return this.simID;
            }

            set
            {
                this.simID = value;
            }
        }

        /// <summary>
        /// Gets or sets the device make.
        /// </summary>
        public string Make
        {
            get
            {
                return this.make;
            }

            set
            {
                this.make = value;
            }
        }

        /// <summary>
        /// Gets or sets the device model.
        /// </summary>
        public string Model
        {
            get
            {
                return this.model;
            }

            set
            {
                this.model = value;
            }
        }

        /// <summary>
        /// Gets or sets the device revision.
        /// </summary>
        public string Revision
        {
            get
            {
                return this.revision;
            }

            set
            {
                this.revision = value;
            }
        }

        /// <summary>
        /// Gets or sets the device primary IMEI.
        /// </summary>
        public string IMEI
        {
            get
            {
                return this.imei;
            }

            set
            {
                this.imei = value;
            }
        }

        /// <summary>
        /// Gets or sets the SIM IMSI.
        /// </summary>
        public string IMSI
        {
            get
            {
                return this.imsi;
            }

            set
            {
                this.imsi = value;
            }
        }

        /// <summary>
        /// Gets or sets the SIM own number.
        /// </summary>
        public string OwnNumber
        {
            get
            {
                return this.ownNumber;
            }

            set
            {
                this.ownNumber = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="HelpDiagnostics" /> class.
        /// </summary>
        public HelpDiagnostics()
        {
            // Every string starts empty and the IPv6 list starts empty, so the getters and
            // ToString work before Initialize is called.
            this.make = string.Empty;
            this.model = string.Empty;
            this.revision = string.Empty;
            this.imei = string.Empty;
            this.imsi = string.Empty;
            this.simID = string.Empty;
            this.ownNumber = string.Empty;
            this.apn = string.Empty;
            this.username = string.Empty;
            this.password = string.Empty;
            this.primaryDSN = string.Empty;
            this.secondaryDSN = string.Empty;
            this.primaryWINS = string.Empty;
            this.secondaryWINS = string.Empty;
            this.address = string.Empty;
            this.ip6addresses = new List<string>();
            this.primaryIp6DSN = string.Empty;
            this.secondaryIp6DSN = string.Empty;
            this.requestAuthenticationDetails = false;
            this.useAuthentication = false;
            this.useManualIpAdress = false;
            this.useManualIp6Adress = false;
            this.useManualDNS = false;
            this.useManualIp6DNS = false;
            this.useManualWNS = false;
            this.enableIpv6 = false;
        }

        /// <summary>
        /// Initializes the instance based on the information in specific objects.
        /// </summary>
        /// <param name="notAvailable">The value to use for not available.</param>
        public void Initialize(string notAvailable)
        {
            // The tracer records the caller and is disposed in the finally block on every path,
            // including the early return and exceptions.
            var tracer = new Tracer("Caller=" + StackHandler.GetCaller());
            try
            {
                WanDevice wan = MisaliaSettings.Profile.Wans.Current;

                // Device and SIM fields are reset to the placeholder on every call, so values from
                // an earlier call never survive for a device that no longer reports them.
                this.make = notAvailable;
                this.model = notAvailable;
                this.revision = notAvailable;
                this.imei = notAvailable;
                this.imsi = notAvailable;
                this.simID = notAvailable;
                this.ownNumber = notAvailable;
                // With no current device, every connection field shows the placeholder and neither
                // the preferences nor the operating system are read.
                if (wan == null)
                {
                    this.apn = notAvailable;
                    this.primaryDSN = notAvailable;
                    this.secondaryDSN = notAvailable;
                    this.primaryWINS = notAvailable;
                    this.secondaryWINS = notAvailable;
                    this.address = notAvailable;
                    this.primaryIp6DSN = notAvailable;
                    this.secondaryIp6DSN = notAvailable;
                    // The placeholder is added to the IPv6 list instead of replacing it.
                    this.ip6addresses.Add(notAvailable);
                    return;
                }

                // When a device exists, the connection fields are not reset first. Any field the
                // preferences and operating system leave empty keeps its value from the
                // constructor or an earlier call.
                SimCard sim = MisaliaSettings.Profile.Sims.Current;
                ConnectionPreference connPref = ProfilesData.Current;
                tracer.WriteTraceLine(wan.ToString());

                // Identity values are trimmed and copied only when present, otherwise the
                // placeholder stays.
                if (!string.IsNullOrEmpty(wan.Manufacturer))
                {
                    this.make = wan.Manufacturer.Trim();
                }

                if (!string.IsNullOrEmpty(wan.Model))
                {
                    this.model = wan.Model.Trim();
                }

                if (!string.IsNullOrEmpty(wan.FirmwareVersion))
                {
                    this.revision = wan.FirmwareVersion.Trim();
                }

                if (!string.IsNullOrEmpty(wan.IMEI))
                {
                    this.imei = wan.IMEI.Trim();
                }

                if (sim != null)
                {
                    if (!string.IsNullOrEmpty(sim.IMSI))
                    {
                        this.imsi = sim.IMSI.Trim();
                    }

                    if (!string.IsNullOrEmpty(sim.IccId))
                    {
                        this.simID = sim.IccId.Trim();
                    }

                    if (!string.IsNullOrEmpty(sim.OwnNumber))
                    {
                        // The own number is shown only for a verified SIM; an unverified one keeps
                        // the placeholder.
                        if (MisaliaSettings.Profile.Sims.CurrentIsVerified)
                        {
                            this.ownNumber = sim.OwnNumber.Trim();
                        }
                    }
                }

                if (connPref != null)
                {
                    if (!string.IsNullOrEmpty(connPref.ApnName))
                    {
                        this.apn = connPref.ApnName.Trim();
                    }

                    // DNS, WINS and IP values are copied untrimmed and traced; the operating
                    // system values read below can override them.
                    if (!string.IsNullOrEmpty(connPref.PrimaryDNS))
                    {
                        tracer.WriteTraceLine("device.PrimaryDNS: " + connPref.PrimaryDNS);
                        this.primaryDSN = connPref.PrimaryDNS;
                    }

                    if (!string.IsNullOrEmpty(connPref.SecondaryDNS))
                    {
                        tracer.WriteTraceLine("device.SecondaryDNS: " + connPref.SecondaryDNS);
                        this.secondaryDSN = connPref.SecondaryDNS;
                    }

                    if (!string.IsNullOrEmpty(connPref.PrimaryWINS))
                    {
                        tracer.WriteTraceLine("device.PrimaryWINS: " + connPref.PrimaryWINS);
                        this.primaryWINS = connPref.PrimaryWINS;
                    }

                    if (!string.IsNullOrEmpty(connPref.SecondaryWINS))
                    {
                        tracer.WriteTraceLine("device.SecondaryWINS: " + connPref.SecondaryWINS);
                        this.secondaryWINS = connPref.SecondaryWINS;
                    }

                    if (!string.IsNullOrEmpty(connPref.IpAddress))
                    {
                        tracer.WriteTraceLine("device.SetIPaddr: " + connPref.IpAddress);
                        this.address = connPref.IpAddress;
                    }

                    if (!string.IsNullOrEmpty(connPref.Ipv6Address))
                    {
                        tracer.WriteTraceLine("device.Ipv6Address: " + connPref.Ipv6Address);
                        this.ip6addresses.Add(connPref.Ipv6Address);
                    }

                    if (!string.IsNullOrEmpty(connPref.PrimaryDNSv6))
                    {
                        tracer.WriteTraceLine("device.PrimaryDNSv6: " + connPref.PrimaryDNSv6);
                        this.primaryIp6DSN = connPref.PrimaryDNSv6;
                    }

                    if (!string.IsNullOrEmpty(connPref.SecondaryDNSv6))
                    {
                        tracer.WriteTraceLine("device.SecondaryDNSv6: " + connPref.SecondaryDNSv6);
                        this.secondaryIp6DSN = connPref.SecondaryDNSv6;
                    }

                    // The interactive credentials are shown when the profile asks for details at
                    // connect time; otherwise the stored credentials are used.
                    if (connPref.RequestAuthentDetails)
                    {
                        if (!string.IsNullOrEmpty(connPref.InteractiveUser))
                        {
                            this.username = connPref.InteractiveUser.Trim();
                        }

                        if (!string.IsNullOrEmpty(connPref.InteractivePass))
                        {
                            this.password = connPref.InteractivePass.Trim();
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(connPref.User))
                        {
                            this.username = connPref.User.Trim();
                        }

                        if (!string.IsNullOrEmpty(connPref.Pass))
                        {
                            this.password = connPref.Pass.Trim();
                        }
                    }

                    // The flags are copied only when a preference exists; without one they keep
                    // their previous values.
                    this.requestAuthenticationDetails = connPref.RequestAuthentDetails;
                    this.useAuthentication = connPref.UseAuthentication;
                    this.useManualIpAdress = connPref.UseManualIpAddress;
                    this.useManualIp6Adress = connPref.UseManualIpv6Address;
                    this.useManualDNS = connPref.UseManualDNS;
                    this.useManualIp6DNS = connPref.UseManualDNSv6;
                    this.useManualWNS = connPref.UseManualWINS;
                    this.enableIpv6 = connPref.EnableIpv6;
                }

                // Live addressing from the operating system is read after the preferences and
                // overwrites each configured value it has. Empty values from the system leave the
                // configured ones in place.
                MobileConnectProfile profile = MisaliaSettings.Profile;
                var osd = EnvironmentData.GetInstance().OperatingSystem;
                // When the profile uses the Windows VPN, the connection named in it is passed to
                // the operating system query.
                var ipd = osd.ReadIpData(profile.VPN.UseMsVPN, profile.VPN.MsVpnName);
                if (!string.IsNullOrEmpty(ipd.PrimaryDSN))
                {
                    this.primaryDSN = ipd.PrimaryDSN;
                }

                if (!string.IsNullOrEmpty(ipd.SecondaryDSN))
                {
                    this.secondaryDSN = ipd.SecondaryDSN;
                }

                if (!string.IsNullOrEmpty(ipd.PrimaryWins))
                {
                    this.primaryWINS = ipd.PrimaryWins;
                }

                if (!string.IsNullOrEmpty(ipd.SecondaryWins))
                {
                    this.secondaryWINS = ipd.SecondaryWins;
                }

                if (!string.IsNullOrEmpty(ipd.IPv4Address))
                {
                    this.address = ipd.IPv4Address;
                }

                if (ipd.IPv6Addresses.Count > 0)
                {
                    // A non-empty system list replaces the whole IPv6 list by reference instead of
                    // adding to it.
                    this.ip6addresses = ipd.IPv6Addresses;
                }

                if (!string.IsNullOrEmpty(ipd.PrimaryDSNv6))
                {
                    this.primaryIp6DSN = ipd.PrimaryDSNv6;
                }

                if (!string.IsNullOrEmpty(ipd.SecondaryDSNv6))
                {
                    this.secondaryIp6DSN = ipd.SecondaryDSNv6;
                }
            }
            catch (Exception e)
            {
                // Failures are logged and swallowed, so fields set before the exception keep their
                // new values and the rest keep their earlier ones.
                LoggerProvider.GetKnownLogger(KnownLoggerType.Miscellaneous).Log(TraceLevel.Error, e, "Initialize");
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // The summary leaves out the password, APN, make, SIM id and IPv6 values.
            return "Model=" + this.model + ";Rev=" + this.revision + ";IMEI=" + this.imei + Environment.NewLine + "  IMSI=" + this.imsi + ";OwnNumber=" +
                this.ownNumber + ";Username=" + this.username + Environment.NewLine + " DSN1=" + this.primaryDSN + ";DSN2=" + this.secondaryDSN + ";WINS1=" +
                this.primaryWINS + ";WINS2=" + this.secondaryWINS + ";IPv4Address=" + this.address;
        }

        #endregion
    }
}
