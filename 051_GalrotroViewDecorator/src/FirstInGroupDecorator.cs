/*
 * Marks a tool as the first in its group through its instance properties; a tool without instance
 * properties is skipped.
 */
using Infragistics.Win.UltraWinToolbars;
using Galrotro.Contracts.Common;

namespace Galrotro.View.Decorator
{
    internal sealed class FirstInGroupDecorator : IToolDecorator
    {
        public void Decorate(ITool tool)
        {
            var toolBase = (ToolBase)tool;

            if (toolBase.InstanceProps == null)
            {
                return;
            }

            toolBase.InstanceProps.IsFirstInGroup = true;
        }
    }
}
