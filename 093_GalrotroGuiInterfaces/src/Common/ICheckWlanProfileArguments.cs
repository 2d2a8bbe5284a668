/*
 * Input for a WLAN profile check. CheckType selects the kind of check. The other getters give the
 * profile's connection, authentication, encryption and character types, and Result receives the
 * outcome.
 */
using Galrotro.Core.Contracts;

namespace Galrotro.Gui.Interfaces.Common
{
    public interface ICheckWlanProfileArguments
    {
        CheckWlanProfileType CheckType { get; }
        L2WlanConnectionType ConnectionType { get; }
        L2WlanAuthenticationType AuthenticationType { get; }
        L2WlanEncryptionType EncryptionType { get; }
        L2WlanSystemProfileCharacterType SystemProfileCharacterType { get; }

        ICheckWlanProfileResult Result { get; }
    }
}
