using Galrotro.Data;

namespace Galrotro.DeviceAccess.Interfaces
{
    /// <summary>
    /// Mobile profile type.
    /// </summary>
    public interface IMobileProfile
        :IProfile
    {
        /// <summary>
        /// Access Point Name.
        /// </summary>
        string APN { get; set; }
		
        /// <summary>
        /// Profile DNS.
        /// </summary>
        string DNS { get; set; }
		
        /// <summary>
        /// Second profile DNS.
        /// </summary>
        string DNS2 { get; set; }
		
        /// <summary>
        /// Home OP Name.
        /// </summary>
        string HomeOP { get; set; }
		
        /// <summary>
        /// Profile IP Address.
        /// </summary>
        string IpAddress { get; set; }
		
        /// <summary>
        ///  Authenticate password.
        /// </summary>
        string Pass { get; set; }
		
        /// <summary>
        /// Profile security.
        /// </summary>
        Security Security { get; set; }
		
        /// <summary>
        /// Authenticate user name.
        /// </summary>
        string User { get; set; }

        /// <summary>
        /// Profile WINS
        /// </summary>
        string WINS { get; set; }

        /// <summary>
        /// Profile second WINS.
        /// </summary>
        string WINS2 { get; set; }
    }
}
