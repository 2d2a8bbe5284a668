/*
 * Implements IPhonebookHandler without any storage: reads return a new empty list or a new
 * PhonebookData, and save and remove ignore their arguments.
 */
using System.Collections.Generic;

using Galrotro.Data;

namespace Galrotro.Core.Remoting
{
    public sealed class PhonebookHandler : IPhonebookHandler
    {
        public PhonebookHandler()
        {            
        }

        public List<PhonebookEntry> ReadContacts(ContactsOption option)
        {
            // A fresh list is built on each call, so the result is empty but never null.
            List<PhonebookEntry> list = new List<PhonebookEntry>();

            return list;
        }

        public void SaveContacts(ContactsOption option, List<PhonebookEntry> phonebookEntries)
        {
        }

        public PhonebookData ReadPhonebookData()
        {
            PhonebookData data = new PhonebookData();

            return data;
        }

        public void RemoveContacts(ContactsOption option)
        {
        }
    }
}
