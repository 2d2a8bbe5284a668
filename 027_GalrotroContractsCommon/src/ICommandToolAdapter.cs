/*
 * Exposes a single ToolClicked event that passes plain EventArgs.
 */
using System;

namespace Galrotro.Contracts.Common
{
    public interface ICommandToolAdapter
    {
        event EventHandler<EventArgs> ToolClicked;        
    }
}
