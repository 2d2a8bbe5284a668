/*
 * Declares a single call that starts the SMS application.
 */
using Galrotro.Platform;
namespace Galrotro.Core.Contracts
{
    public interface ISmsAppStarter
    {
        void StartSmsApplication();
    }
} // Galrotro.Core.Contracts
