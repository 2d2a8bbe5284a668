using System;
using System.Collections.Generic;

namespace Galrotro.SmsContactManager
{
    /// <summary>
    /// Facade over DatabaseFunctions for the contact list of the SMS store; reached through
    /// SmsContactAccessor.ListContact once the store is open.
    /// </summary>
    public sealed class ContactList
    {
        /// <summary> Returns all contacts, ordered by display name </summary>
        public List<Contact> ReadContactList()
        {
            return DatabaseFunctions.ReadContactList();
        }

        /// <summary>
        /// Returns the display name of the contact with this phone number (also in its national or
        /// international form), or the phone number itself when no contact has it.
        /// </summary>
        /// <param name="phone">Phone number</param>
        public string GetNameOfPhone(string phone)
        {
            return DatabaseFunctions.GetNameOfPhone(phone);
        }
    }
}
