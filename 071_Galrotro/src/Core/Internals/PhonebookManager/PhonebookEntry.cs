/*
 * Immutable name and phone pair; values are set once by the internal constructor and exposed
 * read-only.
 */
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.Core.Internals.PhonebookManager
{
    internal class PhonebookEntry : IL1PhonebookEntry
    {
        public string Name
        {
            get; private set;
        }

        public string Phone
        {
            get; private set;
        }

        internal PhonebookEntry(string name, string phone)
        {
            Name = name;
            Phone = phone;
        }
    }
}
