/*
 * A settable bag of connection-profile values that Mobile.CreateMobileProfile fills from one
 * backend ConnectionPreference; it carries no logic of its own.
 */
using Galrotro.MisaliaApi.Contracts;

namespace Galrotro.MisaliaApi
{
    public class MobileProfile : IMobileProfile
    {
        public AccountType Account { get; set; }
        public string ApnName { get; set; }
        public bool AutoConnectToVPN { get; set; }
        public ConnectionBehaviour ConnectionBehaviour { get; set; }
        public string HomeOpId { get; set; }
        public string IpAddress { get; set; }
        public string Name { get; set; }
        public string Pass {get; set;}
        /// <summary>
        /// DNS and WINS hold the primary servers, and DNS2 and WINS2 the secondary ones, as the
        /// mapper assigns them.
        /// </summary>
        public string DNS { get; set; }
        public string WINS { get; set; }
        public bool RememberPassword { get; set; }
        public bool RequestAuthentDetails { get; set; }
        public string DNS2 { get; set; }
        public string WINS2 { get; set; }
        public Security Security { get; set; }
        /// <summary>
        /// A lower value ranks higher: Mobile.CurrentProfile picks the profile with the smallest
        /// SortOrder.
        /// </summary>
        public int SortOrder { get; set; }
        public bool UseAuthentication { get; set; }
        public bool UseManualDNS { get; set; }
        public bool UseManualIpAddress { get; set; }
        public bool UseManualWINS { get; set; }
        public string User { get; set; }
        public Allowed Network { get; set; }

        public override string ToString()
        {
            return "TBD";
        }
    }
}
