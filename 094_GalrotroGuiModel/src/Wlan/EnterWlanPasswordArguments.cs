/*
 * Bundles the input for a WLAN password prompt with verification arguments built on the same
 * profile and a fresh result object.
 */
using System.Windows.Forms;

using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Model.Wlan
{
    internal class EnterWlanPasswordArguments : IEnterWlanPasswordArguments
    {
        public Form Owner { get; private set; }
        public string Ssid { get; private set; }
        public string ApplicationName { get; private set; }
        public int MaxPasswordLength { get; private set; }
        public IVerifyWlanPasswordArguments VerifyArguments { get; private set; }
        public IEnterWlanPasswordResult Result { get; private set; }

        internal EnterWlanPasswordArguments(Form owner, WlanSystemProfile profile, string applicationName, int maxPasswordLength)
        {
            Owner = owner;
            // The SSID is read from the profile once, here; a null profile throws at this point.
            Ssid = profile.Ssid;
            ApplicationName = applicationName;
            MaxPasswordLength = maxPasswordLength;
            VerifyArguments = new VerifyWlanPasswordArguments(profile);
            // Success starts false.
            Result = new EnterWlanPasswordResult();
        }
    }
}
