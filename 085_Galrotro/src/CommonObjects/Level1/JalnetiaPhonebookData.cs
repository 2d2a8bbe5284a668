/*
 * Exposes a Phonebook's supported storage, storage details and Unicode flag through
 * IJalnetiaPhonebookData, reading from whichever Phonebook Update set last. The constructor goes
 * through Update, so the field is not null after construction.
 */
namespace CommonObjects.Level1
{
    using System;
    using System.Collections.Generic;
    using global::CommonObjects.Level0;
    using Galrotro.Jalnetia.Contracts;

    internal class JalnetiaPhonebookData : IJalnetiaPhonebookData
    {
        private Phonebook phonebook;

        public JalnetiaPhonebookStorage SupportedStorage
        {
            get { return phonebook.SupportedStorage; }
        }

        public IList<IJalnetiaPhonebookStorageDetails> StorageDetails
        {
            get
            {
                // A new list is built on each read, so changes a caller makes to it do not reach
                // the phonebook.
                var result = new List<IJalnetiaPhonebookStorageDetails>();
                // The foreach casts each element to PhonebookStorageDetails; any other element
                // type throws InvalidCastException.
                foreach (PhonebookStorageDetails storageDetails in phonebook.StorageDetails)
                {
                    result.Add(storageDetails);
                }
                return result;
            }
        }

        public bool PhonebookSupportsUnicode
        {
            get { return phonebook.PhonebookSupportsUnicode; }
        }

        internal void Update(Phonebook phonebook)
        {
            if (phonebook == null)
            {
                throw new ArgumentNullException("phonebook");
            }

            this.phonebook = phonebook;
        }

        internal JalnetiaPhonebookData(Phonebook phonebook)
        {
            Update(phonebook);
        }
    }
}
