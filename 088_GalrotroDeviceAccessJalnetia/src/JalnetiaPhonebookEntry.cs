/*
 * Mutable Jalnetia phonebook entry holding a name, a phone number and an index. It can be filled
 * by the full constructor, or built empty and filled later through the public setters.
 */
using System;
using Galrotro.Jalnetia.Contracts;


namespace Galrotro.DeviceAccess.Jalnetia
{
    internal class JalnetiaPhonebookEntry : IJalnetiaPhonebookEntry
    {
        internal JalnetiaPhonebookEntry()
        { }

        internal JalnetiaPhonebookEntry(string name, string phone, int index)
		{
		    Name = name;
		    Phone = phone;
		    Index = index;
		}
		
		public int Index
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string Phone
        {
            get;
            set;
        }

        /// <summary>
        /// A null Name or Phone formats as empty, so a default-constructed entry gives
        /// Name:;Phone:;Index:0.
        /// </summary>
        public override string ToString()
        {
            var info = string.Format("Name:{0};Phone:{1};Index:{2}",
                Name, Phone, Index.ToString());

            return info;
        }
    }
}
