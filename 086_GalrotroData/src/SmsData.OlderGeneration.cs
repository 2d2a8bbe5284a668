/*
 * Holds SMS storage counters: a message capacity, a sort order setting, and the inbox, new, outbox
 * and drafts counts, as returned by ISmsHandler.ReadSmsData. Each value is a plain Int32 property,
 * and the constructor sets all six to 0, so a fresh instance describes an empty store.
 */
using System;
using System.Runtime.InteropServices;

namespace Galrotro.Data
{
    [Serializable, ComVisible(false)]
    public sealed class SmsData
    {
        #region Data
        private Int32 maxMessages;
        public Int32 MaxMessages
        {
            get { return maxMessages; }
            set { maxMessages = value; }
        }

        private Int32 sortOrder;
        public Int32 SortOrder
        {
            get { return sortOrder; }
            set { sortOrder = value; }
        }

        private Int32 inboxCount;
        public Int32 InboxCount
        {
            get { return inboxCount; }
            set { inboxCount = value; }
        }

        /// <summary>
        /// Kept separately from InboxCount; nothing in this class ties the two counts together, so
        /// whoever fills the object keeps them consistent.
        /// </summary>
        private Int32 newMessageCount;
        public Int32 NewMessageCount
        {
            get { return newMessageCount; }
            set { newMessageCount = value; }
        }

        private Int32 outboxCount;
        public Int32 OutboxCount
        {
            get { return outboxCount; }
            set { outboxCount = value; }
        }

        private Int32 draftsCount;
        public Int32 DraftsCount
        {
            get { return draftsCount; }
            set { draftsCount = value; }
        }
        #endregion

        public SmsData()
        {
            this.MaxMessages = 0;
            this.SortOrder = 0;
            this.InboxCount = 0;
            this.NewMessageCount = 0;
            this.OutboxCount = 0;
            this.DraftsCount = 0;
        }
    }
}
