/*
 * Supplies toolbar buttons as a list, plus an event for toolbar refreshes.
 */
using System;
using System.Collections.Generic;

namespace Galrotro.Gui.Interfaces.Model
{
    public interface IToolbarViewModel
    {
        IList<IButtonViewModel> Buttons { get; }

        event Action ToolbarUpdated;
    }
}
