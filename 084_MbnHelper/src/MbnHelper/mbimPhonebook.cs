using System;
using System.Collections.Generic;
using MbnApi;

namespace MbnHelper
{
    class mbimPhonebook
    {
        /// <summary>
        /// These static request IDs belong to the type rather than to the singleton.
        /// </summary>
        internal static uint StoredReadPbEntriesReqId { get; set; }
        internal static uint StoredWritePbEntriesReqId { get; set; }
        internal static uint StoredDeletePbEntriesReqId { get; set; }

        /// <summary>
        /// Limits set only through UpdatePbConfigData; they stay 0 until configuration arrives.
        /// </summary>
        internal static uint MaxNumLength { get; private set; }
        internal static uint MaxNameLength { get; private set; }

        #region singleton
        // For the singleton creation
        private static readonly object singletonLock = new object();

        // the singleton object that will be created
        private static mbimPhonebook singleton = null;

        /// <summary>
        /// public function to get a singleton object
        /// </summary>
        /// <returns></returns>
        public static mbimPhonebook GetObject()
        {
            lock (singletonLock)
            {
                // if the singleton hasn't been created yet,
                // then create it
                if (singleton == null)
                {
                    singleton = new mbimPhonebook();
                }

                return singleton;
            }
        }
        #endregion

        /// <summary>
        /// Splits entries using | as the separator. The first entry is returned,
        /// and the stored entries string now doesn't include the same returned string
        /// </summary>
        /// <param name="entries">Stored string of readEntries</param>
        /// <returns>First entry</returns>
        internal static string GetNextStoredEntry(ref string entries)
        {
            string retString = string.Empty;
            // Throws on a null string.
            int cutChar = entries.IndexOf("|");
            if(cutChar == -1)
            {
                // only one entry left
                retString = entries;
                // With no separator, the whole rest is the last entry and the string becomes
                // empty.
                entries = string.Empty;
                return retString;
            }

            if((cutChar >= 0) && (cutChar < entries.Length))
            { 
                retString = entries.Substring(0, cutChar);
                // Only the text before the separator is removed, so the remaining string still
                // starts with "|". For example, "a|b" returns "a" and leaves "|b". Callers must
                // strip it, for instance with RemoveOutsideOr, or the next call returns an empty
                // entry.
                entries = entries.Remove(0, cutChar);
                return retString;
            }
            // Not reachable, because IndexOf returns -1 or an index inside the string.
            return "GetNextStoredEntry:i=" + cutChar + "length=" + entries.Length;
        }

        // sometimes there are beaks before or after the | separator
        internal static void RemoveOutsideOr(ref string entries)
        {
            // Strips every leading and trailing '|', for example "||a|b|" becomes "a|b".
            // Separators inside the string are kept.
            while(entries.StartsWith("|"))
            {
                entries = entries.Remove(0, 1);
            }

            while(entries.EndsWith("|"))
            {
                entries = entries.Remove(entries.Length - 1, 1);
            }
        }


        internal static void UpdatePbConfigData(uint maxNumLength, uint maxNameLength)
        {
            MaxNumLength = maxNumLength;
            MaxNameLength = maxNameLength;
        }
    }
}
