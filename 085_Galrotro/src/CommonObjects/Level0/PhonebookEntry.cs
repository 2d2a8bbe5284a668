/*
 * One phonebook record with name, number and index; the strings start empty and the index starts
 * at zero.
 */
using System;
using Galrotro.Jalnetia.Contracts;

namespace CommonObjects.Level0
{
	internal class PhonebookEntry : IJalnetiaPhonebookEntry
	{
		public String Name { get; set; }
		public String Phone { get; set; }
		public Int32 Index { get; set; }

		internal PhonebookEntry()
		{
			this.Index = 0;
			this.Name = String.Empty;
			this.Phone = String.Empty;
		}
	}
}
