/*
 * Capacity figures for a single phonebook storage. Every counter starts at zero and the type
 * starts at Sim; Phonebook.StorageDetails keeps a list of these.
 */
using System;
using Galrotro.Jalnetia.Contracts;

namespace CommonObjects.Level0
{
	internal class PhonebookStorageDetails : IJalnetiaPhonebookStorageDetails
	{
		public JalnetiaPhonebookStorage StorageType { get; set; }
		public Int32 FreeEntriesCapacity { get; set; }
		public Int32 MaxEntryNameLength { get; set; }
		public Int32 MaxEntryNumberLength { get; set; }
		public Int32 NumberEntriesUsed { get; set; }

		internal PhonebookStorageDetails()
		{
			this.FreeEntriesCapacity = 0;
			this.MaxEntryNameLength = 0;
			this.MaxEntryNumberLength = 0;
			this.NumberEntriesUsed = 0;
			this.StorageType = JalnetiaPhonebookStorage.Sim;
		}
	}
}
