using System;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.LogEngine;

namespace Galrotro.Platform
{
	/// <summary>
	/// ProductData provides environment and data for the Galrotro Mobile
	/// Connect and Galrotro Mobile Broadband product as well as it's derived versions and services.
	/// </summary>
	public class ProductData : IProductData
	{
		#region Public members

		/// <summary />
		public const string MutexNameSMS = @"Global\MISALIA.UI.SMS";

		/// <summary />
		public ProductData()
		{
			try
			{
                buildVersion = new Version(RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaGlobal, "BuildVersion"));
			}
			catch (Exception ex)
			{
				EnvironmentData.BaseLogger.Log(TraceLevel.Error, ex, "BuildVersion");
				buildVersion = new Version(10, 0, 0, 0);
			}

			// Check validity of the VF_PROD string
            productCode = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaGlobal, "VF_PROD");
			// Only "MISALIALite" selects the non-professional build. Anything else, including null, is
			// forced to "MISALIA".
			switch (productCode)
			{
                case "MISALIALite": professional = false; break;
                case "MISALIA": professional = true; break;

				default:
					// Invalid register content -> shout and assume the maximum requirements
					EnvironmentData.BaseLogger.Log(TraceLevel.Error, "VF_PROD invalid format: '{0}'", productCode);
                    productCode = "MISALIA";
					professional = true;
					break;
			}

			vendor = string.Empty;
			// Vendor is read only for Lite builds; professional builds keep it empty.
			if (!professional)
			{
				// Only for regular Lite builds
                vendor = RegistryData.ReadMisaliaRegistry(RegistryData.Where.Common, "VF_VENDID");
			}

			applicationName = AppDomain.CurrentDomain.FriendlyName;
			int dotIndex = applicationName.IndexOf('.');
			// Takes the text before the first '.', e.g. "MISALIA.UI.exe" becomes "MISALIA". A name
			// starting with '.' is kept whole.
			if (dotIndex > 0)
			{
				// Remove file extension
				applicationName = applicationName.Substring(0, applicationName.IndexOf('.'));
			}

			ReadMobileConnectId();

            setupTime = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaGlobal, "InstallDateTime");

			// Note: Check if value has changed. If not -> keep existing value.
			userSetupTime = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaUser, "SetupTime", true);
			// No per-user SetupTime means the user keys may still sit under the older
			// Software\Galrotro path, so they are moved before the value is read again.
			if (string.IsNullOrEmpty(userSetupTime))
			{
				// Remove possible settings to TCO using version. They need to be cleaned up.
                string[] userOnlyRegistryKeys = 
				{ 
                    "LockingCode",
                    "LogDirectory",
                    "OemDetermined",
                    "ReportingCurrentToSendNumber",
                    "ReportingLastSentNumber",
                    "ReportingSent",
                    "SetupTime",
                    "UserAccount",
                    "VF_COUNTRY",
                    "VF_DisplayLocalNumber",
                    "VF_OEMID",
                    "VF_PHONE_PREFIX",
                    "VF_PLMN",
                    "VF_TRUNK_PREFIX"
				};
                string[] deleteRegistryKeys = { "LRU", "MarketSegments" };
                RegistryData.MoveRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"Software\Galrotro", @"Software\Galrotro\MISALIA", userOnlyRegistryKeys, deleteRegistryKeys);

                userSetupTime = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaUser, "SetupTime", true);
				if (string.IsNullOrEmpty(userSetupTime))
				{
					// Just for the log to print (and remove false alarm detection of empty key -> install)
					userSetupTime = "00000000000000";
				}
			}
			// When the per-user setup time differs from the machine install time, a new build was
			// installed since this user last ran.
			if (setupTime != userSetupTime)
			{
				NewBuildSetup();
			}
			else
			{
				setupType = SetupType.NoSetup;
			}

            lockUsage = Tools.TrueFalse(RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaGlobal, "LockUsage"), false);
            LockUpdating = Tools.TrueFalse(RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaGlobal, "LockUpdating"), false);

			// SetUpDeviceAccess overwrites this; the empty value only guards against it throwing
			// before assignment.
			usersDeviceAccess = string.Empty;
			SetUpDeviceAccess();
            RestartOnResume = Tools.TrueFalse(RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaUser, "RestartOnResume", true), false);

            acceptedEULA = Tools.TrueFalse(RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaGlobal, "AcceptedEULA"), false);
            UseInheritedApn = Tools.TrueFalse(RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaGlobal, "UseInheritedApn"), true);
            galrotroPackageName = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaGlobal, "GalrotroPackageName");
            galrotroPackageCode = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaGlobal, "GalrotroPackageCode");
            galrotroProductCode = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaGlobal, "GalrotroProductCode");
            useDefaultLanguage = Tools.TrueFalse(RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaGlobal, "UseDefaultLanguage"), true);

            // The connected value is only relevant as long as a connection might still exist.
            // The very first SendAndRead to Remoting will set the right value.
            RegistryData.SetRegistryEntry<string>(Microsoft.Win32.RegistryHive.CurrentUser, CommonStrings.RegistryKeyMisaliaLru, "Connected", Microsoft.Win32.RegistryValueKind.String, string.Empty);
        }

        /// <summary>
		/// Return true if Mobile Connect (version) is already active.
		/// </summary>
		/// <returns>true for active, false for not.</returns>
		public static bool IsMobileConnectActive()
		{
			try
			{
				// The mutex is only opened to test that it exists and is closed at once. Access
				// denied means another user's instance holds it, which counts as not active here.
				Mutex mt = Mutex.OpenExisting(CommonStrings.RemotingMutexName, MutexRights.Synchronize);
				mt.Close();
				mt = null;
				return true;
			}
			catch (WaitHandleCannotBeOpenedException)
			{
				// Just mutex does not yet exist
			}
			catch (UnauthorizedAccessException ex)
			{
				EnvironmentData.BaseLogger.Log(TraceLevel.Error, ex, "IsMobileConnectActive");
			}

            return false;
		}

		/// <remarks>
		/// Note that a user other 
		/// than the current user or a service can not initiate a new instance as 
		/// the mutex has been created with much higher access rights and the 
		/// permission to create a mutex is restricted to Administrators only. Therefore a 
		/// waiting instance as well as a new instance will throw an 
		/// UnauthorizedAccessException.
		/// </remarks>
		public static bool IsFastUserSwitch()
		{
			try
			{
				// Check active instances using Remoting
				Mutex mt = Mutex.OpenExisting(CommonStrings.RemotingMutexName, MutexRights.Synchronize);
				mt.Close();
				mt = null;
				return false;
			}
			catch (WaitHandleCannotBeOpenedException)
			{
				// Just mutex does not yet exist
			}
			catch (UnauthorizedAccessException ex)
			{
				EnvironmentData.BaseLogger.Log(TraceLevel.Error, ex, "IsMobileConnectActive");
				return true;
			}

			return false;
		}

		/// <summary>
		/// Return true if the SMS application is already active.
		/// </summary>
		/// <returns>true for active, false for not.</returns>
		public static bool IsSmsApplicationActive()
		{
			try
			{
				Mutex mt = Mutex.OpenExisting(MutexNameSMS);
				mt.Close();
				mt = null;
				return true;
			}
			catch (WaitHandleCannotBeOpenedException)
			{
				// Just mutex does not yet exist
			}
			catch (UnauthorizedAccessException ex)
			{
				EnvironmentData.BaseLogger.Log(TraceLevel.Error, ex, "IsSmsApplicationActive");
			}

			return false;
		}

		#endregion Public members

		#region IProductData

		/// <summary />
		public string ApplicationName
		{
			get { return applicationName; }
		}

		/// <summary />
		public string Vendor
		{
			get { return vendor; }
		}

		/// <summary />
		public bool EulaAlreadyAccepted
		{
			get 
			{
				return !string.IsNullOrEmpty(AcceptedEULAs);
			}
		}

        /// <summary />
        public void SetEulaAccepted(string country)
        {
            if (country == null)
            {
                throw new ArgumentNullException("country");
            }

            // Just append the country if missing (for 10.0 and future permanent EULA) 
            string accepted = AcceptedEULAs;

            if (string.IsNullOrEmpty(accepted))
            {
                AcceptedEULAs = country;
                EnvironmentData.BaseLogger.Log(TraceLevel.Verbose, "SetEulaAccepted: Country=" + country);
            }
            else
            {
                // The value is a '|'-separated list of country codes. Exact, case-sensitive
                // matches are skipped so nothing is added twice.
                string[] countries = accepted.Split('|');
                foreach (string s in countries)
                {
                    if (s == country)
                    {
                        EnvironmentData.BaseLogger.Log(TraceLevel.Verbose, "SetEulaAccepted: Country=" + country + " in " + accepted);
                        return;
                    }
                }

                // A trailing '|' is reused, so "DE|" plus "UK" gives "DE|UK", not "DE||UK".
                if (!accepted.EndsWith("|", StringComparison.Ordinal))
                {
                    accepted += "|";
                }

                accepted += country;
                AcceptedEULAs = accepted;

                EnvironmentData.BaseLogger.Log(TraceLevel.Verbose, "SetEulaAccepted: Country=" + country + "; " + accepted);
            }
        }

        private static string AcceptedEULAs
        {
            get { return RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaUser, "AcceptedEULAs", true); }
            set { RegistryData.WriteVfUser("AcceptedEULAs", value); }
        }

        /// <summary />
        public bool AcceptedEULA
        {
            get { return acceptedEULA; }
        }

        /// <summary />
        public bool UseInheritedApn { get; private set; }

        /// <summary />
        public bool LockUsage
		{
			get { return lockUsage; }
		}

        /// <summary />
        public bool LockUpdating { get; private set; }

		/// <summary />
		public string LockingCode
		{
			get
			{
				return TryDecrypt("LockingCode", RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaUser, "LockingCode", false));
			}
			set
			{
				RegistryData.WriteVfUser("LockingCode", ProtectionHandler.TryEncrypt(value));
			}
		}

		/// <summary />
		public string VF_PROD
		{
			get { return productCode; }
		}

		/// <summary />
		public bool IsQualaliaProfessional
		{
			get { return professional; }
		}

		/// <summary />
		public bool IsQuickStart
		{
            // DeviceAccess re-reads the registry on each call, so this reflects changes made by
            // other processes.
            get { return this.DeviceAccess == DeviceAccessMode.QuickStart; }
            private set
			{
				if (value)
				{
					RegistryData.WriteVfUser("DeviceAccess", DeviceAccessMode.QuickStart.ToString());
				}
				else
				{
					// Clears the value only when it is currently QuickStart, so other modes are
					// left untouched.
					if (IsQuickStart)
					{
						RegistryData.WriteVfUser("DeviceAccess", string.Empty);
					}
				}
			}
		}

		/// <summary />
		public Version BuildVersion
		{
			get { return buildVersion; }
		}

		/// <summary />
		public SetupType Started
		{
			get { return setupType; }
		}

		/// <summary />
		public void SetUserSetupTime(string setupTime)
		{
            RegistryData.WriteVfUser("SetupTime", setupTime);
        }

        /// <summary />
        public bool UseDefaultLanguage
        {
            get { return useDefaultLanguage; }
        }

        /// <summary />
        public string GetUserSetupTime()
        {
            return setupTime;
        }

        /// <summary />
        public string MobileConnectId
		{
			get { return mobileConnectId; }
		}

        /// <summary />
        public string ProductCode
        {
            get { return galrotroProductCode; }
        }

        /// <summary />
        public string PackageCode
        {
            get { return galrotroPackageCode; }
        }

        /// <summary />
        public string PackageName
        {
            get { return galrotroPackageName; }
        }

        /// <summary />
        public DeviceAccessMode DeviceAccess
        {
            get
            {
                SetUpDeviceAccess();
                return deviceAccess;
            }
        }

        /// <summary />
        public bool RestartOnResume { get; private set; }

        /// <summary />
        public bool CompactDatabaseRequired(DateTime lastAccessDate, DateTime lastCompactDate)
        {
            if (applicationName == CommonStrings.SmsProcessName && !IsMobileConnectActive())
            {
                // The passed lastAccessDate is ignored. Compaction is needed only when the SMS
                // process runs without the client and the last compaction is over 30 days old.
                lastAccessDate = DateTime.Now;

                // Test for inactivity of last 30 days only
                if ((lastAccessDate - lastCompactDate).TotalDays > 30)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary />
        public override string ToString()
		{
			string locked;
			string s;
			try
			{
				locked = LockingCode;
				if (!string.IsNullOrEmpty(locked))
				{
					// The locking code is never written out; only whether one is set is shown.
					locked = "***";
				}
				else
				{
					locked = "---";
				}

				s = applicationName
					+ "(" + buildVersion + ") Started=" + setupType + " Professional=" + FormatHandler.TF(professional)
					+ Environment.NewLine + "- Setup=" + setupTime + " User=" + userSetupTime + " AcceptedEULAs='" + AcceptedEULAs + "' (" + FormatHandler.TF(acceptedEULA) + ")" 
					+ Environment.NewLine + "- ID=" + uniqueId
					+ Environment.NewLine + " LockUsage=" + FormatHandler.TF(lockUsage) + " LockingCode=" + locked 
					+ " DeviceAccess=" + usersDeviceAccess
					+ Environment.NewLine + "- VF_PROD='" + productCode + "' Vendor='" + vendor + "' PackageCode='" + galrotroPackageCode + "|" + galrotroPackageName + "'"
					+ Environment.NewLine + "- ProductCode=" + galrotroProductCode + " UseDefLang=" + FormatHandler.TF(useDefaultLanguage)
					+ " RestartOnResume=" + this.RestartOnResume.ToString();
			}
			catch (Exception ex)
			{
				s = "ToString-Error: " + ex.ToString();
			}

			return s;
		}
		#endregion

		#region Private members

		/// <summary>
		/// All state is static, so each new instance re-reads the registry and overwrites what
		/// every instance returns.
		/// </summary>
		private static string productCode;
		private static bool professional;
		private static string applicationName;
		private static bool lockUsage;
		private static SetupType setupType;
		private static string uniqueId;
		private static string vendor;
		private static Version buildVersion;
		private static string mobileConnectId;
		private static string galrotroProductCode;
		private static string galrotroPackageCode;
		private static string galrotroPackageName;
		private static bool useDefaultLanguage;
		private static string setupTime;
		private static string userSetupTime;
		private static bool acceptedEULA;
		private static DeviceAccessMode deviceAccess;
		private static string usersDeviceAccess;

		private void NewBuildSetup()
		{
            // MaintainSettings marks the install as an update that keeps settings; otherwise it is
            // a fresh setup.
            if (Tools.TrueFalse(RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaGlobal, "MaintainSettings"), false))
			{
				setupType = SetupType.Update;
			}
			else
			{
				setupType = SetupType.NewSetup;
			}

            // Saving the machine setup time as the user's marks this build as seen, so the next
            // start reports NoSetup.
            RegistryData.WriteVfUser("SetupTime", setupTime);

            // The installer's locking code from the machine key is copied into the user key,
            // encrypted, replacing any earlier user value.
            LockingCode = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaGlobal, "LockingCode");
		}

		/// <summary>
		/// Read from file or create.
		/// </summary>
		private void ReadMobileConnectId()
		{
			// Starts with a fresh GUID as the ID; it is replaced by the first line of the file
			// once the file exists or has been rewritten.
			bool createGuid = false;
			string[] ids = null;
			FileInfo idInfo = null;

			Guid guid = System.Guid.NewGuid();
			mobileConnectId = guid.ToString();

			// Last piece of the path can by any installation path
			string fn = Path.Combine(DirectoryHandler.CommonApplicationDataDirectory, "MobileConnectId.txt");
			
			// The file is recreated when it is missing, shorter than 10 bytes, or has fewer than 3
			// lines, because the ID is built from lines 0 to 2.
			if (!File.Exists(fn))
			{
				createGuid = true;
			}
			else
			{
				idInfo = new FileInfo(fn);
				if (idInfo.Length < 10)
				{
					createGuid = true;
				}
				else
				{
					ids = File.ReadAllLines(fn);
					if (ids.Length < 3)
					{
						createGuid = true;
					}
				}
			}

			if (!createGuid)
			{
				// Only reached when the file has at least 3 lines, so ids and idInfo are both set
				// here.
				createGuid = OldCheckForNewGuid(ids, idInfo.Length);
			}

			if (createGuid)
			{
				CreateMobileConnectId(fn);
			}

			// The file is read again even after creation, so the stored ID is the one in use. If
			// writing failed and no file exists, this throws out of the constructor.
			ids = File.ReadAllLines(fn);
			uniqueId = ids[0] + " " + ids[1] + " " + ids[2];

			// The first line of the file wins over the GUID generated above, so the ID stays
			// stable across runs.
			mobileConnectId = ids[0];
		}

		/// <summary>
		/// Replace old formats with new format.
		/// </summary>
        private static bool OldCheckForNewGuid(string[] lines, long length)
        {
            try
            {
                // Check for correct Guid
                new Guid(lines[0]);
            }
            catch (Exception)
            {
                // This could only happen with corrupted file
                return true;
            }

            // A file over 1000 bytes with a fourth line holds a byte list written by
            // CreateMobileConnectId. Any other file with a valid GUID is treated as the old
            // format: its GUID is kept and the file is rewritten.
            if (length > 1000 && lines.Length > 3)
            {
                // Protection present
                // -> check new created files
                string[] entropy = lines[3].Split(';');
                // Entries that do not parse stay 0, and the trailing ';' gives one empty entry
                // that ends up as a final 0 byte.
                byte[] b = new byte[entropy.Length];
                int ix = 0;
                foreach (string s in entropy)
                {
                    int i;
                    if (int.TryParse(s, out i))
                    {
                        b[ix] = (byte)i;
                    }
                    ix++;
                }

                try
                {
                    // Only whether Unprotect succeeds matters. A failure means the blob was made
                    // on another machine, for example a copied file, so a new ID is created.
                    ProtectedData.Unprotect(b, null, DataProtectionScope.LocalMachine);
                }
                catch (CryptographicException ex)
                {
                    EnvironmentData.BaseLogger.Log(TraceLevel.Error, ex, "OldCheckForNewGuid");
                    return true;
                }

                return false;
            }
            else
            {
                // Keeps the old ID so that CreateMobileConnectId writes it into the new-format
                // file.
                mobileConnectId = lines[0];
                EnvironmentData.BaseLogger.Log(TraceLevel.Warning, "OldCheckForNewGuid: Old=" + mobileConnectId);
                return true;
            }
        }

		private void CreateMobileConnectId(string fn)
		{
			if (string.IsNullOrEmpty(fn))
			{
				throw new ArgumentNullException("fn");
			}

			// Unique ID changes if the version is updated.
			string s = mobileConnectId
					 + Environment.NewLine + DateTime.Now.ToUniversalTime().ToString()
					 + Environment.NewLine + BuildVersion.ToString();

			byte[] data;

			try
			{
				byte[] ee = new byte[] { 0, 0, 0, 0, 0 };
				data = ProtectedData.Protect(ee, null, DataProtectionScope.LocalMachine);
				StringBuilder buf = new StringBuilder(200);
				foreach (byte val in data)
				{
					buf.Append(val).Append(";");
				}

				FileSystemData.WriteUnicodeFile(fn, s + Environment.NewLine + buf.ToString());
			}
			catch (Exception ex)
			{
				EnvironmentData.BaseLogger.Log(TraceLevel.Error, ex, "CreateMobileConnectId");
			}
		}

        /// <remarks>
        /// If id was imported move OLD crypto and convert to new
        /// </remarks>
        private static string TryDecrypt(string id, string s)
		{
			try
			{
				// Only long values ending in ';' are treated as encrypted. Shorter values are
				// returned as plain text, as written by older versions.
				if (!string.IsNullOrEmpty(s) && s.Length > 128 && s.EndsWith(";", StringComparison.Ordinal))
				{
					s = ProtectionHandler.TryDecrypt(s);
				}
			}
			catch (CryptographicException)
			{
				EnvironmentData.BaseLogger.Log(TraceLevel.Warning, "TryDecrypt CryptographicException " + id);
				// An undecryptable code is replaced with an encrypted empty one, so later reads
				// return empty instead of failing again.
				s = string.Empty; // Overwrite old key with wrong content
                RegistryData.WriteVfUser("LockingCode", ProtectionHandler.TryEncrypt(s));
			}

			return s;
		}

		private static void SetUpDeviceAccess()
		{
            string s = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaUser, "DeviceAccess", false);
            // An empty or missing value maps to Undefined before parsing, so Enum.Parse is not
            // called on an empty string.
            if (string.IsNullOrEmpty(s))
			{
                s = DeviceAccessMode.Undefined.ToString();
			}

			try
			{
                deviceAccess = (DeviceAccessMode)Enum.Parse(typeof(DeviceAccessMode), s, true);
				usersDeviceAccess = deviceAccess.ToString();
			}
			catch (ArgumentException)
			{
                deviceAccess = DeviceAccessMode.Undefined;
				EnvironmentData.BaseLogger.Log(TraceLevel.Warning, "SetUpDeviceAccess {0} not in enum", s);
				// Keeps the raw registry text next to Undefined so that ToString shows what was
				// actually stored.
				usersDeviceAccess = deviceAccess + "|" + s;
			}
			catch (Exception ex)
			{
                deviceAccess = DeviceAccessMode.Undefined;
                EnvironmentData.BaseLogger.Log(TraceLevel.Warning, ex, "SetUpDeviceAccess");
				usersDeviceAccess = deviceAccess + "|" + s;
			}
        }
		#endregion
    }
}
