using Galrotro.Data;

namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// Success is 0; the other values tell the caller how the switch failed, such as needing the
    /// card reinserted.
    /// </summary>
    public enum L2ImsiSwitchResult
    {
        Success = 0,
        ReinsertCard = 1,
        NotImplemented = 2,
        Timeout = 3,
        Severe = 4,

        // Names the core uses (Error: the modem reset after the switch failed, so the card is to be
        // reinserted)
        ErrorWithRestart = 5,
        Okay = Success,
        NotSupported = NotImplemented,
        SystemError = Severe,
        ErrorUnknown = Severe,
        Error = ReinsertCard,

        // Names the application host uses
        Failed = Error,

        // Names the GUI models (006, 028, 047) use
        ReplugCard = ReinsertCard,
        NoSuccess = ErrorWithRestart,
    }
} // Galrotro.Core.Contracts
