using Galrotro.Base.Contracts;

namespace Galrotro.Base.CppInternals.Rasapi32Dll
{
    /// <summary>
    /// Plain holder for a phonebook entry. Country id and country code are separate values, and
    /// nothing here keeps them consistent with each other or with the area code.
    /// </summary>
    internal class Win32Rasentry : IWin32Rasentry
    {
        #region Members

        private Win32Raseo options;
        private int countryId;
        private int countryCode;
        private string areaCode;
        private string localPhoneNumber;
        private Win32Rasnp netProtocols;
        private Win32Rasfp framingProtocol;
        private Win32Rasdt deviceType;
        private string deviceName;
        private Win32Raset type;

        #endregion

        #region Interface - IWin32Rasentry

        /// <summary>
        /// Flags value; combinations are stored as given and never validated here.
        /// </summary>
        public virtual Win32Raseo Options
        {
            get { return options; }
            set { options = value; }
        }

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

        public virtual string AreaCode
        {
            get { return areaCode; }
            set { areaCode = value; }
        }

        public virtual string LocalPhoneNumber
        {
            get { return localPhoneNumber; }
            set { localPhoneNumber = value; }
        }

        public virtual Win32Rasnp NetProtocols
        {
            get { return netProtocols; }
            set { netProtocols = value; }
        }

        public virtual Win32Rasfp FramingProtocol
        {
            get { return framingProtocol; }
            set { framingProtocol = value; }
        }

        public virtual Win32Rasdt DeviceType
        {
            get { return deviceType; }
            set { deviceType = value; }
        }

        public virtual string DeviceName
        {
            get { return deviceName; }
            set { deviceName = value; }
        }

        public virtual Win32Raset Type
        {
            get { return type; }
            set { type = value; }
        }

        #endregion
    }
}
