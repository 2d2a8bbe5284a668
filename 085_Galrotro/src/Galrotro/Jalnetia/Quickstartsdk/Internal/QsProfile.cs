using CommonObjects.Level0;
using Galrotro.Jalnetia.Quickstartsdk.Galvorio;
namespace Galrotro.Jalnetia.Quickstartsdk.Internal
{
    /// <summary>
    /// <para> QuickStart device internal data object class </para>
    /// </summary>
    public class QsProfile
    {
        /// <summary> feature autolock, indicate itself </summary>
        public QsBool IsCurrent { get; set; }

        /// <summary>
        /// The remaining string fields pass through without validation.
        /// </summary>
        public QsBool ReadOnly { get; set; }

        public string Name { get; set; }

        /// <summary> feature autolock, access point name</summary>
        public string APN { get; set; }

        /// <summary> feature autolock, username </summary>
        public string UserName { get; set; }

        /// <summary> feature autolock, password </summary>
        public string Password { get; set; }

        /// <summary> feature autolock, authentication method, PAP, CHAP, AUTO </summary>
        public QuickStartAuthenticationMode Authentication { get; set; }

        /// <summary>
        /// IP and DNS/WINS values are raw strings; empty or null values are not distinguished here.
        /// </summary>
        public string IpAddress { get; set; }

        public string PrimaryDNS { get; set; }

        public string SecondaryDNS { get; set; }

        public string PrimaryWins { get; set; }

        public string SecondaryWins { get; set; }

        /// <summary> feature autolock, IPv4/IPv6 </summary>
        public string IPVersion { get; set; }
    }
}
