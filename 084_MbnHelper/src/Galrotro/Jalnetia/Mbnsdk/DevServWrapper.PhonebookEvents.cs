/*
 * Declares the static events that report phonebook read, write and delete results, and the lists
 * that hold the caller's entries for a write or delete until the device replies.
 */
namespace Galrotro.Jalnetia.Mbnsdk
{
    using System.Collections.Generic;
    using Galrotro.Jalnetia.Contracts;

    using MbnHelper;

    internal partial class DevServWrapper
    {
#region Read Entries
        internal static event JalnetiaActionWithResult<IList<IJalnetiaPhonebookEntry>> OnReadEntries;
#endregion

#region Write Entries
        internal static event JalnetiaActionWithResult<IList<IJalnetiaPhonebookEntry>> OnWriteEntries;
        private List<IJalnetiaPhonebookEntry> pbWriteList;
#endregion

#region Delete Entries
        internal static event JalnetiaActionWithResult<IList<IJalnetiaPhonebookEntry>> OnDeleteEntries;
        private List<IJalnetiaPhonebookEntry> pbDeleteList;
#endregion
    }
}
