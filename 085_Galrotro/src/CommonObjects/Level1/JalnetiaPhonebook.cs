/*
 * Adapts phonebook operations to IJalnetiaPhonebook without doing them itself. Read, write and
 * delete each forward to the owning SdkHandling together with this wrapper, the storage, the range
 * or entries, and the caller's state object, and return at once. Results arrive later, when the
 * owner calls the matching Trigger method, which passes the entries and an IJalnetiaRequestResult
 * to subscribers through DelegateHandler.AsyncInvoke. Phonebook capabilities live in one
 * JalnetiaPhonebookData object created in the constructor and refreshed by Update.
 */
namespace CommonObjects.Level1
{
    using System;
    using System.Collections.Generic;
    using global::CommonObjects.Level0;
    using Galrotro.Jalnetia.Contracts;

    internal class JalnetiaPhonebook : IJalnetiaPhonebook
    {
        private readonly SdkHandling parent;
        /// <summary>
        /// Readonly and created once, so a caller holding PhonebookData keeps seeing current values
        /// after each Update.
        /// </summary>
        private readonly JalnetiaPhonebookData jalnetiaPhonebookData;

        /// <summary>
        /// Backing chains for the three completion events; each is null until the first handler
        /// subscribes.
        /// </summary>
        private JalnetiaActionWithResult<IList<IJalnetiaPhonebookEntry>> onReadEntries;
        private JalnetiaActionWithResult<IList<IJalnetiaPhonebookEntry>> onWriteEntries;
        private JalnetiaActionWithResult<IList<IJalnetiaPhonebookEntry>> onDeleteEntries;

        public IJalnetiaPhonebookData PhonebookData
        {
            get { return jalnetiaPhonebookData; }
        }

        /// <summary>
        /// Returns no result; the outcome is reported only through OnReadEntries. The range string
        /// is passed on unchanged, with no check here.
        /// </summary>
        public void ReadEntries(JalnetiaPhonebookStorage storage, string range, object state)
        {
            parent.PhonebookReadEntries(this, storage, range, state);
        }

        public void WriteEntries(JalnetiaPhonebookStorage storage, IList<IJalnetiaPhonebookEntry> entries, object state)
        {
            // The entries list is handed on as given; nothing here copies or validates it.
            parent.PhonebookWriteEntries(this, storage, entries, state);
        }

        public void DeleteEntries(JalnetiaPhonebookStorage storage, IList<IJalnetiaPhonebookEntry> entries, object state)
        {
            // As with writing, completion comes back only through OnDeleteEntries.
            parent.PhonebookDeleteEntries(this, storage, entries, state);
        }

        public event JalnetiaActionWithResult<IList<IJalnetiaPhonebookEntry>> OnReadEntries
        {
            // Delegate.Combine with a null chain returns value itself; removing the last handler
            // sets the field back to null.
            add { onReadEntries = (JalnetiaActionWithResult<IList<IJalnetiaPhonebookEntry>>)Delegate.Combine(onReadEntries, value); }
            remove { onReadEntries = (JalnetiaActionWithResult<IList<IJalnetiaPhonebookEntry>>)Delegate.Remove(onReadEntries, value); }
        }

        public event JalnetiaActionWithResult<IList<IJalnetiaPhonebookEntry>> OnWriteEntries
        {
            add { onWriteEntries = (JalnetiaActionWithResult<IList<IJalnetiaPhonebookEntry>>)Delegate.Combine(onWriteEntries, value); }
            remove { onWriteEntries = (JalnetiaActionWithResult<IList<IJalnetiaPhonebookEntry>>)Delegate.Remove(onWriteEntries, value); }
        }

        public event JalnetiaActionWithResult<IList<IJalnetiaPhonebookEntry>> OnDeleteEntries
        {
            add { onDeleteEntries = (JalnetiaActionWithResult<IList<IJalnetiaPhonebookEntry>>)Delegate.Combine(onDeleteEntries, value); }
            remove { onDeleteEntries = (JalnetiaActionWithResult<IList<IJalnetiaPhonebookEntry>>)Delegate.Remove(onDeleteEntries, value); }
        }

        /// <summary>
        /// Only the data wrapper is refreshed. The same JalnetiaPhonebookData instance stays exposed
        /// through PhonebookData.
        /// </summary>
        internal void Update(Phonebook phonebook)
        {
            jalnetiaPhonebookData.Update(phonebook);
        }

        internal void TriggerOnDeleteEntries(IList<IJalnetiaPhonebookEntry> deletedEntries, IJalnetiaRequestResult result)
        {
            // The handler receives the entries first and the request result second, matching the
            // JalnetiaActionWithResult signature.
            DelegateHandler.AsyncInvoke(onDeleteEntries, deletedEntries, result);
        }

        internal void TriggerOnReadEntries(IList<IJalnetiaPhonebookEntry> readEntries, IJalnetiaRequestResult result)
        {
            DelegateHandler.AsyncInvoke(onReadEntries, readEntries, result);
        }

        internal void TriggerOnWriteEntries(IList<IJalnetiaPhonebookEntry> writtenEntries, IJalnetiaRequestResult result)
        {
            DelegateHandler.AsyncInvoke(onWriteEntries, writtenEntries, result);
        }

        internal JalnetiaPhonebook(SdkHandling parent, Phonebook phonebook)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            this.parent = parent;
            // The data object is built from the same phonebook that Update then sets again, so a
            // null phonebook fails in the JalnetiaPhonebookData constructor first.
            this.jalnetiaPhonebookData = new JalnetiaPhonebookData(phonebook);
            // Passes the same phonebook to the data object a second time; no other state is
            // refreshed.
            Update(phonebook);
        }
    }
}
