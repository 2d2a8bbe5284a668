/*
 * Declares two small quick-start contracts, one that signals a required PIN and one that reports
 * detection.
 */
using Galrotro.Platform;

namespace Galrotro.Core.Contracts
{
    public interface IQuickStartNotifierInterface
    {
        void InvokePinRequired();
    }

    public interface IRunQuickStartSelection
    {
        bool IsQuickStartDetected { get; }
    }
} // Galrotro.Core.Contracts
