/*
 * Name and phone pair for the device phonebook, fixed at construction by private setters.
 * PhonebookManager.SaveContacts builds one from each data-layer entry before writing.
 */
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.Core.Internals.PhonebookManager
{
    internal class PhonebookEntry : IL1PhonebookEntry
    {
        #region IPhonebookEntry Members

        public string Name { get; private set; }

        public string Phone { get; private set; }

        #endregion

        #region Internals

        internal PhonebookEntry(string name, string phone)
        {
            Name = name;
            Phone = phone;
        }

        #endregion
    }
}
