/*
 * Sets the smallest size a tool may shrink to on the ribbon, stored per instance. A tool without
 * instance properties is left alone, while a tool that is not a ToolBase fails the cast.
 */
using Infragistics.Win.UltraWinToolbars;
using Galrotro.Contracts.Common;

namespace Galrotro.View.Decorator
{
    internal sealed class MinimumToolSizeDecorator : IToolDecorator
    {
        private readonly RibbonToolSize toolSize;

        public MinimumToolSizeDecorator(RibbonToolSize toolSize)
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

            toolBase.InstanceProps.MinimumSizeOnRibbon = toolSize;
        }
    }
}
