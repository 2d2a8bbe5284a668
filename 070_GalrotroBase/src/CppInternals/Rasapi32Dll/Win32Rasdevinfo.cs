using Galrotro.Base.Contracts;

namespace Galrotro.Base.CppInternals.Rasapi32Dll
{
    /// <summary>
    /// Plain holder for one dial-up device; type and name are stored as given, with no checks.
    /// </summary>
    internal class Win32Rasdevinfo : IWin32Rasdevinfo
    {
        #region Members

        private Win32Rasdt deviceType;
        private string deviceName;

        #endregion

        #region Interface - IWin32Rasdevinfo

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

        #endregion
    }
}
