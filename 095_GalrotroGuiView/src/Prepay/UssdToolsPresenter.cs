using System.Collections.Generic;

using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.View.Prepay
{
    /// <summary>
    /// Collects the prepay tools that run USSD programs, on the ribbon and on the custom view, and
    /// enables or disables them together as USSD becomes available or unavailable.
    /// </summary>
    internal sealed class UssdToolsPresenter
    {
        private readonly List<IToolBase> tools = new List<IToolBase>();

        internal void AddTool(IToolBase tool)
        {
            tools.Add(tool);
        }

        internal void EnableOrDisableUssdTools(bool enabled)
        {
            foreach (IToolBase tool in tools)
            {
                tool.Enabled = enabled;
            }
        }
    }
}
