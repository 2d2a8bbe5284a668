using System;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Legacy
{
    /// <summary>
    /// The phonebook result is kept in the request object, so the caller reads PhonebookData after
    /// Execute has run.
    /// </summary>
    [Serializable]
    sealed class ReadPhonebookDataRequest : Request
    {
        public ReadPhonebookDataRequest()
        {
        }

        /// <summary>
        /// Synchronous operation. Blocking. 
        /// </summary>
        /// <param name="client">callback client</param>
        /// <param name="state">operation state. Defacto network/interface provider indicator</param>
        internal ReadPhonebookDataRequest(AsyncCallbackEx client, object state)
            : base(state, client)
        {
        }

        /// <summary>
        /// Reads the phonebook data
        /// </summary>
        /// <param name="state"> the state of the operation (network/interface)</param>
        internal override void Execute(Object state)
        {
            // Runs on the single-thread actor; the result is null or stale until this has
            // executed.
            this.PhonebookData = SingleThreadActor.MIII.ReadPhonebookData();
        }

        public IL1PhonebookData PhonebookData { get; private set; }
    }
}
