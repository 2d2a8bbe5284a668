/*
 * A custom tool that reports completion through the ToolFinished event.
 */
using System;

namespace Galrotro.Gui.Interfaces.View
{
    public interface ICustomTool
    {
        event Action ToolFinished;
    }
}
