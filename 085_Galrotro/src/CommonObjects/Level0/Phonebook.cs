/*
 * Phonebook capabilities: a fixed list instance of per-storage details, the supported storage
 * (starting at Sim), and a Unicode flag that starts false.
 */
using System;
using System.Collections.Generic;
using Galrotro.Jalnetia.Contracts;

namespace CommonObjects.Level0
{
	internal class Phonebook
	{
		internal List<PhonebookStorageDetails> StorageDetails { get; private set; }
		internal JalnetiaPhonebookStorage SupportedStorage { get; set; }
		internal Boolean PhonebookSupportsUnicode { get; set; }

		internal Phonebook()
		{
			this.PhonebookSupportsUnicode = false;
			this.StorageDetails = new List<PhonebookStorageDetails>();
			this.SupportedStorage = JalnetiaPhonebookStorage.Sim;
		}
	}
}
