using System;

namespace Galrotro.Gui.Interfaces.Common
{
    /// <summary>
    /// Model for options presenter.
    /// </summary>
    public interface IOptionsModel
    {
        /// <summary>
        /// Boolean flag for availability.
        /// </summary>
        bool IsAvailable { get; }

        /// <summary>
        /// Boolean flag for lock state.
        /// </summary>
        bool IsLocked { get; set; }

        /// <summary>
        /// Boolean flag for lockable Options.
        /// </summary>
        bool IsLockable { get; }

        /// <summary>
        /// Boolean flag to request restart, if restart has been selected 
        /// from a list of Options.
        /// </summary>
        bool Restart { get; set; }

        /// <summary>
        /// Write all settings, which are stored in the Options model,
        /// to the host system.
        /// </summary>
        void Finish();
    }
}
