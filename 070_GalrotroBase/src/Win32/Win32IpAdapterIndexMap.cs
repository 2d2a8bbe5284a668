/*
 * Plain holder pairing an adapter's numeric index with its name. Both properties read and write
 * their backing field with no checks.
 */
using System;
using Galrotro.Base.Contracts;
namespace Galrotro.Base.Win32
{
	internal class Win32IpAdapterIndexMap : IWin32IpAdapterIndexMap
	{
		long index;
		string name;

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
		public virtual string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}                     
	}


}
