/*
 * Holds one country record: a numeric id, a code and a display name, each stored as given.
 */
using Galrotro.Base.Contracts;
namespace Galrotro.Base.Win32
{
	internal class Win32Rasctryinfo : IWin32Rasctryinfo
	{
		/// <summary>
		/// CountryId and CountryCode are separate ints, and this class does not derive one from the
		/// other.
		/// </summary>
		int countryId;
		int countryCode;
		string countryName;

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
		public virtual string CountryName
		{
			get
			{
				return countryName;
			}
			set
			{
				countryName = value;
			}
		}                     
	}


}
