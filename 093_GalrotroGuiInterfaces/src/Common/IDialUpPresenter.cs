using System;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.Gui.Interfaces.Common
{
    /// <summary>
    /// Manages dial-up entries, by entry name, and their VPN link.
    /// </summary>
    public interface IDialUpPresenter
    {
        /// <summary>
        /// Edit and delete are raised with the entry name.
        /// </summary>
        event Action ProfileAdded;
        event Action<string> ProfileEdited;
        event Action<string> ProfileDeleted;

        /// <summary>
        /// Gets the DialUp name.
        /// </summary>
        string DialupName { get; }

        /// <summary>
        /// Gets the DialUp device.
        /// </summary>
        string DialupDevice { get; }

        /// <summary>
        /// Gets the DialUp phone number.
        /// </summary>
        string DialupPhoneNumber { get; }

        /// <summary>
        /// Gets the DialUp phone area code.
        /// </summary>
        string DialupPhoneAreaCode { get; }

        /// <summary>
        /// Gets the DialUp phone phone prefix.
        /// </summary>
        string DialupPhonePrefix { get; }

        /// <summary>
        /// Gets the country ID of the actual connection.
        /// </summary>
        string DialupCountryId { get; }

        /// <summary>
        /// Gets the initialized RAS API.
        /// </summary>
        IL1DialUpHandler RasApi { get; }

        /// <summary>
        /// Loads the data before the dial-up entries are shown.
        /// </summary>
        void InitializeData();
        void DisplayAddDialog(System.Windows.Forms.Form owner);
        void DisplayEditDialog(string entryName, System.Windows.Forms.Form owner);
        void DeleteProfile(string entryName);
        System.Windows.Forms.DialogResult ShowDialog(System.Windows.Forms.Form owner);
        void DisconnectVpnClient();
        void ConnectToVpnClient();
        /// <summary>
        /// The result reports whether the dial-up call was started.
        /// </summary>
        bool ConnectDialUp(string entryName);
    }
}
