/*
 * Carries the outcome of a request: the caller's state object, an error code and an optional
 * description, all set only in the constructors.
 */
namespace CommonObjects.Level1
{
    using Galrotro.Jalnetia.Contracts;

    internal class JalnetiaRequestResult : IJalnetiaRequestResult
    {
        public object State { get; private set; }

        public JalnetiaError Error { get; private set; }

        public JalnetiaErrorDescription ErrorDescription { get; private set; }

        internal JalnetiaRequestResult(object state, JalnetiaError error)
            : this(state, error, default(JalnetiaErrorDescription))
        {
        }

        internal JalnetiaRequestResult(object state, JalnetiaError error, JalnetiaErrorDescription errorDescription)
        {
            State = state;
            Error = error;
            ErrorDescription = errorDescription;
        }
    }
}
