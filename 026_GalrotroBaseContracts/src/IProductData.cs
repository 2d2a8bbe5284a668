using System;
using Microsoft.Win32;

namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// Product settings covering the licence agreement, APN use, build version and device access.
    /// </summary>
    public interface IProductData
    {
        // Settings in the Checks file
        string ApplicationName { get; }
        string Vendor { get; }

        #region End User Licence Agreement (EULA)
        bool EulaAlreadyAccepted { get; }
        void SetUserSetupTime(string setupTime);
        string GetUserSetupTime();
        void SetEulaAccepted(string country);
        bool AcceptedEULA { get; }
        #endregion

        // Apn handling
        bool UseInheritedApn { get; }
        bool LockUsage { get; }
        bool LockUpdating { get; }
        /// <summary>
        /// Has a setter, unlike most members here.
        /// </summary>
        string LockingCode { get; set; }
        string VF_PROD { get; }
        bool IsQualaliaProfessional { get; }
        bool IsQuickStart { get; }

        // Description of the version
        Version BuildVersion { get; }

        // Calling type
        SetupType Started { get; }

        // Settings of the web browser
        bool UseDefaultLanguage { get; }

        // Mobile connect
        string MobileConnectId { get; }
        string ProductCode { get; }
        string PackageCode { get; }
        string PackageName { get; }

        // Compact databases usage info
        bool CompactDatabaseRequired(DateTime lastAccessDate, DateTime lastCompactDate);


        /// <summary>
        /// Current operator preference for device access
        /// </summary>
        DeviceAccessMode DeviceAccess { get; }

        /// <summary>
        /// Restart on modem resume
        /// </summary>
        bool RestartOnResume { get; }
    }
}
