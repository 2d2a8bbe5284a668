using Galrotro.Base.Contracts;

namespace Galrotro.Base.CppInternals.Rasapi32Dll
{
    /// <summary>
    /// Plain holder for dial parameters. The password is kept as an ordinary string in memory for
    /// the life of this object.
    /// </summary>
    internal class Win32Rasdialparams : IWin32Rasdialparams
    {
        #region Members

        private string entryName;
        private string phoneNumber;
        private string userName;
        private string password;
        private string domain;

        #endregion

        #region Interface - IWin32Rasdialparams

        public virtual string EntryName
        {
            get { return entryName; }
            set { entryName = value; }
        }

        public virtual string PhoneNumber
        {
            get { return phoneNumber; }
            set { phoneNumber = value; }
        }

        public virtual string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        public virtual string Password
        {
            get { return password; }
            set { password = value; }
        }

        public virtual string Domain
        {
            get { return domain; }
            set { domain = value; }
        }

        #endregion
    }
}
