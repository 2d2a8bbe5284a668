/*
 * Pins the control hosted by a toolbar tool to one fixed size by setting its size, minimum and
 * maximum to the same value; a tool that is not a ToolBase is left unchanged.
 */
using System.Drawing;
using Infragistics.Win.UltraWinToolbars;
using Galrotro.Contracts.Common;

namespace Galrotro.View.Decorator
{
    internal sealed class ContainerControlForceSizeDecorator : IToolDecorator
    {
        public Size Size { get; private set; }

        public ContainerControlForceSizeDecorator(int width, int height)
        {
            Size = new Size(width, height);
        }

        public void Decorate(ITool tool)
        {
            ToolBase t = tool as ToolBase;

            if (t == null)
            {
                return;
            }

            t.Control.Size = Size;
            t.Control.MinimumSize = Size;
            t.Control.MaximumSize = Size;
        }
    }
}
