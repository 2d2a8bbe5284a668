/*
 * Bit flags for RAS entry options, each member a single bit. CustomScript occupies the sign bit,
 * so it equals int.MinValue and any mask that holds it is negative. Value 1 and bits 64, 128, 256
 * and 32768 have no name here.
 */
using System;

namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    [Flags]
    public enum RasEntryOptions
    {
        CustomScript = -2147483648,
        RequireW95MSCHAP = 1073741824,
        RequireMsCHAP2 = 536870912,
        RequireMsCHAP = 268435456,
        RequireCHAP = 134217728,
        Custom = 1048576,
        RequireSPAP = 524288,
        RequirePAP = 262144,
        RequireEAP = 131072,
        SecureLocalFiles = 65536,
        UseLogonCredentials = 16384,
        NetworkLogon = 8192,
        RequireDataEncryption = 4096,
        RequireMsEncryptedPw = 2048,
        RequireEncryptedPw = 1024,
        SwCompression = 512,
        DisableLcpExtensions = 32,
        RemoteDefaultGateway = 16,
        IpHeaderCompression = 8,
        SpecificNameServers = 4,
        SpecificIpAddr = 2,
    }
}
