/*
 * Holds one RAS entry's settings: option flags, country id and code, area code, local number,
 * network and framing protocols, device type and name, and entry type. Flag and type values use
 * the Win32 enum types, and the rest are plain strings and ints. There is no validation and no
 * default beyond the language's zero and null.
 */
using System;
using Galrotro.Base.Contracts;
namespace Galrotro.Base.Win32
{
	internal class Win32Rasentry : IWin32Rasentry
	{
		/// <summary>
		/// Options and NetProtocols keep whatever enum value is assigned, including combinations,
		/// without checking them.
		/// </summary>
		Win32Raseo options;
		int countryId;
		int countryCode;
		/// <summary>
		/// AreaCode and LocalPhoneNumber stay separate strings, and nothing here joins them into
		/// one number.
		/// </summary>
		string areaCode;
		string localPhoneNumber;
		Win32Rasnp netProtocols;
		Win32Rasfp framingProtocol;
		/// <summary>
		/// This device type and name pair mirrors Win32Rasdevinfo but is set independently here.
		/// </summary>
		Win32Rasdt deviceType;
		string deviceName;
		Win32Raset type;

		public virtual Win32Raseo Options
		{
			get
			{
				return options;
			}
			set
			{
				options = value;
			}
		}                    
		public virtual int CountryId
		{
			get
			{
				return countryId;
			}
			set
			{
				countryId = value;
			}
		}                    
		public virtual int CountryCode
		{
			get
			{
				return countryCode;
			}
			set
			{
				countryCode = value;
			}
		}                    
		public virtual string AreaCode
		{
			get
			{
				return areaCode;
			}
			set
			{
				areaCode = value;
			}
		}                     
		public virtual string LocalPhoneNumber
		{
			get
			{
				return localPhoneNumber;
			}
			set
			{
				localPhoneNumber = value;
			}
		}                     
		public virtual Win32Rasnp NetProtocols
		{
			get
			{
				return netProtocols;
			}
			set
			{
				netProtocols = value;
			}
		}                     
		public virtual Win32Rasfp FramingProtocol
		{
			get
			{
				return framingProtocol;
			}
			set
			{
				framingProtocol = value;
			}
		}                    
		public virtual Win32Rasdt DeviceType
		{
			get
			{
				return deviceType;
			}
			set
			{
				deviceType = value;
			}
		}                    
		public virtual string DeviceName
		{
			get
			{
				return deviceName;
			}
			set
			{
				deviceName = value;
			}
		}                     
		public virtual Win32Raset Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}                     
	}


}
