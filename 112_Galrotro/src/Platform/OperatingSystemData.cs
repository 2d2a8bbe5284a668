using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Microsoft.Win32;

namespace Galrotro.Platform {
    /// <summary>
    /// <para>Operating system facts: version, culture, default browser, screen and IP data.</para>
    /// Built once by <see cref="EnvironmentData.OperatingSystem"/>.
    /// </summary>
    /// <exclude/>
    internal class OperatingSystemData : IOperatingSystemData {
        private const string CurrentVersionKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
        private const string InternationalKey = @"Control Panel\International";
        private const string AutoUpdateKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update";
        private const string MsInfoKey = @"SOFTWARE\Microsoft\Shared Tools\MSInfo";
        private const string ExplorerAdvancedKey = @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced";
        private const string HttpUserChoiceKey = @"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice";
        private const string ShellOpenCommand = @"\shell\open\command";
        private const string SmsFeature = "SMS";

        private bool isSMSInstalled;

        /// <summary>
        /// Constructor, reads the installed features.
        /// </summary>
        public OperatingSystemData() {
            ReadIsInstalledSection();
        }

        /// <summary>
        /// OS name (product name from the registry, else the version string).
        /// </summary>
        public string Name {
            get {
                string name = ReadString(Registry.LocalMachine, CurrentVersionKey, "ProductName");
                return string.IsNullOrEmpty(name) ? Environment.OSVersion.VersionString : name;
            }
        }

        /// <summary>
        /// 32-bit or 64-bit.
        /// </summary>
        public string OsArchitecture {
            get { return Environment.Is64BitOperatingSystem ? "64-bit" : "32-bit"; }
        }

        /// <summary>
        /// Culture the OS was installed with.
        /// </summary>
        public CultureInfo OsCultureInfo {
            get { return CultureInfo.InstalledUICulture; }
        }

        /// <summary>
        /// Telephone country code of the user's location (iCountry), e.g. "49".
        /// </summary>
        public string DialingCode {
            get { return ReadString(Registry.CurrentUser, InternationalKey, "iCountry") ?? string.Empty; }
        }

        /// <summary>
        /// Automatic updates install by themselves (AUOptions 4).
        /// </summary>
        public bool WindowsUpdate {
            get { return ReadString(Registry.LocalMachine, AutoUpdateKey, "AUOptions") == "4"; }
        }

        /// <summary>
        /// Path of msinfo32.exe.
        /// </summary>
        /// <param name="strPath">Gets the path.</param>
        /// <returns>True if msinfo32.exe exists there.</returns>
        public bool Msinfo32Path(ref string strPath) {
            string path = ReadString(Registry.LocalMachine, MsInfoKey, "Path");
            if (string.IsNullOrEmpty(path)) {
                return false;
            }
            strPath = path;
            return File.Exists(path);
        }

        /// <summary>
        /// Balloon tips are shown unless the user switched them off (EnableBalloonTips 0).
        /// </summary>
        public bool BalloonTips {
            get { return ReadString(Registry.CurrentUser, ExplorerAdvancedKey, "EnableBalloonTips") != "0"; }
        }

        /// <summary>
        /// Restarts Windows.
        /// </summary>
        public void RebootWindows() {
            EnvironmentData.BaseLogger.Log(TraceLevel.Warning, "RebootWindows");
            Process.Start(new ProcessStartInfo("shutdown.exe", "/r /t 0") { UseShellExecute = false, CreateNoWindow = true });
        }

        /// <summary>
        /// Time of the last start of Windows.
        /// </summary>
        public DateTime BootTime {
            get { return DateTime.Now.AddMilliseconds(-(double)(uint)Environment.TickCount); }
        }

        /// <summary>
        /// Executable of the default browser (the program that opens http links), or empty.
        /// </summary>
        public string BrowserLocation {
            get {
                string command = null;
                string progId = ReadString(Registry.CurrentUser, HttpUserChoiceKey, "ProgId");
                if (!string.IsNullOrEmpty(progId)) {
                    command = ReadString(Registry.ClassesRoot, progId + ShellOpenCommand, string.Empty);
                }
                if (string.IsNullOrEmpty(command)) {
                    command = ReadString(Registry.ClassesRoot, "http" + ShellOpenCommand, string.Empty);
                }
                return ExecutableOf(command);
            }
        }

        /// <summary>
        /// Product name of the default browser.
        /// </summary>
        public string BrowserName {
            get {
                FileVersionInfo info = BrowserInfo();
                return info == null ? string.Empty : info.ProductName;
            }
        }

        /// <summary>
        /// Product version of the default browser.
        /// </summary>
        public string BrowserVersion {
            get {
                FileVersionInfo info = BrowserInfo();
                return info == null ? string.Empty : info.ProductVersion;
            }
        }

        /// <summary>
        /// Reads the Installed Features section (HKLM, written by the setup).
        /// </summary>
        public void ReadIsInstalledSection() {
            try {
                string sms = RegistryData.ReadMisaliaRegistry(RegistryData.Where.InstalledFeatures, SmsFeature, false, false);
                isSMSInstalled = !string.IsNullOrEmpty(sms) && sms != "0";
            }
            catch (Exception ex) {
                EnvironmentData.BaseLogger.Log(TraceLevel.Error, ex, "ReadIsInstalledSection");
                isSMSInstalled = false;
            }
        }

        /// <summary>
        /// The SMS feature is installed.
        /// </summary>
        public bool IsSMSInstalled {
            get { return isSMSInstalled; }
        }

        /// <summary>
        /// Size of the primary screen.
        /// </summary>
        public Size PrimaryScreenSize {
            get { return Screen.PrimaryScreen.Bounds.Size; }
        }

        /// <summary>
        /// Screen resolution in dots per inch.
        /// </summary>
        public Size DotsPerInch {
            get {
                using (Graphics g = Graphics.FromHwnd(IntPtr.Zero)) {
                    return new Size((int)g.DpiX, (int)g.DpiY);
                }
            }
        }

        /// <summary>
        /// OS name, version, service pack, architecture and culture in one line.
        /// </summary>
        public string GetOperatingSystem() {
            OperatingSystem os = Environment.OSVersion;
            return Name + " " + os.Version + " " + os.ServicePack + " " + OsArchitecture + " " + OsCultureInfo.Name;
        }

        /// <summary>
        /// IP, DNS and WINS data of the interface the connection runs over: the VPN interface
        /// msVpnName when the Microsoft VPN is used, else the first interface that is up and has a gateway.
        /// </summary>
        /// <param name="useMsVPN">The Microsoft VPN is used.</param>
        /// <param name="msVpnName">Name of the VPN connection.</param>
        /// <returns>The data; empty when no such interface is up.</returns>
        public IpData ReadIpData(bool useMsVPN, string msVpnName) {
            IpData data = new IpData();
            try {
                foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces()) {
                    if (nic.OperationalStatus != OperationalStatus.Up || nic.NetworkInterfaceType == NetworkInterfaceType.Loopback) {
                        continue;
                    }
                    IPInterfaceProperties props = nic.GetIPProperties();
                    if (useMsVPN ? nic.Name != msVpnName : props.GatewayAddresses.Count == 0) {
                        continue;
                    }

                    data.Nic = nic;
                    foreach (UnicastIPAddressInformation address in props.UnicastAddresses) {
                        if (address.Address.AddressFamily == AddressFamily.InterNetwork) {
                            if (string.IsNullOrEmpty(data.IPv4Address)) {
                                data.IPv4Address = address.Address.ToString();
                            }
                        }
                        else if (address.Address.AddressFamily == AddressFamily.InterNetworkV6) {
                            data.IPv6Addresses.Add(address.Address.ToString());
                        }
                    }
                    foreach (System.Net.IPAddress dns in props.DnsAddresses) {
                        if (dns.AddressFamily == AddressFamily.InterNetwork) {
                            if (string.IsNullOrEmpty(data.PrimaryDSN)) data.PrimaryDSN = dns.ToString();
                            else if (string.IsNullOrEmpty(data.SecondaryDSN)) data.SecondaryDSN = dns.ToString();
                        }
                        else if (dns.AddressFamily == AddressFamily.InterNetworkV6) {
                            if (string.IsNullOrEmpty(data.PrimaryDSNv6)) data.PrimaryDSNv6 = dns.ToString();
                            else if (string.IsNullOrEmpty(data.SecondaryDSNv6)) data.SecondaryDSNv6 = dns.ToString();
                        }
                    }
                    try {
                        if (props.WinsServersAddresses.Count > 0) data.PrimaryWins = props.WinsServersAddresses[0].ToString();
                        if (props.WinsServersAddresses.Count > 1) data.SecondaryWins = props.WinsServersAddresses[1].ToString();
                    }
                    catch (NotImplementedException) {
                        // WINS is known on Windows only.
                    }
                    break;
                }
            }
            catch (Exception ex) {
                EnvironmentData.BaseLogger.Log(TraceLevel.Error, ex, "ReadIpData");
            }
            return data;
        }

        /// <summary>
        /// Prints out all information from member instances
        /// </summary>
        public override string ToString() {
            try {
                return "OperatingSystemData " + GetOperatingSystem() + " SMS=" + isSMSInstalled + " Browser=" + BrowserLocation;
            }
            catch (Exception ex) {
                return "ToString-Error: " + ex;
            }
        }

        private FileVersionInfo BrowserInfo() {
            string browser = BrowserLocation;
            return File.Exists(browser) ? FileVersionInfo.GetVersionInfo(browser) : null;
        }

        /// <summary>
        /// Executable of a shell command: the quoted path, else everything up to ".exe".
        /// </summary>
        private static string ExecutableOf(string command) {
            if (string.IsNullOrEmpty(command)) {
                return string.Empty;
            }
            command = command.Trim();
            if (command.StartsWith("\"")) {
                int end = command.IndexOf('"', 1);
                return end > 0 ? command.Substring(1, end - 1) : command.Trim('"');
            }
            int exe = command.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
            return exe > 0 ? command.Substring(0, exe + 4) : command;
        }

        private static string ReadString(RegistryKey root, string subKey, string value) {
            try {
                using (RegistryKey key = root.OpenSubKey(subKey)) {
                    object o = key == null ? null : key.GetValue(value);
                    return o == null ? null : o.ToString();
                }
            }
            catch (Exception ex) {
                EnvironmentData.BaseLogger.Log(TraceLevel.Warning, ex, "OperatingSystemData: " + subKey);
                return null;
            }
        }
    }
}
