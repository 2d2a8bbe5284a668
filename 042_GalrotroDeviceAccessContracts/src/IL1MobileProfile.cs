/*
 * A mobile data profile: access point, credentials, allowed authentication methods as flags, and
 * the DNS, WINS and client IP addresses.
 */
using System;
using System.Net;

namespace Galrotro.DeviceAccess.Contracts
{
    [Flags]
    public enum L1ProfileSecurity
    {
        Pap = 1 << 0,
        Spap = 1 << 1,
        Chap = 1 << 2,
        Mschap = 1 << 3,
        Mschapv2 = 1 << 4,

        // Names the core uses
        PAPSpecified = Pap,
        /// <summary>
        /// The aliases repeat single bits, so Pap | Chap is 5 whichever names are used.
        /// </summary>
        StaticPassword = Spap,
        CHAPSpecified = Chap,
        MSCHAP = Mschap,
        MSCHAPv2 = Mschapv2,
    }

    public interface IL1MobileProfile
    {
        String Apn { get; }
        String User { get; }
        String Password { get; }
        L1ProfileSecurity Security { get; }
        IPAddress Dns1 { get; }
        IPAddress Dns2 { get; }
        IPAddress Wins { get; }
        IPAddress IpAddress { get; }
    }
}
