/*
 * Tool adapter contract that exposes only the ToolClicked event to listeners.
 */
using System;

namespace Galrotro.Gui.Interfaces.Common
{
    public interface ICommandToolAdapter
    {
        event Action ToolClicked;
    }
}
