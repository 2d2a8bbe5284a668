/*
 * Holds one available wireless network: profile name, SSID and a wildcard flag, BSS type,
 * connectability, signal quality, a security flag, authentication and cipher algorithms, and flags
 * for connected and has-profile. Each property stores its value as given. Each bool accessor
 * carries MarshalAs(U1) on its getter return and setter parameter. When called across interop, the
 * bool therefore travels as one byte instead of the default four-byte form.
 */
using Galrotro.Base.Contracts;
using System.Runtime.InteropServices;
namespace Galrotro.Base.Win32
{
	internal class Win32WlanAvailableNetwork : IWin32WlanAvailableNetwork
	{
		string profileName;
		/// <summary>
		/// WildcardSsid and Ssid are separate fields, so nothing here ties the flag to the string's
		/// content.
		/// </summary>
		bool wildcardSsid;
		string ssid;
		Win32Dot11BssType bssType;
		bool connectable;
		/// <summary>
		/// SignalQuality is a plain int, and no range is enforced here.
		/// </summary>
		int signalQuality;
		bool securityEnabled;
		Win32Dot11AuthAlgorithm authAlgorithm;
		Win32Dot11CipherAlgorithm cipherAlgorithm;
		/// <summary>
		/// Connected and HasProfile are independent flags, so any combination of the two can be
		/// stored.
		/// </summary>
		bool connected;
		bool hasProfile;

		public virtual string ProfileName
		{
			get
			{
				return profileName;
			}
			set
			{
				profileName = value;
			}
		}                    
		public virtual bool WildcardSsid
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return wildcardSsid;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				wildcardSsid = value;
			}
		}                    
		public virtual string Ssid
		{
			get
			{
				return ssid;
			}
			set
			{
				ssid = value;
			}
		}                     
		public virtual Win32Dot11BssType BssType
		{
			get
			{
				return bssType;
			}
			set
			{
				bssType = value;
			}
		}                     
		public virtual bool Connectable
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return connectable;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				connectable = value;
			}
		}                    
		public virtual int SignalQuality
		{
			get
			{
				return signalQuality;
			}
			set
			{
				signalQuality = value;
			}
		}                     
		public virtual bool SecurityEnabled
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return securityEnabled;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				securityEnabled = value;
			}
		}                    
		public virtual Win32Dot11AuthAlgorithm AuthAlgorithm
		{
			get
			{
				return authAlgorithm;
			}
			set
			{
				authAlgorithm = value;
			}
		}                     
		public virtual Win32Dot11CipherAlgorithm CipherAlgorithm
		{
			get
			{
				return cipherAlgorithm;
			}
			set
			{
				cipherAlgorithm = value;
			}
		}                     
		public virtual bool Connected
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return connected;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				connected = value;
			}
		}                    
		public virtual bool HasProfile
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return hasProfile;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				hasProfile = value;
			}
		}                    
	}


}
