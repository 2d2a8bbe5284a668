using System;
using System.Drawing;
using Microsoft.Win32;
using Galrotro.Data;

namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// Operating-system facts: version, culture, browser, screen and IP data.
    /// </summary>
    public interface IOperatingSystemData
    {
        // OS version
        string Name { get; }

        // OS architecture
        string OsArchitecture { get; }
        System.Globalization.CultureInfo OsCultureInfo { get; }

        // Dialing code
        string DialingCode { get; }

        // Online update
        bool WindowsUpdate { get; }

        // MsInfo32 path
        bool Msinfo32Path(ref string strPath);

        // Support of balloon tips
        bool BalloonTips { get; }

        // Restart Windows
        void RebootWindows();

        // Last reboot date/time
        DateTime BootTime { get; }

        // Checking and obtaining the default browser
        string BrowserLocation { get; }
        string BrowserName { get; }
        string BrowserVersion { get; }

        // Administrator rights anyway the case
        void ReadIsInstalledSection();

        // SMS installed
        bool IsSMSInstalled { get; }

        // Screen size
        Size PrimaryScreenSize { get; }
        Size DotsPerInch { get; }

        // OS version
        string GetOperatingSystem();

        // Determination of IP address (and other properties) for the internet dialer
        IpData ReadIpData(bool useMsVPN, string msVpnName);
    }
}
