/*
 * Bundles request data with a callback, so a handler replies by invoking ResponsePin instead of
 * returning a value, and the sender's callback decides what that reply does.
 */
using System;

namespace Galrotro.View.Options.Locking
{
    public class RequestWithResponsePin<TRequestData, TResponsePin>
    {
        public TRequestData RequestData
        {
            get; private set;
        }

        public Action<TResponsePin> ResponsePin
        {
            get; private set;
        }

        public RequestWithResponsePin(TRequestData data, Action<TResponsePin> pin)
        {
            RequestData = data;
            ResponsePin = pin;
        }
    }
}
