using Galrotro.Base.Contracts;

namespace Galrotro.Base.CppInternals.Rasapi32Dll
{
    /// <summary>
    /// Plain holder for one country record from the dial-up country list; it does no validation and
    /// keeps whatever values it is given.
    /// </summary>
    internal class Win32Rasctryinfo : IWin32Rasctryinfo
    {
        #region Members

        private int countryId;
        private int countryCode;
        private string countryName;

        #endregion

        #region Interface - IWin32Rasctryinfo

        public virtual int CountryId
        {
            get { return countryId; }
            set { countryId = value; }
        }

        public virtual int CountryCode
        {
            get { return countryCode; }
            set { countryCode = value; }
        }

        public virtual string CountryName
        {
            get { return countryName; }
            set { countryName = value; }
        }

        #endregion
    }
}
