/*
 * Read-only Jalnetia connection profile: the APN, user, password, JalnetiaSecurity mode and four
 * IPAddress values, all set once by the internal constructor behind private setters.
 */
using System.Net;
using Galrotro.Jalnetia.Contracts;


namespace Galrotro.DeviceAccess.Jalnetia
{
    internal class JalnetiaProfile : IJalnetiaProfile
    {
        /// <summary>
        /// Nothing is checked, parsed or converted here. Any argument may be null, and the
        /// properties return exactly what was passed in.
        /// </summary>
        internal JalnetiaProfile(string apn, string user, string password, JalnetiaSecurity security,
            IPAddress dns1, IPAddress dns2, IPAddress wins, IPAddress ipAddress)
		{
		    this.Apn = apn;
		    this.User = user;
		    this.Password = password;
		    this.Security = security;
		    this.Dns1 = dns1;
		    this.Dns2 = dns2;
		    this.Wins = wins;
		    this.IpAddress = ipAddress;
		}


		public string Apn
		{
			get;
			private set;
		}
		
		public string User
		{
			get;
			private set;
		}
		
		public string Password
		{
			get;
			private set;
		}

        public JalnetiaSecurity Security
        {
            get;
            private set;
        }

        public IPAddress Dns1
        {
            get;
            private set;
        }

        public IPAddress Dns2
        {
            get;
            private set;
        }

        public IPAddress Wins
        {
            get;
            private set;
        }

        public IPAddress IpAddress
        {
            get;
            private set;
        }
    }
}
