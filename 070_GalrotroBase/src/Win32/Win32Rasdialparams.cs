/*
 * Holds the string values for a dial request: entry name, phone number, user name, password and
 * domain. Each is stored as given, stays null until set, and has no length check.
 */
using Galrotro.Base.Contracts;
namespace Galrotro.Base.Win32
{
	internal class Win32Rasdialparams : IWin32Rasdialparams
	{
		string entryName;
		string phoneNumber;
		string userName;
		string password;
		string domain;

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
		public virtual string PhoneNumber
		{
			get
			{
				return phoneNumber;
			}
			set
			{
				phoneNumber = value;
			}
		}                     
		public virtual string UserName
		{
			get
			{
				return userName;
			}
			set
			{
				userName = value;
			}
		}                     
		public virtual string Password
		{
			get
			{
				return password;
			}
			set
			{
				password = value;
			}
		}                     
		public virtual string Domain
		{
			get
			{
				return domain;
			}
			set
			{
				domain = value;
			}
		}                     
	}


}
