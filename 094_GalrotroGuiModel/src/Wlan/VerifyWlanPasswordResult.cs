/*
 * Outcome of a password check: a validity flag, false by default, and error text.
 */
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Model.Wlan
{
    internal class VerifyWlanPasswordResult : IVerifyWlanPasswordResult
    {
        public bool PasswordIsValid { get; set; }
        public string ErrorInformation { get; set; }
    }
}
