/*
 * Base user control for custom tools; subclasses call OnToolFinished to raise ToolFinished, which
 * does nothing when no handler is attached.
 */
using System;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// Custom tool base
    /// </summary>
    public abstract class CustomToolBase : UserControl, ICustomTool
    {
        /// <summary>
        /// ToolFinished event
        /// </summary>
        public virtual event Action ToolFinished;

        protected void OnToolFinished()
        {
            if(ToolFinished != null)
            {
                ToolFinished();
            }
        }
    }
}
