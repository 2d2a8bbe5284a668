using System.Collections.Generic;
using Galrotro.Base.Contracts;

namespace Galrotro.Contracts.Model
{
    // Model for control "Toolbar"
    public interface IToolbarViewModel
    {
        /// <summary>
        /// Re-read this list after ToolbarUpdated.
        /// </summary>
        IList<IButtonViewModel> Buttons { get; }            // Returns the content of the Toolbar
        event MisaliaAction ToolbarUpdated;                     // Emitted when the Toolbar content is modified
    }
}
