using System;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.LegacyWrapper;

namespace Galrotro.DeviceAccess.Legacy
{
	/// <summary>
	/// Requests the deletion of all entries from a phonebook storage.
	/// </summary>
	[Serializable]
	internal sealed class DeleteEntriesRequest : Request
	{
        private readonly L1PhonebookStorage storage;

        /// <summary>
        /// The parameterless constructor leaves the storage null, and Execute passes it on as is.
        /// </summary>
        public DeleteEntriesRequest()
        { }

		internal DeleteEntriesRequest(L1PhonebookStorage storage, AsyncCallbackEx client, object state) 
            : base(state, client)
		{
			this.storage = storage;
		}
        /// <summary>
        /// Gets the L1 phonebook result of the request
        /// </summary>
        internal IL1PhonebookResult Result { get; private set; }

		/// <summary>
		/// Should be called ONLY by the queue thread processor.
		/// </summary>
		internal override void Execute(object state)
		{
            // Result stays null until Execute has run on the queue thread.
            this.Result = SingleThreadActor.MIII.DeleteEntries(this.storage);
		}
	}
}
