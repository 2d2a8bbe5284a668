using System;

namespace Galrotro.DeviceAccess.Legacy
{
    /// <summary>
    /// The send sms request
    /// </summary>
    [Serializable]
    sealed class SendSmsRequest : Request
    {
        private readonly string to = null;
        private readonly string message = null;
        private readonly Guid id;
        private readonly string smsc;

        /// <summary>
        /// This method is meant for serialization. Don't remove it.
        /// </summary>
        public SendSmsRequest()
            : base()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="SendSmsRequest"/> class.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="to">To.</param>
        /// <param name="message">The message.</param>
        /// <param name="smsc">The SMSC</param>
        /// <param name="client">The client.</param>
        /// <param name="state">The state.</param>
        internal SendSmsRequest(Guid id, string to, string message, string smsc, AsyncCallbackEx client, object state) : 
            base(state, client)
        {
            this.id = id;
            this.to = to;
            this.message = message;
            this.smsc = smsc;
        }

        /// <summary>
        /// Executes the request in the m3 thread in a asynchronous way.
        /// </summary>
        /// <param name="state">The State.</param>
        internal override void Execute(object state)
        {
            // Runs on the device thread; id identifies this message to the device layer.
            SingleThreadActor.MIII.SendSms(id, to, message, smsc);
        }
    }
}
