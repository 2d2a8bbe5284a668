/*
 * Sets a tool's shared minimum width to a fixed value; because of the direct cast, a tool that is
 * not a ToolBase throws rather than being skipped.
 */
using Infragistics.Win.UltraWinToolbars;
using Galrotro.Contracts.Common;

namespace Galrotro.View.Decorator
{
    internal sealed class MinWidthDecorator : IToolDecorator
    {
        private readonly int width;

        public MinWidthDecorator(int width)
        {
            this.width = width;
        }

        public void Decorate(ITool tool)
        {
            var toolBase = (ToolBase)tool;

            toolBase.SharedProps.MinWidth = width;
        }
    }
}
