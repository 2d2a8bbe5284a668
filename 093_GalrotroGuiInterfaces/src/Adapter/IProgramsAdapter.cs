using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;

namespace Galrotro.Gui.Interfaces.Adapter
{
    /// <summary>
    /// Gives access to the programs configured per destination.
    /// </summary>
    public interface IProgramsAdapter
    {
        /// <summary>
        /// This event is raised whenever the ind_conf_modified input changes from 0 to 1.
        /// The state of 0 or 1 is not user relevant. So the user must not be notified, with
        /// a peak window or notification icon.
        /// The application itself must be send a quit message, to ensure that it's no more AsShortCut.
        /// </summary>
        event Action ProgramsAsShortCutChanged;
        /// <summary>
        /// Get the previaulsy loaded Programs for the given Destination
        /// </summary>
        /// <param name="destination"></param>
        /// <returns></returns>
        IEnumerable<IProgram> GetVisibleProgramsFor(L0Destination destination);

    }
}
