using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;
using Galrotro.Contracts.Model;

namespace Galrotro.Contracts.Adapter
{
    /// <summary>
    /// Gives access to the programs configured per destination.
    /// </summary>
    public interface IProgramsAdapter
    {
        /// <summary>
        /// Raised when the programs shown as shortcuts change.
        /// </summary>
        event EventHandler ProgramsAsShortCutChanged;

        /// <summary>
        /// Gets the programs visible for the given destination.
        /// </summary>
        IEnumerable<IProgram> GetVisibleProgramsFor(L0Destination destination);
    }
}
