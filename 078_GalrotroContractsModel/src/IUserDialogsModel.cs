using System;
using Galrotro.Contracts.Common;
using Galrotro.Core.Contracts;
using System.Windows.Forms;

namespace Galrotro.Contracts.Model
{
    // Model: shows all the common user dialogs
    public interface IUserDialogsModel
    {
        /// <summary>
        /// Form used as owner for the dialogs shown by this model.
        /// </summary>
        Form MainForm { get; set; }
        /// <summary>
        /// Lets the user choose an available WLAN and returns the chosen connection.
        /// </summary>
        IL2WlanConnection ViewAvailableWlans(IL2WlanAvailableNetworkHandling wlanAvailableNetworkHandling, bool isGlobaleWifi);
        /// <summary>
        /// The delegate checks the entered password for the given SSID before the dialog closes.
        /// </summary>
        DialogResult EnterWifiPassword(string ssid, PasswordVerificationDelegate passwordVerificationDelegate);
        /// <summary>
        /// Opens help for the URL with the given navigator command and parameter.
        /// </summary>
        void ShowHelp(Control parent, String url, HelpNavigator command, Object param);

        /// <summary>
        /// Show Message Box.
        /// </summary>
        // ReSharper disable InconsistentNaming
        void DisplayMessage(string errorMessage);
        // ReSharper restore InconsistentNaming
        /// <summary>
        /// Show Message Box.
        /// </summary>
        /// <param name="message">Display text.</param>
        /// <param name="button1Text">Text for button1.</param>
        /// <param name="button2Text">Text for button2.</param>
        /// <returns>True if the button1 was pressed, otherwise false.</returns>
        // ReSharper disable InconsistentNaming
        bool DisplayErrorMessage(string message, string button1Text, string button2Text);
        // ReSharper restore InconsistentNaming
    }
}
