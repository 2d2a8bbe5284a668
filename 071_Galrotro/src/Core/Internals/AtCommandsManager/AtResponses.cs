namespace Galrotro.Core.Internals.AtCommandsManager
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// Class to hold a queue with AT responses received from L0 by a particular event.
    /// Until responses are obtained the queue is empty.
    /// Maximal number of stored responses is bounded.
    /// </summary>
    internal class AtResponses
    {
        #region Data

        private const int MaxEntries = 50;
        private readonly Queue<string> atResponses;
        private readonly DateTime created;
        internal string Id { get; private set; }

        #endregion

        #region Construction/destruction

        internal AtResponses(string id)
        {
            Id = id;
            this.atResponses = new Queue<string>(MaxEntries);
            this.created = DateTime.Now;
        }

        #endregion

        #region Public methods

        internal void Add(string data)
        {
            this.atResponses.Enqueue(data);
            // The limit is checked after adding, so at most MaxEntries - 1 responses are kept; the
            // oldest ones are dropped first.
            if (this.atResponses.Count >= MaxEntries)
            {
                // Not enough space anymore -> remove oldest
                this.atResponses.Dequeue();
            }
        }

        #endregion

        #region Public properties

        internal string[] Content
        {
            // Reading drains the queue, so each response is returned only once; a second read
            // right after gives an empty array.
            get
            {
                string[] result = this.atResponses.ToArray();
                this.atResponses.Clear();
                return result;
            }
        }

        #endregion

        #region Overrides

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(64);
            sb.Append("ID=").Append(this.Id).Append(" ").AppendLine(this.created.ToString());
            foreach (string entry in this.atResponses)
            {
                sb.Append("->").AppendLine(entry);
            }
            return sb.ToString();
        }

        #endregion
    }
}
