/*
 * Contract for reading, saving and removing phonebook entries, where a ContactsOption value picks
 * the store or, with ReadAll, every store.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Galrotro.Data
{
    [ComVisible(false)]
    public interface IPhonebookHandler
    {
        List<PhonebookEntry> ReadContacts(ContactsOption option);

        void SaveContacts(ContactsOption option, List<PhonebookEntry> phonebookEntries);

        PhonebookData ReadPhonebookData();
        
        void RemoveContacts(ContactsOption option);
    }
}
