/*
 * Holds one WLAN profile check request: the check type fixed at construction, connection,
 * authentication, encryption and character types settable only within this assembly, and a result
 * object created in the constructor, so Result is never null.
 */
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.View.SecondaryWindows
{
    internal class CheckWlanProfileArguments :ICheckWlanProfileArguments
    {
        public CheckWlanProfileType CheckType { get; private set; }

        public L2WlanConnectionType ConnectionType { get; internal set; }

        public L2WlanAuthenticationType AuthenticationType { get; internal set; }

        public L2WlanEncryptionType EncryptionType { get; internal set; }

        public L2WlanSystemProfileCharacterType SystemProfileCharacterType { get; internal set; }

        public ICheckWlanProfileResult Result { get; private set; }

        internal CheckWlanProfileArguments(CheckWlanProfileType checkType)
        {
            this.CheckType = checkType;
            this.Result = new CheckWlanProfileResult();
        }
    }
}
