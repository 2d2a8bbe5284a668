using System.Windows.Forms;

namespace Galrotro.Gui.Interfaces.Common
{
    /// <summary>
    /// Input for the WLAN password dialog.
    /// </summary>
    public interface IEnterWlanPasswordArguments
    {
        /// <summary>
        /// Gets the SSID.
        /// </summary>
        string Ssid { get; }

        /// <summary>
        /// Gets the application name.
        /// </summary>
        string ApplicationName { get; }

        /// <summary>
        /// Gets the maximum length of the password.
        /// </summary>
        int MaxPasswordLength { get; }

        Form Owner { get; }

        /// <summary>
        /// Arguments used to verify the entered password.
        /// </summary>
        IVerifyWlanPasswordArguments VerifyArguments { get; }

        IEnterWlanPasswordResult Result { get; }
    }
}
