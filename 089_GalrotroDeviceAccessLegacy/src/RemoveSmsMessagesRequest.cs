/*
 * A serializable queued request that, when executed, asks SingleThreadActor.MIII to remove SMS
 * messages according to the option captured when the request was built.
 */
using System;
using Galrotro.Data;

namespace Galrotro.DeviceAccess.Legacy
{
    [Serializable]
    sealed class RemoveSmsMessagesRequest : Request
    {
        private readonly RemoveSmsOption removeOption;

        /// <summary>
        /// The parameterless form leaves removeOption at its default value.
        /// </summary>
        public RemoveSmsMessagesRequest()
        {

        }

        internal RemoveSmsMessagesRequest(
            RemoveSmsOption removeOption,
            AsyncCallbackEx client,
            Object state)
            : base(state, client)
        {
            this.removeOption = removeOption;
        } // RemoveSmsMessagesRequest

        internal override void Execute(Object state)
        {
            SingleThreadActor.MIII.RemoveSmsMessages(removeOption);
        }
    }
}
