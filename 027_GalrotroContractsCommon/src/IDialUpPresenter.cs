/*
 * Presenter contract for dial-up entries. It exposes the current entry's name, device, phone
 * number parts and country id, and the IL1DialUpHandler it works with. It shows add, edit and main
 * dialogs, deletes entries, and controls the VPN client. ProfileAdded carries no arguments, while
 * ProfileEdited and ProfileDeleted each carry a string.
 */
using System;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.Contracts.Common
{
    public interface IDialUpPresenter
    {
        event MisaliaAction ProfileAdded;

        event Action<string> ProfileEdited;

        event Action<string> ProfileDeleted;

        string DialupName { get; }

        string DialupDevice { get; }

        string DialupPhoneNumber { get; }

        string DialupPhoneAreaCode { get; }

        string DialupPhonePrefix { get; }

        string DialupCountryId { get; }

        IL1DialUpHandler RasApi { get; }

        void InitializeData();

        void DisplayAddDialog(Form owner);

        void DisplayEditDialog(string entryName, Form owner);

        void DeleteProfile(string entryName);

        DialogResult ShowDialog(Form owner);

        void DisconnectVpnClient();

        void ConnectToVpnClient();

        /// <summary>
        /// Dials the entry with the given name and returns a bool result.
        /// </summary>
        bool ConnectDialUp(string entryName);
    }
}
