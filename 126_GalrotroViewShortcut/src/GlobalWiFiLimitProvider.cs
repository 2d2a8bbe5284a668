/*
 * Binds a tool to the current program through its base provider. When the tool is a container
 * whose custom part is an option tool, the constructor seeds that option once with the global
 * Wi-Fi model's TimeOutMinutes, converted to a string.
 */
using Galrotro.Gui.Interfaces.Common;
using IGlobalWiFiModel = Galrotro.Contracts.Model.IGlobalWiFiModel;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Core.Contracts;
using Galrotro.Platform;
using Galrotro.View.Shared;

namespace Galrotro.View.Shortcut
{
    internal sealed class GlobalWiFiLimitProvider : EnableToolProvider<IProgram>
    {
        private readonly IGlobalWiFiModel model;
        private readonly IOptionTool customTool;
        private readonly ITool tool;

        public GlobalWiFiLimitProvider (ITool tool, IGlobalWiFiModel model) : base (tool)
        {
            this.tool = tool;
            this.model = model;
            // With any other tool shape, customTool stays null and no option is set.
            if (tool is IContainerTool)
            {
                IContainerTool containerTool = tool as IContainerTool;
                if (containerTool.CustomTool is IOptionTool)
                {
                    customTool = containerTool.CustomTool as IOptionTool;

                    if (customTool != null)
                    {
                        customTool.SetOption (new Option<string> (null, System.Convert.ToString (this.model.TimeOutMinutes), true));
                    }
                }
            }
        }

        private void OnAvalabilityChanged (object sender, GenericEventArgs<bool> e)
        {
            // Copies the event's boolean directly onto the tool's Enabled flag.
            tool.Enabled = e.Value;
        }

    }
}
