using System;

namespace Galrotro.DeviceAccess.Legacy
{
   /// <summary>
   /// Submits a PIN to the device; enterPin is passed to RequestPin unchanged.
   /// </summary>
   [Serializable]
   sealed class RequestPinRequest : Request
    {
        private readonly bool enterPin;
        private readonly string pinValue = null;

        public RequestPinRequest() : base()
        { }

        internal RequestPinRequest(string pinValue, bool enterPin, AsyncCallbackEx client, object state) :
            base(state, client)
		{
            this.pinValue = pinValue;
            this.enterPin = enterPin;
		}

        /// <summary>
        /// Executes the request in the m3 thread in a asynchronous way.
        /// </summary>
        /// <param name="state">The State.</param>
        internal override void Execute(object state)
        {
            // Runs on the device thread and passes the stored values unchanged.
            SingleThreadActor.MIII.RequestPin(pinValue, enterPin);
        }
    }
}
