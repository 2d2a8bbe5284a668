namespace Galrotro.DeviceAccess.Legacy
{
    using System;

    /// <summary>
    /// Represents a request to evaluate an SMS
    /// </summary>
    [Serializable]
    internal sealed class EvaluateSmsRequest : Request
    {
        private readonly string message;

        /// <summary>
        /// The parameterless constructor leaves the message null; Execute then passes null to
        /// EvaluateSms.
        /// </summary>
        public EvaluateSmsRequest()
        {}

        internal EvaluateSmsRequest(string message, AsyncCallbackEx client, object state) 
            : base(state, client)
        {
            this.message = message;
        }

        /// <summary>
        /// Should be called ONLY by the queue thread processor.
        /// </summary>
        internal override void Execute(object state)
        {
            // Info stays null until the queue thread has run this request.
            Info = SingleThreadActor.MIII.EvaluateSms(this.message);
        }
        
        /// <summary>
        /// Gets the message info
        /// </summary>
        public Galrotro.Data.SmsInfo Info { get; private set; }
    }
}
