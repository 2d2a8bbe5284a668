/*
 * Holds presenter logic for the device ribbon group. A shared base sets a tool's enabled or
 * visible flag, and the device presenter logs each update before setting the enabled state of the
 * delete tool it was given at construction.
 */
using System.Diagnostics;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.LogEngine;

namespace Galrotro.Gui.View.Device
{
    internal class GroupPresenterBase
    {
        protected void EnableTool(ITool tool, bool option)
        {
            tool.Enabled = option;
        }

        /// <summary>
        /// Returns the flag it set, so a caller can branch on visibility in the same call;
        /// SoftwareGroupPresenter relies on this.
        /// </summary>
        protected bool ShowTool(ITool list, bool option)
        {
            list.Visible = option;
            return option;
        }
    }

    internal sealed class DeviceGroupPresenter : GroupPresenterBase
    {
        private readonly Logger logger;
        private readonly ITool deleteTool;

        internal void UpdateTools(
           bool deleteToolShouldBeEnabled)
        {
            logger.Log(TraceLevel.Verbose, "Updating delete tool");
            EnableTool(deleteTool, deleteToolShouldBeEnabled);
        }

        internal DeviceGroupPresenter(ITool deleteTool)
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.GuiViewLogger);
            this.deleteTool = deleteTool;
        }
    }
}
