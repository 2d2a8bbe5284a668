/*
 * Pairs Win32Rasedflag flags with an entry name for an entry dialog request. Both values are
 * stored as given.
 */
using System;
using Galrotro.Base.Contracts;
namespace Galrotro.Base.Win32
{
	internal class Win32Rasentrydlg : IWin32Rasentrydlg
	{
		Win32Rasedflag flags;
		string entry;

		public virtual Win32Rasedflag Flags
		{
			get
			{
				return flags;
			}
			set
			{
				flags = value;
			}
		}                    
		public virtual string Entry
		{
			get
			{
				return entry;
			}
			set
			{
				entry = value;
			}
		}                     
	}


}
