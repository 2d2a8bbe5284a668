/*
 * Declares a check that handles a special USSD message and returns a bool.
 */
using Galrotro.Data;

namespace Galrotro.Core.Contracts
{
    public interface ITestSpecialUssd
    {
        bool HandleSpecialUssd(string message, USSD outstandingType);
    }
} // Galrotro.Core.Contracts
