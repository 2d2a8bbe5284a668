/*
 * Phonebook requests and their results pass through here in both directions. DeleteEntries,
 * ReadEntries and WriteEntries go to one of two helpers, which confirm under the lock that the
 * caller is the current wrapper. The helpers then log and check the parameters outside the lock
 * and queue the matching event's delegate with PerformThreadOperation. The Trigger methods report
 * results back to the wrapper, together with a copy of whatever entry list SetPhonebookEntries
 * stored last. Call SetPhonebookEntries before the Trigger call so the callback carries the
 * entries that belong to it. SetObject creates, updates or drops the wrapper as the underlying
 * phonebook appears, changes or disappears.
 */
using System;
using System.Collections.Generic;
using Galrotro.Jalnetia.Contracts;
using CommonObjects.Level0;

namespace CommonObjects.Level1
{
    /// <summary>
    /// Sits between the raw device phonebook and the JalnetiaPhonebook wrapper handed to callers. It
    /// checks that requests come from the current wrapper, queues them as background work and
    /// routes results back to that wrapper. State shared by request, update and callback threads is
    /// guarded by informationLock.
    /// </summary>
    internal class PhonebookParent
    {
        /// <summary>
        /// Module tag passed to every log call in this class.
        /// </summary>
        private const string ModuleName = "JalnetiaPhonebook";

        private readonly SdkHandling parent;
        private readonly object informationLock;
        /// <summary>
        /// Filled only by SetPhonebookEntries and copied into each callback; it is never handed out
        /// directly.
        /// </summary>
        private readonly List<PhonebookEntry> phonebookEntries;

        /// <summary>
        /// Null until SetObject receives a non-null phonebook. Its identity is what IsCorrectChild
        /// compares against.
        /// </summary>
        private JalnetiaPhonebook jalnetiaPhonebook;
        private Phonebook phonebook;

        /// <summary>
        /// Each event's current delegate value is read when a request is made and queued with it,
        /// so handlers subscribed after that call do not run for that request.
        /// </summary>
        internal event SdkAction<JalnetiaPhonebookStorage, IList<IJalnetiaPhonebookEntry>, object> DeleteEntriesCalled;
        internal event SdkAction<JalnetiaPhonebookStorage, string, object> ReadEntriesCalled;
        internal event SdkAction<JalnetiaPhonebookStorage, IList<IJalnetiaPhonebookEntry>, object> WriteEntriesCalled;

        internal PhonebookParent(SdkHandling parent)
        {
            if(parent == null) throw new ArgumentNullException("parent");

            this.parent = parent;
            informationLock = new object();
            phonebookEntries = new List<PhonebookEntry>();
            jalnetiaPhonebook = null;
            phonebook = null;
        }

        internal void DeleteEntries(JalnetiaPhonebook child, JalnetiaPhonebookStorage storage, IList<IJalnetiaPhonebookEntry> entries, object state)
        {
            FunctionWithStorageAndEntriesAndState(child, storage, entries, state, "DeleteEntries", FunctionType.PhonebookDeleteEntries, DeleteEntriesCalled);
        }

        internal void ReadEntries(JalnetiaPhonebook child, JalnetiaPhonebookStorage storage, string range, object state)
        {
            FunctionWithStorageAndRangeAndState(child, storage, range, state, "ReadEntries", FunctionType.PhonebookReadEntries, ReadEntriesCalled);
        }

        internal void WriteEntries(JalnetiaPhonebook child, JalnetiaPhonebookStorage storage, IList<IJalnetiaPhonebookEntry> entries, object state)
        {
            FunctionWithStorageAndEntriesAndState(child, storage, entries, state, "WriteEntries", FunctionType.PhonebookWriteEntries, WriteEntriesCalled);
        }

        internal void TriggerOnDeleteEntries(object state, JalnetiaError error)
        {
            TriggerCallbackWithEntriesAndResult(state, error, "OnDeleteEntries", CallbackType.PhonebookOnDeleteEntries);
        }

        internal void TriggerOnReadEntries(object state, JalnetiaError error)
        {
            TriggerCallbackWithEntriesAndResult(state, error, "OnReadEntries", CallbackType.PhonebookOnReadEntries);
        }

        internal void TriggerOnWriteEntries(object state, JalnetiaError error)
        {
            TriggerCallbackWithEntriesAndResult(state, error, "OnWriteEntries", CallbackType.PhonebookOnWriteEntries);
        }

        internal void SetPhonebookEntries(IEnumerable<PhonebookEntry> phonebookEntries)
        {
            lock(informationLock)
            {
                // Clearing first means a null argument leaves the list empty rather than keeping
                // the previous entries.
                this.phonebookEntries.Clear();
                if (phonebookEntries != null)
                {
                    this.phonebookEntries.AddRange(phonebookEntries);
                }
            }
        }

        internal void SetObject(Phonebook phonebook)
        {
            lock(informationLock)
            {
                this.phonebook = phonebook;

                // Example cases: with no wrapper and a new phonebook, a wrapper is created. With a
                // wrapper and a null phonebook, it is dropped. With both present, the same wrapper
                // is updated. With neither present, nothing happens. Creating a new wrapper makes
                // any older wrapper instance fail IsCorrectChild from then on.
                if (!IsCorrectJalnetiaObject() && this.phonebook != null)
                {
                    jalnetiaPhonebook = new JalnetiaPhonebook(parent, this.phonebook);
                }
                else if (IsCorrectJalnetiaObject() && this.phonebook == null)
                {
                    jalnetiaPhonebook = null;
                }
                else if (this.phonebook != null)
                {
                    // Updating in place keeps the wrapper instance that callers already hold valid
                    // for IsCorrectChild.
                    jalnetiaPhonebook.Update(this.phonebook);
                }
            }
        }

        internal JalnetiaPhonebook GetObject()
        {
            lock(informationLock)
            {
                return jalnetiaPhonebook;
            }
        }

        private bool IsCorrectJalnetiaObject()
        {
            return !(jalnetiaPhonebook == null);
        }

        /// <summary>
        /// Returns false for a null child, when no wrapper exists, or for a wrapper other than the
        /// current one, such as one replaced by SetObject.
        /// </summary>
        private bool IsCorrectChild(JalnetiaPhonebook child)
        {
            if (child == null || !IsCorrectJalnetiaObject()) return false;
            return (jalnetiaPhonebook == child);
        }

        private void FunctionWithStorageAndEntriesAndState(JalnetiaPhonebook child, JalnetiaPhonebookStorage storage, IList<IJalnetiaPhonebookEntry> entries, object state, string functionName, FunctionType functionType, Delegate threadFunction)
        {
            lock(informationLock)
            {
                // Only this check is done under the lock. Logging, checking and queuing below run
                // without it.
                if(!IsCorrectChild(child))
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);
                    return;
                }
            }

            // The entry list is converted once here and used only for the log line.
            string entriesString = SdkConvert.ToString(entries);
            string stateString = SdkConvert.StateToString(state);
            ParentFunctions.LogParameters(ModuleName, functionName, "storage={0}; entries={1}; state={2}", storage, entriesString, stateString);

            // These checks run after the parameters are logged, so the log line is written even
            // for a request that then fails a check.
            FunctionParameterChecker.CheckState(state);
            FunctionParameterChecker.CheckPhonebookStorage(storage);
            FunctionParameterChecker.CheckPhonebookEntries(entries);

            ParentFunctions.PerformThreadOperation(functionType, threadFunction, storage, entries, state);
        }

        private void FunctionWithStorageAndRangeAndState(JalnetiaPhonebook child, JalnetiaPhonebookStorage storage, string range, object state, string functionName, FunctionType functionType, Delegate threadFunction)
        {
            lock(informationLock)
            {
                if(!IsCorrectChild(child))
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);
                    return;
                }
            }

            string stateString = SdkConvert.StateToString(state);
            // The range string is logged as given, before CheckPhonebookRange sees it.
            ParentFunctions.LogParameters(ModuleName, functionName, "storage={0}; range={1}; state={2}", storage, range, stateString);

            FunctionParameterChecker.CheckState(state);
            FunctionParameterChecker.CheckPhonebookStorage(storage);
            FunctionParameterChecker.CheckPhonebookRange(range);

            ParentFunctions.PerformThreadOperation(functionType, threadFunction, storage, range, state);
        }

        private void TriggerCallbackWithEntriesAndResult(object state, JalnetiaError error, string functionName, CallbackType callbackType)
        {
            // The result wraps the caller's state object together with the error, and is built
            // before the lock is taken.
            JalnetiaRequestResult requestResult = new JalnetiaRequestResult(state, error);

            lock(informationLock)
            {
                // With no wrapper there is nobody to notify, so the result is logged as invalid
                // and dropped.
                if (!IsCorrectJalnetiaObject())
                {
                    ParentFunctions.LogInvalidObject(ModuleName, functionName);
                    return;
                }

                // The wrapper receives its own list, so a later SetPhonebookEntries call that
                // clears the stored list does not change entries already reported.
                List<IJalnetiaPhonebookEntry> jalnetiaPhonebookEntries = new List<IJalnetiaPhonebookEntry>();
                foreach (PhonebookEntry phonebookEntry in phonebookEntries)
                {
                    jalnetiaPhonebookEntries.Add(phonebookEntry);
                }

                bool correctParameters = CallbackParameterChecker.IsCorrectRequestResult(requestResult) && CallbackParameterChecker.IsCorrectPhonebookEntryList(jalnetiaPhonebookEntries);
                // If the parameter checks fail, the method returns without logging and without
                // notifying the wrapper.
                if (!correctParameters) return;

                string entriesString = SdkConvert.ToString(jalnetiaPhonebookEntries);
                string resultString = SdkConvert.ToString(requestResult);
                ParentFunctions.LogParameters(ModuleName, functionName, "phonebookEntries={0}; result={1}", entriesString, resultString);

                // The wrapper's trigger runs while informationLock is held. Other threads calling
                // SetObject or SetPhonebookEntries wait until it returns. Calls made back into
                // this object from the same thread still enter, because C# locks are reentrant.
                switch (callbackType)
                {
                    case CallbackType.PhonebookOnDeleteEntries:
                        jalnetiaPhonebook.TriggerOnDeleteEntries(jalnetiaPhonebookEntries, requestResult);
                        break;

                    case CallbackType.PhonebookOnReadEntries:
                        jalnetiaPhonebook.TriggerOnReadEntries(jalnetiaPhonebookEntries, requestResult);
                        break;

                    case CallbackType.PhonebookOnWriteEntries:
                        jalnetiaPhonebook.TriggerOnWriteEntries(jalnetiaPhonebookEntries, requestResult);
                        break;

                    // Reached for any callback type other than the three phonebook ones; it is
                    // logged and no wrapper method is called.
                    default:
                        ParentFunctions.LogInvalidCallbackType(ModuleName, functionName, callbackType);
                        break;
                }
            }
        }
    }
}
