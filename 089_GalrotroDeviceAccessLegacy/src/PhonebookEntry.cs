/*
 * Holds a name and phone pair behind IL1PhonebookEntry; the internal constructor sets both once
 * and stores them unchecked.
 */
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Legacy
{
    internal class PhonebookEntry : IL1PhonebookEntry
    {
        public string Name { get; private set; }
        public string Phone { get; private set; }

        internal PhonebookEntry(string name, string phone)
        {
            Name = name;
            Phone = phone;
        }
    }
}
