/*
 * Gives a ribbon tool one size as both its preferred and its minimum size by running the two
 * single-purpose decorators in turn, so the ribbon never shrinks it below that size.
 */
using Infragistics.Win.UltraWinToolbars;
using Galrotro.Contracts.Common;

namespace Galrotro.View.Decorator
{
    public sealed class ToolSizeDecorator : IToolDecorator
    {
        private readonly RibbonToolSize toolSize;

        public ToolSizeDecorator(RibbonToolSize toolSize)
        {
            this.toolSize = toolSize;
        }

        public void Decorate(ITool tool)
        {
            new PreferredToolSizeDecorator(toolSize).Decorate(tool);
            new MinimumToolSizeDecorator(toolSize).Decorate(tool);
        }
    }
}
