using System.Net;
using Galrotro.DeviceAccess.Contracts;


namespace Galrotro.DeviceAccess.Jalnetia
{
    /// <summary>
    /// Mutable counterpart of the profile data, writable only inside this assembly. Security uses
    /// L1ProfileSecurity rather than JalnetiaSecurity, and no conversion happens here.
    /// </summary>
    internal class MobileProfile : IL1MobileProfile
    {
		public string Apn
		{
			get;
			internal set;
		}

        public string User
        {
            get;
            internal set;
        }

        public string Password
        {
            get;
            internal set;
        }

        public L1ProfileSecurity Security
        {
            get;
            internal set;
        }

        public IPAddress Dns1
        {
            get;
            internal set;
        }

        public IPAddress Dns2
        {
            get;
            internal set;
        }

        public IPAddress Wins
        {
            get;
            internal set;
        }

        public IPAddress IpAddress
        {
            get;
            internal set;
        }
    }
}
