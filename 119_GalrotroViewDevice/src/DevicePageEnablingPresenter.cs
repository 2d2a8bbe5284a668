/*
 * Keeps the arrow-down, arrow-up and delete tools in step with the device presenter's selection.
 * The constructor disables both arrow tools and then subscribes to SelectionChanged. After that,
 * each event sets the Enabled flag of all three tools from whether the event arguments are null.
 */
using System;
using Galrotro.Contracts.Presenter;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;

namespace Galrotro.View.Device
{
    internal sealed class DevicePageEnablingPresenter
    {
        private readonly IDevicePresenter presenter;
        private readonly ITool arrowDownTool;
        private readonly ITool arrowUpTool;
        private readonly ITool deleteTool;

        public DevicePageEnablingPresenter(IDevicePresenter presenter, ITool arrowDownTool, ITool arrowUpTool, ITool deleteTool)
        {
            // Only the delete tool is required; either arrow tool may be null because EnableTool
            // skips null tools.
            if (null == deleteTool)
            {
                throw new ArgumentNullException("deleteTool");
            }

            this.deleteTool = deleteTool;
            this.presenter = presenter;
            this.arrowDownTool = arrowDownTool;
            this.arrowUpTool = arrowUpTool;

            EnableTool(this.arrowDownTool, false);
            EnableTool(this.arrowUpTool, false);
            // Subscribing after the initial disabling lets the first selection event override that
            // starting state.
            this.presenter.SelectionChanged += new EventHandler<ServiceEventArgs>(OnSelectionChanged);
        }

        /// <summary>
        /// A non-null argument (a device is selected) enables all three tools; a null argument
        /// disables them.
        /// </summary>
        private void OnSelectionChanged(object sender, ServiceEventArgs e)
        {
            EnableTool(this.arrowDownTool, (e != null));
            EnableTool(this.arrowUpTool, (e != null));
            EnableTool(this.deleteTool, (e != null));
        }

        private void EnableTool(ITool tool, bool expression)
        {
            if (tool == null)
            {
                return;
            }
            tool.Enabled = expression;
        }
    }
}
