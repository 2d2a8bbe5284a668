/*
 * Pairs a native connection handle, kept as an IntPtr, with its entry name. The handle is stored
 * as given, and nothing here frees it.
 */
using System;
using Galrotro.Base.Contracts;
namespace Galrotro.Base.Win32
{
	internal class Win32Rasconn : IWin32Rasconn
	{
		System.IntPtr handle;
		string entryName;

		public virtual System.IntPtr Handle
		{
			get
			{
				return handle;
			}
			set
			{
				handle = value;
			}
		}                    
		public virtual string EntryName
		{
			get
			{
				return entryName;
			}
			set
			{
				entryName = value;
			}
		}                     
	}


}
