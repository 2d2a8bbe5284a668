/*
 * Extends QualaliaException with two integer counts, Capacity and NbToWrite. GetObjectData writes
 * both counts and the protected deserialization constructor reads them back, so they survive
 * serialization. ToString reports both counts together with the inherited message ID and the
 * message text.
 */
using System;

namespace Galrotro.Platform
{
    /// <summary>
    /// ContactsException
    /// </summary>
    [Serializable]
    public class ContactsException : Galrotro.Data.QualaliaException
    {
        /// <summary>
        /// Capacity.
        /// </summary>
        private int capacity;

        /// <summary>
        /// NbToWrite.
        /// </summary>
        private int nbToWrite;

        /// <summary>
        /// Capacity.
        /// </summary>
        public int Capacity
        {
            get
            {
                return this.capacity;
            }

            set
            {
                this.capacity = value;
            }
        }

        /// <summary>
        /// NbToWrite.
        /// </summary>
        public int NbToWrite
        {
            get
            {
                return this.nbToWrite;
            }

            set
            {
                this.nbToWrite = value;
            }
        }

        /// <summary>
        /// ContactsException
        /// </summary>
        public ContactsException() : base()
        {
        }

        /// <summary>
        /// ContactsException
        /// </summary>
        /// <param name="logMessage">LogMessage.</param>
        /// <param name="id">Id.</param>
        /// <param name="capacity">Capacity.</param>
        /// <param name="nbToWrite">NbToWrite.</param>
        public ContactsException(string logMessage, Galrotro.Base.Contracts.MessageID id, int capacity, int nbToWrite) : base(logMessage, id)
        {
            // The base constructor receives the log message and ID; the parameterless constructor
            // leaves both counts at zero.
            this.capacity = capacity;
            this.nbToWrite = nbToWrite;
        }

        /// <summary>
        /// ContactsException
        /// </summary>
        /// <param name="info">Info.</param>
        /// <param name="context">Context.</param>
        protected ContactsException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            // These keys must match the names written in GetObjectData; if a key is missing,
            // GetInt32 throws a SerializationException and deserialization fails.
            this.capacity = info.GetInt32("capacity");
            this.nbToWrite = info.GetInt32("nbToWrite");
        }

        /// <summary>
        /// GetObjectData.
        /// </summary>
        /// <param name="info">Info.</param>
        /// <param name="context">Context.</param>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // The counts are added before the base call so that both travel with the base
            // exception's serialized data.
            info.AddValue("capacity", this.capacity);
            info.AddValue("nbToWrite", this.nbToWrite);
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// ToString.
        /// </summary>
        /// <returns>String.</returns>
        public override string ToString()
        {
            // For example, capacity 100 and nbToWrite 120 produce "ContactsException: 100 120;ID="
            // followed by the ID name, then ";Msg=" and the message.
            return "ContactsException: " + this.capacity.ToString() + " " + this.nbToWrite.ToString() +
                   ";ID=" + base.Id.ToString() + ";Msg=" + this.Message;
        }
    }
}
