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
    }
} // Galrotro.Core.Contracts
