using System;
using System.Collections.Generic;
using System.Text;


namespace Galrotro.Core.Internals.AtCommandsManager
{
    /// <summary>
    /// A bounded buffer of monitored command lines for one reader, drained on every read.
    /// </summary>
    internal class AtResponses
    {
        private const Int32 MaxEntries = 50;

        private readonly Queue<String> atResponses;

        private readonly DateTime created;

        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <value>The id.</value>
        internal String Id { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AtResponses"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        internal AtResponses(String id)
        {
            this.Id = id;
            this.atResponses = new Queue<String>(MaxEntries);
            this.created = DateTime.Now;
        }

        /// <summary>
        /// Adds the specified data.
        /// </summary>
        /// <param name="data">The data to add.</param>
        internal void Add(String data)
        {
            this.atResponses.Enqueue(data);

            // The oldest entry is dropped on reaching 50, so at most 49 lines are kept.
            if (this.atResponses.Count >= MaxEntries)
            {
                this.atResponses.Dequeue();
            }
        }

        /// <summary>
        /// Gets the content.
        /// </summary>
        /// <value>The content.</value>
        internal String[] Content
        {
            // A getter with a side effect: each read returns the lines and clears them.
            get
            {
                var output = this.atResponses.ToArray();

                this.atResponses.Clear();

                return output;
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents this instance.</returns>
        public override string ToString()
        {
            var sb = new StringBuilder(64);

            sb.Append("ID=")
                .Append(this.Id)
                .Append(" ")
                .AppendLine(this.created.ToString());

            // Does not clear, unlike Content.
            foreach (var response in this.atResponses)
            {
                sb.Append("->")
                    .AppendLine(response);
            }

            return sb.ToString();
        }
    }
}
