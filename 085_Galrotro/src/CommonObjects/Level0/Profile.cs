/*
 * Connection profile with access point name, credentials, security mode and addresses. Strings
 * start empty and every IPAddress starts null, so readers must check each address.
 * CallbackParameterChecker rejects a profile whose Apn is null or empty.
 */
using System;
using System.Net;
using Galrotro.Jalnetia.Contracts;

namespace CommonObjects.Level0
{
	internal class Profile : IJalnetiaProfile
	{
		public String Apn { get; set; }
		public String User { get; set; }
		public String Password { get; set; }
		public JalnetiaSecurity Security { get; set; }
		public IPAddress Dns1 { get; set; }
		public IPAddress Dns2 { get; set; }
		public IPAddress Wins { get; set; }
		public IPAddress IpAddress { get; set; }

		internal Profile()
		{
			this.Apn = String.Empty;
			this.Dns1 = null;
			this.Dns2 = null;
			this.IpAddress = null;
			this.Password = String.Empty;
			this.Security = JalnetiaSecurity.None;
			this.User = String.Empty;
			this.Wins = null;
		}
	}
}
