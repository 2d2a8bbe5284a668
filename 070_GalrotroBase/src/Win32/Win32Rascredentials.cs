/*
 * Holds a credential set: a Win32Rascm mask plus user name, password and domain strings, each
 * stored as given.
 */
using Galrotro.Base.Contracts;
namespace Galrotro.Base.Win32
{
	internal class Win32Rascredentials : IWin32Rascredentials
	{
		/// <summary>
		/// The mask is kept apart from the strings, and nothing here ties it to which strings are
		/// set.
		/// </summary>
		Win32Rascm mask;
		string userName;
		string password;
		string domain;

		public virtual Win32Rascm Mask
		{
			get
			{
				return mask;
			}
			set
			{
				mask = value;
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
