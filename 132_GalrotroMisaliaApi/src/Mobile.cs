/*
 * Validates an application key and then keeps one shared Mobile instance, which reads the WAN
 * devices, SIM cards, connection preferences and current network from a VMCAPI. It then maps them
 * into the contract types MobileDevice, Sim, MobileProfile and MobileNetwork. GetApi must succeed
 * before any other member is used: it creates the static VMCAPI in Init. Sim and MobileDevice also
 * reach that VMCAPI through the static QualaliaApi property. Every property queries the backend
 * again and builds new objects, so results are snapshots.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using QUALALIA;
using Galrotro.Data;

namespace Galrotro.MisaliaApi
{
    public class Mobile : Contracts.IMobile, Contracts.IMisaliaApi
    {
        private Mobile()
        {
            Init();
        }
        ~Mobile()
        {
        }

        /// <summary>
        /// Guards the check-and-create in GetApi so concurrent callers share one instance.
        /// </summary>
        private static readonly object singletonLock = new object();
        private const bool logAll = false;
        private static Mobile singleton;
        private static string application;
        /// <summary>
        /// Set by Init and reset to null when the backend is not running; the public QualaliaApi
        /// property exposes it.
        /// </summary>
        private static VMCAPI qualaliaApi;
        /// <summary>
        /// Cached after the first call to MobileConnectId, including the fallback value, so the
        /// file is read at most once per process.
        /// </summary>
        private static string mobileConnectId;
        /// <summary>
        /// Returns null for an invalid key or when the backend is not started. In that second case
        /// the singleton is cleared, so a later call tries again. Once an instance exists, later
        /// keys are not checked at all.
        /// </summary>
        internal static Contracts.IMobile GetApi(string key)
        {
            lock (singletonLock)
            {
                // Create only one instance
                if (singleton == null)
                {
                    // Check application Key
                    if (DecryptAndValidate(key))
                    {
                        // The first 8 characters of the key are the application id that
                        // DecryptAndValidate has just checked.
                        application = key.Substring(0, 8);
                        singleton = new Mobile();
                        // Init leaves qualaliaApi null when the backend reports it has not
                        // started.
                        if (QualaliaApi == null)
                        {
                            singleton = null;
                        }
                    }
                }
                return singleton;
            }
        }

        public static VMCAPI QualaliaApi { get { return qualaliaApi; } }

        internal static string MobileConnectId()
        {
            // A file that is missing, is empty (ReadLine returns null) or has a first line shorter
            // than 36 characters throws here, and the catch then uses the 36-character default.
            if (mobileConnectId == null)
            {
                try
                {
                    StreamReader sr = File.OpenText(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Galrotro\MobileConnectId.txt");
                    string s = sr.ReadLine();
                    sr.Close();
                    // Only the first 36 characters of the first line are kept.
                    mobileConnectId = s.Substring(0,36);
                }
                catch (Exception e)
                {
                    MisaliaApi.Log("MobileConnectId: using default {0}",e);
                    mobileConnectId = "UNIDENTIFIEDUNIDENTIFIEDUNIDENTIFIED"; // default
                }
            }
            return mobileConnectId;
        }

        private void Init()
        {
            // The VMCAPI is created only once and kept only if ReadStates reports QualaliaStarted;
            // otherwise it is disposed and the field is cleared.
            if (QualaliaApi == null)
            {
                qualaliaApi = new VMCAPI();
                QualaliaApi.Logging = false;
                var states = QualaliaApi.ReadStates();
                if (!states.QualaliaStarted)
                {
                    qualaliaApi.Dispose();
                    qualaliaApi = null;
                }
            }
            
        }
        /// <summary>
        /// The key layout is: characters 0–7 are the app id, 8–23 are a 16-character constant, and
        /// 24–55 are a 32-character lowercase hex MD5. A key shorter than 56 characters makes
        /// Substring throw ArgumentOutOfRangeException. The hash covers the app id, the machine's
        /// MobileConnectId, the constant and the literal "Galrotro", so a key validates only
        /// against the same MobileConnectId.
        /// </summary>
        private static bool DecryptAndValidate(string key)
        {
            string appId = key.Substring(0, 8);
            string sConst = key.Substring(8, 16);

            ASCIIEncoding enc = new ASCIIEncoding();
            MD5CryptoServiceProvider MD5 = new MD5CryptoServiceProvider();

            byte[] plain = enc.GetBytes(appId + MobileConnectId() + sConst + "Galrotro");
            byte[] crypt = MD5.ComputeHash(plain);
            // Equals compares ordinally, so the hash part of the key must be lowercase to match
            // Byte2Hex.
            return (Byte2Hex(crypt).Equals(key.Substring(24, 32)) && appId.Equals("MyLocati"));
        }

        /// <summary>
        /// Writes each byte as two lowercase hex digits, e.g. {0x0A, 0xFF} becomes "0aff"; a
        /// 16-byte MD5 gives 32 characters.
        /// </summary>
        private static string Byte2Hex(Byte[] bin)
        {
            StringBuilder bld = new StringBuilder(bin.Length * 2);
            foreach (byte by in bin)
            {
                bld.Append(by.ToString("x2"));
            }

            return bld.ToString();
        }

        public override string ToString()
        {
            return "TBD";
        }

        #region Mobile
        public ReadOnlyCollection<Galrotro.MisaliaApi.Contracts.IMobileDevice> Devices
        {
            get
            {
                List<Contracts.IMobileDevice> list = new List<Contracts.IMobileDevice>();

                // One MobileDevice is built for each device the backend returns; the list is empty
                // when it has none.
                ReadOnlyCollection<WanDevice> wanDevices = QualaliaApi.ICS.GetClonedDevices().AsReadOnly();

                foreach (WanDevice device in wanDevices)
                {
                    list.Add(CreateMobileDevice(device));
                }
                return new ReadOnlyCollection<Contracts.IMobileDevice>(list);
            }
        }
        public Contracts.IMobileDevice CurrentDevice
        {
            get
            {
                // Returns the first device flagged IsCurrent, or null when none is.
                ReadOnlyCollection<WanDevice> wanDevices = QualaliaApi.ICS.GetClonedDevices().AsReadOnly();
                foreach (WanDevice wanDevice in wanDevices)
                {
                    if (wanDevice.IsCurrent)
                    {
                        return CreateMobileDevice(wanDevice);
                    }
                }
                return null;
            }
        }

        public ReadOnlyCollection<Contracts.ISim> Sims
        {
            get
            {
                var list = new List<Contracts.ISim>();

                List<SimCard> simCards = QualaliaApi.ICS.GetClonedSims();
                foreach (SimCard simCard in simCards)
                {
                    Sim s = CreateSim(simCard);
                    list.Add(s);
                }
                return new ReadOnlyCollection<Contracts.ISim>(list);
            }
        }
        public Contracts.ISim CurrentSim
        {
            get
            {
                // Each SIM is mapped before its IsCurrent flag is checked, and the first current
                // one wins.
                List<SimCard> simCards = QualaliaApi.ICS.GetClonedSims();
                foreach (SimCard simCard in simCards)
                {
                    Sim s = CreateSim(simCard);
                    if (s.IsCurrent)
                    {
                        return s;
                    }
                }
                return null;
            }
        }

        public ReadOnlyCollection<Contracts.IMobileProfile> Profiles
        {
            get
            {
                var list = new List<Contracts.IMobileProfile>();
                List<ConnectionPreference> ll = new List<ConnectionPreference>();
                ReadOnlyCollection<ConnectionPreference> ss = new ReadOnlyCollection<ConnectionPreference>(ll);
                // Only the result of ReadConnectionPreferences is enumerated; the empty collection
                // assigned just above is replaced.
                ss = QualaliaApi.ICS.ReadConnectionPreferences();

                foreach (ConnectionPreference cp in ss)
                {
                    MobileProfile m = CreateMobileProfile(cp);
                    list.Add(m);
                }
                return new ReadOnlyCollection<Contracts.IMobileProfile>(list);
            }
        }

        public ReadOnlyCollection<Contracts.IMobileNetwork> Networks
        {
            get
            {
                // The program reports the network it is registered on; it keeps no list of the others.
                return new ReadOnlyCollection<Contracts.IMobileNetwork>(new List<Contracts.IMobileNetwork> { CurrentNetwork });
            }
        }

        public Contracts.IMobileNetwork CurrentNetwork
        {
            get
            {
                ConnectionData cd = QualaliaApi.ReadConnectionData();
                // The backend bearer value is cast by its number to Contracts.ConnectionType, so
                // both enums must keep the same numeric values.
                return new MobileNetwork(cd.CarrierID, cd.Network, (Contracts.ConnectionType)cd.Bearer, Contracts.NetworkStatus.Current);
            }
        }

        public Contracts.IMobileProfile CurrentProfile
        {
            get
            {
                // The profile the program tries first: the lowest sort order.
                ConnectionPreference first = null;
                foreach (ConnectionPreference cp in QualaliaApi.ICS.ReadConnectionPreferences())
                {
                    // The comparison is strict, so on ties the earliest preference wins: with sort
                    // orders 3, 1, 1 the first entry with 1 is returned.
                    if (first == null || cp.SortOrder < first.SortOrder)
                    {
                        first = cp;
                    }
                }
                return (first == null) ? null : CreateMobileProfile(first);
            }
        }
        #endregion Mobile

        #region private Mappers
        private static MobileDevice CreateMobileDevice(WanDevice dev)
        {
            // Activity, preferred connection and device type are fixed values, not read from the
            // WanDevice.
            MobileDevice device = new MobileDevice(
                Contracts.ActivityMode.On,
                dev.DriverVersion,
                dev.FirmwareVersion,
                dev.HardwareID,
                dev.Id,
                dev.IMEI,
                dev.Manufacturer,
                dev.Model,
                dev.Name,
                dev.PinCode,
                dev.SavePin,
                Contracts.PreferredWanConnection.Ask,
                Contracts.DeviceType.Mobile);
            return device;
        }

        private static Sim CreateSim(SimCard simCard)
        {
            // Security and UltraCard are fixed to PIN and Unknown for every SIM.
            Sim s = new Sim(
                simCard.HomeOpId,
                simCard.IccId,
                simCard.IMSI,
                simCard.IsCurrent,
                simCard.MarketSegment,
                simCard.OwnNumber,
                Contracts.SimSecurity.PIN,
                simCard.Subscribed,
                simCard.SubscriptionTested,
                Contracts.TFU.Unknown);
            return s;
        }

        private static MobileProfile CreateMobileProfile(ConnectionPreference cp)
        {
            // Account, connection behaviour, allowed network and security are fixed; DNS and WINS
            // take the primary values, and DNS2 and WINS2 take the secondary ones.
            return new MobileProfile
            {
                Account = Contracts.AccountType.A0,
                ApnName = cp.ApnName,
                AutoConnectToVPN = cp.AutoConnectToVPN,
                ConnectionBehaviour = Contracts.ConnectionBehaviour.AllDataOverVpn,
                DNS = cp.PrimaryDNS,
                DNS2 = cp.SecondaryDNS,
                HomeOpId = cp.HomeOpId,
                IpAddress = cp.IpAddress,
                Name = cp.Name,
                Network = Contracts.Allowed.All,
                Pass = cp.Pass,
                RememberPassword = cp.RememberPassword,
                RequestAuthentDetails = cp.RequestAuthentDetails,
                Security = Contracts.Security.None,
                SortOrder = cp.SortOrder,
                UseAuthentication = cp.UseAuthentication,
                UseManualDNS = cp.UseManualDNS,
                UseManualIpAddress = cp.UseManualIpAddress,
                UseManualWINS = cp.UseManualWINS,
                User = cp.User,
                WINS = cp.PrimaryWINS,
                WINS2 = cp.SecondaryWINS
            };
        }

        #endregion

        #region API toolkit
        public Contracts.MisaliaApiType Type { get { return Contracts.MisaliaApiType.Mobile; } }

        public void Log(string msg)
        {
            MisaliaApi.Log(msg);
        }

        public void Log(string msg, params object[] args)
        {
            MisaliaApi.Log(msg, args);
        }

        #endregion

    }
}
