/*
 * Holds the start mode, the exit mode and whether to ask before closing, and each of them can be
 * read and set.
 */
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.Platform;

namespace Galrotro.Core.Contracts
{
    public interface IStartAndExitModel
    {
        L0QualaliaStartMode StartMode { get; set; }

        QualaliaExitMode ExitMode { get; set; }

        bool AskBeforeClosing { get; set; }
    }
} // Galrotro.Core.Contracts
