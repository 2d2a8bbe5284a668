using System.Runtime.InteropServices;

using Galrotro.Base.Contracts;

using Galrotro.Base.Win32;

namespace Galrotro.Base.CppInternals.WlanapiDll
{
    /// <summary>
    /// Holder for one visible wireless network as reported by the WLAN API. It is filled property
    /// by property and checks nothing.
    /// </summary>
    class Win32WlanAvailableNetwork : IWin32WlanAvailableNetwork
    {
        public virtual string ProfileName
        {
            get;
            set;
        }

        /// <summary>
        /// Each bool accessor is marshalled as a one-byte value (U1) when it crosses to native
        /// code, not as a four-byte BOOL. Keep this on every bool here so the sizes match the other
        /// side.
        /// </summary>
        public virtual bool WildcardSsid
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
            [param: MarshalAs(UnmanagedType.U1)]
            set;
        }

        public virtual string Ssid
        {
            get;
            set;
        }

        public virtual Win32Dot11BssType BssType
        {
            get;
            set;
        }

        public virtual bool Connectable
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
            [param: MarshalAs(UnmanagedType.U1)]
            set;
        }

        /// <summary>
        /// Stored exactly as given. No range is enforced here.
        /// </summary>
        public virtual int SignalQuality
        {
            get;
            set;
        }

        public virtual bool SecurityEnabled
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
            [param: MarshalAs(UnmanagedType.U1)]
            set;
        }

        public virtual Win32Dot11AuthAlgorithm AuthAlgorithm
        {
            get;
            set;
        }

        public virtual Win32Dot11CipherAlgorithm CipherAlgorithm
        {
            get;
            set;
        }

        public virtual bool Connected
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
            [param: MarshalAs(UnmanagedType.U1)]
            set;
        }

        public virtual bool HasProfile
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
            [param: MarshalAs(UnmanagedType.U1)]
            set;
        }

        public Win32WlanAvailableNetwork()
        {
        }

    }

    /// <summary>
    /// Holder for one stored wireless profile. Its two flags are separate bools, so a profile can
    /// carry both, either or neither.
    /// </summary>
    class Win32WlanProfileInfo : IWin32WlanProfileInfo
    {
        public virtual string ProfileName
        {
            get;
            set;
        }

        /// <summary>
        /// Marshalled as one byte (U1), the same as the bools in Win32WlanAvailableNetwork.
        /// </summary>
        public virtual bool IsGroupPolicyProfile
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
            [param: MarshalAs(UnmanagedType.U1)]
            set;
        }

        public virtual bool IsUserProfile
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
            [param: MarshalAs(UnmanagedType.U1)]
            set;
        }

        public Win32WlanProfileInfo()
        {
        }
    }

}
