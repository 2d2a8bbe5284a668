/*
 * Defines two data holders for WLAN results: one describing a visible network (SSID, BSS type,
 * signal quality, security algorithms, connection and profile state), and one describing a stored
 * profile with its group-policy and per-user flags. Both only store what callers assign.
 */
using System.Runtime.InteropServices;
using Galrotro.Base.Contracts;

namespace Galrotro.Base.CppInternals.WlanapiDll
{
        /// <summary>
        /// Each field is written only through its own setter and nothing is derived from another
        /// field, so Connected and Connectable, for example, can disagree if set that way.
        /// </summary>
        internal class Win32WlanAvailableNetwork : IWin32WlanAvailableNetwork
	{
		private string profileName;
		/// <summary>
		/// WildcardSsid and Ssid are separate fields; setting one does not change the other.
		/// </summary>
		private bool wildcardSsid;
		private string ssid;
		private Win32Dot11BssType bssType;
		private bool connectable;
		/// <summary>
		/// Stored as given, with no range check or clamping.
		/// </summary>
		private int signalQuality;
		private bool securityEnabled;
		private Win32Dot11AuthAlgorithm authAlgorithm;
		private Win32Dot11CipherAlgorithm cipherAlgorithm;
		private bool connected;
		private bool hasProfile;

		#region IWin32WlanAvailableNetwork interface
		public virtual string ProfileName
		{
			get { return this.profileName; }
			set { this.profileName = value; }
		}

		public virtual bool WildcardSsid
		{
			// MarshalAs U1 makes the bool cross interop boundaries as a single byte; managed
			// callers see an ordinary bool. Every bool accessor in this file carries the same
			// attribute.
			[return : MarshalAs(UnmanagedType.U1)]
			get { return this.wildcardSsid; }
			[param : MarshalAs(UnmanagedType.U1)]
			set { this.wildcardSsid = value; }
		}


		public virtual string Ssid
		{
			get { return this.ssid; }
			set { this.ssid = value; }
		}

		public virtual Win32Dot11BssType BssType
		{
			get { return this.bssType; }
			set { this.bssType = value; }
		}

		public virtual bool Connectable
		{
			[return : MarshalAs(UnmanagedType.U1)]
			get { return this.connectable; }
			[param : MarshalAs(UnmanagedType.U1)]
			set { this.connectable = value; }
		}

		public virtual int SignalQuality
		{
			get { return this.signalQuality; }
			set { this.signalQuality = value; }
		}

		public virtual bool SecurityEnabled
		{
			[return : MarshalAs(UnmanagedType.U1)]
			get { return this.securityEnabled; }
			[param : MarshalAs(UnmanagedType.U1)]
			set { this.securityEnabled = value; }
		}

		public virtual Win32Dot11AuthAlgorithm AuthAlgorithm
		{
			get { return this.authAlgorithm; }
			set { this.authAlgorithm = value; }
		}

		public virtual Win32Dot11CipherAlgorithm CipherAlgorithm
		{
			get { return this.cipherAlgorithm; }
			set { this.cipherAlgorithm = value; }
		}

		public virtual bool Connected
		{
			[return : MarshalAs(UnmanagedType.U1)]
			get { return this.connected; }
			[param : MarshalAs(UnmanagedType.U1)]
			set { this.connected = value; }
		}

		public virtual bool HasProfile
		{
			[return : MarshalAs(UnmanagedType.U1)]
			get { return this.hasProfile; }
			[param : MarshalAs(UnmanagedType.U1)]
			set { this.hasProfile = value; }
		}
		#endregion
	}

        /// <summary>
        /// Holds a profile name with two separate flags; both may be true at once, because neither
        /// setter looks at the other.
        /// </summary>
        internal class Win32WlanProfileInfo : IWin32WlanProfileInfo
	{
		private string profileName;
		private bool isGroupPolicyProfile;
		private bool isUserProfile;

		#region IWin32WlanProfileInfo interface
		public virtual string ProfileName
		{
			get { return this.profileName; }
			set { this.profileName = value; }
		}

		public virtual bool IsGroupPolicyProfile
		{
			[return : MarshalAs(UnmanagedType.U1)]
			get { return this.isGroupPolicyProfile; }
			[param : MarshalAs(UnmanagedType.U1)]
			set { this.isGroupPolicyProfile = value; }
		}

		public virtual bool IsUserProfile
		{
			[return : MarshalAs(UnmanagedType.U1)]
			get { return this.isUserProfile; }
			[param : MarshalAs(UnmanagedType.U1)]
			set { this.isUserProfile = value; }
		}
		#endregion
	}
}
