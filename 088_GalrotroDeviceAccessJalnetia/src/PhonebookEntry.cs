/*
 * Read-only L1 phonebook entry holding only a name and a phone number. The internal constructor
 * sets both once and stores them as given, null included.
 */
using Galrotro.DeviceAccess.Contracts;


namespace Galrotro.DeviceAccess.Jalnetia
{
    internal class PhonebookEntry : IL1PhonebookEntry
    {
        internal PhonebookEntry(string name, string phone)
		{
		    this.Name = name;
		    this.Phone = phone;
		}
		
		public string Name
        {
            get;
            private set;
        }

        public string Phone
        {
            get;
            private set;
        }
    }
}
