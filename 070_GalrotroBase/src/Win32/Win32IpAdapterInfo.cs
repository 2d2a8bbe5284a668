/*
 * Plain holder for one adapter's index, name, description, numeric type and MAC bytes. Each
 * property stores its value as given, with no validation.
 */
using System;
using Galrotro.Base.Contracts;
namespace Galrotro.Base.Win32
{
	internal class Win32IpAdapterInfo : IWin32IpAdapterInfo
	{
		long index;
		string adapterName;
		string description;
		int type;
		byte[] macAddress;

		public virtual long Index
		{
			get
			{
				return index;
			}
			set
			{
				index = value;
			}
		}                    
		public virtual string AdapterName
		{
			get
			{
				return adapterName;
			}
			set
			{
				adapterName = value;
			}
		}                     
		public virtual string Description
		{
			get
			{
				return description;
			}
			set
			{
				description = value;
			}
		}                     
		public virtual int Type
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
		/// <summary>
		/// The array reference itself is kept, so later changes to that array are visible through
		/// this property.
		/// </summary>
		public virtual byte[] MacAddress
		{
			get
			{
				return macAddress;
			}
			set
			{
				macAddress = value;
			}
		}                     
	}


}
