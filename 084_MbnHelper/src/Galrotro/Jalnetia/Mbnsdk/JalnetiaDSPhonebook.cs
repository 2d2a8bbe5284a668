/*
 * Adapts the phonebook contract to a DevServWrapper for one device id. Each request method checks
 * its arguments, then forwards them along with the stored device id. Results arrive later through
 * the matching event. The events pass straight through to static events on DevServWrapper, so a
 * handler added through any instance receives results from every instance. PhonebookData is read
 * from the wrapper on each access.
 */
using System;
using System.Collections.Generic;
using Galrotro.Jalnetia.Contracts;
using System.Diagnostics;

namespace Galrotro.Jalnetia.Mbnsdk
{
    internal class JalnetiaDSPhonebook : IJalnetiaPhonebook
    {
        private DevServWrapper dsWrapper;
        private string deviceId;

        /// <summary>
        /// Keeps the wrapper and the device id that every forwarded call carries; neither is
        /// checked for null here.
        /// </summary>
        internal JalnetiaDSPhonebook(DevServWrapper wrapper, string deviceId)
        {
            dsWrapper = wrapper;
            this.deviceId = deviceId;
            JalnetiaRequestResult result = new JalnetiaRequestResult();
        }

        #region IJalnetiaPhonebook Members

        /// <summary>
        /// Parses range as empty, "start" or "start-end" into positive bounds and asks the wrapper
        /// for that span; an empty range is forwarded with start and end both 0. Example: "3-7"
        /// gives 3 and 7, "3" gives 3 and 3, "-3" also gives 3 and 3, while "3-", "7-3", "0" and
        /// "1-2-3" throw ArgumentException.
        /// </summary>
        public void ReadEntries(JalnetiaPhonebookStorage storage, string range, object state)
        {
            JalnetiaLogger.Log(TraceLevel.Info, "Enter JalnetiaDSPhonebook.ReadEntries");
            if (range == null)
            {
                throw new ArgumentNullException("range");
            }

            if (state == null)
            {
                throw new ArgumentNullException("state");
            }

            int start = 0;
            int end = 0;

            if (!String.IsNullOrEmpty(range))
            {
                int firstSeparator = range.IndexOf('-');
                int lastSeparator = range.LastIndexOf('-');
                string[] rangeValues = range.Split(
                    new char[] { '-', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                // Spaces split values just as '-' does, so "3 7" passes as 3 to 7. A single value
                // with a '-' after its first character, such as "3-", is rejected, but a leading
                // '-' is not.
                if (firstSeparator != lastSeparator || rangeValues.Length == 0 ||
                    rangeValues.Length > 2 || !Int32.TryParse(rangeValues[0], out start) || start <= 0 ||
                    (rangeValues.Length == 1 && firstSeparator > 0) ||
                    (rangeValues.Length == 2 && (!Int32.TryParse(rangeValues[1], out end) || end < start)))
                {
                    throw new System.ArgumentException("range");
                }

                // Only a single value leaves end at 0, because two values require end >= start >=
                // 1.
                if (end == 0)
                {
                    end = start;
                }
            }
            dsWrapper.ReadEntries(deviceId, storage, start, end, state);
        }

        /// <summary>
        /// Adding a handler here attaches it to a static event shared by all instances, and it
        /// stays attached until removed through any instance.
        /// </summary>
        public event JalnetiaActionWithResult<IList<IJalnetiaPhonebookEntry>> OnReadEntries
        {
            add { DevServWrapper.OnReadEntries += value; }
            remove { DevServWrapper.OnReadEntries -= value; }
        }

        public void WriteEntries(JalnetiaPhonebookStorage storage, IList<IJalnetiaPhonebookEntry> entries, object state)
        {
            if (entries == null)
            {
                throw new ArgumentNullException("entries");
            }

            if (state == null)
            {
                throw new ArgumentNullException("state");
            }
            JalnetiaLogger.Log(TraceLevel.Info, "JalnetiaDSPhonebook.WriteEntries, about to call dsWrapper");
            dsWrapper.WritePhonebookEntries(deviceId, entries, state);
        }

        public event JalnetiaActionWithResult<IList<IJalnetiaPhonebookEntry>> OnWriteEntries
        {
            add { DevServWrapper.OnWriteEntries += value; }
            remove { DevServWrapper.OnWriteEntries -= value; }
        }

        public void DeleteEntries(JalnetiaPhonebookStorage storage, IList<IJalnetiaPhonebookEntry> entries, object state)
        {
            if (entries == null)
            {
                throw new ArgumentNullException("entries");
            }

            if (state == null)
            {
                throw new ArgumentNullException("state");
            }
            // A List is passed as is; any other IList implementation is copied into a new List.
            dsWrapper.DeletePhonebookEntries(deviceId, entries as List<IJalnetiaPhonebookEntry> ?? new List<IJalnetiaPhonebookEntry>(entries), state);
        }

        public event JalnetiaActionWithResult<IList<IJalnetiaPhonebookEntry>> OnDeleteEntries
        {
            add { DevServWrapper.OnDeleteEntries += value; }
            remove { DevServWrapper.OnDeleteEntries -= value; }
        }

        /// <summary>
        /// The log line and the return read the wrapper property separately; a null value is logged
        /// as NULL and returned as null.
        /// </summary>
        public IJalnetiaPhonebookData PhonebookData
        {
            get
            {
                JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:PhonebookData=" + (dsWrapper.PhonebookData==null ? "NULL" : dsWrapper.PhonebookData.ToString()));
                return dsWrapper.PhonebookData;
            }
        }

        #endregion
    }
}
