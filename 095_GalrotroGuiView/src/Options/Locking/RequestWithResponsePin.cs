/*
 * Pairs request data with a callback the handler calls to return its answer, as
 * LockingCodeValidation does with a bool result.
 */
using System;

namespace Galrotro.Gui.View.Options.Locking
{
    public class RequestWithResponsePin<TRequestData, TResponsePin>
    {
        public TRequestData RequestData { get; private set; }

        public Action<TResponsePin> ResponsePin { get; private set; }

        public RequestWithResponsePin(TRequestData data, Action<TResponsePin> pin)
        {
            RequestData = data;
            ResponsePin = pin;
        }
    }
}
