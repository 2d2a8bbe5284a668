/*
 * Carries a password to check against a WLAN profile, along with a result object that the
 * constructor creates for the outcome.
 */
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Model.Wlan
{
    internal class VerifyWlanPasswordArguments : IVerifyWlanPasswordArguments
    {
        public string Password { get; set; }
        public IVerifyWlanPasswordResult Result { get; private set; }
        internal WlanSystemProfile Profile { get; private set; }

        internal VerifyWlanPasswordArguments(WlanSystemProfile profile)
        {
            Profile = profile;
            Result = new VerifyWlanPasswordResult();
        }
    }
}
