/*
 * Sets the size a tool prefers on the ribbon through its instance properties. A tool without
 * instance properties is left alone, and the direct cast throws for a tool that is not a ToolBase.
 */
using Infragistics.Win.UltraWinToolbars;
using Galrotro.Contracts.Common;

namespace Galrotro.View.Decorator
{
    internal sealed class PreferredToolSizeDecorator : IToolDecorator
    {
        private readonly RibbonToolSize toolSize;

        public PreferredToolSizeDecorator(RibbonToolSize toolSize)
        {
            this.toolSize = toolSize;
        }

        public void Decorate(ITool tool)
        {
            var toolBase = (ToolBase)tool;

            if (toolBase.InstanceProps == null)
            {
                return;
            }

            toolBase.InstanceProps.PreferredSizeOnRibbon = toolSize;
        }
    }
}
