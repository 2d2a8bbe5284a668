using System.Collections.Generic;
using System.Net;

namespace Galrotro.Jalnetia.Contracts
{
    /// <summary>
    /// Connection settings; the address fields are IPAddress values and may be left unset.
    /// </summary>
    public interface IJalnetiaProfile
    {
        //Properties
        /// <summary>
        /// Access point name
        /// </summary>
        string Apn { get; }

        /// <summary>
        /// Username
        /// </summary>
        string User { get; }

        /// <summary>
        /// Password
        /// </summary>
        string Password { get; }

        /// <summary>
        /// Security
        /// </summary>
        JalnetiaSecurity Security { get; }

        /// <summary>
        /// Primary DNS server
        /// </summary>
        IPAddress Dns1 { get; }

        /// <summary>
        /// Secondary DNS server
        /// </summary>
        IPAddress Dns2 { get; }

        /// <summary>
        /// WINS server
        /// </summary>
        IPAddress Wins { get; }

        /// <summary>
        /// IP address 
        /// </summary>
        IPAddress IpAddress { get; }
    }

    /// <summary>
    /// Profile set; changes come through OnAvailable and OnCurrent with a tick count.
    /// </summary>
    public interface IJalnetiaProfiles
    {
        //Properties
        /// <summary>
        /// List of available profiles
        /// </summary>
        IList<IJalnetiaProfile> Available { get; }

        /// <summary>
        /// Active profile
        /// </summary>
        IJalnetiaProfile Current { get; }


        //Events
        event JalnetiaActionWithTicks<IList<IJalnetiaProfile>> OnAvailable;

        event JalnetiaActionWithTicks<IJalnetiaProfile> OnCurrent;
    }
}
